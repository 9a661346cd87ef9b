/*
 * An endpoint URL, defaulting to a local HTTPS port, plus a header map for RPC calls.
 */
namespace miteRen.Common.Models.Grpc
{
    public class RpcBase : IRpcBase
    {
        public string Url { get; set; } = "https://localhost:7215";

        public Dictionary<string, string> Headers { get; set; } = [];
    }
}
