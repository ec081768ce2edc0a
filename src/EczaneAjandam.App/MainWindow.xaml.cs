/*
 * Runs the main shell window: the constructor sizes the window, hands the content frame to the
 * navigation service, opens the home page, then applies the user's menu permissions, the licence
 * display and two dispatcher timers. A ten-minute repeating timer watches for a change of calendar
 * day; when the day changes it redraws the licence chip or trial banner and may show an expiry
 * dialog that exits the app. A one-shot idle timer, sized from the auto-lock minutes setting, is
 * restarted by pointer movement and menu changes, and shows a password overlay when it fires.
 * CheckUpdateAsync is called from outside and fills a banner whose dialog opens a download link.
 */
using EczaneAjandam.App.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System.Diagnostics;
using Windows.Graphics;
using Windows.System;

namespace EczaneAjandam.App;

public sealed partial class MainWindow : Window
{
    private readonly INavigationService _navigation;
    /// <summary>
    /// Stays null when auto-lock is disabled or until SetupAutoLockAsync has finished, so every use
    /// checks for null first.
    /// </summary>
    private Microsoft.UI.Dispatching.DispatcherQueueTimer? _lockTimer;
    private NavigationViewItem? _selectedNavItem;
    private Microsoft.UI.Dispatching.DispatcherQueueTimer? _licenseTimer;
    /// <summary>
    /// Starts as the day the window was created, so the watcher does nothing until midnight passes;
    /// e.g. opened at 23:55 on day D, the tick near 00:05 sees D+1 and refreshes.
    /// </summary>
    private DateOnly _licenseCheckedDay = DateOnly.FromDateTime(DateTime.Now);
    /// <summary>
    /// Set only when CheckUpdateAsync reports a newer version; OnOpenUpdate returns at once while
    /// this is null.
    /// </summary>
    private EczaneAjandam.Application.Updates.UpdateInfo? _guncelleme;

    public MainWindow()
    {
        InitializeComponent();
        AppWindow.Resize(new SizeInt32(1280, 860));
        TrySetWindowIcon();

        _navigation = App.Services.GetRequiredService<INavigationService>();
        // The frame must be handed over before NavigateTo, because pages are loaded into it.
        _navigation.Initialize(ContentFrame);
        _navigation.NavigateTo("Home");

        ApplyPermissions();
        RefreshLicenseBanner();
        StartLicenseDayWatcher();
        // Not awaited: until the minutes are read, _lockTimer is null and ResetLockTimer returns
        // early.
        _ = SetupAutoLockAsync();
    }

    // =====================================================================
    //   Lisans — süre bitince çıkış
    // =====================================================================

    public void RefreshLicenseBanner()
    {
        try
        {
            var lisans = App.Services.GetRequiredService<EczaneAjandam.Application.Licensing.ILicenseService>();
            // Each branch hides the other indicator, so the chip and the trial banner are never
            // visible together.
            if (lisans.LisansliMi)
            {
                TrialBanner.Visibility = Visibility.Collapsed;
                ShowLicenseChip(lisans.KalanGun, lisans.BitisTarihi);
            }
            else
            {
                LicenseChip.Visibility = Visibility.Collapsed;
                // Yönetici olmayan kullanıcıya "lisans girin" düğmesi gösterilmez;
                // Ayarlar sayfası yalnızca yöneticiye görünür.
                var demo = App.Services.GetRequiredService<EczaneAjandam.Application.Licensing.IDemoService>();
                var gun = demo.KalanGun;
                // Only exactly one day left gets the last-day wording; every other count,
                // including zero, is printed as a number.
                TrialText.Text = gun == 1
                    ? "Deneme sürümü — bugün son gün. Kesintisiz devam etmek için lisans anahtarınızı girin."
                    : $"Deneme sürümü — {gun} gün kaldı. Kesintisiz devam etmek için lisans anahtarınızı girin.";
                // The button leads to the Settings item, which ApplyPermissions shows only to
                // admins, so it is offered only when no user is set or the user is an admin.
                TrialButton.Visibility = App.CurrentUser is null or { IsAdmin: true }
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                TrialBanner.Visibility = Visibility.Visible;
            }
        }
        catch
        {
            // Lisans servisi henüz hazır değilse sessizce geç; iki gösterge de gizli kalır.
            TrialBanner.Visibility = Visibility.Collapsed;
            LicenseChip.Visibility = Visibility.Collapsed;
        }
    }

