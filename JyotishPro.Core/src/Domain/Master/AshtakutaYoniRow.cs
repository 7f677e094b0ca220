/*
 * Gives a numbered lunar mansion's animal symbol and gender, plus a confidence label.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaYoniRow(
    int NakshatraNo,
    string NakshatraName,
    string YoniAnimal,
    string Gender,
    string Confidence);
