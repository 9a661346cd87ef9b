/*
 * Shows a customer-facing display: a Blazor web view and, when the shared display state is in HTML
 * mode with a usable URL item, a second web view beside it that loads that URL. Once each
 * underlying WebView2 core is ready, both views are locked down: no focus, context menus,
 * accelerator keys or zoom. The remote view also blocks host objects, web messages, navigation to
 * other schemes, popups and downloads. State-service changes are moved to the main thread, where
 * they remap the local virtual host folder and recompute the split layout and remote URL.
 * Unloading detaches every handler attached by the constructor and by the handler-change path.
 */
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using Microsoft.Web.WebView2.Core;

namespace miteRen.Presentation.Client;

public partial class CustomerDisplayPage
{
    private readonly CustomerDisplayStateService _stateService;
    private Microsoft.Web.WebView2.Core.CoreWebView2? _remoteCoreWebView;
    private string? _remoteHtmlUrl;
    /// <summary>
    /// -1 means no remote page is loaded. Together with _remoteHtmlUrl it lets
    /// UpdateRemoteHtmlSurface skip reloading when neither the revision nor the URL has changed.
    /// </summary>
    private long _remoteHtmlRevision = -1;
    public CustomerDisplayPage(CustomerDisplayStateService stateService)
    {
        _stateService = stateService;
        InitializeComponent();
        CustomerWebView.BlazorWebViewInitialized += OnBlazorWebViewInitialized;
        RemoteHtmlWebView.HandlerChanged += OnRemoteHtmlWebViewHandlerChanged;
        _stateService.Changed += OnDisplayStateChanged;
        Unloaded += OnUnloaded;
        // Applies the current state's visibility and layout before any Changed event arrives.
        UpdateRemoteHtmlSurface();
    }

    private async void OnRemoteHtmlWebViewHandlerChanged(object? sender, EventArgs args)
    {
        try
        {
            if (RemoteHtmlWebView.Handler?.PlatformView is not Microsoft.UI.Xaml.Controls.WebView2 webView)
                return;

            webView.IsTabStop = false;
            webView.AllowFocusOnInteraction = false;
            await webView.EnsureCoreWebView2Async();
            var settings = webView.CoreWebView2.Settings;
            settings.AreHostObjectsAllowed = false;
            settings.IsWebMessageEnabled = false;
            settings.IsZoomControlEnabled = false;
            settings.IsStatusBarEnabled = false;
            settings.AreDefaultContextMenusEnabled = false;
            settings.AreBrowserAcceleratorKeysEnabled = false;

            // The handler can change more than once. The old core is detached before the new one
            // is subscribed, so handlers are never attached twice or left on a stale core.
            if (_remoteCoreWebView != webView.CoreWebView2)
            {
                DetachRemoteWebViewEvents();
                _remoteCoreWebView = webView.CoreWebView2;
                _remoteCoreWebView.NavigationStarting += OnRemoteNavigationStarting;
                _remoteCoreWebView.NewWindowRequested += OnRemoteNewWindowRequested;
                _remoteCoreWebView.DownloadStarting += OnRemoteDownloadStarting;
            }
        }
        catch
        {
        }
    }

    private async void OnBlazorWebViewInitialized(object? sender, EventArgs args)
    {
        try
        {
            if (CustomerWebView.Handler?.PlatformView is not Microsoft.UI.Xaml.Controls.WebView2 webView) return;
            webView.IsTabStop = false;
            webView.AllowFocusOnInteraction = false;
            await webView.EnsureCoreWebView2Async();
            var settings = webView.CoreWebView2.Settings;
            settings.AreDefaultContextMenusEnabled = false;
            settings.AreBrowserAcceleratorKeysEnabled = false;
            settings.IsZoomControlEnabled = false;
            // The mapping is applied here as well because state changes raised before
            // initialisation had no core to act on.
            ApplyFolderMapping(webView.CoreWebView2);
        }
        catch
        {
        }
    }

    /// <summary>
    /// The lambda touches UI controls, so it is dispatched to the main thread whichever thread
    /// raised Changed.
    /// </summary>
    private void OnDisplayStateChanged(object? sender, EventArgs args)
        => MainThread.BeginInvokeOnMainThread(() =>
        {
            if (CustomerWebView.Handler?.PlatformView is Microsoft.UI.Xaml.Controls.WebView2 webView
                && webView.CoreWebView2 is not null)
            {
                ApplyFolderMapping(webView.CoreWebView2);
            }

            UpdateRemoteHtmlSurface();
        });

