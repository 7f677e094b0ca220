/*
 * Immutable set of options that choose how a chart is computed and displayed.
 */
namespace JyotishPro.Core.Domain;

public sealed record ChartSettings(
    string RulesetId,
    AyanamsaType Ayanamsa,
    NodeType Node,
    HouseSystem PrimaryHouseSystem,
    bool ShowBhavaChalitSupplement,
    ChartStyle ChartStyle,
    DashaDisplayDepth DashaDepth,
    bool ApplyManglikDosha);
