/*
 * Rewrites the SQL text of every command this interceptor sees so that reference-table names
 * address the attached schema. Each of the six executing hooks (reader, non-query and scalar, in
 * sync and async form) calls the same Rewrite and then hands back the incoming result unchanged,
 * so the rewritten command still runs normally.
 */
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace miteRen.Infrastructure.Client.Persistence.App;

/// <summary>
/// The reference entities are mapped to tables named "_CodeTable.&lt;Table&gt;", which EF quotes as one
/// identifier; this rewrites each such name into the attached schema and table,
/// "_CodeTable"."&lt;Table&gt;", before the command runs.
/// </summary>
public class CodeTableCommandInterceptor : DbCommandInterceptor
{
    /// <summary>
    /// Only the opening quote, the alias and the dot are swapped, and the closing quote of the
    /// original identifier is kept. With alias A, the name "A.Units" becomes "A"."Units".
    /// </summary>
    private const string AliasedName = "\"" + PosDbContext.CodeTableAlias + ".";
    private const string SchemaAndTable = "\"" + PosDbContext.CodeTableAlias + "\".\"";

    private static void Rewrite(DbCommand command)
    {
        // The match is ordinal and case-sensitive. Commands that lack the alias are left
        // untouched, and every occurrence in the text is replaced.
        if (command.CommandText.Contains(AliasedName, StringComparison.Ordinal))
        {
            command.CommandText = command.CommandText.Replace(AliasedName, SchemaAndTable, StringComparison.Ordinal);
        }
    }

    public override InterceptionResult<DbDataReader> ReaderExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result)
    {
        Rewrite(command);
        // Returning result unchanged suppresses nothing, so EF goes on to execute the command with
        // its rewritten text.
        return result;
    }

    /// <summary>
    /// The rewrite does no I/O, so the async hooks finish synchronously through
    /// ValueTask.FromResult and ignore the cancellation token.
    /// </summary>
    public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
    {
        Rewrite(command);
        return ValueTask.FromResult(result);
    }

    public override InterceptionResult<int> NonQueryExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<int> result)
    {
        Rewrite(command);
        return result;
    }

    public override ValueTask<InterceptionResult<int>> NonQueryExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        Rewrite(command);
        return ValueTask.FromResult(result);
    }

    public override InterceptionResult<object> ScalarExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<object> result)
    {
        Rewrite(command);
        return result;
    }

    public override ValueTask<InterceptionResult<object>> ScalarExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<object> result, CancellationToken cancellationToken = default)
    {
        Rewrite(command);
        return ValueTask.FromResult(result);
    }
}
