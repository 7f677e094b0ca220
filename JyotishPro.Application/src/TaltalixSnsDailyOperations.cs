/*
 * Immutable positional records that hold finished display strings and numbers for one-day, weekly,
 * nine-planet and monthly transit cards, with the weekly card built from daily cards.
 */
using System;
using System.Collections.Generic;

namespace JyotishPro.Application.Operations;

/// <summary>Minimal panchanga snapshot for a single day.</summary>
public sealed record SnsTodayPanchangaCard(
    DateOnly Date,
    string TithiLabel,
    string NakshatraLabel,
    string PanchangaYogaLabel,
    string KaranaLabel,
    string VaraLabel);

/// <summary>
/// Nothing here checks how many daily cards there are or whether they follow WeekStart.
/// </summary>
public sealed record SnsWeekPanchangaCard(
    DateOnly WeekStart,
    IReadOnlyList<SnsTodayPanchangaCard> Days);

public sealed record SnsGrahaRow(
    string ShortCode,
    string Name,
    string RashiLabel,
    string NakshatraLabel);

public sealed record SnsNineGrahasCard(string SubjectLabel, IReadOnlyList<SnsGrahaRow> Grahas);

/// <summary>
/// HouseFromMoon is a plain int with no range check.
/// </summary>
public sealed record SnsGocharaRow(
    string Name,
    string RashiLabel,
    int HouseFromMoon,
    string Tendency);

public sealed record SnsMonthGocharaCard(
    DateOnly MonthStart,
    string SubjectLabel,
    IReadOnlyList<SnsGocharaRow> Transits);
