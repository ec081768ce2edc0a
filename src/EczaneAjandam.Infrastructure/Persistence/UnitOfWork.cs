/*
 * The unit of work over AppDbContext: one repository per entity type, one save for all of them.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Infrastructure.Persistence.Repositories;

namespace EczaneAjandam.Infrastructure.Persistence;

public sealed class UnitOfWork : IUnitOfWork
{
    private readonly AppDbContext _db;

    public UnitOfWork(AppDbContext db) => _db = db;

    public IRepository<TEntity> Repository<TEntity>() where TEntity : BaseEntity => new EfRepository<TEntity>(_db);

    public Task<int> SaveChangesAsync(CancellationToken ct = default) => _db.SaveChangesAsync(ct);
}
