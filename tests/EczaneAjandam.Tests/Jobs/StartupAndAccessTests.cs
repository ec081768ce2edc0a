/*
 * Jobs 1 to 5 and 19 to 21: start-up, trial and licence, first run, sign-in, forgotten password,
 * backup and restore, and the update check.
 */
using System.Net;
using System.Text;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Backup;
using EczaneAjandam.Application.Updates;
using EczaneAjandam.Application.Licensing;
using EczaneAjandam.Application.Security;
using EczaneAjandam.Application.Sgk;
using EczaneAjandam.Application.Users;
using EczaneAjandam.Application.Warehouses;
using EczaneAjandam.Application.WhatsApp;
using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace EczaneAjandam.Tests.Jobs;

public class StartupAndAccessTests
{
    [Fact]
    public async Task StartUp_MigratesAndSeeds_AndReopensTheEncryptedFileWithItsKey()
    {
        string dbPath;
        // The host is disposed at the end of this block, before the file is opened without the
        // app.
        using (var host = await AppHost.StartAsync())
        {
            var db = host.Get<AppDbContext>();
            // All migrations have been applied, and the model has no changes outside them.
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
            Assert.False(db.Database.HasPendingModelChanges());
            // Start-up seeds invoice groups, warehouses, agenda categories and message templates.
            Assert.NotEmpty(await host.Get<ISgkInvoiceGroupService>().ListAsync());
            Assert.NotEmpty(await host.Get<IWarehouseService>().ListAsync());
            Assert.NotEmpty(await db.AgendaCategories.ToListAsync());
            Assert.NotEmpty(await db.MessageTemplates.ToListAsync());
            // Creating a user leaves a row to look for when the file is reopened.
            await host.Get<IUserService>().CreateFirstAdminAsync("Ayşe", "parola123");
            dbPath = Path.Combine(host.DataFolder, "eczaneajandam.db");

            // A second host on the same data root opens the existing file and finds the user.
            using var host2 = await AppHost.StartAsync(host.DataRoot);
            Assert.True(await host2.Get<IUserService>().AnyUserAsync());
        }

        // Clears pooled connections, so the plain connection below opens the file anew without a
        // key.
        SqliteConnection.ClearAllPools();
        using var plain = new SqliteConnection($"Data Source={dbPath}");
        plain.Open();
        using var cmd = plain.CreateCommand();
        cmd.CommandText = "SELECT count(*) FROM ApplicationUsers";
        // Without the key the table cannot be read, so the query throws.
        Assert.Throws<SqliteException>(() => cmd.ExecuteScalar());
    }

    [Fact]
    public async Task Trial_StartsAndCountsDown_AndAMadeUpKeyIsRefused()
    {
        using var host = await AppHost.StartAsync();
        var demo = host.Get<IDemoService>();
        // The trial has not started until Baslat is called. On its first day the days left equal
        // the total.
        Assert.False(demo.DemoBasladiMi);
        demo.Baslat();
        Assert.True(demo.DemoAktif);
        Assert.Equal(demo.ToplamGun, demo.KalanGun);

        // The trial's start stamp three days back, as a run three days ago would have left it.
        var store = Path.Combine(host.DataFolder, "lisans.dat");
        // Drops any DemoStart line and writes a round-trip ("O") stamp three days back. The other
        // lines in lisans.dat are kept.
        var lines = File.ReadAllLines(store).Where(l => !l.StartsWith("DemoStart=")).ToList();
        lines.Add("DemoStart=" + DateTime.Now.AddDays(-3).ToString("O"));
        File.WriteAllLines(store, lines);
        // The same service instance picks up the edited stamp and reports three fewer days.
        Assert.Equal(demo.ToplamGun - 3, demo.KalanGun);

        var licence = host.Get<ILicenseService>();
        // The key is refused, and the licence stays inactive.
        Assert.False(licence.Etkinlestir("EAJ-1234-5678-9ABC-DEF0"));
        Assert.False(licence.LisansliMi);
    }

