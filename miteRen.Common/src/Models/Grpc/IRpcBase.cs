namespace miteRen.Common.Models.Grpc
{
    /// <summary>
    /// Remote call settings: the server URL and the request headers.
    /// </summary>
    public interface IRpcBase
    {
        string Url { get; set; }

        Dictionary<string, string> Headers { get; set; }
    }
}
