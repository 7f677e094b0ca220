/*
 * Flattens the master provider's rule tables into uniform MasterRow records for display, and holds
 * a fixed glossary and a keyword-to-answer help table. BuildMasterRows reads seven collections in
 * a fixed order: dignities, friendships, drishti rules, yogas, dosha rules, calendar elements and
 * divisional-chart rules. It appends one row per entry, with the first argument as a section label
 * that screens can group on. Row order follows that loop order and, except for the yogas, the
 * provider's own enumeration order. Glossary and Faq are static readonly collections built once
 * per process. Nothing here decides how Faq keywords are matched against a question.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Models;

namespace JyotishPro.Presentation.ViewModels;

/// <summary>
/// マスター規則カタログ・用語集・よくある質問の素材。
/// </summary>
public static class MasterCatalog
{
    /// <summary>品位・友好敵対・グラハ・ドリシュティ等の規則データをタブ区分付きの行へ組み立てる。</summary>
    public static IReadOnlyList<MasterRow> BuildMasterRows(IJyotishMasterProvider master)
    {
        // A null provider throws before any row is built, so callers never receive a partial list.
        ArgumentNullException.ThrowIfNull(master);
        // A new list is built on every call and nothing is cached, so each call re-reads the
        // provider's current data.
        var rows = new List<MasterRow>();

        // Each planet's dignity row packs exaltation, debilitation and own signs into the detail
        // column and the moolatrikona sign and range into the note column.
        foreach (var d in master.Dignities)
        {
            // Values are formatted by string interpolation, so each field shows whatever its
            // ToString produces.
            rows.Add(new MasterRow("品位（高揚/減衰/定座/MT）", d.Planet,
                $"高揚:{d.ExaltationSign}({d.ExaltationDegree}) / 減衰:{d.DebilitationSign}({d.DebilitationDegree}) / 定座:{d.OwnSigns}",
                $"MT: {d.MoolatrikonaSign} {d.MoolatrikonaRange}"));
        }

        // The three friendship groups are joined into one detail string, and the source-confidence
        // value becomes the note column.
        foreach (var f in master.Friendships)
        {
            rows.Add(new MasterRow("自然的友好敵対（ナイサルギカ・マイトリ）", f.Planet,
                $"友好:{f.FriendsNaisargika} / 中立:{f.NeutralsNaisargika} / 敵対:{f.EnemiesNaisargika}",
                f.SourceConfidence));
        }

        // Drishti fields pass through unchanged: aspected houses as the detail and Notes as the
        // note.
        foreach (var g in master.DrishtiRules)
        {
            rows.Add(new MasterRow("グラハ・ドリシュティ", g.Planet, g.AspectedHousesFromSelf, g.Notes));
        }

        // Yogas are the only collection reordered, ascending by No. OrderBy is stable, so yogas
        // with the same No keep provider order.
        foreach (var y in master.YogaConditions.OrderBy(y => y.No))
        {
            // The key joins number, name and category; No 3, name X and category Y give "3. X（Y）".
            rows.Add(new MasterRow("主要ヨーガ", $"{y.No}. {y.YogaName}（{y.Category}）", y.ConditionExpression, y.Remarks));
        }

        // Dosha rules use the item as the key and the content as the detail, with no reformatting.
        foreach (var m in master.ManglikDoshaRules)
        {
            rows.Add(new MasterRow("マンガル・ドーシャ", m.Item, m.Content, m.SourceConfidence));
        }

        // The note column combines the element count, the unit angle and the free-text detail, in
        // that order.
        foreach (var p in master.PanchangaFormulas)
        {
            // If TotalCount is 30 and UnitAngle is 12, the note starts "総数:30 単位角:12".
            rows.Add(new MasterRow("パンチャンガ5要素", p.Element, p.Formula, $"総数:{p.TotalCount} 単位角:{p.UnitAngle} {p.Detail}"));
        }

        // The key appends the division count to the chart name, so Varga D9 with DivisionCount 9
        // becomes "D9（9分割）".
        foreach (var v in master.VargaRules)
        {
            // The start rule becomes the detail column and Notes the note column.
            rows.Add(new MasterRow("分割図（ヴァルガ）規則", $"{v.Varga}（{v.DivisionCount}分割）", v.StartRule, v.Notes));
        }

        // When every provider collection is empty, the result is an empty list rather than null.
        return rows;
    }

    /// <summary>用語集（占星術用語を日本語で指す）。</summary>
    public static readonly IReadOnlyList<GlossaryEntry> Glossary =
    [
        new GlossaryEntry("ジョーティッシュ", "パラーシャラ系インド占星術。サイデリアル黄道帯（実際の星座位置基準）を使う点が、トロピカル黄道帯（春分点基準）を使う西洋占星術と異なる"),
        new GlossaryEntry("ラグナ（アセンダント）", "出生時刻に東の地平線から昇っていたラーシ（サイン）。命式の第1室となり、その人の基本的な性質・体質を表す基準点"),
        new GlossaryEntry("ラーシ", "サイデリアル黄道帯を30度ずつ12分割した区分（牡羊座〜魚座）。西洋12サインと境界・並びは同じだが、基準点（アヤナームシャの分だけずれる）が異なる別体系として扱う"),
        new GlossaryEntry("ハウス（バーヴァ）", "ラグナを第1室として12分割した生活領域。本製品はホールサイン方式（ラグナのラーシ全体を第1室とする）を既定とする"),
        new GlossaryEntry("グラハ（惑星）", "太陽・月・火星・水星・木星・金星・土星の7つの実在の天体に、月の軌道の交点であるラーフ（昇交点）・ケートゥ（降交点）を加えた9天体（ナヴァグラハ）。天王星以遠の外惑星は伝統的な体系のため使わない"),
        new GlossaryEntry("ナクシャトラ（宿）", "牡羊座0度を起点に13度20分ずつ27に分けた区分。月がどのナクシャトラにあるかがヴィムショッタリ・ダシャーの起点になるなど、性格・運命の読みで重視される"),
        new GlossaryEntry("パダ", "1つのナクシャトラをさらに4分割（各3度20分）した区分。ナヴァームシャ（D9）の配置と対応する"),
        new GlossaryEntry("アヤナームシャ", "サイデリアル黄道帯とトロピカル黄道帯のずれの角度。本製品はラーヒリ方式（Chitrapaksha）を既定とし、ラーマン・KP方式も選択できる"),
        new GlossaryEntry("分割図（ヴァルガ）", "出生図（D1・ラーシ図）をさらに細かく分割した副次的な図。本製品はD1（ラーシ）とD9（ナヴァームシャ）を必須とし、D2・D3・D7・D10・D12も提供する"),
        new GlossaryEntry("ナヴァームシャ（D9）", "1つのラーシを9分割した最重要の分割図。結婚・配偶者運や、出生図の惑星の潜在的な強さを見るために使われる"),
        new GlossaryEntry("高揚（ウッチャ）・減衰（ニーチャ）", "各惑星が最も力を発揮するラーシ（高揚）と、最も弱まるラーシ（減衰）。高揚と減衰は正反対のラーシになる"),
        new GlossaryEntry("定座（スワクシェートラ）", "惑星が支配する自分のラーシに在住していること。安定した力を持つとされる"),
        new GlossaryEntry("ムーラトリコーナ", "高揚に準じる特別な強さを持つ、惑星ごとに決まったラーシの範囲"),
        new GlossaryEntry("友好・敵対（マイトリ）", "惑星同士の関係性（自然的な友好敵対＋出生図での位置関係による一時的な友好敵対）。品位の強弱判定に使う"),
        new GlossaryEntry("グラハ・ドリシュティ", "惑星が及ぼすハウスへの影響（アスペクト）。全惑星が第7室へ影響し、火星は第4・8室、木星は第5・9室、土星は第3・10室にも及ぶ（西洋占星術の度数によるアスペクトとは別体系）"),
        new GlossaryEntry("コンバスト", "惑星が太陽に接近しすぎて、その力が弱まっているとされる状態"),
        new GlossaryEntry("ヴィムショッタリ・ダシャー", "120年周期で人生の時期を惑星が支配するとする、最重要の時期読み技法。出生時の月のナクシャトラから開始し、マハーダシャー（大運）→アンタルダシャー（副運）と入れ子で構成される"),
        new GlossaryEntry("マハーダシャー（MD）", "ヴィムショッタリ・ダシャーの大きな区分。9惑星が固定順序（ケートゥ→金星→太陽→月→火星→ラーフ→木星→土星→水星）でそれぞれ決まった年数を支配する"),
        new GlossaryEntry("アンタルダシャー（AD）", "マハーダシャーの中をさらに9分割した副運。マハーダシャーの支配星自身から始まる固定順序で進む"),
        new GlossaryEntry("バランス計算", "出生時点で最初のマハーダシャーがどれだけ経過済みかを、月のナクシャトラ内の経過割合から逆算する初期計算"),
        new GlossaryEntry("ヨーガ", "特定の惑星配置が成立させる、人生の特徴を表す組み合わせ技法。ガジャケーサリ・ヨーガ、パンチャ・マハープルシャ・ヨーガ（5種）、ラージャ・ヨーガ、ダーナ・ヨーガなど約20種類以上を判定する"),
        new GlossaryEntry("サデサティ", "土星が出生の月のラーシの前後（合計3ラーシ）を通過する約7年半の試練の期とされる期間。上昇期・ピーク期・下降期の3段階を持つ"),
        new GlossaryEntry("ゴーチャラ（トランジット）", "現在の惑星の実際の位置。出生の月ラーシから見たハウス位置により、吉凶の傾向を読む運勢技法"),
        new GlossaryEntry("パンチャンガ", "インド暦の5要素（ティティ・ナクシャトラ・ヨーガ・カラナ・ヴァーラ）。日々の吉凶や日運の目安として使われる"),
        new GlossaryEntry("アシュタクータ（グナ・ミラン）", "相性判断の伝統的な指標。ヴァルナ・ヴァシャ・ターラ・ヨニ・グラハマイトリ・ガナ・バコート・ナーディの8クータで合計36点満点として算出する（結婚可否を断定するものではない）"),
        new GlossaryEntry("マンガル・ドーシャ", "出生図で火星が特定のハウス（1・2・4・7・8・12室）にあることによる、伝統的に注意が必要とされる配置。定座・高揚・木星の関与などで相殺されるとされる条件がある"),
        new GlossaryEntry("流派（ruleset）", "アヤナームシャ・ノード方式・ハウス方式・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否などの設定の組み合わせ。本製品はラーヒリ方式を既定とし、他の流派やユーザー定義も選べる"),
        new GlossaryEntry("北インド式チャート", "正方形と対角線・菱形でハウスを表す、ラグナが常に上部固定位置になる図式（本製品の既定様式）"),
        new GlossaryEntry("南インド式チャート", "4×4のマス目でラーシを固定位置に配置する図式。ハウスではなくラーシそのものが位置を持つ"),
    ];

    /// <summary>よくある質問（照合キーワードと答え）。</summary>
    public static readonly IReadOnlyList<(string[] Match, string Answer)> Faq =
    [
        (new[] { "鑑定", "手順", "やり方", "始め", "入力", "計算", "出生", "生年月日" },
            "鑑定の手順: 左メニュー「鑑定入力」で氏名・性別・出生日時・出生地（都道府県→市区町村）を入力し、「命式を計算する」を押します。結果盤・詳細・ダシャー・運勢の各画面に反映されます。"),
        (new[] { "結果盤", "チャート", "北インド", "南インド", "様式", "見方", "D9", "ナヴァームシャ" },
            "結果盤の見方: 「結果盤」画面でD1（ラーシ）とD9（ナヴァームシャ）を並べて表示します。チャート様式（北インド式/南インド式）は「流派・設定」画面で切り替えられます。"),
        (new[] { "ダシャー", "マハー", "アンタル", "人生年表", "時期", "いつ" },
            "ダシャー人生年表: 「ダシャー」画面（看板機能）で、出生から生涯にわたるマハーダシャー9期を年表で一望できます。基準日を指定すると、その時点で有効なマハー/アンタルダシャーがハイライトされます。"),
        (new[] { "運勢", "年運", "月運", "日運", "今日", "パンチャンガ", "グラフ" },
            "運勢: 「運勢」画面で、年運（有効なダシャー＋主要惑星のゴーチャラ＋サデサティ該当）・月運・今日のパンチャンガ（ティティ・ナクシャトラ・ヨーガ・カラナ・ヴァーラ）を確認できます。"),
        (new[] { "相性", "アシュタクータ", "グナミラン", "結婚", "マンガル", "ドーシャ" },
            "相性鑑定: 「相性鑑定」画面でアシュタクータ（グナ・ミラン36点法）とマンガル・ドーシャの判定を表示します。伝統的な指標の紹介であり、結婚可否を断定するものではありません。"),
        (new[] { "ヨーガ", "品位", "高揚", "減衰", "ドリシュティ", "詳細" },
            "詳細画面: 「詳細」画面でナクシャトラ・品位（高揚/減衰/定座など）・グラハ・ドリシュティ・主要ヨーガ・分割図一覧（D2/D3/D7/D10/D12）を確認できます。"),
        (new[] { "PDF", "保存先", "保存", "出力", "鑑定書", "印刷", "フォルダ" },
            "PDF鑑定書: 左メニュー「PDF出力」で、標準/要約/ダシャー年表/相性の4種の鑑定書を作成できます。出力対象シートは選択できます。「作成のたびに保存先を選ぶ」のチェックを外すと既定フォルダへ直接保存されます。"),
        (new[] { "事典", "用語", "ナクシャトラ", "検索" },
            "用語・ナクシャトラ事典: 「ツール」画面の事典タブで、27宿108パダやヨーガの成立条件をキーワードで検索できます。"),
        (new[] { "流派", "設定", "アヤナームシャ", "ラーヒリ", "ラーマン", "変更", "ユーザー定義" },
            "流派の切替: 「流派・設定」画面でアヤナームシャ（ラーヒリ/ラーマン/KP）・チャート様式・ダシャー表示深度・マンガル・ドーシャ採否を切り替えられます。「ユーザー定義」で自由に組み合わせて保存できます。"),
        (new[] { "バックアップ", "復元" },
            "バックアップ: 「設定」→「バックアップ作成」で顧客データを暗号化して書き出します。"),
        (new[] { "顧客", "登録", "予約", "売上" },
            "顧客・予約・売上: 「顧客管理」で顧客を登録（出生日時・出生地を保存）、「予約・売上」で予約・売上を管理できます。"),
        (new[] { "ライセンス", "認証", "製品版", "認証キー", "体験版" },
            "ライセンス認証: 購入時にお渡しするライセンスキーを「手動認証」画面に貼り付けて「認証を実行」すると製品版になります。インターネット接続は不要です。"),
        (new[] { "KP", "ジャイミニ", "タージカ", "ナーディ", "ムフールタ", "レメディ" },
            "本製品はパラーシャラ系の標準体系を採用しています。KP方式はアヤナームシャの値のみ選択可能で、KPサブロード理論・ジャイミニのチャラダシャー・タージカ年運法・ナーディ占星術・ムフールタ（択日）・レメディ（処方）は別体系として対象外です。"),
    ];
}
