using Microsoft.EntityFrameworkCore;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;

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

    public sealed class TempPaths(string root) : PosAppDataStoragePathProviderBase
    {
        public override void EnsureAppDataStoragePath() => Directory.CreateDirectory(root);
        public override string GetAppDataStoragePath() => root;
        public override string GetCodeTableDbFilePath() => Path.Combine(root, "codetable.db");
        public override string GetNewCodeTableDbFilePath() => Path.Combine(root, "codetable.new.db");
        public override string GetOldCodeTableDbFilePath() => Path.Combine(root, "codetable.old.db");
        public override string GetMainDBFilePath() => Path.Combine(root, "main.db");
    }
}
