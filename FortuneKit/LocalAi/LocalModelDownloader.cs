/*
 * Downloads the local AI model file from the configured address to its target path: the body goes
 * to a ".part" file beside the target and is moved over it only when complete, so a broken download
 * never leaves a model that looks present. A failed download is reported as false.
 */
namespace FortuneKit.LocalAi;

/// <summary>端末内AIのモデルファイルを取得する。</summary>
public sealed class LocalModelDownloader(LocalAiOptions options)
{
    /// <summary>モデルファイルの保存先。</summary>
    public string TargetPath => options.ModelPath;

    public bool IsModelPresent() => File.Exists(TargetPath) && new FileInfo(TargetPath).Length > 0;

    /// <summary>モデルを取得する。既にあれば何もせず true。失敗は false。</summary>
    public async Task<bool> DownloadAsync(CancellationToken ct = default)
    {
        if (IsModelPresent()) return true;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(TargetPath))!);
        var partPath = TargetPath + ".part";
        try
        {
            using var http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
            using var response = await http.GetAsync(options.ModelUrl, HttpCompletionOption.ResponseHeadersRead, ct);
            if (!response.IsSuccessStatusCode) return false;
            await using (var file = File.Create(partPath))
                await response.Content.CopyToAsync(file, ct);
            File.Move(partPath, TargetPath, overwrite: true);
            return true;
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException)
        {
            File.Delete(partPath);
            return false;
        }
    }
}
