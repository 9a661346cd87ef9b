// Stand-in base for the TCP payment terminals (Bankart, Monri ePay): listens on 127.0.0.1 and runs
// one session per accepted connection.
using System.Net;
using System.Net.Sockets;

namespace TerminalStandIns;

public abstract class TcpTerminal
{
    private readonly TcpListener _listener;
    private CancellationTokenSource? _stop;
    private Task? _acceptLoop;

    protected TcpTerminal(int port) => _listener = new TcpListener(IPAddress.Loopback, port);

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>Milliseconds the "card" takes to be presented; a cancel sent meanwhile aborts the transaction.</summary>
    public int CardDelayMs { get; set; } = 1500;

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
            _ = Task.Run(async () =>
            {
                using (client)
                {
                    try { await Session(client.GetStream(), token); }
                    catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException) { }
                }
            });
        }
    }

    /// <summary>Serves one connection until the client closes it.</summary>
    protected abstract Task Session(NetworkStream stream, CancellationToken token);

    protected void Log(string text) => Console.WriteLine($"{GetType().Name} {DateTime.Now:HH:mm:ss.fff}: {text}");
}
