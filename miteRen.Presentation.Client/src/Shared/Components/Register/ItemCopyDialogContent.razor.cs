/*
 * Builds, in hand-written render-tree code, the body of a dialog for picking one source document
 * whose items are to be copied onto an invoice. When HasConnection is false it renders only the
 * connection error text. Otherwise it can show a document-type radio group, then one of two views:
 * a searchable card list, or a sortable Telerik grid that fetches rows through OnPageRead. Both
 * views bind DocumentsToCopy as their selection and report changes through OnSelected, and both
 * loader spinners follow the shared ShowLoader flag. The StyleMarkup block is appended on every
 * render, whichever branch ran.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.List;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;
public partial class ItemCopyDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Marked EditorRequired, so Blazor warns at build time when a parent omits it; the
    /// null-forgiving default only silences the nullable warning.
    /// </summary>
    [Parameter, EditorRequired]
    public RegisterInvoice Invoice { get; set; } = null!;

    [Parameter]
    public LegalPersonDto LegalPerson { get; set; } = null!;

    /// <summary>
    /// When true, the type selector and the search box are hidden, the card list is never used, and
    /// the grid shows a document-type column with selection turned off.
    /// </summary>
    [Parameter]
    public bool ViewOnlyMode { get; set; } = false;

    /// <summary>
    /// Chooses the card list over the grid, but only while ViewOnlyMode is false; in view-only mode
    /// the grid renders even when this is true.
    /// </summary>
    [Parameter]
    public bool UseDocumentList { get; set; } = true;

    [Parameter]
    public ItemCopyDocumentType? InitialDocumentType { get; set; }

    [Parameter]
    public EventCallback<ItemCopyDocumentDto> OnDocumentDoubleClick { get; set; }

    [Parameter]
    public EventCallback<ItemCopyDocumentDto> OnDocumentSelected { get; set; }

    private SDropDownList<ItemCopyDocumentTypeDto, ItemCopyDocumentType> DocumentTypeRef { get; set; } = null!;
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it stays unassigned until the grid
    /// branch has rendered at least once and is not updated while the card list is shown instead.
    /// </summary>
    private TelerikGrid<ItemCopyDocumentDto> DocumentGrid { get; set; } = null!;

    /// <summary>
    /// Bound to Visible on every loader instance, so one flag shows or hides both the spinner
    /// beside the type selector and the one beside the search box.
    /// </summary>
    private bool ShowLoader { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that differ across both branches, so the Blazor diff
        // can match frames between renders when the branch taken changes.
        if (HasConnection)
        {
            // The radio group needs both an editable dialog and ShowDocumentTypeSelector; when
            // either is false, no selector and no selector loader appear.
            if (!ViewOnlyMode && ShowDocumentTypeSelector)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "SelectorContainer");
                builder.OpenComponent<TelerikRadioGroup<ItemCopyDocumentTypeDto, ItemCopyDocumentType>>(2);
                builder.AddAttribute(3, "Class", "DocumentSelector");
                builder.AddAttribute(4, "Data", DocumentTypes);
                builder.AddAttribute(5, "ValueField", "DocumentType");
                builder.AddAttribute(6, "TextField", "Name");
                builder.AddAttribute(7, "Value", DocumentType);
                // The lambda turns the radio group's new value into a DocumentChanged call, so a
                // type switch goes through that method and does not write DocumentType directly.
                builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<ItemCopyDocumentType>(this, type => DocumentChanged(type)));
                builder.CloseComponent();
                RenderLoader(builder, 9);
                builder.CloseElement();
            }

            // Card-list branch, for editable dialogs with UseDocumentList set: the search box and
            // a loader share a grid row above a single-select list.
            if (UseDocumentList && !ViewOnlyMode)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "item-copy-document-list-container");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "item-copy-document-search-container");
                RenderSearchBox(builder, 14);
                RenderLoader(builder, 15);
                builder.CloseElement();

                builder.OpenComponent<SList<ItemCopyDocumentDto>>(16);
                builder.AddAttribute(17, "Items", GetDisplayedDocuments());
                // 112 matches the 112px min-height of .item-copy-document-list-item in
                // StyleMarkup, so the list's item size and the rendered card height agree.
                builder.AddAttribute(18, "ItemSize", 112f);
                builder.AddAttribute(19, "SelectionMode", SListSelectionMode.Single);
                builder.AddAttribute(20, "SelectedItems", DocumentsToCopy);
                // Card-list selection is reported through the same OnSelected used by the grid, so
                // both views keep DocumentsToCopy in step the same way.
                builder.AddAttribute(21, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<ItemCopyDocumentDto>>(this, OnSelected));
                builder.AddAttribute(22, "Class", "item-copy-document-list");
                builder.AddAttribute(23, "ItemTemplate", new RenderFragment<ItemCopyDocumentDto>(RenderDocumentListItem));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Reached both for editable dialogs with UseDocumentList false and for every
                // view-only dialog; the search box is only added in the first case.
                if (!ViewOnlyMode)
                    RenderSearchBox(builder, 24);

                builder.AddMarkupContent(25, "<span>&nbsp;</span>");
                builder.OpenComponent<TelerikGrid<ItemCopyDocumentDto>>(26);
                builder.AddAttribute(27, "Height", "59vh");
                // Paging is turned off, and OnRead still supplies the rows, so the data the grid
                // shows comes from OnPageRead and not from a bound collection.
                builder.AddAttribute(28, "Pageable", false);
                builder.AddAttribute(29, "Sortable", true);
                builder.AddAttribute(30, "RowHeight", 25m);
                builder.AddAttribute(31, "PageSize", 100);
                builder.AddAttribute(32, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnPageRead));
                builder.AddAttribute(33, "OnRowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnDoubleClick));
                builder.AddAttribute(34, "FilterMode", GridFilterMode.FilterMenu);
                // In view-only mode the grid still receives DocumentsToCopy, but with selection
                // mode None the user cannot change it.
                builder.AddAttribute(35, "SelectionMode", ViewOnlyMode ? GridSelectionMode.None : GridSelectionMode.Single);
                builder.AddAttribute(36, "SelectedItems", DocumentsToCopy);
                builder.AddAttribute(37, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<ItemCopyDocumentDto>>(this, dtos => OnSelected(dtos)));
                builder.AddAttribute(38, "GridColumns", new RenderFragment(RenderGridColumns));
                // Captures the grid instance into DocumentGrid after it is created.
                builder.AddComponentReferenceCapture(39, component => DocumentGrid = (TelerikGrid<ItemCopyDocumentDto>)component);
                builder.CloseComponent();
            }
        }
        else
        {
            // Without a connection, only the ConnectionError text is shown: no selector, search,
            // list or grid.
            builder.OpenElement(40, "span");
            builder.AddAttribute(41, "class", "Error");
            builder.AddContent(42, ConnectionError);
            builder.CloseElement();
        }

        // Emitted after either branch, so the error class and the list and grid classes are always
        // defined in the page.
        builder.AddMarkupContent(43, StyleMarkup);
    }

    /// <summary>
    /// OpenRegion gives the helper its own sequence space, so the inner numbers 0 to 4 can repeat
    /// each time it is called, once at outer sequence 9 and once at 15, without clashing.
    /// </summary>
    private void RenderLoader(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TelerikLoader>(0);
        builder.AddAttribute(1, "Class", "loader-indicator");
        builder.AddAttribute(2, "Type", LoaderType.InfiniteSpinner);
        builder.AddAttribute(3, "Visible", ShowLoader);
        builder.AddAttribute(4, "Size", "lg");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Uses a region for the same reason as RenderLoader, because it is called from two places,
    /// with outer sequences 14 and 24.
    /// </summary>
    private void RenderSearchBox(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<STextBox>(0);
        builder.AddAttribute(1, "Class", "ItemCopySearch");
        builder.AddAttribute(2, "PlaceHolder", loc.GetInvoicesInvoiceItemCopyDocumentSearchDocument(Array.Empty<object>()));
        // Typed text is debounced for 100 ms before OnSearch receives it, so fast typing does not
        // start a search on every keystroke.
        builder.AddAttribute(3, "DebounceDelay", 100);
        builder.AddAttribute(4, "Value", SearchQuery);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearch));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders one card per document: a short number title, then label and value rows for date,
    /// customer name and amount, each row laying the label and value at opposite ends.
    /// </summary>
    private RenderFragment RenderDocumentListItem(ItemCopyDocumentDto document) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "item-copy-document-list-item");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "item-copy-document-list-info");

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "item-copy-document-number");
        // The number goes through FormatDocumentNumber and is placed into the localized
        // short-number text as its single argument.
        builder.AddContent(6, loc.GetInvoicesInvoiceItemCopyDocumentNumberShort(new object[] { FormatDocumentNumber(document) }));
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "item-copy-document-list-row");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "item-copy-document-label");
        builder.AddContent(11, loc.GetInvoicesInvoiceItemCopyDocumentDate(Array.Empty<object>()));
        builder.CloseElement();
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "item-copy-document-detail");
        builder.AddContent(14, FormatDocumentDate(document));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "item-copy-document-list-row");
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "item-copy-document-label");
        builder.AddContent(19, loc.GetInvoicesInvoiceItemCopyDocumentLPName(Array.Empty<object>()));
        builder.CloseElement();
        builder.OpenElement(20, "span");
        builder.AddAttribute(21, "class", "item-copy-document-detail");
        // ValueOrDash receives the customer name, so a missing name can show a placeholder in
        // place of an empty value.
        builder.AddContent(22, ValueOrDash(document.DocumentCustomerName));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "item-copy-document-list-row");
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "class", "item-copy-document-label");
        builder.AddContent(27, loc.GetInvoicesInvoiceItemCopyDocumentValue(Array.Empty<object>()));
        builder.CloseElement();
        builder.OpenElement(28, "span");
        builder.AddAttribute(29, "class", "item-copy-document-detail item-copy-document-value");
        // Format "0.00" always gives two decimals with the current culture's separator, for
        // example 12.5 becomes "12.50", followed by a space and Currency.
        builder.AddContent(30, document.DocumentValue.ToString("0.00"));
        builder.AddContent(31, " ");
        builder.AddContent(32, Currency);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// Column set for the grid: the first column depends on ViewOnlyMode, and the date, number,
    /// year, customer name, customer address and value columns follow in both modes.
    /// </summary>
    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        // View-only grids show a document-type column in place of the view command; its sequences
        // 0 to 3 do not overlap the command column's 4 to 10.
        if (ViewOnlyMode)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", "DocumentType");
            builder.AddAttribute(2, "Title", loc.GetInvoicesInvoiceItemCopyDocumentDocumentType(Array.Empty<object>()));
            builder.AddAttribute(3, "Template", new RenderFragment<object>(context => templateBuilder =>
            {
                var document = (ItemCopyDocumentDto)context;
                templateBuilder.OpenElement(0, "span");
                // DocumentTypesEnum is indexed by the row's DocumentType to get the displayed
                // text, so every type that can appear needs an entry there.
                templateBuilder.AddContent(1, DocumentTypesEnum[document.DocumentType]);
                templateBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            // Editable grids get a narrow fixed command column holding one icon button per row,
            // with locking, resizing, reordering and the column chooser turned off.
            builder.OpenComponent<GridCommandColumn>(4);
            builder.AddAttribute(5, "Width", "40px");
            builder.AddAttribute(6, "Lockable", false);
            builder.AddAttribute(7, "Resizable", false);
            builder.AddAttribute(8, "Reorderable", false);
            builder.AddAttribute(9, "ShowColumnChooser", false);
            builder.AddAttribute(10, "ChildContent", new RenderFragment<object>(context => commandBuilder =>
            {
                commandBuilder.OpenComponent<GridCommandButton>(0);
                commandBuilder.AddAttribute(1, "Size", "lg");
                commandBuilder.AddAttribute(2, "FillMode", "flat");
                commandBuilder.AddAttribute(3, "ShowInEdit", false);
                // The clicked row's item is cast back to the document type and passed to
                // ShowItems.
                commandBuilder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, args => ShowItems((ItemCopyDocumentDto)args.Item)));
                commandBuilder.AddAttribute(5, "ChildContent", new RenderFragment(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(0, "<img src=\"_content/miteRen.Common.UI/ico/view.svg\">");
                }));
                commandBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<GridColumn>(11);
        builder.AddAttribute(12, "Width", "150px");
        builder.AddAttribute(13, "Field", "DocumentDate");
        builder.AddAttribute(14, "Title", loc.GetInvoicesInvoiceItemCopyDocumentDate(Array.Empty<object>()));
        builder.AddAttribute(15, "Template", new RenderFragment<object>(context => templateBuilder =>
        {
            var documentDate = ((ItemCopyDocumentDto)context).DocumentDate;
            templateBuilder.OpenElement(0, "span");
            templateBuilder.AddAttribute(1, "style", "text-align: right");
            // A null DocumentDate falls back to the default DateTime, so the cell then shows that
            // value's short date text and not an empty cell.
            templateBuilder.AddContent(2, documentDate.GetValueOrDefault().ToShortDateString());
            templateBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(16);
        builder.AddAttribute(17, "Width", "100px");
        builder.AddAttribute(18, "Field", "DocumentNumber");
        builder.AddAttribute(19, "Title", loc.GetInvoicesInvoiceItemCopyDocumentNumber(Array.Empty<object>()));
        builder.AddAttribute(20, "Template", new RenderFragment<object>(context => templateBuilder =>
        {
            var documentNumber = ((ItemCopyDocumentDto)context).DocumentNumber;
            templateBuilder.OpenElement(0, "span");
            templateBuilder.AddAttribute(1, "style", "text-align: right");
            templateBuilder.AddContent(2, documentNumber);
            templateBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // Columns without a Template, such as year, customer name and address, let the grid show
        // the Field value as is.
        builder.OpenComponent<GridColumn>(21);
        builder.AddAttribute(22, "Width", "80px");
        builder.AddAttribute(23, "Field", "DocumentYear");
        builder.AddAttribute(24, "Title", loc.GetInvoicesInvoiceItemCopyDocumentYear(Array.Empty<object>()));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(25);
        builder.AddAttribute(26, "Field", "DocumentCustomerName");
        builder.AddAttribute(27, "Title", loc.GetInvoicesInvoiceItemCopyDocumentLPName(Array.Empty<object>()));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(28);
        builder.AddAttribute(29, "Field", "DocumentCustomerAddress");
        builder.AddAttribute(30, "Title", loc.GetInvoicesInvoiceItemCopyDocumentLPAddress(Array.Empty<object>()));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(31);
        // Right alignment applies to the whole value column, header included, while the template
        // fixes the text at two decimals without the currency.
        builder.AddAttribute(32, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
        builder.AddAttribute(33, "Width", "150px");
        builder.AddAttribute(34, "Field", "DocumentValue");
        builder.AddAttribute(35, "Title", loc.GetInvoicesInvoiceItemCopyDocumentValue(Array.Empty<object>()));
        builder.AddAttribute(36, "Template", new RenderFragment<object>(context => templateBuilder =>
        {
            var documentValue = ((ItemCopyDocumentDto)context).DocumentValue;
            templateBuilder.OpenElement(0, "span");
            templateBuilder.AddContent(1, documentValue.ToString("0.00"));
            templateBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Raw string literal added to the render tree as markup; the .portrait rules recolor the card
    /// text when an ancestor element carries the portrait class.
    /// </summary>
    private const string StyleMarkup = """
        <style>
            .Error {
                color: red;
                font-weight: 500;
            }

            .ItemCopySearch {
                margin-top: 10px;
            }

            .SelectorContainer {
                width: 100%;
            }

            .DocumentSelector {
                width: 50%;
                float: left;
            }

            .loader-indicator {
                color: #0072BC;
            }

            .item-copy-document-list-container {
                display: flex;
                flex: 1 1 0;
                flex-direction: column;
                width: 100%;
                min-height: 0;
            }

            .item-copy-document-search-container {
                display: grid;
                grid-template-columns: minmax(0, 1fr) max-content;
                align-items: center;
                gap: 12px;
                padding: 16px 16px 10px;
            }

            .item-copy-document-search-container .ItemCopySearch {
                margin-top: 0;
            }

            .item-copy-document-list {
                flex: 1 1 0;
                min-height: 0;
            }

            .item-copy-document-list-item {
                display: grid;
                grid-template-columns: minmax(0, 1fr);
                align-items: center;
                gap: 8px;
                min-height: 112px;
                padding: 8px 8px 8px 16px;
                border-bottom: 1px solid #E6E6E6;
                box-sizing: border-box;
            }

            .item-copy-document-list-info {
                display: flex;
                flex-direction: column;
                min-width: 0;
                line-height: 24px;
            }

            .item-copy-document-list-row {
                display: flex;
                align-items: center;
                justify-content: space-between;
                gap: 12px;
                min-width: 0;
            }

            .item-copy-document-number {
                overflow: hidden;
                color: #121212;
                font-weight: 500;
                text-overflow: ellipsis;
                white-space: nowrap;
            }

            .portrait .item-copy-document-number {
                color: #023444;
            }

            .item-copy-document-label {
                flex: 0 0 auto;
                color: #121212;
            }

            .portrait .item-copy-document-label {
                color: #023444;
            }

            .item-copy-document-detail {
                overflow: hidden;
                min-width: 0;
                color: #121212;
                text-align: right;
                text-overflow: ellipsis;
                white-space: nowrap;
            }

            .portrait .item-copy-document-detail {
                color: #023444;
            }

            .item-copy-document-value {
                flex: 0 0 auto;
                font-weight: 500;
            }

            .item-copy-document-view {
                display: flex;
                align-items: center;
                justify-content: center;
                width: 40px;
                height: 40px;
                padding: 8px;
                border: 0;
                background: transparent;
                cursor: pointer;
            }

            .item-copy-document-view:hover,
            .item-copy-document-view:focus-visible {
                border-radius: 4px;
                background-color: #E6E6E6;
                outline: none;
            }

            .item-copy-document-view img {
                width: 24px;
                height: 24px;
            }
        </style>
        """;
}
