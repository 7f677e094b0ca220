/*
 * Gives the standard one-paragraph reading of a graha in a house (1-12): the house's master name
 * and significations with the graha's short keywords. A house without a master row gets a
 * generic sentence, so Get never returns null.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Text;

/// <summary>惑星がハウス（室）に在住するときの標準の日本語読解。</summary>
public static class PlanetHouseReadingMaster
{
    /// <summary>惑星+室の読解を取得する。室マスターが無い室は汎化文を返す。</summary>
    public static string Get(Graha graha, int house)
    {
        var row = ReadingMaster.Embedded.HouseMasters.FirstOrDefault(h => h.HouseNo == house);
        var name = JyotishGlossary.JapaneseName(graha);
        return row is null
            ? $"{name}は第{house}室に在住しています。"
            : $"{name}は第{house}室（{row.JapaneseName}：{row.Karakatva}）に在住し、{name}の象意（{ReadingMaster.GrahaKeywordShort(graha)}）がこの室の領域に表れやすい配置です。";
    }
}
