/*
 * Shows this machine's device code and uses the two licensing services to put the screen in one of
 * three states: an expired annual license, an expired trial, or a trial still on offer. Activating
 * a valid key or starting the trial raises Proceeded, so whatever opened this window must
 * subscribe before the user clicks. The window never closes itself.
 */
using System;
using EczaneAjandam.Application.Licensing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT.Interop;

namespace EczaneAjandam.App;

public sealed partial class LicenseWindow : Window
{
    private readonly ILicenseService _license;
    private readonly IDemoService _demo;

    public LicenseWindow()
    {
        InitializeComponent();
        AppWindow.Resize(new Windows.Graphics.SizeInt32(600, 840));

        _license = App.Services.GetRequiredService<ILicenseService>();
        _demo = App.Services.GetRequiredService<IDemoService>();
        CihazText.Text = _license.CihazKodu;

        // The annual-license check comes first, so an expired license hides the trial even if the
        // trial was never started.
        if (_license.SuresiDoldu)
        {
            // Yıllık lisansın süresi dolmuş → sadece bu metin, başka hiçbir şey değil.
            DemoButton.Visibility = Visibility.Collapsed;
            DemoInfo.Visibility = Visibility.Collapsed;
            // Replaces the default trial-expired text with a message that includes the end date,
            // written as two-digit day and month and a four-digit year.
            ExpiredText.Text = $"Yıllık lisansınızın süresi {_license.BitisTarihi:dd.MM.yyyy} tarihinde doldu. " +
                               "Kayıtlarınız olduğu gibi duruyor; kullanmaya devam etmek için lisansınızı yenileyin.";
            ExpiredText.Visibility = Visibility.Visible;
        }
        else if (_demo.SuresiDoldu)
        {
            DemoButton.Visibility = Visibility.Collapsed;
            DemoInfo.Visibility = Visibility.Collapsed;
            ExpiredText.Visibility = Visibility.Visible;
        }
        else
        {
            // Reached only when neither period has run out; the label shows the trial length, so a
            // ToplamGun of 14 gives "14 Gün Ücretsiz Dene".
            DemoButton.Content = $"{_demo.ToplamGun} Gün Ücretsiz Dene";
        }
    }

    public event Action? Proceeded;

    private void OnDemo(object sender, RoutedEventArgs e)
    {
        _demo.Baslat();
        Proceeded?.Invoke();
    }

    private void OnActivate(object sender, RoutedEventArgs e)
    {
        // Clears any earlier error first, so a later successful attempt leaves no stale message.
        AnahtarHata.Text = string.Empty;
        if (_license.Etkinlestir(AnahtarText.Text))
        {
            Proceeded?.Invoke();
            return;
        }

        AnahtarHata.Text = "Girdiğiniz lisans anahtarı geçersiz veya bu cihaza ait değil. " +
                           "Cihaz kodunuzu doğru ilettiğinizden ve anahtarı eksiksiz yapıştırdığınızdan emin olun.";
    }

    private void OnCopyDevice(object sender, RoutedEventArgs e) => Copy(_license.CihazKodu);

    private void OnCopyIban(object sender, RoutedEventArgs e) => Copy(IbanText.Text);

    private static void Copy(string text)
    {
        // Any clipboard failure is swallowed, so the user gets no sign that a copy failed.
        try
        {
            var data = new Windows.ApplicationModel.DataTransfer.DataPackage();
            data.SetText(text);
            Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(data);
        }
        catch
        {
            // Clipboard geçici olarak meşgul olabilir — sessizce geç.
        }
    }
}
