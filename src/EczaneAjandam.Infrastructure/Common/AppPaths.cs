/*
 * Builds every data path under one per-user local application-data folder. The properties only
 * compute paths; EnsureCreated creates the folders and can be called repeatedly.
 */
namespace EczaneAjandam.Infrastructure.Common;

/// <summary>Tüm dosya konumları tek yerden (%LOCALAPPDATA% altı).</summary>
public static class AppPaths
{
    public static string DataFolder => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EczaneAjandam");

    public static string DatabasePath => Path.Combine(DataFolder, "eczaneajandam.db");

    public static string LogsFolder => Path.Combine(DataFolder, "logs");

    public static string BackupsFolder => Path.Combine(DataFolder, "backups");

    public static string KeyFilePath => Path.Combine(DataFolder, "dbkey.bin");

    /// <summary>
    /// Creates directories only; the database and key files are left to the code that uses them.
    /// </summary>
    public static void EnsureCreated()
    {
        Directory.CreateDirectory(DataFolder);
        Directory.CreateDirectory(LogsFolder);
        Directory.CreateDirectory(BackupsFolder);
    }
}
