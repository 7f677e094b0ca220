/*
 * One saved cockpit note as the history list shows it: the stored entry's fields plus the
 * display line (date, theme, elapsed time and text) built by the cockpit.
 */
namespace JyotishPro.Presentation.ViewModels;

public sealed record CockpitNoteListItem(string EntryId, DateTimeOffset SavedAt, string Theme, int ElapsedSeconds, string Text, string DisplayText);
