/*
 * Contract for loading and saving the mail-reading template set.
 */
namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定の定型文の保存先。</summary>
public interface IMailTemplateStore
{
    MailTemplateSet Load();
    void Save(MailTemplateSet templates);
}
