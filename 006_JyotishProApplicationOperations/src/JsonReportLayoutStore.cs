/*
 * Keeps the PDF report layout in one JSON file. A missing file loads as null (default layout);
 * Save creates the folder and overwrites the file.
 */
using System.Text.Json;

namespace JyotishPro.Application.Operations;

/// <summary>PDF鑑定書レイアウトを JSON ファイルに保存する。</summary>
public sealed class JsonReportLayoutStore(string path) : IReportLayoutStore
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { WriteIndented = true };

    public ReportLayoutSettings? Load() =>
        File.Exists(path) ? JsonSerializer.Deserialize<ReportLayoutSettings>(File.ReadAllText(path), Options) : null;

    public void Save(ReportLayoutSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(settings, Options));
    }
}
