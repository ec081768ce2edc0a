/*
 * Maintains the list of drug wholesalers through the shared database context. Defaults are
 * inserted once while the table is empty. Create and update require a name, which is trimmed, and
 * store the other fields as given. Deletion is refused while any statement references the
 * wholesaler; otherwise the row is soft-deleted.
 */
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <inheritdoc />
public sealed class WarehouseService : IWarehouseService
{
    /// <summary>
    /// These names are seeded only when no wholesaler exists.
    /// </summary>
    private static readonly string[] DefaultWarehouses =
    [
        "Alliance Healthcare", "Selçuk Ecza Deposu", "As Ecza Deposu", "Diğer"
    ];

    private readonly AppDbContext _db;

    public WarehouseService(AppDbContext db) => _db = db;

    public async Task EnsureSeededAsync(CancellationToken ct = default)
    {
        // Any existing row skips seeding, so calling this at every start adds the defaults only
        // once.
        if (await _db.Warehouses.AnyAsync(ct)) return;
        foreach (var name in DefaultWarehouses)
            await _db.Warehouses.AddAsync(new Warehouse { Name = name }, ct);
        // All four defaults are written in one save.
        await _db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<Warehouse>> ListAsync(CancellationToken ct = default) =>
        await _db.Warehouses.AsNoTracking().OrderBy(w => w.Name).ToListAsync(ct);

    public async Task<Result<Guid>> CreateAsync(WarehouseInput input, CancellationToken ct = default)
    {
        // Only the name is validated. Branch, contact, phone and note are stored untrimmed and may
        // be null.
        if (string.IsNullOrWhiteSpace(input.Name))
            return Result.Basarisiz<Guid>(Error.Dogrulama("Depo adı zorunludur."));
        var warehouse = new Warehouse
        {
            Name = input.Name.Trim(),
            Branch = input.Branch,
            ContactPerson = input.ContactPerson,
            Phone = input.Phone,
            Note = input.Note,
        };
        await _db.Warehouses.AddAsync(warehouse, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(warehouse.Id);
    }

    public async Task<Result> UpdateAsync(Guid id, WarehouseInput input, CancellationToken ct = default)
    {
        // Validation runs before the lookup, so a blank name fails even for an unknown id.
        if (string.IsNullOrWhiteSpace(input.Name))
            return Result.Basarisiz(Error.Dogrulama("Depo adı zorunludur."));
        var warehouse = await _db.Warehouses.FirstOrDefaultAsync(w => w.Id == id, ct);
        if (warehouse is null) return Result.Basarisiz(Error.Bulunamadi("Depo bulunamadı."));
        warehouse.Name = input.Name.Trim();
        // Every optional field is overwritten, so a null in the input clears the stored value.
        warehouse.Branch = input.Branch;
        warehouse.ContactPerson = input.ContactPerson;
        warehouse.Phone = input.Phone;
        warehouse.Note = input.Note;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var warehouse = await _db.Warehouses.FirstOrDefaultAsync(w => w.Id == id, ct);
        if (warehouse is null) return Result.Basarisiz(Error.Bulunamadi("Depo bulunamadı."));
        // A single statement with this WarehouseId blocks deletion.
        var kullanımda = await _db.WarehouseStatements.AnyAsync(s => s.WarehouseId == id, ct);
        if (kullanımda) return Result.Basarisiz(Error.Genel("Bu depoya ait ekstreler var; depo silinemez."));
        // This is a soft delete with a local timestamp, so the referenced row is kept rather than
        // removed.
        warehouse.IsDeleted = true;
        warehouse.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }
}
