/*
 * Backs the add/edit form for one patient's medicine record. On save, the bound text fields are
 * parsed into a MedicineRecordInput and sent to the record service. It is an add when no record id
 * is set and an update otherwise. Callers first set the patient with Initialize, or load an
 * existing record with LoadForEdit, which also sets the record id. Changes to the reported flag,
 * end date or early-days text rerun the preview through the same service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

public partial class MedicineEditViewModel : ViewModelBase
{
    private readonly IMedicineCatalogService _catalog;
    private readonly IMedicineRecordService _records;

    /// <summary>
    /// The patient the record belongs to (set for both "add" and "edit"). Must be
    /// initialized via <see cref="Initialize"/> or <see cref="LoadForEdit"/>.
    /// </summary>
    private Guid _patientId;

    /// <summary>The record being edited, or <c>null</c> when adding a new one.</summary>
    private Guid? _recordId;

    [ObservableProperty] private string medicineName;
    [ObservableProperty] private string? barcode;
    [ObservableProperty] private string dosageText;

    /// <summary>How many boxes were given this time.</summary>
    [ObservableProperty] private string quantityText = "1";

    /// <summary>Given date text (required).</summary>
    [ObservableProperty] private string givenDateText;

    [ObservableProperty] private bool isReported;

    /// <summary>Normal (scheduled) end date text; required for every record.</summary>
    [ObservableProperty] private string normalEndText;

    /// <summary>Leave blank ⇒ rapor uses its fixed −15 days.</summary>
    [ObservableProperty] private string? earlyDaysText;

    [ObservableProperty] private string? usageDescription;
    [ObservableProperty] private string medicineGroup;
    [ObservableProperty] private string? note;

    [ObservableProperty] private bool reminderEnabled = true;

    /// <summary>Live preview of the computed early-use date shown below the inputs.</summary>
    [ObservableProperty] private string reminderPreviewText = string.Empty;

    [ObservableProperty] private string? errorMessage;

    /// <summary>
    /// Computed on each read from _recordId, so it gives the edit title only after LoadForEdit has
    /// set the id.
    /// </summary>
    public string Title => _recordId is null ? "İlaç Ekle" : "İlacı Düzenle";

    /// <summary>
    /// Defaults the given date to today and builds the preview at once, so the hint text is filled
    /// before any input.
    /// </summary>
    public MedicineEditViewModel(IMedicineCatalogService catalog, IMedicineRecordService records)
    {
        _catalog = catalog;
        _records = records;
        GivenDateText = DateText.Today();
        RecomputePreview();
    }

    /// <summary>
    /// Only these three inputs feed the preview; editing any other field leaves it as it is.
    /// </summary>
    partial void OnIsReportedChanged(bool value) => RecomputePreview();
    partial void OnNormalEndTextChanged(string? value) => RecomputePreview();
    partial void OnEarlyDaysTextChanged(string? value) => RecomputePreview();

    /// <summary>
    /// Add mode: only the patient is set and _recordId stays null, so SaveAsync takes the add path.
    /// </summary>
    public void Initialize(Guid patientId) => _patientId = patientId;

    /// <summary>Switches this model into "edit" mode for an existing record.</summary>
    public void LoadForEdit(PatientMedicineRecord r)
    {
        _patientId = r.PatientId;
        _recordId = r.Id;
        MedicineName = r.MedicineName;
        Barcode = r.Barcode;
        DosageText = r.DosageText;
        GivenDateText = DateText.Format(r.GivenDate);
        QuantityText = r.Quantity.ToString();
        IsReported = r.IsReported;
        NormalEndText = DateText.Format(r.NormalEndDate);
        EarlyDaysText = r.EarlyDaysOverride?.ToString();
        UsageDescription = r.UsageDescription;
        MedicineGroup = r.MedicineGroup;
        Note = r.Note;
        ReminderEnabled = r.ReminderEnabled;
        // The setters above already trigger the preview, but the generated change hooks run only
        // when a value differs, so this call covers a record whose values match the current ones.
        RecomputePreview();
    }

    /// <summary>Name search for the catalog suggestion dropdown.</summary>
    public Task<IReadOnlyList<MedicineSuggestion>> SearchCatalogAsync(string query)
        => _catalog.SearchAsync(query, 15);

    /// <summary>Applies a picked catalog row: medicine name + barcode.</summary>
    public void ApplySuggestion(MedicineSuggestion suggestion)
    {
        MedicineName = suggestion.Name;
        // A blank catalog barcode keeps whatever barcode is already typed instead of clearing it.
        if (!string.IsNullOrWhiteSpace(suggestion.Barcode))
        {
            Barcode = suggestion.Barcode;
        }
    }

    /// <summary>
    /// Returns true only when the service reports success; on false, ErrorMessage holds the text to
    /// show on the form.
    /// </summary>
    public async Task<bool> SaveAsync()
    {
        ErrorMessage = null;

        // The given date is the only field checked here; any other failure comes back from the
        // service as a result whose error message is shown.
        var given = DateText.Parse(GivenDateText);
        if (given is null)
        {
            ErrorMessage = "İlacın alındığı tarihi gg.aa.yyyy biçiminde giriniz.";
            return false;
        }

        var input = BuildInput(given.Value);
        var result = _recordId is null
            ? await _records.AddAsync(_patientId, input)
            : await _records.UpdateAsync(_recordId.Value, input);

        if (result.IsFailure)
        {
            ErrorMessage = result.Error.Message;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Name and dosage are trimmed, with null becoming empty, and a blank barcode becomes null. A
    /// quantity that is not a positive integer becomes 1 ("0" or "abc" give 1, "3" gives 3). Early
    /// days that do not parse, blank included, become null, and an unparseable end date is passed
    /// as null.
    /// </summary>
    private MedicineRecordInput BuildInput(DateOnly given) => new(
        MedicineName?.Trim() ?? string.Empty,
        DosageText?.Trim() ?? string.Empty,
        given,
        string.IsNullOrWhiteSpace(Barcode) ? null : Barcode.Trim(),
        UsageDescription,
        int.TryParse(QuantityText, out var q) && q > 0 ? q : 1,
        MedicineGroup,
        Note,
        // NormalEndDate carries the (normal / raporun bitiş) date for every record.
        DateText.Parse(NormalEndText),
        IsReported,
        null,
        int.TryParse(EarlyDaysText, out var e) ? e : null,
        null,
        ReminderEnabled);

    /// <summary>Turkish-culture formatter for the long preview date, computed once.</summary>
    private static readonly System.Globalization.CultureInfo Tr =
        new("tr-TR");

    /// <summary>
    /// Parses early days the same way as BuildInput and asks the service for the dates. With no
    /// final due date it prompts for the end date. Otherwise it shows that date in long Turkish
    /// form, the days-before count when reported, and whether a reminder is allowed today.
    /// </summary>
    private void RecomputePreview()
    {
        // Live preview uses the same domain service as the stored result so the screen
        // always matches what a save will actually produce.
        var overrideDays = int.TryParse(EarlyDaysText, out var e) ? e : (int?)null;
        var p = _records.PreviewDates(IsReported, DateText.Parse(NormalEndText), overrideDays, null);

        if (p.FinalDueDate is null)
        {
            ReminderPreviewText =
                "Erken yazdırma tarihi için normal bitiş tarihini girin (raporluysa 15 gün öncesi otomatik hesaplanır).";
            return;
        }

        // Explicit Turkish formatting so the preview never depends on app bootstrap culture.
        var dateText = p.FinalDueDate.Value.ToString("dd MMMM yyyy", Tr);
        var mode = IsReported ? $"raporlu — {p.EarlyDaysUsed} gün önce" : "raporsuz — bitiş günü";
        var status = p.CanRemindToday ? "Bugün itibarıyla hatırlatma yapılabilir." : "Tarihi gelmeden hatırlatma yapılamaz.";
        ReminderPreviewText = $"Erken yazdırma tarihi: {dateText}  ({mode}).  {status}";
    }
}
