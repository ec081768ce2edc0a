/*
 * Declares upkeep of SgkInvoiceGroup records: seeding, listing, creating and updating from
 * SgkGroupInput, and deleting. Writes report through Result, and creation returns the new Guid.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Sgk;

public interface ISgkInvoiceGroupService
{
    Task EnsureSeededAsync(CancellationToken ct = default);
    Task<IReadOnlyList<SgkInvoiceGroup>> ListAsync(CancellationToken ct = default);
    Task<Result<Guid>> CreateAsync(SgkGroupInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid id, SgkGroupInput input, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
}
