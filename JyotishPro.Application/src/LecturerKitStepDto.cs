/*
 * One step of the lecturer kit's chart-reading walk-through; a masked step prints its answer blank for students to fill in.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットの読み解き手順1件（IsMasked なら答えを伏せる）。</summary>
public sealed record LecturerKitStepDto(int No, string Title, string Instruction, string Answer, bool IsMasked);
