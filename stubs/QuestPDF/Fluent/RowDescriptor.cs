/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Adds items to a row: relative (share of the free width by weight), constant (fixed width) or auto (content width).
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class RowDescriptor
{
    internal RowElement Row { get; } = new();

    public IContainer RelativeItem(float size = 1) => Add(RowElement.Kind.Relative, size);

    public IContainer ConstantItem(float size) => Add(RowElement.Kind.Constant, size);

    public IContainer AutoItem() => Add(RowElement.Kind.Auto, 0);

    private Container Add(RowElement.Kind kind, float size)
    {
        Container item = new();
        Row.Items.Add((kind, size, item));
        return item;
    }
}
