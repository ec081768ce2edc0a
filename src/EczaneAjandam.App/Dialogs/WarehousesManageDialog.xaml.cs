/*
 * Hosts the wholesaler list: adding by name and phone, and a delete per row. The view model comes
 * from the app's service container, and the caller must await InitAsync to fill it.
 */
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Dialogs;

public sealed partial class WarehousesManageDialog : ContentDialog
{
    public WarehousesManageViewModel ViewModel { get; }

    public WarehousesManageDialog()
    {
        ViewModel = App.Services.GetRequiredService<WarehousesManageViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    public Task InitAsync() => ViewModel.LoadAsync();

    private async void OnDeleteWarehouse(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is Warehouse warehouse)
            await ViewModel.DeleteAsync(warehouse.Id);
    }
}
