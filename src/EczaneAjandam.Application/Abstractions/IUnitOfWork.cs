/*
 * Gives a typed repository per BaseEntity type and one SaveChangesAsync that returns an int.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Application.Abstractions;

public interface IUnitOfWork
{
    IRepository<TEntity> Repository<TEntity>() where TEntity : BaseEntity;
    Task<int> SaveChangesAsync(CancellationToken ct = default);
}
