/*
 * Makes the database key once and keeps it in AppPaths.KeyFilePath, protected with DPAPI for the
 * current user, so every start opens the file with the same key. Where DPAPI is not available the
 * key is kept as it is, as LicenseStore does with its values.
 */
using System.Security.Cryptography;
using Serilog;
using EczaneAjandam.Infrastructure.Common;

namespace EczaneAjandam.Infrastructure.Security;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class DpapiDbKeyProvider : IDbKeyProvider
{
    private const string EncryptedPrefix = "enc:";

    public string GetOrCreateKey()
    {
        if (File.Exists(AppPaths.KeyFilePath))
            return Unprotect(File.ReadAllText(AppPaths.KeyFilePath));

        var key = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        File.WriteAllText(AppPaths.KeyFilePath, Protect(key));
        return key;
    }

    private static string Protect(string key)
    {
        try
        {
            var bytes = ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(key), null, DataProtectionScope.CurrentUser);
            return EncryptedPrefix + Convert.ToBase64String(bytes);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Veritabanı anahtarı DPAPI ile korunamadı; düz saklanıyor.");
            return key;
        }
    }

    private static string Unprotect(string stored)
    {
        if (!stored.StartsWith(EncryptedPrefix, StringComparison.Ordinal)) return stored;
        var raw = Convert.FromBase64String(stored[EncryptedPrefix.Length..]);
        return System.Text.Encoding.UTF8.GetString(ProtectedData.Unprotect(raw, null, DataProtectionScope.CurrentUser));
    }
}
