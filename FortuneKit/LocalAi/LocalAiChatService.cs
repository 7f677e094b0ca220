/*
 * Assistant chat over the local llama-server; when the server is unavailable or gives no answer,
 * the configured guidance message is returned as the answer.
 */
using FortuneKit.Application.Operations;

namespace FortuneKit.LocalAi;

/// <summary>端末内AIによるアシスタント応答（使えなければ案内文）。</summary>
public sealed class LocalAiChatService(LlamaServerHost host, string unavailableMessage) : ILocalAiChat
{
    public async Task<string> AskAsync(string systemPrompt, string question, CancellationToken ct = default) =>
        await host.CompleteAsync(systemPrompt, question, ct) ?? unavailableMessage;
}
