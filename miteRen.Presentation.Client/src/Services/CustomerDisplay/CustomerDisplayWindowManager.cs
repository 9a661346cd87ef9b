/*
 * Keeps at most one customer display window open. Open builds it from the page resolved from the
 * service provider and opens it through the current MAUI application. The field is cleared by
 * Close or by the window's Destroying event, so IsOpen also turns false when the user closes the
 * window.
 */
using Microsoft.Extensions.DependencyInjection;
using MauiWindow = Microsoft.Maui.Controls.Window;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>Opens and closes the second window that shows CustomerDisplayPage.</summary>
public sealed class CustomerDisplayWindowManager(IServiceProvider services)
{
    private MauiWindow? _window;

    public bool IsOpen => _window is not null;

    public void Open(string title)
    {
        var application = Microsoft.Maui.Controls.Application.Current;
        if (_window is not null || application is null)
            return;

        _window = new MauiWindow(services.GetRequiredService<CustomerDisplayPage>()) { Title = title };
        // Without this, a window the user closed would keep _window set and block every later
        // Open.
        _window.Destroying += (_, _) => _window = null;
        application.OpenWindow(_window);
    }

    public void Close()
    {
        var window = _window;
        _window = null;
        if (window is not null)
            Microsoft.Maui.Controls.Application.Current?.CloseWindow(window);
    }
}
