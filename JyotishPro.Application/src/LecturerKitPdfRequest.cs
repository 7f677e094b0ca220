/*
 * Inputs of the lecturer kit PDF: the sample person, level, reading steps, FAQ and quiz.
 */
using FortuneKit.Application.Operations;
using FortuneKit.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>講師キットPDFの出力要求。</summary>
public sealed record LecturerKitPdfRequest(
    string Title,
    DateOnly BirthDate,
    Gender Gender,
    LecturerKitLevel Level,
    IReadOnlyList<LecturerKitStepDto> Steps,
    IReadOnlyList<LecturerKitFaqDto> Faq,
    IReadOnlyList<LecturerKitQuizDto> Exercise,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false);
