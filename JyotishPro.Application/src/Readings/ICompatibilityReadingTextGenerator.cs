/*
 * Contract for the compatibility reading text built from an Ashtakuta result.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Readings;

/// <summary>アシュタクータの結果から相性鑑定文を生成する。</summary>
public interface ICompatibilityReadingTextGenerator
{
    string Generate(AshtakutaResult compatibility);
}
