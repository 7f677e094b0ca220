/*
 * Writes the appointments whose scheduled local date falls in [FromDate, FromDate + Days) to an
 * iCalendar file (RFC 5545): one VEVENT per appointment with its start in UTC, the customer and
 * theme as summary and the status and memo as description. Text values are escaped, lines end in
 * CRLF and are folded at 75 octets.
 */
using System.Text;
using FortuneKit.Pdf;
using JyotishPro.Application.Operations;

namespace JyotishPro.Pdf;

/// <summary>予約を iCalendar (.ics) に書き出す。</summary>
public sealed class IcsExporter : IIcsExporter
{
    public IcsExportResult Export(IcsExportRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.OutputDirectory))
        {
            throw new ArgumentException("Output directory is required.", nameof(request));
        }

        Directory.CreateDirectory(request.OutputDirectory);
        var toDate = request.FromDate.AddDays(request.Days);
        var events = request.Appointments
            .Where(a => DateOnly.FromDateTime(a.ScheduledAt.DateTime) >= request.FromDate && DateOnly.FromDateTime(a.ScheduledAt.DateTime) < toDate)
            .OrderBy(a => a.ScheduledAt)
            .ToList();

        var stamp = DateTimeOffset.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'");
        var sb = new StringBuilder();
        void Line(string text) => sb.Append(Fold(text)).Append("\r\n");
        Line("BEGIN:VCALENDAR");
        Line("VERSION:2.0");
        Line("PRODID:-//JyotishPro//Appointments//JA");
        Line("CALSCALE:GREGORIAN");
        foreach (var a in events)
        {
            Line("BEGIN:VEVENT");
            Line($"UID:{Escape(a.AppointmentId)}@jyotishpro");
            Line($"DTSTAMP:{stamp}");
            Line($"DTSTART:{a.ScheduledAt.UtcDateTime:yyyyMMdd'T'HHmmss'Z'}");
            Line($"SUMMARY:{Escape($"鑑定：{a.CustomerName} 様" + (string.IsNullOrWhiteSpace(a.Theme) ? "" : $"（{a.Theme}）"))}");
            Line($"DESCRIPTION:{Escape($"状態：{a.Status}\n{a.Memo}".TrimEnd())}");
            Line("END:VEVENT");
        }

        Line("END:VCALENDAR");

        var path = Path.Combine(request.OutputDirectory, PdfReportComponents.MakeSafeFileName(
            $"予約カレンダー_{request.FromDate:yyyyMMdd}_{DateTime.Now:yyyyMMdd_HHmmss}.ics"));
        File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        return new IcsExportResult(path, new FileInfo(path).Length, events.Count, DateTimeOffset.Now,
            $"予約カレンダー（{request.FromDate:yyyy/MM/dd}から{request.Days}日間・{events.Count}件）を書き出しました。");
    }

    private static string Escape(string value) =>
        value.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\n").Replace("\n", "\\n");

    /// <summary>Folds at 75 octets without splitting a UTF-8 character; continuation lines start with a space.</summary>
    private static string Fold(string line)
    {
        var sb = new StringBuilder();
        var octets = 0;
        for (var i = 0; i < line.Length; i++)
        {
            var len = char.IsHighSurrogate(line[i]) && i + 1 < line.Length ? 2 : 1;
            var size = Encoding.UTF8.GetByteCount(line.AsSpan(i, len));
            if (octets + size > 75)
            {
                sb.Append("\r\n ");
                octets = 1;
            }

            sb.Append(line, i, len);
            octets += size;
            i += len - 1;
        }

        return sb.ToString();
    }
}
