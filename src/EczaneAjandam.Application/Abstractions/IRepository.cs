/*
 * Declares generic data access for any BaseEntity type: lookup by Guid, listing with an optional
 * expression filter, add, update, soft delete and an existence check.
 */
using System.Linq.Expressions;
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Application.Abstractions;

public interface IRepository<TEntity> where TEntity : BaseEntity
{
    /// <summary>
    /// The nullable result means callers must handle an id with no match.
    /// </summary>
    Task<TEntity?> GetByIdAsync(Guid id, CancellationToken ct = default);
    /// <summary>
    /// The predicate defaults to null, so ListAsync() can be called with no filter.
    /// </summary>
    Task<IReadOnlyList<TEntity>> ListAsync(Expression<Func<TEntity, bool>>? predicate = null, CancellationToken ct = default);
    Task AddAsync(TEntity entity, CancellationToken ct = default);
    void Update(TEntity entity);
    void SoftDelete(TEntity entity);
    Task<bool> AnyAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken ct = default);
}
