/*
 * Maps reading themes to their detail view models and screens, keeps the sidebar selection in step
 * with the current screen, and turns the last computed reading into text for the assistant and for
 * social posts. The assistant prompt is built in a fixed order: instructions, then up to two
 * keyword-matched help answers, then the first sixteen glossary entries, then a chart summary. The
 * summary and the post topic both read LastReading and look up the active Vimshottari period at
 * the current UTC time. Each falls back to placeholder text when there is no reading or no active
 * period.
 */
using System.Text;
using JyotishPro.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Dasha;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel
{
    /// <summary>
    /// Themes without a case yield null, so callers must handle a missing detail view; unlike
    /// ScreenForTheme there is no fallback here.
    /// </summary>
    private ThemeDetailViewModel ThemeDetailViewModelFor(ThemeKind theme) => theme switch
    {
        ThemeKind.Wealth => ThemeWealth,
        ThemeKind.Health => ThemeHealth,
        ThemeKind.Relationship => ThemeRelationship,
        ThemeKind.Career => ThemeCareer,
        ThemeKind.Moving => ThemeMoving,
        _ => null
    };


    /// <summary>
    /// Any other theme, including an enum value not listed, goes to the life map screen rather than
    /// failing.
    /// </summary>
    private static AppScreen ScreenForTheme(ThemeKind theme) => theme switch
    {
        ThemeKind.Wealth => AppScreen.ThemeWealth,
        ThemeKind.Health => AppScreen.ThemeHealth,
        ThemeKind.Relationship => AppScreen.ThemeRelationship,
        ThemeKind.Career => AppScreen.ThemeCareer,
        ThemeKind.Moving => AppScreen.ThemeMoving,
        _ => AppScreen.ThemeLifeMap,
    };

    /// <summary>サイドバーの選択表示を現在の画面に合わせる。</summary>
    private void SyncNavSelection()
    {
        // The flag is true only while SelectedNavItem is assigned; the finally block clears it
        // even if the lookup throws.
        _isSyncingNav = true;
        try
        {
            // Three lookups in turn: the exact screen, then Intake (a screen with no nav item, such
            // as FirstRun or Activation, falls back to it; both the trial and the full nav lists
            // hold it), then the first item. The result is null only when NavItems is empty.
            SelectedNavItem =
                NavItems.FirstOrDefault(n => n.Screen == SelectedScreen) ??
                NavItems.FirstOrDefault(n => n.Screen == AppScreen.Intake) ??
                NavItems.FirstOrDefault();
        }
        finally
        {
            _isSyncingNav = false;
        }
    }

    protected override string BuildAssistantSystemPrompt(string question)
    {
        var sb = new StringBuilder();
        // These rules restrict answers to the sections appended below, so the section order here
        // is also what the assistant is shown.
        sb.AppendLine($"あなたは「{ProductName}」の操作アシスタントです。以下の使い方ガイド・用語辞典・現在の命式だけを根拠に、簡潔な日本語で答えてください。");
        sb.AppendLine("KP（クリシュナムルティ）サブロード理論・ジャイミニのチャラダシャー・タージカ年運法・ナーディ占星術・ムフールタ（択日）・レメディ（宝石やマントラの処方）は本ソフトの対象外の別体系です。聞かれた場合は対象外である旨を伝えるにとどめ、専門的な処方や断定はしないでください。");
        sb.AppendLine("結婚可否・健康上の判断など専門的な判断の代替になる断定はしないでください。");
        sb.AppendLine("回答は必ず日本語のみで書いてください（中国語・英語など他言語の単語を混ぜないこと）。");
        sb.AppendLine();
        sb.AppendLine("【使い方ガイド】");
        // Always one or two answers: either the best keyword matches or the first two catalog
        // entries.
        foreach (var faq in SelectRelevantFaq(question))
            sb.AppendLine("・" + faq);
        sb.AppendLine();
        sb.AppendLine("【用語辞典（抜粋）】");
        // The same first sixteen glossary entries are sent whatever the question asks.
        foreach (var entry in MasterCatalog.Glossary.Take(16))
            sb.AppendLine($"・{entry.Label}：{entry.Value}");
        sb.AppendLine();
        sb.AppendLine("【今の命式（表示中の結果）】");
        sb.AppendLine(CurrentReadingSummaryForAi());
        return sb.ToString();
    }

    /// <summary>AIアシスタントの問いに関連する使い方FAQを最大2件選ぶ（<see cref="MasterCatalog.Faq"/>のキーワード一致）。</summary>
    private static List<string> SelectRelevantFaq(string question)
    {
        // Each entry scores the number of its keywords found in the question, case-sensitively.
        // For example, entries scoring 3, 0 and 1 keep the 3 and the 1, in that order. Ties keep
        // catalog order because OrderByDescending is stable.
        var matched = MasterCatalog.Faq
            .Select(e => (Count: e.Match.Count(k => question.Contains(k, StringComparison.Ordinal)), e.Answer))
            .Where(x => x.Count > 0)
            .OrderByDescending(x => x.Count)
            .Take(2)
            .Select(x => x.Answer)
            .ToList();
        // 該当がなければ先頭の2件を返す。
        return matched.Count > 0 ? matched : [MasterCatalog.Faq[0].Answer, MasterCatalog.Faq[1].Answer];
    }

    private string CurrentReadingSummaryForAi()
    {
        var r = LastReading;
        // With no reading, a fixed notice stands in for the whole summary section.
        if (r is null)
            return "まだ命式を計算していません。";

        var sb = new StringBuilder();
        var chart = r.Chart;
        var ascNak = NakshatraLookup.Resolve(chart.AscendantSiderealLongitude, _master.NakshatraPadas);
        // First throws if the positions lack Chandra, so every reading must include the Moon.
        var moon = r.Positions.First(p => p.Graha == Graha.Moon);
        sb.AppendLine($"氏名: {DisplayNameOrGuest()}　流派: {CurrentRuleset.DisplayName}（{JyotishGlossary.JapaneseName(CurrentRuleset.Ayanamsa)}）");
        // The Moon's nakshatra is labelled as the person's own; the ascendant's nakshatra on the
        // next line is marked as reference only and not to be used for nakshatra questions.
        sb.AppendLine($"あなたのナクシャトラ（生まれ星・月のナクシャトラ）: 第{moon.Nakshatra.Number}宿 {moon.Nakshatra.SanskritName}（{moon.Nakshatra.JapaneseKana}）第{moon.Nakshatra.Pada}パダ");
        // The rashi enum value plus one gives a 1-based number, so enum value 0 prints as number
        // 1.
        sb.AppendLine($"ラグナ: 第{(int)chart.AscendantRashi + 1}番 {JyotishGlossary.JapaneseName(chart.AscendantRashi)}（{DegText(chart.AscendantDegreeInRashi)}）　" +
                      $"ラグナの宿（参考・ナクシャトラの質問への回答には使わないこと）: 第{ascNak.Number}宿 {ascNak.SanskritName}（{ascNak.JapaneseKana}）第{ascNak.Pada}パダ");
        sb.AppendLine("グラハ配置（9天体すべて）:");
        // Grahas are listed in enum order; a graha without a dignity entry shows a dash.
        foreach (var p in r.Positions.OrderBy(p => (int)p.Graha))
        {
            var dignity = r.Dignities.FirstOrDefault(d => d.Graha == p.Graha);
            sb.AppendLine($"　{JyotishGlossary.JapaneseName(p.Graha)}({JyotishGlossary.ShortCode(p.Graha)}): 第{(int)p.Rashi + 1}番 {JyotishGlossary.JapaneseName(p.Rashi)} {DegText(p.DegreeInRashi)}／" +
                          $"第{p.Nakshatra.Number}宿 {p.Nakshatra.SanskritName}（{p.Nakshatra.JapaneseKana}）第{p.Nakshatra.Pada}パダ／" +
                          $"品位: {(dignity is null ? "-" : JyotishGlossary.JapaneseName(dignity.Status))}{(p.IsRetrograde ? "／逆行" : "")}{(p.IsCombust ? "／コンバスト" : "")}");
        }
        // A null result prints an out-of-range line instead of period dates; a missing antardasha
        // prints a dash.
        var active = VimshottariCalculator.FindActive(r.VimshottariTimeline, DateTimeOffset.UtcNow);
        sb.AppendLine(active is { } a
            ? $"現行マハーダシャー: {JyotishGlossary.JapaneseName(a.Maha.Lord)}({JyotishGlossary.ShortCode(a.Maha.Lord)})（{Dt(a.Maha.StartUtc)}-{Dt(a.Maha.EndUtc)}）　" +
              $"現行アンタルダシャー: {(a.Antar is null ? "-" : $"{JyotishGlossary.JapaneseName(a.Antar.Lord)}({JyotishGlossary.ShortCode(a.Antar.Lord)})（{Dt(a.Antar.StartUtc)}-{Dt(a.Antar.EndUtc)}）")}"
            : "現行ダシャー: タイムライン範囲外");
        var formed = r.Yogas.Where(y => y.IsFormed).ToList();
        // Formed yogas are numbered from 1 in list order.
        sb.AppendLine(formed.Count > 0
            ? $"成立ヨーガは全{formed.Count}件: " + string.Join(" ", formed.Select((y, i) => $"{i + 1}. {y.Name}（{y.Category}）"))
            : "成立している主要ヨーガ: なし");
        // Either phase date may be absent and then prints as a dash.
        sb.AppendLine(r.SadeSati.IsActive
            ? $"サデサティ: 該当中（{JyotishGlossary.JapaneseName(r.SadeSati.Phase)}、{(r.SadeSati.PhaseStartUtc is { } phaseStart ? Dt(phaseStart) : "-")}-{(r.SadeSati.PhaseEndUtc is { } phaseEnd ? Dt(phaseEnd) : "-")}）"
            : "サデサティ: 非該当");
        var pan = r.BirthPanchanga;
        sb.AppendLine($"出生パンチャンガ: ティティ第{pan.TithiIndex}番{pan.TithiName}／ナクシャトラ第{pan.Nakshatra.Number}宿{pan.Nakshatra.JapaneseKana}／" +
                      $"ヨーガ第{pan.PanchangaYogaIndex}番{pan.PanchangaYogaName}／カラナ第{pan.KaranaIndex}番{pan.KaranaName}／ヴァーラ{VaraJa(pan.Vara)}");
        sb.AppendLine($"テーマ: {IntakeThemeText}");
        return sb.ToString();
    }

    /// <summary>
    /// The topic carries only the method, ascendant rashi, current maha lord and theme, never the
    /// name. It returns null when no reading exists.
    /// </summary>
    protected override string? BuildSocialPostTopicSummary()
    {
        var r = LastReading;
        if (r is null) return null;
        var active = VimshottariCalculator.FindActive(r.VimshottariTimeline, DateTimeOffset.UtcNow);
        var maha = active is { } a ? JyotishGlossary.JapaneseName(a.Maha.Lord) : "不明";
        return $"占術: インド占星術（ジョーティッシュ）／ラグナのラーシ: {JyotishGlossary.JapaneseName(r.Chart.AscendantRashi)}／" +
               $"現行ダシャー支配星: {maha}／テーマ: {IntakeThemeText}";
    }

    protected override IReadOnlyList<string>? SocialPostForbiddenTerms
    {
        get
        {
            // Both names are trimmed, and the same name can appear twice. The property returns
            // null rather than an empty list when neither name is set.
            var list = new List<string>();
            if (!string.IsNullOrWhiteSpace(IntakeDisplayName))
                list.Add(IntakeDisplayName.Trim());
            if (SelectedCustomer is not null && !string.IsNullOrWhiteSpace(SelectedCustomer.DisplayName))
                list.Add(SelectedCustomer.DisplayName.Trim());
            return list.Count > 0 ? list : null;
        }
    }
}
