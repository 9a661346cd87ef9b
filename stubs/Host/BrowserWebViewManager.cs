// Part of the host stand-in: a WebViewManager whose "web view" is a browser tab. Messages between the
// page's blazor.webview.js and the manager travel over a WebSocket (see bridge.js).
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.FileProviders;

namespace ProgramHost;

/// <summary>
/// Queued outgoing messages, navigations included as "__host:navigate:" text, go to the browser
/// page over a WebSocket. Fragmented incoming frames are joined into whole messages: focus messages
/// go to the callback, and all others to MessageReceived on the dispatcher.
/// </summary>
sealed class BrowserWebViewManager : WebViewManager
{
    private readonly Uri _baseUri;
    private readonly Channel<string> _outgoing = Channel.CreateUnbounded<string>();

    public BrowserWebViewManager(IServiceProvider services, Uri baseUri, IFileProvider files, string hostPage)
        : base(services, Microsoft.AspNetCore.Components.Dispatcher.CreateDefault(), baseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        _baseUri = baseUri;
    }

    protected override void NavigateCore(Uri absoluteUri) => _outgoing.Writer.TryWrite("__host:navigate:" + absoluteUri);

    protected override void SendMessage(string message) => _outgoing.Writer.TryWrite(message);

    public bool TryGetResponse(string url, out int statusCode, out Stream content, out IDictionary<string, string> headers)
        => TryGetResponseContent(url, true, out statusCode, out _, out content, out headers);

    /// <summary>Bridges its one connected page until the socket closes; a reload gets a new manager. The page's
    /// focus (bridge.js) goes to focusChanged.</summary>
    public async Task RunAsync(WebSocket socket, Action<bool> focusChanged, CancellationToken cancellationToken)
    {
        var outgoing = _outgoing;
        var sender = Task.Run(async () =>
        {
            await foreach (var message in outgoing.Reader.ReadAllAsync(cancellationToken))
                await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, cancellationToken);
        }, cancellationToken);

        var buffer = new byte[64 * 1024];
        var text = new StringBuilder();
        while (socket.State == WebSocketState.Open)
        {
            var result = await socket.ReceiveAsync(buffer, cancellationToken);
            if (result.MessageType == WebSocketMessageType.Close)
                break;
            text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
            if (!result.EndOfMessage)
                continue;
            var message = text.ToString();
            text.Clear();
            if (message.StartsWith("__host:focus:"))
                focusChanged(message == "__host:focus:true");
            else
                await Dispatcher.InvokeAsync(() => MessageReceived(_baseUri, message));
        }
        outgoing.Writer.TryComplete();
        await sender.ContinueWith(_ => { });
    }
}
