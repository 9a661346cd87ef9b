/*
 * Talks to a POS terminal over one TCP connection. InitTerminal must run first: it drops any
 * previous client, stores the address and names, and connects a new client with Nagle disabled.
 * Send, SendACK, SendNAK and Read then share that client, and text is encoded as ISO-8859-2 in
 * both directions. Failures are not thrown; they are kept in lastErrorMessage and reflected in the
 * return value. Close releases the client, and TryConnection probes an address with a separate,
 * short-lived client.
 */
using System.Net.Sockets;
using System.Text;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Interfaces;
#nullable enable
namespace miteRen.Device.Common.Services;

public class NetworkPosTerminal : IPosTerminal
{
    private string? terminalId;
    private string? terminalName;
    protected string? lastErrorMessage;

    private string Ip { get; set; }
    private int Port { get; set; }
    /// <summary>
    /// Null until InitTerminal or TryConnection sets it; IsTerminalConnected only probes while it
    /// is still null.
    /// </summary>
    private bool? terminalConnected;
    private TcpClient? Client;
    /// <summary>
    /// Code page 28592 is ISO-8859-2, used both to encode outgoing messages and to decode replies.
    /// </summary>
    private static readonly Encoding LatinCE = Encoding.GetEncoding(28592);
    private readonly CommonLocalizer Loc;

    public NetworkPosTerminal(CommonLocalizer loc)
    {
        lastErrorMessage = "";
        terminalId = string.Empty;
        terminalName = string.Empty;
        this.Ip = string.Empty;
        Loc = loc;
    }

    public string? LastErrorMessage => lastErrorMessage;
    public string? TerminalName => terminalName;
    public string? TerminalId => terminalId;

    public async Task<bool> IsTerminalConnected()
    {
        // Once a result exists it is returned without probing again, so a connection lost later is
        // not seen here.
        if (terminalConnected == null)
        {
            await TryConnection(Ip, Port);
        }

        return terminalConnected.GetValueOrDefault();
    }

