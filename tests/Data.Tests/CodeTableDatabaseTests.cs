/*
 * Runs the code-table migrations against a fresh SQLite file for each test. The first test checks
 * that every table in the EF model exists afterwards. The second checks that rows linked by
 * foreign keys can be saved and then loaded back with their navigations.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Core.Domain.Client.Entities;

namespace Data.Tests;

public class CodeTableDatabaseTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own database file.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"codetable-{Guid.NewGuid():N}.db");

    private CodeTableDbContext CreateContext()
    {
        ICodeTableDbContextFactory factory = new CodeTableDbContextFactory(
            new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={_path};Pooling=false").Options);
        return factory.CreateContext();
    }

    [Fact]
    public async Task MigrateCreatesEveryMappedTableOnANewDatabase()
    {
        await using (var db = CreateContext())
        {
            await db.Database.MigrateAsync();
            // The column is aliased Value because SqlQueryRaw for a scalar type reads a column
            // with that name.
            var tables = await db.Database.SqlQueryRaw<string>("SELECT name AS Value FROM sqlite_master WHERE type = 'table'").ToListAsync();
            var mapped = db.Model.GetEntityTypes().Select(e => e.GetTableName()!).ToList();
            // Only missing tables fail the check; extra tables, such as the migrations history
            // table, are allowed.
            Assert.Empty(mapped.Except(tables));
            Assert.Empty(await db.Database.GetPendingMigrationsAsync());
        }
        // A second run on the same file changes nothing.
        await using (var db = CreateContext())
            await db.Database.MigrateAsync();
    }

    [Fact]
    public async Task RowsReferringAcrossBothMigrationsAreStoredAndLoaded()
    {
        await using (var db = CreateContext())
        {
            await db.Database.MigrateAsync();
            // The type K and the group G1 are added in the same save as the rows that point to
            // them.
            db.LegalPersonTypes!.Add(new LegalPersonType { Id = "K", Name = "Kupec" });
            db.LegalPersons!.Add(new LegalPerson { Id = "100", Name = "Partner", TypeId = "K" });
            db.ItemGroups!.Add(new ItemGroup { Id = "G1", Name = "Pijače" });
            db.Items!.Add(new Item { Id = "A1", Name = "Voda", Group = "G1" });
            await db.SaveChangesAsync();
        }
        // A second context loads from the file rather than from the entities the first context was
        // tracking.
        await using (var db = CreateContext())
        {
            var person = await db.LegalPersons!.Include(p => p.Type).SingleAsync();
            Assert.Equal("Kupec", person.Type!.Name);
            var item = await db.Items!.Include(i => i.ItemGroup).SingleAsync();
            Assert.Equal("Pijače", item.ItemGroup!.Name);
        }
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }
}
