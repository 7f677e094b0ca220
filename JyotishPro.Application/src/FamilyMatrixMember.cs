using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>家族マトリクスへの出力対象メンバー。表示名と計算済みのリーディング。</summary>
public sealed record FamilyMatrixMember(
    string DisplayName,
    JyotishReading Reading);
