/*
 * The PDF kinds the premium batch export can make for every customer.
 */
namespace JyotishPro.Application.Operations;

/// <summary>一括量産で作るPDFの種類（開運手帳・差分レポート・月運深掘り）。</summary>
public enum PremiumBatchKind
{
    Techo,
    Diff,
    Monthly,
}
