/*
 * Declares backup creation with an optional target folder, restore from a file path, and a
 * nullable last-backup time.
 */
using EczaneAjandam.Core.Results;

namespace EczaneAjandam.Application.Backup;

public interface IBackupService
{
    Task<Result<string>> CreateBackupAsync(string? targetFolder = null, CancellationToken ct = default);
    Task<Result> RestoreBackupAsync(string backupFilePath, CancellationToken ct = default);
    Task<DateTime?> GetLastBackupTimeAsync(CancellationToken ct = default);
}
