/*
 * Top-level engine contract. Calculate produces a reading, and the transit, sade-sati and
 * compatibility methods take readings together with a chosen instant.
 */
using System;
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Services;

/// <summary>
/// 計算エンジンの最上位契約。
/// </summary>
public interface IJyotishEngine
{
    MasterIntegrityReport VerifyMaster();

    JyotishReading Calculate(BirthData birth, ChartSettings settings, DateTimeOffset? asOfUtc = null);

    /// <summary>指定時点（asOf）のゴーチャラを計算する。</summary>
    GocharaSnapshot ComputeGochara(JyotishReading reading, DateTimeOffset asOfUtc);

    /// <summary>指定時点（asOf）のサデーサティ判定を計算する。</summary>
    SadeSatiStatus ComputeSadeSati(JyotishReading reading, DateTimeOffset asOfUtc);

    /// <summary>指定日のパンチャーンガを計算する。</summary>
    Panchanga ComputePanchanga(DateTimeOffset dateUtc);

    /// <summary>
    /// Argument order matters: the first reading is the groom's and the second is the bride's.
    /// </summary>
    AshtakutaResult ComputeAshtakuta(JyotishReading groom, JyotishReading bride);
}
