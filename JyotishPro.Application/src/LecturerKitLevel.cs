/*
 * The course levels of the lecturer kit.
 */
namespace JyotishPro.Application.Operations;

/// <summary>講師キットの難易度（初級・中級）。</summary>
public enum LecturerKitLevel
{
    Basic,
    Intermediate,
}
