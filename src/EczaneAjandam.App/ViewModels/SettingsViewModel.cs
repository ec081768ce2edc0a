/*
 * Backs the settings screen. LoadAsync pulls the pharmacy profile, the security flags, the two
 * message templates and the last backup time from their services into bindable properties, and
 * SaveGeneralAsync writes them all back in one pass. Password change, backup and restore all
 * report through the shared StatusMessage. Licence work uses its own LicenseStatusText,
 * LicenseDetailText and LicenseMessage. RefreshLicense must run to fill the licence fields, and
 * ActivateLicense calls it after a key is accepted. BackupAsync reloads the whole form afterwards,
 * so any edits the user wants kept should be saved before a backup.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneAjandam.Application.Backup;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Application.Licensing;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.App.ViewModels;

/// <summary>Ayarlar ekranı: eczane profili, güvenlik, şablonlar ve yedekleme.</summary>
public partial class SettingsViewModel : ViewModelBase
{
    private readonly IPharmacyProfileService _pharmacy;
    private readonly ISecurityService _security;
    private readonly IMessageTemplateService _templates;
    private readonly IBackupService _backup;
    private readonly IUserService _users;
    private readonly ILicenseService _license;
    private readonly IDemoService _demo;

    /// <summary>
    /// The toolkit generates a notifying PascalCase property for each of these fields, such as
    /// PharmacyName, and the methods below read and write those properties.
    /// </summary>
    [ObservableProperty] private string? pharmacyName;
    [ObservableProperty] private string? pharmacistName;
    [ObservableProperty] private string? phone;
    [ObservableProperty] private string? address;
    [ObservableProperty] private string? signature;
    [ObservableProperty] private int autoLockMinutes;
    /// <summary>
    /// Both flags start true, and LoadAsync replaces them with the stored values.
    /// </summary>
    [ObservableProperty] private bool warehouseReminderEnabled = true;
    [ObservableProperty] private bool updateCheckEnabled = true;
    [ObservableProperty] private string? patientTemplate;
    [ObservableProperty] private string? relativeTemplate;
    [ObservableProperty] private string? lastBackupText;
    [ObservableProperty] private string? statusMessage;

    // Lisans
    [ObservableProperty] private string licenseStatusText = "";
    [ObservableProperty] private string licenseDetailText = "";
    [ObservableProperty] private string? deviceCode = "";
    [ObservableProperty] private bool isLicensed;
    [ObservableProperty] private string? licenseKeyInput;
    [ObservableProperty] private string? licenseMessage;

    public SettingsViewModel(
        IPharmacyProfileService pharmacy, ISecurityService security,
        IMessageTemplateService templates, IBackupService backup, IUserService users,
        ILicenseService license, IDemoService demo)
    {
        _pharmacy = pharmacy;
        _security = security;
        _templates = templates;
        _backup = backup;
        _users = users;
        _license = license;
        _demo = demo;
    }

    /// <summary>Açılıştaki uygulama sürümü (dağıtılan exe ile uyumsuzluğu ayırt etmek için).</summary>
    public string AppVersionText
    {
        get
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return v is null ? "Sürüm bilgisi yok" : $"Sürüm {v.Major}.{v.Minor}.{v.Build}";
        }
    }

    /// <summary>Lisans durumunu ve kalan süreyi tazeler.</summary>
    public void RefreshLicense()
    {
        // The branches are checked in priority order: an active licence first, then an expired
        // licence, then an expired trial, then a running trial. The trial is reported as not
        // started only when none of these holds. DeviceCode and IsLicensed are refreshed on every
        // call, whichever branch follows.
        DeviceCode = _license.CihazKodu;
        IsLicensed = _license.LisansliMi;
        if (IsLicensed)
        {
            // A licence with an end date shows its remaining days and expiry date. A licence
            // without one is shown as unlimited.
            if (_license.BitisTarihi is { } bit)
            {
                var kalan = _license.KalanGun;
                LicenseStatusText = $"Lisanslı — {kalan} gün kaldı";
                LicenseDetailText = $"Yıllık lisansınız {bit:dd.MM.yyyy} tarihine kadar geçerli. "
                    + "Süre bitiminden önce yenilemek için cihaz kodunuzla iletişime geçin.";
            }
            else
            {
                LicenseStatusText = "Lisanslı";
                LicenseDetailText = "Bu bilgisayar için lisansınız etkin (süresiz).";
            }
        }
        else if (_license.SuresiDoldu)
        {
            LicenseStatusText = "Lisans süresi doldu";
            LicenseDetailText = $"Yıllık lisansınız {_license.BitisTarihi:dd.MM.yyyy} tarihinde sona erdi. "
                + "Kayıtlarınız duruyor; yenileme anahtarını aşağıya girerek devam edebilirsiniz.";
        }
        else if (_demo.SuresiDoldu)
        {
            LicenseStatusText = "Deneme süresi doldu";
            LicenseDetailText = "Kullanmaya devam etmek için lisans anahtarınızı girin. Kayıtlarınız olduğu gibi duruyor.";
        }
        else if (_demo.DemoBasladiMi)
        {
            var kalan = _demo.KalanGun;
            LicenseStatusText = $"Deneme sürümü — {kalan} gün kaldı";
            LicenseDetailText = $"{_demo.ToplamGun} günlük ücretsiz denemeniz sürüyor. "
                + "Satın aldığınızda aşağıya anahtarınızı girerek kesintisiz devam edersiniz.";
        }
        else
        {
            LicenseStatusText = "Deneme başlamadı";
            LicenseDetailText = $"{_demo.ToplamGun} günlük ücretsiz deneme hakkınız duruyor.";
        }
    }

    /// <summary>Lisans anahtarını etkinleştirir; başarılıysa true.</summary>
    public bool ActivateLicense()
    {
        // Clearing first means a message from an earlier attempt never stays beside a new result.
        LicenseMessage = null;
        // Trimming drops spaces or line breaks picked up when pasting, so " KEY " is sent as
        // "KEY". A whitespace-only entry is refused without calling the licence service.
        var key = LicenseKeyInput?.Trim();
        if (string.IsNullOrWhiteSpace(key))
        {
            LicenseMessage = "Lisans anahtarını yapıştırın.";
            return false;
        }
        if (!_license.Etkinlestir(key))
        {
            LicenseMessage = "Anahtar geçersiz. Cihaz kodunuzla eşleştiğinden emin olun.";
            return false;
        }
        // On success the input is emptied and RefreshLicense rewrites the status texts, so the
        // screen switches to the licensed view without reopening.
        LicenseKeyInput = null;
        LicenseMessage = "Lisansınız etkinleştirildi. Teşekkür ederiz.";
        RefreshLicense();
        return true;
    }

    public async Task LoadAsync()
    {
        // A missing profile gives null for all five profile fields rather than an error.
        var p = await _pharmacy.GetAsync();
        PharmacyName = p?.Name;
        PharmacistName = p?.PharmacistName;
        Phone = p?.Phone;
        Address = p?.Address;
        Signature = p?.Signature;
        AutoLockMinutes = await _security.GetAutoLockMinutesAsync();
        WarehouseReminderEnabled = await _security.GetWarehouseReminderEnabledAsync();
        UpdateCheckEnabled = await _security.GetUpdateCheckEnabledAsync();
        // The keys Hasta and Yakin must match the ones used in SaveGeneralAsync, or edits would be
        // saved to a different template.
        PatientTemplate = await _templates.GetBodyAsync("Hasta");
        RelativeTemplate = await _templates.GetBodyAsync("Yakin");
        var last = await _backup.GetLastBackupTimeAsync();
        LastBackupText = last is null ? "Henüz yedek alınmadı." : $"Son yedek: {last:dd.MM.yyyy HH:mm}";
    }

    public async Task<bool> SaveGeneralAsync()
    {
        // StatusMessage is shared with the password, backup and restore actions, so it is cleared
        // before validation.
        StatusMessage = null;
        if (string.IsNullOrWhiteSpace(PharmacyName))
        {
            StatusMessage = "Eczane adı zorunludur (mesaj ve raporlarda kullanılır).";
            return false;
        }

        // Only the name is trimmed, and the other profile fields are saved exactly as typed. The
        // name check runs before any write, so a failed check changes nothing.
        await _pharmacy.SaveAsync(new PharmacyInput(PharmacyName.Trim(), PharmacistName, Phone, Address, Signature));
        // Negative values are stored as 0, so -5 becomes 0. No upper limit is applied here.
        await _security.SetAutoLockMinutesAsync(AutoLockMinutes < 0 ? 0 : AutoLockMinutes);
        await _security.SetWarehouseReminderEnabledAsync(WarehouseReminderEnabled);
        await _security.SetUpdateCheckEnabledAsync(UpdateCheckEnabled);
        // A null template body is stored as an empty string.
        await _templates.UpdateAsync("Hasta", PatientTemplate ?? string.Empty);
        await _templates.UpdateAsync("Yakin", RelativeTemplate ?? string.Empty);

        StatusMessage = "Ayarlar kaydedildi.";
        return true;
    }

    public async Task<bool> ChangePasswordAsync(string newPassword, string confirm)
    {
        StatusMessage = null;
        // Length counts every character without trimming, so "abc" fails but " ab " passes with a
        // length of 4. An all-space entry is refused by the whitespace check.
        if (string.IsNullOrWhiteSpace(newPassword) || newPassword.Length < 4)
        {
            StatusMessage = "Şifre en az 4 karakter olmalıdır.";
            return false;
        }
        // The comparison is ordinal and case-sensitive, so "Abcd" and "abcd" do not match.
        if (newPassword != confirm)
        {
            StatusMessage = "Şifreler eşleşmiyor.";
            return false;
        }

        // Without a signed-in user there is no id to change, so the request stops before it
        // reaches the user service.
        var userId = App.CurrentUser?.Id;
        if (userId is null)
        {
            StatusMessage = "Oturum bulunamadı.";
            return false;
        }

        var result = await _users.ChangePasswordAsync(userId.Value, newPassword);
        StatusMessage = result.IsSuccess ? "Şifreniz değiştirildi." : result.Error.Message;
        return result.IsSuccess;
    }

    /// <summary>Yedek alır; oluşan dosya yolunu döndürür.</summary>
    public async Task<string?> BackupAsync(string folder)
    {
        // On success the result carries the path of the created file, and that path is returned to
        // the caller.
        var result = await _backup.CreateBackupAsync(folder);
        if (result.IsFailure)
        {
            StatusMessage = result.Error.Message;
            return null;
        }
        // Reloading refreshes LastBackupText, but it also reads every other field back from
        // storage and replaces edits that were not yet saved.
        await LoadAsync();
        StatusMessage = "Yedek alındı.";
        return result.Value;
    }

    public async Task<bool> RestoreAsync(string path)
    {
        // Unlike BackupAsync, this method reloads nothing. The form keeps its current values, and
        // the message asks for a restart.
        var result = await _backup.RestoreBackupAsync(path);
        StatusMessage = result.IsSuccess
            ? "Geri yükleme tamamlandı. Değişikliklerin tümü için uygulamayı yeniden başlatın."
            : result.Error.Message;
        return result.IsSuccess;
    }
}
