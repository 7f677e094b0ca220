/*
 * Bundles every computed part of one reading into one immutable record. Divisional chart positions
 * are kept per VargaChart, apart from the main Positions list.
 */
namespace JyotishPro.Core.Domain;

public sealed record JyotishReading(
    BirthChart Chart,
    IReadOnlyList<GrahaPosition> Positions,
    IReadOnlyDictionary<VargaChart, IReadOnlyList<GrahaPosition>> VargaPositions,
    IReadOnlyList<Dignity> Dignities,
    IReadOnlyList<GrahaDrishti> Drishtis,
    DashaTimeline VimshottariTimeline,
    GocharaSnapshot CurrentGochara,
    SadeSatiStatus SadeSati,
    IReadOnlyList<Yoga> Yogas,
    Panchanga BirthPanchanga);
