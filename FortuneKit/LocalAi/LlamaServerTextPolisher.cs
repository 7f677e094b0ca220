/*
 * Polishes a reading text with the local llama-server under the given editor system prompt; when
 * the server is unavailable or gives no answer, the fallback polisher is used.
 */
using FortuneKit.Application.Operations;

namespace FortuneKit.LocalAi;

/// <summary>端末内AIで鑑定文を整える（使えなければ代替の整形へ）。</summary>
public sealed class LlamaServerTextPolisher(LlamaServerHost host, string systemPrompt, ILocalTextPolisher fallback) : ILocalTextPolisher
{
    public async Task<PolishReadingTextResult> PolishAsync(string text, CancellationToken ct = default) =>
        await host.CompleteAsync(systemPrompt, text, ct) is { } polished
            ? new PolishReadingTextResult(polished, "端末内AIで鑑定文を整えました。")
            : await fallback.PolishAsync(text, ct);
}
