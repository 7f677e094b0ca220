/*
 * Gives the fractional points for one groom group paired with one bride group.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaVashyaMatrixRow(
    string GroomGroup,
    string BrideGroup,
    double Points);
