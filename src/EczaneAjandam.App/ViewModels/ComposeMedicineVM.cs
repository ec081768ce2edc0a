/*
 * Holds one medicine row offered for composing a message, with its fixed record data and two
 * bindable flags that the user toggles.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace EczaneAjandam.App.ViewModels;

public partial class ComposeMedicineVM : ObservableObject
{
    public ComposeMedicineVM(Guid recordId, string name, string dosage, int quantity)
    {
        RecordId = recordId;
        MedicineName = name;
        Dosage = dosage;
        Quantity = quantity;
    }

    public Guid RecordId { get; }
    public string MedicineName { get; }
    public string Dosage { get; }
    public int Quantity { get; }
    /// <summary>
    /// Leaves out the dosage segment when it is blank, e.g. quantity 3 with no dosage gives the
    /// name followed by "— 3 kutu".
    /// </summary>
    public string Display => $"{MedicineName}{(string.IsNullOrWhiteSpace(Dosage) ? "" : " — " + Dosage)} — {Quantity} kutu";

    [ObservableProperty] private bool isSelected;
    [ObservableProperty] private bool isEmanet;
}
