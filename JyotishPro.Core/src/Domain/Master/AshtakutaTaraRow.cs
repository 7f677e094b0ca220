/*
 * Names one star-count category by number, with IAST and kana names and a classification.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaTaraRow(
    int TaraNo,
    string TaraNameIast,
    string TaraNameKana,
    string Classification);
