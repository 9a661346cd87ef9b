// Stand-in for Telerik UI for Blazor grid (not served): a table with columns, paging, sorting, search,
// selection, command buttons, state and OnRead; an observable Data (INotifyCollectionChanged) redraws it when it changes.
using System.Collections;
using System.Collections.Specialized;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components.Common.Icon;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace Telerik.Blazor.Components
{
    public class GridReadEventArgs
    {
        public GridReadEventArgs(DataSourceRequest request) => Request = request;
        public DataSourceRequest Request { get; }
        public IEnumerable? Data { get; set; }
        public int Total { get; set; }
    }

    public class GridCommandEventArgs
    {
        public object? Item { get; set; }
        public string? Field { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsNew { get; set; }
    }

    public class TreeListCommandEventArgs : GridCommandEventArgs { }

    public class GridRowClickEventArgs
    {
        public object? Item { get; set; }
        public EventArgs? EventArgs { get; set; }
    }

    public class GridRowRenderEventArgs
    {
        public object? Item { get; set; }
        public string? Class { get; set; }
    }

    public class GridGroupHeaderTemplateContext
    {
        public string? Field { get; set; }
        public object? Value { get; set; }
        public int Count { get; set; }
    }

    public class GridColumnState
    {
        public GridColumnState() { }
        public GridColumnState(int index, string? width, bool? visible) { Index = index; Width = width; Visible = visible; }
        public string? Id { get; set; }
        public string? Field { get; set; }
        public int Index { get; set; }
        public string? Width { get; set; }
        public bool? Visible { get; set; }
        public bool Locked { get; set; }
    }

    public class GridState<TItem>
    {
        public int? Page { get; set; }
        public int? Skip { get; set; }
        public int? PageSize { get; set; }
        public ICollection<SortDescriptor> SortDescriptors { get; set; } = new List<SortDescriptor>();
        public ICollection<IFilterDescriptor> FilterDescriptors { get; set; } = new List<IFilterDescriptor>();
        public ICollection<GroupDescriptor> GroupDescriptors { get; set; } = new List<GroupDescriptor>();
        public ICollection<GridColumnState> ColumnStates { get; set; } = new List<GridColumnState>();
        public IEnumerable<TItem> SelectedItems { get; set; } = new List<TItem>();
        public IFilterDescriptor? SearchFilter { get; set; }
    }

    public class GridStateEventArgs<TItem>
    {
        public GridState<TItem> GridState { get; set; } = new();
        public string? PropertyName { get; set; }
    }

    /// <summary>What a column registers with its grid.</summary>
    public interface IGridColumn
    {
        string? Id { get; }
        string? Field { get; }
        bool Visible { get; }
        void RenderHeader(RenderTreeBuilder b);
        void RenderCell(RenderTreeBuilder b, object item);
    }

    /// <summary>The grid a column or toolbar item belongs to, cascaded by the grid.</summary>
    public interface IGridOwner
    {
        void AddColumn(IGridColumn column);
        void RemoveColumn(IGridColumn column);
        void ColumnChanged();
        bool IsSelected(object item);
        Task ToggleSelection(object item, bool? selected = null);
        Task ToggleAll(bool selected);
        Task Search(string? text);
    }

    /// <summary>What the grid and the tree list draw alike: the no-records row and a row of cells.</summary>
    internal static class GridRows
    {
        public static void NoRecords(RenderTreeBuilder b, int columns, RenderFragment? template)
        {
            b.OpenElement(0, "tr");
            b.AddAttribute(1, "class", "k-grid-norecords");
            b.OpenElement(2, "td");
            b.AddAttribute(3, "colspan", Math.Max(columns, 1));
            if (template != null) b.AddContent(4, template); else b.AddContent(5, "No records available.");
            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>The row's tr (class, height, the caller's events), then one td a column; cellStart begins a cell.</summary>
        public static void Row(RenderTreeBuilder b, object? key, object item, List<IGridColumn> columns, string cls, decimal? rowHeight,
            Action<RenderTreeBuilder> events, Action<RenderTreeBuilder, int>? cellStart = null)
        {
            b.OpenElement(6, "tr");
            b.SetKey(key);
            b.AddAttribute(7, "class", cls);
            if (rowHeight != null) b.AddAttribute(8, "style", $"height:{rowHeight}px");
            events(b);
            for (var i = 0; i < columns.Count; i++)
            {
                b.OpenElement(10, "td");
                b.AddAttribute(11, "class", "k-table-td");
                cellStart?.Invoke(b, i);
                columns[i].RenderCell(b, item);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class TelerikGrid<TItem> : TelerikComponentBase, IGridOwner, IDisposable
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public EventCallback<GridReadEventArgs> OnRead { get; set; }
        [Parameter] public RenderFragment? GridColumns { get; set; }
        /// <summary>Columns written straight inside the grid, without a GridColumns tag.</summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public RenderFragment? GridToolBarTemplate { get; set; }
        [Parameter] public RenderFragment? GridSettings { get; set; }
        [Parameter] public RenderFragment? NoDataTemplate { get; set; }
        [Parameter] public bool Pageable { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public int Page { get; set; } = 1;
        [Parameter] public EventCallback<int> PageChanged { get; set; }
        [Parameter] public bool Sortable { get; set; }
        [Parameter] public GridSelectionMode SelectionMode { get; set; }
        [Parameter] public IEnumerable<TItem>? SelectedItems { get; set; } = new List<TItem>();
        [Parameter] public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> OnSelectedItemsChanged { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> OnRowSelected { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> SelectionChanged { get; set; }
        [Parameter] public EventCallback<int> OnPageChange { get; set; }
        [Parameter] public EventCallback<int> OnPageChanged { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> OnSelectionChange { get; set; }
        [Parameter] public bool ColumnMenu { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowDoubleClick { get; set; }
        [Parameter] public Action<GridRowRenderEventArgs>? OnRowRender { get; set; }
        [Parameter] public EventCallback<GridStateEventArgs<TItem>> OnStateInit { get; set; }
        [Parameter] public EventCallback<GridStateEventArgs<TItem>> OnStateChanged { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public decimal? RowHeight { get; set; }
        [Parameter] public GridScrollMode ScrollMode { get; set; }
        /// <summary>
        /// FilterMode, FilterMenuType, ColumnMenu, ShowColumnMenu, Groupable, Reorderable,
        /// Resizable and Navigable are accepted but have no effect in this stub: it draws no filter
        /// row or menu, no column menu, no group panel, no drag or resize handles and no keyboard
        /// navigation, all of which Telerik provides when these are set.
        /// </summary>
        [Parameter] public GridFilterMode FilterMode { get; set; }
        [Parameter] public FilterMenuType FilterMenuType { get; set; }
        [Parameter] public bool Groupable { get; set; }
        [Parameter] public bool Reorderable { get; set; }
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public bool Navigable { get; set; }
        [Parameter] public bool ShowColumnMenu { get; set; }

        private readonly List<IGridColumn> _columns = new();
        private List<TItem> _view = new();
        private readonly List<SortDescriptor> _sorts = new();
        private readonly List<IFilterDescriptor> _filters = new();
        private readonly List<GroupDescriptor> _groups = new();
        private IFilterDescriptor? _search;
        private bool _initialized, _columnsChanged, _read;
        /// <summary>Data that tells of its changes (an ObservableCollection): the grid redraws when it changes.</summary>
        private INotifyCollectionChanged? _observed;

        /// <summary>The page shown (1-based) and the total row count of the last read.</summary>
        public int CurrentPage { get; set; } = 1;
        public int TotalCount { get; private set; }

        protected override async Task OnParametersSetAsync()
        {
            if (!_initialized)
            {
                _initialized = true;
                CurrentPage = Math.Max(Page, 1);
                var args = new GridStateEventArgs<TItem> { GridState = GetState() };
                await OnStateInit.InvokeAsync(args);
                Apply(args.GridState);
            }
            else if (Page != CurrentPage && Page > 0 && PageChanged.HasDelegate) CurrentPage = Page;
            if (!OnRead.HasDelegate || !_read) { _read = true; await ReadAsync(); }
            if (!ReferenceEquals(_observed, Data))
            {
                Dispose();
                _observed = OnRead.HasDelegate ? null : Data as INotifyCollectionChanged;
                if (_observed != null) _observed.CollectionChanged += DataChanged;
            }
        }

        private void DataChanged(object? sender, NotifyCollectionChangedEventArgs e) => Rebind();

        public void Dispose()
        {
            if (_observed != null) _observed.CollectionChanged -= DataChanged;
            _observed = null;
        }

        private void Apply(GridState<TItem>? state)
        {
            if (state == null) return;
            if (state.Page is int p) CurrentPage = p;
            if (state.PageSize is int s && s > 0) PageSize = s;
            _sorts.Clear(); _sorts.AddRange(state.SortDescriptors ?? new List<SortDescriptor>());
            _filters.Clear(); _filters.AddRange(state.FilterDescriptors ?? new List<IFilterDescriptor>());
            _groups.Clear(); _groups.AddRange(state.GroupDescriptors ?? new List<GroupDescriptor>());
            _search = state.SearchFilter;
            if (state.SelectedItems?.Any() == true) SelectedItems = state.SelectedItems.ToList();
        }

        public GridState<TItem> GetState() => new()
        {
            Page = CurrentPage, PageSize = PageSize, Skip = (CurrentPage - 1) * PageSize,
            SortDescriptors = _sorts.ToList(), FilterDescriptors = _filters.ToList(), SearchFilter = _search,
            GroupDescriptors = _groups.ToList(),
            SelectedItems = SelectedItems?.ToList() ?? new List<TItem>(),
            ColumnStates = _columns.Select((c, i) => new GridColumnState { Id = c.Id, Field = c.Field, Index = i, Visible = c.Visible }).ToList()
        };

        public async Task SetStateAsync(GridState<TItem>? state)
        {
            Apply(state ?? new GridState<TItem>());
            await ReadAsync();
            StateHasChanged();
        }

        private async Task ChangedAsync(string property)
        {
            await ReadAsync();
            await OnStateChanged.InvokeAsync(new GridStateEventArgs<TItem> { GridState = GetState(), PropertyName = property });
            StateHasChanged();
        }

        /// <summary>Reads the current page again: through OnRead, or from Data.</summary>
        public void Rebind() => _ = InvokeAsync(async () => { await ReadAsync(); StateHasChanged(); });

        private async Task ReadAsync()
        {
            // With ScrollMode Virtual and no Pageable, only the first PageSize rows are read and
            // shown, and nothing reaches the rest; Telerik instead loads further rows as the user
            // scrolls.
            var request = new DataSourceRequest
            {
                Page = CurrentPage, PageSize = Pageable || ScrollMode == GridScrollMode.Virtual ? PageSize : 0,
                Skip = Pageable ? (CurrentPage - 1) * PageSize : 0, Groups = _groups.ToList(),
                Sorts = _groups.Cast<SortDescriptor>().Concat(_sorts).ToList(),
                Filters = _filters.Concat(_search != null ? new[] { _search } : Array.Empty<IFilterDescriptor>()).ToList()
            };
            if (OnRead.HasDelegate)
            {
                var args = new GridReadEventArgs(request);
                await OnRead.InvokeAsync(args);
                _view = args.Data?.Cast<TItem>().ToList() ?? new List<TItem>();
                TotalCount = args.Total;
            }
            else
            {
                var result = (Data ?? Enumerable.Empty<TItem>()).ToDataSourceResult(request);
                _view = result.Data.Cast<TItem>().ToList();
                TotalCount = result.Total;
            }
        }

        private async Task GoTo(int page)
        {
            CurrentPage = page;
            await PageChanged.InvokeAsync(page);
            await OnPageChange.InvokeAsync(page);
            await OnPageChanged.InvokeAsync(page);
            await ChangedAsync("Page");
        }

        private async Task SortBy(string field)
        {
            var current = _sorts.FirstOrDefault(s => s.Member == field);
            _sorts.Clear();
            if (current == null) _sorts.Add(new SortDescriptor(field, ListSortDirection.Ascending));
            else if (current.SortDirection == ListSortDirection.Ascending) _sorts.Add(new SortDescriptor(field, ListSortDirection.Descending));
            await ChangedAsync("SortDescriptors");
        }

        void IGridOwner.AddColumn(IGridColumn column) { _columns.Add(column); _columnsChanged = true; }
        void IGridOwner.RemoveColumn(IGridColumn column) { _columns.Remove(column); _columnsChanged = true; InvokeAsync(StateHasChanged); }
        void IGridOwner.ColumnChanged() => InvokeAsync(StateHasChanged);

        public bool IsSelected(object item) => SelectedItems?.Contains((TItem)item) == true;

        public async Task ToggleSelection(object item, bool? selected = null)
        {
            if (SelectionMode == GridSelectionMode.None) return;
            var t = (TItem)item;
            var list = SelectionMode == GridSelectionMode.Single ? new List<TItem>() : SelectedItems?.ToList() ?? new List<TItem>();
            var on = selected ?? !IsSelected(item);
            list.Remove(t);
            if (on) list.Add(t);
            SelectedItems = list;
            await SelectionRaised();
        }

        public async Task ToggleAll(bool selected)
        {
            // SelectAllMode is ignored, so select-all always takes the rows of the current page;
            // Telerik with SelectAllMode.All selects every item of the data.
            SelectedItems = selected ? _view.ToList() : new List<TItem>();
            await SelectionRaised();
        }

        private async Task SelectionRaised()
        {
            var selected = SelectedItems ?? Enumerable.Empty<TItem>();
            await SelectedItemsChanged.InvokeAsync(selected);
            await OnSelectedItemsChanged.InvokeAsync(selected);
            await OnRowSelected.InvokeAsync(selected);
            await SelectionChanged.InvokeAsync(selected);
            await OnSelectionChange.InvokeAsync(selected);
            StateHasChanged();
        }

        /// <summary>Search-box text: a Contains filter over the string fields of the columns, OR-ed.</summary>
        public async Task Search(string? text)
        {
            _search = null;
            if (!string.IsNullOrEmpty(text))
            {
                var c = new CompositeFilterDescriptor { LogicalOperator = FilterCompositionLogicalOperator.Or };
                foreach (var col in _columns.Where(c => !string.IsNullOrEmpty(c.Field) && typeof(TItem).GetProperty(c.Field!)?.PropertyType == typeof(string)))
                    c.FilterDescriptors.Add(new FilterDescriptor(col.Field!, FilterOperator.Contains, text));
                _search = c;
            }
            CurrentPage = 1;
            await ChangedAsync("SearchFilter");
        }

        protected override void OnAfterRender(bool firstRender)
        {
            if (_columnsChanged) { _columnsChanged = false; StateHasChanged(); }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-grid", StyleOf("height", Height) + StyleOf("width", Width) + "overflow:auto;");
            b.OpenComponent<CascadingValue<IGridOwner>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)Body);
            b.CloseComponent();
            b.CloseElement();
        }

        private void Body(RenderTreeBuilder b)
        {
            b.AddContent(0, GridSettings);
            if (GridToolBarTemplate != null)
            {
                b.OpenElement(1, "div");
                b.AddAttribute(2, "class", "k-toolbar k-grid-toolbar");
                b.AddContent(3, GridToolBarTemplate);
                b.CloseElement();
            }
            b.OpenElement(4, "div");
            b.AddAttribute(5, "style", "display:none");
            b.AddContent(6, c => { c.AddContent(0, GridColumns); c.AddContent(1, ChildContent); });
            b.CloseElement();

            var columns = _columns.Where(c => c.Visible).ToList();
            b.OpenElement(7, "table");
            b.AddAttribute(8, "class", "k-grid-table k-table");
            b.OpenElement(9, "thead");
            b.OpenElement(10, "tr");
            foreach (var col in columns)
            {
                b.OpenElement(11, "th");
                b.AddAttribute(12, "class", "k-header k-table-th");
                if (Sortable && col is GridColumn { Sortable: true, Field: { Length: > 0 } field })
                {
                    b.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, () => SortBy(field)));
                    b.AddAttribute(14, "style", "cursor:pointer");
                    var sort = _sorts.FirstOrDefault(s => s.Member == field);
                    col.RenderHeader(b);
                    if (sort != null) b.AddContent(15, sort.SortDirection == ListSortDirection.Ascending ? " ▲" : " ▼");
                }
                else col.RenderHeader(b);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(16, "tbody");
            if (_view.Count == 0)
            {
                b.OpenRegion(17);
                GridRows.NoRecords(b, columns.Count, NoDataTemplate);
                b.CloseRegion();
            }
            if (_groups.Count == 0)
                foreach (var item in _view) Row(b, item, columns);
            else
            {
                // Only the first group descriptor forms group rows here, though the rest still
                // order the rows through the sorts in ReadAsync; Telerik nests a group level for
                // every further descriptor.
                var group = _groups[0];
                var column = _columns.OfType<GridColumn>().FirstOrDefault(c => c.Field == group.Member);
                foreach (var rows in _view.GroupBy(i => Conv.Field(i, group.Member)))
                {
                    var context = new GridGroupHeaderTemplateContext { Field = group.Member, Value = rows.Key, Count = rows.Count() };
                    b.OpenElement(41, "tr");
                    b.AddAttribute(42, "class", "k-grouping-row");
                    b.OpenElement(43, "td");
                    b.AddAttribute(44, "colspan", Math.Max(columns.Count, 1));
                    if (column?.GroupHeaderTemplate != null) b.AddContent(45, column.GroupHeaderTemplate(context));
                    else b.AddContent(46, $"{column?.Title ?? group.Member}: {Conv.Text(rows.Key)}");
                    b.CloseElement();
                    b.CloseElement();
                    foreach (var item in rows) Row(b, item, columns);
                }
            }
            b.CloseElement();
            b.CloseElement();
            if (Pageable) Pager(b);
        }

        private void Row(RenderTreeBuilder b, TItem item, List<IGridColumn> columns)
        {
            var render = new GridRowRenderEventArgs { Item = item };
            OnRowRender?.Invoke(render);
            b.OpenRegion(23);
            GridRows.Row(b, item, item!, columns, $"k-master-row k-table-row {(IsSelected(item!) ? "k-selected" : "")} {render.Class}".Trim(), RowHeight, r =>
            {
                r.AddAttribute(0, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async e =>
                {
                    await OnRowClick.InvokeAsync(new GridRowClickEventArgs { Item = item, EventArgs = e });
                    // A click makes the row the selection; Ctrl+click adds or removes it.
                    if (SelectionMode != GridSelectionMode.None && !_columns.OfType<GridCheckboxColumn>().Any(c => c.CheckBoxOnlySelection))
                    {
                        // Shift+click range selection, which Telerik offers in multiple selection
                        // mode, is not handled here.
                        if (!e.CtrlKey && !e.MetaKey) SelectedItems = new List<TItem>();
                        await ToggleSelection(item!, e.CtrlKey || e.MetaKey ? null : true);
                    }
                }));
                r.AddAttribute(1, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, e => OnRowDoubleClick.InvokeAsync(new GridRowClickEventArgs { Item = item, EventArgs = e })));
            });
            b.CloseRegion();
        }

        private void Pager(RenderTreeBuilder b)
        {
            var pages = Math.Max(1, (TotalCount + PageSize - 1) / Math.Max(PageSize, 1));
            b.OpenElement(30, "div");
            b.AddAttribute(31, "class", "k-pager k-grid-pager");
            PagerButton(b, "‹", CurrentPage - 1, CurrentPage > 1);
            for (var p = 1; p <= pages; p++) PagerButton(b, p.ToString(), p, p != CurrentPage);
            PagerButton(b, "›", CurrentPage + 1, CurrentPage < pages);
            b.OpenElement(32, "span");
            b.AddAttribute(33, "class", "k-pager-info");
            b.AddContent(34, $"{(TotalCount == 0 ? 0 : (CurrentPage - 1) * PageSize + 1)} - {Math.Min(CurrentPage * PageSize, TotalCount)} / {TotalCount}");
            b.CloseElement();
            b.CloseElement();
        }

        private void PagerButton(RenderTreeBuilder b, string text, int page, bool enabled)
        {
            b.OpenElement(35, "button");
            b.AddAttribute(36, "type", "button");
            b.AddAttribute(37, "class", "k-button k-pager-nav" + (!enabled && text == page.ToString() ? " k-selected" : ""));
            b.AddAttribute(38, "disabled", !enabled);
            b.AddAttribute(39, "onclick", EventCallback.Factory.Create(this, () => GoTo(page)));
            b.AddContent(40, text);
            b.CloseElement();
        }
    }

    /// <summary>Registers itself with the cascaded grid; renders nothing in place.</summary>
    public abstract class GridColumnBase : TelerikComponentBase, IGridColumn, IDisposable
    {
        [CascadingParameter] public IGridOwner? Grid { get; set; }
        [Parameter] public string? Field { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string? HeaderClass { get; set; }
        [Parameter] public decimal? MinResizableWidth { get; set; }
        [Parameter] public decimal? MaxResizableWidth { get; set; }
        [Parameter] public bool Lockable { get; set; } = true;
        [Parameter] public bool Locked { get; set; }
        [Parameter] public bool Resizable { get; set; } = true;
        [Parameter] public bool Reorderable { get; set; } = true;
        [Parameter] public bool ShowColumnChooser { get; set; } = true;
        [Parameter] public bool ShowColumnMenu { get; set; } = true;
        [Parameter] public bool VisibleInColumnChooser { get; set; } = true;
        [Parameter] public RenderFragment? HeaderTemplate { get; set; }

        private string? _title;

        protected override void OnInitialized() { _title = Title; Grid?.AddColumn(this); }

        /// <summary>The grid draws the header before its columns take new parameters, so a changed title redraws it.</summary>
        protected override void OnParametersSet()
        {
            if (_title != Title) { _title = Title; Grid?.ColumnChanged(); }
        }

        public void Dispose() => Grid?.RemoveColumn(this);
        protected override void BuildRenderTree(RenderTreeBuilder b) { }

        public virtual void RenderHeader(RenderTreeBuilder b)
        {
            if (HeaderTemplate != null) b.AddContent(0, HeaderTemplate); else b.AddContent(1, Title ?? Field);
        }

        public abstract void RenderCell(RenderTreeBuilder b, object item);
    }

    public class GridColumn : GridColumnBase
    {
        [Parameter] public RenderFragment<object>? Template { get; set; }
        [Parameter] public string? DisplayFormat { get; set; }
        [Parameter] public ColumnTextAlign? TextAlign { get; set; }
        [Parameter] public bool Sortable { get; set; } = true;
        [Parameter] public bool Filterable { get; set; } = true;
        [Parameter] public bool Editable { get; set; } = true;
        [Parameter] public Type? FieldType { get; set; }
        [Parameter] public bool Groupable { get; set; } = true;
        [Parameter] public RenderFragment<GridGroupHeaderTemplateContext>? GroupHeaderTemplate { get; set; }

        public override void RenderCell(RenderTreeBuilder b, object item)
        {
            if (TextAlign != null) b.AddAttribute(0, "style", $"text-align:{TextAlign.ToString()!.ToLowerInvariant()}");
            if (Template != null) b.AddContent(1, Template(item));
            else b.AddContent(2, Conv.Text(Conv.Field(item, Field), DisplayFormat));
        }
    }

    /// <summary>Row-level command buttons; the row item reaches them through a cascading GridCommandContext.</summary>
    public class GridCommandColumn : GridColumnBase
    {
        [Parameter] public RenderFragment<object>? ChildContent { get; set; }

        public override void RenderCell(RenderTreeBuilder b, object item)
        {
            // A click on a command button does not raise the row's click.
            b.AddEventStopPropagationAttribute(0, "onclick", true);
            b.OpenComponent<CascadingValue<GridCommandContext>>(1);
            b.AddComponentParameter(2, "Value", new GridCommandContext(item));
            b.AddComponentParameter(3, "ChildContent", ChildContent?.Invoke(item));
            b.CloseComponent();
        }
    }

    public record GridCommandContext(object Item);

    /// <summary>A button in a command column; OnClick gets the row's item.</summary>
    public abstract class CommandButtonBase : TelerikComponentBase
    {
        [CascadingParameter] public GridCommandContext? Row { get; set; }
        [Parameter] public string? Command { get; set; }
        [Parameter] public bool ShowInEdit { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public object? Icon { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? FillMode { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected abstract Task Click();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<TelerikButton>(0);
            b.AddComponentParameter(1, "Class", Class);
            b.AddComponentParameter(2, "Icon", Icon);
            b.AddComponentParameter(3, "Title", Title);
            b.AddComponentParameter(4, "FillMode", FillMode);
            b.AddComponentParameter(5, "Size", Size);
            b.AddComponentParameter(6, "Enabled", Enabled);
            b.AddComponentParameter(7, "ButtonType", ButtonType.Button);
            b.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
            b.AddComponentParameter(9, "ChildContent", ChildContent);
            b.CloseComponent();
        }
    }

    public class GridCommandButton : CommandButtonBase
    {
        [Parameter] public EventCallback<GridCommandEventArgs> OnClick { get; set; }
        /// <summary>
        /// Command and ShowInEdit are not acted on: Edit, Save, Cancel and Delete only raise
        /// OnClick, with no edit mode, whereas Telerik runs its built-in row editing for these
        /// commands.
        /// </summary>
        protected override Task Click() => OnClick.InvokeAsync(new GridCommandEventArgs { Item = Row?.Item });
    }

    public class TreeListCommandButton : CommandButtonBase
    {
        [Parameter] public EventCallback<TreeListCommandEventArgs> OnClick { get; set; }
        protected override Task Click() => OnClick.InvokeAsync(new TreeListCommandEventArgs { Item = Row?.Item });
    }

    public class GridCheckboxColumn : GridColumnBase
    {
        [Parameter] public bool SelectAll { get; set; }
        [Parameter] public GridSelectAllMode SelectAllMode { get; set; }
        [Parameter] public bool CheckBoxOnlySelection { get; set; }

        /// <summary>
        /// This header checkbox is never drawn checked or indeterminate from the current selection,
        /// unlike Telerik, whose select-all box follows it.
        /// </summary>
        public override void RenderHeader(RenderTreeBuilder b)
        {
            if (!SelectAll) return;
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "class", "k-checkbox");
            b.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Grid!.ToggleAll(e.Value is true)));
            b.CloseElement();
        }

        public override void RenderCell(RenderTreeBuilder b, object item)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "class", "k-checkbox");
            b.AddAttribute(3, "checked", Grid?.IsSelected(item) == true);
            b.AddEventStopPropagationAttribute(4, "onclick", true);
            b.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Grid!.ToggleSelection(item, e.Value is true)));
            b.CloseElement();
        }
    }

    public class GridSearchBox : TelerikComponentBase
    {
        [CascadingParameter] public IGridOwner? Grid { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public int DebounceDelay { get; set; } = 300;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            Attrs(b, "k-input k-searchbox", StyleOf("width", Width));
            b.AddAttribute(5, "type", "search");
            b.AddAttribute(6, "placeholder", Placeholder);
            // DebounceDelay is ignored, so every keystroke searches and rereads at once; Telerik
            // waits for the delay after typing stops.
            b.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Grid?.Search(e.Value?.ToString()) ?? Task.CompletedTask));
            b.CloseElement();
        }
    }

    /// <summary>
    /// These settings are never read: the grid's pager shows a button for every page and no
    /// page-size list or page input, whereas Telerik uses ButtonCount, PageSizes and InputType from
    /// them.
    /// </summary>
    public class GridPagerSettings : ComponentBase
    {
        [Parameter] public PagerInputType InputType { get; set; }
        [Parameter] public int ButtonCount { get; set; }
        [Parameter] public bool Adaptive { get; set; }
        [Parameter] public bool Responsive { get; set; }
        [Parameter] public List<int?>? PageSizes { get; set; }
    }
}
