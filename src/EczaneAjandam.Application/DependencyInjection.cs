/*
 * Registers the calculation services and settings defaults as singletons and the input validators
 * as transient services. All of this happens in one extension method, which returns the same
 * collection so registrations can be chained.
 */
using FluentValidation;
using EczaneAjandam.Application.Medicines;
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Warehouses;
using Microsoft.Extensions.DependencyInjection;

namespace EczaneAjandam.Application;

public static class DependencyInjection
{
    public static IServiceCollection AddApplication(this IServiceCollection services)
    {
        // DateCalculationService and WarehouseCalculationService keep no fields, so every caller
        // can reuse one shared instance.
        services.AddSingleton<IDateCalculationService, DateCalculationService>();
        services.AddSingleton<IReminderSettings, DefaultReminderSettings>();
        services.AddSingleton<ISgkCalculationService, SgkCalculationService>();
        services.AddSingleton<ISgkSettings, DefaultSgkSettings>();
        services.AddSingleton<IWarehouseCalculationService, WarehouseCalculationService>();

        // Each resolution of a transient validator builds a fresh instance, which sets up its
        // rules in its constructor.
        services.AddTransient<IValidator<PatientInput>, PatientInputValidator>();
        services.AddTransient<IValidator<MedicineRecordInput>, MedicineRecordInputValidator>();
        services.AddTransient<IValidator<SgkInvoiceInput>, SgkInvoiceInputValidator>();
        return services;
    }
}
