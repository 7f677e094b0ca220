/*
 * Settings of the local AI layer: where the model file lives and where it is downloaded from,
 * which llama-server executable runs it, and the loopback port it listens on. Every value has a
 * default and can be set (or read from a settings file), so a try or test points it at this machine.
 */
namespace FortuneKit.LocalAi;

/// <summary>端末内AI（llama-server）とモデル取得の設定。</summary>
public sealed class LocalAiOptions
{
    /// <summary>モデルファイル（GGUF）の配置先。</summary>
    public string ModelPath { get; set; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FortuneKit", "models", "qwen2.5-1.5b-instruct-q4_k_m.gguf");

    /// <summary>モデルファイルの取得元。</summary>
    public string ModelUrl { get; set; } =
        "https://huggingface.co/Qwen/Qwen2.5-1.5B-Instruct-GGUF/resolve/main/qwen2.5-1.5b-instruct-q4_k_m.gguf";

    /// <summary>llama-server の実行ファイル。見つからなければ同名を PATH から探す。</summary>
    public string ServerPath { get; set; } = Path.Combine(
        AppContext.BaseDirectory, "llama-server", OperatingSystem.IsWindows() ? "llama-server.exe" : "llama-server");

    /// <summary>llama-server が待ち受ける 127.0.0.1 上のポート。</summary>
    public int Port { get; set; } = 18080;

    /// <summary>コンテキスト長（llama-server の -c）。</summary>
    public int ContextSize { get; set; } = 8192;

    /// <summary>起動してから /health が応答するまで待つ上限。</summary>
    public TimeSpan StartupTimeout { get; set; } = TimeSpan.FromSeconds(60);

    /// <summary>1回の生成要求の上限時間。</summary>
    public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromMinutes(5);
}
