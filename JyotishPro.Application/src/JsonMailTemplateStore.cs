/*
 * Keeps the mail-reading template set in one JSON file. A missing file loads the default set;
 * Save creates the folder and overwrites the file.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>メール鑑定の定型文を JSON ファイルに保存する。</summary>
public sealed class JsonMailTemplateStore(string path) : JsonFileStore<MailTemplateSet>(path), IMailTemplateStore
{
    /// <summary>未保存時の定型文。</summary>
    public static MailTemplateSet Default { get; } = new(
        "{customerName} 様\nこのたびは「{category}」のメール鑑定をご依頼いただき、ありがとうございます。あなたの命式を拝見し、読み解いた内容をお届けします。",
        "最後までお読みいただき、ありがとうございました。ご不明な点があれば、お気軽にご返信ください。",
        JyotishBranding.DefaultProfile.Disclaimer);

    public MailTemplateSet Load() => Read() ?? Default;

    public void Save(MailTemplateSet templates) => Write(templates);
}
