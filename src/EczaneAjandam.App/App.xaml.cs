/*
 * Drives start-up and the first moments after login. The constructor sets up logging and the
 * service container; OnLaunched then initialises the database and goes either straight to the lock
 * (login) window or through a licence window first. Unlocking opens the main window and starts
 * several background tasks without awaiting them: the recovery code, the update check, the
 * catalogue import, the notifications and the warehouse reminder. Each of the helper methods below
 * catches its own exceptions and logs them. Static fields carry state across these steps, and
 * unhandled XAML exceptions are logged, marked handled and shown in a dialog on whichever window
 * is open.
 */
using EczaneAjandam.App.Helpers;
using EczaneAjandam.Application;
using EczaneAjandam.App.Services;
using EczaneAjandam.App.ViewModels;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Dashboard;
using EczaneAjandam.Application.Licensing;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Domain.Entities;
using EczaneAjandam.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Serilog;

namespace EczaneAjandam.App;

public partial class App : Microsoft.UI.Xaml.Application
{
    /// <summary>
    /// Holds the licence or login window while no main window exists, so ShowErrorAsync still has a
    /// window to host its dialog.
    /// </summary>
    private static Window? _activeWindow;

    /// <summary>
    /// Assigned once in the constructor, before OnLaunched can run; the null-forgiving uses below
    /// depend on that order.
    /// </summary>
    public static IServiceProvider? Services { get; private set; }
    public static Window? MainWindow { get; private set; }
    /// <summary>
    /// Set outside this file and read after unlock to decide whether warehouse reminders apply to
    /// the signed-in user.
    /// </summary>
    public static ApplicationUser? CurrentUser { get; set; }

    /// <summary>Adminin açtığı hesap için bekleyen kurtarma kodu (bir kez gösterilir).</summary>
    public static string? PendingRecoveryCode { get; set; }

    public App()
    {
        // Logging comes first so that database, licence and window failures later in start-up can
        // all be written to the log file.
        ConfigureLogging();
        Services = ConfigureServices();
        InitializeComponent();
        UnhandledException += OnUnhandledException;
        TryRegisterNotifications();
    }

    /// <summary>
    /// A registration failure is only logged, so the app still starts without toast support.
    /// </summary>
    private static void TryRegisterNotifications()
    {
        try
        {
            Microsoft.Windows.AppNotifications.AppNotificationManager.Default.Register();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Bildirim yöneticisi kaydedilemedi.");
        }
    }

    /// <summary>
    /// The database error is caught and start-up continues, so the licence check and login run even
    /// if initialisation failed.
    /// </summary>
    protected override async void OnLaunched(LaunchActivatedEventArgs args)
    {
        try
        {
            await Infrastructure.DependencyInjection.InitializeDatabaseAsync(Services!);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Veritabanı başlatılırken hata oluştu.");
        }

        var license = Services!.GetRequiredService<ILicenseService>();
        var demo = Services!.GetRequiredService<IDemoService>();

        // Lisans varsa doğrudan, değilse demoyu sessizce başlat ve giriş ekranına geç.
        if (license.LisansliMi || demo.DemoAktif)
        {
            // A licensed user never calls Baslat; only an unlicensed user whose demo is active
            // starts it here.
            if (!license.LisansliMi)
                demo.Baslat();
            await ShowLoginAsync();
            return;
        }

        // Reached only when there is neither a licence nor an active demo; Proceeded fires when
        // the user leaves the licence window.
        var window = new LicenseWindow();
        _activeWindow = window;
        window.Proceeded += async () =>
        {
            try
            {
                // Licence state is read again at this point because the user may have activated a
                // licence in the window, which then skips starting the demo.
                var lic = Services!.GetRequiredService<ILicenseService>();
                var dem = Services!.GetRequiredService<IDemoService>();
                if (!lic.LisansliMi) dem.Baslat();
                await ShowLoginAsync();
                // The licence window closes only after the login window is shown, so a window
                // stays open throughout the hand-over.
                window.Close();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Etkinleştirme sonrası giriş ekranı açılamadı.");
            }
        };
        window.Activate();
    }

    private static async Task ShowLoginAsync()
    {
        var lockWindow = new LockWindow();
        // Initialisation is awaited before the Unlocked handler is attached and the window is
        // activated, so the window is never shown half-prepared.
        await lockWindow.InitAsync();
        lockWindow.Unlocked += OnUnlocked;
        _activeWindow = lockWindow;
        lockWindow.Activate();
        Log.Information("Giriş ekranı açıldı.");
    }

