// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the BlazorWebView control as a
// plain MAUI view that holds its host page and root components. The host stand-in (stubs/Host) serves it
// to a browser through the served WebViewManager and raises BlazorWebViewInitialized.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        public string? HostPage { get; set; }

        public string StartPath { get; set; } = "/";

        public ObservableCollection<RootComponent> RootComponents { get; } = new();

        public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;

        /// <summary>Called by the host once the page is served and the root components are attached.</summary>
        public void OnInitialized(BlazorWebViewInitializedEventArgs args) => BlazorWebViewInitialized?.Invoke(this, args);
    }

    public class RootComponent
    {
        public string? Selector { get; set; }

        public Type? ComponentType { get; set; }

        public IDictionary<string, object?>? Parameters { get; set; }
    }
}

namespace Microsoft.AspNetCore.Components.WebView
{
    public class BlazorWebViewInitializedEventArgs : EventArgs
    {
        /// <summary>The address the web view is served at.</summary>
        public Uri? Address { get; init; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }
}
