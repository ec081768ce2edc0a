/*
 * Declares one call that builds a DashboardSummary; its imports span the agenda, reminder, Sgk,
 * settings, warehouse and WhatsApp namespaces.
 */
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Agenda;
using EczaneAjandam.Application.Reminders;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Application.WhatsApp;

namespace EczaneAjandam.Application.Dashboard;

public interface IDashboardService
{
    Task<DashboardSummary> GetAsync(CancellationToken ct = default);
}
