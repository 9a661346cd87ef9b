// Stand-in for Toolbelt.Blazor.HotKeys2 (not served): AddHotKeys2, HotKeys.CreateContext and KeyDown,
// fed by a document keydown listener (wwwroot/hotkeys2.js).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Toolbelt.Blazor.HotKeys2;

namespace Toolbelt.Blazor.HotKeys2
{
    [Flags]
    public enum ModCode { None = 0, Shift = 1, Ctrl = 2, Alt = 4, Meta = 8 }

    /// <summary>A KeyboardEvent.key value.</summary>
    public readonly record struct Key(string Value)
    {
        public static implicit operator string(Key key) => key.Value;
        public override string ToString() => Value;
        public static readonly Key Enter = new("Enter"), Escape = new("Escape"), Tab = new("Tab"), Backspace = new("Backspace"),
            Delete = new("Delete"), Insert = new("Insert"), Home = new("Home"), End = new("End"), PageUp = new("PageUp"),
            PageDown = new("PageDown"), ArrowUp = new("ArrowUp"), ArrowDown = new("ArrowDown"), ArrowLeft = new("ArrowLeft"),
            ArrowRight = new("ArrowRight"), Space = new(" "), Control = new("Control"), Alt = new("Alt"), Shift = new("Shift"), Meta = new("Meta"),
            F1 = new("F1"), F2 = new("F2"), F3 = new("F3"), F4 = new("F4"), F5 = new("F5"), F6 = new("F6"), F7 = new("F7"),
            F8 = new("F8"), F9 = new("F9"), F10 = new("F10"), F11 = new("F11"), F12 = new("F12"),
            Num0 = new("0"), Num1 = new("1"), Num2 = new("2"), Num3 = new("3"), Num4 = new("4"), Num5 = new("5"), Num6 = new("6"),
            Num7 = new("7"), Num8 = new("8"), Num9 = new("9"),
            A = new("a"), B = new("b"), C = new("c"), D = new("d"), E = new("e"), F = new("f"), G = new("g"), H = new("h"), I = new("i"),
            J = new("j"), K = new("k"), L = new("l"), M = new("m"), N = new("n"), O = new("o"), P = new("p"), Q = new("q"), R = new("r"),
            S = new("s"), T = new("t"), U = new("u"), V = new("v"), W = new("w"), X = new("x"), Y = new("y"), Z = new("z");
    }

    /// <summary>A KeyboardEvent.code value.</summary>
    public readonly record struct Code(string Value)
    {
        public static implicit operator string(Code code) => code.Value;
        public override string ToString() => Value;
        public static readonly Code Enter = new("Enter"), Escape = new("Escape"), Tab = new("Tab"), Backspace = new("Backspace"),
            Delete = new("Delete"), Insert = new("Insert"), Space = new("Space"),
            F1 = new("F1"), F2 = new("F2"), F3 = new("F3"), F4 = new("F4"), F5 = new("F5"), F6 = new("F6"), F7 = new("F7"),
            F8 = new("F8"), F9 = new("F9"), F10 = new("F10"), F11 = new("F11"), F12 = new("F12"),
            Num0 = new("Digit0"), Num1 = new("Digit1"), Num2 = new("Digit2"), Num3 = new("Digit3"), Num4 = new("Digit4"),
            Num5 = new("Digit5"), Num6 = new("Digit6"), Num7 = new("Digit7"), Num8 = new("Digit8"), Num9 = new("Digit9"),
            A = new("KeyA"), B = new("KeyB"), C = new("KeyC"), D = new("KeyD"), E = new("KeyE"), F = new("KeyF"), G = new("KeyG"),
            H = new("KeyH"), I = new("KeyI"), J = new("KeyJ"), K = new("KeyK"), L = new("KeyL"), M = new("KeyM"), N = new("KeyN"),
            O = new("KeyO"), P = new("KeyP"), Q = new("KeyQ"), R = new("KeyR"), S = new("KeyS"), T = new("KeyT"), U = new("KeyU"),
            V = new("KeyV"), W = new("KeyW"), X = new("KeyX"), Y = new("KeyY"), Z = new("KeyZ");
    }

    public class HotKeyDownEventArgs : EventArgs
    {
        public HotKeyDownEventArgs(Key key, Code code, ModCode modifiers) { Key = key; Code = code; Modifiers = modifiers; }
        public Key Key { get; }
        public Code Code { get; }
        public ModCode Modifiers { get; }
    }

    /// <summary>Named by a using alias in the register page; no member of it is called.</summary>
    public class KeyDownEventArgs : EventArgs
    {
    }

    /// <summary>Raises KeyDown for each key pressed in the page once a context exists.</summary>
    public class HotKeys
    {
        private readonly IJSRuntime _js;
        private Task<IJSObjectReference>? _listener;

        public HotKeys(IJSRuntime js) => _js = js;

        public event EventHandler<HotKeyDownEventArgs>? KeyDown;

        public HotKeysContext CreateContext()
        {
            _listener ??= Attach();
            return new HotKeysContext(this);
        }

        private async Task<IJSObjectReference> Attach()
        {
            var module = await _js.InvokeAsync<IJSObjectReference>("import", "./_content/Toolbelt.Blazor.HotKeys2/hotkeys2.js");
            return await module.InvokeAsync<IJSObjectReference>("attach", DotNetObjectReference.Create(this));
        }

        internal async ValueTask Detach()
        {
            if (_listener == null) return;
            var listener = await _listener;
            _listener = null;
            await listener.InvokeVoidAsync("detach");
        }

        [JSInvokable]
        public void OnKeyDown(string key, string code, int modifiers)
            => KeyDown?.Invoke(this, new HotKeyDownEventArgs(new Key(key), new Code(code), (ModCode)modifiers));
    }

    /// <summary>
    /// Unlike the library's context, which registers hotkeys through Add and removes them on
    /// disposal, this context has no Add. Disposing any context detaches the one shared keydown
    /// listener, so KeyDown stops for every other context too until CreateContext is called again.
    /// </summary>
    public class HotKeysContext : IDisposable, IAsyncDisposable
    {
        private readonly HotKeys _owner;
        internal HotKeysContext(HotKeys owner) => _owner = owner;
        public ValueTask DisposeAsync() => _owner.Detach();
        public void Dispose() => _ = DisposeAsync();
    }
}

namespace Toolbelt.Blazor.Extensions.DependencyInjection
{
    public static class HotKeysExtensions
    {
        public static IServiceCollection AddHotKeys2(this IServiceCollection services) => services.AddScoped<HotKeys>();
    }
}
