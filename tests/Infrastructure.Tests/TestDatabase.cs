using Microsoft.EntityFrameworkCore;
using miteRen.Infrastructure.Client.Persistence.App;

namespace Infrastructure.Tests;

/// <summary>
/// A main and a code-table database file in a fresh temporary folder, with the factory the
/// program registers.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    public TestDatabase()
    {
        Paths = new TempPaths(Path.Combine(Path.GetTempPath(), "inftest-" + Guid.NewGuid().ToString("N")));
        Paths.EnsureAppDataStoragePath();
        var options = new DbContextOptionsBuilder<PosDbContext>()
            .UseSqlite($"Data Source={Paths.GetMainDBFilePath()};Pooling=false",
                m => m.MigrationsAssembly(typeof(PosDbContext).Assembly.FullName))
            .Options;
        Factory = new PosDbContextFactory(options, Paths);
    }

    public TempPaths Paths { get; }
    public PosDbContextFactory Factory { get; }

    public void Dispose()
    {
        try { Directory.Delete(Paths.GetAppDataStoragePath(), true); } catch (IOException) { }
    }
}
