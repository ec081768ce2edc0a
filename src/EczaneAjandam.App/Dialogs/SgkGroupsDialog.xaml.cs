/*
 * Hosts the list of state insurance invoice groups and lets the user delete one. The view model
 * comes from the app's service container, and the caller must await InitAsync to fill it.
 */
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class SgkGroupsDialog : ContentDialog
{
    public SgkGroupsViewModel ViewModel { get; }

    public SgkGroupsDialog()
    {
        // Set before InitializeComponent so the view model already exists when the XAML is built.
        ViewModel = App.Services.GetRequiredService<SgkGroupsViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    public Task InitAsync() => ViewModel.LoadAsync();

    /// <summary>
    /// Runs for a row's delete button. Any sender whose DataContext is not a group is ignored, so
    /// nothing is deleted.
    /// </summary>
    private async void OnDeleteGroup(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is SgkInvoiceGroup group)
            await ViewModel.DeleteAsync(group.Id);
    }
}
