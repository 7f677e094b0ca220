using FortuneKit.Presentation.ViewModels;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    private sealed partial record ReadingSnapshotDto(
        int Year,
        int Month,
        int Day,
        int Hour,
        int Minute,
        string PlaceName,
        string DisplayName,
        string Theme,
        string RulesetId);
}
