/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A paragraph of spans. Lines break at spaces and between any two wide characters, so Japanese wraps without
 * spaces; closing marks (、。」...) are kept off the start of a line and opening brackets off its end; a word
 * wider than the line is broken per character. Line height is a factor of the font size where set, otherwise
 * the font's own spacing. A paragraph that runs over a page goes on with its next line.
 */
using System.Text;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Elements;

internal sealed class TextElement : Element
{
    private const string NoLineStart = "、。，．）」』】〕〉》！？：；ー…ぁぃぅぇぉっゃゅょァィゥェォッャュョ";
    private const string NoLineEnd = "（「『【〔〈《";

    private List<Line>? lines;
    private float laidWidth = float.NaN;
    private int index;

    internal List<TextSpanDescriptor> Spans { get; } = [];

    internal override void ApplyStyle(TextStyle style) => Spans.ForEach(span => span.Resolved = span.Style.Over(style));

    internal override Plan Measure(RenderContext c, float w, float h)
    {
        List<Line> all = Lines(c, w);
        float used = 0;
        int i = index;
        for (; i < all.Count && used + all[i].Height <= h + Eps; i++)
        {
            used += all[i].Height;
        }

        if (all.Count > 0 && i == index)
        {
            return Plan.Wrap;
        }

        return new Plan(all.Count == 0 ? 0 : all.Max(line => line.Width), used, i == all.Count ? Fit.Full : Fit.Partial);
    }

    internal override void Draw(RenderContext c, float x, float y, float w, float h)
    {
        List<Line> all = Lines(c, w);
        float used = 0;
        for (; index < all.Count && used + all[index].Height <= h + Eps; index++)
        {
            // Each line starts at the left edge: this stub has no text alignment, unlike QuestPDF,
            // where text can be centred, right-aligned or justified.
            float left = x;
            foreach (Piece piece in all[index].Pieces)
            {
                using SKPaint paint = new() { Color = piece.Style.ColorValue?.ToSkia() ?? SKColors.Black, IsAntialias = true };
                foreach (var (text, font) in c.Runs(piece.Text, piece.Style))
                {
                    c.Canvas.DrawText(text, left, y + used + all[index].Baseline, SKTextAlign.Left, font, paint);
                    left += font.MeasureText(text);
                }
            }

            used += all[index].Height;
        }

        if (index >= all.Count)
        {
            index = 0;
        }
    }

    /// <summary>Lines for this width; kept while the width stays, except where page numbers change the text.</summary>
    private List<Line> Lines(RenderContext c, float w)
    {
        if (lines is null || Math.Abs(laidWidth - w) > 0.001f || Spans.Exists(span => span.Kind != SpanKind.Text))
        {
            lines = Layout(c, w);
            laidWidth = w;
        }

        return lines;
    }

    private List<Line> Layout(RenderContext c, float w)
    {
        List<Line> result = [];
        List<Piece> pieces = [];
        float width = 0;
        bool wrapped = false;
        TextStyle style = Spans.Count > 0 ? Spans[0].Resolved : TextStyle.Default;

        void Finish()
        {
            if (pieces.Count > 0 && pieces[^1].Text.TrimEnd() is var kept && kept.Length < pieces[^1].Text.Length)
            {
                float keptWidth = c.Measure(kept, pieces[^1].Style);
                width += keptWidth - pieces[^1].Width;
                pieces[^1] = pieces[^1] with { Text = kept, Width = keptWidth };
            }

            float height = 0, baseline = 0;
            foreach (Piece piece in pieces.Count > 0 ? pieces : [new Piece("", style, 0)])
            {
                SKFont font = c.Font(piece.Style);
                SKFontMetrics m = font.Metrics;
                float lineHeight = piece.Style.LineHeightValue is float factor ? factor * font.Size : font.Spacing;
                if (lineHeight > height)
                {
                    height = lineHeight;
                    baseline = (lineHeight - (m.Descent - m.Ascent)) / 2 - m.Ascent;
                }
            }

            result.Add(new Line([.. pieces], width, height, baseline));
            pieces.Clear();
            width = 0;
        }

        void Add(string text, float textWidth)
        {
            if (pieces.Count > 0 && ReferenceEquals(pieces[^1].Style, style))
            {
                pieces[^1] = pieces[^1] with { Text = pieces[^1].Text + text, Width = pieces[^1].Width + textWidth };
            }
            else
            {
                pieces.Add(new Piece(text, style, textWidth));
            }

            width += textWidth;
        }

        foreach (TextSpanDescriptor span in Spans)
        {
            style = span.Resolved;
            foreach (string atom in Atoms(span.Kind switch
            {
                SpanKind.PageNumber => c.PageNumber.ToString(),
                SpanKind.TotalPages => c.TotalPages.ToString(),
                _ => span.Text,
            }))
            {
                bool space = atom[0] is ' ' or '\t';
                if (atom == "\n")
                {
                    Finish();
                    wrapped = false;
                    continue;
                }

                if (space && pieces.Count == 0 && wrapped)
                {
                    continue;
                }

                float atomWidth = c.Measure(atom, style);
                if (!space && pieces.Count > 0 && width + atomWidth > w + Eps)
                {
                    Finish();
                    wrapped = true;
                }

                if (space || atomWidth <= w + Eps)
                {
                    Add(atom, atomWidth);
                    continue;
                }

                foreach (Rune rune in atom.EnumerateRunes())
                {
                    float runeWidth = c.Measure(rune.ToString(), style);
                    if (pieces.Count > 0 && width + runeWidth > w + Eps)
                    {
                        Finish();
                        wrapped = true;
                    }

                    Add(rune.ToString(), runeWidth);
                }
            }
        }

        if (pieces.Count > 0)
        {
            Finish();
        }

        return result;
    }

    /// <summary>
    /// Units no line break may split: a run of spaces, a run of narrow characters (a Latin word or number), one
    /// wide character, or a newline; closing marks join the unit before them, opening brackets the unit after.
    /// </summary>
    private static List<string> Atoms(string text)
    {
        List<string> atoms = [];
        StringBuilder unit = new();
        int kind = -1;
        foreach (Rune rune in text.EnumerateRunes())
        {
            int k = rune.Value switch { '\r' => -2, '\n' => 0, ' ' or '\t' => 1, < 0x2000 => 2, _ => 3 };
            if (k == -2)
            {
                continue;
            }

            if (k != kind || k is 0 or 3)
            {
                Flush();
            }

            unit.Append(rune.ToString());
            kind = k;
        }

        Flush();
        return atoms;

        void Flush()
        {
            if (unit.Length == 0)
            {
                return;
            }

            string atom = unit.ToString();
            unit.Clear();
            bool joins = atoms.Count > 0 && atom != "\n" && atom[0] is not (' ' or '\t') && atoms[^1] != "\n" && atoms[^1][0] is not (' ' or '\t')
                && (NoLineStart.Contains(atom[0]) || NoLineEnd.Contains(atoms[^1][^1]));
            if (joins)
            {
                atoms[^1] += atom;
            }
            else
            {
                atoms.Add(atom);
            }
        }
    }

    private sealed record Piece(string Text, TextStyle Style, float Width);

    private sealed record Line(List<Piece> Pieces, float Width, float Height, float Baseline);
}
