namespace miteRen.Common.DTOs;

/// <summary>
/// One error the server reports while synchronising a data table; FatalError stops the import.
/// </summary>
public class ServerSyncExceptionDto
{
    public string ErrorMessage { get; set; } = string.Empty;
    public string ErrorSource { get; set; } = string.Empty;
    public bool FatalError { get; set; }
}
