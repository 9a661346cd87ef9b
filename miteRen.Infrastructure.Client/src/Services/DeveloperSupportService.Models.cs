/*
 * Immutable records describe support databases, table schemas, rows, query results and save
 * outcomes. SupportTable derives from its column list whether its rows can be edited and which
 * columns form the key.
 */
using Microsoft.Data.Sqlite;

using System.Collections.ObjectModel;
using System.Data;

namespace miteRen.Infrastructure.Client.Services;

public sealed record SupportDatabaseInfo(SupportDatabase Id, string Path, bool Exists, bool Pending);

public sealed record SupportColumn(
    string Name,
    string Type,
    bool IsNullable,
    int PrimaryKeyOrder,
    bool IsGenerated);

public sealed record SupportTable(
    string Name,
    bool IsView,
    bool IsVirtual,
    string? RowIdAlias,
    IReadOnlyList<SupportColumn> Columns)
{
    public bool HasRowId => RowIdAlias is not null;

    /// <summary>
    /// A view or virtual table is never editable, even if it has key columns; otherwise rows need a
    /// rowid alias or at least one primary key column.
    /// </summary>
    public bool CanEdit => !IsView && !IsVirtual && (HasRowId || Columns.Any(c => c.PrimaryKeyOrder > 0));

    public IReadOnlyList<SupportColumn> KeyColumns
    {
        get
        {
            List<SupportColumn> columns = [];
            // Columns with PrimaryKeyOrder 0 are left out, and the rest are sorted by it. For
            // example, orders 2 and 1 yield the order-1 column first. Each get builds a new list.
            columns.AddRange(Columns.Where(c => c.PrimaryKeyOrder > 0).OrderBy(c => c.PrimaryKeyOrder));
            return new ReadOnlyCollection<SupportColumn>(columns);
        }
    }
}

public sealed record SupportRow(object[] Key, object[] Values);

public sealed record SupportResult(
    IReadOnlyList<string> Columns,
    IReadOnlyList<object[]> Rows,
    int AffectedRows,
    bool Truncated);

public sealed record SupportSaveResult(
    IReadOnlyList<SupportDatabase> Committed,
    IReadOnlyList<SupportDatabase> Pending,
    string? Error)
{
    /// <summary>
    /// Success depends only on Error being null, whatever Pending holds.
    /// </summary>
    public bool Succeeded => Error is null;
}
