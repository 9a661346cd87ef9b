namespace miteRen.Common.DTOs
{
    /// <summary>
    /// One error the server reported while syncing a data table: the message, where it arose
    /// and whether it is fatal.
    /// </summary>
    public class ServerSyncExceptionDto
    {
        public string ErrorMessage { get; set; } = string.Empty;
        public string ErrorSource { get; set; } = string.Empty;
        public bool FatalError { get; set; }
    }
}
