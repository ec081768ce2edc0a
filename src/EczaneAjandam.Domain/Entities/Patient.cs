/*
 * A patient record that owns contacts, relatives and medicine records and derives display values
 * from them: a trimmed full name, two-letter initials and a phone number to use. The three
 * collections start empty, so the derived members work on a new patient without null checks.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class Patient : BaseEntity
{
    /// <summary>
    /// Created once and shared by all instances; Initials uses it for Turkish casing.
    /// </summary>
    private static readonly System.Globalization.CultureInfo TrCulture =
        System.Globalization.CultureInfo.GetCultureInfo("tr-TR");

    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string? NationalId { get; set; }
    public DateOnly? BirthDate { get; set; }
    public Gender Gender { get; set; }
    public string? Note { get; set; }

    public ICollection<PatientContact> Contacts { get; set; } = new List<PatientContact>();
    public ICollection<PatientRelative> Relatives { get; set; } = new List<PatientRelative>();
    public ICollection<PatientMedicineRecord> MedicineRecords { get; set; } = new List<PatientMedicineRecord>();

    /// <summary>
    /// A blank part leaves no stray space: FirstName "Ayşe" with an empty LastName gives "Ayşe "
    /// and then "Ayşe".
    /// </summary>
    public string FullName => $"{FirstName} {LastName}".Trim();

    /// <summary>
    /// Takes the first character of each trimmed name and uppercases it with Turkish rules, so
    /// "ismail" and "ak" give "İA". If both names are blank, the result is "?".
    /// </summary>
    public string Initials
    {
        get
        {
            // Turkish-aware: locale-independent string.ToUpper() can't
            // reliably map "i"→"İ" / "ı"→"I" across server locales.
            var f = FirstName.Trim();
            var l = LastName.Trim();
            return string.Concat(
                f.Length > 0 ? f[0].ToString().ToUpper(TrCulture) : string.Empty,
                l.Length > 0 ? l[0].ToString().ToUpper(TrCulture) : string.Empty
            ) is { Length: > 0 } s ? s : "?";
        }
    }

    /// <summary>
    /// Uses the first contact marked primary. Falls back to the first contact when none is primary,
    /// and is null when there are no contacts.
    /// </summary>
    public string? PrimaryPhone =>
        Contacts.FirstOrDefault(c => c.IsPrimary)?.PhoneNumber
        ?? Contacts.FirstOrDefault()?.PhoneNumber;
}
