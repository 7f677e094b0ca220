namespace JyotishPro.Presentation.Models;

/// <summary>
/// 今週の準備 1 行。
/// </summary>
public sealed record CustomerAlert(string DisplayName, string When, string Detail);
