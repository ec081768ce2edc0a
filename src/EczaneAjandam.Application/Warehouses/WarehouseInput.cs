/*
 * Immutable wholesaler details in which only the name is non-nullable.
 */
namespace EczaneAjandam.Application.Warehouses;

public sealed record WarehouseInput(
    string Name,
    string? Branch,
    string? ContactPerson,
    string? Phone,
    string? Note);
