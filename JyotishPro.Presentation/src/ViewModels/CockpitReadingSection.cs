/*
 * Immutable positional record pairing a section heading with its body, compared by value.
 */
namespace JyotishPro.Presentation.ViewModels;

public sealed record CockpitReadingSection(string Heading, string Body)
{
}