    private void ShowLicenseChip(int kalanGun, DateOnly? bitis)
    {
        // A missing end date or a remaining count of int.MaxValue hides the chip instead of
        // printing a countdown.
        if (bitis is null || kalanGun == int.MaxValue)
        {
            LicenseChip.Visibility = Visibility.Collapsed;
            return;
        }
        string metin = kalanGun switch
        {
            0 => "Lisans bugün bitiyor",
            1 => "Lisans: 1 gün kaldı",
            _ => $"Lisans: {kalanGun} gün kaldı",
        };
        // Thirty days or fewer switch to the warning brushes; e.g. 30 gives amber, 31 stays green.
        bool uyari = kalanGun <= 30;
        LicenseChipText.Text = metin;
        // Any exception here, such as a resource lookup failing, reaches the catch in
        // RefreshLicenseBanner, which hides both indicators.
        LicenseChip.Background = (Brush)Microsoft.UI.Xaml.Application.Current.Resources[
            uyari ? "AccentAmberSoftBrush" : "BrandGreenSoftBrush"];
        LicenseChip.BorderBrush = (Brush)Microsoft.UI.Xaml.Application.Current.Resources[
            uyari ? "StatusUpcomingBrush" : "BrandGreenBrush"];
        Brush renk = (Brush)Microsoft.UI.Xaml.Application.Current.Resources[
            uyari ? "StatusUpcomingBrush" : "BrandGreenDarkBrush"];
        LicenseChipText.Foreground = renk;
        LicenseChipIcon.Foreground = renk;
        ToolTipService.SetToolTip(LicenseChip, $"Lisans bitiş tarihi: {bitis:dd.MM.yyyy}");
        LicenseChip.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Pencere açıkken gün dönerse lisans durumu bir sonraki açılışı beklemeden yenilensin diye
    /// periyodik kontrol. Gün değişmediyse ucuz bir karşılaştırma dışında bir iş yapmıyor.
    /// </summary>
    private void StartLicenseDayWatcher()
    {
        // Timers created from the window's DispatcherQueue tick on the UI thread, so the handler
        // can update controls directly.
        _licenseTimer = DispatcherQueue.CreateTimer();
        _licenseTimer.Interval = TimeSpan.FromMinutes(10);
        _licenseTimer.IsRepeating = true;
        _licenseTimer.Tick += (_, _) =>
        {
            var bugun = DateOnly.FromDateTime(DateTime.Now);
            if (bugun == _licenseCheckedDay)
            {
                return;
            }
            _licenseCheckedDay = bugun;
            RefreshLicenseBanner();
            // Expiry is checked only when the day changes, not when the window first opens.
            _ = CheckLicenseExpiredAsync();
        };
        _licenseTimer.Start();
    }

    private async Task CheckLicenseExpiredAsync()
    {
        try
        {
            var lisans = App.Services.GetRequiredService<EczaneAjandam.Application.Licensing.ILicenseService>();
            if (!lisans.SuresiDoldu)
            {
                return;
            }
            var diyalog = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = "Lisans süreniz doldu",
                Content = "Yıllık lisans süreniz sona erdi. Kayıtlarınız olduğu gibi duruyor; " +
                          "kullanmaya devam etmek için lisansınızı yenilemeniz gerekiyor.\n\n" +
                          $"Cihaz kodunuz: {lisans.CihazKodu}\n\ninfo@vendor.example · 0500 000 00 00",
                CloseButtonText = "Tamam",
            };
            // Exit follows whenever the dialog closes, so an expired licence always ends the app
            // once this dialog has been shown.
            await EczaneAjandam.App.Helpers.DialogHelper.ShowSafeAsync(diyalog);
            Microsoft.UI.Xaml.Application.Current.Exit();
        }
        catch (Exception ex)
        {
            // A failed check is only logged; the app keeps running.
            Serilog.Log.Warning(ex, "Lisans süresi kontrolü yapılamadı.");
        }
    }

