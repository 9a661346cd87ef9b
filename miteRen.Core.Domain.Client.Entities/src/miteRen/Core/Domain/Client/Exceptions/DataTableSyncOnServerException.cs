/*
 * Exception carrying a list of server sync errors, an optional server message and an IsFatal flag,
 * all unset by default.
 */
namespace miteRen.Core.Domain.Client.Exceptions;

public class DataTableSyncOnServerException : Exception
{
    public List<Common.DTOs.ServerSyncExceptionDto> ServerErrorMessages { get; set; } = new List<Common.DTOs.ServerSyncExceptionDto>();
    public string? ServerMessage { get; set; } = null;
    public bool IsFatal { get; set; } = false;
}
