/*
 * Port for the assistant chat: answers one question under a system prompt; when no AI is available
 * an implementation answers with its guidance message instead.
 */
namespace FortuneKit.Application.Operations;

/// <summary>端末内AIによるアシスタント応答。</summary>
public interface ILocalAiChat
{
    Task<string> AskAsync(string systemPrompt, string question, CancellationToken ct = default);
}
