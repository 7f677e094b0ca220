/*
 * One JSON file (camelCase, indented) behind a settings store: Read gives null while the file does
 * not exist, Write creates the folder and replaces the file.
 */
using System.Text.Json;

namespace FortuneKit.Application.Operations;

/// <summary>設定1件を JSON ファイルに読み書きする土台。</summary>
public abstract class JsonFileStore<T>(string path) where T : class
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { WriteIndented = true };

    protected T? Read() => File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options) : null;

    protected void Write(T value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(value, Options));
    }
}
