/*
 * Immutable records carry one patient's submitted details into the application layer, nesting the
 * patient's contact list and relatives as read-only lists inside a single PatientInput.
 */
using EczaneAjandam.Domain.Enums;

namespace EczaneAjandam.Application.Patients;

/// <summary>
/// Id is nullable, so a relative input may arrive without an identifier.
/// </summary>
public sealed record PatientRelativeInput(
    Guid? Id,
    string FirstName,
    string? LastName,
    RelativeType RelativeType,
    string? PhoneNumber,
    bool UsesWhatsApp,
    bool IsPrimaryContact);

public sealed record PatientInput(
    string FirstName,
    string? LastName,
    string? NationalId,
    DateOnly? BirthDate,
    Gender Gender,
    string? Note,
    IReadOnlyList<PatientContactInput> Contacts,
    IReadOnlyList<PatientRelativeInput> Relatives);
