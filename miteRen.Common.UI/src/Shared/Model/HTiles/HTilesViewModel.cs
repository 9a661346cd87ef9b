/*
 * Turns a tile schema's groups into tile items, optionally preceded by a catch-all tile, and
 * tracks a single selected item. Selection can be set either by item or by id, and both paths go
 * through SelectedItem, which keeps each item's IsSelected flag in step.
 */
using miteRen.Common.Models.TileSchemas;

namespace miteRen.Common.UI.Shared.Model.HTiles;

public sealed class HTileItem
{
    public string Id { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;

    public string TileHeaderHtmlColor { get; set; } = "#11FFFF";
    public bool IsSelected { get; set; }

    public string TextClass { get; set; } = "tileText"; 

    public TileGroupKind? Kind { get; set; }
    public string? ItemGroupId { get; set; }
    /// <summary>
    /// For Id "3" and Text "Bar" this yields "(3) Bar".
    /// </summary>
    public string IdText => "(" + Id + ") " + Text;
    public override string ToString() => Text;
}

public sealed class HTilesViewModel
{
    private HTileItem? selectedItem;

    public string? SelectedItemId
    {
        get => SelectedItem?.Id;
        // A null id, or one that matches no item, clears the selection; if ids are duplicated, the
        // first match wins.
        set => SelectedItem = value == null ? null : Items.FirstOrDefault(item => item.Id == value);
    }

    public HTileItem? SelectedItem
    {
        get => selectedItem;
        // Unflags the previous item first, so reselecting the same item still leaves it flagged.
        set
        {
            if (selectedItem != null)
                selectedItem.IsSelected = false;

            selectedItem = value;
            
            if (selectedItem != null)
                selectedItem.IsSelected = true;
        }
    }

    public bool AllowSelect { get; set; } = true;

    public bool ShowAllItemsTile { get; set; } = true;

    public string AllTilesCaption { get; set; } = "Vse";

    public List<HTileItem> Items { get; private set; } = new();

    

    public void Initialize(TileSchemaDefinition schema)
    {
        this.Items.Clear();

        if (this.ShowAllItemsTile)
            this.Items.Add(new HTileItem
            {
                Id = "-1",
                Text = this.AllTilesCaption,
                TileHeaderHtmlColor = "#7f7f7f",
            });

        this.Items.AddRange(schema.Groups.Select(group => new HTileItem
        {
            Id = group.Id,
            Text = group.Name,
            TileHeaderHtmlColor = group.Color,
            Kind = group.Kind,
            ItemGroupId = group.ItemGroupId

        }));

        // Selects the catch-all tile when it is shown, otherwise the first group, or nothing when
        // the list is empty.
        this.SelectedItemId = this.Items.FirstOrDefault()?.Id;

    }
}
