/*
 * Stores the message body for the patient recipient ("Hasta") and for the relative recipient
 * ("Yakin"), and serves it on request. EnsureSeededAsync inserts the built-in defaults only for
 * keys that have no row yet, so edited bodies are kept. GetBodyAsync falls back to the same
 * defaults when no row exists. The braced tokens in the bodies are never replaced here.
 */
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

public sealed class MessageTemplateService : IMessageTemplateService
{
    private readonly AppDbContext _db;
    public MessageTemplateService(AppDbContext db) { _db = db; }

    private const string PatientDefault =
        "Sayın {AliciAdi},\n\nTakip ettiğimiz aşağıdaki ilaçlarınızın yazdırılma zamanı gelmiştir:\n\n{IlacListesi}\n\nİlaçlarınızı yazdırabilirsiniz.\n\nSağlıklı günler dileriz.\n{EczaneAdi}";
    private const string RelativeDefault =
        "Sayın {AliciAdi},\n\nYakınınız {HastaAdiSoyadi} adına takip ettiğimiz aşağıdaki ilaçların yazdırılma zamanı gelmiştir:\n\n{IlacListesi}\n\nİlaçlarını yazdırabilirsiniz.\n\nSağlıklı günler dileriz.\n{EczaneAdi}";

    public async Task EnsureSeededAsync(CancellationToken ct = default)
    {
        await SeedAsync("Hasta", PatientDefault, ct);
        await SeedAsync("Yakin", RelativeDefault, ct);
    }

    public async Task<string> GetBodyAsync(string key, CancellationToken ct = default)
    {
        var t = await _db.MessageTemplates.FirstOrDefaultAsync(x => x.Key == key, ct);
        if (t != null) return t.Body;
        // Any key other than "Yakin", including an unknown one, falls back to the patient default.
        return key == "Yakin" ? RelativeDefault : PatientDefault;
    }

    public async Task UpdateAsync(string key, string body, CancellationToken ct = default)
    {
        var template = await _db.MessageTemplates.FirstOrDefaultAsync(x => x.Key == key, ct);
        // Update acts as an upsert: a missing key gets a new row. Neither the key nor the body is
        // checked.
        if (template == null)
        {
            template = new MessageTemplate { Key = key };
            await _db.MessageTemplates.AddAsync(template, ct);
        }
        template.Body = body;
        await _db.SaveChangesAsync(ct);
    }

    private async Task SeedAsync(string key, string body, CancellationToken ct)
    {
        // Each key is checked and saved on its own, so seeding one key never depends on the other.
        if (await _db.MessageTemplates.AnyAsync(t => t.Key == key, ct)) return;
        await _db.MessageTemplates.AddAsync(new MessageTemplate { Key = key, Body = body }, ct);
        await _db.SaveChangesAsync(ct);
    }
}
