/*
 * Drives HotKeyContext with recording actions in named containers to see which action a shortcut
 * or a key sequence reaches. Recording logs each run as the context name, a colon and the output
 * values of the shortcuts it received. Container adds its actions and sets its context name in
 * Init, which has to run before the container is pushed. The second test sends keys through Input
 * after Start, where keys typed close together are grouped into one sequence.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Models.Actions;
using miteRen.Common.Services.Actions;

namespace Common.Tests;

/// <summary>Keyboard shortcuts and scanner input reach the right action.</summary>
public class HotKeyContextTests
{
    private sealed class Recording : PosAction
    {
        public List<string> Runs { get; } = [];
        public override Task<bool> Execute(object context, List<Shortcut> shortcuts)
        {
            Runs.Add($"{context}:{string.Join("", shortcuts.Select(s => s.OutputValue))}");
            return Task.FromResult(true);
        }
    }

    private sealed class Container(string name, params Recording[] actions) : ActionContainerBase
    {
        /// <summary>
        /// The context name is set here, and Recording logs it as the part before the colon.
        /// </summary>
        public Container Init() { Actions.AddRange(actions); SetContext(name); return this; }
        protected override void OnCreateActions() { }
        protected override string OnGetId() => name;
        protected override string OnGetName() => name;
    }

    private static Shortcut K(Key key, ModCode mod = ModCode.None) => new() { Key = key, Modifier = mod };

    [Fact]
    public void The_topmost_container_binding_the_keys_runs_them()
    {
        var confirm = new Recording { Id = PosActionId.Confirm, Shortcut = K(Key.F9) };
        var scan = new Recording { Id = PosActionId.KeyboardInputHandler, ShortcutList = [K(Key.Num1), K(Key.Num2), K(Key.Enter)] };
        var dialogConfirm = new Recording { Id = PosActionId.ConfirmEnter, Shortcut = K(Key.Enter) };
        var context = new HotKeyContext(300, _ => { });
        context.Push(new Container("register", confirm, scan).Init());
        var dialog = new Container("dialog", dialogConfirm).Init();
        context.Push(dialog);

        // Enter reaches the dialog, which was pushed last and sits on top. F9, which the dialog
        // does not bind, falls through to the register container. Ctrl+F9 is bound by nothing, so
        // no action runs.
        context.ExecuteByShortcut(K(Key.Enter)).Wait();
        context.ExecuteByShortcut(K(Key.F9)).Wait();
        context.ExecuteByShortcut(K(Key.F9, ModCode.Ctrl)).Wait();
        context.Pop();
        // A key made from the lowercase name still matches the bound Key.Enter, and the action
        // receives the shortcuts as they were typed, so its log reads 12enter.
        context.ExecuteByShortcut([K(Key.Num1), K(Key.Num2), K(new Key("enter"))]).Wait();

        Assert.Equal(["dialog:Enter"], dialogConfirm.Runs);
        Assert.Equal(["register:F9"], confirm.Runs);
        Assert.Equal(["register:12enter"], scan.Runs);
    }

    [Fact]
    public void Keys_typed_within_the_throttle_arrive_as_one_sequence()
    {
        var scan = new Recording { ShortcutList = [K(Key.Num1), K(Key.Num2), K(Key.Enter)] };
        var confirm = new Recording { Shortcut = K(Key.F9) };
        var context = new HotKeyContext(100, _ => { });
        context.Push(new Container("c", scan, confirm).Init());
        context.Start();

        foreach (var key in new[] { Key.Num1, Key.Num2, Key.Enter })
            context.Input.OnNext(K(key));
        // The first three keys arrive together as one sequence; this pause then separates them
        // from the next batch.
        Thread.Sleep(400);
        context.Input.OnNext(K(Key.F9));
        // For this batch the test expects F9 to reach confirm, and the lone Num1 to reach the scan
        // action as c:1.
        context.Input.OnNext(K(Key.Num1));
        Thread.Sleep(400);
        context.Dispose();

        Assert.Equal(["c:12Enter", "c:1"], scan.Runs);
        Assert.Equal(["c:F9"], confirm.Runs);
    }
}
