/*
 * A record of a WhatsApp message opened for a patient: recipient, phone, text, medicine names, the
 * time it was opened and the result.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class WhatsAppMessageLog : BaseEntity
{
    /// <summary>
    /// A plain key with no navigation property to Patient.
    /// </summary>
    public Guid PatientId { get; set; }
    public string? RecipientName { get; set; }
    public string Phone { get; set; } = string.Empty;
    public string MessageText { get; set; } = string.Empty;
    public string? MedicineNames { get; set; }
    public DateTime OpenedAt { get; set; }
    public string? Result { get; set; }
}