    [Fact]
    public async Task FirstRun_ThenSignIn_RefusesAWrongPasswordAndRemembersTheUser()
    {
        using var host = await AppHost.StartAsync();
        var users = host.Get<IUserService>();
        var security = host.Get<ISecurityService>();
        var profile = host.Get<IPharmacyProfileService>();

        var admin = await users.CreateFirstAdminAsync("Ayşe Yılmaz", "parola123");
        Assert.True(admin.IsSuccess);
        // Once an admin exists, a second first admin is refused.
        Assert.True((await users.CreateFirstAdminAsync("İkinci", "parola123")).IsFailure);
        await profile.SaveAsync(new PharmacyInput("Şifa Eczanesi", "Ayşe Yılmaz", null, null, null));
        Assert.Equal("Şifa Eczanesi", (await profile.GetAsync()).Name);
        var code = await security.GenerateRecoveryCodeAsync();
        Assert.False(string.IsNullOrWhiteSpace(code));

        // A wrong password returns null, not a user.
        Assert.Null(await users.AuthenticateAsync(admin.Value, "yanlis"));
        Assert.NotNull(await users.AuthenticateAsync(admin.Value, "parola123"));
        await security.SetRememberedUserAsync(admin.Value);
        // A newly resolved service reads the remembered user back, so the choice is stored beyond
        // the instance that set it.
        Assert.Equal(admin.Value, await host.Get<ISecurityService>().GetRememberedUserAsync());
    }

    [Fact]
    public async Task ForgottenPassword_ResetWithTheRecoveryCode_AndTheOldCodeNoLongerWorks()
    {
        using var host = await AppHost.StartAsync();
        var users = host.Get<IUserService>();
        var security = host.Get<ISecurityService>();
        var admin = await users.CreateFirstAdminAsync("Ayşe", "parola123");
        var oldCode = await security.GenerateRecoveryCodeAsync();

        // A wrong code is rejected, and the current code is accepted.
        Assert.False(await security.VerifyRecoveryCodeAsync("YANLIS-KOD"));
        Assert.True(await security.VerifyRecoveryCodeAsync(oldCode));
        // A password change works without the old password.
        Assert.True((await users.ChangePasswordAsync(admin.Value, "yeniParola1")).IsSuccess);
        // Generating a new code replaces the old one, which then stops verifying.
        var newCode = await security.GenerateRecoveryCodeAsync();

        Assert.NotNull(await users.AuthenticateAsync(admin.Value, "yeniParola1"));
        Assert.False(await security.VerifyRecoveryCodeAsync(oldCode));
        Assert.True(await security.VerifyRecoveryCodeAsync(newCode));
    }

    [Fact]
    public async Task Catalogue_ImportsOnce_AndSearchesByNameAndBarcode()
    {
        using var host = await AppHost.StartAsync();
        var catalog = host.Get<IMedicineCatalogService>();
        // The test reads the catalogue CSV from the Assets folder next to the test binaries.
        var csv = Path.Combine(AppContext.BaseDirectory, "Assets", "ilac_katalogu.csv");

        // The first call imports and returns the row count. The second finds the catalogue filled,
        // imports nothing and returns 0.
        var imported = await catalog.ImportFromCsvIfEmptyAsync(csv);
        Assert.True(imported > 0);
        Assert.Equal(0, await catalog.ImportFromCsvIfEmptyAsync(csv));
        Assert.Equal(imported, await catalog.CountAsync());

        Assert.Contains(await catalog.SearchAsync("glifor"), s => s.Name.StartsWith("GLİFOR"));
        Assert.Contains(await catalog.SearchAsync("coraspin"), s => s.Name.StartsWith("CORASPIN"));
        Assert.Contains(await catalog.SearchAsync("DELIX"), s => s.Name.StartsWith("DELİX"));
        // A barcode finds exactly one product.
        var byBarcode = Assert.Single(await catalog.SearchAsync("8699000000011"));
        Assert.StartsWith("PAROL", byBarcode.Name);
        // The second argument limits the number of results to 2.
        Assert.Equal(2, (await catalog.SearchAsync("MG", 2)).Count);
    }

