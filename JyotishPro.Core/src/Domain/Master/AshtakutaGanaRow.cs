/*
 * Assigns a numbered, named lunar mansion its temperament, stored as plain text.
 */
namespace JyotishPro.Core.Domain.Master;
public sealed record AshtakutaGanaRow(
    int NakshatraNo,
    string NakshatraName,
    string Gana);
