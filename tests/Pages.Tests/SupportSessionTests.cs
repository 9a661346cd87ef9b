/*
 * Exercises SqliteSupportSession on two small SQLite files, each with an Items table holding one
 * row, plus a third path that does not exist. The session runs SQL per database and holds changes
 * pending until SaveAllAsync or DiscardAllAsync. It checks the code table version through a
 * callback before writing that file, and the test bumps _codeTableVersion to make the file count
 * as replaced. Each test opens its own session, and Dispose deletes the folder.
 */
using Microsoft.Data.Sqlite;
using miteRen.Infrastructure.Client.Services;

namespace Pages.Tests;

/// <summary>
/// The support database viewer's session: edits stay pending until saved, discard restores, and a
/// replaced code table file is not written to.
/// </summary>
public sealed class SupportSessionTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("support").FullName;
    private readonly string _main;
    private readonly string _codeTable;
    /// <summary>
    /// The callback given to every session returns this value. Changing it after a session opens
    /// makes the code table count as replaced.
    /// </summary>
    private long _codeTableVersion;

    public SupportSessionTests()
    {
        _main = Create("main.db");
        _codeTable = Create("codetable.db");
    }

    private string Create(string name)
    {
        var path = Path.Combine(_dir, name);
        using var connection = new SqliteConnection($"Data Source={path};Pooling=false");
        connection.Open();
        using var command = connection.CreateCommand();
        // WITHOUT ROWID leaves the table with no rowid alias, so edits must go by the Id key.
        command.CommandText = "CREATE TABLE Items (Id TEXT PRIMARY KEY, Name TEXT NOT NULL) WITHOUT ROWID; INSERT INTO Items VALUES ('1', 'Milk');";
        command.ExecuteNonQuery();
        return path;
    }

    private SqliteSupportSession Open() =>
        new(_main, _codeTable, Path.Combine(_dir, "missing.db"), () => _codeTableVersion);

    private static async Task<object> Name(SqliteSupportSession session, SupportDatabase database) =>
        (await session.RunSqlAsync(database, "SELECT Name FROM Items", CancellationToken.None)).Rows[0][0];

    [Fact]
    public async Task Lists_tables_and_reads_their_columns()
    {
        await using var session = Open();

        // The main and code table files exist, and missing.db does not.
        Assert.Equal([true, true, false], session.Databases.Select(d => d.Exists));
        Assert.Equal(["Items"], await session.GetTablesAsync(SupportDatabase.Main));
        var table = await session.GetTableAsync(SupportDatabase.Main, "Items");
        Assert.Null(table.RowIdAlias);
        Assert.True(table.CanEdit);
        Assert.Equal(["Id"], table.KeyColumns.Select(c => c.Name));
        Assert.False(table.Columns[1].IsNullable);
    }

    [Fact]
    public async Task A_query_leaves_nothing_pending_and_an_update_is_kept_until_saved_or_discarded()
    {
        await using var session = Open();

        await Name(session, SupportDatabase.Main);
        Assert.False(session.HasPendingChanges);

        // The update reports one affected row and stays pending. Discarding brings Milk back.
        var update = await session.RunSqlAsync(SupportDatabase.Main, "UPDATE Items SET Name = 'Bread'", CancellationToken.None);
        Assert.Equal(1, update.AffectedRows);
        Assert.True(session.HasPendingChanges);
        await session.DiscardAllAsync();
        Assert.Equal("Milk", await Name(session, SupportDatabase.Main));

        await session.RunSqlAsync(SupportDatabase.Main, "UPDATE Items SET Name = 'Bread'", CancellationToken.None);
        var saved = await session.SaveAllAsync();
        Assert.True(saved.Succeeded);
        // Only the main database had changes, so only it is committed.
        Assert.Equal([SupportDatabase.Main], saved.Committed);
        await using var reopened = Open();
        Assert.Equal("Bread", await Name(reopened, SupportDatabase.Main));
    }

    [Fact]
    public async Task A_replaced_code_table_is_not_committed_but_earlier_databases_are()
    {
        await using var session = Open();
        await session.RunSqlAsync(SupportDatabase.Main, "DELETE FROM Items", CancellationToken.None);
        await session.RunSqlAsync(SupportDatabase.CodeTable, "DELETE FROM Items", CancellationToken.None);

        // Bumping the version after the edits makes the code table count as replaced. Its delete
        // stays pending, while the main delete, saved first, is committed.
        _codeTableVersion++;
        var saved = await session.SaveAllAsync();

        Assert.False(saved.Succeeded);
        Assert.Equal([SupportDatabase.Main], saved.Committed);
        Assert.Equal([SupportDatabase.CodeTable], saved.Pending);
    }

    [Fact]
    public async Task Results_stop_at_the_row_limit()
    {
        await using var session = Open();

        // The recursive query adds its last row when i equals MaxRows, so it yields MaxRows + 1
        // rows. The result must therefore be cut by one row and flagged as truncated.
        var result = await session.RunSqlAsync(SupportDatabase.Main,
            $"WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i <= {SqliteSupportSession.MaxRows}) SELECT i FROM n",
            CancellationToken.None);

        Assert.True(result.Truncated);
        Assert.Equal(SqliteSupportSession.MaxRows, result.Rows.Count);
    }

    public void Dispose() => Directory.Delete(_dir, true);
}
