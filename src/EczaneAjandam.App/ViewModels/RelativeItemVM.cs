/*
 * Holds one editable relative row of the patient form. Each field raises change notifications, and
 * a negative relative type index is reset to zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EczaneAjandam.App.ViewModels;

public partial class RelativeItemVM : ObservableObject
{
    [ObservableProperty] private string firstName = string.Empty;
    [ObservableProperty] private string lastName = string.Empty;
    [ObservableProperty] private string phoneNumber = string.Empty;
    [ObservableProperty] private bool usesWhatsApp = true;
    [ObservableProperty] private bool isPrimaryContact;

    // 0=Eş ... RelativeType enum sırasıyla.
    [ObservableProperty] private int relativeTypeIndex;

    partial void OnRelativeTypeIndexChanged(int value)
    {
        // Only negatives are corrected here. Larger indexes are clamped when saving.
        if (value < 0)
            RelativeTypeIndex = 0;
    }
}
