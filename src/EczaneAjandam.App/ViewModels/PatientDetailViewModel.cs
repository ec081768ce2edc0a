/*
 * Loads one patient and their medicine records into a bindable collection. It reloads the list
 * after deleting or renewing a record or toggling the history checkbox, whose value is passed to
 * the record query. LoadAsync must run first, since every reload reads PatientId. All reloads go
 * through one semaphore, so only one clear-and-refill runs at a time.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class PatientDetailViewModel : ViewModelBase
{
    private readonly IPatientService _patients;
    private readonly IMedicineRecordService _records;

    public Guid PatientId { get; private set; }

    [ObservableProperty] private Patient? patient;

    /// <summary>History checkbox state; toggling it reloads the list so deleting /
    /// restoring a medicine reflects immediately alongside switching scope.</summary>
    [ObservableProperty] private bool showHistory = true;

    public ObservableCollection<PatientMedicineRecord> Medicines { get; } = new();

    public PatientDetailViewModel(IPatientService patients, IMedicineRecordService records)
    {
        _patients = patients;
        _records = records;
    }

    private readonly SemaphoreSlim _loadGate = new(1, 1);

    public async Task LoadAsync(Guid id)
    {
        // Set before the fetches so that LoadMedicinesAsync, which reads it, targets this patient.
        PatientId = id;
        Patient = await _patients.GetAsync(id);
        await LoadMedicinesAsync();
    }

    public async Task LoadMedicinesAsync()
    {
        // Empty until LoadAsync runs, for instance when ShowHistory changes before any patient is
        // loaded; nothing is fetched then.
        if (PatientId == Guid.Empty)
        {
            return;
        }

        // Serialize reloads: clearing/filling Medicines from two concurrent calls would
        // loop the originals and crash with "Collection was modified".
        await _loadGate.WaitAsync();
        try
        {
            var list = await _records.GetForPatientAsync(PatientId, ShowHistory);
            Medicines.Clear();
            foreach (var record in list)
            {
                Medicines.Add(record);
            }
        }
        finally
        {
            // Released in finally so a failed fetch does not leave later reloads waiting forever.
            _loadGate.Release();
        }
    }

    public async Task DeleteMedicineAsync(Guid recordId)
    {
        await _records.DeleteAsync(recordId);
        await LoadMedicinesAsync();
    }

    public async Task RenewAsync(Guid recordId, DateOnly given, DateOnly? end, int quantity)
    {
        // Renew the SELECTED record itself (it's the one on screen, dates prefilled).
        await _records.RenewAsync(recordId, given, end, quantity);
        await LoadMedicinesAsync();
    }

    /// <summary>
    /// The task is discarded, so SafeLoadMedicinesAsync logs any exception instead of letting it go
    /// unobserved.
    /// </summary>
    partial void OnShowHistoryChanged(bool value) => _ = SafeLoadMedicinesAsync();

    private async Task SafeLoadMedicinesAsync()
    {
        try { await LoadMedicinesAsync(); }
        catch (Exception ex) { Serilog.Log.Error(ex, "İlaç listesi yüklenemedi."); }
    }
}
