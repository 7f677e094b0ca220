/*
 * Row 1 of the yoga master: Gajakesari, Jupiter in a kendra counted from the Moon.
 */
using JyotishPro.Core.Domain;

namespace JyotishPro.Core.Yogas;

public static partial class YogaEvaluator
{
    private static (bool, string) Gajakesari(Ctx c)
    {
        var house = c.HouseFromMoon(Graha.Jupiter);
        bool satisfied = house is 1 or 4 or 7 or 10;
        return (satisfied, $"木星は月から第{house}室（{(satisfied ? "ケンドラ" : "非ケンドラ")}）。");
    }
}
