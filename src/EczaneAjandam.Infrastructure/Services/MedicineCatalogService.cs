/*
 * The medicine catalogue: imported once from a "Barkod;IlacAdi" CSV file while it is empty, and
 * searched by name under Turkish casing (through NormalizedName, where I, İ, ı and i meet) or
 * by barcode.
 */
using System.Globalization;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class MedicineCatalogService : IMedicineCatalogService
{
    private static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");
    private readonly AppDbContext _db;

    public MedicineCatalogService(AppDbContext db) => _db = db;

    /// <summary>
    /// Returns 0 without opening the file once any catalogue row exists, so repeated calls never
    /// duplicate the import; otherwise returns how many rows were added.
    /// </summary>
    public async Task<int> ImportFromCsvIfEmptyAsync(string csvPath, CancellationToken ct = default)
    {
        if (await _db.MedicineCatalogItems.AnyAsync(ct)) return 0;

        // Skip(1) drops the header line. Lines with fewer than two fields or a blank name are
        // dropped, extra fields are ignored, and a blank barcode becomes null; "123;Aspirin "
        // gives Barcode "123", Name "Aspirin", NormalizedName "ASPIRIN".
        var items = (await File.ReadAllLinesAsync(csvPath, ct)).Skip(1)
            .Select(line => line.Split(';'))
            .Where(f => f.Length >= 2 && !string.IsNullOrWhiteSpace(f[1]))
            .Select(f => new MedicineCatalogItem
            {
                Barcode = string.IsNullOrWhiteSpace(f[0]) ? null : f[0].Trim(),
                Name = f[1].Trim(),
                NormalizedName = Normalize(f[1])
            })
            .ToList();
        await _db.MedicineCatalogItems.AddRangeAsync(items, ct);
        await _db.SaveChangesAsync(ct);
        return items.Count;
    }

    public async Task<IReadOnlyList<MedicineSuggestion>> SearchAsync(string query, int max = 20, CancellationToken ct = default)
    {
        // The query is normalized like stored names, so "ilaç" becomes "ILAÇ" and matches a stored
        // "İlaç". A blank query returns an empty list without touching the database.
        var term = Normalize(query);
        if (term.Length == 0) return [];
        // Barcodes are matched by prefix against the normalized term, which leaves digits
        // unchanged. A missing barcode is shown as an empty string.
        return await _db.MedicineCatalogItems.AsNoTracking()
            .Where(m => m.NormalizedName.Contains(term) || (m.Barcode != null && m.Barcode.StartsWith(term)))
            .OrderBy(m => m.NormalizedName)
            .Take(max)
            .Select(m => new MedicineSuggestion(m.Barcode ?? string.Empty, m.Name))
            .ToListAsync(ct);
    }

    public Task<int> CountAsync(CancellationToken ct = default) => _db.MedicineCatalogItems.CountAsync(ct);

    /// <summary>
    /// Turkish upper-casing turns i into İ and ı into I, and the Replace then folds İ into I, so
    /// all four letters end as I.
    /// </summary>
    private static string Normalize(string? text) => (text ?? string.Empty).Trim().ToUpper(Tr).Replace('İ', 'I');
}
