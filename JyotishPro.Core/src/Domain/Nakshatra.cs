/*
 * Holds one nakshatra's number, names, ruling graha and pada together.
 */
namespace JyotishPro.Core.Domain;

public sealed record Nakshatra(int Number, string SanskritName, string JapaneseKana, Graha RulingPlanet, int Pada);
