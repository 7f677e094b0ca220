/*
 * Keeps the practitioner profile in one JSON file (camelCase, indented). Load gives the default
 * profile while the file does not exist; Save creates the folder and replaces the file.
 */
using System.Text.Json;

namespace FortuneKit.Application.Operations;

/// <summary>鑑定者プロフィールを JSON ファイルに保存する（未保存なら既定値）。</summary>
public sealed class JsonPractitionerProfileStore(string path, PractitionerProfile defaultProfile) : IPractitionerProfileStore
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { WriteIndented = true };

    public PractitionerProfile Load() =>
        File.Exists(path) ? JsonSerializer.Deserialize<PractitionerProfile>(File.ReadAllText(path), Options) ?? defaultProfile : defaultProfile;

    public void Save(PractitionerProfile profile)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(profile, Options));
    }
}
