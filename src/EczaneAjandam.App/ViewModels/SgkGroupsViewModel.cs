/*
 * Lists insurance invoice prescription groups and lets the user add or delete them. Every change
 * goes to the group service and is followed by LoadAsync, which rebuilds Groups from a fresh list.
 * AddAsync is exposed as the generated AddCommand, while DeleteAsync is called directly with a
 * group id.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

/// <summary>SGK fatura reçete gruplarının yönetimi.</summary>
public partial class SgkGroupsViewModel : ViewModelBase
{
    private readonly ISgkInvoiceGroupService _groups;

    public ObservableCollection<SgkInvoiceGroup> Groups { get; } = new();

    [ObservableProperty] private string? newName;
    [ObservableProperty] private string? errorMessage;

    public SgkGroupsViewModel(ISgkInvoiceGroupService groups) => _groups = groups;

    public async Task LoadAsync()
    {
        var all = await _groups.ListAsync();
        // Clearing and re-adding keeps the same collection instance that the bindings hold.
        Groups.Clear();
        foreach (var g in all) Groups.Add(g);
    }

    [RelayCommand]
    private async Task AddAsync()
    {
        ErrorMessage = null;
        if (string.IsNullOrWhiteSpace(NewName))
        {
            ErrorMessage = "Grup adı giriniz.";
            return;
        }
        var result = await _groups.CreateAsync(new SgkGroupInput(NewName.Trim(), null));
        if (result.IsFailure) { ErrorMessage = result.Error.Message; return; }
        // The name is cleared only on success, so a rejected name stays in the box for correction.
        NewName = null;
        await LoadAsync();
    }

    public async Task DeleteAsync(Guid id)
    {
        var result = await _groups.DeleteAsync(id);
        if (result.IsFailure) ErrorMessage = result.Error.Message;
        // The list is reloaded even after a failed delete.
        await LoadAsync();
    }
}
