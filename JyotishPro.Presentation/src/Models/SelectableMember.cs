/*
 * Wraps a customer list item with an observable selection flag for batch jobs.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace JyotishPro.Presentation.Models;

/// <summary>一括処理画面で選択できる顧客の行。</summary>
public sealed partial class SelectableMember(CustomerListItem customer) : ObservableObject
{
    public CustomerListItem Customer { get; } = customer;
    public string DisplayName => Customer.DisplayName;

    /// <summary>
    /// The toolkit generates an IsSelected property that raises change notifications.
    /// </summary>
    [ObservableProperty]
    private bool _isSelected;
}
