/*
 * Port for polishing a reading text: an implementation returns the reworded text and a short
 * status saying how it was produced (local AI or the offline fallback).
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定文の文章を整える。</summary>
public interface ILocalTextPolisher
{
    Task<PolishReadingTextResult> PolishAsync(string text, CancellationToken ct = default);
}
