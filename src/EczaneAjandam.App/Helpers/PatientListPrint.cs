/*
 * Asks whether to print or save a patient's medicine list and whether to include ongoing
 * medicines. It then builds the report and its PDF inside a short-lived service scope. Print opens
 * the PDF with the Windows default handler. Save lets the user pick a location and copies the
 * generated file there. Empty reports and any failure are told back in a follow-up message dialog,
 * shown through the same one-at-a-time gate.
 */
using Microsoft.Extensions.DependencyInjection;
using EczaneAjandam.Application.Reports;
using EczaneAjandam.App.Dialogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Serilog;

namespace EczaneAjandam.App.Helpers;

/// <summary>
/// Hastanın ilaçlarını PDF'e alıp yazdırma/kaydetme akışı. Kutucuk işaretliyken
/// devam eden ilaçlar da bitiş tarihiyle gelir; işaretsizken bugün biten
/// ilaçlar listelenir.
/// </summary>
internal static class PatientListPrint
{
    public static async Task RunAsync(Guid patientId, string patientName, XamlRoot? xamlRoot)
    {
        var checkbox = new CheckBox
        {
            Content = "Devam eden ilaçları da ekle (bitiş tarihleriyle)",
            IsChecked = false,
        };

        var panel = new StackPanel { Spacing = 12, MaxWidth = 420 };
        panel.Children.Add(new TextBlock
        {
            Text = $"{patientName} için biten ilaçların listesi hazırlanacak. " +
                   "Listede ilaç adı, kullanım dozu, adet ve bitiş tarihi yer alır.",
            TextWrapping = TextWrapping.Wrap,
        });
        panel.Children.Add(checkbox);

        var dialog = new ContentDialog
        {
            XamlRoot = xamlRoot,
            Title = "İlaç listesi yazdır",
            Content = panel,
            PrimaryButtonText = "Yazdır",
            SecondaryButtonText = "PDF kaydet",
            CloseButtonText = "Vazgeç",
            DefaultButton = ContentDialogButton.Primary,
        };

        // None covers Cancel, Escape and a failed display alike; only Print (Primary) and Save PDF
        // (Secondary) continue.
        var result = await dialog.ShowSafeAsync();
        if (result == ContentDialogResult.None)
            return;

        // The checkbox is read after the dialog has closed; IsChecked is a nullable bool, so null
        // counts as unchecked.
        var ongoing = checkbox.IsChecked == true;

        try
        {
            string dosyaYolu;
            // The scope ends once the PDF path is known, so scoped services are disposed before
            // the picker and messages; only the path string leaves the block.
            using (var scope = App.Services.CreateScope())
            {
                var reportService = scope.ServiceProvider.GetRequiredService<IReportService>();
                var report = await reportService.GetPatientMedicineListAsync(patientId, ongoing);

                if (report.IsEmpty)
                {
                    // The message depends on the checkbox: when it is unchecked, the text suggests
                    // ticking it to see ongoing medicines too.
                    await BilgiAsync(xamlRoot, ongoing
                        ? "Bu hastanın listelenecek ilacı bulunamadı."
                        : "Bu hastanın bugün için biten ilacı yok. Devam eden ilaçları da görmek için kutucuğu işaretleyin.");
                    return;
                }

                dosyaYolu = await reportService.GeneratePdfAsync(report);
            }

            // Print opens the generated file itself; no copy is made.
            if (result == ContentDialogResult.Primary)
            {
                // "Yazdır" dedi: doğrudan aç — Windows varsayılan PDF uygulamasındaki
                // yerleşik Yazdır / Önizleme ekranı.
                Ac(dosyaYolu);
                return;
            }

            // "PDF kaydet": nereye kaydedeceği sorulur.
            var picker = new FileSavePicker
            {
                SuggestedStartLocation = PickerLocationId.Desktop,
            };
            picker.FileTypeChoices.Add("PDF Belgesi", new List<string> { ".pdf" });
            // The generated file's name is suggested without its extension, since the .pdf type
            // choice supplies it.
            picker.SuggestedFileName = Path.GetFileNameWithoutExtension(dosyaYolu);
            // A WinUI 3 desktop picker needs its owning window handle before it is shown, so
            // App.MainWindow must be set by this point.
            var hwnd = WindowNative.GetWindowHandle(App.MainWindow!);
            InitializeWithWindow.Initialize(picker, hwnd);

            var hedef = await picker.PickSaveFileAsync();
            // Null means the user cancelled the picker, which ends the flow without a message.
            if (hedef is null)
                return;

            // The file is copied, not moved, so the generated PDF also stays at its original path.
            File.Copy(dosyaYolu, hedef.Path, overwrite: true);
            await BilgiAsync(xamlRoot, $"Liste kaydedildi:\n{hedef.Path}");
        }
        catch (Exception ex)
        {
            // Failures in building the report, generating the PDF, picking or copying all land
            // here, and the user sees ex.Message.
            Log.Warning(ex, "İlaç listesi PDF'i üretilemedi.");
            await BilgiAsync(xamlRoot, $"Liste hazırlanamadı: {ex.Message}");
        }
    }

    /// <summary>
    /// Launches the path through the shell, so Windows opens it with the app associated with .pdf.
    /// A failure is only logged and the user gets no message.
    /// </summary>
    private static void Ac(string yol)
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(yol) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "İlaç listesi PDF'i açılamadı.");
        }
    }

    /// <summary>
    /// The returned task completes when the user closes the message, so awaiting it holds the
    /// caller until then.
    /// </summary>
    private static Task BilgiAsync(XamlRoot? xamlRoot, string mesaj)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = xamlRoot,
            Content = mesaj,
            CloseButtonText = "Tamam",
        };
        return dialog.ShowSafeAsync();
    }
}
