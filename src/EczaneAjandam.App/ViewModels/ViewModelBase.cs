/*
 * Shared ObservableObject base giving every view model property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace EczaneAjandam.App.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
