/*
 * Keeps a single pharmacy profile: every read and the save use the earliest-created Pharmacy row,
 * and saving creates that row when none exists yet.
 */
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class PharmacyProfileService : IPharmacyProfileService
{
    private readonly AppDbContext _db;

    public PharmacyProfileService(AppDbContext db)
    {
        _db = db;
    }

    public async Task<string> GetPharmacyNameAsync(CancellationToken ct = default)
    {
        var pharmacy = await _db.Pharmacies.OrderBy(p => p.CreatedAt).FirstOrDefaultAsync(ct);
        // With no profile row, an empty name is returned instead of null.
        return pharmacy?.Name ?? string.Empty;
    }

    public Task<Pharmacy?> GetAsync(CancellationToken ct = default) =>
        _db.Pharmacies.OrderBy(p => p.CreatedAt).FirstOrDefaultAsync(ct);

    public async Task SaveAsync(PharmacyInput input, CancellationToken ct = default)
    {
        // Uses the same oldest-first lookup as the reads, so the save updates the row they return;
        // any later rows are ignored.
        var pharmacy = await _db.Pharmacies.OrderBy(p => p.CreatedAt).FirstOrDefaultAsync(ct);
        if (pharmacy is null)
        {
            pharmacy = new Pharmacy();
            await _db.Pharmacies.AddAsync(pharmacy, ct);
        }

        // Only the name is trimmed; the other fields are stored exactly as given.
        pharmacy.Name = input.Name.Trim();
        pharmacy.PharmacistName = input.PharmacistName;
        pharmacy.Phone = input.Phone;
        pharmacy.Address = input.Address;
        pharmacy.Signature = input.Signature;
        await _db.SaveChangesAsync(ct);
    }
}
