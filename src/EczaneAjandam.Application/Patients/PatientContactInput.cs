/*
 * Carries one phone entry for a patient, with primary and WhatsApp flags.
 */
namespace EczaneAjandam.Application.Patients;

public sealed record PatientContactInput(
    Guid? Id, string PhoneNumber, string? Label, bool IsPrimary, bool UsesWhatsApp);
