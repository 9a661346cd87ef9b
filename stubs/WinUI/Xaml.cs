// Stand-in for WinUI's Microsoft.UI.Xaml element tree (FrameworkElement, WebView2, VisualTreeHelper)
// and Microsoft.Web.WebView2.Core. Not the vendor's code; written from the callers in part 008.
// On this machine no MAUI handler creates these (the web view is served to a browser by the host
// stand-in), so the code that looks for them finds none, as on a platform without WebView2.
using Microsoft.Web.WebView2.Core;

namespace Microsoft.UI.Xaml
{
    public class FrameworkElement
    {
        internal List<FrameworkElement> Children { get; } = new();
        public bool AllowDrop { get; set; } = true;
        public bool IsTabStop { get; set; } = true;
        public bool AllowFocusOnInteraction { get; set; } = true;
    }
}

namespace Microsoft.UI.Xaml.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(Microsoft.UI.Xaml.FrameworkElement reference) => reference.Children.Count;

        public static Microsoft.UI.Xaml.FrameworkElement GetChild(Microsoft.UI.Xaml.FrameworkElement reference, int childIndex) => reference.Children[childIndex];
    }
}

namespace Microsoft.UI.Xaml.Controls
{
    public class WebView2 : Microsoft.UI.Xaml.FrameworkElement
    {
        public CoreWebView2? CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async()
        {
            CoreWebView2 ??= new CoreWebView2();
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public enum CoreWebView2HostResourceAccessKind { Deny, Allow, DenyCors }

    public class CoreWebView2Settings
    {
        public bool IsZoomControlEnabled { get; set; } = true;
        public bool AreBrowserAcceleratorKeysEnabled { get; set; } = true;
        public bool IsSwipeNavigationEnabled { get; set; } = true;
        public bool AreHostObjectsAllowed { get; set; } = true;
        public bool IsWebMessageEnabled { get; set; } = true;
        public bool IsStatusBarEnabled { get; set; } = true;
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        public string Uri { get; init; } = "";
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class CoreWebView2DownloadStartingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class CoreWebView2
    {
        private readonly Dictionary<string, string> _folderMappings = new(StringComparer.OrdinalIgnoreCase);

        public CoreWebView2Settings Settings { get; } = new();

        public event EventHandler<CoreWebView2NavigationStartingEventArgs>? NavigationStarting;
        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs>? NewWindowRequested;
        public event EventHandler<CoreWebView2DownloadStartingEventArgs>? DownloadStarting;

        /// <summary>Developer tools belong to the browser the page is served to; nothing opens here.</summary>
        public void OpenDevToolsWindow() { }

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind)
            => _folderMappings[hostName] = folderPath;

        public void ClearVirtualHostNameToFolderMapping(string hostName) => _folderMappings.Remove(hostName);
    }
}

namespace WinRT.Interop
{
    public static class WindowNative
    {
        /// <summary>No native window exists here; the handle is zero.</summary>
        public static IntPtr GetWindowHandle(object? target) => IntPtr.Zero;
    }

    public static class InitializeWithWindow
    {
        public static void Initialize(object target, IntPtr hwnd) { }
    }
}
