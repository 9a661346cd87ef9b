/*
 * Gives a support viewer raw SQL access to three local SQLite files: main, code table and logs.
 * Open creates one connection per database on first use and keeps it until DisposeAsync.
 * RunSqlAsync keeps at most one transaction per database in _pending, and QueryAsync runs inside
 * that transaction, so schema reads see uncommitted changes. Nothing reaches disk until
 * SaveAllAsync commits. DiscardAllAsync and DisposeAsync roll everything back.
 */
using Microsoft.Data.Sqlite;

namespace miteRen.Infrastructure.Client.Services;

/// <summary>
/// Support viewer session over the local SQLite databases. Statements run inside one open
/// transaction per database, so changes stay pending until SaveAllAsync commits them or
/// DiscardAllAsync rolls them back.
/// </summary>
public sealed class SqliteSupportSession : IAsyncDisposable
{
    /// <summary>
    /// Rows read from one result before it is marked truncated.
    /// </summary>
    public const int MaxRows = 1000;

    /// <summary>
    /// The key set is fixed at these three databases, and Databases reports them in this
    /// dictionary's order.
    /// </summary>
    private readonly Dictionary<SupportDatabase, string> _paths;
    /// <summary>
    /// Connections are opened by Open and disposed only in DisposeAsync.
    /// </summary>
    private readonly Dictionary<SupportDatabase, SqliteConnection> _connections = [];
    /// <summary>
    /// An entry here means uncommitted work, because RunSqlAsync removes a transaction it started
    /// if the statement changed nothing.
    /// </summary>
    private readonly Dictionary<SupportDatabase, SqliteTransaction> _pending = [];
    private readonly Func<long> _codeTableVersion;
    /// <summary>
    /// Holds the value of _codeTableVersion taken when the code table connection was opened, and
    /// SaveAllAsync compares against it.
    /// </summary>
    private long? _openedCodeTableVersion;

    public SqliteSupportSession(string mainPath, string codeTablePath, string logPath, Func<long> codeTableVersion)
    {
        _paths = new()
        {
            [SupportDatabase.Main] = mainPath,
            [SupportDatabase.CodeTable] = codeTablePath,
            [SupportDatabase.Logs] = logPath,
        };
        _codeTableVersion = codeTableVersion;
    }

    /// <summary>
    /// File.Exists is checked on every read, so a database whose file is missing is still listed,
    /// with the flag false.
    /// </summary>
    public IReadOnlyList<SupportDatabaseInfo> Databases =>
        _paths.Select(p => new SupportDatabaseInfo(p.Key, p.Value, File.Exists(p.Value), _pending.ContainsKey(p.Key))).ToList();

    public bool HasPendingChanges => _pending.Count > 0;

    public async Task<IReadOnlyList<string>> GetTablesAsync(SupportDatabase database)
    {
        // Indexes and triggers in sqlite_master are left out, and views are included.
        var rows = await QueryAsync(database, "SELECT name FROM sqlite_master WHERE type IN ('table', 'view') ORDER BY name", []);
        return rows.Select(r => (string)r[0]).ToList();
    }

    public async Task<SupportTable> GetTableAsync(SupportDatabase database, string name)
    {
        // The wr column is 1 for WITHOUT ROWID tables. Only the main schema is searched, and no
        // row means the name is unknown.
        var list = await QueryAsync(database, "SELECT type, wr FROM pragma_table_list WHERE schema = 'main' AND name = $name", [("$name", name)]);
        if (list.Count == 0)
        {
            throw new InvalidOperationException($"Table '{name}' not found.");
        }

        var type = (string)list[0][0];
        var withoutRowId = (long)list[0][1] == 1;
        // pk is the column's 1-based position in the primary key, or 0. A hidden value of 2 or 3
        // marks a generated column.
        var columns = (await QueryAsync(database, "SELECT name, type, \"notnull\", pk, hidden FROM pragma_table_xinfo($name) ORDER BY cid", [("$name", name)]))
            .Select(r => new SupportColumn((string)r[0], (string)r[1], (long)r[2] == 0, (int)(long)r[3], (long)r[4] is 2 or 3))
            .ToList();
        var isView = type == "view";
        var isVirtual = type == "virtual";
        string? rowIdAlias = null;
        if (!isView && !isVirtual && !withoutRowId)
        {
            // A single INTEGER primary key column is the rowid itself; otherwise the hidden rowid is used.
            var keys = columns.Where(c => c.PrimaryKeyOrder > 0).ToList();
            // For example, "id INTEGER PRIMARY KEY" yields "id", while "id INT PRIMARY KEY" or a
            // two-column key yields "rowid", because the type must equal INTEGER, ignoring case.
            rowIdAlias = keys.Count == 1 && string.Equals(keys[0].Type, "INTEGER", StringComparison.OrdinalIgnoreCase) ? keys[0].Name : "rowid";
        }

        return new SupportTable(name, isView, isVirtual, rowIdAlias, columns);
    }

