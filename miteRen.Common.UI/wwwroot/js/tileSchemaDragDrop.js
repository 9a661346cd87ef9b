// Tile schema editor (TileSchemaDefinitionEditor): lets HTML drag-and-drop land on the drop targets
// and, with pointer drag-and-drop, reports a drop from a drag handle to the target under the pointer
// through HandlePointerDrop(sourceKind, sourceGroupId, sourceTileId, targetKind, targetGroupId, targetTileId).

function accepts(target) {
    return target && target.dataset.acceptsTileDrop !== "false";
}

export function initializeTileSchemaDragDrop(editor, usePointer, dotNet) {
    if (!editor) return;
    editor.addEventListener("dragover", e => {
        if (accepts(e.target.closest("[data-tile-drop-kind]"))) e.preventDefault();
    });
    if (!usePointer) return;

    let source = null;
    editor.addEventListener("pointerdown", e => {
        if (!e.target.closest(".tile-drag-handle")) return;
        const host = e.target.closest("[data-tile-drag-kind]");
        if (!host) return;
        source = host;
        e.preventDefault();
    });
    document.addEventListener("pointerup", e => {
        if (!source) return;
        const from = source;
        source = null;
        const under = document.elementFromPoint(e.clientX, e.clientY);
        const target = under && under.closest("[data-tile-drop-kind]");
        if (!target || target === from || !editor.contains(target) || !accepts(target)) return;
        dotNet.invokeMethodAsync("HandlePointerDrop",
            from.dataset.tileDragKind ?? "", from.dataset.tileGroupId ?? "", from.dataset.tileId ?? "",
            target.dataset.tileDropKind ?? "", target.dataset.tileGroupId ?? "", target.dataset.tileId ?? "");
    });
}
