/*
 * Backs up and restores the local SQLite database file. A backup checkpoints the write-ahead log,
 * copies the database to a temp file, hashes it, and zips the copy with a JSON manifest holding
 * the hash. It then records the time in the settings table. A restore extracts and verifies the
 * copy, takes a safety backup of the current state into a subfolder, clears pooled connections and
 * overwrites the database file.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using EczaneAjandam.Application.Backup;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Common;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Backup;
/// <summary>
/// Yedek/geri yükleme.
/// WAL checkpoint + tek dosyalı zip + sağlama meta verisi; geri yüklemeden önce
/// mevcut durum otomatik yedeklenir.
/// </summary>
public sealed class BackupService : IBackupService
{
    private const string LastBackupKey = "Backup.LastTime";
    private readonly AppDbContext _db;

    public BackupService(AppDbContext db) => _db = db;

    public async Task<Result<string>> CreateBackupAsync(string? targetFolder = null, CancellationToken ct = default)
    {
        string? temp = null;
        try
        {
            AppPaths.EnsureCreated();
            if (!File.Exists(AppPaths.DatabasePath))
                return Result.Basarisiz<string>(Error.Genel("Veritabanı bulunamadı."));

            // Any non-blank folder is used as given; otherwise the app's backups folder is used.
            var dir = string.IsNullOrWhiteSpace(targetFolder) ? AppPaths.BackupsFolder : targetFolder!;
            Directory.CreateDirectory(dir);

            // Checkpointing first moves pending WAL pages into the main file so the copy holds
            // recent writes. A failed checkpoint is ignored and the copy still proceeds.
            TryCheckpoint();
            temp = Path.Combine(Path.GetTempPath(), $"eajz_{Guid.NewGuid():N}.db");
            // Hashing and zipping the same copy, rather than the live file, keeps the hash and the
            // archived bytes identical.
            File.Copy(AppPaths.DatabasePath, temp, true);
            string sha = Convert.ToHexString(SHA256.HashData(await File.ReadAllBytesAsync(temp, ct)));

            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // Names have one-second resolution, and ZipArchiveMode.Create throws on an existing
            // path. A second backup into the same folder within that second therefore returns the
            // general error.
            string path = Path.Combine(dir, $"EczaneAjandam_{stamp}.eajz");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(temp, "database.db");
                var entry = zip.CreateEntry("manifest.json");
                // The writer is declared inside the archive's using block, so it is flushed and
                // disposed before the zip is finalized.
                await using var w = new StreamWriter(entry.Open());
                await w.WriteAsync($"{{\"version\":1,\"createdAt\":\"{DateTime.Now:O}\",\"sha256\":\"{sha}\"}}");
            }

            await SetLastBackupAsync(ct);
            return Result.Basarili(path);
        }
        catch (Exception ex)
        {
            return Result.Basarisiz<string>(Error.Genel("Yedek alınamadı: " + ex.Message));
        }
        finally
        {
            // The temp copy goes whether the zip was written or not.
            if (temp is not null) File.Delete(temp);
        }
    }

    public async Task<Result> RestoreBackupAsync(string backupFilePath, CancellationToken ct = default)
    {
        string? temp = null;
        try
        {
            if (!File.Exists(backupFilePath))
                return Result.Basarisiz(Error.Bulunamadi("Yedek dosyası bulunamadı."));

            using (var zip = ZipFile.OpenRead(backupFilePath))
            {
                var dbEntry = zip.GetEntry("database.db");
                if (dbEntry is null)
                    return Result.Basarisiz(Error.Genel("Geçersiz yedek: veritabanı bulunamadı."));

                temp = Path.Combine(Path.GetTempPath(), $"restore_{Guid.NewGuid():N}.db");
                dbEntry.ExtractToFile(temp, true);

                var manifest = zip.GetEntry("manifest.json");
                // A backup with no manifest, or with no sha256 field in it, is restored without a
                // hash check.
                if (manifest is not null)
                {
                    using var r = new StreamReader(manifest.Open());
                    var expected = ExtractSha(await r.ReadToEndAsync(ct));
                    if (expected is not null)
                    {
                        string actual = Convert.ToHexString(SHA256.HashData(await File.ReadAllBytesAsync(temp, ct)));
                        // Case is ignored because ToHexString yields uppercase while the manifest
                        // text may hold either case.
                        if (!string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase))
                        {
                            return Result.Basarisiz(Error.Genel("Yedek dosyası bozuk (sağlama uyuşmadı)."));
                        }
                    }
                }
            }

            // Geri dönüş ağı: bulunduğu durumun yedeği.
            var safety = await CreateBackupAsync(Path.Combine(AppPaths.BackupsFolder, "geri-yukleme-oncesi"), ct);

            // Without a safety backup the current database is not overwritten.
            if (safety.IsFailure)
                return Result.Basarisiz(Error.Genel("Geri yükleme başarısız: " + safety.Error.Message));
            // Clearing the pools releases pooled connections before the file is overwritten.
            SqliteConnection.ClearAllPools();
            File.Copy(temp, AppPaths.DatabasePath, true);
            return Result.Basarili();
        }
        catch (Exception ex)
        {
            return Result.Basarisiz(Error.Genel("Geri yükleme başarısız: " + ex.Message));
        }
        finally
        {
            // The extracted copy goes on every path, a refused or failed restore included.
            if (temp is not null) File.Delete(temp);
        }
    }

    public async Task<DateTime?> GetLastBackupTimeAsync(CancellationToken ct = default)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == LastBackupKey, ct);
        // A missing row or an unparsable value gives null.
        return DateTime.TryParse(setting?.Value, out var d) ? d : null;
    }

    private void TryCheckpoint()
    {
        try { _db.Database.ExecuteSqlRaw("PRAGMA wal_checkpoint(TRUNCATE);"); }
        catch { }
    }

    private async Task SetLastBackupAsync(CancellationToken ct)
    {
        var setting = await _db.ApplicationSettings.FirstOrDefaultAsync(s => s.Key == LastBackupKey, ct);
        if (setting is null)
        {
            setting = new ApplicationSetting { Key = LastBackupKey, Category = "Backup" };
            await _db.ApplicationSettings.AddAsync(setting, ct);
        }

        // Stored as round-trip text; the row is created on the first backup and only updated
        // afterwards.
        setting.Value = DateTime.Now.ToString("O");
        await _db.SaveChangesAsync(ct);
    }

    private static string? ExtractSha(string json)
    {
        // A plain text search, not JSON parsing: it takes the text between the first "sha256":"
        // and the next quote, so it depends on the exact spacing CreateBackupAsync writes.
        const string tag = "\"sha256\":\"";
        int i = json.IndexOf(tag, StringComparison.Ordinal);
        if (i < 0) return null;
        i += tag.Length;
        int j = json.IndexOf('"', i);
        return j < 0 ? null : json[i..j];
    }
}
