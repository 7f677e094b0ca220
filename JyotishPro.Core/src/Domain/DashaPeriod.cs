/*
 * One dasha period for a lord over a UTC span, with sub-periods nested in Children.
 */
using System;
using System.Collections.Generic;

namespace JyotishPro.Core.Domain;

public sealed record DashaPeriod(
    DashaLevel Level,
    Graha Lord,
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    IReadOnlyList<DashaPeriod> Children);
