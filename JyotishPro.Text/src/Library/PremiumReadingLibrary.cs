/*
 * Gathers the reading entries of nine separate libraries into one read-only list. The list is
 * built on first request and then reused for the life of the process, and a static on/off switch
 * sits alongside it.
 */
namespace JyotishPro.Text.Library;

using System;
using System.Collections.Generic;

/// <summary>
/// A single premium-tier reasoned narrative block.
/// </summary>
public sealed record PremiumReadingEntry(
    string SectionKey,
    string Key,
    string Title,
    string Body);

/// <summary>
/// Standalone premium reasoned-narrative corpus.
/// </summary>
public static class PremiumReadingLibrary
{
    public static bool Enabled { get; set; }

    /// <summary>
    /// Lazy defers the build until the first AllEntries call, and its default thread-safety mode
    /// runs BuildAllEntries only once, even if several threads ask at once.
    /// </summary>
    private static readonly Lazy<IReadOnlyList<PremiumReadingEntry>> AllEntriesLazy =
        new(BuildAllEntries);

    public static IEnumerable<PremiumReadingEntry> AllEntries() => AllEntriesLazy.Value;

    private static IReadOnlyList<PremiumReadingEntry> BuildAllEntries()
    {
        // Entries keep the order of these AddRange calls, and each library's own order is
        // preserved; keys are not checked for duplicates across libraries.
        var list = new List<PremiumReadingEntry>();
        list.AddRange(GrahaRashiLibrary.Entries);
        list.AddRange(NakshatraLibrary.Entries);
        list.AddRange(YogaLibrary.Entries);
        list.AddRange(GrahaBhavaLibrary.Entries);
        list.AddRange(DashaLordDomainLibrary.Entries);
        list.AddRange(MdAdPairLibrary.Entries);
        list.AddRange(SadeSatiGocharaLibrary.Entries);
        list.AddRange(AshtakutaLibrary.Entries);
        list.AddRange(LagnaLibrary.Entries);
        return list;
    }
}
