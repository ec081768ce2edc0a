/*
 * A phone number belonging to one patient, with a label, a primary flag and a WhatsApp flag.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class PatientContact : BaseEntity
{
    public Guid PatientId { get; set; }
    public Patient Patient { get; set; } = null!;

    public string PhoneNumber { get; set; } = string.Empty;
    public string? Label { get; set; }
    public bool IsPrimary { get; set; }
    /// <summary>
    /// New contacts are assumed to use WhatsApp.
    /// </summary>
    public bool UsesWhatsApp { get; set; } = true;
    public string? Note { get; set; }
}
