// Stand-in for the mail server the client sends e-mail through: an SMTP server on 127.0.0.1 (the
// served SmtpServer package) that accepts every sender and recipient and saves each message it
// receives, as sent, to a folder as <time>-<id>.eml.
using System.Buffers;
using System.Net;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SmtpStandIn;

public sealed class SmtpStandInServer(int port, string folder)
{
    private SmtpServer.SmtpServer? server;
    private Task? running;

    public int Port { get; } = port;
    public string Folder { get; } = folder;

    /// <summary>Starts listening; returns once the port is open.</summary>
    public async Task StartAsync()
    {
        Directory.CreateDirectory(Folder);
        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, Port)))
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new FolderStore(Folder));
        server = new SmtpServer.SmtpServer(options, services);
        running = server.StartAsync(CancellationToken.None);
        // The server opens its listener in the background: wait until it takes connections.
        for (var i = 0; i < 100; i++)
        {
            try
            {
                using var probe = new System.Net.Sockets.TcpClient();
                await probe.ConnectAsync(IPAddress.Loopback, Port);
                return;
            }
            catch (System.Net.Sockets.SocketException) { await Task.Delay(50); }
        }
        throw new InvalidOperationException($"The SMTP stand-in did not open port {Port}.");
    }

    public void Stop()
    {
        server?.Shutdown();
        try { running?.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
    }

    private sealed class FolderStore(string folder) : MessageStore
    {
        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            var file = Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml");
            await using var stream = File.Create(file);
            foreach (var segment in buffer)
                await stream.WriteAsync(segment, cancellationToken);
            return SmtpResponse.Ok;
        }
    }
}
