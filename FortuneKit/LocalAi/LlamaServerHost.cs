/*
 * Hosts a local llama.cpp llama-server: on first need it finds the model file and the server
 * executable, starts the server on 127.0.0.1 with the configured port, waits until /health answers,
 * and then sends OpenAI-compatible chat requests to /v1/chat/completions. When the files are missing
 * or the server does not come up, IsAvailable() is false and callers fall back to offline text.
 * Dispose kills the server process.
 */
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FortuneKit.LocalAi;

/// <summary>端末内で llama-server を起動・管理し、チャット補完を仲介する。</summary>
public sealed class LlamaServerHost : IDisposable
{
    private readonly LocalAiOptions _options;
    private readonly HttpClient _http;
    private readonly object _gate = new();
    private Process? _process;
    private bool _startFailed;

    public LlamaServerHost(LocalAiOptions options)
    {
        _options = options;
        _http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{options.Port}/"), Timeout = options.RequestTimeout };
    }

    /// <summary>
    /// サーバーが応答できるか。未起動ならモデルと実行ファイルを探して起動し、/health の応答を待つ。
    /// 起動に一度失敗した後は false を返し続ける。
    /// </summary>
    public bool IsAvailable()
    {
        lock (_gate)
        {
            if (_process is { HasExited: false }) return true;
            if (_startFailed || !File.Exists(_options.ModelPath) || FindServer() is not { } exe) return false;
            StopProcess();

            var psi = new ProcessStartInfo(exe)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var arg in new[] { "-m", _options.ModelPath, "--host", "127.0.0.1", "--port", _options.Port.ToString(), "-c", _options.ContextSize.ToString() })
                psi.ArgumentList.Add(arg);
            _process = Process.Start(psi)!;
            // Output is drained so the server never blocks on a full pipe.
            _process.OutputDataReceived += (_, _) => { };
            _process.ErrorDataReceived += (_, _) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            var deadline = DateTime.UtcNow + _options.StartupTimeout;
            while (DateTime.UtcNow < deadline && !_process.HasExited)
            {
                if (IsHealthy()) return true;
                Thread.Sleep(200);
            }
            StopProcess();
            _startFailed = true;
            return false;
        }
    }

    /// <summary>
    /// システムプロンプトと利用者メッセージで /v1/chat/completions を呼び、応答本文を返す。
    /// サーバーが使えない・応答が得られないときは null。
    /// </summary>
    public async Task<string?> CompleteAsync(string systemPrompt, string userMessage, CancellationToken ct = default)
    {
        if (!await Task.Run(IsAvailable, ct)) return null;
        try
        {
            var body = new
            {
                messages = new[] { new { role = "system", content = systemPrompt }, new { role = "user", content = userMessage } },
                temperature = 0.3,
                stream = false,
            };
            using var request = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            using var response = await _http.PostAsync("v1/chat/completions", request, ct);
            if (!response.IsSuccessStatusCode) return null;
            var json = JsonNode.Parse(await response.Content.ReadAsStringAsync(ct));
            var content = json?["choices"]?[0]?["message"]?["content"]?.GetValue<string>()?.Trim();
            return string.IsNullOrEmpty(content) ? null : content;
        }
        catch (Exception) when (!ct.IsCancellationRequested)
        {
            return null;
        }
    }

    public void Dispose()
    {
        lock (_gate) StopProcess();
        _http.Dispose();
    }

    private bool IsHealthy()
    {
        try
        {
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            using var response = _http.Send(new HttpRequestMessage(HttpMethod.Get, "health"), cts.Token);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException)
        {
            return false;
        }
    }

    private string? FindServer()
    {
        var path = _options.ServerPath;
        if (File.Exists(path)) return path;
        var name = Path.GetFileName(path);
        return (Environment.GetEnvironmentVariable("PATH") ?? "")
            .Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)
            .Select(dir => Path.Combine(dir, name))
            .FirstOrDefault(File.Exists);
    }

    private void StopProcess()
    {
        if (_process is null) return;
        if (!_process.HasExited) _process.Kill(entireProcessTree: true);
        _process.WaitForExit();
        _process.Dispose();
        _process = null;
    }
}
