/*
 * Renders a text report as RTF that Word opens: the lines of PlainTextReportBuilder, one paragraph
 * each, headings in bold and a larger size, every non-ASCII character written as a \uN? escape so
 * the file itself stays ASCII.
 */
using System.Text;
using JyotishPro.Application.Operations;

namespace JyotishPro.Pdf;

/// <summary>鑑定文のリッチテキスト（.rtf）を組み立てる。</summary>
public static class RtfReportBuilder
{
    public static string Build(TextReportExportRequest request)
    {
        var sb = new StringBuilder(@"{\rtf1\ansi\ansicpg932\deff0\uc1{\fonttbl{\f0\fnil\fcharset128 MS Mincho;}}");
        sb.Append(@"\viewkind4\f0\fs21").Append("\r\n");
        foreach (var line in PlainTextReportBuilder.BuildLines(request))
        {
            var heading = line.StartsWith('【') || line.StartsWith('■') || line.StartsWith('＝');
            sb.Append(heading ? @"{\b\fs24 " : "{");
            foreach (var ch in line)
            {
                sb.Append(ch switch
                {
                    '\\' or '{' or '}' => "\\" + ch,
                    '\t' => @"\tab ",
                    < (char)0x80 => ch.ToString(),
                    _ => $@"\u{(short)ch}?",
                });
            }

            sb.Append(@"}\par").Append("\r\n");
        }

        return sb.Append('}').ToString();
    }
}
