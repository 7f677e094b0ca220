/*
 * Keeps the PDF report layout in one JSON file. A missing file loads as null (default layout);
 * Save creates the folder and overwrites the file.
 */
using FortuneKit.Application.Operations;

namespace JyotishPro.Application.Operations;

/// <summary>PDF鑑定書レイアウトを JSON ファイルに保存する。</summary>
public sealed class JsonReportLayoutStore(string path) : JsonFileStore<ReportLayoutSettings>(path), IReportLayoutStore
{
    public ReportLayoutSettings? Load() => Read();

    public void Save(ReportLayoutSettings settings) => Write(settings);
}