    private void OnOpenLicenseSettings(object sender, RoutedEventArgs e)
    {
        // Selection goes through NavView_SelectionChanged, which does the navigation; if Settings
        // is hidden, SelectMenu finds no item and nothing happens.
        SelectMenu("Settings");
    }

    // =====================================================================
    //   Yeni sürüm bildirimi
    // =====================================================================

    public async Task CheckUpdateAsync()
    {
        try
        {
            // The scope, and the update service resolved from it, is disposed when the method
            // ends, after the await completes.
            using var scope = App.Services.CreateScope();
            var guncellemeServisi = scope.ServiceProvider.GetRequiredService<EczaneAjandam.Application.Updates.IUpdateService>();
            var info = await guncellemeServisi.CheckAsync();
            // A null result or no newer version leaves the banner in its current state.
            if (info is null || !info.YeniSurumVar)
            {
                return;
            }
            _guncelleme = info;
            UpdateText.Text = $"Yeni sürüm yayınlandı: {info.Surum}. Güncellemeniz önerilir; kayıtlarınız korunur.";
            UpdateBanner.Visibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            // Failures are logged at debug level only and the banner stays hidden.
            Serilog.Log.Debug(ex, "Sürüm bildirimi gösterilemedi.");
        }
    }

    private async void OnOpenUpdate(object sender, RoutedEventArgs e)
    {
        if (_guncelleme is null)
        {
            return;
        }
        var diyalog = new ContentDialog
        {
            XamlRoot = Content.XamlRoot,
            Title = "Yeni sürüm: " + _guncelleme.Surum,
            Content = BuildUpdateContent(_guncelleme),
            PrimaryButtonText = "Kurulum dosyasını indir",
            CloseButtonText = "Daha sonra",
            DefaultButton = ContentDialogButton.Primary,
        };
        // Any result other than the primary button, such as closing or choosing later, returns and
        // leaves the banner in place.
        if (await EczaneAjandam.App.Helpers.DialogHelper.ShowSafeAsync(diyalog) != ContentDialogResult.Primary)
        {
            return;
        }
        try
        {
            // A blank download URL falls back to a fixed page.
            var url = string.IsNullOrWhiteSpace(_guncelleme.IndirmeUrl)
                ? "https://vendor.example/download"
                : _guncelleme.IndirmeUrl;
            // UseShellExecute is needed so the shell opens the URL in its default handler; without
            // it the URL would be started as an executable and fail.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "İndirme sayfası açılamadı.");
        }
    }

