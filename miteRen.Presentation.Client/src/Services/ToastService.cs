/*
 * Keeps the current toast messages in a list guarded by a lock and raises OnChanged after each
 * change, once the lock is released. Show adds a toast and, for a positive Duration, stores a
 * cancellation source and starts AutoClose, which calls Close when the delay ends. Close cancels
 * that timer, marks the toast IsClosing, and schedules RemoveAfterClose, which deletes it 200 ms
 * later. Clear cancels every timer and empties the list at once.
 */
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Toast;
using System.Collections.Concurrent;

namespace miteRen.Presentation.Client.Services;

public class ToastService : IToastService
{
    private readonly Lock _lock = new();
    private readonly List<ToastMessage> _toasts = [];
    private readonly Dictionary<Guid, CancellationTokenSource> _timers = [];

    public event Action? OnChanged;

    /// <summary>
    /// Returns a copy made under the lock, so callers can enumerate it while other threads add or
    /// remove toasts.
    /// </summary>
    public IReadOnlyList<ToastMessage> Toasts
    {
        get
        {
            using (_lock.EnterScope())
                return [.. _toasts];
        }
    }

    public Guid Info(string text, Action<ToastOptions>? configure = null) =>
        Show(text, ToastSeverity.Info, configure);

    public Guid Success(string text, Action<ToastOptions>? configure = null) =>
        Show(text, ToastSeverity.Success, configure);

    public Guid Warning(string text, Action<ToastOptions>? configure = null) =>
        Show(text, ToastSeverity.Warning, configure);

    public Guid Error(string text, Action<ToastOptions>? configure = null) =>
        Show(text, ToastSeverity.Error, configure);

    public Guid Show(string text, ToastSeverity severity, Action<ToastOptions>? configure = null)
    {
        ToastOptions opt = new();
        configure?.Invoke(opt);
        ToastMessage toast = new()
        {
            Id = Guid.NewGuid(),
            Text = text,
            Title = opt.Title,
            Severity = severity,
            Duration = opt.Duration,
            Closable = opt.Closable
        };

        using (_lock.EnterScope())
            _toasts.Add(toast);
        NotifyChanged();

        // A zero or negative Duration starts no timer, so the toast stays until Close or Clear is
        // called.
        if (toast.Duration > TimeSpan.Zero)
        {
            CancellationTokenSource cts = new();

            using (_lock.EnterScope())
                _timers[toast.Id] = cts;
            _ = AutoClose(toast.Id, toast.Duration, cts.Token);
        }

        return toast.Id;
    }

    public void Close(Guid id)
    {
        ToastMessage? toast = null;
        bool changed = false;

        using (_lock.EnterScope())
        {
            // Removing the timer entry first means a timer cancelled here cannot also reach Close
            // through AutoClose.
            if (_timers.Remove(id, out var cts))
            {
                cts.Cancel();
                cts.Dispose();
            }

            toast = _toasts.FirstOrDefault(toast => toast.Id == id);

            // The IsClosing check makes repeated Close calls no-ops, so only the first call raises
            // OnChanged and schedules a removal.
            if (toast is not null && !toast.IsClosing)
            {
                toast.IsClosing = true;
                changed = true;
            }
        }

        if (changed)
        {
            NotifyChanged();

            if (toast is not null)
                _ = RemoveAfterClose(toast.Id);
        }
    }

    public void Clear()
    {
        using (_lock.EnterScope())
        {
            foreach (CancellationTokenSource cts in _timers.Values)
            {
                cts.Cancel();
                cts.Dispose();
            }
            _timers.Clear();
            _toasts.Clear();
        }
        NotifyChanged();
    }

    private async Task AutoClose(Guid id, TimeSpan duration, CancellationToken cancellationToken)
    {
        try
        {
            await Task.Delay(duration, cancellationToken);
            // If Close already ran for this id, the toast is IsClosing or gone, so this call
            // changes nothing.
            Close(id);
        }
        catch (TaskCanceledException)
        {
            // ignored
        }
    }

    private static readonly TimeSpan RemoveDelay = TimeSpan.FromMilliseconds(200);

    private async Task RemoveAfterClose(Guid id)
    {
        // For RemoveDelay the toast stays in Toasts with IsClosing set to true, then it is
        // dropped.
        await Task.Delay(RemoveDelay);

        using (_lock.EnterScope())
            _toasts.RemoveAll(toast => toast.Id == id);
        NotifyChanged();
    }

    private void NotifyChanged() => OnChanged?.Invoke();
}
