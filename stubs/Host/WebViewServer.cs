// Part of the host stand-in: serves one BlazorWebView of the app to a browser on 127.0.0.1.
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.FileProviders;
using Microsoft.Maui;

namespace ProgramHost;

static class WebViewServer
{
    private static readonly string BridgeScript = new StreamReader(
        Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramHost.bridge.js")!).ReadToEnd();

    public static async Task<WebApplication> StartAsync(BlazorWebView view, IServiceProvider services, int port)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.WebHost.UseStaticWebAssets();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var web = builder.Build();

        var baseUri = new Uri($"http://127.0.0.1:{port}/");
        var webRoot = web.Environment.WebRootFileProvider;
        // As on the device, the folder of HostPage (wwwroot/index.html) in the app is the content root.
        var appAssembly = view.RootComponents.First().ComponentType!.Assembly.GetName().Name;
        var files = new CompositeFileProvider(new SubpathFileProvider(webRoot, $"_content/{appAssembly}/"), webRoot);
        // Each connected page gets its own manager, as each web view has one: what a closed page still sends
        // while it is disposed goes to its own closed socket, not to the page that replaced it.
        async Task<BrowserWebViewManager> NewManager()
        {
            var manager = new BrowserWebViewManager(services, baseUri, files, Path.GetFileName(view.HostPage ?? "index.html"));
            foreach (var root in view.RootComponents)
            {
                var parameters = root.Parameters is null ? ParameterView.Empty : ParameterView.FromDictionary(root.Parameters);
                await manager.Dispatcher.InvokeAsync(() => manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, parameters));
            }
            return manager;
        }
        // The files are served by a manager that no page attaches to.
        var fileServer = new BrowserWebViewManager(services, baseUri, files, Path.GetFileName(view.HostPage ?? "index.html"));

        web.UseWebSockets();
        web.Map("/_host/ws", app => app.Run(async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await using var manager = await NewManager();
            // As WinUI raises them when the window gets and loses the focus: the page's tab is the window here,
            // and a closed page has no focus.
            void Focus(bool focused) => view.Window?.Dispatcher.Dispatch(() =>
            {
                if (view.Window.IsActivated != focused)
                    if (focused) ((IWindow)view.Window).Activated(); else ((IWindow)view.Window).Deactivated();
            });
            try { await manager.RunAsync(socket, Focus, context.RequestAborted); }
            finally { Focus(false); }
        }));
        web.Map("/_host/bridge.js", app => app.Run(context =>
        {
            context.Response.ContentType = "text/javascript";
            return context.Response.WriteAsync(BridgeScript);
        }));
        web.Run(async context =>
        {
            // As the platform web views do, the query string is not part of the file looked up.
            var url = new Uri(baseUri, context.Request.Path).ToString();
            if (!fileServer.TryGetResponse(url, out var status, out var content, out var headers))
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.StatusCode = status;
            foreach (var header in headers)
                context.Response.Headers[header.Key] = header.Value;
            await using (content)
            {
                if (headers.TryGetValue("Content-Type", out var type) && type.StartsWith("text/html"))
                {
                    // The page's blazor.webview.js talks through window.external, which bridge.js provides.
                    var html = await new StreamReader(content).ReadToEndAsync();
                    var head = html.IndexOf("<head>", StringComparison.OrdinalIgnoreCase);
                    html = head < 0 ? html : html.Insert(head + 6, "<script src=\"/_host/bridge.js\"></script>");
                    context.Response.Headers.ContentLength = null;
                    await context.Response.WriteAsync(html);
                }
                else
                {
                    await content.CopyToAsync(context.Response.Body);
                }
            }
        });
        await web.StartAsync();
        view.OnInitialized(new BlazorWebViewInitializedEventArgs { Address = baseUri });
        return web;
    }
}