    private static void OnUnlocked()
    {
        try
        {
            MainWindow = new MainWindow();
            MainWindow.Activate();
            Log.Information("Ana pencere açıldı.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Ana pencere açılamadı.");
            // If the constructor threw, MainWindow was never assigned, so ShowErrorAsync falls
            // back to the still-open lock window.
            _ = ShowErrorAsync($"Ana ekran açılamadı: {ex.Message}");
            return;
        }

        // These tasks run concurrently and are never awaited, so their dialogs and toasts may
        // appear in any order.
        _ = ShowPendingRecoveryCodeAsync();
        _ = (MainWindow as MainWindow)?.CheckUpdateAsync();
        _ = ImportMedicineCatalogAsync();
        _ = ShowStartupNotificationAsync();
        _ = ShowWarehousePaymentReminderAsync();
    }

    /// <summary>Adminin açtığı hesabın kurtarma kodunu bir kez gösterir (kilit açılır açılmaz).</summary>
    private static async Task ShowPendingRecoveryCodeAsync()
    {
        var code = PendingRecoveryCode;
        if (string.IsNullOrWhiteSpace(code)) return;
        // Cleared before any display attempt, so the code is shown at most once; if the dialog
        // cannot be shown, the code is not offered again.
        PendingRecoveryCode = null;
        try
        {
            if (MainWindow?.Content is FrameworkElement host)
                await RecoveryCodeHelper.ShowAsync(host.XamlRoot, code);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Kurtarma kodu penceresi gösterilemedi.");
        }
    }

