/*
 * Contract for turning a calculated reading into the natal reading text for one consultation theme.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Readings;

/// <summary>命式から鑑定本文（テーマ別）を生成する。</summary>
public interface IJyotishReadingTextGenerator
{
    string Generate(JyotishReading reading, string theme);
}
