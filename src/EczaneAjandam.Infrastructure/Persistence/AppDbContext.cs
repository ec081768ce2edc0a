/*
 * The EF Core context over the encrypted SQLite file. Every BaseEntity row that a service flags
 * IsDeleted drops out of every query, CreatedAt and UpdatedAt are stamped on save, and money is
 * kept as REAL so that SQLite can add it up and compare it in SQL.
 */
using System.Linq.Expressions;
using EczaneAjandam.Domain.Common;
using EczaneAjandam.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Infrastructure.Persistence;

/// <summary>
/// Services reach the tables through the DbSet properties below. The soft-delete filter applies to
/// each entity type that derives from BaseEntity, and the audit stamps apply to each tracked entity
/// that implements IAuditableEntity.
/// </summary>
public class AppDbContext : DbContext
{
    public AppDbContext(DbContextOptions<AppDbContext> options) : base(options) { }

    /// <summary>
    /// Each property calls Set&lt;T&gt;() on every read, so no field holds the set.
    /// </summary>
    public DbSet<Patient> Patients => Set<Patient>();
    public DbSet<PatientContact> PatientContacts => Set<PatientContact>();
    public DbSet<PatientRelative> PatientRelatives => Set<PatientRelative>();
    public DbSet<PatientMedicineRecord> PatientMedicineRecords => Set<PatientMedicineRecord>();
    public DbSet<MedicineCatalogItem> MedicineCatalogItems => Set<MedicineCatalogItem>();
    public DbSet<MessageTemplate> MessageTemplates => Set<MessageTemplate>();
    public DbSet<WhatsAppMessageLog> WhatsAppMessageLogs => Set<WhatsAppMessageLog>();
    public DbSet<Pharmacy> Pharmacies => Set<Pharmacy>();
    public DbSet<ApplicationSetting> ApplicationSettings => Set<ApplicationSetting>();
    public DbSet<ApplicationUser> ApplicationUsers => Set<ApplicationUser>();
    public DbSet<SgkInvoiceGroup> SgkInvoiceGroups => Set<SgkInvoiceGroup>();
    public DbSet<SgkInvoice> SgkInvoices => Set<SgkInvoice>();
    public DbSet<SgkPayment> SgkPayments => Set<SgkPayment>();
    public DbSet<Warehouse> Warehouses => Set<Warehouse>();
    public DbSet<WarehouseStatement> WarehouseStatements => Set<WarehouseStatement>();
    public DbSet<WarehouseStatementItem> WarehouseStatementItems => Set<WarehouseStatementItem>();
    public DbSet<WarehousePayment> WarehousePayments => Set<WarehousePayment>();
    public DbSet<WarehouseReturn> WarehouseReturns => Set<WarehouseReturn>();
    public DbSet<AgendaCategory> AgendaCategories => Set<AgendaCategory>();
    public DbSet<GeneralAgendaItem> GeneralAgendaItems => Set<GeneralAgendaItem>();

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // This applies to every decimal property of every entity, not only money, and each value
        // passes through double on every write and read.
        configurationBuilder.Properties<decimal>().HaveConversion<double>();
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Only entity types assignable to BaseEntity get a filter; any other entity type is
        // queried without one.
        foreach (var entity in modelBuilder.Model.GetEntityTypes().Where(t => typeof(BaseEntity).IsAssignableFrom(t.ClrType)))
        {
            // The lambda e => !e.IsDeleted is built as an expression tree because the CLR type is
            // only known at run time, so the generic HasQueryFilter<T> cannot be called here. A
            // query must use IgnoreQueryFilters to see deleted rows.
            var e = Expression.Parameter(entity.ClrType, "e");
            var notDeleted = Expression.Not(Expression.Property(e, nameof(BaseEntity.IsDeleted)));
            modelBuilder.Entity(entity.ClrType).HasQueryFilter(Expression.Lambda(notDeleted, e));
        }

        // These are plain, non-unique indexes, so two catalog items may share a NormalizedName or
        // a Barcode.
        modelBuilder.Entity<MedicineCatalogItem>().HasIndex(m => m.NormalizedName);
        modelBuilder.Entity<MedicineCatalogItem>().HasIndex(m => m.Barcode);
    }

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // All entries in one save get the same local-time stamp.
        var now = DateTime.Now;
        foreach (var entry in ChangeTracker.Entries<IAuditableEntity>())
        {
            // An Added entity whose CreatedAt is already set keeps that value, and an Added entity
            // never gets UpdatedAt. Deleted and Unchanged entries are not stamped.
            if (entry.State == EntityState.Added && entry.Entity.CreatedAt == default) entry.Entity.CreatedAt = now;
            else if (entry.State == EntityState.Modified) entry.Entity.UpdatedAt = now;
        }

        return base.SaveChangesAsync(cancellationToken);
    }
}
