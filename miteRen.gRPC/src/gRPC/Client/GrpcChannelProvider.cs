/*
 * Keeps one cached gRPC channel and builds a new one only when none exists yet or the requested
 * URL differs from the last one, so alternating URLs rebuild it every time.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Grpc.Net.Client;

namespace miteRen.gRPC.Client;

public class GrpcChannelProvider
{
    private GrpcChannel channel = null;
    private string LastUrl { get; set; } = null;

    public GrpcChannel GetChannel(string url)
    {
        // A null LastUrl gives null != true, so the first call builds a channel; calls with "a",
        // "a", "b" build two channels.
        if (channel == null || LastUrl?.Equals(url) != true)
        {
            SocketsHttpHandler httpHandler = new() {
                EnableMultipleHttp2Connections = true,
                KeepAlivePingPolicy = HttpKeepAlivePingPolicy.Always,
                SslOptions = new()
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None,
                }
            };
			channel = GrpcChannel.ForAddress(url, new GrpcChannelOptions { HttpHandler = httpHandler });
            LastUrl = url;
        }
        return channel;
    }
}