    private void UpdateRemoteHtmlSurface()
    {
        var manifest = _stateService.Manifest;
        // Outside Html mode, or when no item is an HTML-type, URL-source item with a non-blank
        // resolved URL, htmlItem is null and the remote view is hidden.
        var htmlItem = manifest?.Mode == Common.DTOs.CustomerDisplay.CustomerDisplayMode.Html
            ? manifest.Items.FirstOrDefault(item => item.Type == Common.DTOs.CustomerDisplay.CustomerDisplayContentType.Html
                && item.Source == Common.DTOs.CustomerDisplay.CustomerDisplaySourceType.Url
                && !string.IsNullOrWhiteSpace(item.ResolvedUrl))
            : null;
        var showRemoteHtml = _stateService.Enabled && htmlItem is not null;
        RemoteHtmlWebView.IsVisible = showRemoteHtml;
        if (!showRemoteHtml)
        {
            // The view navigates to about:blank only if a page was loaded, which stops the old
            // page while the view is hidden. Resetting the revision to -1 forces a reload the next
            // time the view is shown.
            if (_remoteHtmlUrl is not null) RemoteHtmlWebView.Source = new UrlWebViewSource { Url = "about:blank" };
            _remoteHtmlUrl = null;
            _remoteHtmlRevision = -1;
            return;
        }

        // Example: a ReceiptWidthPercent of 90 clamps to 80, so the HTML side gets 20 and the star
        // widths split the grid 4:1. With the receipt on the left, the HTML view goes to column 1.
        var percent = Math.Clamp(manifest!.ReceiptWidthPercent, 20, 80);
        var htmlWidth = 100 - percent;
        var receiptLeft = manifest.ReceiptSide == Common.DTOs.CustomerDisplay.CustomerDisplayReceiptSide.Left;
        DisplayGrid.ColumnDefinitions[0].Width = new GridLength(receiptLeft ? percent : htmlWidth, GridUnitType.Star);
        DisplayGrid.ColumnDefinitions[1].Width = new GridLength(receiptLeft ? htmlWidth : percent, GridUnitType.Star);
        Grid.SetColumn(RemoteHtmlWebView, receiptLeft ? 1 : 0);
        var url = htmlItem!.ResolvedUrl!;
        // The layout above is reapplied on every call, but the source is reset only when the
        // revision or URL differs, so repeated notifications do not reload the page.
        if (_remoteHtmlRevision == manifest.Revision && string.Equals(_remoteHtmlUrl, url, StringComparison.Ordinal)) return;
        _remoteHtmlRevision = manifest.Revision;
        _remoteHtmlUrl = url;
        RemoteHtmlWebView.Source = new UrlWebViewSource { Url = url };
    }

    private static void OnRemoteNavigationStarting(
        object? sender,
        CoreWebView2NavigationStartingEventArgs args)
    {
        // Only absolute URIs with an http, https or about scheme pass. Relative or unparsable URIs
        // and any other scheme are cancelled; about is kept so the about:blank reset still works.
        var allowed = Uri.TryCreate(args.Uri, UriKind.Absolute, out var target)
            && target.Scheme is "http" or "https" or "about";
        if (!allowed) args.Cancel = true;
    }

    /// <summary>
    /// Marking the request handled without supplying a window suppresses the popup.
    /// </summary>
    private static void OnRemoteNewWindowRequested(
        object? sender,
        CoreWebView2NewWindowRequestedEventArgs args)
        => args.Handled = true;

    private static void OnRemoteDownloadStarting(
        object? sender,
        CoreWebView2DownloadStartingEventArgs args)
        => args.Cancel = true;

    private void DetachRemoteWebViewEvents()
    {
        if (_remoteCoreWebView is null) return;
        _remoteCoreWebView.NavigationStarting -= OnRemoteNavigationStarting;
        _remoteCoreWebView.NewWindowRequested -= OnRemoteNewWindowRequested;
        _remoteCoreWebView.DownloadStarting -= OnRemoteDownloadStarting;
        _remoteCoreWebView = null;
    }

    private void ApplyFolderMapping(Microsoft.Web.WebView2.Core.CoreWebView2 webView)
    {
        var activeRoot = _stateService.ActiveRoot;
        // The mapped folder is the parent of ActiveRoot. For example, ActiveRoot
        // C:\x\transfer\current maps C:\x\transfer to the host name. If that folder is missing,
        // the mapping is cleared so a stale folder is not served.
        var transferRoot = string.IsNullOrWhiteSpace(activeRoot)
            ? null
            : Directory.GetParent(activeRoot)?.FullName;
        if (!string.IsNullOrWhiteSpace(transferRoot) && Directory.Exists(transferRoot))
        {
            webView.SetVirtualHostNameToFolderMapping(
                "customer-display.local",
                transferRoot,
                CoreWebView2HostResourceAccessKind.Allow);
            return;
        }

        webView.ClearVirtualHostNameToFolderMapping("customer-display.local");
    }

    private void OnUnloaded(object? sender, EventArgs args)
    {
        // The handler also unsubscribes itself, so a second Unloaded does nothing further.
        Unloaded -= OnUnloaded;
        CustomerWebView.BlazorWebViewInitialized -= OnBlazorWebViewInitialized;
        RemoteHtmlWebView.HandlerChanged -= OnRemoteHtmlWebViewHandlerChanged;
        _stateService.Changed -= OnDisplayStateChanged;
        DetachRemoteWebViewEvents();
    }
}
