/*
 * Where the program keeps its per-user files, all in one folder "JyotishPro" under the local
 * application-data folder (%LOCALAPPDATA%\JyotishPro on Windows): licence token, report layout,
 * mail templates, cockpit notes, practitioner profile, start-up state, the SQLite database and the
 * local AI model. The local AI settings have defaults and are read from environment variables
 * (JYOTISHPRO_MODEL_PATH, JYOTISHPRO_MODEL_URL, JYOTISHPRO_LLAMA_SERVER, JYOTISHPRO_LLAMA_PORT),
 * so a try can point the model download and llama-server at this machine.
 */
using System.IO;
using FortuneKit.Data.Sqlite;
using FortuneKit.LocalAi;
using FortuneKit.Security;

namespace JyotishPro.Desktop;

/// <summary>利用者ごとの保存先と端末内AIの設定。</summary>
public static class JyotishAppPlatform
{
    /// <summary>利用者ごとのデータフォルダ。</summary>
    public static string DataFolder { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JyotishPro");

    /// <summary>端末内AI（モデル・llama-server）の設定。</summary>
    public static LocalAiOptions LocalAi { get; } = CreateLocalAiOptions();

    public static string LicenseTokenPath => Path.Combine(DataFolder, "license.token");
    public static string ReportLayoutPath => Path.Combine(DataFolder, "report-layout.json");
    public static string MailTemplateStorePath => Path.Combine(DataFolder, "mail-templates.json");
    public static string CockpitNotesPath => Path.Combine(DataFolder, "cockpit-notes.json");
    public static string PractitionerProfilePath => Path.Combine(DataFolder, "practitioner-profile.json");
    public static string AppStatePath => Path.Combine(DataFolder, "app-state.json");

    /// <summary>暗号化バックアップの形式（識別タグと拡張子）。</summary>
    public static EncryptedBackupFormat BackupFormat { get; } = new("JyotishPro", ".jpbak");

    /// <summary>顧客・予約を保存する SQLite データベースの設定。</summary>
    public static SqliteDataOptions CreateDataOptions() => new(Path.Combine(DataFolder, "jyotishpro.db"));

    private static LocalAiOptions CreateLocalAiOptions()
    {
        var options = new LocalAiOptions();
        options.ModelPath = Setting("JYOTISHPRO_MODEL_PATH") ?? Path.Combine(DataFolder, "models", Path.GetFileName(options.ModelPath));
        options.ModelUrl = Setting("JYOTISHPRO_MODEL_URL") ?? options.ModelUrl;
        options.ServerPath = Setting("JYOTISHPRO_LLAMA_SERVER") ?? options.ServerPath;
        if (int.TryParse(Setting("JYOTISHPRO_LLAMA_PORT"), out var port)) options.Port = port;
        return options;
    }

    private static string? Setting(string name) =>
        Environment.GetEnvironmentVariable(name) is { Length: > 0 } value ? value : null;
}
