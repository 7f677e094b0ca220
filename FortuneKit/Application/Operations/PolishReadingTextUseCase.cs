/*
 * Use case behind the editor's polish command: hands the reading text to the configured polisher.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定文を端末内AI（使えなければオフライン整形）で仕上げる。</summary>
public sealed class PolishReadingTextUseCase(ILocalTextPolisher polisher)
{
    public Task<PolishReadingTextResult> ExecuteAsync(string text, CancellationToken ct = default) =>
        polisher.PolishAsync(text, ct);
}
