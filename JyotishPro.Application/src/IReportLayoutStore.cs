/*
 * Contract for the saved PDF report layout; Load returns null when nothing is saved, which means
 * the default layout.
 */
namespace JyotishPro.Application.Operations;

/// <summary>PDF鑑定書レイアウトの保存先。</summary>
public interface IReportLayoutStore
{
    ReportLayoutSettings? Load();
    void Save(ReportLayoutSettings settings);
}
