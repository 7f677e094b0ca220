using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Domain.Master;

/// <summary>
/// 惑星マスタの1行分。
/// Graha 番号に紐づき、UI表示名(和名)とKarakatva(Vedic Karaka)を集約する。
/// </summary>
public sealed record GrahaMasterRow(
    int GrahaNo,
    string SanskritName,
    string JapaneseName,
    string ShortCode,
    string Karakatva,
    string NaturalTendency,
    string Description);
