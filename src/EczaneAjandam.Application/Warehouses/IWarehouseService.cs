/*
 * Declares warehouse list upkeep: seeding, listing, creating and updating from WarehouseInput, and
 * deleting. Writes report through Result or Result<Guid>.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Warehouses;

public interface IWarehouseService
{
    Task EnsureSeededAsync(CancellationToken ct = default);
    Task<IReadOnlyList<Warehouse>> ListAsync(CancellationToken ct = default);
    Task<Result<Guid>> CreateAsync(WarehouseInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid id, WarehouseInput input, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
}
