/*
 * Immutable records that carry a selectable message recipient and the outcome of a reminder action
 * on one patient's records.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.WhatsApp;

public sealed record RecipientOption(
    string Display,
    string Name,
    string Phone,
    bool IsRelative,
    string RelativeTypeText);

public sealed record ReminderActionRequest(
    Guid PatientId,
    IReadOnlyList<Guid> RecordIds,
    ReminderStatus Result,
    string RecipientName,
    string Phone,
    string MessageText,
    string MedicineNames);
