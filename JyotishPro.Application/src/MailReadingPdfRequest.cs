/*
 * Inputs of the mail reading PDF: the draft body with its 【heading】 sections and the filled templates.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定PDFの出力要求。</summary>
public sealed record MailReadingPdfRequest(
    string CustomerName,
    string CategoryLabel,
    int TargetChars,
    string DraftBody,
    string Greeting,
    string Closing,
    string Disclaimer,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false);
