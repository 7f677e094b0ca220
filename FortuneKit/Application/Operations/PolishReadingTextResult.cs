/*
 * Result of polishing a reading text: the text to show and the mode, a status line naming how it
 * was produced.
 */
namespace FortuneKit.Application.Operations;

/// <summary>整えた鑑定文と、その作成方法を示す状態文。</summary>
public sealed record PolishReadingTextResult(string Text, string Mode);
