/*
 * Manages patient rows through the EF context. Create and update validate the input and reject a
 * national ID already held by another patient. They then copy trimmed fields and build phone
 * contacts and relatives from the input lists. Delete only flags the patient and its medicine
 * records as deleted, keeping the rows. Reads use no-tracking queries with related collections
 * included, and search loads every patient with contacts before filtering in memory.
 */
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure.Persistence;
using FluentValidation;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Services;

/// <summary>
/// Hasta yönetiminin EF tabanlı uygulaması.
/// </summary>
public sealed class PatientService : IPatientService
{
    private readonly AppDbContext _db;
    private readonly IValidator<PatientInput> _validator;

    public PatientService(AppDbContext db, IValidator<PatientInput> validator)
    {
        _db = db;
        _validator = validator;
    }

    public async Task<Result<Guid>> CreateAsync(PatientInput input, CancellationToken ct = default)
    {
        var validation = await _validator.ValidateAsync(input, ct);
        if (!validation.IsValid)
        {
            // Only the first validation error's message is returned; any further errors are
            // dropped.
            return Result.Basarisiz<Guid>(Error.Dogrulama(validation.Errors[0].ErrorMessage));
        }

        // No patient exists yet, so nothing is excluded. A blank ID skips the check entirely, so
        // any number of patients may have no ID.
        if (await IsDuplicateNationalIdAsync(input.NationalId, excludeId: null, ct))
        {
            return Result.Basarisiz<Guid>(Error.Dogrulama("Bu T.C. kimlik numarasıyla kayıtlı başka bir hasta var."));
        }

        // The children are attached through the navigation collections, so EF links their foreign
        // keys to this patient when the graph is added and saved.
        var patient = new Patient();
        Apply(patient, input);
        await _db.Patients.AddAsync(patient, ct);
        await _db.SaveChangesAsync(ct);
        return Result.Basarili(patient.Id);
    }

    public async Task<Result> UpdateAsync(Guid id, PatientInput input, CancellationToken ct = default)
    {
        var validation = await _validator.ValidateAsync(input, ct);
        if (!validation.IsValid)
        {
            return Result.Basarisiz(Error.Dogrulama(validation.Errors[0].ErrorMessage));
        }

        // Excluding this patient's own id lets an update keep its current ID. For example, a
        // patient holding "123" can be saved again with "123".
        if (await IsDuplicateNationalIdAsync(input.NationalId, excludeId: id, ct))
        {
            return Result.Basarisiz(Error.Dogrulama("Bu T.C. kimlik numarasıyla kayıtlı başka bir hasta var."));
        }

        // Contacts and relatives are loaded so they are tracked and can be removed below.
        var patient = await _db.Patients
            .Include(p => p.Contacts)
            .Include(p => p.Relatives)
            .FirstOrDefaultAsync(p => p.Id == id, ct);
        if (patient is null)
        {
            return Result.Basarisiz(Error.Bulunamadi("Hasta bulunamadı."));
        }

        // İletişim/yakın listesi tamamen değiştirilebilir — önce eskiler silinir.
        var eskiTelefonlar = patient.Contacts.ToList();
        var eskiYakinlar = patient.Relatives.ToList();
        if (eskiTelefonlar.Count > 0)
        {
            _db.PatientContacts.RemoveRange(eskiTelefonlar);
        }

        if (eskiYakinlar.Count > 0)
        {
            _db.PatientRelatives.RemoveRange(eskiYakinlar);
        }

        // ApplyCore copies only the scalar fields; the collections are rebuilt separately.
        ApplyCore(patient, input);
        // Removals and field changes are saved here, before the replacements are added. Both saves
        // run in one transaction, so a failure in the later one keeps the old contacts and relatives.
        await using var transaction = await _db.Database.BeginTransactionAsync(ct);
        await _db.SaveChangesAsync(ct);

        var yeniTelefonlar = BuildContacts(input, patient.Id);
        var yeniYakinlar = BuildRelatives(input, patient.Id);
        if (yeniTelefonlar.Count > 0)
        {
            await _db.PatientContacts.AddRangeAsync(yeniTelefonlar, ct);
        }

        if (yeniYakinlar.Count > 0)
        {
            await _db.PatientRelatives.AddRangeAsync(yeniYakinlar, ct);
        }

        // A second save runs only when something was added; an input with no usable entries leaves
        // both lists empty.
        if (yeniTelefonlar.Count > 0 || yeniYakinlar.Count > 0)
        {
            await _db.SaveChangesAsync(ct);
        }

        await transaction.CommitAsync(ct);
        return Result.Basarili();
    }

    public async Task<Result> DeleteAsync(Guid id, CancellationToken ct = default)
    {
        var patient = await _db.Patients.FirstOrDefaultAsync(p => p.Id == id, ct);
        if (patient is null)
        {
            return Result.Basarisiz(Error.Bulunamadi("Hasta bulunamadı."));
        }

        // Soft delete (çöp kutusu); alt kayıtlar da çöpe gider.
        patient.IsDeleted = true;
        patient.DeletedAt = DateTime.Now;

        var records = await _db.PatientMedicineRecords.Where(m => m.PatientId == id).ToListAsync(ct);
        foreach (var record in records)
        {
            record.IsDeleted = true;
            record.DeletedAt = DateTime.Now;
        }

        // A single save commits the patient flag and every record flag together.
        await _db.SaveChangesAsync(ct);
        return Result.Basarili();
    }

