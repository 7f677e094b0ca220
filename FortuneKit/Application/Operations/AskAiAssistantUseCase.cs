/*
 * Use case behind the assistant chat: asks the local AI one question under the shell's system
 * prompt (usage guide, glossary and the current chart) and returns the answer text.
 */
namespace FortuneKit.Application.Operations;

/// <summary>AIアシスタントに質問し、回答文を得る。</summary>
public sealed class AskAiAssistantUseCase(ILocalAiChat chat)
{
    public Task<string> ExecuteAsync(string systemPrompt, string question, CancellationToken ct = default) =>
        chat.AskAsync(systemPrompt, question, ct);
}
