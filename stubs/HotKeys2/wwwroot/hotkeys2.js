// Stand-in for Toolbelt.Blazor.HotKeys2: forwards every keydown of the document to .NET.
export function attach(dotNet) {
    const handler = e => dotNet.invokeMethodAsync("OnKeyDown", e.key ?? "", e.code ?? "",
        (e.shiftKey ? 1 : 0) | (e.ctrlKey ? 2 : 0) | (e.altKey ? 4 : 0) | (e.metaKey ? 8 : 0));
    document.addEventListener("keydown", handler);
    return { detach: () => document.removeEventListener("keydown", handler) };
}
