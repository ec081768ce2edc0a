/*
 * Keeps the wholesaler list. It loads every entry from IWarehouseService into Items, adds one
 * built from NewName and NewPhone, and deletes by id. Failed service results are shown through
 * ErrorMessage, and the list is reloaded after each change.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class WarehousesManageViewModel : ViewModelBase
{
    private readonly IWarehouseService _warehouses;

    [ObservableProperty] private string? newName;
    [ObservableProperty] private string? newPhone;
    [ObservableProperty] private string? errorMessage;

    public ObservableCollection<Warehouse> Items { get; } = new();

    public WarehousesManageViewModel(IWarehouseService warehouses)
    {
        _warehouses = warehouses;
    }

    public async Task LoadAsync()
    {
        var list = await _warehouses.ListAsync();
        Items.Clear();
        foreach (var w in list) Items.Add(w);
    }

    [RelayCommand]
    private async Task AddAsync()
    {
        ErrorMessage = null;
        // A blank or whitespace-only name is rejected before any service call. The name is
        // trimmed, and the phone is passed as typed.
        if (string.IsNullOrWhiteSpace(NewName))
        {
            ErrorMessage = "Depo adı giriniz.";
            return;
        }

        var result = await _warehouses.CreateAsync(
            new WarehouseInput(NewName.Trim(), null, null, NewPhone, null));

        if (result.IsFailure)
        {
            ErrorMessage = result.Error.Message;
            return;
        }

        // The inputs are cleared only on success, so after a failure the user can correct what
        // they entered.
        NewName = NewPhone = null;
        await LoadAsync();
    }

    public async Task DeleteAsync(Guid id)
    {
        var result = await _warehouses.DeleteAsync(id);
        if (result.IsFailure)
        {
            ErrorMessage = result.Error.Message;
        }
        // The list is reloaded even after a failed delete, so Items matches what the service
        // holds.
        await LoadAsync();
    }
}
