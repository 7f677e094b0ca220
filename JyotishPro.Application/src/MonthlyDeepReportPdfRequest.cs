using FortuneKit.Application.Operations;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>月運深掘りレポートPDFの生成リクエスト</summary>
/// <param name="CustomerName">顧客名</param>
/// <param name="Year">対象年</param>
/// <param name="PersonReading">計算済みの読み解き結果（月次割当の対象）</param>
/// <param name="OutputDirectory">PDFの出力先ディレクトリ</param>
/// <param name="Profile">納品物に載せる占術家プロフィール。未指定なら null</param>
/// <param name="IsTrial">試し読みなら true</param>
/// <param name="DesignThemeId">デザインテーマID。未指定なら null</param>
public sealed record MonthlyDeepReportPdfRequest(
    string CustomerName,
    int Year,
    JyotishReading PersonReading,
    string OutputDirectory,
    PractitionerProfile? Profile = null,
    bool IsTrial = false,
    string? DesignThemeId = null);
