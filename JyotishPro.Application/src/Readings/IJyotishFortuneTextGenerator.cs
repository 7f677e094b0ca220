/*
 * Contract for the annual, monthly and daily fortune texts built from a reading and the transit or
 * almanac data of the period.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Readings;

/// <summary>年運・月運・日運のテキストを生成する。</summary>
public interface IJyotishFortuneTextGenerator
{
    /// <summary>年運（その年のゴーチャラとサデサティから）。</summary>
    string GenerateAnnual(JyotishReading reading, int year, GocharaSnapshot yearGochara, SadeSatiStatus sadeSati);

    /// <summary>月運（その月のゴーチャラから）。</summary>
    string GenerateMonthly(JyotishReading reading, int year, int month, GocharaSnapshot monthGochara);

    /// <summary>日運（今日のパンチャンガから）。</summary>
    string GenerateDaily(JyotishReading reading, Panchanga todayPanchanga);
}
