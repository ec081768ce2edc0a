/*
 * Records the outcome of one reminder contact. Every medicine record named in the request gets the
 * same status, recipient, phone and result text. One WhatsApp message log entry is also added, and
 * a single save at the end commits the records and the log together.
 */
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class ReminderActionService : IReminderActionService
{
    private readonly AppDbContext _db;

    public ReminderActionService(AppDbContext db)
    {
        _db = db;
    }

    public async Task ApplyResultAsync(ReminderActionRequest request, CancellationToken ct = default)
    {
        // One timestamp is shared by the records and the log entry so their times match.
        var now = DateTime.Now;
        var resultText = StatusText(request.Result);
        // Ids with no matching record are skipped without error, and an empty id list still writes
        // the log.
        var records = await _db.PatientMedicineRecords
            .Where(m => request.RecordIds.Contains(m.Id))
            .ToListAsync(ct);

        foreach (var record in records)
        {
            record.ReminderStatus = request.Result;
            record.RemindedPersonName = request.RecipientName;
            record.UsedPhone = request.Phone;
            record.Result = resultText;
            // Only Hatirlatildi sets RemindedAt; other statuses keep whatever value was there.
            if (request.Result == ReminderStatus.Hatirlatildi)
            {
                record.RemindedAt = now;
            }

            // PrintedAt is always overwritten, but RemindedAt keeps an earlier value and is filled
            // with now only when empty.
            if (request.Result == ReminderStatus.IlacYazdirildi)
            {
                record.PrintedAt = now;
                record.RemindedAt ??= now;
            }
        }

        // A null phone or message text is stored as an empty string.
        await _db.WhatsAppMessageLogs.AddAsync(new WhatsAppMessageLog
        {
            PatientId = request.PatientId,
            RecipientName = request.RecipientName,
            Phone = request.Phone ?? string.Empty,
            MessageText = request.MessageText ?? string.Empty,
            MedicineNames = request.MedicineNames,
            OpenedAt = now,
            Result = resultText
        }, ct);

        await _db.SaveChangesAsync(ct);
    }

    /// <summary>
    /// Known statuses map to fixed display texts; any other value falls back to its enum name.
    /// </summary>
    private static string StatusText(ReminderStatus status) => status switch
    {
        ReminderStatus.Hatirlatildi => "Hatırlatıldı",
        ReminderStatus.Ulasilamadi => "Ulaşılamadı",
        ReminderStatus.IlacYazdirildi => "İlaçlar yazdırıldı",
        ReminderStatus.Ertelendi => "Ertelendi",
        ReminderStatus.IptalEdildi => "İptal edildi",
        _ => status.ToString()
    };
}
