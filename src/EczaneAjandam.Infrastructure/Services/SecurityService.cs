/*
 * Turns key-value rows in ApplicationSettings, each stored as text, into typed settings: a lock
 * interval in minutes, a remembered user id and two on/off switches. Recovery codes are never
 * stored; only a hash and salt from PasswordHasher are saved, and verification hashes the
 * normalized input against them. Each setter finds the row or creates it, then saves.
 * SetValueAsync only stages the change, so its callers must call SaveChangesAsync afterwards.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using EczaneAjandam.Infrastructure.Security;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class SecurityService : ISecurityService
{
    private const string LockKey = "Security.AutoLockMinutes";
    private const string WarehouseReminderKey = "Warehouse.PaymentReminderEnabled";
    private const string RememberedUserKey = "Security.RememberedUserId";
    private const string UpdateCheckKey = "App.UpdateCheckEnabled";
    private const string RecoveryHashKey = "Security.RecoveryCodeHash";
    private const string RecoverySaltKey = "Security.RecoveryCodeSalt";
    /// <summary>
    /// 32 symbols; each of a code's 16 characters is one uniform draw from this set.
    /// </summary>
    private const string RecoveryAlphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

    private readonly AppDbContext _db;

    public SecurityService(AppDbContext db)
    {
        _db = db;
    }

    public async Task<int> GetAutoLockMinutesAsync(CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == LockKey, ct);
        // A missing row, an empty value or non-numeric text all give 0, so callers cannot tell an
        // unset value from a stored 0.
        return int.TryParse(setting?.Value, out var minutes) ? minutes : 0;
    }

    public async Task SetAutoLockMinutesAsync(int minutes, CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == LockKey, ct);
        if (setting is null)
        {
            setting = new ApplicationSetting { Key = LockKey, Category = "Security" };
            await _db.ApplicationSettings.AddAsync(setting, ct);
        }

        setting.Value = minutes.ToString();
        await _db.SaveChangesAsync(ct);
    }

    public async Task<bool> GetWarehouseReminderEnabledAsync(CancellationToken ct = default)
    {
        var value = (await _db.ApplicationSettings.FirstOrDefaultAsync(
            s => s.Key == WarehouseReminderKey, ct))?.Value;
        // Defaults to on: a missing row returns true, "1" or any casing of "true" returns true,
        // and anything else, including the "0" the setter writes, returns false.
        return value is null || value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    public async Task SetWarehouseReminderEnabledAsync(bool enabled, CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(
            s => s.Key == WarehouseReminderKey, ct);
        if (setting is null)
        {
            setting = new ApplicationSetting { Key = WarehouseReminderKey, Category = "Warehouse" };
            await _db.ApplicationSettings.AddAsync(setting, ct);
        }

        setting.Value = enabled ? "1" : "0";
        await _db.SaveChangesAsync(ct);
    }

    public async Task<bool> GetUpdateCheckEnabledAsync(CancellationToken ct = default)
    {
        var value = await GetValueAsync(UpdateCheckKey, ct);
        return value is null || value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
    }

    public async Task SetUpdateCheckEnabledAsync(bool enabled, CancellationToken ct = default)
    {
        // SetValueAsync creates a missing row under the "Security" category and does not save by
        // itself.
        await SetValueAsync(UpdateCheckKey, enabled ? "1" : "0", ct);
        await _db.SaveChangesAsync(ct);
    }

    public async Task<Guid?> GetRememberedUserAsync(CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == RememberedUserKey, ct);
        return Guid.TryParse(setting?.Value, out var id) ? id : null;
    }

    public async Task SetRememberedUserAsync(Guid? userId, CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == RememberedUserKey, ct);
        if (setting is null)
        {
            setting = new ApplicationSetting { Key = RememberedUserKey, Category = "Security" };
            await _db.ApplicationSettings.AddAsync(setting, ct);
        }

        // Clearing the user stores an empty string, which fails Guid.TryParse in the getter and so
        // reads back as null.
        setting.Value = userId?.ToString() ?? string.Empty;
        await _db.SaveChangesAsync(ct);
    }

    public async Task<string> GenerateRecoveryCodeAsync(CancellationToken ct = default)
    {
        var code = CreateCode();
        // The code is normalized before hashing, so dashes and letter case in the returned code do
        // not affect verification. Hash and salt are staged separately and committed in one
        // SaveChangesAsync. Calling this again replaces the previous pair.
        var (hash, salt) = PasswordHasher.Hash(Normalize(code));
        await SetValueAsync(RecoveryHashKey, hash, ct);
        await SetValueAsync(RecoverySaltKey, salt, ct);
        await _db.SaveChangesAsync(ct);
        return code;
    }

    public async Task<bool> HasRecoveryCodeAsync(CancellationToken ct = default)
        => !string.IsNullOrWhiteSpace(await GetValueAsync(RecoveryHashKey, ct));

    public async Task<bool> VerifyRecoveryCodeAsync(string code, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(code)) return false;
        var hash = await GetValueAsync(RecoveryHashKey, ct);
        var salt = await GetValueAsync(RecoverySaltKey, ct);
        // Both hash and salt must be present; if no code was ever generated this returns false
        // without calling Verify.
        return hash is not null && salt is not null && PasswordHasher.Verify(Normalize(code), hash, salt);
    }

    /// <summary>
    /// Keeps only letters and digits and upper-cases them, e.g. "ab12-cd34" becomes "AB12CD34", so
    /// input typed in lowercase or without dashes still matches.
    /// </summary>
    private static string Normalize(string code)
        => new(code.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());

    private static string CreateCode()
    {
        var chars = new char[16];
        for (var i = 0; i < chars.Length; i++)
            chars[i] = RecoveryAlphabet[RandomNumberGenerator.GetInt32(RecoveryAlphabet.Length)];
        // Splits the 16 characters into four dash-separated groups of four, giving a 19-character
        // string.
        return $"{new string(chars, 0, 4)}-{new string(chars, 4, 4)}-{new string(chars, 8, 4)}-{new string(chars, 12, 4)}";
    }

    private async Task<string?> GetValueAsync(string key, CancellationToken ct)
        => (await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == key, ct))?.Value;

    /// <summary>
    /// Finds the row by key or adds one in the "Security" category, then sets the value on the
    /// tracked entity without saving.
    /// </summary>
    private async Task SetValueAsync(string key, string value, CancellationToken ct)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == key, ct);
        if (setting is null)
        {
            setting = new ApplicationSetting { Key = key, Category = "Security" };
            await _db.ApplicationSettings.AddAsync(setting, ct);
        }

        setting.Value = value;
    }
}
