/*
 * Scores one pair of animal symbols with fractional points and a text basis.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaYoniMatrixRow(
    string AnimalA,
    string AnimalB,
    double Points,
    string Basis);