    /// <summary>
    /// Runs the statement in the database's (deferred) transaction, so a read takes no write lock.
    /// A statement that changes no data and no schema leaves no pending transaction behind.
    /// </summary>
    public Task<SupportResult> RunSqlAsync(SupportDatabase database, string sql, CancellationToken cancellationToken) => Task.Run(() =>
    {
        var connection = Open(database);
        var wasPending = _pending.TryGetValue(database, out var transaction);
        // Reuses the database's pending transaction, or starts a deferred one. It is registered
        // before the statement runs so that the finally block can decide whether to keep it.
        transaction ??= connection.BeginTransaction(deferred: true);
        _pending[database] = transaction;
        // Snapshot of total_changes and schema_version, so any data or schema change can be
        // detected afterwards.
        var before = ChangeMark(connection, transaction);
        try
        {
            using var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            var columns = new List<string>();
            var rows = new List<object[]>();
            var truncated = false;
            int affected;
            using (var reader = command.ExecuteReader())
            {
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    columns.Add(reader.GetName(i));
                }

                // Cancellation is checked once per row. With 1500 rows, 1000 are kept, the 1001st
                // read sets truncated and the rest are never read.
                while (reader.Read())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (rows.Count == MaxRows)
                    {
                        truncated = true;
                        break;
                    }

                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // DBNull becomes null, so callers never see DBNull.
                    rows.Add(values.Select(v => v is DBNull ? null! : v).ToArray());
                }

                // RecordsAffected is -1 for a plain SELECT, so it is clamped to 0.
                affected = Math.Max(reader.RecordsAffected, 0);
            }

            return new SupportResult(columns, rows, affected, truncated);
        }
        finally
        {
            // Runs even when the statement throws. Only a transaction started by this call is
            // dropped, and only when both counters are unchanged: a SELECT is rolled back, while
            // an UPDATE of 3 rows raises total_changes by 3 and stays pending.
            if (!wasPending && ChangeMark(connection, transaction) == before)
            {
                transaction.Rollback();
                transaction.Dispose();
                _pending.Remove(database);
            }
        }
    }, cancellationToken);

    /// <summary>
    /// Commits pending databases in order and stops at the first failure; the code table is not
    /// committed once its file was replaced since this session opened it.
    /// </summary>
    public Task<SupportSaveResult> SaveAllAsync() => Task.Run(() =>
    {
        var committed = new List<SupportDatabase>();
        string? error = null;
        // Keys are copied to a list because the loop removes entries, and they are taken in the
        // enum's sort order.
        foreach (var database in _pending.Keys.Order().ToList())
        {
            try
            {
                // Raises an error through the catch below, so the code table and everything after
                // it stay uncommitted.
                if (database == SupportDatabase.CodeTable && _openedCodeTableVersion != _codeTableVersion())
                {
                    throw new InvalidOperationException("The code table file was replaced while it was open.");
                }

                // The entry is removed only after Commit succeeds, so a failed commit leaves the
                // transaction pending.
                _pending[database].Commit();
                _pending[database].Dispose();
                _pending.Remove(database);
                committed.Add(database);
            }
            catch (Exception ex)
            {
                // Only the first failure is reported. Later databases are not attempted and appear
                // in the pending list of the result.
                error = ex.Message;
                break;
            }
        }

        return new SupportSaveResult(committed, _pending.Keys.Order().ToList(), error);
    });

    public Task DiscardAllAsync()
    {
        foreach (var transaction in _pending.Values)
        {
            transaction.Rollback();
            transaction.Dispose();
        }

        _pending.Clear();
        return Task.CompletedTask;
    }

    public async ValueTask DisposeAsync()
    {
        // Transactions are rolled back before their connections are disposed.
        await DiscardAllAsync();
        foreach (var connection in _connections.Values)
        {
            await connection.DisposeAsync();
        }

        _connections.Clear();
    }

    private SqliteConnection Open(SupportDatabase database)
    {
        if (!_connections.TryGetValue(database, out var connection))
        {
            // ReadWrite: a missing file is reported, not created.
            connection = new SqliteConnection($"Data Source={_paths[database]};Mode=ReadWrite;Pooling=false");
            connection.Open();
            _connections[database] = connection;
            if (database == SupportDatabase.CodeTable)
            {
                // Read only when the connection is first opened, so the value stays fixed for the
                // rest of the session.
                _openedCodeTableVersion = _codeTableVersion();
            }
        }

        return connection;
    }

    private (long Changes, long Schema) ChangeMark(SqliteConnection connection, SqliteTransaction transaction)
    {
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        // total_changes counts rows changed on this connection, and schema_version rises on any
        // schema change.
        command.CommandText = "SELECT total_changes(), schema_version FROM pragma_schema_version";
        using var reader = command.ExecuteReader();
        reader.Read();
        return (reader.GetInt64(0), reader.GetInt64(1));
    }

    private Task<List<object[]>> QueryAsync(SupportDatabase database, string sql, (string Name, object Value)[] parameters) => Task.Run(() =>
    {
        var connection = Open(database);
        using var command = connection.CreateCommand();
        // Null when nothing is pending. Microsoft.Data.Sqlite requires the connection's open
        // transaction to be set here, otherwise the command fails.
        command.Transaction = _pending.GetValueOrDefault(database);
        command.CommandText = sql;
        foreach (var (name, value) in parameters)
        {
            command.Parameters.AddWithValue(name, value);
        }

        var rows = new List<object[]>();
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var values = new object[reader.FieldCount];
            reader.GetValues(values);
            // Values are stored as read, so DBNull is left as is, unlike in RunSqlAsync.
            rows.Add(values);
        }

        return rows;
    });
}
