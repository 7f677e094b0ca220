/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * Style of a text span.
 */
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class TextSpanDescriptorExtensions
{
    public static T FontSize<T>(this T descriptor, float value) where T : TextSpanDescriptor =>
        Edit(descriptor, s => s with { FontSizeValue = value });

    public static T FontColor<T>(this T descriptor, Color color) where T : TextSpanDescriptor =>
        Edit(descriptor, s => s with { ColorValue = color });

    public static T LineHeight<T>(this T descriptor, float? factor) where T : TextSpanDescriptor =>
        Edit(descriptor, s => s with { LineHeightValue = factor });

    public static T SemiBold<T>(this T descriptor) where T : TextSpanDescriptor => Edit(descriptor, s => s with { WeightValue = 600 });

    public static T Bold<T>(this T descriptor) where T : TextSpanDescriptor => Edit(descriptor, s => s with { WeightValue = 700 });

    public static T Italic<T>(this T descriptor, bool value = true) where T : TextSpanDescriptor =>
        Edit(descriptor, s => s with { ItalicValue = value });

    private static T Edit<T>(T descriptor, Func<TextStyle, TextStyle> edit) where T : TextSpanDescriptor
    {
        descriptor.Style = edit(descriptor.Style);
        return descriptor;
    }
}