    /// <summary>
    /// The returned graph is not tracked, so edits to it are not saved by this context.
    /// </summary>
    public Task<Patient?> GetAsync(Guid id, CancellationToken ct = default) =>
        _db.Patients.AsNoTracking()
            .Include(p => p.Contacts)
            .Include(p => p.Relatives)
            .Include(p => p.MedicineRecords)
            .FirstOrDefaultAsync(p => p.Id == id, ct);

    public async Task<IReadOnlyList<Patient>> SearchAsync(string term, CancellationToken ct = default)
    {
        var patients = await _db.Patients.AsNoTracking()
            .Include(p => p.Contacts)
            .OrderBy(p => p.FirstName).ThenBy(p => p.LastName)
            .ToListAsync(ct);
        // A blank or whitespace term returns the full list, sorted by first name and then last
        // name.
        if (string.IsNullOrWhiteSpace(term))
        {
            return patients;
        }

        // Name matching goes through ContainsSearch, while national ID and phone use a plain
        // substring test on the trimmed term. For example, " 555 " becomes "555" and matches the
        // phone "0555 123 45 67". A patient with no national ID never matches on ID.
        return patients.Where(p =>
            p.FullName.ContainsSearch(term) ||
            (p.NationalId?.Contains(term.Trim()) ?? false) ||
            p.Contacts.Any(c => c.PhoneNumber.Contains(term.Trim()))).ToList();
    }

    /// <summary>
    /// Compares the stored value exactly, so callers pass a trimmed ID. A null excludeId lets any
    /// patient count as a match.
    /// </summary>
    public Task<bool> NationalIdExistsAsync(string? nationalId, Guid? excludeId, CancellationToken ct = default) =>
        _db.Patients.AnyAsync(
            p => p.NationalId == nationalId && (excludeId == null || p.Id != excludeId), ct);

    /// <summary>
    /// Null or whitespace IDs never count as duplicates; others are trimmed before the lookup.
    /// </summary>
    private async Task<bool> IsDuplicateNationalIdAsync(string? nationalId, Guid? excludeId, CancellationToken ct)
    {
        return !string.IsNullOrWhiteSpace(nationalId)
            && await NationalIdExistsAsync(nationalId.Trim(), excludeId, ct);
    }

    private static void Apply(Patient patient, PatientInput input)
    {
        ApplyCore(patient, input);
        foreach (var phone in BuildContacts(input, patient.Id))
        {
            patient.Contacts.Add(phone);
        }

        foreach (var rel in BuildRelatives(input, patient.Id))
        {
            patient.Relatives.Add(rel);
        }
    }

    private static void ApplyCore(Patient patient, PatientInput input)
    {
        patient.FirstName = input.FirstName.Trim();
        patient.LastName = input.LastName.Trim();
        // A blank national ID is stored as null rather than as an empty string.
        patient.NationalId = string.IsNullOrWhiteSpace(input.NationalId) ? null : input.NationalId.Trim();
        patient.BirthDate = input.BirthDate;
        patient.Gender = input.Gender;
        patient.Note = input.Note;
        // Local time is used, and it is set on creation as well as on update.
        patient.UpdatedAt = DateTime.Now;
    }

    /// <summary>
    /// Entries with a blank phone number are dropped and the rest are trimmed. For example, two
    /// entries "0532…" and "  " give one contact.
    /// </summary>
    private static List<PatientContact> BuildContacts(PatientInput input, Guid patientId) =>
        input.Contacts
            .Where(c => !string.IsNullOrWhiteSpace(c.PhoneNumber))
            .Select(c => new PatientContact
            {
                PatientId = patientId,
                PhoneNumber = c.PhoneNumber.Trim(),
                Label = c.Label,
                IsPrimary = c.IsPrimary,
                UsesWhatsApp = c.UsesWhatsApp
            })
            .ToList();

    /// <summary>
    /// Relatives without a first name are dropped. An undefined RelativeType value falls back to
    /// Diger, and a blank phone is stored as null.
    /// </summary>
    private static List<PatientRelative> BuildRelatives(PatientInput input, Guid patientId) =>
        input.Relatives
            .Where(r => !string.IsNullOrWhiteSpace(r.FirstName))
            .Select(r => new PatientRelative
            {
                PatientId = patientId,
                FirstName = r.FirstName.Trim(),
                LastName = r.LastName?.Trim() ?? string.Empty,
                RelativeType = Enum.IsDefined(r.RelativeType) ? r.RelativeType : Domain.Enums.RelativeType.Diger,
                PhoneNumber = string.IsNullOrWhiteSpace(r.PhoneNumber) ? null : r.PhoneNumber.Trim(),
                UsesWhatsApp = r.UsesWhatsApp,
                IsPrimaryContact = r.IsPrimaryContact
            })
            .ToList();
}
