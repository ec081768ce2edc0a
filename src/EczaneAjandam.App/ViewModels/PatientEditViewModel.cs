/*
 * Backs the patient add and edit form. The fields, phone rows and relative rows start empty or are
 * filled from an existing patient, and on save they are mapped into a PatientInput. A null id
 * means create and any other value means update, and the same id picks the title. Saving reports
 * success as a bool and puts any service error into ErrorMessage for the form to show.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.App.ViewModels;

public partial class PatientEditViewModel : ViewModelBase
{
    private readonly IPatientService _patients;
    /// <summary>
    /// Set only by LoadForEdit, so it stays null for a new patient.
    /// </summary>
    private Guid? _id;
    private bool _saving;

    [ObservableProperty] private string firstName = string.Empty;
    [ObservableProperty] private string lastName = string.Empty;
    [ObservableProperty] private string? nationalId;
    [ObservableProperty] private string? birthDateText;
    [ObservableProperty] private int genderIndex;   // 0 belirtilmemiş, 1 kadın, 2 erkek
    [ObservableProperty] private string? note;
    [ObservableProperty] private string? errorMessage;

    public ObservableCollection<PhoneItemVM> Phones { get; } = new();
    public ObservableCollection<RelativeItemVM> Relatives { get; } = new();

    public string[] Genders { get; } = ["Belirtilmemiş", "Kadın", "Erkek"];

    public string[] RelativeTypes { get; } =
        ["Eşi", "Annesi", "Babası", "Oğlu", "Kızı", "Kardeşi", "Bakıcısı", "Diğer"];

    public string Title => _id is null ? "Yeni Hasta" : "Hastayı Düzenle";

    public PatientEditViewModel(IPatientService patients)
    {
        _patients = patients;
    }

    // Düzenleme: mevcut hastayı form alanlarına yükle.
    public void LoadForEdit(Patient p)
    {
        // Rows are appended without clearing the collections, so this expects a freshly created
        // view model.
        _id = p.Id;
        FirstName = p.FirstName;
        LastName = p.LastName;
        NationalId = p.NationalId;
        BirthDateText = DateText.Format(p.BirthDate);
        GenderIndex = (int)p.Gender;
        Note = p.Note;

        foreach (var c in p.Contacts)
            Phones.Add(new PhoneItemVM
            {
                PhoneNumber = c.PhoneNumber,
                Label = c.Label,
                IsPrimary = c.IsPrimary,
                UsesWhatsApp = c.UsesWhatsApp
            });

        foreach (var r in p.Relatives)
            Relatives.Add(new RelativeItemVM
            {
                FirstName = r.FirstName,
                LastName = r.LastName,
                RelativeTypeIndex = (int)r.RelativeType,
                PhoneNumber = r.PhoneNumber,
                UsesWhatsApp = r.UsesWhatsApp,
                IsPrimaryContact = r.IsPrimaryContact
            });
    }

    /// <summary>
    /// The first phone added becomes primary and later ones start non-primary. For example, the
    /// first Add gives IsPrimary true and the second gives false.
    /// </summary>
    [RelayCommand]
    private void AddPhone() => Phones.Add(new PhoneItemVM { IsPrimary = Phones.Count == 0 });

    [RelayCommand]
    private void RemovePhone(PhoneItemVM item) => Phones.Remove(item);

    [RelayCommand]
    private void AddRelative() => Relatives.Add(new RelativeItemVM());

    [RelayCommand]
    private void RemoveRelative(RelativeItemVM item) => Relatives.Remove(item);

    // Kaydeder. Başarıda true döner — sayfa dialogu buna göre kapatır.
    public async Task<bool> SaveAsync()
    {
        // A second save while one is still awaiting returns false at once, so the dialog stays
        // open instead of sending a duplicate.
        if (_saving)
            return false;

        _saving = true;
        try
        {
            ErrorMessage = null;
            var input = BuildInput();

            var result = _id is null
                ? await _patients.CreateAsync(input)
                : await _patients.UpdateAsync(_id.Value, input);

            // On failure the service's error message is shown, and returning false keeps the
            // dialog open.
            if (result.IsFailure)
            {
                ErrorMessage = result.Error.Message;
                return false;
            }

            return true;
        }
        finally
        {
            // Reset in finally so that an exception from the service doesn't leave the form unable
            // to save again.
            _saving = false;
        }
    }

    /// <summary>
    /// Blank national IDs are sent as null, and phone rows with a blank number or relatives with a
    /// blank first name are dropped. Relative type indexes are clamped into the list, so 9 becomes
    /// 7 and -1 becomes 0.
    /// </summary>
    private PatientInput BuildInput() => new(
        FirstName,
        LastName,
        string.IsNullOrWhiteSpace(NationalId) ? null : NationalId,
        DateText.Parse(BirthDateText),
        (Gender)GenderIndex,
        Note,
        Phones.Where(p => !string.IsNullOrWhiteSpace(p.PhoneNumber))
            .Select(p => new PatientContactInput(null, p.PhoneNumber, p.Label, p.IsPrimary, p.UsesWhatsApp))
            .ToList(),
        Relatives.Where(r => !string.IsNullOrWhiteSpace(r.FirstName))
            .Select(r => new PatientRelativeInput(
                null,
                r.FirstName,
                r.LastName,
                (RelativeType)Math.Clamp(r.RelativeTypeIndex, 0, RelativeTypes.Length - 1),
                r.PhoneNumber,
                r.UsesWhatsApp,
                r.IsPrimaryContact))
            .ToList());
}