    private void OnDismissUpdate(object sender, RoutedEventArgs e)
    {
        // Only hides the banner; _guncelleme is kept, so it reappears only if CheckUpdateAsync
        // runs again.
        UpdateBanner.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Bu sürümde ne değiştiğini ve güncellemenin nasıl yapılacağını anlatan içerik.
    /// Notlar boş gelirse yalnızca kurulum adımları gösterilir.
    /// </summary>
    private static FrameworkElement BuildUpdateContent(EczaneAjandam.Application.Updates.UpdateInfo bilgi)
    {
        var sayfa = new StackPanel { Spacing = 12, MaxWidth = 460 };

        // Blank or whitespace notes skip the notes heading, so only the install steps are shown.
        if (!string.IsNullOrWhiteSpace(bilgi.Notlar))
        {
            sayfa.Children.Add(Baslik("Bu sürümdeki yenilikler"));
            sayfa.Children.Add(new TextBlock
            {
                Text = bilgi.Notlar.Trim(),
                TextWrapping = TextWrapping.Wrap,
            });
        }

        sayfa.Children.Add(Baslik("Güncelleme nasıl yapılır?"));
        // The last step embeds the new version number so the user can confirm the install
        // afterwards.
        string[] adimlar =
        {
            "Aşağıdaki düğmeye basın; kurulum dosyası bilgisayarınıza inecek.",
            "Eczane Ajandam'ı kapatın (program açıkken kurulum yapılamaz).",
            "İnen ZIP dosyasına sağ tıklayıp \"Tümünü ayıkla\" deyin, içinden çıkan kurulum dosyasını çift tıklayın.",
            "Kurulum size soru sormaz ve eskisinin üzerine yapılır; bitince masaüstündeki kısayoldan açın.",
            "Ayarlar > Hakkında bölümünde sürümün " + bilgi.Surum + " olduğunu görebilirsiniz."
        };
        // Each step is a two-column grid with a fixed 20-pixel number column and a star-sized text
        // column, so wrapped lines stay aligned; e.g. i = 0 shows "1." beside the first step.
        for (int i = 0; i < adimlar.Length; i++)
        {
            var satir = new Grid { ColumnSpacing = 8, Margin = new Thickness(0, 0, 0, 4) };
            satir.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            satir.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var numara = new TextBlock { Text = (i + 1) + ".", FontWeight = Microsoft.UI.Text.FontWeights.SemiBold };
            Grid.SetColumn(numara, 0);
            var metin = new TextBlock { Text = adimlar[i], TextWrapping = TextWrapping.Wrap };
            Grid.SetColumn(metin, 1);
            satir.Children.Add(numara);
            satir.Children.Add(metin);
            sayfa.Children.Add(satir);
        }

        sayfa.Children.Add(new TextBlock
        {
            Text = "Hasta kayıtlarınız, SGK ve depo bilgileriniz, lisansınız ve ayarlarınız olduğu gibi kalır; " +
                   "hiçbir veri silinmez ve lisansınızı yeniden girmeniz gerekmez. " +
                   "Aynı anlatım vendor.example/download sayfasının Güncelleme bölümünde de var.",
            TextWrapping = TextWrapping.Wrap,
            Opacity = 0.75,
            FontSize = 12,
        });

        // The height cap of 420 makes long notes scroll inside the dialog instead of stretching
        // it.
        return new ScrollViewer { Content = sayfa, MaxHeight = 420, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    private void ApplyPermissions()
    {
        var user = App.CurrentUser;
        // With no user, every item keeps the visibility set in XAML.
        if (user is null)
        {
            return;
        }

        SgkNavItem.Visibility = user.CanSgk ? Visibility.Visible : Visibility.Collapsed;
        WarehouseNavItem.Visibility = user.CanWarehouse ? Visibility.Visible : Visibility.Collapsed;
        ReportsNavItem.Visibility = user.CanReports ? Visibility.Visible : Visibility.Collapsed;
        // Users and Settings depend only on admin status, not on a separate permission.
        UsersNavItem.Visibility = user.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
        SettingsNavItem.Visibility = user.IsAdmin ? Visibility.Visible : Visibility.Collapsed;
    }

    public void SelectMenu(string tag)
    {
        NavigationViewItem? item = null;
        // Main items are searched before footer items, and only visible ones can match, so a
        // hidden item is never selected.
        foreach (var candidate in NavView.MenuItems.OfType<NavigationViewItem>().Concat(NavView.FooterMenuItems.OfType<NavigationViewItem>()))
        {
            if (candidate.Tag is string t && t == tag && candidate.Visibility == Visibility.Visible)
            {
                item = candidate;
                break;
            }
        }
        // No match leaves the current selection and page unchanged.
        if (item is not null)
        {
            NavView.SelectedItem = item;
        }
    }

    private void NavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        // Any menu change counts as user activity and restarts the idle countdown.
        ResetLockTimer();
        if (args.SelectedItem is not NavigationViewItem item || item.Tag is not string tag)
        {
            return;
        }
        // The header uses the item's content text and falls back to the tag when the content is
        // null.
        var title = item.Content?.ToString() ?? tag;
        sender.Header = title;
        _selectedNavItem = item;
        _navigation.NavigateTo(tag, title);
    }

    private void NavView_ItemInvoked(NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        // Clicking the item that is already selected raises no SelectionChanged (pages opened from
        // Home leave the selection as it was), so it navigates here. A new selection raises this
        // event before SelectionChanged, while _selectedNavItem still holds the previous item.
        if (args.InvokedItemContainer is NavigationViewItem { Tag: string tag } item && ReferenceEquals(item, _selectedNavItem))
        {
            _navigation.NavigateTo(tag, item.Content?.ToString() ?? tag);
        }
    }

    private async Task SetupAutoLockAsync()
    {
        using var scope = App.Services.CreateScope();
        var security = scope.ServiceProvider.GetRequiredService<EczaneAjandam.Application.Security.ISecurityService>();
        var minutes = await security.GetAutoLockMinutesAsync();
        // Zero or negative minutes disable auto-lock entirely; _lockTimer then stays null.
        if (minutes <= 0)
        {
            return;
        }

        _lockTimer = DispatcherQueue.CreateTimer();
        _lockTimer.Interval = TimeSpan.FromMinutes(minutes);
        // One-shot: it is started again only by ResetLockTimer, a successful unlock, or LockNow
        // while a dialog is open.
        _lockTimer.IsRepeating = false;
        _lockTimer.Tick += (_, _) => LockNow();
        _lockTimer.Start();
    }

    private void OnUserActivity(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        ResetLockTimer();
    }

    private void ResetLockTimer()
    {
        // Activity is ignored while the overlay is visible, so mouse movement cannot restart the
        // countdown over the lock screen.
        if (_lockTimer is null || LockOverlay.Visibility == Visibility.Visible)
        {
            return;
        }
        // Stop followed by Start restarts the full interval from now.
        _lockTimer.Stop();
        _lockTimer.Start();
    }

    private void LockNow()
    {
        // Bir diyalog açıkken kilit ekranı gösterilmez; kullanıcı diyalogdayken sayaç yeniden başlar.
        if (EczaneAjandam.App.Helpers.DialogHelper.IsDialogOpen)
        {
            // Waits another full interval before trying again; e.g. with 5 minutes, the next
            // attempt comes 5 minutes later.
            _lockTimer?.Start();
            return;
        }

        LockOverlay.Visibility = Visibility.Visible;
        // Focus goes to the password box so the user can start typing at once.
        UnlockBox.Focus(FocusState.Programmatic);
    }

    private async void OnUnlock(object sender, RoutedEventArgs e)
    {
        var user = App.CurrentUser;
        using var scope = App.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<EczaneAjandam.Application.Users.IUserService>();
        // With no current user, authentication is skipped and the result stays null, which shows
        // the error text.
        var auth = user is null ? null : await users.AuthenticateAsync(user.Id, UnlockBox.Password);
        if (auth is not null)
        {
            LockOverlay.Visibility = Visibility.Collapsed;
            UnlockBox.Password = string.Empty;
            UnlockError.Text = string.Empty;
            // After a successful unlock the countdown starts again from a full interval.
            _lockTimer?.Start();
        }
        else
        {
            UnlockError.Text = "Şifre hatalı.";
        }
    }

    private void OnUnlockKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            // Enter reuses the unlock button's handler with the same password box.
            OnUnlock(sender, e);
        }
    }

    /// <summary>
    /// Shared heading style for the update dialog content.
    /// </summary>
    internal static TextBlock Baslik(string metin) =>
        new() { Text = metin, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold, FontSize = 14 };

    private void TrySetWindowIcon()
    {
        // The icon is optional: if the file is missing, the window keeps its default icon.
        var iconPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "app.ico");
        if (System.IO.File.Exists(iconPath))
        {
            AppWindow.SetIcon(iconPath);
        }
    }
}
