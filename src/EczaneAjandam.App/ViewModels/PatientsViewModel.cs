/*
 * Keeps the patient list in step with the search box. Each change restarts a 300 ms wait, and only
 * a change left alone that long reloads through the service. Loads run one at a time, and a delete
 * reloads the list afterwards.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class PatientsViewModel : ViewModelBase
{
    private readonly IPatientService _patients;
    /// <summary>
    /// Lets only one load clear and refill Items at a time, so overlapping searches can't
    /// interleave their rows.
    /// </summary>
    private readonly SemaphoreSlim _loadGate = new(1, 1);
    private CancellationTokenSource? _searchCts;

    private static readonly TimeSpan SearchDelay = TimeSpan.FromMilliseconds(300);

    [ObservableProperty] private string searchText = string.Empty;
    [ObservableProperty] private bool isBusy;

    public ObservableCollection<Patient> Items { get; } = new();

    public PatientsViewModel(IPatientService patients)
    {
        _patients = patients;
    }

    [RelayCommand]
    public async Task LoadAsync()
    {
        await _loadGate.WaitAsync();
        IsBusy = true;
        try
        {
            var list = await _patients.SearchAsync(SearchText);
            Items.Clear();
            foreach (var p in list)
                Items.Add(p);
        }
        finally
        {
            IsBusy = false;
            _loadGate.Release();
        }
    }

    public async Task DeleteAsync(Guid id)
    {
        await _patients.DeleteAsync(id);
        await LoadAsync();
    }

    partial void OnSearchTextChanged(string value) => _ = SearchDebouncedAsync();

    private async Task SearchDebouncedAsync()
    {
        // Cancelling the earlier token makes its pending delay throw, so only the newest change
        // survives the wait.
        _searchCts?.Cancel();
        var cts = new CancellationTokenSource();
        _searchCts = cts;
        try
        {
            await Task.Delay(SearchDelay, cts.Token);
            if (!cts.IsCancellationRequested)
                await LoadAsync();
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // The handler is fire-and-forget, so load failures are logged here instead of
            // surfacing.
            Serilog.Log.Error(ex, "Hasta araması başarısız oldu.");
        }
    }
}
