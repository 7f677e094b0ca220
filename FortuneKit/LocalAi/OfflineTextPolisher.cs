/*
 * Offline fallback for polishing: keeps the reading text as it is and appends the given note
 * (once) as a closing paragraph.
 */
using FortuneKit.Application.Operations;

namespace FortuneKit.LocalAi;

/// <summary>AIを使わない整形。本文はそのままに注記を添える。</summary>
public sealed class OfflineTextPolisher(string note) : ILocalTextPolisher
{
    public Task<PolishReadingTextResult> PolishAsync(string text, CancellationToken ct = default)
    {
        var body = text.TrimEnd();
        if (!body.EndsWith(note, StringComparison.Ordinal))
            body += Environment.NewLine + Environment.NewLine + note;
        return Task.FromResult(new PolishReadingTextResult(body, "端末内AIが使えないため、本文はそのままに注記を添えました。"));
    }
}
