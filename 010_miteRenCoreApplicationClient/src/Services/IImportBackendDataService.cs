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

    Task<Result<bool>> StartSync(int chunkSize = 262144);
    Task<bool> CancelSync();
    Task StopSync();
    bool AllowOffline();
    /// <summary>
    /// Records a failure raised outside the sync so it is reported with sync errors.
    /// </summary>
    Task SetExternalException(Exception exception);
}
