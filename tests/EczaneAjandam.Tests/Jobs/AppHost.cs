/*
 * Builds the container as App.ConfigureServices does (AddApplication, AddInfrastructure, then
 * InitializeDatabaseAsync), with the data folder (LocalApplicationData) in a temporary directory.
 * Tests that use it run one at a time, since the data folder is read from the environment.
 */
using EczaneAjandam.Application;
using EczaneAjandam.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EczaneAjandam.Tests.Jobs;

public sealed class AppHost : IDisposable
{
    private AppHost(string dataRoot, IServiceProvider services)
    {
        DataRoot = dataRoot;
        Services = services;
    }

    public string DataRoot { get; }
    public IServiceProvider Services { get; }
    public string DataFolder => Path.Combine(DataRoot, "EczaneAjandam");

    public static async Task<AppHost> StartAsync(string? dataRoot = null)
    {
        dataRoot ??= Directory.CreateTempSubdirectory("eaj-").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataRoot);
        var services = new ServiceCollection();
        services.AddApplication();
        services.AddInfrastructure();
        var provider = services.BuildServiceProvider();
        await provider.InitializeDatabaseAsync();
        return new AppHost(dataRoot, provider);
    }

    /// <summary>A service from a fresh scope, as the app's screens resolve them.</summary>
    public T Get<T>() where T : notnull => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    public void Dispose() => Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
}
