/*
 * Loads a CSV resource embedded in an assembly and turns each data row into a dictionary keyed by
 * the first row's column names. ReadText decodes the resource as UTF-8 without a leading
 * byte-order mark. Parse splits the text into rows and fields while honouring quotes. ReadRows
 * then pairs each later row with the header.
 */
using System.Reflection;

namespace JyotishPro.Core.Services;

/// <summary>
/// アセンブリに埋め込まれた CSV を見出し行付きの辞書行として読む。
/// </summary>
internal static class EmbeddedCsv
{
    public static IReadOnlyList<IReadOnlyDictionary<string, string>> ReadRows(Assembly assembly, string fileName)
    {
        var rows = Parse(ReadText(assembly, fileName));
        if (rows.Count == 0)
        {
            return Array.Empty<IReadOnlyDictionary<string, string>>();
        }

        var header = rows[0];
        var result = new List<IReadOnlyDictionary<string, string>>(rows.Count - 1);
        for (int r = 1; r < rows.Count; r++)
        {
            var row = rows[r];
            // A blank line parses as a row with one empty field and is skipped.
            if (row.Count == 1 && row[0].Length == 0) continue;
            var dict = new Dictionary<string, string>(header.Count, StringComparer.Ordinal);
            for (int i = 0; i < header.Count; i++)
            {
                // Short rows get empty strings for the missing columns, fields past the header's
                // length are dropped, and a repeated header name keeps the later column's value.
                dict[header[i]] = i < row.Count ? row[i] : "";
            }
            result.Add(dict);
        }
        return result;
    }

    private static string ReadText(Assembly assembly, string fileName)
    {
        // Matches any resource whose name ends with '.' plus the file name, ignoring case, so a
        // prefixed name such as X.Data.table.csv matches table.csv. SingleOrDefault throws
        // InvalidOperationException if two resources match.
        string resourceName = assembly.GetManifestResourceNames().SingleOrDefault(n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase))
            ?? throw new InvalidOperationException("埋め込みリソースが見つかりません: " + fileName + "。利用可能: " + string.Join(", ", assembly.GetManifestResourceNames()));

        using var stream = assembly.GetManifestResourceStream(resourceName) ?? throw new InvalidOperationException("埋め込みリソースを開けません: " + resourceName);
        using var reader = new StreamReader(stream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: true);
        string text = reader.ReadToEnd();
        // Removes a leading U+FEFF character if the decoded text still starts with one.
        if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
        return text;
    }

    /// <summary>
    /// Character-by-character state machine. Inside quotes every character, including commas and
    /// line breaks, goes into the field, and a doubled quote yields one quote. Outside quotes, a
    /// comma ends a field and CR, LF or CRLF ends a row.
    /// </summary>
    private static List<List<string>> Parse(string text)
    {
        var rows = new List<List<string>>();
        var current = new List<string>();
        var field = new System.Text.StringBuilder();

        void EndField()
        {
            current.Add(field.ToString());
            field.Clear();
        }
        void EndRow()
        {
            EndField();
            rows.Add(current);
            current = new List<string>();
        }

        bool inQuotes = false;
        int index = 0;
        while (index < text.Length)
        {
            char c = text[index];
            if (inQuotes)
            {
                if (c == '"')
                {
                    if (index + 1 < text.Length && text[index + 1] == '"')
                    {
                        field.Append('"');
                        index += 2;
                        continue;
                    }
                    inQuotes = false;
                    index++;
                    continue;
                }
                field.Append(c);
                index++;
                continue;
            }

            switch (c)
            {
                // A quote opens quoting even in the middle of a field, so a"b"c reads as abc.
                case '"':
                    inQuotes = true;
                    index++;
                    break;
                case ',':
                    EndField();
                    index++;
                    break;
                case '\r':
                    EndRow();
                    // CRLF is consumed as one break so it does not produce an extra empty row.
                    if (index + 1 < text.Length && text[index + 1] == '\n')
                    {
                        index += 2;
                    }
                    else
                    {
                        index++;
                    }
                    break;
                case '\n':
                    EndRow();
                    index++;
                    break;
                default:
                    field.Append(c);
                    index++;
                    break;
            }
        }

        // Flushes a last row that has no trailing newline. Text ending in a newline adds no empty
        // row, empty text yields no rows, and an unclosed quote keeps whatever it had collected.
        if (field.Length > 0 || current.Count > 0)
        {
            EndRow();
        }
        return rows;
    }
}
