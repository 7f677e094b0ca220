/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * A slot holding at most one child; empty, it takes no space. Every decoration (padding, border, ...) is a
 * container around the next one, as in QuestPDF's fluent chains.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

internal class Container : Element, IContainer
{
    internal Element? Child { get; set; }

    internal static T Attach<T>(IContainer container, T child) where T : Element
    {
        ((Container)container).Child = child;
        return child;
    }

    /// <summary>The element itself when it already is a <typeparamref name="T"/> (so calls in a row combine), else a new one attached to it; <paramref name="edit"/> is applied to it.</summary>
    internal static T Reuse<T>(IContainer container, Action<T> edit) where T : Element, new()
    {
        T element = container as T ?? Attach(container, new T());
        edit(element);
        return element;
    }

    internal override Plan Measure(RenderContext c, float w, float h) => Child?.Measure(c, w, h) ?? new Plan(0, 0, Fit.Full);

    internal override void Draw(RenderContext c, float x, float y, float w, float h) => Child?.Draw(c, x, y, w, h);

    internal override void ApplyStyle(TextStyle style) => Child?.ApplyStyle(style);
}
