/*
 * The editions of the reading report; Full (the default) is the standard report.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定書の種類（標準・要約・ダシャー年表・相性・一生）。</summary>
public enum ReportExportKind
{
    Full,
    Summary,
    DashaTimeline,
    Compatibility,
    Lifetime,
}
