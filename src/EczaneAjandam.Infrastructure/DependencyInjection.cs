/*
 * Wires the infrastructure layer into the service container and prepares the database for first
 * use. AddInfrastructure does real work while registering: it initialises the native SQLite
 * bundle, creates the app folders, obtains the database key and builds one connection string that
 * every context shares. The context and nearly all services are transient, so each resolved
 * service holds its own AppDbContext. InitializeDatabaseAsync must run after the provider is built
 * and before any service is used, because it applies migrations and then seeds default rows.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Backup;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Agenda;
using EczaneAjandam.Application.Calendar;
using EczaneAjandam.Application.Dashboard;
using EczaneAjandam.Application.Licensing;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Reports;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Updates;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Infrastructure.Backup;
using EczaneAjandam.Infrastructure.Common;
using EczaneAjandam.Infrastructure.Licensing;
using EczaneAjandam.Infrastructure.Persistence;
using EczaneAjandam.Infrastructure.Persistence.Repositories;
using EczaneAjandam.Infrastructure.WhatsApp;
using EczaneAjandam.Infrastructure.Security;
using EczaneAjandam.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace EczaneAjandam.Infrastructure;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public static class DependencyInjection
{
    public static IServiceCollection AddInfrastructure(this IServiceCollection services)
    {
        // Must run before any SqliteConnection is created, because it loads the native SQLite
        // library that the connection string below is opened with.
        SQLitePCL.Batteries_V2.Init();
        AppPaths.EnsureCreated();
        var keyProvider = new DpapiDbKeyProvider();
        // The key is read or generated once per start and placed in the connection string as
        // Password. The provider must return the same key on every run, or the existing file would
        // be opened with a different key than it was written with.
        var key = keyProvider.GetOrCreateKey();
        var connectionString = new SqliteConnectionStringBuilder
        {
            DataSource = AppPaths.DatabasePath,
            Mode = SqliteOpenMode.ReadWriteCreate,
            Password = key
        }.ToString();

        // Registers the same instance that produced the key, rather than letting the container
        // build a second one.
        services.AddSingleton<IDbKeyProvider>(keyProvider);
        // The options are built once from the fixed connection string. Every resolution yields a
        // fresh AppDbContext, so two services resolved together never share a change tracker.
        services.AddDbContext<AppDbContext>(
            options => options.UseSqlite(connectionString),
            ServiceLifetime.Transient,
            ServiceLifetime.Singleton);

        services.AddTransient<IUnitOfWork, UnitOfWork>();
        services.AddTransient(typeof(IRepository<>), typeof(EfRepository<>));
        services.AddTransient<IMedicineCatalogService, MedicineCatalogService>();
        services.AddTransient<IPatientService, PatientService>();
        services.AddTransient<IMedicineRecordService, MedicineRecordService>();
        services.AddTransient<IReminderService, ReminderService>();
        services.AddTransient<IMessageTemplateService, MessageTemplateService>();
        services.AddTransient<IPharmacyProfileService, PharmacyProfileService>();
        services.AddTransient<IReminderActionService, ReminderActionService>();
        services.AddTransient<ISgkInvoiceGroupService, SgkInvoiceGroupService>();
        services.AddTransient<ISgkInvoiceService, SgkInvoiceService>();
        services.AddTransient<IWarehouseService, WarehouseService>();
        services.AddTransient<IWarehouseStatementService, WarehouseStatementService>();
        services.AddTransient<IAgendaCategoryService, AgendaCategoryService>();
        services.AddTransient<IAgendaService, AgendaService>();
        services.AddTransient<ICalendarService, CalendarService>();
        services.AddTransient<IDashboardService, DashboardService>();
        services.AddTransient<ISecurityService, SecurityService>();
        services.AddTransient<IBackupService, BackupService>();
        services.AddTransient<IUserService, UserService>();
        services.AddTransient<IReportService, ReportService>();
        services.AddTransient<IUpdateService, UpdateService>();
        services.AddSingleton<ILicenseService, LicenseService>();
        services.AddSingleton<IDemoService, DemoService>();
        services.AddSingleton<IWhatsAppLauncher, WhatsAppLauncher>();
        services.AddSingleton<IClock, SystemClock>();
        return services;
    }

    /// <summary>
    /// Migrations come first because the seeding calls read and insert into tables that exist only
    /// once the schema is applied. Each of the four seeds runs through its own service and, since
    /// the context is transient, its own context, all disposed with the scope.
    /// </summary>
    public static async Task InitializeDatabaseAsync(this IServiceProvider provider)
    {
        using var scope = provider.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        await db.Database.MigrateAsync();
        await scope.ServiceProvider.GetRequiredService<IMessageTemplateService>().EnsureSeededAsync();
        await scope.ServiceProvider.GetRequiredService<ISgkInvoiceGroupService>().EnsureSeededAsync();
        await scope.ServiceProvider.GetRequiredService<IWarehouseService>().EnsureSeededAsync();
        await scope.ServiceProvider.GetRequiredService<IAgendaCategoryService>().EnsureSeededAsync();
    }
}
