/*
 * One row of a report's summary table: the chapter group it belongs to, a label, its value and a
 * note. Report writers pick rows by exact Group string.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書の表1行（章グループ・項目・値・注記）。</summary>
public sealed record ReadingLineDto(string Group, string Label, string Value, string Note);
