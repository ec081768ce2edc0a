/*
 * Shows every ContentDialog through one process-wide semaphore, so a second caller waits until the
 * first dialog has closed. It then turns any ShowAsync exception into a logged warning and a None
 * result. Callers use it as an extension method and treat None like a cancel.
 */
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Helpers;

/// <summary>
/// Aynı anda tek bir <see cref="ContentDialog"/> açılmasını garanti eder.
///
/// WinUI 3'te iki dialog aynı anda gösterilemez ("Only one content dialog can
/// be open at a time").
///
/// Bunu iki yerden ele alıyoruz:
///   1) Semafor gate: ilk açılan dialog iş bitene kadar diğerleri bekliyor.
///   2) <see cref="ShowSafeAsync"/> içinde ShowAsync'i try/catch ile sar —
///      olağanüstü durumlarda hata loglanıp <see cref="ContentDialogResult.None"/>
///      döndürülsün diye.
///
/// Kullanım: <c>var sonuc = await dlg.ShowSafeAsync();</c>
/// </summary>
public static class DialogHelper
{
    /// <summary>
    /// Initial and maximum count are both 1, so only one caller holds it at a time. Release sits in
    /// finally, so a throwing ShowAsync cannot leave later dialogs waiting forever.
    /// </summary>
    private static readonly System.Threading.SemaphoreSlim Gate = new(1, 1);

    /// <summary>Şu an bir dialog açık mı? Gate'den bağımsız hızlı bayrak okumasıdır.</summary>
    public static bool IsDialogOpen { get; private set; }

    public static async Task<ContentDialogResult> ShowSafeAsync(this ContentDialog dialog)
    {
        await Gate.WaitAsync();
        // The flag is set only after the gate is held, so it is true only while some call owns the
        // gate.
        IsDialogOpen = true;
        try
        {
            return await dialog.ShowAsync();
        }
        catch (Exception ex)
        {
            // "Only one content dialog can be open at a time" gibi bir şey olursa
            // loga düş, kullanıcının yaptığı eylem sessizce iptal olsun.
            Serilog.Log.Warning(ex, "Pencere açılamadı: {Title}", dialog.Title);
            // None is also what the Close button or Escape yields, so callers cannot tell a failed
            // display from a cancel.
            return ContentDialogResult.None;
        }
        finally
        {
            IsDialogOpen = false;
            Gate.Release();
        }
    }
}
