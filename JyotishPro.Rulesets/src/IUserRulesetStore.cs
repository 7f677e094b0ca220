/*
 * Persists a single user-defined ruleset profile as indented JSON in one file and reads it back.
 * Save and Load both force RulesetId to USER_DEFINED and the fixed display name, so the file and
 * the loaded profile always land in the catalog's USER_DEFINED slot. Load turns every failure into
 * null, while Save lets I/O errors reach the caller.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JyotishPro.Rulesets;

/// <summary>
/// ユーザー定義の流派プロファイルの保存窓口。永続化先はローカルアプリデータ配下の JSON
/// （<c>%LOCALAPPDATA%\JyotishPro\user-ruleset.json</c>）。サーバ送信は行わない（AppPrivacyScreen の方針）。
/// 窓口を介すことで保存先（将来はクラウド同期等）を呼び出し側を変えずに差し替えられる（UserAccountStore と同形の考え方）。
/// </summary>
public interface IUserRulesetStore
{
    /// <summary>保存済みのユーザー定義流派を返す。未保存・読み込み失敗時は <c>null</c>。</summary>
    JyotishRulesetProfile? Load();

    /// <summary>ユーザー定義流派を保存する。保存先ディレクトリが無い場合は作成する。</summary>
    void Save(JyotishRulesetProfile profile);
}

/// <summary>
/// <see cref="IUserRulesetStore"/> の既定実装。読み込みの失敗は例外を伝播させず null を返す
/// （決定論ロジックに影響を与えない）。
/// </summary>
public sealed class JsonUserRulesetStore : IUserRulesetStore
{
    /// <summary>
    /// Web defaults write camelCase property names and read keys case-insensitively, so a file with
    /// differently cased keys still loads.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
        // 列挙体はスキーマ（ruleset_schema.json）と揃えて文字列で保存する
        Converters = { new JsonStringEnumConverter() },
    };

    private readonly string _path;

    /// <param name="path">
    /// 保存先ファイルパス。未指定時は OS のローカルアプリデータ配下（<c>JyotishPro\user-ruleset.json</c>）。
    /// 単体テストでは一時ディレクトリのパスを注入する。
    /// </param>
    public JsonUserRulesetStore(string? path = null)
    {
        // Without a path, the file sits in a fixed subfolder of the OS local application data
        // folder. That folder is created only by Save.
        _path = path ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "JyotishPro", "user-ruleset.json");
    }

    public JyotishRulesetProfile? Load()
    {
        try
        {
            if (!File.Exists(_path))
            {
                return null;
            }

            var profile = JsonSerializer.Deserialize<JyotishRulesetProfile>(File.ReadAllText(_path), Options);
            if (profile is null)
            {
                return null;
            }

            // RulesetId と DisplayName はユーザー定義の固定値にそろえる。
            return profile with { RulesetId = JyotishRulesetIds.UserDefined, DisplayName = "ユーザー定義" };
        }
        catch
        {
            return null; // 壊れたファイル等は無ければ無いで既定値にフォールバックする
        }
    }

    public void Save(JyotishRulesetProfile profile)
    {
        ArgumentNullException.ThrowIfNull(profile);
        var normalized = profile with { RulesetId = JyotishRulesetIds.UserDefined, DisplayName = "ユーザー定義" };

        // For a bare file name the directory is empty, so nothing is created and the file goes to
        // the working directory.
        var directory = Path.GetDirectoryName(_path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Replaces any earlier file in full.
        File.WriteAllText(_path, JsonSerializer.Serialize(normalized, Options));
    }
}
