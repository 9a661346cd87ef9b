/*
 * Shows document items in a paged, single-select Telerik grid whose render tree is built by hand
 * rather than from markup. Each page is filled by handing the grid's read request to the supplied
 * model. The captured grid instance is stored back on that model so that a reload can rebind it.
 * On desktop, column layout is restored from and saved to the register layout service under one
 * key. After the first render, a JS resize observer reports the container width back to the
 * component, which resizes the pager. Layout-change events from the service trigger a re-render,
 * and disposal detaches both the event handler and the observer.
 */
using System.Text.Json;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Presentation.Client.Model.DataGridItems;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Implements IAsyncDisposable so that the layout-service subscription and the JS resize observer
/// set up during its lifetime are released in DisposeAsync.
/// </summary>
public class DataGridItems<T, TItem, H> : ComponentBase, IAsyncDisposable
    where T : DocumentHeadDto
    where TItem : DocumentItemDto
    where H : RegisterHeaderViewModel<T> {
    #region Data
    /// <summary>
    /// Unique per instance, so several grids on one page each get their own scroll indicator and
    /// resize observer; the "N" format yields 32 hex digits with no hyphens.
    /// </summary>
    private readonly string GridContainerId = $"data-grid-items-{Guid.NewGuid():N}";
    /// <summary>
    /// Stays null until the first render creates it; DisposeAsync uses that null to decide whether
    /// there is an observer to detach and a reference to dispose.
    /// </summary>
    private DotNetObjectReference<DataGridItems<T, TItem, H>> ResizeObserverReference { get; set; }
    /// <summary>
    /// Dereferenced without a null check while rendering, so it must be supplied; it provides row
    /// height, page size, ReadItems and IsInventoryLoading, and it receives the captured grid.
    /// </summary>
    [Parameter] public DataGridItemsViewModel<T, TItem, H> Model { get; set; }
    [Parameter] public bool Resizable { get; set; } = false;
    [Parameter] public bool Reorderable { get; set; } = false;
    [Parameter] public bool ColumnsSelectable { get; set; } = false;
    /// <summary>
    /// Both flags are passed unchanged to Model.ReadItems on every grid read.
    /// </summary>
    [Parameter] public bool DisallowAdvance { get; set; } = true;
    [Parameter] public bool DisallowVoucher { get; set; } = true;
    /// <summary>
    /// Raised on a row double-click; the argument is null when the clicked row is not a
    /// RegisterDataGridItem.
    /// </summary>
    [Parameter] public EventCallback<RegisterDataGridItem> OnItemClicked { get; set; }
    [Parameter] public EventCallback OnGridStateChanged { get; set; }

    [CascadingParameter] public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; set; }
    [CascadingParameter] public AppContextProvider AppContext { get; set; }

    [Inject] private ICommonParametersLoader ParametersLoader { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private RegisterLayoutService RegisterLayoutService { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Captured from the indicator div and handed to the JS indicator after every render.
    /// </summary>
    private ElementReference ScrollIndicator;

    /// <summary>
    /// For example, a 550px container gives floor((550-210)/34) = 10 buttons, 300px gives
    /// floor(90/34) = 2, and 200px gives -1, which is clamped up to 1.
    /// </summary>
    private const int MinPagerButtonCount = 1;
    private const int MaxPagerButtonCount = 10;
    private const double PagerStaticWidth = 210;
    private const double PagerButtonWidth = 34;
    /// <summary>
    /// Starts at the maximum until the first resize callback reports a real width.
    /// </summary>
    private int PagerButtonCount { get; set; } = 10;

    /// <summary>
    /// Emitted as raw markup after the wrapper; it hides the grid's own content scrollbar, and the
    /// separate scroll indicator is shown instead.
    /// </summary>
    private const string GridStyles = """
        <style>

            .items-grid-wrapper {
                height: 100%;
                width: 100%;
                position: relative;
            }

            .items-grid-scroll-indicator {
                bottom: var(--scroll-indicator-bottom, 38px);
                z-index: 2;
            }

            .items-grid-hidden-scrollbar .k-grid-content {
                -ms-overflow-style: none;
                scrollbar-width: none;
            }

            .items-grid-hidden-scrollbar .k-grid-content::-webkit-scrollbar {
                width: 0 !important;
                height: 0 !important;
                display: none;
            }

            .header-background .k-grid-header {
                background-color: white;
            }

            .header-background th {
                background-color: white;
            }

            .k-command-cell {
                display: revert;
                height: inherit;
                width: inherit;
                text-align: center !important;
                vertical-align: middle !important
            }

            th.ColumnHeaderNoButton > .k-grid-header-menu {
                visibility: hidden;
            }

            .CompoundItem {
                background-color: #ffb8b3;
            }

            .SearchInventoryIcon {
                margin-left: 30px;
            }

            .CompoundItemIcon {
                margin-left: 5px;
            }

            .CompoundItemIcon:hover {
                background-color: #f5f5f5 !important;
            }
        </style>
        """;
    #endregion

    #region Layout
    /// <summary>
    /// Sequence numbers are fixed literals so the diffing stays stable between renders; the
    /// settings and column fragments are separate render fragments and use their own numbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", GridContainerId);
        builder.AddAttribute(2, "class", "items-grid-wrapper");

        builder.OpenComponent<TelerikGrid<RegisterDataGridItem>>(3);
        // The extra class is added only when columns can be resized or reordered; otherwise the
        // string ends in a harmless trailing space.
        builder.AddComponentParameter(4, "Class", "header-background items-grid-hidden-scrollbar " + (Resizable || Reorderable ? "grid-columns-editable" : ""));
        builder.AddComponentParameter(5, "Height", "100%");
        builder.AddComponentParameter(6, "Width", "100%");
        builder.AddComponentParameter(7, "ScrollMode", GridScrollMode.Scrollable);
        builder.AddComponentParameter(8, "SelectionMode", GridSelectionMode.Single);
        builder.AddComponentParameter(9, "Pageable", true);
        // The cast makes the boxed value a decimal, because component parameters passed this way
        // are assigned without any conversion.
        builder.AddComponentParameter(10, "RowHeight", (decimal)Model.RowHeight);
        builder.AddComponentParameter(11, "Navigable", true);
        builder.AddComponentParameter(12, "Resizable", Resizable);
        builder.AddComponentParameter(13, "Reorderable", Reorderable);
        // Called whenever the grid needs a page, including after Rebind; the model fills the
        // grid's read arguments synchronously.
        builder.AddComponentParameter(14, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, args => {
            Model.ReadItems(args, DisallowAdvance, DisallowVoucher);
        }));
        builder.AddComponentParameter(15, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<RegisterDataGridItem>>(this, OnStateInitHandler));
        builder.AddComponentParameter(16, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<RegisterDataGridItem>>(this, OnStateChangedHandler));
        builder.AddComponentParameter(17, "OnRowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowDblClicked));
        builder.AddComponentParameter(18, "PageSize", Model.PageSize);
        builder.AddComponentParameter(19, "ShowColumnMenu", ColumnsSelectable);
        builder.AddComponentParameter(20, "GridSettings", (RenderFragment)BuildGridSettings);
        builder.AddComponentParameter(25, "GridColumns", (RenderFragment)BuildGridColumns);
        // Publishing the grid on the model is what lets ReloadData, and anything else holding the
        // model, call Rebind.
        builder.AddComponentReferenceCapture(154, value => Model.Grid = (TelerikGrid<RegisterDataGridItem>)value);
        builder.CloseComponent();

        // Placed inside the wrapper after the grid, so the CSS bottom offset positions it over the
        // grid's lower edge.
        builder.OpenElement(156, "div");
        builder.AddAttribute(157, "class", "scroll-indicator items-grid-scroll-indicator");
        builder.AddElementReferenceCapture(158, value => ScrollIndicator = value);
        builder.AddMarkupContent(159, "<div class=\"arrow\"></div>");
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(161, GridStyles);
    }

    /// <summary>
    /// ButtonCount is read at render time, so changing PagerButtonCount and re-rendering is enough
    /// to resize the pager.
    /// </summary>
    private void BuildGridSettings(RenderTreeBuilder builder) {
        builder.OpenComponent<GridPagerSettings>(21);
        builder.AddComponentParameter(22, "InputType", PagerInputType.Buttons);
        builder.AddComponentParameter(23, "Responsive", false);
        builder.AddComponentParameter(24, "ButtonCount", PagerButtonCount);
        builder.CloseComponent();
    }

    /// <summary>
    /// The first five columns are always shown; the rest appear only on non-mobile devices.
    /// Consignator and comparison code default to hidden when common parameters are null. Purchase
    /// price is shown only when permissions exist and explicitly allow it, so null permissions also
    /// hide it.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder) {
        BuildColumn(builder, 26, "BarcodeOrId", "BarcodeOrId", Loc.Get("Items.BarcodeOrID"));
        BuildColumn(builder, 35, "Item.Name", "Item.Name", Loc.Get("Items.Name"));
        BuildColumn(builder, 44, "Item.Name2", "Item.Name2", Loc.Get("Items.Name2"));
        BuildColumn(builder, 53, "Item.RegisterDataGridItem.Item.Price", "Item.Price", Loc.Get("Items.Price"), numeric: true, width: "130px");
        BuildColumn(builder, 65, "Inventory", "Inventory", Loc.Get("Items.Stock"), numeric: true, template: InventoryTemplate);

        if (!MobileHelper.IsMobile) {
            BuildColumn(builder, 83, "Item.ItemGroup.RegisterDataGridItem.Item.ItemGroup.Name", "Item.ItemGroup.Name", Loc.Get("Items.GroupName"));
            BuildColumn(builder, 92, "Item.RegisterDataGridItem.Item.Barcode", "Item.Barcode", Loc.Get("Items.Barcode"));
            BuildColumn(builder, 101, "Item.MeasurementUnit", "Item.MeasurementUnit", Loc.Get("Items.Unit"));
            BuildColumn(builder, 110, "ItemType", "ItemType", Loc.Get("Items.Type"));

            if (ParametersLoader.CommonParameters?.EnableConsignation ?? false) {
                BuildColumn(builder, 118, "Item.Consignator", "Item.Consignator", Loc.Get("Items.Consignator"));
            }

            BuildColumn(builder, 126, "Item.Supplier", "Item.Supplier", Loc.Get("Items.Supplier"));

            if (ParametersLoader.Permissions?.ForbidViewingPurchasePrices == false) {
                BuildColumn(builder, 134, "Item.PurchasePrice", "Item.PurchasePrice", Loc.Get("Items.PurchasePrice"), numeric: true);
            }

            if (ParametersLoader.CommonParameters?.EnableComparisonCode ?? false) {
                // Renders the comparison code as plain text; a row with no Item produces empty
                // content.
                BuildColumn(builder, 144, "Item.ComparisonCode", "Item.ComparisonCode", Loc.Get("Items.ComparisonCode"),
                    template: context => cell => cell.AddContent(0, ((RegisterDataGridItem)context).Item?.ComparisonCode));
            }
        }
    }

    /// <summary>
    /// Each column is wrapped in its own region so the inner sequence numbers 0–11 can be reused by
    /// every call. Numeric columns show two decimals, right-aligned, so 12.5 appears as "12.50".
    /// Sorting, filtering and locking are disabled on every column.
    /// </summary>
    private static void BuildColumn(RenderTreeBuilder builder, int sequence, string id, string field, string title,
        bool numeric = false, string? width = null, RenderFragment<object>? template = null) {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Id", id);
        builder.AddComponentParameter(2, "Field", field);
        builder.AddComponentParameter(3, "Title", title);
        builder.AddComponentParameter(4, "MinResizableWidth", 75m);
        if (numeric) {
            builder.AddComponentParameter(5, "DisplayFormat", "{0:F2}");
            builder.AddComponentParameter(6, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
        }
        if (width != null) {
            builder.AddComponentParameter(7, "Width", width);
        }
        builder.AddComponentParameter(8, "Sortable", false);
        builder.AddComponentParameter(9, "Filterable", false);
        builder.AddComponentParameter(10, "Lockable", false);
        if (template != null) {
            builder.AddComponentParameter(11, "Template", template);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// While the model reports inventory loading, every row shows a loader. Otherwise stock is
    /// shown only for items of type "A" or "N", and all other rows get an empty cell. The warehouse
    /// search icon appears only when the current POS device has warehouses.
    /// </summary>
    private RenderFragment InventoryTemplate(object context) => builder => {
        if (Model.IsInventoryLoading) {
            builder.OpenComponent<TelerikLoader>(0);
            builder.CloseComponent();
            return;
        }

        var item = (RegisterDataGridItem)context;
        if (item.Item != null && (item.Item.Type.Equals("A") || item.Item.Type.Equals("N"))) {
            builder.OpenElement(1, "div");
            builder.OpenElement(2, "span");
            builder.AddContent(3, item.Inventory);
            builder.CloseElement();
            if (AppContext.Context.CurrentPosDevice?.HasWarehouses ?? false) {
                builder.OpenElement(4, "span");
                // Opens the per-warehouse inventory dialog for this row through the
                // RegisterDataGridItem overload.
                builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInventoryCheckClick(item)));
                builder.AddMarkupContent(6, "<img src=\"_content/miteRen.Common.UI/ico/raldarex-img-search.svg\" class=\"SearchInventoryIcon\">");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    };
    #endregion

    #region Events
    protected override void OnInitialized() {
        base.OnInitialized();
        // Paired with the unsubscribe in DisposeAsync; without it the service would keep this
        // component alive and keep re-rendering it.
        RegisterLayoutService.OnLayoutParamsChanged += RegisterLayoutService_OnLayoutParamsChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender) {
        await base.OnAfterRenderAsync(firstRender);
        // Runs after every render, not only the first. It passes the container id, the selector of
        // the grid's scrolling content element and the indicator element.
        await JS.InvokeVoidAsync("tilesIndicator.initForSelector", GridContainerId, ".k-grid-content", ScrollIndicator);

        // Watch the grid container so the pager button count tracks viewport width
        // regardless of whether the device is mobile or desktop.
        if (firstRender) {
            // The reference is assigned before the JS call, so even if observe fails, DisposeAsync
            // still tries to unobserve and disposes the reference.
            try {
                ResizeObserverReference = DotNetObjectReference.Create(this);
                await JS.InvokeVoidAsync("resizeObserverInterop.observe", GridContainerId, ResizeObserverReference);
            }
            catch {
                // Resize observation is a best-effort feature; it should never break the pager.
            }
        }
    }

    /// <summary>
    /// The event arguments are ignored; any layout change simply triggers a re-render, and the
    /// returned task is not awaited.
    /// </summary>
    private void RegisterLayoutService_OnLayoutParamsChanged(object? sender, RegisterLayoutServiceParamsChangedArgs args) {
        RefreshGrid();
    }

    /// <summary>
    /// Invoked from JS whenever the grid container's size changes.
    /// Recalculates how many pager buttons fit and re-renders only if the count changed.
    /// </summary>
    [JSInvokable]
    public Task OnElementResized(JsonElement size) {
        // Expects a JSON object with a numeric "width" property; GetProperty throws if it is
        // missing. Returning early when the count is unchanged avoids a re-render on every small
        // resize.
        int count = CalculatePagerButtonCount(size.GetProperty("width").GetDouble());
        if (count == PagerButtonCount) {
            return Task.CompletedTask;
        }

        PagerButtonCount = count;
        // InvokeAsync moves the re-render onto the component's dispatcher, since this method is
        // entered from JS interop.
        return InvokeAsync(StateHasChanged);
    }

    private static int CalculatePagerButtonCount(double width) {
        int buttons = (int)Math.Floor((width - PagerStaticWidth) / PagerButtonWidth);
        return Math.Clamp(buttons, MinPagerButtonCount, MaxPagerButtonCount);
    }

    /// <summary>
    /// On desktop, a state saved under "ItemGridSettings" replaces the initial state; when none is
    /// found, the grid keeps its defaults. Mobile always starts from the defaults.
    /// </summary>
    private void OnStateInitHandler(GridStateEventArgs<RegisterDataGridItem> args) {
        if (!MobileHelper.IsMobile) {
            var gridState = RegisterLayoutService.LoadGrid<RegisterDataGridItem>("ItemGridSettings");
            if (gridState != null) {
                args.GridState = gridState;
            }
        }
    }

    /// <summary>
    /// Saves under the same key that OnStateInitHandler loads from. On mobile nothing is saved,
    /// which matches mobile never restoring.
    /// </summary>
    private Task OnStateChangedHandler(GridStateEventArgs<RegisterDataGridItem> args) {
        if (!MobileHelper.IsMobile) {
            return RegisterLayoutService.SaveGrid(args.GridState, "ItemGridSettings");
        }
        return Task.CompletedTask;
    }

    private Task OnRowDblClicked(GridRowClickEventArgs args) {
        return OnItemClicked.InvokeAsync(args.Item as RegisterDataGridItem);
    }

    /// <summary>
    /// Rebind makes the grid raise OnRead again; it does nothing before the grid reference has been
    /// captured.
    /// </summary>
    public void ReloadData() {
        Model.Grid?.Rebind();
    }

    private void OnInventoryCheckClick(GridCommandEventArgs args) {
        ItemDto item = ((RegisterDataGridItem)args.Item).Item;
        if (item != null) {
            DialogService.Show<ItemInventoryByWarehousesDialogContent>(Loc.GetItemsInventoryByWarehouse(item.Name, item.MeasurementUnit), param => {
                param.Add("Item", item);
            }, opt => {
                opt.MinWidth = "1000px";
                opt.MaxWidth = "1500px";
            });
        }
    }

    /// <summary>
    /// Rows without an Item open nothing. Otherwise a dialog titled with the item name and unit
    /// receives the item as its "Item" parameter, between 1000px and 1500px wide.
    /// </summary>
    private void OnInventoryCheckClick(RegisterDataGridItem registerItem) {
        ItemDto item = registerItem.Item;
        if (item != null) {
            DialogService.Show<ItemInventoryByWarehousesDialogContent>(Loc.GetItemsInventoryByWarehouse(item.Name, item.MeasurementUnit), param => {
                param.Add("Item", item);
            }, opt => {
                opt.MinWidth = "1000px";
                opt.MaxWidth = "1500px";
            });
        }
    }

    private void OnCompoundCheckClick(RegisterDataGridItem registerItem) {
        ItemDto item = registerItem.Item;
        if (item != null) {
            DialogService.Show<CompoundItemDialogContent>(Loc.GetItemsComponentItemsTitle(item.Name, item.CompoundAmount, item.MeasurementUnit), param => {
                param.Add("Item", item);
            }, opt => {
                opt.MinWidth = "1500px";
                opt.MaxWidth = "1500px";
            });
        }
    }

    /// <summary>
    /// Goes through InvokeAsync so that callers such as the layout-service event can request a
    /// render from outside the renderer's context.
    /// </summary>
    public Task RefreshGrid() {
        return InvokeAsync(StateHasChanged);
    }

    public async ValueTask DisposeAsync() {
        // Unsubscribing first stops further layout events from re-rendering a disposed component.
        RegisterLayoutService.OnLayoutParamsChanged -= RegisterLayoutService_OnLayoutParamsChanged;

        if (ResizeObserverReference != null) {
            try {
                // Unobserving before disposing the reference stops JS from calling
                // OnElementResized on a released object. Failures are swallowed so that disposal
                // always completes.
                await JS.InvokeVoidAsync("resizeObserverInterop.unobserve", GridContainerId);
            }
            catch {
                // An InvalidOperationException might occur if the circuit
                // was terminated and the JavaScript side is not available anymore.
            }
            ResizeObserverReference.Dispose();
        }
    }
    #endregion
}
