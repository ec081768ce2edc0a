/*
 * Declares two agenda contracts. The first covers GeneralAgendaItem entries: listing them all or
 * by a DateOnly range, creating, updating, deleting and setting the completed flag. The second
 * covers AgendaCategory entries: seeding, listing, creating by name and deleting. Writes return
 * Result, or Result<Guid> on creation, so callers check the returned value.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Agenda;

public interface IAgendaService
{
    Task<IReadOnlyList<GeneralAgendaItem>> ListAsync(CancellationToken ct = default);
    Task<IReadOnlyList<GeneralAgendaItem>> ListForRangeAsync(DateOnly from, DateOnly to, CancellationToken ct = default);
    Task<Result<Guid>> CreateAsync(AgendaItemInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid id, AgendaItemInput input, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// The target state is passed in as a bool.
    /// </summary>
    Task<Result> ToggleCompletedAsync(Guid id, bool completed, CancellationToken ct = default);
}

public interface IAgendaCategoryService
{
    Task EnsureSeededAsync(CancellationToken ct = default);
    Task<IReadOnlyList<AgendaCategory>> ListAsync(CancellationToken ct = default);
    Task<Result<Guid>> CreateAsync(string name, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
}
