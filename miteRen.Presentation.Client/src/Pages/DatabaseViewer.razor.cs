/*
 * Serves a support page that lets a user browse, query and edit the raw SQLite databases, and
 * decide whether to save or discard changes on exit. Entry is single-use: the page only works if
 * Access.Consume succeeds, and it then creates one SqliteSupportSession over the main, code-table
 * and log database files. Perform is the common wrapper for session work: it lets one action run
 * at a time through _busy and turns exceptions into _error for display. While the session reports
 * pending changes, a navigation guard and Exit both raise the exit prompt, which leads to Stay,
 * DiscardAndExit or SaveAndExit. Leave is the only path that sets _allowNavigation, revokes access
 * and redirects.
 */
using miteRen.Common.Interfaces.Logger;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Globalization;

namespace miteRen.Presentation.Client.Pages;

/// <content>Support page: raw SQLite viewing, editing, and save policy.</content>
[Route("/support/database")]
public partial class DatabaseViewer : ComponentBase, IAsyncDisposable
{
    private SqliteSupportSession? _session;
    private IDisposable? _navigationGuard;
    private IReadOnlyList<string> _tables = Array.Empty<string>();
    private SupportDatabase? _selectedDatabase;
    private SupportTable? _selectedTable;
    private SupportResult? _result;
    private string _sql = string.Empty;
    private string _savePassword = string.Empty;
    private string? _error;
    private bool _exitRequested;
    private bool _allowNavigation;
    private bool _busy;
    private CancellationTokenSource? _runCancellation;

    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Inject]
    private SupportDatabaseAccess Access { get; set; }

    [Inject]
    private ICodeTableFileGeneration CodeTableFileGeneration { get; set; }

    [Inject]
    private ICodeTableCacheService CodeTableCache { get; set; }

    [Inject]
    private ILogPathProvider LogPaths { get; set; }

    [Inject]
    private IPosAppDataStoragePathProvider StoragePaths { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; }

    /// <summary>
    /// Creates the page session and opens the first available SQLite database.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // If access cannot be consumed, the page redirects before creating a session, so _session
        // stays null and the later handlers rely on their null checks.
        if (!Access.Consume())
        {
            Navigation.NavigateTo("/register", false, false);
            return;
        }

        _session = new SqliteSupportSession(
            StoragePaths.GetMainDBFilePath(),
            StoragePaths.GetCodeTableDbFilePath(),
            LogPaths.GetDbFilePath(),
            () => CodeTableFileGeneration.Version);
        // The guard is registered before any database is loaded, but it blocks navigation only
        // while the session reports pending changes.
        _navigationGuard = Navigation.RegisterLocationChangingHandler(OnLocationChanging);
        // Only the first database whose file exists is opened. If none exists, _selectedDatabase
        // stays null and RunSql returns without doing anything.
        var available = _session.Databases.FirstOrDefault(d => d.Exists);
        if (available is not null)
        {
            await SelectDatabase(available.Id);
        }
    }

    private ValueTask OnLocationChanging(LocationChangingContext context)
    {
        // Leave sets _allowNavigation so that its own redirect passes this guard. Any other
        // navigation blocked here raises the exit prompt instead, and the re-render is queued
        // through the dispatcher without being awaited.
        if (!_allowNavigation && (_session?.HasPendingChanges ?? false))
        {
            context.PreventNavigation();
            _exitRequested = true;
            _ = InvokeAsync(StateHasChanged);
        }

        return ValueTask.CompletedTask;
    }

    private string DatabaseName(SupportDatabase database) => database switch
    {
        SupportDatabase.Main => Loc.GetDatabaseViewerMain(),
        SupportDatabase.CodeTable => Loc.GetDatabaseViewerCodeTable(),
        _ => Loc.GetDatabaseViewerLogs()
    };

    /// <summary>
    /// For example, null gives "NULL", a 16-byte array gives "BLOB (16 bytes)", and the double 1.5
    /// gives "1.5" whatever the UI culture is.
    /// </summary>
    private static string DisplayValue(object? value) => value switch
    {
        null => "NULL",
        byte[] blob => $"BLOB ({blob.Length} bytes)",
        IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? string.Empty
    };

    /// <summary>
    /// A call made while another action is still running is dropped, not queued. Cancellation is
    /// shown as a localized message, any other exception as its raw message, and the page always
    /// re-renders once the action ends.
    /// </summary>
    private async Task Perform(Func<Task> action)
    {
        if (_busy)
        {
            return;
        }

        _busy = true;
        _error = null;
        try
        {
            await action();
        }
        catch (OperationCanceledException)
        {
            _error = Loc.GetDatabaseViewerCancelled();
        }
        catch (Exception ex)
        {
            _error = ex.Message;
        }
        finally
        {
            _busy = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// The table selection and the last query result are cleared before loading, so nothing from
    /// the previously selected database is shown next to the new one.
    /// </summary>
    private Task SelectDatabase(SupportDatabase database) => Perform(async () =>
    {
        _selectedDatabase = database;
        _selectedTable = null;
        _result = null;
        _tables = await _session!.GetTablesAsync(database);
    });

    private Task SelectTable(string name) => Perform(async () =>
    {
        _selectedTable = await _session!.GetTableAsync(_selectedDatabase!.Value, name);
    });

    /// <summary>
    /// RunSql checks _busy itself because it must create its token source before Perform runs;
    /// without the check, a second call would replace the source of the run already in progress.
    /// </summary>
    private async Task RunSql()
    {
        if (_busy || _selectedDatabase is null)
        {
            return;
        }

        _runCancellation = new CancellationTokenSource();
        var cancellation = _runCancellation;
        // The page renders once with the new token source in place, before the query starts.
        await InvokeAsync(StateHasChanged);
        await Perform(async () =>
        {
            _result = await _session!.RunSqlAsync(_selectedDatabase.Value, _sql, cancellation.Token);
        });

        // The field is cleared only if it still holds this run's source, and the local copy is
        // disposed either way.
        if (ReferenceEquals(_runCancellation, cancellation))
        {
            _runCancellation = null;
        }

        cancellation.Dispose();
    }

    /// <summary>
    /// Does nothing when no query is running.
    /// </summary>
    private void CancelRun()
    {
        _runCancellation?.Cancel();
    }

    private void Exit()
    {
        if (_session?.HasPendingChanges ?? false)
        {
            _exitRequested = true;
            return;
        }

        Leave();
    }

    /// <summary>
    /// Closes the exit prompt and clears any password typed into it.
    /// </summary>
    private void Stay()
    {
        _exitRequested = false;
        _savePassword = string.Empty;
    }

    private Task DiscardAndExit() => Perform(async () =>
    {
        await _session!.DiscardAllAsync();
        Leave();
    });

    /// <summary>
    /// The password is checked before anything is written, and it is cleared as soon as it passes.
    /// A failed cache refresh after a code-table commit sets _error but does not stop the method,
    /// so the page stays open even though the save succeeded. On a partial failure with Committed =
    /// {Main} and Error "x", the message becomes the localized partial-save text, then the Main
    /// display name, then ". x".
    /// </summary>
    private Task SaveAndExit() => Perform(async () =>
    {
        if (!SupportPassword.IsValid(_savePassword))
        {
            _error = Loc.GetDatabaseViewerPasswordIncorrect();
            return;
        }

        _savePassword = string.Empty;
        var result = await _session!.SaveAllAsync();
        if (result.Committed.Contains(SupportDatabase.CodeTable) && !await CodeTableCache.RefreshAllAsync())
        {
            _error = Loc.GetDatabaseViewerCodeTableRefreshFailed();
        }

        if (!result.Succeeded)
        {
            _error = result.Committed.Count == 0
                ? result.Error
                : $"{Loc.GetDatabaseViewerPartialSave()} {string.Join(", ", result.Committed.Select(DatabaseName))}. {result.Error}";
            return;
        }

        if (_error is null)
        {
            Leave();
        }
    });

    private void Leave()
    {
        _allowNavigation = true;
        Access.Revoke();
        Navigation.NavigateTo("/register", false, false);
    }

    /// <summary>
    /// Releases data connections and invalidates database viewer access.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Cancels any running query, removes the navigation guard and revokes access before
        // disposing the session.
        _runCancellation?.Cancel();
        _runCancellation?.Dispose();
        _navigationGuard?.Dispose();
        Access.Revoke();
        if (_session is not null)
        {
            await _session.DisposeAsync();
        }
    }
}
