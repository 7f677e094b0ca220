/*
 * The request code a customer sends to the vendor for a machine-bound licence.
 */
namespace FortuneKit.Licensing;

/// <summary>手動アクティベーション要求（販売元へ送る要求コード）。</summary>
public sealed record ManualActivationRequestResult(string RequestCode);
