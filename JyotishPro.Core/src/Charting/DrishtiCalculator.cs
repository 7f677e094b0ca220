/*
 * Lists each planet's aspects as house offsets counted from its own place, together with the house
 * it occupies in the chart. The offsets come from a semicolon-separated rule text, except for Rahu
 * and Ketu, which always get only the seventh.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Charting;

public static class DrishtiCalculator
{
    public static IReadOnlyList<GrahaDrishti> ComputeAll(
        IReadOnlyList<GrahaPosition> positions,
        BirthChart chart,
        IReadOnlyList<GrahaDrishtiRuleRow> rules) => positions.Select(p => ComputeOne(p, chart, rules)).ToList();

    private static GrahaDrishti ComputeOne(GrahaPosition p, BirthChart chart, IReadOnlyList<GrahaDrishtiRuleRow> rules)
    {
        int house = ChartGeometry.HouseOfRashi(p.Rashi, chart);
        var offsets = OffsetsFor(p.Graha, rules);
        return new GrahaDrishti(p.Graha, house, offsets);
    }

    private static IReadOnlyList<int> OffsetsFor(Graha graha, IReadOnlyList<GrahaDrishtiRuleRow> rules)
    {
        if (graha is Graha.Rahu or Graha.Ketu) return new[] { 7 };
        var row = rules.First(r => MasterTextParsing.ParseGraha(r.Planet) == graha);
        // Text such as 4;7;8 becomes [4, 7, 8] and blank entries are dropped; a non-numeric entry
        // makes int.Parse throw. First throws if the planet has no rule row.
        return row.AspectedHousesFromSelf
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(int.Parse)
            .ToList();
    }
}
