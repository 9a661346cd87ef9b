using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Services;

/// <summary>
/// Imports backend data and exposes the sync state.
/// </summary>
public interface IImportBackendDataService
{
    /// <summary>
    /// Syncing stays true while a run is in progress.
    /// </summary>
    bool Syncing { get; }
    List<ErrorDescription> Errors { get; }
    string? CurrentExceptionName { get; }
    string? CurrentExceptionMessage { get; }
    List<ServerSyncExceptionDto> ServerSyncErrorMessages { get; }
    Result<bool> SyncResult { get; }

    /// <summary>
    /// Raised when a sync starts.
    /// </summary>
    event EventHandler? SyncStarted;

    Task<Result<bool>> StartSync(int chunkSize = 262144);
    Task<bool> CancelSync();
    Task StopSync();
    bool AllowOffline();
    /// <summary>
    /// Forgets the errors of an earlier sync, so a retry starts clean.
    /// </summary>
    void ClearErrors();
    /// <summary>
    /// Records a failure raised outside the sync so it is reported with sync errors.
    /// </summary>
    Task SetExternalException(Exception exception);
}
