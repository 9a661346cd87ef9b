// Stand-in for a network ESC/POS receipt printer (raw TCP, port 9100 by default).
// Every byte received on any connection is appended, unchanged, to one file, so a printed receipt
// can be read back.
using System.Net;
using System.Net.Sockets;

namespace PrinterStandIn;

public sealed class NetworkPrinter
{
    private readonly TcpListener _listener;
    private readonly string _outputPath;
    private readonly object _fileLock = new();
    private CancellationTokenSource? _stop;
    private Task? _acceptLoop;

    public NetworkPrinter(int port, string outputPath)
    {
        // Unlike a network printer, which is reachable from other machines, this listens on the
        // loopback address only. It never writes back, so a client waiting for an ESC/POS status
        // reply gets none.
        _listener = new TcpListener(IPAddress.Loopback, port);
        _outputPath = outputPath;
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>Number of print jobs (connections) fully received so far.</summary>
    public int JobsReceived { get; private set; }

    public Task StartAsync()
    {
        _listener.Start();
        _stop = new CancellationTokenSource();
        _acceptLoop = AcceptLoop(_stop.Token);
        return Task.CompletedTask;
    }

    public void Stop()
    {
        _stop?.Cancel();
        _listener.Stop();
        try { _acceptLoop?.Wait(2000); } catch (AggregateException) { }
    }

    private async Task AcceptLoop(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(token); }
            catch (Exception) { return; }
            _ = Receive(client, token);
        }
    }

    private async Task Receive(TcpClient client, CancellationToken token)
    {
        using (client)
        {
            var job = new MemoryStream();
            var buffer = new byte[4096];
            var stream = client.GetStream();
            try
            {
                int read;
                while ((read = await stream.ReadAsync(buffer, token)) > 0)
                    job.Write(buffer, 0, read);
            }
            catch (Exception) { }
            lock (_fileLock)
            {
                using (var file = new FileStream(_outputPath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    job.WriteTo(file);
                JobsReceived++;
            }
            Console.WriteLine($"Printer: {job.Length} bytes received, saved to {_outputPath}");
        }
    }
}
