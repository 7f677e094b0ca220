namespace JyotishPro.Application.Operations;

/// <summary>鑑定のPDF出力レイアウト（章一覧と既定の表示／非表示）を一箇所に固定する静的カタログ。</summary>
/// <remarks>
/// 章の並び自体もプロダクト仕様に属する（PDF生成側の出力順と一致せねばならない）ため、
/// UI やエンドポイントからは動的に組み立てず、ここを唯一の真実として参照する。
/// <para><b>標準章</b>: 現在の出生情報・流派から計算済みの内容で、出生未入力でも出す（命式・グラハ・品位・
/// ダシャー・ヨーガ・領域リーディング・鑑定本文）。</para>
/// <para><b>生涯章</b>: トランジット／ダシャー蓄積資産の束ね（生涯の読み解き）。
/// <b>出生データ未入力時は描かない</b>。</para>
/// <para>既定はすべて表示。</para>
/// </remarks>
public static class ReportLayoutCatalog
{
    /// <summary>標準章一覧（出生未入力でも出す、計算済み内容）。</summary>
    public static IReadOnlyList<ReportChapterInfo> StandardChapters { get; } =
    [
        new("overview", "鑑定の概要", "出生データと採用流派・命式の基本事実"),
        new("chart", "命式盤（D1＋D9）", "命式（D1 ラーシ）とナヴァームシャ（D9）の併置"),
        new("graha", "グラハ配置", "9グラハの在住ラーシ・度数・ナクシャトラ"),
        new("dignity", "品位（ディグニティ）", "高揚・定座・友好敵対などが示す星の強さ"),
        new("dasha-sadesati", "ダシャーとサデサティ", "今の時期を支配する星と、土星の試練期の該当状況"),
        new("dasha-gochara-overlay", "ダシャー×ゴーチャラ重ね年表", "マハーダシャーの帯に、サデサティ期間と土星ゴーチャラの傾向を重ねた独自の可視化"),
        new("dasha-guide", "ダシャー完全ガイド", "ヴィムショッタリ9惑星それぞれの期間と読み（解説文庫L3連動）"),
        new("yoga", "成立している主要ヨーガ", "命式に成立が認められた吉凶の組み合わせ"),
        new("yoga-guide", "ヨーガ完全ガイド", "検出対象24種の成立条件と読み（解説文庫L6連動）"),
        new("domain-reading", "領域リーディング", "12バーヴァ（ハウス）を人生領域へ整理した読み解き"),
        new("narrative", "鑑定本文", "九惑星とナクシャトラが照らす、あなたへの言葉"),
    ];

    /// <summary>生涯章一覧（トランジット／ダシャー蓄積資産の束ね。出生データ必須）。</summary>
    public static IReadOnlyList<ReportChapterInfo> LifetimeChapters { get; } =
    [
        new("lifetime-overview", "一生の見取り図", "ラグナ・月のナクシャトラ・主要ヨーガの要約"),
        new("dasha-overview", "ダシャー総覧", "出生から120歳までのマハーダシャー9期の年表"),
        new("dasha-periods", "マハーダシャー各期（全9期）", "各期の支配星の在住・品位・時期テーマ・アンタルダシャー内訳・関連ヨーガ"),
        new("dasha-deepdive", "マハーダシャー期深読み", "解説文庫による各期×6分野の深読みと、実際のMD-AD組み合わせの深読み"),
        new("sadesati-lifetime", "サデサティ生涯一覧", "出生から100年間で該当するサデサティ期間の一覧"),
        new("dasha-gochara-overlay", "ダシャー×ゴーチャラ重ね年表", "マハーダシャーの帯に、サデサティ期間と土星ゴーチャラの傾向を重ねた独自の可視化"),
        new("dasha-guide", "ダシャー完全ガイド", "ヴィムショッタリ9惑星それぞれの期間と読み（解説文庫L3連動）"),
        new("yoga-guide", "ヨーガ完全ガイド", "検出対象24種の成立条件と読み（解説文庫L6連動）"),
        new("domain-reading", "領域リーディング", "12バーヴァ（ハウス）を人生領域へ整理した読み解き"),
    ];

    /// <summary>既定のレイアウト設定（出生の有無に依らず、標準章＋生涯章をすべて表示で返す）。
    /// 生涯章は出生未入力時にはPDFで描かれないため、この設定を渡しても内容上は効かない。</summary>
    public static ReportLayoutSettings CreateDefault() =>
        new([.. StandardChapters.Select(c => new ReportChapterSetting(c.Key, true))],
            [.. LifetimeChapters.Select(c => new ReportChapterSetting(c.Key, true))]);
}

/// <summary>PDF出力の章1件を表す表示用メタデータ（キーと表示名・説明）。</summary>
public sealed record ReportChapterInfo(string Key, string DisplayName, string Description);
