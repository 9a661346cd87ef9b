/*
 * Combines the shared GridColumnsModel base with the item grid columns, which start from their
 * defaults.
 */
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Model.PresetView;
[Serializable]
public class ItemGridSettingsModel:GridColumnsModel
{
    public ItemGridColumnsModel Columns { get; set; } = new ItemGridColumnsModel();
}
