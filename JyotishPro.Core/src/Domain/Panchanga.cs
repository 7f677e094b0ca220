namespace JyotishPro.Core.Domain;

/// <summary>ある時刻の天体位置ベースの暦（パンチャーンガ）。</summary>
/// <param name="DateUtc">対象日時（UTC）</param>
/// <param name="TithiIndex">月日（1〜30）</param>
/// <param name="TithiName">月日名（シュクラ・パクシャ ○日／クリシュナ・パクシャ ○日）</param>
/// <param name="Nakshatra">この時刻の月が位置する月宿</param>
/// <param name="PanchangaYogaIndex">ヨーガ（1〜27）</param>
/// <param name="PanchangaYogaName">ヨーガ名</param>
/// <param name="KaranaIndex">カラナ（1〜11）</param>
/// <param name="KaranaName">カラナ名</param>
/// <param name="Vara">曜日</param>
public sealed record Panchanga(
    DateTimeOffset DateUtc,
    int TithiIndex,
    string TithiName,
    Nakshatra Nakshatra,
    int PanchangaYogaIndex,
    string PanchangaYogaName,
    int KaranaIndex,
    string KaranaName,
    DayOfWeek Vara);
