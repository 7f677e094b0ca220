/*
 * Keeps the practitioner profile in one JSON file (camelCase, indented). Load gives the default
 * profile while the file does not exist; Save creates the folder and replaces the file.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定者プロフィールを JSON ファイルに保存する（未保存なら既定値）。</summary>
public sealed class JsonPractitionerProfileStore(string path, PractitionerProfile defaultProfile)
    : JsonFileStore<PractitionerProfile>(path), IPractitionerProfileStore
{
    public PractitionerProfile Load() => Read() ?? defaultProfile;

    public void Save(PractitionerProfile profile) => Write(profile);
}
