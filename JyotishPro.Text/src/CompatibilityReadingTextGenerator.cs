/*
 * Builds a complete compatibility reading as one string from an already computed AshtakutaResult.
 * Generate appends headed sections to a single StringBuilder in a fixed order: overall score,
 * per-kuta details, an optional premium deep dive, a Nadi/Bhakut caution, Mars affliction for each
 * side, hints and a closing disclaimer. Every section except the closing ends with a blank line.
 * The text comes from AshtakutaReadingMaster, JyotishGlossary, AshtakutaLibrary and the branding
 * profile.
 */
using System.Text;
using JyotishPro.Application.Operations;
using JyotishPro.Application.Readings;
using JyotishPro.Core.Domain;
using JyotishPro.Text.Library;

namespace JyotishPro.Text;

/// <summary>
/// 相性診断（アシュタクータ＝グナ・ミラン36点法）の読み解き本文を生成する既定実装。
/// 新郎側・新婦側それぞれの月ラーシ・月ナクシャトラをもとに8クータの点数を判定し、
/// その意味と総合得点を、伝統的なアシュタクータの古典的な説明を土台に解説する静的な説明文を反す（presentation only）。
/// 出力済み結果のみを参照する。
/// </summary>
public sealed class CompatibilityReadingTextGenerator : ICompatibilityReadingTextGenerator
{
    public string Generate(AshtakutaResult compatibility)
    {
        ArgumentNullException.ThrowIfNull(compatibility);

        var sb = new StringBuilder();
        AppendOverall(sb, compatibility);
        AppendKutaDetails(sb, compatibility);
        // The deep dive appears only when the premium library flag is on. It sits between the kuta
        // details and the caution section.
        if (PremiumReadingLibrary.Enabled)
            AppendAshtakutaDeepDive(sb, compatibility);
        AppendNadiBhakootCaution(sb, compatibility);
        AppendManglikDosha(sb, compatibility);
        AppendHints(sb, compatibility);
        AppendClosing(sb);
        // TrimEnd drops the line terminator left by the closing section's final AppendLine.
        return sb.ToString().TrimEnd();
    }

    private static void AppendOverall(StringBuilder sb, AshtakutaResult c)
    {
        sb.AppendLine("【総合所見（アシュタクータ＝グナ・ミラン36点法）】");
        // The "0.#" format shows at most one decimal, so 27.5 prints as "27.5" and 28.0 as "28".
        // The band text is chosen from the unrounded total.
        sb.AppendLine(
            "新郎側・新婦側それぞれの月ラーシ・月ナクシャトラをもとに、伝統的な8クータで相性を測ると、総合点はおよそ" +
            $"{c.TotalPoints:0.#} / {c.MaxPoints:0.#}点です。" +
            $"{AshtakutaReadingMaster.DescribeTotal(c.TotalPoints)}");
        sb.AppendLine("この点数は結婚の可否を機械的に断定するものではなく、伝統的な相性指標のひとつの目安としてご覧ください。実際の関係性は、日々のコミュニケーションや価値観の共有によって育まれるものです。");
        sb.AppendLine();
    }

    private static void AppendKutaDetails(StringBuilder sb, AshtakutaResult c)
    {
        sb.AppendLine("【クータ別詳細（8クータ）】");
        // Sorting by the enum value makes the section order independent of how Kutas was filled.
        foreach (var k in c.Kutas.OrderBy(k => k.Type))
        {
            sb.AppendLine($"■ {JyotishGlossary.JapaneseName(k.Type)}クータ（{k.Points:0.#} / {k.MaxPoints:0.#}点）");
            sb.AppendLine(AshtakutaReadingMaster.Describe(k.Type));
            // The rationale line is skipped when Detail is null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(k.Detail))
                sb.AppendLine($"判定根拠：{k.Detail}");
        }
        sb.AppendLine();
    }

    private static void AppendAshtakutaDeepDive(StringBuilder sb, AshtakutaResult c)
    {
        sb.AppendLine("【アシュタクータ深読み】");
        sb.AppendLine("8クータそれぞれについて、得点の高低に応じた深読み解説をご紹介します。");
        foreach (var k in c.Kutas.OrderBy(k => k.Type))
        {
            // A kuta counts as good when it earns at least half its maximum. For example, Yoni at
            // 2 of 4 gives 0.5 and counts as good. Math.Max keeps a zero maximum from becoming the
            // divisor.
            bool isGoodScore = k.Points / Math.Max(k.MaxPoints, 1) >= 0.5;
            var entry = AshtakutaLibrary.Find(k.Type, isGoodScore);
            // A kuta with no library entry for its score level is silently left out.
            if (entry is not null)
            {
                sb.AppendLine($"■ {entry.Title}");
                sb.AppendLine(entry.Body);
            }
        }
        sb.AppendLine();
    }

