// Dialog windows (SDialogInstance): keep a dragged window inside the viewport.

function px(value) {
    const n = parseFloat(value);
    return Number.isFinite(n) ? n : null;
}

// True once the window element exists; the caller retries on later renders until then.
export function enableViewportDragContainment(id) {
    return document.getElementById(id) !== null;
}

// The window's new top/left clamped so that the whole window stays visible; null when unknown.
export function clampWindowToViewport(id, top, left) {
    const element = document.getElementById(id);
    const t = px(top), l = px(left);
    if (!element || t === null || l === null) return null;
    const rect = element.getBoundingClientRect();
    const maxTop = Math.max(0, window.innerHeight - rect.height);
    const maxLeft = Math.max(0, window.innerWidth - rect.width);
    return {
        top: Math.min(Math.max(t, 0), maxTop) + "px",
        left: Math.min(Math.max(l, 0), maxLeft) + "px"
    };
}
