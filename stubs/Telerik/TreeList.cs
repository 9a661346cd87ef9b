// Stand-in for Telerik UI for Blazor tree list (not served): a table whose rows expand into the
// children named by ItemsField.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Telerik.Blazor.Components
{
    public class TelerikTreeList<TItem> : TelerikComponentBase, IGridOwner
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public string? ItemsField { get; set; }
        [Parameter] public RenderFragment? TreeListColumns { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public RenderFragment? NoDataTemplate { get; set; }
        [Parameter] public TreeListSelectionMode SelectionMode { get; set; }
        [Parameter] public IEnumerable<TItem>? SelectedItems { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }
        [Parameter] public decimal? RowHeight { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }

        private readonly List<IGridColumn> _columns = new();
        private readonly HashSet<object> _expanded = new();
        private bool _columnsChanged;

        /// <summary>
        /// Rebind only re-renders the current Data in this stub, while Telerik's Rebind also
        /// re-reads the data (calling OnRead when it is used) before rendering.
        /// </summary>
        public void Rebind() => InvokeAsync(StateHasChanged);

        void IGridOwner.AddColumn(IGridColumn column) { _columns.Add(column); _columnsChanged = true; }
        void IGridOwner.RemoveColumn(IGridColumn column) { _columns.Remove(column); InvokeAsync(StateHasChanged); }
        void IGridOwner.ColumnChanged() => InvokeAsync(StateHasChanged);
        public bool IsSelected(object item) => SelectedItems?.Contains((TItem)item) == true;
        Task IGridOwner.ToggleAll(bool selected) => Task.CompletedTask;
        Task IGridOwner.Search(string? text) => Task.CompletedTask;

        public async Task ToggleSelection(object item, bool? selected = null)
        {
            if (SelectionMode == TreeListSelectionMode.None) return;
            var on = selected ?? !IsSelected(item);
            var list = SelectionMode == TreeListSelectionMode.Single ? new List<TItem>() : SelectedItems?.ToList() ?? new List<TItem>();
            list.Remove((TItem)item);
            if (on) list.Add((TItem)item);
            SelectedItems = list;
            await SelectedItemsChanged.InvokeAsync(list);
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (_columnsChanged) { _columnsChanged = false; StateHasChanged(); }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-treelist k-grid", StyleOf("height", Height) + StyleOf("width", Width) + "overflow:auto;");
            b.OpenComponent<CascadingValue<IGridOwner>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)Body);
            b.CloseComponent();
            b.CloseElement();
        }

        private void Body(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "style", "display:none");
            b.AddContent(2, TreeListColumns);
            b.AddContent(3, ChildContent);
            b.CloseElement();
            var columns = _columns.Where(c => c.Visible).ToList();
            b.OpenElement(4, "table");
            b.AddAttribute(5, "class", "k-grid-table k-table");
            b.OpenElement(6, "thead");
            b.OpenElement(7, "tr");
            foreach (var col in columns)
            {
                b.OpenElement(8, "th");
                b.AddAttribute(9, "class", "k-header " + (col as GridColumnBase)?.HeaderClass);
                col.RenderHeader(b);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(10, "tbody");
            var any = false;
            foreach (var item in Data ?? Enumerable.Empty<TItem>()) { any = true; Row(b, item!, 0, columns); }
            if (!any)
            {
                b.OpenRegion(11);
                GridRows.NoRecords(b, columns.Count, NoDataTemplate);
                b.CloseRegion();
            }
            b.CloseElement();
            b.CloseElement();
        }

        private void Row(RenderTreeBuilder b, object item, int level, List<IGridColumn> columns)
        {
            var children = (Conv.Field(item, ItemsField) as IEnumerable)?.Cast<object>().ToList();
            var hasChildren = !string.IsNullOrEmpty(ItemsField) && children?.Count > 0;
            b.OpenRegion(20);
            GridRows.Row(b, null, item, columns, IsSelected(item) ? "k-table-row k-selected" : "k-table-row", RowHeight,
                e => e.AddAttribute(0, "onclick", EventCallback.Factory.Create(this, () => ToggleSelection(item))), (c, i) =>
                {
                    if (i != 0) return;
                    c.AddAttribute(0, "style", $"padding-left:{level * 1.5}em");
                    if (hasChildren)
                    {
                        c.OpenElement(1, "span");
                        c.AddAttribute(2, "class", "k-treelist-toggle");
                        c.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => { if (!_expanded.Remove(item)) _expanded.Add(item); }));
                        c.AddEventStopPropagationAttribute(4, "onclick", true);
                        c.AddContent(5, _expanded.Contains(item) ? "▾ " : "▸ ");
                        c.CloseElement();
                    }
                });
            b.CloseRegion();
            if (hasChildren && _expanded.Contains(item))
                foreach (var child in children!) Row(b, child, level + 1, columns);
        }
    }

    public class TreeListColumn : GridColumn
    {
        /// <summary>
        /// Expandable is never read in this stub: the expand toggle always goes into the first
        /// visible column, while Telerik places it in the column marked Expandable.
        /// </summary>
        [Parameter] public bool Expandable { get; set; }
    }
}
