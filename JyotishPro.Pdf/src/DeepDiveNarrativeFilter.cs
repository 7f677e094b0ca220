/*
 * Removes the deep-dive sections (【…深読み】 and 【テーマ別深掘り…】) from a reading text, so the
 * summary edition prints only the standard sections. A section runs from its 【…】 heading line to
 * the next heading line; every other line is kept as it is.
 */
namespace JyotishPro.Pdf;

/// <summary>鑑定文から深読み・深掘りの節を取り除く。</summary>
public static class DeepDiveNarrativeFilter
{
    public static string RemoveDeepDiveSections(string readingText)
    {
        var kept = new List<string>();
        var dropping = false;
        foreach (var line in (readingText ?? "").Split('\n'))
        {
            var t = line.Trim();
            if (t.StartsWith('【') && t.EndsWith('】'))
            {
                dropping = t.Contains("深読み") || t.Contains("深掘り");
            }

            if (!dropping)
            {
                kept.Add(line);
            }
        }

        return string.Join('\n', kept);
    }
}
