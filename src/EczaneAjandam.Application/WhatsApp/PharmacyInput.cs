/*
 * Immutable pharmacy details in which only the name and pharmacist name are non-nullable.
 */
namespace EczaneAjandam.Application.WhatsApp;

public sealed record PharmacyInput(
    string Name,
    string PharmacistName,
    string? Phone,
    string? Address,
    string? Signature);
