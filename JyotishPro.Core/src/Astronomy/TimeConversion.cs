/*
 * Turns a local birth wall-clock time and a zone ID into a UTC instant. It refuses times that fall
 * in a spring-forward gap and requires an explicit fold for times that repeat at fall-back. Zone
 * lookup accepts system IDs and falls back to converting IANA IDs to Windows IDs. Lookup problems
 * and time problems both surface as TimeConversionException.
 */
using System;
using System.Linq;

namespace JyotishPro.Core.Astronomy;

/// <summary>時刻変換の失敗。曖昧な局時を別 UTC に黙ってずらさないよう必ず例外にする。</summary>
public sealed class TimeConversionException : Exception
{
    public TimeConversionException(string message)
        : base(message)
    {
    }
}

/// <summary>局時→UTC の変換結果。fold の値も返す。</summary>
public sealed record UtcConversion(
    DateTimeOffset LocalDateTime,
    DateTimeOffset UtcDateTime,
    string TimeZoneId,
    int Fold);

/// <summary>
/// 局時から UTC への変換。存在しない時刻と重複する時刻を検出する。
/// </summary>
public static class LocalTimeConverter
{
    /// <summary>
    /// 現地の出生時刻を UTC に変換する。fold は省略可。
    /// 省略時に重複する時刻を渡すと TimeConversionException になる。
    /// </summary>
    public static UtcConversion ToUtc(int year, int month, int day, int hour, int minute, int second, string timeZoneId, int? fold = null)
    {
        TimeZoneInfo tz;
        try
        {
            tz = ResolveTimeZone(timeZoneId);
        }
        catch (TimeZoneNotFoundException)
        {
            throw new TimeConversionException("未知のタイムゾーン: " + timeZoneId);
        }
        catch (InvalidTimeZoneException)
        {
            throw new TimeConversionException("不正なタイムゾーン: " + timeZoneId);
        }
        var local = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified);

        if (tz.IsInvalidTime(local))
        {
            throw new TimeConversionException($"{local:s} は {timeZoneId} に存在しない時刻です（夏時間の開始）。");
        }

        // Outside an ambiguous time the fold is not used, but it is still echoed in the result, as
        // 0 when omitted.
        var foldValue = fold ?? 0;
        if (tz.IsAmbiguousTime(local))
        {
            if (fold is null)
            {
                throw new TimeConversionException($"{local:s} は {timeZoneId} で重複する時刻です（fold を指定してください）。");
            }
            // Offsets are sorted largest first, so fold 0 picks the first occurrence and fold 1
            // the later one; for offsets -4h and -5h, fold 0 uses -4h.
            var offsets = tz.GetAmbiguousTimeOffsets(local).OrderByDescending(o => o).ToArray();
            // An out-of-range fold is clamped when choosing the offset, yet the unclamped value is
            // returned as Fold.
            var chosen = offsets[Math.Clamp(foldValue, 0, offsets.Length - 1)];
            var convertedOffset = new DateTimeOffset(local, chosen);
            return new UtcConversion(convertedOffset, convertedOffset.ToUniversalTime(), timeZoneId, foldValue);
        }

        var offset = tz.GetUtcOffset(local);
        var converted = new DateTimeOffset(local, offset);
        return new UtcConversion(converted, converted.ToUniversalTime(), timeZoneId, foldValue);
    }

    /// <summary>Windows / IANA の両表記を解決する。</summary>
    public static TimeZoneInfo ResolveTimeZone(string id)
    {
        try
        {
            return TimeZoneInfo.FindSystemTimeZoneById(id);
        }
        catch (TimeZoneNotFoundException)
        {
            // Reached only when the ID is not a system ID; if conversion fails, the original
            // TimeZoneNotFoundException is rethrown and ToUtc maps it.
            if (TimeZoneInfo.TryConvertIanaIdToWindowsId(id, out var windowsId) && windowsId is not null)
            {
                return TimeZoneInfo.FindSystemTimeZoneById(windowsId);
            }
            throw;
        }
    }
}
