/*
 * One multiple-choice quiz question of the lecturer kit, with the index of the right choice.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットの演習問題1問（選択式）。</summary>
public sealed record LecturerKitQuizDto(string Question, IReadOnlyList<string> Choices, int AnswerIndex, string Explanation);
