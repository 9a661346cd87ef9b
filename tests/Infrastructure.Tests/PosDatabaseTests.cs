using AutoMapper;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.DependencyInjection;
using miteRen.CodeTableMigrations;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Services;

namespace Infrastructure.Tests;

public class PosDatabaseTests
{
    /// <summary>
    /// Returns the column names of a table; a table that does not exist yields an empty set, which
    /// the first test reports as a missing table.
    /// </summary>
    private static HashSet<string> Columns(SqliteConnection connection, string table)
    {
        using var command = connection.CreateCommand();
        command.CommandText = "SELECT name FROM pragma_table_info($table)";
        command.Parameters.AddWithValue("$table", table);
        using var reader = command.ExecuteReader();
        var names = new HashSet<string>();
        while (reader.Read()) names.Add(reader.GetString(0));
        return names;
    }

    [Fact]
    public async Task MainDbMigrator_CreatesEveryMappedTableOnANewDatabase()
    {
        using var db = new TestDatabase();

        await new MainDbMigrator(db.Factory).Migrate();

        await using var context = db.Factory.CreateDbContext();
        Assert.Empty(await context.Database.GetPendingMigrationsAsync());

        using var connection = new SqliteConnection($"Data Source={db.Paths.GetMainDBFilePath()};Pooling=false");
        connection.Open();
        // Entities excluded from migrations are skipped because migrations do not create their
        // tables. The list must not be empty, or the loop below would check nothing.
        var localTables = context.GetService<IDesignTimeModel>().Model.GetEntityTypes().Where(e => e.IsTableExcludedFromMigrations() == false).ToList();
        Assert.NotEmpty(localTables);
        foreach (var entity in localTables)
        {
            var table = entity.GetTableName()!;
            var columns = Columns(connection, table);
            Assert.True(columns.Count > 0, $"table {table} missing");
            foreach (var property in entity.GetProperties())
            {
                var column = property.GetColumnName();
                Assert.True(columns.Contains(column), $"{table}.{column} missing");
            }
        }
    }

    [Fact]
    public async Task CodeTableRows_AreReadThroughTheAttachedCodeTableDatabase()
    {
        using var db = new TestDatabase();
        var codeTableOptions = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false")
            .Options;
        await using (var codeTable = new CodeTableDbContext(codeTableOptions))
        {
            await codeTable.Database.EnsureCreatedAsync();
            // The text row goes only into the code table file; the main context then reads it
            // through its own Texts set.
            codeTable.Texts!.Add(new Text { Id = "T1", Title = "Footer", Content = "Thank you" });
            await codeTable.SaveChangesAsync();
        }
        await new MainDbMigrator(db.Factory).Migrate();

        await using var context = db.Factory.CreateDbContext();
        var text = await context.Texts.SingleAsync(t => t.Id == "T1");

        Assert.Equal("Thank you", text.Content);

        // Synchronized texts load through TextService with the maps as 008 ServiceExtensions.AddAutoMapperConfigurations
        // registers the client infrastructure's.
        await using var services = new ServiceCollection().AddAutoMapper(cfg => cfg.AddMaps("miteRen.Infrastructure.Client")).BuildServiceProvider();
        // The mapper comes from scanning every profile in the client infrastructure assembly, so
        // the text mapping that assembly provides is covered too.
        var texts = new TextService(db.Factory, services.GetRequiredService<IMapper>()).GetItems(new GetTextsQuery()).ToList();
        var textDto = Assert.Single(texts);
        Assert.Equal(("T1", "Footer", "Thank you"), (textDto.Id, textDto.Title, textDto.Content));
    }
}
