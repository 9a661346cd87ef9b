using System.Reactive.Linq;
using System.Reactive.Subjects;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;

namespace miteRen.Common.Services.Actions;

/// <summary>
/// Routes pressed shortcuts to the action containers on screen. Shortcuts that come within
/// hotKeyThrottle milliseconds of each other (a barcode scanner types that fast) are handed on as
/// one sequence; the topmost container that has the shortcut bound runs it.
/// </summary>
public class HotKeyContext : IHotKeyContext
{
    private readonly int HotKeyThrottle;
    private readonly Action<string> Log;
    private readonly List<IActionContainer> Containers = [];
    private IDisposable? Subscription;

    public HotKeyContext(int hotKeyThrottle, Action<string> log)
    {
        HotKeyThrottle = hotKeyThrottle;
        Log = log;
    }

    public ISubject<Shortcut> Subject { get; } = new Subject<Shortcut>();

    public IObserver<Shortcut> Input => Subject;

    public void Start()
    {
        if (Subscription is not null)
            return;
        var quiet = Subject.Throttle(TimeSpan.FromMilliseconds(HotKeyThrottle));
        Subscription = Subject.Buffer(quiet)
            .Where(list => list.Count > 0)
            .Select(list => Observable.FromAsync(() => Dispatch(list)))
            .Concat()
            .Subscribe();
    }

    public void Stop()
    {
        Subscription?.Dispose();
        Subscription = null;
    }

    public void Push(IActionContainer container)
    {
        lock (Containers)
            Containers.Add(container);
    }

    public void Pop()
    {
        lock (Containers)
        {
            if (Containers.Count > 0)
                Containers.RemoveAt(Containers.Count - 1);
        }
    }

    public void Remove(IActionContainer container)
    {
        lock (Containers)
            Containers.Remove(container);
    }

    public Task ExecuteByShortcut(Shortcut shortcut) => Dispatch([shortcut]);

    public Task ExecuteByShortcut(List<Shortcut> shortcut) => Dispatch(shortcut);

    private async Task Dispatch(IList<Shortcut> shortcuts)
    {
        IActionContainer? container;
        lock (Containers)
            container = Containers.LastOrDefault(c => c.Actions.Any(a => ActionContainerBase.IsBoundTo(a, [.. shortcuts])));
        if (container is null)
        {
            // Keys typed quickly one after another that no action takes as a sequence run one by one.
            if (shortcuts.Count > 1)
                foreach (var shortcut in shortcuts)
                    await Dispatch([shortcut]);
            return;
        }
        try
        {
            Log($"{container.Name}: {string.Join(" ", shortcuts.Select(s => s.Value))}");
            if (shortcuts.Count == 1)
                await container.ExecuteByShortcut(shortcuts[0]);
            else
                await container.ExecuteByShortcut([.. shortcuts]);
        }
        catch (Exception ex)
        {
            Log(ex.ToString());
        }
    }

    public void Dispose() => Stop();
}
