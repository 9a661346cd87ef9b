using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;
using System.Threading;
using Microsoft.Web.WebView2.Core;
#if ANDROID
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;
#else
using Ani = Microsoft.Maui.Controls.Animation;
using Easing = Microsoft.Maui.Easing;
#endif

namespace miteRen.Presentation.Client;

public partial class MainPage : ContentPage
{
    private const uint SplashPulseInterval = 2000;
    private const uint SplashFadeDuration = 160;
    private const uint SplashMaxDuration = 10000;
    private const double SplashIconWidth = 151.387;
    private const double SplashIconHeight = 151.375;
    private const double SplashMinZoom = 0.6;
    private const double SplashMaxZoom = 1;
    private const string SplashLogoPulseAnimationName = "SplashLogoPulse";

    private readonly IServiceProvider ServiceProvider;
    private readonly LayoutService LayoutService;
    private bool _splashAnimationPlayed;
    private readonly TaskCompletionSource _blazorWebViewInitializedTaskSource =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    public MainPage(IServiceProvider serviceProvider, LayoutService layoutService)
    {
        ServiceProvider = serviceProvider;
        LayoutService = layoutService;
        InitializeComponent();
        blazorWebView.BlazorWebViewInitialized += BlazorWebView_Initialized;
        AnimatedSplashOverlay.IsVisible = !UsesNativeAndroidSplashAnimation;

        if (!UsesNativeAndroidSplashAnimation)
            SetSplashLogoSize(SplashMinZoom);

        Loaded += MainPage_Loaded;
        Unloaded += MainPage_Unloaded;
        SizeChanged += OnSizeChanged;
    }

    private void BlazorWebView_Initialized(object? sender, BlazorWebViewInitializedEventArgs e)
    {
        _blazorWebViewInitializedTaskSource.TrySetResult();
    }

    private async void MainPage_Loaded(object? sender, EventArgs e)
    {
        var splashAnimationTask = UsesNativeAndroidSplashAnimation
            ? Task.CompletedTask
            : PlaySplashAnimationSafelyAsync(_blazorWebViewInitializedTaskSource.Task);

        try
        {
            if (sender != null && blazorWebView.Handler != null
                && blazorWebView.Handler.PlatformView is WebView2 webView2)
            {
                await webView2.EnsureCoreWebView2Async();
                if (webView2.CoreWebView2 != null)
                {
                    var settings = webView2.CoreWebView2.Settings;
                    settings.IsZoomControlEnabled = false;
                    settings.AreBrowserAcceleratorKeysEnabled = false;
                    settings.IsSwipeNavigationEnabled = false;
                }
            }
        }
        catch (Exception)
        {
            // Ignore if WebView2 is not ready yet.
        }
        finally
        {
            await splashAnimationTask;
        }
    }

    private async Task PlaySplashAnimationSafelyAsync(Task appReadyTask)
    {
        try
        {
            await PlaySplashAnimationAsync(appReadyTask);
        }
        catch (Exception)
        {
            HideSplashOverlay();
        }
    }

    private async Task PlaySplashAnimationAsync(Task appReadyTask)
    {
        if (_splashAnimationPlayed)
            return;

        _splashAnimationPlayed = true;
        using var pulseCancellation = new CancellationTokenSource();
        var pulseAnimationTask = Task.CompletedTask;

        try
        {
            AnimatedSplashOverlay.IsVisible = true;
            AnimatedSplashOverlay.Opacity = 1;
            AnimatedSplashLogo.Scale = 1;
            SetSplashLogoSize(SplashMinZoom);

            pulseAnimationTask = PulseSplashLogoRepeatedlyAsync(pulseCancellation.Token);

            await WaitForSplashReadinessAsync(appReadyTask);

            pulseCancellation.Cancel();
            AnimatedSplashLogo.AbortAnimation(SplashLogoPulseAnimationName);
            await WaitForPulseAnimationToStopAsync(pulseAnimationTask);

            await AnimatedSplashOverlay.FadeToAsync(0, SplashFadeDuration, Easing.CubicOut);
        }
        finally
        {
            pulseCancellation.Cancel();
            await WaitForPulseAnimationToStopAsync(pulseAnimationTask);
            HideSplashOverlay();
        }
    }

