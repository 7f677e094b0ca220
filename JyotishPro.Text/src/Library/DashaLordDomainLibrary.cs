/*
 * Premium dasha-lord x life-domain entries: the nine lords times the six life themes of
 * ThemeScoreCalculator (their names are the domain keys). Each body joins the lord's master dasha
 * theme with the master descriptions of the theme's houses. Find matches "lord:domain" and returns
 * null on a miss.
 */
using JyotishPro.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Text.Library;

/// <summary>ダシャーの支配星×人生の分野の文章ライブラリ（9星×6分野）。</summary>
public static class DashaLordDomainLibrary
{
    /// <summary>分野キー（総合運・金運・健康・恋愛結婚・仕事・住まい移動）。</summary>
    public static IReadOnlyList<string> DomainKeys { get; } = [.. ThemeScoreCalculator.AllThemes.Select(t => t.ToString())];

    public static IReadOnlyList<PremiumReadingEntry> Entries => All;

    public static string DomainLabel(string domainKey) => ThemeScoreCalculator.DisplayName(Enum.Parse<ThemeKind>(domainKey));

    public static PremiumReadingEntry? Find(Graha lord, string domainKey) =>
        All.FirstOrDefault(e => e.Key == $"{lord}:{domainKey}");

    private static readonly IReadOnlyList<PremiumReadingEntry> All =
    [
        .. from lord in Enum.GetValues<Graha>()
           from theme in ThemeScoreCalculator.AllThemes
           let name = JyotishGlossary.JapaneseName(lord)
           let houses = ThemeScoreCalculator.HousesFor(theme)
           select new PremiumReadingEntry(
               "ダシャーlord×分野",
               $"{lord}:{theme}",
               $"{name}期×{ThemeScoreCalculator.DisplayName(theme)}",
               $"{ReadingMaster.DashaLordTheme(ReadingMaster.Embedded, lord)}\n" +
               $"{ThemeScoreCalculator.DisplayName(theme)}は{string.Join("・", houses.Select(h => $"第{h}室"))}で読みます。" +
               string.Join(" ", houses.Select(h => ReadingMaster.HouseTheme(ReadingMaster.Embedded, h))) +
               $" {name}期には、{name}の象意（{ReadingMaster.GrahaKeywordShort(lord)}）がこの分野を通して表れやすいとされます。"),
    ];
}
