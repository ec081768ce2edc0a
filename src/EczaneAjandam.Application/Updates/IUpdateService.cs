/*
 * Declares one asynchronous update check that returns an UpdateInfo.
 */
namespace EczaneAjandam.Application.Updates;

public interface IUpdateService
{
    /// <summary>Güncellemeleri denetler; güncelleme bilgisini döndürür.</summary>
    Task<UpdateInfo> CheckAsync(CancellationToken ct = default);
}
