/*
 * Stand-in for QuestPDF (not used: its licence charges larger companies).
 * The result of measuring an element: the size it takes in the space offered and how much of it fits.
 */
namespace QuestPDF.Elements;

internal readonly record struct Plan(float Width, float Height, Fit Fit)
{
    internal static readonly Plan Wrap = new(0, 0, Fit.Wrap);
}
