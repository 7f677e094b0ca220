/*
 * Builds the lecturer kit's teaching material from one reading: the reading steps (lagna, Moon
 * sign and nakshatra, Sun, the nine grahas, dignities, current dasha; intermediate adds yogas,
 * Sade Sati and D9) and a multiple-choice quiz on the same chart. In the basic kit the first three
 * steps are worked examples and the rest are masked exercises; in the intermediate kit only the
 * lagna step is shown. Quiz distractors are fixed offsets from the right answer, which sits at a
 * position derived from it, so the same chart always gives the same quiz.
 */
using JyotishPro.Application.Operations;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;

namespace JyotishPro.Application.Learning;

/// <summary>講師キットの本文（読み解き手順と演習問題）を命式から組み立てる。</summary>
public static class LecturerKitContentBuilder
{
    public static IReadOnlyList<LecturerKitStepDto> BuildSteps(JyotishReading reading, LecturerKitLevel level)
    {
        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);
        var sun = reading.Positions.First(p => p.Graha == Graha.Sun);
        var active = VimshottariCalculator.FindActive(reading.VimshottariTimeline, reading.CurrentGochara.AsOfUtc);
        var steps = new List<(string Title, string Instruction, string Answer)>
        {
            ("ラグナを確認する", "第1室（上昇点）のラーシと度数を読みます。", $"{JyotishGlossary.JapaneseName(reading.Chart.AscendantRashi)} {reading.Chart.AscendantDegreeInRashi:0.0}度"),
            ("月のラーシとナクシャトラ", "月の在住ラーシと、出生の宿（ジャンマ・ナクシャトラ）・パダを読みます。", $"{JyotishGlossary.JapaneseName(moon.Rashi)}・第{moon.Nakshatra.Number}宿 {moon.Nakshatra.JapaneseKana} 第{moon.Nakshatra.Pada}パダ"),
            ("太陽の位置", "太陽の在住ラーシを読みます。", JyotishGlossary.JapaneseName(sun.Rashi)),
            ("9グラハの配置", "9グラハそれぞれの在住ラーシを一覧にします。", string.Join("／", reading.Positions.Select(p => $"{JyotishGlossary.JapaneseName(p.Graha)}:{JyotishGlossary.JapaneseName(p.Rashi)}"))),
            ("品位を見る", "各グラハの品位（高揚・定座・減衰など）を確認します。", string.Join("／", reading.Dignities.Select(d => $"{JyotishGlossary.JapaneseName(d.Graha)}:{JyotishGlossary.JapaneseName(d.Status)}"))),
            ("現在のダシャー", "評価基準日のマハーダシャーとアンタルダシャーを探します。", active is { } a ? $"{JyotishGlossary.JapaneseName(a.Maha.Lord)}期／{(a.Antar is null ? "-" : JyotishGlossary.JapaneseName(a.Antar.Lord) + "期")}" : "表示範囲外"),
        };
        if (level == LecturerKitLevel.Intermediate)
        {
            var formed = reading.Yogas.Where(y => y.IsFormed).Select(y => y.Name).ToList();
            steps.Add(("成立ヨーガ", "主要ヨーガのうち成立しているものを挙げます。", formed.Count > 0 ? string.Join("、", formed) : "成立なし"));
            steps.Add(("サデサティ", "土星と月ラーシの関係からサデサティの該当と局面を判定します。", reading.SadeSati.IsActive ? JyotishGlossary.JapaneseName(reading.SadeSati.Phase) : "非該当"));
            if (reading.VargaPositions.TryGetValue(VargaChart.D9, out var d9))
                steps.Add(("ナヴァームシャ（D9）", "D9での各グラハのラーシを読みます。", string.Join("／", d9.Select(p => $"{JyotishGlossary.JapaneseName(p.Graha)}:{JyotishGlossary.JapaneseName(p.Rashi)}"))));
        }

        var shown = level == LecturerKitLevel.Basic ? 3 : 1;
        return [.. steps.Select((s, i) => new LecturerKitStepDto(i + 1, s.Title, s.Instruction, s.Answer, i >= shown))];
    }

    public static IReadOnlyList<LecturerKitQuizDto> BuildQuiz(JyotishReading reading, IJyotishMasterProvider master, LecturerKitLevel level)
    {
        var moon = reading.Positions.First(p => p.Graha == Graha.Moon);
        var lagna = reading.Chart.AscendantRashi;
        var quiz = new List<LecturerKitQuizDto>
        {
            Choice("このチャートのラグナ（上昇宮）はどれですか。", (int)lagna, 12, i => JyotishGlossary.JapaneseName((Rashi)i),
                master.RashiMasters.FirstOrDefault(r => r.RashiNo == (int)lagna + 1)?.Description ?? ""),
            Choice("月が在住するラーシはどれですか。", (int)moon.Rashi, 12, i => JyotishGlossary.JapaneseName((Rashi)i),
                master.RashiMasters.FirstOrDefault(r => r.RashiNo == (int)moon.Rashi + 1)?.Description ?? ""),
            Choice($"出生の宿（第{moon.Nakshatra.Number}宿 {moon.Nakshatra.JapaneseKana}）の支配星はどれですか。", (int)moon.Nakshatra.RulingPlanet, 9, i => JyotishGlossary.JapaneseName((Graha)i),
                master.FindNakshatraDescription(moon.Nakshatra.Number) ?? ""),
        };
        if (level == LecturerKitLevel.Intermediate)
        {
            var first = reading.VimshottariTimeline.MahaDashaPeriods.First().Lord;
            quiz.Add(Choice("出生時に始まっているマハーダシャーの支配星はどれですか。", (int)first, 9, i => JyotishGlossary.JapaneseName((Graha)i),
                master.DashaLordThemes.FirstOrDefault(d => d.GrahaNo == (int)first + 1)?.Description ?? ""));
            var saturn = reading.CurrentGochara.Transits.First(t => t.Graha == Graha.Saturn);
            quiz.Add(Choice("評価基準日の土星は、出生の月から数えて第何室にありますか。", saturn.HouseFromMoon - 1, 12, i => $"第{i + 1}室",
                master.HouseMasters.FirstOrDefault(h => h.HouseNo == saturn.HouseFromMoon)?.Description ?? ""));
        }
        return quiz;
    }

    /// <summary>正解 answer（0 始まり、全 count 通り）と、+2・+4・+7 ずらした3つの誤答から4択を作る。</summary>
    private static LecturerKitQuizDto Choice(string question, int answer, int count, Func<int, string> label, string explanation)
    {
        var choices = new[] { 2, 4, 7 }.Select(d => label((answer + d) % count)).ToList();
        var at = answer % 4;
        choices.Insert(at, label(answer));
        return new LecturerKitQuizDto(question, choices, at, explanation);
    }
}
