/*
 * Builds a reminder message for one patient and date, lets staff choose a recipient and medicines,
 * opens the message through the launcher and records the outcome. InitializeAsync must run first:
 * it loads the patient, the pharmacy name and both template bodies, then fills Recipients and
 * Medicines. Any change to the recipient index, to a medicine's IsSelected or IsEmanet, or to the
 * list itself calls Rebuild, which renders MessageText again from scratch. OpenWhatsAppAsync and
 * ApplyResultAsync then pass the selected records, the recipient and the current text to the
 * reminder action service.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Core.WhatsApp;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.App.ViewModels;

/// <summary>WhatsApp hatırlatma mesajı + ilaç seçimi.</summary>
public partial class WhatsAppComposeViewModel : ViewModelBase
{
    private const string EmanetNote = "Raporlu ilaçlarınız ile birlikte daha önce verilen emanet ilacınız da listeye eklenmiştir.";

    private readonly IPatientService _patients;
    private readonly IMedicineRecordService _records;
    private readonly IMessageTemplateService _templates;
    private readonly IWhatsAppLauncher _launcher;
    private readonly IReminderActionService _actions;
    private readonly IPharmacyProfileService _pharmacy;
    /// <summary>
    /// Template bodies keyed "Hasta" and "Yakin" are cached once in InitializeAsync, so Rebuild can
    /// render synchronously without service calls.
    /// </summary>
    private readonly Dictionary<string, string> _bodies = new();
    private string _pharmacyName = string.Empty;

    /// <summary>
    /// Stays null until InitializeAsync finds the patient, and Rebuild and ApplyResultAsync do
    /// nothing while it is null.
    /// </summary>
    private Patient? _patient;
    private DateOnly _date;

    public ObservableCollection<RecipientOption> Recipients { get; } = new();
    public ObservableCollection<ComposeMedicineVM> Medicines { get; } = new();

    [ObservableProperty]
    private int selectedRecipientIndex;

    [ObservableProperty]
    private string messageText = string.Empty;

    [ObservableProperty]
    private string patientName = string.Empty;

    [ObservableProperty]
    private bool opened;

    [ObservableProperty]
    private string? infoMessage;

    [ObservableProperty]
    private string? emanetNameText;

    [ObservableProperty]
    private string? emanetQtyText;

    public WhatsAppComposeViewModel(
        IPatientService patients,
        IMedicineRecordService records,
        IMessageTemplateService templates,
        IWhatsAppLauncher launcher,
        IReminderActionService actions,
        IPharmacyProfileService pharmacy)
    {
        _patients = patients;
        _records = records;
        _templates = templates;
        _launcher = launcher;
        _actions = actions;
        _pharmacy = pharmacy;
    }

    public async Task InitializeAsync(Guid patientId, DateOnly date, IReadOnlyList<Guid>? preselectRecordIds = null)
    {
        _date = date;
        _patient = await _patients.GetAsync(patientId);
        _pharmacyName = await _pharmacy.GetPharmacyNameAsync();
        _bodies["Hasta"] = await _templates.GetBodyAsync("Hasta");
        _bodies["Yakin"] = await _templates.GetBodyAsync("Yakin");

        // The templates and pharmacy name are loaded before this check, so an unknown patient
        // leaves the lists empty and MessageText unchanged.
        if (_patient is null) return;
        PatientName = _patient.FullName;

        Recipients.Clear();
        // Contacts and relatives without a phone number are skipped, so every option has a number.
        // Patient entries come first and relatives follow, so index 0 is the patient's first
        // number when one exists.
        foreach (var c in _patient.Contacts.Where(c => !string.IsNullOrWhiteSpace(c.PhoneNumber)))
            Recipients.Add(new RecipientOption($"Hasta: {_patient.FullName} ({c.PhoneNumber})",
                _patient.FullName, c.PhoneNumber!, false, string.Empty));
        foreach (var r in _patient.Relatives.Where(r => !string.IsNullOrWhiteSpace(r.PhoneNumber)))
            Recipients.Add(new RecipientOption($"Yakın: {r.FullName} - {RelativeText(r.RelativeType)} ({r.PhoneNumber})",
                r.FullName, r.PhoneNumber!, true, RelativeText(r.RelativeType)));

        // A null or empty preselection becomes null so the due-date fallback applies. A non-empty
        // list alone decides selection, even for records due on the date.
        var preselect = preselectRecordIds is { Count: > 0 } ? preselectRecordIds.ToHashSet() : null;
        var records = await _records.GetForPatientAsync(patientId, false);
        Medicines.Clear();
        foreach (var r in records)
        {
            // Without a preselection, a record starts ticked only when its FinalDueDate equals the
            // reminder date. A record due on that date is ticked, and one due a day later is not.
            var vm = new ComposeMedicineVM(r.Id, r.MedicineName, r.DosageText, r.Quantity)
            {
                IsSelected = preselect?.Contains(r.Id) ?? (r.FinalDueDate == _date),
            };
            // This handler makes ticking a medicine render the message again. RemoveMedicine
            // detaches the same handler.
            vm.PropertyChanged += OnMedicineChanged;
            Medicines.Add(vm);
        }

        // The generated hook fires only when the value actually changes, and the field already
        // starts at 0, so Rebuild is called explicitly. A value of -1 means no recipient, and
        // Rebuild then uses the "Hasta" template with the patient's own name.
        SelectedRecipientIndex = Recipients.Count > 0 ? 0 : -1;
        Rebuild();
    }

    partial void OnSelectedRecipientIndexChanged(int value) => Rebuild();

    private void OnMedicineChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ComposeMedicineVM.IsSelected) or nameof(ComposeMedicineVM.IsEmanet)) Rebuild();
    }

    [RelayCommand]
    private void AddEmanet()
    {
        if (string.IsNullOrWhiteSpace(EmanetNameText)) return;
        // A missing, non-numeric, zero or negative quantity falls back to 1. "abc" or "0" gives 1,
        // while "3" gives 3.
        var qty = int.TryParse(EmanetQtyText, out var q) && q > 0 ? q : 1;
        // Guid.Empty marks an item typed by hand rather than loaded from a record.
        // ApplyResultAsync and SelectedRecordIds leave it out of the record ids but keep its name.
        var vm = new ComposeMedicineVM(Guid.Empty, EmanetNameText.Trim(), string.Empty, qty)
        {
            IsSelected = true,
            IsEmanet = true,
        };
        vm.PropertyChanged += OnMedicineChanged;
        Medicines.Add(vm);
        EmanetNameText = null;
        EmanetQtyText = null;
        Rebuild();
    }

    [RelayCommand]
    private void RemoveMedicine(ComposeMedicineVM? item)
    {
        if (item is null) return;
        item.PropertyChanged -= OnMedicineChanged;
        Medicines.Remove(item);
        Rebuild();
    }

    /// <summary>Seçili kişiye, kişi tipine göre şablonu doldurur.</summary>
    public void Rebuild()
    {
        if (_patient is null) return;
        var rec = CurrentRecipient();
        // Only a relative recipient selects "Yakin". A patient contact, or no recipient at all,
        // falls back to "Hasta".
        var tpl = rec?.IsRelative == true ? "Yakin" : "Hasta";
        var body = _bodies.TryGetValue(tpl, out var b) ? b : string.Empty;

        var selected = Medicines.Where(m => m.IsSelected).ToList();
        // Each selected item becomes one bullet line, and the dosage part is left out when it is
        // blank. A hand-added item therefore shows its name, its box count and the emanet marker.
        var list = string.Join("\n", selected.Select(m =>
            $"• {m.MedicineName}{(string.IsNullOrWhiteSpace(m.Dosage) ? "" : " — " + m.Dosage)} — {m.Quantity} kutu{(m.IsEmanet ? " (emanet)" : "")}"));

        // Keys are the placeholders the renderer fills. With no recipient, the recipient name
        // falls back to the patient's full name and the phone to empty. The date uses tr-TR month
        // names through Tr.
        var values = new Dictionary<string, string>
        {
            ["AliciAdi"] = rec?.Name ?? _patient.FullName,
            ["HastaAdi"] = _patient.FirstName,
            ["HastaSoyadi"] = _patient.LastName,
            ["HastaAdiSoyadi"] = _patient.FullName,
            ["YakinAdi"] = rec?.IsRelative == true ? rec!.Name : string.Empty,
            ["YakinSoyadi"] = string.Empty,
            ["YakinlikDerecesi"] = rec?.RelativeTypeText ?? string.Empty,
            ["EczaneAdi"] = _pharmacyName,
            ["IlacListesi"] = list,
            ["HatirlatmaTarihi"] = _date.ToString("dd MMMM yyyy", Tr),
            ["TelefonNumarasi"] = rec?.Phone ?? string.Empty,
        };

        var text = MessageTemplateRenderer.Render(body, values);
        // The note is added after rendering, so it appears under either template whenever at least
        // one selected item is an emanet.
        if (selected.Any(m => m.IsEmanet)) text += "\n\n" + EmanetNote;
        MessageText = text;
    }

    [RelayCommand]
    private async Task OpenWhatsAppAsync()
    {
        var rec = CurrentRecipient();
        // The phone may be null when there is no recipient. The launcher's boolean result decides
        // whether any record is written.
        var ok = await _launcher.OpenAsync(rec?.Phone, MessageText);
        Opened = true;
        if (ok)
        {
            // Records are marked only after a successful open. On failure nothing is stored and
            // staff see a hint instead.
            await ApplyResultAsync(ReminderStatus.Hatirlatildi);
            InfoMessage = "WhatsApp açıldı ve kayıtlar 'Hatırlatıldı' olarak işaretlendi. İlaç yazdırıldıysa aşağıdan 'İlaçlar yazdırıldı' seçebilirsiniz.";
        }
        else
        {
            InfoMessage = "WhatsApp açılamadı. Numarayı veya WhatsApp kurulumunu kontrol edin.";
        }
    }

    /// <summary>Seçilen sonuca göre kayıtları günceller.</summary>
    public async Task ApplyResultAsync(ReminderStatus status)
    {
        if (_patient is null) return;
        var rec = CurrentRecipient();
        // Only loaded records are updated, but the names list covers every selected item,
        // hand-added ones included, so the stored summary matches the message.
        var ids = Medicines.Where(m => m.IsSelected && m.RecordId != Guid.Empty).Select(m => m.RecordId).ToList();
        var names = string.Join(", ", Medicines.Where(m => m.IsSelected).Select(m => m.MedicineName));
        await _actions.ApplyResultAsync(new ReminderActionRequest(
            _patient.Id, ids, status, rec?.Name, rec?.Phone, MessageText, names));
    }

    /// <summary>Seçili ilaç kayıt kimlikleri (hedef listelerini yenilemek için).</summary>
    public IReadOnlyList<Guid> SelectedRecordIds =>
        Medicines.Where(m => m.IsSelected && m.RecordId != Guid.Empty).Select(m => m.RecordId).ToList();

    /// <summary>
    /// Returns null for -1 or an index left stale after Recipients was cleared, instead of
    /// throwing.
    /// </summary>
    private RecipientOption? CurrentRecipient() =>
        SelectedRecipientIndex >= 0 && SelectedRecipientIndex < Recipients.Count ? Recipients[SelectedRecipientIndex] : null;

    private static readonly System.Globalization.CultureInfo Tr = new("tr-TR");

    /// <summary>
    /// Any relation type not listed gets the generic label.
    /// </summary>
    private static string RelativeText(RelativeType t) => t switch
    {
        RelativeType.Esi => "Eşi",
        RelativeType.Annesi => "Annesi",
        RelativeType.Babasi => "Babası",
        RelativeType.Oglu => "Oğlu",
        RelativeType.Kizi => "Kızı",
        RelativeType.Kardesi => "Kardeşi",
        RelativeType.Bakicisi => "Bakıcısı",
        _ => "Yakını",
    };
}
