/*
 * Loads the chosen medicine records and shows one RenewBatchDialog for them. On confirmation it
 * renews each row the dialog returns and undoes the printed mark for records removed in the
 * dialog. The service scope stays open for the whole flow, so loading, renewing and undoing use
 * the same service instance.
 */
using EczaneAjandam.App.Dialogs;
using EczaneAjandam.Application.Medicines;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EczaneAjandam.App.Helpers;

/// <summary>
/// "Teslim Verildi" tıklanınca çağrılan ortak akış — her ilaç için kendi girdilerini
/// soran <see cref="Dialogs.RenewBatchDialog"/> gösterir, her kayıt için teslim/bitiş/adet
/// bilgisiyle yenileme uygular.
/// </summary>
internal static class RenewFlow
{
    public static async Task RunAsync(IReadOnlyList<Guid> recordIds, XamlRoot? xamlRoot)
    {
        if (recordIds.Count == 0)
            return;

        using var scope = App.Services.CreateScope();
        var medicineService = scope.ServiceProvider.GetRequiredService<IMedicineRecordService>();

        var records = new List<EczaneAjandam.Domain.Entities.PatientMedicineRecord>();
        // Records are loaded one at a time, and IDs with no record are skipped; if none remain, no
        // dialog is shown.
        foreach (var id in recordIds)
        {
            var r = await medicineService.GetAsync(id);
            if (r is not null)
                records.Add(r);
        }
        if (records.Count == 0)
            return;

        var dialog = new RenewBatchDialog(records) { XamlRoot = xamlRoot };
        var result = await DialogHelper.ShowSafeAsync(dialog);
        // Only the primary button applies changes; closing, or a failed display, leaves every
        // record as it was.
        if (result != ContentDialogResult.Primary)
            return;

        // Renewals run in sequence; an exception stops the loop and leaves later rows and the
        // removed-record step undone.
        foreach (var row in dialog.RenewRows)
        {
            await medicineService.RenewAsync(row.RecordId, row.GivenDate, row.EndDate, row.Quantity);
        }

        // Dialogda kaldırılan kayıtlar için yazdırma işaretini geri al.
        foreach (var removedId in dialog.RemovedRecordIds)
            await medicineService.UndoPrintedAsync(removedId);
    }
}
