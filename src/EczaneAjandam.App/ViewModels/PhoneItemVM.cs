/*
 * Holds one editable phone entry of a patient, with its number, optional label, primary flag and
 * WhatsApp flag as bindable properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EczaneAjandam.App.ViewModels;

public partial class PhoneItemVM : ObservableObject
{
    [ObservableProperty] private string phoneNumber = string.Empty;
    [ObservableProperty] private string? label;
    [ObservableProperty] private bool isPrimary;

    /// <summary>Can receive a direct WhatsApp message (wa.me link). Defaults on for a
    /// newly added number — most working phones are on WhatsApp — and can be unchecked.</summary>
    [ObservableProperty] private bool usesWhatsApp = true;
}