    /// <summary>
    /// Writes the message and, unless receive is false, collects the reply. Returns Error when
    /// there is no connection or on any exception, Busy when no bytes arrive, and otherwise Success
    /// with the decoded text.
    /// </summary>
    public async Task<(POSTerminalResponseType, string?)> Send(string message, CancellationToken cancellationToken = default, bool receive = true)
    {
        try
        {
            if (Client == null || !Client.Connected)
            {
                lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                return (POSTerminalResponseType.Error, lastErrorMessage);
            }
            lastErrorMessage = string.Empty;
            var stream = Client.GetStream();
            var data = LatinCE.GetBytes(message);
            // Send data
            await stream.WriteAsync(data, cancellationToken);

            if (!receive)
            {
                return (POSTerminalResponseType.Success, string.Empty);
            }

            var buffer = new byte[1024];
            var response = new List<byte>();

            var retries = 0;
            // The loop ends only after five empty polls in a row, 100 ms apart. So it waits about
            // 500 ms after the last chunk, and gives up after about 500 ms when no reply comes at
            // all.
            while (stream.DataAvailable || retries < 5) // Allow max 5 retries
            {
                if (stream.DataAvailable)
                {
                    var bytesRead = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken);
                    // Zero bytes means the peer closed the connection.
                    if (bytesRead == 0) break;

                    response.AddRange(buffer.AsSpan(0, bytesRead).ToArray());
                    retries = 0; // Reset retry counter when data is received

                }
                else
                {
                    retries++;
                    await Task.Delay(100, cancellationToken); // Wait and check again
                }
            }

            if (response.Count == 0)
            {
                lastErrorMessage = Loc.GetPOSTerminalTerminalBusy(TerminalName);
                return (POSTerminalResponseType.Busy, lastErrorMessage);
            }
            return (POSTerminalResponseType.Success, LatinCE.GetString(response.ToArray()));
        }
        catch (Exception ex)
        {
            // The full exception text, stack trace included, becomes both the stored error and the
            // returned text.
            lastErrorMessage = ex.ToString();
            return (POSTerminalResponseType.Error, lastErrorMessage);
        }
    }

    /// <summary>
    /// Writes a single byte. Failures go to lastErrorMessage instead of being thrown, and the
    /// caller gets no success flag.
    /// </summary>
    private async Task SendControlChar(byte controlChar, CancellationToken cancellationToken)
    {
        try
        {
            lastErrorMessage = "";
            if (Client == null || !Client.Connected)
            {
                lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                return;
            }
            byte[] data = [controlChar];
            var stream = Client.GetStream();

            // Send data
            await stream.WriteAsync(data, cancellationToken);
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.ToString();
        }
    }

    public Task SendACK(CancellationToken cancellationToken = default) => SendControlChar((byte)PosCustomCharCommandsEnum.ACK, cancellationToken);

    public Task SendNAK(CancellationToken cancellationToken = default) => SendControlChar((byte)PosCustomCharCommandsEnum.NAK, cancellationToken);

    /// <summary>
    /// Unlike Send, this waits 50 ms once and then reads only what is already buffered. Bytes that
    /// arrive later are left for another call, and any failure returns an empty string.
    /// </summary>
    public async Task<string?> Read(CancellationToken cancellationToken = default)
    {
        try
        {
            if (Client == null)
            {
                // With no client, the localized message itself is returned, not an empty string.
                return Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
            }

            try
            {
                if (Client == null || !IsSocketConnected(Client.Client))
                {
                    lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                    return string.Empty;
                }

                var stream = Client.GetStream();
                if (stream == null || !stream.CanRead || !Client.Connected)
                    return string.Empty; ;

                var buffer = new byte[1024];
                var response = new List<byte>();

                await Task.Delay(50, cancellationToken);

                while (stream.DataAvailable)
                {
                    var bytesRead = await stream.ReadAsync(buffer, cancellationToken);
                    if (bytesRead == 0) break; // Connection closed

                    response.AddRange(buffer.Take(bytesRead));
                }

                return LatinCE.GetString(response.ToArray());
            }
            catch (Exception ex)
            {
                lastErrorMessage = ex.Message;
                return string.Empty;
            }
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns an empty string on success. Otherwise it returns the localized failure text, with
    /// the exception message added when connecting throws, and also stores that text in
    /// lastErrorMessage.
    /// </summary>
    public async Task<string> InitTerminal(string ip, int port, string name, string id, CancellationToken cancellationToken = default)
    {
        try
        {
            // InternalClose nulls Client, so the check below always builds a new TcpClient.
            InternalClose();

            this.Ip = ip;
            this.Port = port;
            terminalName = name;
            terminalId = id;
            if (Client == null)
            {
                Client = new TcpClient
                {
                    NoDelay = true
                };
            }
            await Client.ConnectAsync(Ip, Port, cancellationToken);
            if (Client.Connected)
            {
                terminalConnected = true;
            }

            if (!Client.Connected)
            {
                terminalConnected = false;
                lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                return lastErrorMessage;
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            return lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName) + " " + ex.Message;
        }
    }

    /// <summary>
    /// If Poll reports the socket readable while no bytes are available, the peer has closed it.
    /// Any exception also counts as disconnected.
    /// </summary>
    private static bool IsSocketConnected(Socket socket)
    {
        try
        {
            return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Connects and closes a separate client only to record whether the address is reachable,
    /// leaving Client untouched. If the connect throws, the exception leaves this method and
    /// terminalConnected keeps its old value.
    /// </summary>
    public async Task TryConnection(string ip, int port)
    {
        var client = new TcpClient
        {
            NoDelay = true
        };

        await client.ConnectAsync(ip, port);

        if (client.Connected)
        {
            terminalConnected = true;
        }
        if (!client.Connected)
        {
            terminalConnected = false;
        }
        client.Close();
    }

    public void Close()
    {
        InternalClose();
    }

    /// <summary>
    /// Client is set to null after disposing, so later calls treat it as disconnected and
    /// InitTerminal creates a new one.
    /// </summary>
    private void InternalClose()
    {
        if (Client != null)
        {
            if (Client.Connected)
            {
                Client.Close();
            }
            Client.Dispose();
            Client = null;
        }
    }
}
