/*
 * Checks in the background whether a newer version of the product is out. The address of the
 * update feed is a setting, the environment variable FORTUNEKIT_UPDATE_URL (none set: no check);
 * the feed answers GET <address>/<productId>.json with {"version": "x.y.z", "url": "<download page>"}.
 * When that version is newer than the running program, the user is told on the owner window and
 * may open the download page. With silent, a failed check says nothing.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Windows;

namespace FortuneKit.Wpf;

/// <summary>更新の有無を裏で確かめて知らせる。</summary>
public static class UpdatePrompt
{
    public static void StartBackgroundCheck(Window owner, string productId, bool silent)
    {
        var feed = Environment.GetEnvironmentVariable("FORTUNEKIT_UPDATE_URL");
        if (string.IsNullOrWhiteSpace(feed)) return;
        var current = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
        _ = Task.Run(async () =>
        {
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
                using var doc = JsonDocument.Parse(await http.GetStringAsync($"{feed.TrimEnd('/')}/{productId}.json"));
                var latest = Version.Parse(doc.RootElement.GetProperty("version").GetString()!);
                var page = doc.RootElement.TryGetProperty("url", out var url) ? url.GetString() : null;
                if (latest <= current) return;
                owner.Dispatcher.Invoke(() =>
                {
                    var open = MessageBox.Show(owner, $"新しいバージョン {latest} が公開されています（現在 {current}）。\nダウンロードページを開きますか？",
                        "更新のお知らせ", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes;
                    if (open && !string.IsNullOrWhiteSpace(page)) Process.Start(new ProcessStartInfo(page) { UseShellExecute = true });
                });
            }
            catch (Exception ex)
            {
                if (!silent)
                    owner.Dispatcher.Invoke(() => MessageBox.Show(owner, "更新を確認できませんでした: " + ex.Message, "更新のお知らせ",
                        MessageBoxButton.OK, MessageBoxImage.Warning));
            }
        });
    }
}
