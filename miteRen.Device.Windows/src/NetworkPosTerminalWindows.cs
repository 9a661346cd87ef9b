/*
 * Keeps one TCP connection to a POS terminal. InitTerminal opens it, and Send, Read, SendACK and
 * SendNAK reuse it until Close or the next InitTerminal replaces it. Text is encoded and decoded
 * as ISO-8859-2 in both directions. Send writes a message and can collect the reply, Read drains
 * what has already arrived, and the ACK/NAK helpers write a single control byte. These methods do
 * not throw; they return an Error or Busy result or an empty string and leave the text in
 * lastErrorMessage. IsTerminalConnected probes with a separate short-lived connection.
 */
using System.Net.Sockets;
using System.Text;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Enumerations;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Utilities;

namespace miteRen.Device.Windows;

public class NetworkPosTerminalWindows : IPosTerminal
{
    protected string lastErrorMessage;
    private string terminalId;
    private string terminalName;
    /// <summary>
    /// Three states: null means not probed yet, true or false is the result of the last
    /// InitTerminal or TryConnection.
    /// </summary>
    private bool? terminalConnected;
    private TcpClient? Client = null;
    private readonly CommonLocalizer Loc;
    /// <summary>
    /// Code page 28592 is ISO-8859-2. Requests and replies must use the same code page, or
    /// non-ASCII characters get garbled.
    /// </summary>
    private static readonly Encoding LatinCE = Encoding.GetEncoding(28592);

    public NetworkPosTerminalWindows(CommonLocalizer loc)
    {
        lastErrorMessage = "";
        terminalId = string.Empty;
        terminalName = string.Empty;
        terminalConnected = null;
        Ip = string.Empty;
        Client = null;
        Loc = loc;
    }

    private string Ip { get; set; }
    private int Port { get; set; }
    public string LastErrorMessage => lastErrorMessage;
    public string TerminalName => terminalName;
    public string TerminalId => terminalId;

    public async Task<bool> IsTerminalConnected()
    {
        // The probe runs only once. After that the cached flag is returned, even if the live
        // connection has dropped since.
        if (!terminalConnected.HasValue)
            await TryConnection(Ip, Port);

        return terminalConnected ?? false;
    }

    public async Task<(POSTerminalResponseType result, string message)> Send(string message, CancellationToken cancellationToken = default, bool receive = true)
    {
        try
        {
            // Send needs a successful InitTerminal first. Without one it reports the connection
            // error and writes nothing.
            if (Client == null || !Client.Connected)
            {
                lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                return (POSTerminalResponseType.Error, lastErrorMessage);
            }

            lastErrorMessage = string.Empty;
            NetworkStream stream = Client.GetStream();
            var mBytes = LatinCE.GetBytes(message);

            await stream.WriteAsync(mBytes, cancellationToken);
            
            // With receive false the call succeeds as soon as the bytes are written, and any reply
            // is left for Read.
            if (!receive)
            {
                return (POSTerminalResponseType.Success, string.Empty);
            }
            
            byte[] buffer = new byte[1024];
            List<byte> response = new();
            int retries = 0;

            // The reply is read in 1024-byte chunks until the line goes quiet. Each empty poll
            // waits 100 ms, and a chunk resets the counter, so the loop ends after about 500 ms of
            // silence. Example: a reply in two bursts 300 ms apart is joined into one string.
            while (stream.DataAvailable || retries < 5)
            {
                if (stream.DataAvailable)
                {
                    int bytesRead = await stream.ReadAsync(buffer.AsMemory(0, buffer.Length), cancellationToken);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    response.AddRange(buffer.AsSpan(0, bytesRead).ToArray());
                    retries = 0;
                }
                else
                {
                    retries++;
                    await Task.Delay(100, cancellationToken);
                }
            }

            // If nothing arrived within that window, the result is Busy rather than an error.
            if (response.Count == 0)
            {
                lastErrorMessage = Loc.GetPOSTerminalTerminalBusy(TerminalName);
                return (POSTerminalResponseType.Busy, lastErrorMessage);
            }

            return (POSTerminalResponseType.Success, LatinCE.GetString(response.ToArray()));
        }
        catch (Exception ex)
        {
            // Here the full exception text, including the stack trace, is stored, while Read
            // stores only ex.Message.
            lastErrorMessage = ex.ToString();
            return (POSTerminalResponseType.Error, lastErrorMessage);
        }
        finally
        {
        }
    }