    [Fact]
    public async Task BackupThenRestore_UndoesLaterChanges_AndACorruptedBackupIsRefused()
    {
        using var host = await AppHost.StartAsync();
        var users = host.Get<IUserService>();
        var admin = await users.CreateFirstAdminAsync("Ayşe", "parola123");
        // Returns the path of the backup file written under the yedek folder. The last backup time
        // is recorded.
        var backup = await host.Get<IBackupService>().CreateBackupAsync(Path.Combine(host.DataRoot, "yedek"));
        Assert.True(backup.IsSuccess);
        Assert.NotNull(await host.Get<IBackupService>().GetLastBackupTimeAsync());

        await users.CreateAsync(new UserInput("Mehmet", false, true, false, false, false), "parola456");
        Assert.Equal(2, (await users.ListAsync()).Count);
        // Restoring drops the user added after the backup, so only the admin remains.
        Assert.True((await host.Get<IBackupService>().RestoreBackupAsync(backup.Value)).IsSuccess);
        Assert.Equal(admin.Value, Assert.Single(await host.Get<IUserService>().ListAsync()).Id);
        // Before restoring, a safety copy of the current data is written to geri-yukleme-oncesi.
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(host.DataFolder, "backups", "geri-yukleme-oncesi")));

        var corrupted = Path.Combine(host.DataRoot, "bozuk.eajz");
        File.Copy(backup.Value, corrupted);
        // Overwrites one byte at offset 200 of the database entry inside the copied backup, so the
        // restore must refuse it.
        using (var zip = System.IO.Compression.ZipFile.Open(corrupted, System.IO.Compression.ZipArchiveMode.Update))
        {
            using var stream = zip.GetEntry("database.db")!.Open();
            stream.Seek(200, SeekOrigin.Begin);
            stream.WriteByte(0x5A);
        }
        Assert.True((await host.Get<IBackupService>().RestoreBackupAsync(corrupted)).IsFailure);

        // With no safety backup possible (a file stands where its folder goes), the data is kept.
        await users.CreateAsync(new UserInput("Mehmet", false, true, false, false, false), "parola456");
        var safetyFolder = Path.Combine(host.DataFolder, "backups", "geri-yukleme-oncesi");
        // Puts a file where the safety folder goes, so the safety copy cannot be made.
        Directory.Delete(safetyFolder, true);
        File.WriteAllText(safetyFolder, "");
        Assert.True((await host.Get<IBackupService>().RestoreBackupAsync(backup.Value)).IsFailure);
        // The failed restore leaves both users in place.
        Assert.Equal(2, (await host.Get<IUserService>().ListAsync()).Count);
    }

    [Fact]
    public async Task UpdateCheck_ReportsANewerPublishedVersion_AndMakesNoCallWhenSwitchedOff()
    {
        using var host = await AppHost.StartAsync();
        // A random local port, on which a small listener plays the update server.
        var port = new Random().Next(20000, 40000);
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var calls = 0;
        // Answers every request with the same JSON and counts the requests, so the test can check
        // that no call is made later.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                calls++;
                var body = Encoding.UTF8.GetBytes("{\"surum\":\"99.1\",\"indirmeUrl\":\"http://127.0.0.1/indir\",\"notlar\":\"Yenilikler\"}");
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        // Points the update service at the local listener. The finally block clears the variable
        // again.
        Environment.SetEnvironmentVariable("ECZANEAJANDAM_SURUM_URL", $"http://127.0.0.1:{port}/surum.json");
        try
        {
            var info = await host.Get<IUpdateService>().CheckAsync();
            // Version 99.1 is reported as newer, and its notes are passed through.
            Assert.True(info.YeniSurumVar);
            Assert.Equal("99.1", info.Surum);
            Assert.Equal("Yenilikler", info.Notlar);
            Assert.Equal(1, calls);

            await host.Get<ISecurityService>().SetUpdateCheckEnabledAsync(false);
            // With the check switched off, CheckAsync returns null, and the call count stays at 1.
            Assert.Null(await host.Get<IUpdateService>().CheckAsync());
            Assert.Equal(1, calls);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ECZANEAJANDAM_SURUM_URL", null);
        }
    }
}
