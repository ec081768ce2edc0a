/*
 * Seeds six default SGK invoice groups once, lists them in display order, and creates, renames or
 * deletes groups, returning Result values on bad input instead of throwing. SortOrder fixes
 * display order: seeding assigns 0 to 5, and each new group goes after the current highest.
 * Deletion only marks the row and is refused while any invoice points at the group.
 */
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class SgkInvoiceGroupService : ISgkInvoiceGroupService
{
    private static readonly string[] DefaultGroups = ["A Grubu", "B Grubu", "C Grubu", "Kan Ürünleri", "Manuel Fatura", "Diğer"];

    private readonly AppDbContext _db;

    public SgkInvoiceGroupService(AppDbContext db)
    {
        _db = db;
    }

    public async Task EnsureSeededAsync(CancellationToken ct = default)
    {
        // Seeds only when the table has no rows, so calling this at every start adds the defaults
        // once.
        if (await _db.SgkInvoiceGroups.AnyAsync(ct)) return;
        for (var i = 0; i < DefaultGroups.Length; i++)
            await _db.SgkInvoiceGroups.AddAsync(new SgkInvoiceGroup { Name = DefaultGroups[i], SortOrder = i }, ct);
        await _db.SaveChangesAsync(ct);
    }

    public async Task<IReadOnlyList<SgkInvoiceGroup>> ListAsync(CancellationToken ct = default)
        => await _db.SgkInvoiceGroups.OrderBy(g => g.SortOrder).ThenBy(g => g.Name).ToListAsync(ct);

    public async Task<Result<Guid>> CreateAsync(SgkGroupInput input, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(input.Name))
            return Result.Basarisiz<Guid>(Error.Dogrulama("Grup adı zorunludur."));
        // The int? cast makes MaxAsync return null on an empty table instead of throwing, so the
        // first group gets SortOrder 1. After the defaults (0 to 5), a new group gets 6.
        var order = await _db.SgkInvoiceGroups.MaxAsync(g => (int?)g.SortOrder, ct) ?? 0;
        var group = new SgkInvoiceGroup { Name = input.Name.Trim(), DefaultTermMonths = input.DefaultTermMonths, SortOrder = order + 1 };
        await _db.SgkInvoiceGroups.AddAsync(group, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(group.Id);
    }

    public async Task<Result> UpdateAsync(Guid id, SgkGroupInput input, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(input.Name))
            return Result.Basarisiz(Error.Dogrulama("Grup adı zorunludur."));
        var group = await _db.SgkInvoiceGroups.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (group is null) return Result.Basarisiz(Error.Bulunamadi("Grup bulunamadı."));
        // Only the name and term change; SortOrder keeps the group's place in ListAsync.
        group.Name = input.Name.Trim();
        group.DefaultTermMonths = input.DefaultTermMonths;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var group = await _db.SgkInvoiceGroups.FirstOrDefaultAsync(g => g.Id == id, ct);
        if (group is null) return Result.Basarisiz(Error.Bulunamadi("Grup bulunamadı."));
        // Any invoice with this GroupId blocks the delete, so this path never marks a group that
        // invoices still use.
        if (await _db.SgkInvoices.AnyAsync(i => i.GroupId == id, ct))
            return Result.Basarisiz(Error.Genel("Bu gruba ait faturalar var; grup silinemez."));
        group.IsDeleted = true;
        // DateTime.Now records local time, not UTC.
        group.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }
}
