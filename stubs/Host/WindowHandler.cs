// Part of the host stand-in: the application's handler, through which the app asks the platform to open and
// close further windows (Application.OpenWindow / CloseWindow; plain net10.0 MAUI has no handler and drops
// the request). As the WinUI handler does, it creates the requested window through the app, raises its
// Created and Destroying, and shows it: each BlazorWebView of its page is served on the next free port.
// Each window the host creates gets a handler of its own (PlatformWindowHandler), as the platform gives it.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui;
using MauiWindow = Microsoft.Maui.Controls.Window;

namespace ProgramHost;

sealed class WindowHandler(IServiceProvider services, int firstPort) : PlatformWindowHandler(services)
{
    private readonly Dictionary<MauiWindow, Task<(WebApplication Web, int Port)[]>> _shown = new();
    private readonly HashSet<int> _ports = new();

    public override void Invoke(string command, object? args = null)
    {
        if (command == nameof(IApplication.OpenWindow) && args is Microsoft.Maui.Handlers.OpenWindowRequest request)
            Open((MauiWindow)((IApplication)VirtualView!).CreateWindow(new ActivationState(MauiContext!, request.State!)));
        else if (command == nameof(IApplication.CloseWindow) && args is MauiWindow window)
            _ = CloseAsync(window);
    }

    private void Open(MauiWindow window)
    {
        window.Handler = new PlatformWindowHandler(services);
        ((IWindow)window).Created();
        var views = window.Page is null ? [] : window.Page.GetVisualTreeDescendants().OfType<BlazorWebView>().ToList();
        _shown[window] = Task.WhenAll(views.Select(async view =>
        {
            int port;
            lock (_ports)
                for (port = firstPort; !_ports.Add(port); port++) { }
            var web = await WebViewServer.StartAsync(view, services, port);
            Console.WriteLine($"{window.Title}: open http://127.0.0.1:{port}/ in a browser.");
            return (web, port);
        }));
    }

    private async Task CloseAsync(MauiWindow window)
    {
        if (!_shown.Remove(window, out var shown))
            return;
        ((IWindow)window).Destroying();
        foreach (var (web, port) in await shown)
        {
            await web.StopAsync();
            await web.DisposeAsync();
            lock (_ports)
                _ports.Remove(port);
            Console.WriteLine($"{window.Title}: http://127.0.0.1:{port}/ closed.");
        }
    }
}

/// <summary>A window's handler (and the base of the application's). Its platform window is a browser tab, which the
/// process does not hold.</summary>
class PlatformWindowHandler(IServiceProvider services) : IElementHandler
{
    public object? PlatformView => null;
    public IElement? VirtualView { get; private set; }
    public IMauiContext? MauiContext { get; private set; } = new MauiContext(services);

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
    public void SetVirtualView(IElement view) => VirtualView = view;
    public void UpdateValue(string property) { }
    public virtual void Invoke(string command, object? args = null) { }
    public void DisconnectHandler() => VirtualView = null;
}
