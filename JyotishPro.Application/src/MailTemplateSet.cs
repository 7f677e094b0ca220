/*
 * The practitioner's fixed mail-reading texts: greeting, closing and disclaimer. {customerName}
 * and {category} are placeholders that callers fill in.
 */
namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定の定型文（挨拶・結び・免責）。</summary>
public sealed record MailTemplateSet(string Greeting, string Closing, string Disclaimer);
