// Context menus (SContextMenu): place the menu under its anchor, kept inside the viewport.
export function positionContextMenu(anchor, menu, offset) {
    if (!anchor || !menu) return;
    const a = anchor.getBoundingClientRect();
    const m = menu.getBoundingClientRect();
    let top = a.bottom + offset;
    let left = a.left;
    if (top + m.height > window.innerHeight) top = Math.max(0, a.top - offset - m.height);
    if (left + m.width > window.innerWidth) left = Math.max(0, window.innerWidth - m.width);
    menu.style.position = "fixed";
    menu.style.top = top + "px";
    menu.style.left = left + "px";
}
