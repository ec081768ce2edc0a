/*
 * Keeps small named strings, such as the license key and trial stamps, encrypted with DPAPI for
 * the current user and with entropy tied to the name and the machine. Set rewrites a key=value
 * file and mirrors the same encrypted value into a per-user registry key. Get prefers the file and
 * falls back to the registry. Values without the "enc:" prefix are returned as stored. Read and
 * decryption failures are logged and yield null rather than throwing.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Serilog;

namespace EczaneAjandam.Infrastructure.Licensing;
/// <summary>
/// Lisans anahtarı ve demo tarihi kaydı. Değerler DPAPI (CurrentUser)
/// ve makineye bağlı entropi ile şifrelenip dosyaya yazılır
/// (%LOCALAPPDATA%\EczaneAjandam\lisans.dat): yalnızca aynı cihaz ve kullanıcı
/// oturumu çözebilir. Eski HKCU kayıtları (düz) geriye dönük okunur.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
internal static class LicenseStore
{
    private const string RegPath = @"Software\EczaneAjandam";
    private const string EncryptedPrefix = "enc:";

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EczaneAjandam", "lisans.dat");

    public static string? Get(string name)
    {
        // An entry that fails to decrypt counts as missing here, so the registry copy is tried
        // next.
        var dosyaDeger = ReadFile().TryGetValue(name, out var v) ? Unprotect(name, v) : null;
        if (!string.IsNullOrEmpty(dosyaDeger)) return dosyaDeger;
        // Yoksa registry kaydını dene (eski kurulumlardan göç).
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(RegPath);
            return Unprotect(name, key?.GetValue(name) as string);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans kaydı registry'den okunamadı: {Name}", name);
            return null;
        }
    }

    public static void Set(string name, string value)
    {
        var sifreli = Protect(name, value);
        // Reading the whole file first keeps the other names, because every Set rewrites the
        // entire file.
        var dict = ReadFile();
        dict[name] = sifreli;
        WriteFile(dict);
        // Registry'ye de aynı şifreli değer yazılır.
        try { using var key = Registry.CurrentUser.CreateSubKey(RegPath); key?.SetValue(name, sifreli); }
        catch (Exception ex) { Log.Warning(ex, "Lisans kaydı registry'ye yazılamadı: {Name}", name); }
    }

    /// <summary>Entropi: ad + makine kökü (ayrı dosyaya taşınsa bile başka makinede çözülmez).</summary>
    private static byte[] Entropy(string name) =>
        SHA256.HashData(Encoding.UTF8.GetBytes("EAJ-STORE:" + name + ":" + MachineKey()));

    /// <summary>
    /// Must return the same value on every run, since a changed result alters the entropy and makes
    /// earlier stored values undecryptable.
    /// </summary>
    private static string MachineKey()
    {
        try
        {
            using var k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", false);
            if (k?.GetValue("MachineGuid") is string g && !string.IsNullOrWhiteSpace(g)) return g;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "MachineGuid okunamadı; makine adı kullanılacak.");
        }

        return Environment.MachineName;
    }

    private static string Protect(string name, string value)
    {
        try
        {
            var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropy(name), DataProtectionScope.CurrentUser);
            return EncryptedPrefix + Convert.ToBase64String(bytes);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans değeri şifrelenemedi: {Name}", name);
            // If encryption fails, the plain value is stored; Unprotect later returns it unchanged
            // because it lacks the prefix.
            return value;
        }
    }

    private static string? Unprotect(string name, string? stored)
    {
        if (string.IsNullOrWhiteSpace(stored)) return null;
        if (!stored.StartsWith(EncryptedPrefix, StringComparison.Ordinal)) return stored; // eski kayıt (göç)
        try
        {
            // The name is part of the entropy, so a value copied under a different name does not
            // decrypt.
            var raw = Convert.FromBase64String(stored[EncryptedPrefix.Length..]);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(raw, Entropy(name), DataProtectionScope.CurrentUser));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans kaydı çözülemedi (kurcalanmış olabilir): {Name}", name);
            return null;
        }
    }

    private static Dictionary<string, string> ReadFile()
    {
        // Names match case-insensitively, so "Key" and "key" share one entry.
        var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        try
        {
            if (!File.Exists(FilePath)) return dict;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var idx = line.IndexOf('=');
                // Splits at the first '=', so '=' padding inside base64 values survives. Lines
                // with no '=' or a leading '=' are skipped, and a later duplicate name overwrites
                // an earlier one.
                if (idx > 0) dict[line[..idx]] = line[(idx + 1)..];
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans dosyası okunamadı.");
        }

        return dict;
    }

    private static void WriteFile(Dictionary<string, string> dict)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllLines(FilePath, dict.Select(kv => kv.Key + "=" + kv.Value));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Lisans dosyası yazılamadı.");
        }
    }
}