    private static void AppendNadiBhakootCaution(StringBuilder sb, AshtakutaResult c)
    {
        var nadi = c.Kutas.FirstOrDefault(k => k.Type == KutaType.Nadi);
        var bhakut = c.Kutas.FirstOrDefault(k => k.Type == KutaType.Bhakoot);
        // A kuta missing from the list never triggers the caution. One present with zero or fewer
        // points does.
        bool nadiZero = nadi is not null && nadi.Points <= 0;
        bool bhakutZero = bhakut is not null && bhakut.Points <= 0;
        // The whole section, heading included, is omitted unless at least one of the two kutas
        // scored zero.
        if (!nadiZero && !bhakutZero) return;

        sb.AppendLine("【留意点（ナーディ・バコート）】");
        sb.AppendLine(AshtakutaReadingMaster.NadiBhakootWarning);
        if (nadiZero)
            sb.AppendLine("ナーディ・クータが0点（ナーディ・ドーシャ）です。伝統的にはナーディ・バコートは総合点が高くても個別に重視される項目とされ、一部の流派ではこの2クータのいずれかが0点の場合に特に慎重な検討をすすめる考え方があります。相殺条件（パダの相違など）に該当する場合は緩和されるとされます。");
        if (bhakutZero)
            sb.AppendLine("バコート・クータが0点（バコート・ドーシャ）です。両者の月ラーシ間の位置関係に基づく伝統的な指標で、両者の月ラーシ支配星が同一の場合は相殺されるとされます。");
        sb.AppendLine();
    }

    private static void AppendManglikDosha(StringBuilder sb, AshtakutaResult c)
    {
        sb.AppendLine("【マンガル・ドーシャ（火星の障り）】");
        AppendManglikSide(sb, "新郎側", c.GroomManglik);
        AppendManglikSide(sb, "新婦側", c.BrideManglik);
        sb.AppendLine("マンガル・ドーシャは火星がラグナ・第2・第4・第7・第8・第12室のいずれかに在住することで生じるとされる伝統的な指標です。相殺条件に該当する場合や、双方に該当がある場合は実務上「相殺される」とする考え方が一般的です。障りの有無のみで関係の可否を判断するものではありません。");
        sb.AppendLine();
    }

    private static void AppendManglikSide(StringBuilder sb, string label, ManglikDoshaResult m)
    {
        // When neither basis applies, a single "not applicable" line is written and cancellation
        // reasons are not shown.
        if (!m.IsManglikFromLagna && !m.IsManglikFromMoon)
        {
            sb.AppendLine($"・{label}：ラグナ基準・月基準ともマンガル・ドーシャの該当なし。");
            return;
        }
        var bases = new List<string>();
        if (m.IsManglikFromLagna) bases.Add("ラグナ基準");
        if (m.IsManglikFromMoon) bases.Add("月基準");
        // Cancellation reasons are joined with "・" and are listed only if there is at least one.
        var cancel = m.CancellationReasons.Count > 0
            ? $"相殺条件に該当：{string.Join("・", m.CancellationReasons)}。"
            : "相殺条件への該当は確認されていません。";
        sb.AppendLine($"・{label}：{string.Join("・", bases)}でマンガル・ドーシャの該当あり。{cancel}");
    }

    private static void AppendHints(StringBuilder sb, AshtakutaResult c)
    {
        sb.AppendLine("【関係を深めるヒント】");
        // Kutas are ranked by the share of their maximum earned, not by raw points, so Varna at 1
        // of 1 outranks Nadi at 7 of 8. First throws if Kutas is empty. Because OrderBy and
        // OrderByDescending are stable, ties go to the earlier kuta in the list.
        var best = c.Kutas.OrderByDescending(k => k.Points / Math.Max(k.MaxPoints, 1)).First();
        var weakest = c.Kutas.OrderBy(k => k.Points / Math.Max(k.MaxPoints, 1)).First();
        sb.AppendLine($"8クータの中では{JyotishGlossary.JapaneseName(best.Type)}クータの適合度が特に高く出ています。{AshtakutaReadingMaster.Describe(best.Type)} この面での相性の良さを、お互いの信頼関係の土台として活かしやすいでしょう。");
        // When every ratio is equal, both sorts pick the same first kuta. The weak-point sentence
        // is then skipped rather than naming the best kuta twice.
        if (weakest.Type != best.Type)
            sb.AppendLine($"一方、{JyotishGlossary.JapaneseName(weakest.Type)}クータの適合度は相対的に低めです。点数の低さはそのまま関係の優劣を表すものではなく、意識して補い合うポイントとして捉えることをおすすめします。");
        sb.AppendLine();
    }

    private static void AppendClosing(StringBuilder sb)
    {
        sb.AppendLine("【鑑定にあたって】");
        // The shared branding disclaimer comes before the reading-specific disclaimer.
        sb.AppendLine(JyotishBranding.DefaultProfile.Disclaimer);
        sb.AppendLine("本鑑定はアシュタクータ（グナ・ミラン36点法）に基づく伝統的な相性指標の紹介であり、結婚の可否を断定するものではありません。相手との関係を決めつけず、対話の参考としてお使いください。");
    }
}
