/*
 * Declares stored app preferences and recovery-code handling. The preferences are the auto-lock
 * minutes, whether warehouse reminders and update checks are on, and the remembered user. The
 * recovery code can be generated, checked for presence and verified. Each preference is a Get/Set
 * pair of the same type, and the code itself only leaves the service once, as
 * GenerateRecoveryCodeAsync's return value.
 */
using EczaneAjandam.Core.Results;

namespace EczaneAjandam.Application.Security;

public interface ISecurityService
{
    // Otomatik kilit süresi (dakika).
    Task<int> GetAutoLockMinutesAsync(CancellationToken ct = default);
    Task SetAutoLockMinutesAsync(int minutes, CancellationToken ct = default);

    // Depo hatırlatmaları aktiflik.
    Task<bool> GetWarehouseReminderEnabledAsync(CancellationToken ct = default);
    Task SetWarehouseReminderEnabledAsync(bool enabled, CancellationToken ct = default);

    /// <summary>
    /// Both directions are nullable, so having no remembered user is a storable state.
    /// </summary>
    Task<Guid?> GetRememberedUserAsync(CancellationToken ct = default);
    Task SetRememberedUserAsync(Guid? userId, CancellationToken ct = default);

    // --- Master parola sıfırlama (kurtarma kodu ile) ---

    /// <summary>Yeni bir kurtarma kodu üretir ve döndürür.</summary>
    Task<string> GenerateRecoveryCodeAsync(CancellationToken ct = default);

    /// <summary>Aktif bir kurtarma kodu var mı.</summary>
    Task<bool> HasRecoveryCodeAsync(CancellationToken ct = default);

    /// <summary>Girilen kurtarma kodunu doğrular.</summary>
    Task<bool> VerifyRecoveryCodeAsync(string code, CancellationToken ct = default);

    // --- Güncelleme denetimi izni ---
    Task<bool> GetUpdateCheckEnabledAsync(CancellationToken ct = default);
    Task SetUpdateCheckEnabledAsync(bool enabled, CancellationToken ct = default);
}
