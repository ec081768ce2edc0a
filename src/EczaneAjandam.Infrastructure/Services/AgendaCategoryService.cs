/*
 * Manages the agenda category list. It seeds a fixed default set on first run, lists categories in
 * display order, appends new ones at the end and soft-deletes them.
 */
using EczaneAjandam.Application.Agenda;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class AgendaCategoryService : IAgendaCategoryService
{
    private static readonly string[] DefaultCategories =
        ["Eczane işi", "Resmî işlem", "Personel", "Ödeme", "Sipariş", "Görüşme", "Diğer"];

    private readonly AppDbContext _db;

    public AgendaCategoryService(AppDbContext db) => _db = db;

    public async Task EnsureSeededAsync(CancellationToken ct = default)
    {
        // Defaults are added only while the table has no rows, and each gets its array index, 0 to
        // 6, as SortOrder.
        if (await _db.AgendaCategories.AnyAsync(ct)) return;
        for (int i = 0; i < DefaultCategories.Length; i++)
            await _db.AgendaCategories.AddAsync(new AgendaCategory { Name = DefaultCategories[i], SortOrder = i }, ct);
        await _db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<AgendaCategory>> ListAsync(CancellationToken ct = default) =>
        await _db.AgendaCategories.OrderBy(c => c.SortOrder).ThenBy(c => c.Name).ToListAsync(ct);

    public async Task<Result<Guid>> CreateAsync(string name, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(name))
            return Result.Basarisiz<Guid>(Error.Dogrulama("Kategori adı zorunludur."));
        // A new category goes after the highest SortOrder. After seeding the maximum is 6, so it
        // gets 7. On an empty table the null maximum becomes 0, giving 1. Names are trimmed but
        // not checked for duplicates.
        var order = (await _db.AgendaCategories.MaxAsync(c => (int?)c.SortOrder, ct)) ?? 0;
        var category = new AgendaCategory { Name = name.Trim(), SortOrder = order + 1 };
        await _db.AgendaCategories.AddAsync(category, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(category.Id);
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var category = await _db.AgendaCategories.FirstOrDefaultAsync(c => c.Id == id, ct);
        if (category is null) return Result.Basarisiz(Error.Bulunamadi("Kategori bulunamadı."));
        // The row stays and is only flagged, with DeletedAt in local time.
        category.IsDeleted = true;
        category.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }
}