    /// <summary>3 gün içinde / geçmiş depo ödemeleri için bildirim + açılış penceresi.</summary>
    private static async Task ShowWarehousePaymentReminderAsync()
    {
        try
        {
            // No signed-in user, or a user who is neither admin nor has warehouse permission, gets
            // no reminder.
            if (CurrentUser is null || (!CurrentUser.IsAdmin && !CurrentUser.CanWarehouse))
                return;

            using var scope = Services!.CreateScope();
            var security = scope.ServiceProvider.GetRequiredService<ISecurityService>();
            if (!await security.GetWarehouseReminderEnabledAsync())
                return;

            var wh = scope.ServiceProvider.GetRequiredService<IWarehouseStatementService>();
            var due = await wh.GetDuePaymentsAsync(3);
            if (due.Count == 0) return;

            // Sums the remaining amount of every due item, e.g. 1200 and 800 give 2000, which N0
            // formats with no decimals.
            var total = due.Sum(d => d.Remaining);
            scope.ServiceProvider.GetRequiredService<INotificationService>()
                .ShowSummary("Depo ödeme hatırlatması",
                    $"{due.Count} depo ödemesi yaklaşıyor/gecikti. Toplam {total:N0} ₺.");

            if (MainWindow?.Content is FrameworkElement host)
            {
                // The dialog lists only the first 15 items, although the toast's count and total
                // cover every due item.
                var body = string.Join("\n", due.Take(15).Select(d =>
                    $"• {d.Warehouse} — {d.Description} — {d.Remaining:N2} ₺ — {d.Due:dd.MM.yyyy}"));

                // Henüz ekstreye yansımamış (E-Devlet'ten beyan edilmiş) iadeler.
                var pendingReturns = due
                    .Where(d => d.PendingReturn > 0)
                    .GroupBy(d => new { d.Warehouse, d.Period, d.PendingReturn })
                    .Select(g => $"• {g.Key.Warehouse} — {g.Key.Period} ekstresinde {g.Key.PendingReturn:N2} ₺ iadeniz var.")
                    .ToList();
                // The grouping above folds rows that share warehouse, period and pending amount
                // into one line, e.g. two instalments of one statement carrying the same 500
                // return give a single warning.
                if (pendingReturns.Count > 0)
                {
                    body += "\n\nDikkat: Ödeme yapmadan önce iade tutarınızın ekstreden düştüğünü kontrol edin.\n"
                          + string.Join("\n", pendingReturns);
                }

                // Content is a plain string, so line breaks come from the newline characters built
                // above.
                var dialog = new ContentDialog
                {
                    XamlRoot = host.XamlRoot,
                    Title = "Yaklaşan / Gecikmiş Depo Ödemeleri",
                    Content = body,
                    CloseButtonText = "Tamam"
                };
                await DialogHelper.ShowSafeAsync(dialog);
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Depo ödeme hatırlatması gösterilemedi.");
        }
    }

    private static async Task ShowStartupNotificationAsync()
    {
        try
        {
            using var scope = Services!.CreateScope();
            var dash = scope.ServiceProvider.GetRequiredService<IDashboardService>();
            var summary = await dash.GetAsync();
            // The toast is skipped only when all four figures are zero.
            if (summary.TodayReminders == 0 && summary.OverdueReminders == 0 &&
                summary.OverdueSgk == 0 && summary.OverdueWarehouse == 0)
                return;

            // Adds the two overdue amounts, e.g. 1500 social-security plus 2500 warehouse gives
            // 4000, while the reminder figures in the text are counts.
            var totalOverdue = summary.OverdueSgk + summary.OverdueWarehouse;
            var text = $"Bugün {summary.TodayReminders} hatırlatma, {summary.OverdueReminders} geciken. " +
                       $"Gecikmiş ödeme (SGK+depo): {totalOverdue:N0} ₺.";

            scope.ServiceProvider.GetRequiredService<INotificationService>()
                .ShowSummary("Eczane Ajandam", text);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Başlangıç bildirimi gösterilemedi.");
        }
    }

    private static async Task ImportMedicineCatalogAsync()
    {
        try
        {
            using var scope = Services!.CreateScope();
            var catalog = scope.ServiceProvider.GetRequiredService<IMedicineCatalogService>();
            // The CSV is read from the Assets folder beside the executable, so it must be deployed
            // with the app.
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "ilac_katalogu.csv");
            var imported = await catalog.ImportFromCsvIfEmptyAsync(path);
            // A zero result logs nothing, so a normal start with a catalogue already filled leaves
            // no entry.
            if (imported > 0)
                Log.Information("İlaç kataloğu içe aktarıldı: {Count} kayıt.", imported);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "İlaç kataloğu içe aktarılamadı.");
        }
    }

    private static IServiceProvider ConfigureServices()
    {
        var services = new ServiceCollection();

        // Çekirdek modüller (Clean Architecture sırası: Application -> Infrastructure)
        services.AddApplication();
        // Application registrations come before Infrastructure, following the order the comment
        // above gives.
        services.AddInfrastructure();

        // ---- Presentation katmanı ----
        services.AddSingleton<INavigationService, NavigationService>();

        // Transient registration gives every resolve a fresh view model, so no page state carries
        // over between navigations.
        services.AddTransient<HomeViewModel>();
        services.AddTransient<PatientsViewModel>();
        services.AddTransient<PatientEditViewModel>();
        services.AddTransient<PatientDetailViewModel>();
        services.AddTransient<MedicineEditViewModel>();
        services.AddTransient<RemindersViewModel>();
        services.AddTransient<RemindedViewModel>();
        services.AddTransient<WhatsAppComposeViewModel>();
        services.AddTransient<SgkViewModel>();
        services.AddTransient<SgkGroupsViewModel>();
        services.AddTransient<WarehouseViewModel>();
        services.AddTransient<WarehouseDetailViewModel>();
        services.AddTransient<WarehousesManageViewModel>();
        services.AddTransient<CalendarViewModel>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<ReportsViewModel>();
        services.AddTransient<UsersViewModel>();
        // A singleton, so the scoped resolves in the helper methods all get the same notification
        // service.
        services.AddSingleton<INotificationService, ToastNotificationService>();

        // Helper methods resolve scoped services through CreateScope, which disposes them when
        // each helper ends.
        return services.BuildServiceProvider();
    }

    private static void ConfigureLogging()
    {
        // The logs folder must exist before the file sink opens its first file.
        Infrastructure.Common.AppPaths.EnsureCreated();
        // Files roll daily with the date in each name, each is capped at 1024*1024*1024 bytes, and
        // only the newest 30 are kept.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File(
                Path.Combine(Infrastructure.Common.AppPaths.LogsFolder, "eczaneajandam-.log"),
                fileSizeLimitBytes: 1024L * 1024 * 1024,
                rollingInterval: RollingInterval.Day,
                retainedFileCountLimit: 30,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}")
            .CreateLogger();
        Log.Information("Uygulama başlatıldı.");
    }

    private void OnUnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        Log.Error(e.Exception, "Beklenmeyen bir hata yakalandı.");
        // Marking the exception handled keeps the app running after it is logged.
        e.Handled = true;
        _ = ShowErrorAsync(e.Exception?.Message);
    }

    private static async Task ShowErrorAsync(string? message)
    {
        try
        {
            // Prefers the main window and otherwise uses the licence or login window that is
            // showing.
            var host = MainWindow ?? _activeWindow;
            // Without a FrameworkElement to supply a XamlRoot, no dialog can be built, so the
            // error stays in the log only.
            if (host?.Content is not FrameworkElement fe) return;

            var dialog = new ContentDialog
            {
                XamlRoot = fe.XamlRoot,
                Title = "İşlem tamamlanamadı",
                Content = "Beklenmeyen bir hata oluştu, işlem geri alındı. Uygulamayı kapatmanıza gerek yok, tekrar deneyebilirsiniz."
                          + (string.IsNullOrWhiteSpace(message) ? string.Empty : $"\n\nAyrıntı: {message}"),
                CloseButtonText = "Tamam"
            };
            await DialogHelper.ShowSafeAsync(dialog);
        }
        catch (Exception ex)
        {
            // A failure here is only logged, so a broken error dialog cannot raise a further error
            // dialog.
            Log.Warning(ex, "Hata penceresi gösterilemedi.");
        }
    }
}
