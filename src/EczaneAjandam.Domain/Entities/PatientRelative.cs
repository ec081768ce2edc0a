/*
 * A relative of one patient, with a relation type, an optional phone, a WhatsApp flag and a
 * primary-contact flag.
 */
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Domain.Entities;

public class PatientRelative : BaseEntity
{
    public Guid PatientId { get; set; }
    public Patient Patient { get; set; } = null!;

    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to Diger.
    /// </summary>
    public RelativeType RelativeType { get; set; } = RelativeType.Diger;
    public string? PhoneNumber { get; set; }
    public bool UsesWhatsApp { get; set; } = true;
    public bool IsPrimaryContact { get; set; }
    public string? Note { get; set; }

    /// <summary>
    /// Same trimming as Patient.FullName, so a missing last name leaves no trailing space.
    /// </summary>
    public string FullName => $"{FirstName} {LastName}".Trim();
}
