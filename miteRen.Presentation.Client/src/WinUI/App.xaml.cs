using Microsoft.UI.Dispatching;
using System.Diagnostics;
using WinRT;
using Microsoft.Maui.Hosting;
using Microsoft.Maui;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace miteRen.Presentation.Client.WinUI;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{

    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        // Raising the priority before InitializeComponent means the whole UI, including startup,
        // runs at high priority, so the till stays responsive under load from other processes.
        Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;
        InitializeComponent();
    }

    /// <summary>
    /// All services and pages are configured in the shared MauiProgram; this override only hooks it
    /// into the WinUI host.
    /// </summary>
    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
    {
        return MauiProgram.CreateMauiApp();
    }
}
