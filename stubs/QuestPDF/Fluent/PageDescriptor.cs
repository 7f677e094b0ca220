/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * One page setting (size, margins, colour, default text style) with its header, content, footer and
 * foreground slots. The content flows over as many sheets as it needs; header and footer repeat on each sheet,
 * and the foreground (e.g. a watermark) is drawn over the whole sheet, margins included.
 */
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent;

public sealed class PageDescriptor
{
    private readonly Container header = new(), content = new(), footer = new(), foreground = new();
    private float left, top, right, bottom;
    private Color color = Colors.White;
    private Func<TextStyle, TextStyle> style = s => s;

    internal PageSize SheetSize { get; private set; } = PageSizes.A4;

    public void Size(PageSize pageSize) => SheetSize = pageSize;

    public void MarginHorizontal(float value) => left = right = value;

    public void MarginVertical(float value) => top = bottom = value;

    public void PageColor(Color color) => this.color = color;

    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => style = handler;

    public IContainer Header() => header;

    public IContainer Content() => content;

    public IContainer Footer() => footer;

    public IContainer Foreground() => foreground;

    internal void ApplyStyle()
    {
        TextStyle root = style(TextStyle.Default);
        foreach (Container slot in new[] { header, content, footer, foreground })
        {
            slot.ApplyStyle(root);
        }
    }

    /// <summary>Draws the next sheet; true once the content is all drawn.</summary>
    internal bool DrawPage(RenderContext c)
    {
        c.PageNumber++;
        float w = SheetSize.Width, h = SheetSize.Height, innerWidth = w - left - right, innerHeight = h - top - bottom;
        using (SKPaint paint = new() { Color = color.ToSkia() })
        {
            c.Canvas.DrawRect(0, 0, w, h, paint);
        }

        Plan head = header.Measure(c, innerWidth, innerHeight);
        Plan foot = footer.Measure(c, innerWidth, innerHeight - head.Height);
        float bodyHeight = innerHeight - head.Height - foot.Height;
        Plan body = content.Measure(c, innerWidth, bodyHeight);
        if (head.Fit != Fit.Full || foot.Fit != Fit.Full || body.Fit == Fit.Wrap)
        {
            throw new InvalidOperationException($"The content of page {c.PageNumber} needs more space than the page has (an element is larger than a page, or a ShowEntire block cannot fit on one page).");
        }

        content.Draw(c, left, top + head.Height, innerWidth, bodyHeight);
        header.Draw(c, left, top, innerWidth, head.Height);
        footer.Draw(c, left, h - bottom - foot.Height, innerWidth, foot.Height);
        foreground.Draw(c, 0, 0, w, h);
        return body.Fit == Fit.Full;
    }
}
