/*
 * One message in the assistant chat: the user's question, an answer, or the welcome text.
 */
namespace FortuneKit.Presentation.Models;

/// <summary>AIアシスタントのチャット1件。</summary>
public sealed class ChatBubble
{
    public bool IsUser { get; init; }

    public bool IsWelcome { get; init; }

    public string Text { get; init; } = "";
}
