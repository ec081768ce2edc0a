/*
 * Defines access to the medicine catalogue: an import from a CSV file, a count, and a search that
 * returns barcode-and-name suggestions, 20 by default.
 */
namespace EczaneAjandam.Application.Abstractions;

public sealed record MedicineSuggestion(string Barcode, string Name);

public interface IMedicineCatalogService
{
    Task<int> ImportFromCsvIfEmptyAsync(string csvPath, CancellationToken ct = default);
    Task<IReadOnlyList<MedicineSuggestion>> SearchAsync(string query, int max = 20, CancellationToken ct = default);
    Task<int> CountAsync(CancellationToken ct = default);
}
