/*
 * Pairs each theme value with the label shown for it.
 */
namespace JyotishPro.Presentation.ViewModels;

public sealed record PresentationThemeOption(PresentationTheme Theme, string Label);
