/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Sets the colour of a line.
 */
using QuestPDF.Elements;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class LineDescriptor
{
    private readonly LineElement line;

    internal LineDescriptor(LineElement line) => this.line = line;

    public LineDescriptor LineColor(Color color)
    {
        line.Color = color;
        return this;
    }
}
