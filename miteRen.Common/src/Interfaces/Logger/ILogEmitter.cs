using miteRen.Common.DTOs;

namespace miteRen.Common.Interfaces.Logger;

/// <summary>
/// Sends a batch of stored log entries to the back end.
/// </summary>
public interface ILogEmitter
{
    /// <summary>
    /// True when the back end accepted the batch.
    /// </summary>
    Task<bool> EmitLogs(AdminServiceLogDto Log);
}
