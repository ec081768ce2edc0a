/*
 * Stores general agenda items. Reads load each item's Category navigation. Writes reject a blank
 * title, copy the whole input through Apply and save, while deletion only flags the row.
 */
using EczaneAjandam.Application.Agenda;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class AgendaService : IAgendaService
{
    private readonly AppDbContext _db;

    public AgendaService(AppDbContext db) => _db = db;

    /// <summary>
    /// Newest date comes first, but within one date earlier times come first.
    /// </summary>
    public async Task<IReadOnlyList<GeneralAgendaItem>> ListAsync(CancellationToken ct = default) =>
        await _db.GeneralAgendaItems.Include(a => a.Category)
            .OrderByDescending(a => a.Date).ThenBy(a => a.Time).ToListAsync(ct);

    /// <summary>
    /// Both bounds are inclusive and results run in ascending date and time, so from and to on the
    /// same day return just that day's items.
    /// </summary>
    public async Task<IReadOnlyList<GeneralAgendaItem>> ListForRangeAsync(DateOnly from, DateOnly to, CancellationToken ct = default) =>
        await _db.GeneralAgendaItems.Include(a => a.Category)
            .Where(a => a.Date >= from && a.Date <= to)
            .OrderBy(a => a.Date).ThenBy(a => a.Time)
            .ToListAsync(ct);

    public async Task<Result<Guid>> CreateAsync(AgendaItemInput input, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(input.Title))
            return Result.Basarisiz<Guid>(Error.Dogrulama("Başlık zorunludur."));
        var item = new GeneralAgendaItem();
        Apply(item, input);
        await _db.GeneralAgendaItems.AddAsync(item, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(item.Id);
    }

    /// <summary>
    /// Every field is replaced from input, including empty values. The category id is stored as
    /// given, with no lookup against existing categories.
    /// </summary>
    public async Task<Result> UpdateAsync(Guid id, AgendaItemInput input, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(input.Title))
            return Result.Basarisiz(Error.Dogrulama("Başlık zorunludur."));
        var item = await _db.GeneralAgendaItems.FirstOrDefaultAsync(a => a.Id == id, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Ajanda kaydı bulunamadı."));
        Apply(item, input);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var item = await _db.GeneralAgendaItems.FirstOrDefaultAsync(a => a.Id == id, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Ajanda kaydı bulunamadı."));
        item.IsDeleted = true;
        item.DeletedAt = DateTime.Now;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    /// <summary>
    /// Sets the flag to the given value instead of flipping it, so repeating a call with the same
    /// value changes nothing.
    /// </summary>
    public async Task<Result> ToggleCompletedAsync(Guid id, bool completed, CancellationToken ct = default)
    {
        var item = await _db.GeneralAgendaItems.FirstOrDefaultAsync(a => a.Id == id, ct);
        if (item is null) return Result.Basarisiz(Error.Bulunamadi("Ajanda kaydı bulunamadı."));
        item.IsCompleted = completed;
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    /// <summary>
    /// Only Title is trimmed. Both callers reject a null or blank title first, since Trim would
    /// throw on null.
    /// </summary>
    private static void Apply(GeneralAgendaItem item, AgendaItemInput input)
    {
        item.Title = input.Title.Trim();
        item.Description = input.Description;
        item.Date = input.Date;
        item.Time = input.Time;
        item.CategoryId = input.CategoryId;
        item.Priority = input.Priority;
        item.ReminderEnabled = input.ReminderEnabled;
        item.Recurrence = input.Recurrence;
    }
}
