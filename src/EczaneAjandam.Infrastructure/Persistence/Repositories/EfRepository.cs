/*
 * Generic data access for a BaseEntity type over AppDbContext; deleting only flags the row.
 */
using System.Linq.Expressions;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Domain.Common;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Persistence.Repositories;

/// <summary>
/// No query here adds an IsDeleted condition, so rows flagged by SoftDelete still come back from
/// GetByIdAsync, ListAsync and AnyAsync. No method writes to the database; changes wait for the
/// caller's SaveChangesAsync.
/// </summary>
public sealed class EfRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
{
    private readonly DbSet<TEntity> _set;

    public EfRepository(AppDbContext db) => _set = db.Set<TEntity>();

    public Task<TEntity?> GetByIdAsync(Guid id, CancellationToken ct = default)
        => _set.FirstOrDefaultAsync(e => e.Id == id, ct);

    /// <summary>
    /// A null predicate loads the whole table.
    /// </summary>
    public async Task<IReadOnlyList<TEntity>> ListAsync(Expression<Func<TEntity, bool>>? predicate = null, CancellationToken ct = default)
        => await (predicate is null ? _set : _set.Where(predicate)).ToListAsync(ct);

    public async Task AddAsync(TEntity entity, CancellationToken ct = default) => await _set.AddAsync(entity, ct);

    public void Update(TEntity entity) => _set.Update(entity);

    /// <summary>
    /// Deleting is an update: the row stays and only its flags change, so it can be read back
    /// later.
    /// </summary>
    public void SoftDelete(TEntity entity)
    {
        entity.IsDeleted = true;
        // Local time, not UTC, is stored here.
        entity.DeletedAt = DateTime.Now;
        _set.Update(entity);
    }

    public Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken ct = default)
        => _set.AnyAsync(predicate, ct);
}
