// Part of the host stand-in: the host's start, as WinUI/Program.cs and App.xaml.cs do it on Windows.
// It installs the platform parts (Essentials, a UI thread as MAUI's dispatcher), calls
// MauiProgram.CreateMauiApp(), creates the window through the registered App and serves each
// BlazorWebView of its page to a browser on 127.0.0.1; windows the app opens later go through WindowHandler.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Dispatching;
using miteRen.Presentation.Client;

namespace ProgramHost;

static class Start
{
    public static async Task<int> RunAsync(string[] args)
    {
        // The port: first argument, else the setting MITEREN_HOST_PORT, else 5080.
        var port = args.Length > 0 && int.TryParse(args[0], out var p) ? p
            : int.TryParse(Environment.GetEnvironmentVariable("MITEREN_HOST_PORT"), out p) ? p : 5080;
        var dataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "miteRen.Host");

        var (app, window) = await CreateWindowAsync(dataDirectory);

        var views = window.Page is null ? [] : window.Page.GetVisualTreeDescendants().OfType<BlazorWebView>().ToList();
        var servers = new List<WebApplication>();
        foreach (var view in views)
        {
            servers.Add(await WebViewServer.StartAsync(view, app.Services, port));
            Console.WriteLine($"Open http://127.0.0.1:{port}/ in a browser.");
            port++;
        }
        // As the platform does once the window is shown: its Created starts what the app runs beside it
        // (the customer display), and the windows the app opens are served on the ports that follow.
        await window.Dispatcher.DispatchAsync(() =>
        {
            ((Microsoft.Maui.Controls.Application)app.Services.GetRequiredService<IApplication>()).Handler = new WindowHandler(app.Services, port);
            window.Handler = new PlatformWindowHandler(app.Services);
            ((IWindow)window).Created();
        });

        await Task.WhenAll(servers.Select(s => s.WaitForShutdownAsync()));
        return 0;
    }

    /// <summary>The platform's part, then the program's own start and its window.</summary>
    internal static Task<(MauiApp App, Microsoft.Maui.Controls.Window Window)> CreateWindowAsync(string dataDirectory)
    {
        var ui = new UiThread();
        Essentials.Install(dataDirectory, ui.IsCurrent, ui.Post);
        DispatcherProvider.SetCurrent(new UiDispatcherProvider(ui));

        return ui.InvokeAsync(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            return (mauiApp, (Microsoft.Maui.Controls.Window)application.CreateWindow(null));
        });
    }

    /// <summary>The one thread that plays the platform's UI thread.</summary>
    internal sealed class UiThread
    {
        private readonly BlockingCollection<Action> _queue = new();
        private readonly Thread _thread;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent() => Thread.CurrentThread == _thread;

        public void Post(Action action) => _queue.Add(action);

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }
    }

    sealed class UiDispatcherProvider(UiThread ui) : IDispatcherProvider
    {
        private readonly UiDispatcher _dispatcher = new(ui);

        public IDispatcher? GetForCurrentThread() => ui.IsCurrent() ? _dispatcher : null;
    }

    sealed class UiDispatcher(UiThread ui) : IDispatcher
    {
        public bool IsDispatchRequired => !ui.IsCurrent();

        public bool Dispatch(Action action)
        {
            ui.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            _ = Task.Delay(delay).ContinueWith(_ => ui.Post(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new UiTimer(this);
    }

    sealed class UiTimer(UiDispatcher dispatcher) : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer is not null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => dispatcher.Dispatch(() =>
            {
                Tick?.Invoke(this, EventArgs.Empty);
                if (!IsRepeating) Stop();
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
