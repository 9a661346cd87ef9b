/*
 * Blazor code-behind for an editor that changes a tile schema in place. The schema is a list of
 * groups. A manual group holds explicit tiles. An item-group group shows the entries of Items
 * whose Group matches its ItemGroupId, and its tiles serve as per-item color overrides.
 * Dialog-driven actions and reorder operations mutate Definition.Groups and each group's Items
 * directly, with SelectedGroup tracking the group being worked on. Drag state is set by
 * BeginGroupDrag or BeginTileDrag and cleared by EndDrag after each drop. After the first render a
 * JS module receives the editor element and a .NET reference, so pointer drops come back through
 * HandlePointerDrop.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Common.Models.TileSchemas;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.Utils;
using Telerik.FontIcons;
using Telerik.Blazor;

namespace miteRen.Common.UI.Shared.Components.TileSchemas;

public partial class TileSchemaDefinitionEditor : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Case-insensitive lookup of Items by id, rebuilt on every parameter set; if two items share
    /// an id, the later one wins. GetItemName reads it.
    /// </summary>
    private readonly Dictionary<string, ItemDto> itemsById = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// The Definition reference last seen. Selection and drag state are reset only when a different
    /// object arrives, not on every parent re-render that passes the same instance.
    /// </summary>
    private TileSchemaDefinition? lastDefinition;
    /// <summary>
    /// Set only during a group drag. BeginGroupDrag and BeginTileDrag both call EndDrag first, so a
    /// group drag and a tile drag are never active together.
    /// </summary>
    private TileGroupDefinition? draggedGroup;
    /// <summary>
    /// Together with draggedTile, describes a tile drag: the group the tile is removed from and the
    /// tile itself.
    /// </summary>
    private TileGroupDefinition? draggedTileSource;
    private TileDefinition? draggedTile;
    /// <summary>
    /// Imported once in OnAfterRenderAsync and released in DisposeAsync; it stays null if the
    /// component is disposed before the first render finishes.
    /// </summary>
    private IJSObjectReference? dragDropModule;
    private DotNetObjectReference<TileSchemaDefinitionEditor>? selfReference;

    [Inject] private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Loc { get; set; } = null!;
    [Inject] private ISDialogService DialogService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    /// <summary>
    /// Read only when the JS module is initialized on first render, so later changes to this
    /// parameter are not passed to the script.
    /// </summary>
    [Parameter] public bool UsePointerDragDrop { get; set; }

    [Parameter, EditorRequired]
    public TileSchemaDefinition Definition { get; set; } = new();

    [Parameter]
    public IReadOnlyCollection<ItemDto> Items { get; set; } = Array.Empty<ItemDto>();

    [Parameter]
    public IReadOnlyCollection<ItemGroupDto> ItemGroups { get; set; } = Array.Empty<ItemGroupDto>();

    [Parameter]
    public string SectionTitle { get; set; } = string.Empty;

    [Parameter]
    public string EmptyGroupsText { get; set; } = string.Empty;

    private ElementReference EditorElement { get; set; }
    private TileGroupDefinition? SelectedGroup { get; set; }

    protected override void OnParametersSet()
    {
        // Rebuilt from scratch so that items removed from Items no longer resolve by name.
        itemsById.Clear();
        foreach (var item in Items)
        {
            itemsById[item.Id] = item;
        }

        // A new Definition object selects its first group, or null when it has none. Any drag in
        // progress is cancelled because it would point into the old schema.
        if (!ReferenceEquals(lastDefinition, Definition))
        {
            lastDefinition = Definition;
            SelectedGroup = Definition.Groups.FirstOrDefault();
            EndDrag();
        }
        else if (SelectedGroup is not null && !Definition.Groups.Contains(SelectedGroup))
        {
            // The same Definition was kept, but the selected group was removed from it elsewhere,
            // so selection falls back to the first group.
            SelectedGroup = Definition.Groups.FirstOrDefault();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The module is imported and initialized only once per component instance.
        if (!firstRender)
        {
            return;
        }

        dragDropModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
            "import",
            "./_content/miteRen.Common.UI/js/tileSchemaDragDrop.js");

        // Handed to the script so it can call the JSInvokable HandlePointerDrop; it is disposed in
        // DisposeAsync.
        selfReference = DotNetObjectReference.Create(this);
        await dragDropModule.InvokeVoidAsync(
            "initializeTileSchemaDragDrop",
            EditorElement,
            UsePointerDragDrop,
            selfReference);
    }

    private async Task AddManualGroup()
    {
        // The dialog returns null on cancel. The starting model only preselects a color and leaves
        // the name for the user.
        var model = await ShowGroupDialog(Loc.GetTileEditorAddManualGroup() ?? string.Empty, new TileGroupEditModel
        {
            Color = "#11FFFF"
        });
        if (model is null)
        {
            return;
        }

        // The name is trimmed, the group gets a fresh id, and the new group is appended and
        // becomes the selection.
        var group = new TileGroupDefinition
        {
            Id = GuidHelper.GetUUID(),
            Name = model.Name.Trim(),
            Color = model.Color,
            Kind = TileGroupKind.Manual
        };
        Definition.Groups.Add(group);
        SelectGroup(group);
    }

    private async Task AddAutomaticGroups()
    {
        // The picker lists every known item group; the result carries the picked rows and one
        // shared header color.
        var model = new TileGroupPickerModel
        {
            Data = ItemGroups.ToList()
        };

        var result = await DialogService.Show<TileGroupPicker>(Loc.GetTileEditorAddAutomaticGroups() ?? string.Empty,
            parameters =>
            {
                parameters.Add(nameof(TileGroupPicker.ViewModel), model);
            },
            options =>
            {
                options.MinWidth = "70vw";
                options.AddConfirmCancelButton();
            }).Result;

        // Cancel, or a result that is not a picker model, leaves the schema untouched.
        if (result is not { HasConfirmed: true } || result.Data is not TileGroupPickerModel selected)
        {
            return;
        }

        // One ItemGroup-kind group is appended per picked item group, in selection order and all
        // with the same color; only the last one added is selected.
        TileGroupDefinition? lastAdded = null;
        foreach (var itemGroup in selected.SelectedItems)
        {
            lastAdded = new TileGroupDefinition
            {
                Id = GuidHelper.GetUUID(),
                Name = itemGroup.Name,
                Color = selected.TileHeaderHtmlColor,
                Kind = TileGroupKind.ItemGroup,
                ItemGroupId = itemGroup.Id,
                Items = new List<TileDefinition>()
            };
            Definition.Groups.Add(lastAdded);
        }

        if (lastAdded is not null)
        {
            SelectGroup(lastAdded);
        }
    }

    private async Task EditGroup(TileGroupDefinition group)
    {
        // An item-group group is re-pointed with a single-select picker preselected on its current
        // ItemGroupId. Its Items list, which holds the color overrides, is left as it is.
        if (group.Kind == TileGroupKind.ItemGroup)
        {
            var model = new TileGroupPickerModel
            {
                Data = ItemGroups.ToList(),
                TileHeaderHtmlColor = group.Color
            };

            var result = await DialogService.Show<TileGroupPicker>(Loc.GetTileEditorEditGroup() ?? string.Empty,
                parameters =>
                {
                    parameters.Add(nameof(TileGroupPicker.ViewModel), model);
                    parameters.Add(nameof(TileGroupPicker.SelectionMode), Telerik.Blazor.GridSelectionMode.Single);
                    parameters.Add(nameof(TileGroupPicker.SelectedItem), group.ItemGroupId ?? string.Empty);
                },
                options =>
                {
                    options.AddConfirmCancelButton();
                }).Result;

            if (result is { HasConfirmed: true } &&
                result.Data is TileGroupPickerModel selected &&
                selected.SelectedItems.FirstOrDefault() is { } selectedGroup)
            {
                group.Name = selectedGroup.Name;
                group.ItemGroupId = selectedGroup.Id;
                group.Color = selected.TileHeaderHtmlColor;
                SelectGroup(group);
            }

            return;
        }

        // Every other kind gets the plain name and color dialog, with the current values filled
        // in.
        var editModel = await ShowGroupDialog(Loc.GetTileEditorEditGroup() ?? string.Empty, new TileGroupEditModel
        {
            Name = group.Name,
            Color = group.Color
        });
        if (editModel is null)
        {
            return;
        }

        group.Name = editModel.Name.Trim();
        group.Color = editModel.Color;
        SelectGroup(group);
    }

    private async Task<TileGroupEditModel?> ShowGroupDialog(string title, TileGroupEditModel model)
    {
        // Returns the edited model only when the dialog was confirmed and produced a
        // TileGroupEditModel; any other outcome gives null.
        var result = await DialogService.Show<TileGroupEditDialog>(title,
            parameters =>
            {
                parameters.Add("ViewModel", model);
            },
            options =>
            {
                options.AddConfirmCancelButton();
            }).Result;

        return result is { HasConfirmed: true } && result.Data is TileGroupEditModel edited ? edited : null;
    }

    private void DeleteGroup(TileGroupDefinition group)
    {
        // A group not in the schema is ignored.
        var index = Definition.Groups.IndexOf(group);
        if (index < 0)
        {
            return;
        }

        Definition.Groups.RemoveAt(index);
        // Selects the group that took the deleted one's place, or the new last group. For example,
        // deleting C from A,B,C (index 2) leaves two groups, Math.Min(2, 1) gives 1, and B is
        // selected.
        SelectGroup(Definition.Groups.Count == 0 ? null : Definition.Groups[Math.Min(index, Definition.Groups.Count - 1)]);
    }

    private async Task AddItems()
    {
        // This also returns when nothing is selected, because a null Kind is not Manual.
        if (SelectedGroup?.Kind != TileGroupKind.Manual)
        {
            return;
        }

        var model = CreateItemPickerModel(SelectedGroup.Color);
        var result = await DialogService.Show<TileItemPicker>(Loc.GetTileEditorAddItems() ?? string.Empty,
            parameters =>
            {
                parameters.Add(nameof(TileItemPicker.SelectionMode), Telerik.Blazor.GridSelectionMode.Multiple);
                parameters.Add(nameof(TileItemPicker.ViewModel), model);
            },
            options =>
            {
                options.MinWidth = "80vw";
                options.AddConfirmCancelButton();
            }).Result;

        if (result is not { HasConfirmed: true } || result.Data is not TileItemPickerModel newItems)
        {
            return;
        }

        // Each picked item becomes a new tile with its own id, appended in pick order. The same
        // item may appear on several tiles, and a blank color is stored as null.
        foreach (var selected in newItems.SelectedItems)
        {
            SelectedGroup.Items.Add(new TileDefinition
            {
                Id = GuidHelper.GetUUID(),
                ItemId = selected.Id,
                Color = NormalizeColor(newItems.TileHeaderHtmlColor)
            });
        }
    }

    private async Task EditItem(TileDefinition tile)
    {
        // Falls back to a default group color when no group is selected.
        var model = CreateItemPickerModel(
            SelectedGroup?.Color ?? "#11FFFF",
            tile.Color);

        var result = await DialogService.Show<TileItemPicker>(Loc.GetTileEditorEditItem() ?? string.Empty,
            parameters =>
            {
                parameters.Add(nameof(TileItemPicker.SelectionMode), Telerik.Blazor.GridSelectionMode.Single);
                parameters.Add(nameof(TileItemPicker.SelectedItem), tile.ItemId);
                parameters.Add(nameof(TileItemPicker.ViewModel), model);
            },
            options =>
            {
                options.AddConfirmCancelButton();
            }).Result;

        if (result is not { HasConfirmed: true } ||
            result.Data is not TileItemPickerModel viewModel ||
            viewModel.SelectedItems.FirstOrDefault() is not { } selected)
        {
            return;
        }

        // Replaces the tile's item and color in place, keeping its id and position.
        tile.ItemId = selected.Id;
        tile.Color = NormalizeColor(viewModel.TileHeaderHtmlColor);
    }

    private TileItemPickerModel CreateItemPickerModel(string groupColor, string? tileColor = null)
    {
        // Maps item group ids to names case-insensitively, skipping null or empty ids; a repeated
        // id keeps the last name.
        var groupNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var group in ItemGroups)
        {
            if (!string.IsNullOrEmpty(group.Id))
            {
                groupNames[group.Id!] = group.Name;
            }
        }

        // The group name shown for each row is taken from the item's own ItemGroup, then from a
        // lookup of its Group id, then is left empty.
        return new TileItemPickerModel
        {
            GroupColor = groupColor,
            TileHeaderHtmlColor = tileColor,
            Data = Items.Select(item => new TileItemPickerRow
            {
                Id = item.Id,
                Name = item.Name,
                Price = item.Price,
                Barcode = item.Barcode,
                MeasurementUnit = item.MeasurementUnit,
                VATRateId = item.VATRateId,
                Group = item.Group,
                ItemGroup = item.ItemGroup,
                GroupName = item.ItemGroup?.Name ??
                            (string.IsNullOrEmpty(item.Group) || !groupNames.TryGetValue(item.Group, out var name)
                                ? string.Empty
                                : name)
            }).ToList()
        };
    }

    private async Task EditAutomaticItemColor(TileGroupDefinition group, ItemDto item)
    {
        // Uses the last matching tile, the same one SetAutomaticItemColor keeps when it collapses
        // duplicates.
        var existing = group.Items.LastOrDefault(tile =>
            string.Equals(tile.ItemId, item.Id, StringComparison.OrdinalIgnoreCase));
        var model = new TileItemColorEditModel
        {
            Color = existing?.Color,
            GroupColor = group.Color
        };

        var result = await DialogService.Show<TileItemColorEditDialog>(item.Name, parameters =>
        {
            parameters.Add(nameof(TileItemColorEditDialog.ViewModel), model);
        }, options =>
        {
            options.AddConfirmCancelButton();
        }).Result;

        if (result is not { HasConfirmed: true } || result.Data is not TileItemColorEditModel updated)
        {
            return;
        }

        SetAutomaticItemColor(group, item.Id, updated.Color);
        SelectGroup(group);
    }

    /// <summary>
    /// Holds at most one override tile per item id (case-insensitive) in the group. A blank color
    /// removes every override, so the item goes back to the group color. Otherwise the last match
    /// gets the color, or a new tile is appended, and the other matches are removed. For example,
    /// overrides [T1, T2] with color "red" keep T2 set to red and remove T1.
    /// </summary>
    private static void SetAutomaticItemColor(TileGroupDefinition group, string itemId, string? color)
    {
        var overrides = group.Items.Where(tile =>
            string.Equals(tile.ItemId, itemId, StringComparison.OrdinalIgnoreCase)).ToList();
        var normalized = NormalizeColor(color);

        if (normalized is null)
        {
            foreach (var existing in overrides)
            {
                group.Items.Remove(existing);
            }

            return;
        }

        var itemOverride = overrides.LastOrDefault();
        if (itemOverride is null)
        {
            itemOverride = new TileDefinition { Id = GuidHelper.GetUUID(), ItemId = itemId };
            group.Items.Add(itemOverride);
        }

        itemOverride.Color = normalized;
        foreach (var duplicate in overrides.Where(match => !ReferenceEquals(match, itemOverride)))
        {
            group.Items.Remove(duplicate);
        }
    }

    private static string? NormalizeColor(string? color)
    {
        // Only blank input is changed; any other value is returned as given, without trimming.
        return string.IsNullOrWhiteSpace(color) ? null : color;
    }

    private static void DeleteTile(TileGroupDefinition group, TileDefinition tile)
    {
        group.Items.Remove(tile);
    }

    private string GetItemName(string itemId)
    {
        // Falls back to the raw id when the item is unknown or has a blank name.
        return itemsById.TryGetValue(itemId, out var item) && !string.IsNullOrWhiteSpace(item.Name)
            ? item.Name
            : itemId;
    }

    private IEnumerable<ItemDto> GetAutomaticItems(TileGroupDefinition group)
    {
        // The match is case-insensitive. string.Equals treats two nulls as equal, so a group with
        // a null ItemGroupId lists the items whose Group is null.
        return Items.Where(item => string.Equals(item.Group, group.ItemGroupId, StringComparison.OrdinalIgnoreCase));
    }

    private int GetDisplayedItemCount(TileGroupDefinition group)
    {
        // A manual group counts its tiles. Any other kind counts the matching items, not its
        // override tiles.
        return group.Kind == TileGroupKind.Manual
            ? group.Items.Count
            : GetAutomaticItems(group).Count();
    }

    private IEnumerable<TileGroupDefinition> ManualMoveTargets(TileGroupDefinition source)
    {
        // A tile may only move to another manual group.
        return Definition.Groups.Where(group =>
            !ReferenceEquals(group, source) &&
            group.Kind == TileGroupKind.Manual);
    }

    private void SelectGroup(TileGroupDefinition? group)
    {
        SelectedGroup = group;
    }

    private void MoveGroup(TileGroupDefinition group, int offset)
    {
        Move(Definition.Groups, group, offset);
    }

    private static void MoveTile(TileGroupDefinition group, TileDefinition tile, int offset)
    {
        Move(group.Items, tile, offset);
    }

    /// <summary>
    /// Moves an item by a relative offset. For [A,B,C], moving A by +1 gives target 1, RemoveAt
    /// leaves [B,C], and Insert(1) gives [B,A,C]. An unknown item or a target outside the list does
    /// nothing.
    /// </summary>
    private static void Move<T>(List<T> items, T item, int offset)
    {
        var index = items.IndexOf(item);
        var target = index + offset;
        if (index < 0 || target < 0 || target >= items.Count)
        {
            return;
        }

        items.RemoveAt(index);
        items.Insert(target, item);
    }

    private void MoveTileToGroup(TileGroupDefinition source, TileDefinition tile, string? targetId)
    {
        // The target is looked up by id and must be a manual group; the tile is appended at its
        // end, and the target becomes the selection.
        var target = Definition.Groups.FirstOrDefault(group =>
            group.Id == targetId && group.Kind == TileGroupKind.Manual);
        if (target is null || ReferenceEquals(target, source))
        {
            return;
        }

        source.Items.Remove(tile);
        target.Items.Add(tile);
        SelectGroup(target);
    }

    private void BeginGroupDrag(TileGroupDefinition group)
    {
        // Clears any earlier drag first, so leftover tile fields cannot affect a group drop.
        EndDrag();
        draggedGroup = group;
    }

    private void BeginTileDrag(TileGroupDefinition source, TileDefinition tile)
    {
        EndDrag();
        draggedTileSource = source;
        draggedTile = tile;
    }

    [JSInvokable]
    public async Task HandlePointerDrop(
        string sourceKind,
        string sourceGroupId,
        string sourceTileId,
        string targetKind,
        string targetGroupId,
        string targetTileId)
    {
        HandlePointerDropCore(sourceKind, sourceGroupId, sourceTileId, targetKind, targetGroupId, targetTileId);
        await InvokeAsync(StateHasChanged);
    }

    private void HandlePointerDropCore(
        string sourceKind,
        string sourceGroupId,
        string sourceTileId,
        string targetKind,
        string targetGroupId,
        string targetTileId)
    {
        // The source group is looked up by id for both group drags and tile drags.
        var source = Definition.Groups.FirstOrDefault(group => group.Id == sourceGroupId);
        if (sourceKind == "group")
        {
            if (source is null)
            {
                return;
            }

            BeginGroupDrag(source);
            // Dropping past the last group moves the dragged group to the end.
            if (targetKind == "group-end")
            {
                DropGroupAtEnd();
                return;
            }

            var targetGroup = Definition.Groups.FirstOrDefault(group => group.Id == targetGroupId);
            if (targetGroup is not null)
            {
                DropOnGroup(targetGroup);
            }
            else
            {
                // An unknown target cancels the drag without any change.
                EndDrag();
            }

            return;
        }

        // Kinds other than "group" and "tile", and ids that do not resolve, return here before any
        // drag state is set.
        var tile = source?.Items.FirstOrDefault(item => item.Id == sourceTileId);
        if (sourceKind != "tile" || source is null || tile is null)
        {
            return;
        }

        BeginTileDrag(source, tile);
        var target = Definition.Groups.FirstOrDefault(group => group.Id == targetGroupId);
        if (targetKind == "tile-end" && target is not null)
        {
            DropTileAtEnd(target);
        }
        else if (targetKind == "tile" && target is not null)
        {
            // A drop on a tile id that is not in the target group is treated as a drop on the
            // group itself.
            var targetTile = target.Items.FirstOrDefault(item => item.Id == targetTileId);
            if (targetTile is not null)
            {
                DropOnTile(target, targetTile);
            }
            else
            {
                DropOnGroup(target);
            }
        }
        else if (targetKind == "group" && target is not null)
        {
            DropOnGroup(target);
        }
        else
        {
            EndDrag();
        }
    }

    private void DropOnGroup(TileGroupDefinition target)
    {
        // A dragged group takes the target group's position. A dragged tile is only moved into a
        // manual group; dropping it on any other kind changes nothing.
        if (draggedGroup is not null)
        {
            MoveToTargetPosition(Definition.Groups, draggedGroup, target);
        }
        else if (draggedTile is not null &&
                 draggedTileSource is not null &&
                 target.Kind == TileGroupKind.Manual)
        {
            MoveTileToGroup(draggedTileSource, draggedTile, target.Id);
        }

        EndDrag();
    }

    private void DropOnTile(TileGroupDefinition targetGroup, TileDefinition targetTile)
    {
        if (draggedTile is null ||
            draggedTileSource is null ||
            targetGroup.Kind != TileGroupKind.Manual ||
            ReferenceEquals(draggedTile, targetTile))
        {
            EndDrag();
            return;
        }

        // The target index is read before the removal. Dragging C onto A in [A,B,C] gives index 0
        // and the result [C,A,B]. Dragging A onto C gives index 2; the list shrinks to [B,C],
        // Math.Min(2, 2) gives 2, and the result is [B,C,A], so a downward move lands after the
        // target.
        var targetIndex = targetGroup.Items.IndexOf(targetTile);
        if (targetIndex >= 0 && draggedTileSource.Items.Remove(draggedTile))
        {
            targetGroup.Items.Insert(Math.Min(targetIndex, targetGroup.Items.Count), draggedTile);
            SelectGroup(targetGroup);
        }

        EndDrag();
    }

    private void DropTileAtEnd(TileGroupDefinition targetGroup)
    {
        // The tile is appended only if it was really removed from its source. This stops it from
        // ending up in two groups or from being added when the source no longer holds it.
        if (draggedTile is not null &&
            draggedTileSource is not null &&
            targetGroup.Kind == TileGroupKind.Manual &&
            draggedTileSource.Items.Remove(draggedTile))
        {
            targetGroup.Items.Add(draggedTile);
            SelectGroup(targetGroup);
        }

        EndDrag();
    }

    private void DropGroupAtEnd()
    {
        // Re-adding only after a successful Remove keeps a group that is no longer in the schema
        // from being added back.
        if (draggedGroup is not null && Definition.Groups.Remove(draggedGroup))
        {
            Definition.Groups.Add(draggedGroup);
        }

        EndDrag();
    }

    /// <summary>
    /// Same positioning as a tile dropped on a tile: an upward move lands before the target and a
    /// downward move lands after it. Dropping an element on itself, or a target that is not in the
    /// list, leaves the list unchanged.
    /// </summary>
    private static void MoveToTargetPosition<T>(List<T> items, T moving, T target)
    {
        if (EqualityComparer<T>.Default.Equals(moving, target))
        {
            return;
        }

        var targetIndex = items.IndexOf(target);
        if (targetIndex >= 0 && items.Remove(moving))
        {
            items.Insert(Math.Min(targetIndex, items.Count), moving);
        }
    }

    /// <summary>
    /// Called at the end of every drop path, whether or not the drop changed anything.
    /// </summary>
    private void EndDrag()
    {
        draggedGroup = null;
        draggedTileSource = null;
        draggedTile = null;
    }

    public async ValueTask DisposeAsync()
    {
        // The .NET reference is released first, so the script can no longer call back into this
        // instance while the module is being torn down.
        selfReference?.Dispose();
        if (dragDropModule is not null)
        {
            try
            {
                await dragDropModule.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
                // Navigation invalidated the circuit before module disposal.
            }
        }
    }
}