    private void HideSplashOverlay()
    {
        try
        {
            AnimatedSplashLogo.AbortAnimation(SplashLogoPulseAnimationName);
            AnimatedSplashOverlay.Opacity = 0;
            AnimatedSplashOverlay.IsVisible = false;
        }
        catch (Exception)
        {
            // Ignore if XAML is not ready yet.
        }
    }

    private static async Task WaitForSplashReadinessAsync(Task appReadyTask)
    {
        var minimumDisplayTask = Task.Delay(TimeSpan.FromMilliseconds(SplashPulseInterval));
        var readinessTask = Task.WhenAll(minimumDisplayTask, appReadyTask);
        var timeoutTask = Task.Delay(TimeSpan.FromMilliseconds(SplashMaxDuration));

        await Task.WhenAny(readinessTask, timeoutTask);
    }

    private static async Task WaitForPulseAnimationToStopAsync(Task pulseAnimationTask)
    {
        try
        {
            await pulseAnimationTask;
        }
        catch (OperationCanceledException)
        {
            // Expected when the splash screen is closed.
        }
    }

    private async Task PulseSplashLogoRepeatedlyAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            await PulseSplashLogoAsync(cancellationToken);
        }
    }

    private async Task PulseSplashLogoAsync(CancellationToken cancellationToken)
    {
        var taskCompletionSource = new TaskCompletionSource(
            TaskCreationOptions.RunContinuationsAsynchronously);

        AnimatedSplashLogo.AbortAnimation(SplashLogoPulseAnimationName);

        using var registration = cancellationToken.Register(() =>
        {
            AnimatedSplashLogo.AbortAnimation(SplashLogoPulseAnimationName);
            taskCompletionSource.TrySetCanceled(cancellationToken);
        });

        var animation = new Ani();
        animation.WithConcurrent(new Ani(scale =>
            SetSplashLogoSize(scale), SplashMinZoom, 1, Easing.CubicInOut), 0, 0.5);
        animation.WithConcurrent(new Ani(scale =>
            SetSplashLogoSize(scale), 1, SplashMinZoom, Easing.CubicInOut), 0.5, 1);

        animation.Commit(
            AnimatedSplashLogo,
            SplashLogoPulseAnimationName,
            length: SplashPulseInterval,
            easing: null,
            finished: (_, canceled) =>
            {
                if (canceled)
                    taskCompletionSource.TrySetCanceled(cancellationToken);
                else
                    taskCompletionSource.TrySetResult();
            });

        await taskCompletionSource.Task;
    }

    private void SetSplashLogoSize(double scale)
    {
        AnimatedSplashLogo.WidthRequest = SplashIconWidth * scale;
        AnimatedSplashLogo.HeightRequest = SplashIconHeight * scale;
    }

    private static bool UsesNativeAndroidSplashAnimation
    {
        get
        {
#if ANDROID
            return DeviceInfo.Platform == DevicePlatform.Android;
#else
            return false;
#endif
        }
    }

    public void TryOpenDevToolsWindow()
    {
        if (blazorWebView.Handler != null &&
            blazorWebView.Handler.PlatformView is WebView2 webView2)
        {
            webView2.CoreWebView2.OpenDevToolsWindow();
        }
    }

    private void MainPage_Unloaded(object? sender, EventArgs e)
    {
        Loaded -= MainPage_Loaded;
        Unloaded -= MainPage_Unloaded;
        SizeChanged -= OnSizeChanged;
        blazorWebView.BlazorWebViewInitialized -= BlazorWebView_Initialized;
        _blazorWebViewInitializedTaskSource.TrySetCanceled();
        HideSplashOverlay();

        _ = CleanupAndExitAsync();
    }

    private async Task CleanupAndExitAsync()
    {
        try
        {
            var cleanupService = ServiceProvider.GetRequiredService<ICleanupService>();
            await cleanupService.Cleanup();
            cleanupService.Dispose();
        }
        catch (Exception)
        {
            // Ignore
        }
        finally
        {
            Environment.Exit(0);
        }
    }

    private void OnSizeChanged(object? sender, EventArgs e)
    {
        LayoutService.Update(Width, Height);
    }
}