    /// <summary>
    /// The caller gets no result. A missing connection or a write failure shows up only in
    /// lastErrorMessage.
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

            await Client.GetStream().WriteAsync(new byte[] {controlChar} , cancellationToken);
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.ToString();
        }
        finally
        {
           
        }
    }

    public Task SendACK(CancellationToken cancellationToken = default) => SendControlChar((byte)ControlCharacters.ACK, cancellationToken);

    public Task SendNAK(CancellationToken cancellationToken = default) => SendControlChar((byte)ControlCharacters.NAK, cancellationToken);

    public async Task<string> Read(CancellationToken cancellationToken = default)
    {
        try
        {
            // With no client this returns the localized message itself as the data, unlike the
            // empty string returned by the check just below.
            if (Client == null)
                return Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
           
            try
            {
                // The poll catches a connection the terminal has closed, which Client.Connected
                // alone would still report as open.
                if (Client == null || !IsSocketConnected(Client.Client))
                {
                    lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName);
                    return string.Empty;
                }
                    
                NetworkStream? stream = Client.GetStream();
                if (stream == null || !stream.CanRead || !Client.Connected) return string.Empty;
                byte[] buffer = new byte[1024];
                List<byte> response = new();
                // Waits 50 ms once, then takes only what is already buffered. Bytes arriving later
                // are left for the next Read.
                await Task.Delay(50, cancellationToken);
                while (stream.DataAvailable)
                {
                    int bytesRead = await stream.ReadAsync(buffer, cancellationToken);
                    if (bytesRead == 0)
                    {
                        break;
                    }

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
        finally
        {
            
        }
    }

    /// <summary>
    /// Returns an empty string on success, otherwise the localized failure text (with the exception
    /// message when connecting throws), which is also stored in lastErrorMessage.
    /// </summary>
    public async Task<string> InitTerminal(string ip, int port, string name, string id, CancellationToken cancellationToken = default)
    {
        try
        {
            // InternalClose drops any previous connection and sets Client to null, so the next ??=
            // always builds a fresh client.
            InternalClose();

            Ip = ip;
            Port = port;
            terminalName = name;
            terminalId = id;
            Client ??= new TcpClient() { NoDelay = true };
            await Client.ConnectAsync(Ip, Port, cancellationToken);
            if (Client.Connected)
                terminalConnected = true;

            if (!Client.Connected)
            {
                terminalConnected = false;
                return (lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName));
            }

            return string.Empty;
        }
        catch (Exception e)
        {
            return lastErrorMessage = Loc.GetPOSTerminalConnectionUnsuccessful(TerminalName) + " " + e.Message;
        }
        finally
        {
        }
    }

    static bool IsSocketConnected(Socket socket)
    {
        try
        {
            // A socket that reads as ready while having 0 bytes available has been closed by the
            // peer, so that pair counts as disconnected. If Poll throws, the result is false.
            return !(socket.Poll(1, SelectMode.SelectRead) && (socket.Available == 0));
        }
        catch
        {
            return false;
        }
    }

    public async Task TryConnection(string ip, int port)
    {
        // This uses its own client and never touches Client. It only records reachability in
        // terminalConnected, and a failed connect throws out of this method.
        var client = new TcpClient() { NoDelay = true};
        await client.ConnectAsync(ip, port);
        
        if (client.Connected)
            terminalConnected = true;

        if (!client.Connected)
        {
            terminalConnected = false;
        }
        
        client.Close();
    }

    public void Close()
    {
        try
        {
            InternalClose();
        }
        finally
        {
            
        }
    }

    private void InternalClose()
    {
        if (Client != null)
        {
            if (Client.Connected)
                Client.Close();

            Client.Dispose();
            Client = null;
        }
    }
}
