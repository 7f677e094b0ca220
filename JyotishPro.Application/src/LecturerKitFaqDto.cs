/*
 * One question and answer of the lecturer kit FAQ.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットのよくある質問1件。</summary>
public sealed record LecturerKitFaqDto(string Question, string Answer);
