/*
 * Renders a Telerik grid of delivery notes and reports the single selected note to the parent
 * through OnSelectedDeliveryNote. Each grid read runs OnReadHandler. In the default mode it asks
 * the parent's OnLoadData callback for a DeliveryNoteListModel. LoadData stores that model's rows
 * newest first in GridData together with its Total, and the rows are then paged in memory with
 * ToDataSourceResult. When CustomData is set, one read instead passes the rows in
 * DeliveryNotesListModel straight to the grid. The first read that finds rows selects the first
 * one automatically, and column layout is loaded from and saved to RegisterLayoutService under one
 * shared key.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using miteRen.Presentation.Client.Model.PresetView;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Services;
using miteRen.Common.Models;
using miteRen.Common.DTOs.Document.DeliveryNote;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    /// <summary>
    /// Parents drive it by setting parameters, by calling LoadData, ReloadData or
    /// SelectFirstDeliveryNote, and by handling OnSelectedDeliveryNote, which receives the selected
    /// note or null.
    /// </summary>
    public class DeliveryNoteList : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture when the grid renders, so it stays null until the first
        /// render finishes and ReloadData cannot be used before then.
        /// </summary>
        private TelerikGrid<DeliveryNoteDto> DeliveryNoteGrid;

        /// <summary>
        /// Sequence numbers in the builder calls must stay constant per call site, because Blazor
        /// diffs render trees by them; new columns need fresh numbers rather than renumbering
        /// existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGrid<DeliveryNoteDto>>(0);
            // The extra CSS class is added when either Resizable or Reorderable is true; otherwise
            // the class string is "gridClass " with a trailing space.
            builder.AddComponentParameter(1, "Class", "gridClass " + (Resizable || Reorderable ? "grid-columns-editable" : ""));
            builder.AddComponentParameter(2, "Pageable", true);
            builder.AddComponentParameter(3, "SelectionMode", GridSelectionMode.Single);
            // The grid shows and updates the model's SelectedItems, which is the same collection
            // that OnSelected and the first-load logic replace.
            builder.AddComponentParameter(4, "SelectedItems", DeliveryNotesListModel.SelectedItems);
            builder.AddComponentParameter(5, "RowHeight", 50m);
            builder.AddComponentParameter(6, "Width", "100%");
            builder.AddComponentParameter(7, "ShowColumnMenu", true);
            builder.AddComponentParameter(8, "Reorderable", Reorderable);
            builder.AddComponentParameter(9, "Resizable", Resizable);
            builder.AddComponentParameter(10, "ColumnMenu", ColumnsSelectable);
            builder.AddComponentParameter(11, "PageSize", 25);
            // Rows come through OnRead rather than a Data parameter, so every paging or Rebind
            // call runs OnReadHandler again.
            builder.AddComponentParameter(12, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnReadHandler));
            builder.AddComponentParameter(13, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<DeliveryNoteDto>>(this, OnStateInitHandler));
            builder.AddComponentParameter(14, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<DeliveryNoteDto>>(this, OnStateChangedHandler));
            builder.AddComponentParameter(15, "OnSelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<DeliveryNoteDto>>(this, OnSelected));
            // Changing page sends null to the parent, telling it that no delivery note is selected
            // any more.
            builder.AddComponentParameter(16, "OnPageChange", EventCallback.Factory.Create<int>(this, OnPageChanged));
            // Every column turns off sorting, filtering and locking, so the only request state
            // that affects data is paging; this matters because OnReadHandler applies the request
            // in memory.
            builder.AddComponentParameter(17, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(18);
                columns.AddComponentParameter(19, "Id", nameof(DeliveryNoteDto.DeliveryNoteBackendNumber));
                columns.AddComponentParameter(20, "Field", nameof(DeliveryNoteDto.DeliveryNoteBackendNumber));
                columns.AddComponentParameter(21, "Title", Loc.Get("DeliveryNotes.Issued.Number"));
                columns.AddComponentParameter(22, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(23, "MinResizableWidth", 75m);
                columns.AddComponentParameter(24, "Visible", (bool?)true);
                columns.AddComponentParameter(25, "Sortable", false);
                columns.AddComponentParameter(26, "Filterable", false);
                columns.AddComponentParameter(27, "Lockable", false);
                columns.AddComponentParameter(28, "ShowColumnMenu", true);
                columns.CloseComponent();
                columns.AddMarkupContent(29, "\r\n        ");

                columns.OpenComponent<GridColumn>(30);
                columns.AddComponentParameter(31, "Id", "Year");
                columns.AddComponentParameter(32, "Field", "Year");
                columns.AddComponentParameter(33, "Title", Loc.Get("DeliveryNotes.Issued.Year"));
                columns.AddComponentParameter(34, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(35, "MinResizableWidth", 75m);
                columns.AddComponentParameter(36, "Visible", (bool?)true);
                columns.AddComponentParameter(37, "Sortable", false);
                columns.AddComponentParameter(38, "Filterable", false);
                columns.AddComponentParameter(39, "Lockable", false);
                columns.AddComponentParameter(40, "ShowColumnMenu", true);
                columns.CloseComponent();
                columns.AddMarkupContent(41, "\r\n        ");

                columns.OpenComponent<GridColumn>(42);
                columns.AddComponentParameter(43, "Id", nameof(DeliveryNoteDto.DeliveryNoteDate));
                columns.AddComponentParameter(44, "Field", nameof(DeliveryNoteDto.DeliveryNoteDate));
                columns.AddComponentParameter(45, "Title", Loc.Get("DeliveryNotes.Issued.Date"));
                columns.AddComponentParameter(46, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(47, "MinResizableWidth", 75m);
                columns.AddComponentParameter(48, "DisplayFormat", "{0:dd.MM.yyyy}");
                columns.AddComponentParameter(49, "Visible", (bool?)true);
                columns.AddComponentParameter(50, "Sortable", false);
                columns.AddComponentParameter(51, "Filterable", false);
                columns.AddComponentParameter(52, "Lockable", false);
                columns.AddComponentParameter(53, "ShowColumnMenu", true);
                columns.CloseComponent();
                columns.AddMarkupContent(54, "\r\n        ");

                columns.OpenComponent<GridColumn>(55);
                columns.AddComponentParameter(56, "Id", nameof(DeliveryNoteDto.TotalAmount));
                columns.AddComponentParameter(57, "Field", nameof(DeliveryNoteDto.TotalAmount));
                columns.AddComponentParameter(58, "Title", Loc.Get("DeliveryNotes.Issued.Amount"));
                columns.AddComponentParameter(59, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(60, "MinResizableWidth", 75m);
                columns.AddComponentParameter(61, "DisplayFormat", "{0:dd.MM.yyyy}");
                columns.AddComponentParameter(62, "Visible", (bool?)true);
                columns.AddComponentParameter(63, "Sortable", false);
                columns.AddComponentParameter(64, "Filterable", false);
                columns.AddComponentParameter(65, "Lockable", false);
                columns.AddComponentParameter(66, "ShowColumnMenu", true);
                // The template casts the row with `as` and prints the amount with two decimals in
                // the current culture, followed by Currency; for 1234.5 under an English culture
                // with the default currency it renders "1,234.50 €", and a null amount renders as
                // 0.00.
                columns.AddAttribute(67, "Template", (RenderFragment<object>)(context => template =>
                {
                    var item = (context as DeliveryNoteDto);
                    template.OpenElement(68, "span");
                    template.AddContent(69, item.TotalAmount.GetValueOrDefault().ToString("n2"));
                    template.AddContent(70, " ");
                    template.AddContent(71, Currency);
                    template.CloseElement();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(72, "\r\n        ");

                columns.OpenComponent<GridColumn>(73);
                columns.AddComponentParameter(74, "Id", nameof(DeliveryNoteDto.TotalAmountWithoutVAT));
                columns.AddComponentParameter(75, "Field", nameof(DeliveryNoteDto.TotalAmountWithoutVAT));
                columns.AddComponentParameter(76, "Title", Loc.Get("DeliveryNotes.Issued.AmountWithoutVAT"));
                columns.AddComponentParameter(77, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(78, "MinResizableWidth", 75m);
                columns.AddComponentParameter(79, "Visible", (bool?)true);
                columns.AddComponentParameter(80, "Sortable", false);
                columns.AddComponentParameter(81, "Filterable", false);
                columns.AddComponentParameter(82, "Lockable", false);
                columns.AddComponentParameter(83, "ShowColumnMenu", true);
                // Same rendering as the gross amount template, applied to the amount without VAT.
                columns.AddAttribute(84, "Template", (RenderFragment<object>)(context => template =>
                {
                    var item = (context as DeliveryNoteDto);
                    template.OpenElement(85, "span");
                    template.AddContent(86, item.TotalAmountWithoutVAT.GetValueOrDefault().ToString("n2"));
                    template.AddContent(87, " ");
                    template.AddContent(88, Currency);
                    template.CloseElement();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(89, "\r\n        ");

                columns.OpenComponent<GridColumn>(90);
                columns.AddComponentParameter(91, "Id", nameof(DeliveryNoteDto.CustomerName));
                columns.AddComponentParameter(92, "Field", nameof(DeliveryNoteDto.CustomerName));
                columns.AddComponentParameter(93, "Title", Loc.Get("DeliveryNotes.Issued.Customer"));
                columns.AddComponentParameter(94, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(95, "MinResizableWidth", 75m);
                columns.AddComponentParameter(96, "Visible", (bool?)true);
                columns.AddComponentParameter(97, "Sortable", false);
                columns.AddComponentParameter(98, "Filterable", false);
                columns.AddComponentParameter(99, "Lockable", false);
                columns.AddComponentParameter(100, "ShowColumnMenu", true);
                columns.CloseComponent();
                columns.AddMarkupContent(101, "\r\n        ");

                columns.OpenComponent<GridColumn>(102);
                columns.AddComponentParameter(103, "Id", "ShopName");
                columns.AddComponentParameter(104, "Field", "ShopName");
                columns.AddComponentParameter(105, "Title", Loc.Get("DeliveryNotes.Issued.Shop"));
                columns.AddComponentParameter(106, "DisplayFormat", "{0:F2}");
                columns.AddComponentParameter(107, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
                columns.AddComponentParameter(108, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(109, "MinResizableWidth", 75m);
                columns.AddComponentParameter(110, "Visible", (bool?)true);
                columns.AddComponentParameter(111, "Sortable", false);
                columns.AddComponentParameter(112, "Filterable", false);
                columns.AddComponentParameter(113, "Lockable", false);
                columns.AddComponentParameter(114, "HeaderClass", "InvoiceHeader");
                columns.AddComponentParameter(115, "ShowColumnMenu", true);
                columns.CloseComponent();
                columns.AddMarkupContent(116, "\r\n        ");

                columns.OpenComponent<GridColumn>(117);
                columns.AddComponentParameter(118, "Id", nameof(DeliveryNoteDto.PaymentDate));
                columns.AddComponentParameter(119, "Field", nameof(DeliveryNoteDto.PaymentDate));
                columns.AddComponentParameter(120, "Title", Loc.Get("DeliveryNotes.Issued.PaymentDueDate"));
                columns.AddComponentParameter(121, "MaxResizableWidth", 250m);
                columns.AddComponentParameter(122, "MinResizableWidth", 75m);
                columns.AddComponentParameter(123, "DisplayFormat", "{0:dd.MM.yyyy}");
                columns.AddComponentParameter(124, "Visible", (bool?)true);
                columns.AddComponentParameter(125, "Sortable", false);
                columns.AddComponentParameter(126, "Filterable", false);
                columns.AddComponentParameter(127, "Lockable", false);
                columns.AddComponentParameter(128, "ShowColumnMenu", true);
                columns.CloseComponent();
            }));
            // Captures the grid instance so ReloadData can call Rebind on it.
            builder.AddComponentReferenceCapture(129, grid => DeliveryNoteGrid = (TelerikGrid<DeliveryNoteDto>)grid);
            builder.CloseComponent();
            builder.AddMarkupContent(130, "\r\n\r\n\r\n");
            // Cells that contain an element with the NotSynchronized class get a red background,
            // and cells containing an Invoiced element get a light green one; the :has selector
            // needs browser support for it.
            builder.AddMarkupContent(131, "<style>\r\n    td:has(.NotSynchronized) {\r\n        background-color: red;\r\n        color: white;\r\n    }\r\n\r\n    td:has(.Invoiced) {\r\n        background-color: #e3ffe3;\r\n    }\r\n</style>");
        }

        [Parameter] public EventCallback<DeliveryNoteDto> OnSelectedDeliveryNote { get; set; }
        [Parameter] public bool Reorderable { get; set; } = false;
        [Parameter] public bool Resizable { get; set; } = false;
        [Parameter] public bool ColumnsSelectable { get; set; } = false;
        /// <summary>
        /// Called on each default-mode read with the grid's request; a null callback or a null
        /// result keeps the last GridData and Total.
        /// </summary>
        [Parameter] public Func<GridReadEventArgs, Task<DeliveryNoteListModel>> OnLoadData { get; set; } = null;
        /// <summary>
        /// Appended after a space to each formatted amount in the two amount columns.
        /// </summary>
        [Parameter] public string Currency { get; set; } = "€";
        /// <summary>
        /// Holds the selection and, in CustomData mode, the rows; a parent that passes its own
        /// instance shares that selection state with this component.
        /// </summary>
        [Parameter] public DeliveryNoteListModel DeliveryNotesListModel { get; set; } = new DeliveryNoteListModel();

        [Inject] private RegisterLayoutService RegisterLayoutService { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Sorted rows from the latest LoadData call; null until LoadData gets a model with rows,
        /// which makes reads return an empty result.
        /// </summary>
        private IEnumerable<DeliveryNoteDto> GridData{ get; set; }
        /// <summary>
        /// Record count sent back to the grid for the pager, taken from the model rather than
        /// counted from GridData.
        /// </summary>
        private int Total { get; set; }
        /// <summary>
        /// When true, the next read uses DeliveryNotesListModel directly; the read then resets it,
        /// so the mode lasts for one read only.
        /// </summary>
        private bool CustomData { get; set; } = false;
        /// <summary>
        /// Makes the automatic selection of the first row happen once, on the first read that has
        /// data available.
        /// </summary>
        private bool FirstLoad { get; set; } = true;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // When the model has neither row source, an empty enumerable is assigned, so the
            // CustomData branch always finds a non-null source.
            if (DeliveryNotesListModel.DeliveryNotesEnumerable == null && DeliveryNotesListModel.DeliveryNotesQueryable == null)
            {
                DeliveryNotesListModel.DeliveryNotesEnumerable = [];
            }
        }

        /// <summary>
        /// Fills args.Data and args.Total for the grid, choosing between the loaded GridData and
        /// the model's own rows.
        /// </summary>
        private async Task OnReadHandler(GridReadEventArgs args)
        {
            if (!CustomData)
            {
                if (OnLoadData != null)
                {
                    // Awaiting the parent here means the grid shows nothing new until the callback
                    // completes; LoadData then replaces GridData and Total.
                    var deliveryNoteListModel = await OnLoadData(args);
                    if (deliveryNoteListModel != null)
                    {
                        LoadData(deliveryNoteListModel);
                    }
                }

                if (GridData != null)
                {
                    // Applies the grid's paging request to the sorted GridData in memory.
                    var result = GridData.AsQueryable().ToDataSourceResult(args.Request);
                    // If rows exist but the requested page is empty, the last PageSize rows are
                    // shown instead. For example, 30 rows with page size 25 and page 3 requested
                    // skips 50 and yields nothing, so rows 6–30 are shown.
                    if (GridData.Count() != 0 && result.Data.AsQueryable().Count() == 0)
                    {
                        var dataLastPage = GridData.TakeLast(args.Request.PageSize);
                        args.Data = dataLastPage;
                        args.Total = Total;
                    }
                    else
                    {
                        args.Data = result.Data;
                        args.Total = Total;
                    }
                    
                    // After the first load, the first row in sort order becomes the selection and
                    // is reported to the parent; FirstLoad is cleared even when there were no
                    // rows.
                    if (FirstLoad)
                    {
                        if (GridData.Any())
                        {
                            DeliveryNotesListModel.SelectedItems = [GridData.First()];
                            await OnSelected(DeliveryNotesListModel.SelectedItems);
                        }
                        FirstLoad = false;
                    }
                }
                else
                {
                    // With no GridData, the grid receives an empty list and a total of 0 rather
                    // than keeping the previous rows.
                    var result = new DataSourceResult()
                    {
                        Data = new List<DeliveryNoteDto>(),
                        Total = 0
                    };
                    args.Data = result.Data;
                    args.Total = result.Total;
                }
            }
            else
            {
                // The enumerable source takes priority over the queryable one. Its rows go to the
                // grid unpaged and unsorted, and the total is their full count.
                if (DeliveryNotesListModel.DeliveryNotesEnumerable != null)
                {
                    args.Data = DeliveryNotesListModel.DeliveryNotesEnumerable;
                    args.Total = DeliveryNotesListModel.DeliveryNotesEnumerable.Count();
                    if (FirstLoad)
                    {
                        if (DeliveryNotesListModel.DeliveryNotesEnumerable.Any())
                        {
                            DeliveryNotesListModel.SelectedItems = [DeliveryNotesListModel.DeliveryNotesEnumerable.First()];
                            await OnSelected(DeliveryNotesListModel.SelectedItems);
                        }
                        FirstLoad = false;
                    }
                }
                else if (DeliveryNotesListModel.DeliveryNotesQueryable != null)
                {
                    // Reached only when the enumerable is null. The queryable is passed as is, and
                    // Count, Any and First each run against it separately.
                    args.Data = DeliveryNotesListModel.DeliveryNotesQueryable;
                    args.Total = DeliveryNotesListModel.DeliveryNotesQueryable.Count();
                    if (FirstLoad)
                    {
                        if (DeliveryNotesListModel.DeliveryNotesQueryable.Any())
                        {
                            DeliveryNotesListModel.SelectedItems = [DeliveryNotesListModel.DeliveryNotesQueryable.First()];
                            await OnSelected(DeliveryNotesListModel.SelectedItems);
                        }
                        FirstLoad = false;
                    }
                }
                // Returns the component to the default mode, so the next read calls OnLoadData
                // again.
                CustomData = false;
            }
        }

        /// <summary>
        /// Public, so a parent can push data without a read; the grid shows it only on the next
        /// read, for example after ReloadData.
        /// </summary>
        public void LoadData(DeliveryNoteListModel deliveryNoteListModel)
        {
            if (deliveryNoteListModel != null)
            {
                // The enumerable source wins when both are set; if both are null, GridData becomes
                // null and the null-conditional sort below leaves it null.
                if (deliveryNoteListModel.DeliveryNotesEnumerable != null)
                {
                    GridData = deliveryNoteListModel.DeliveryNotesEnumerable;
                }
                else
                {
                    GridData = deliveryNoteListModel.DeliveryNotesQueryable;
                }
                Total = deliveryNoteListModel.Total;

                // Sorts newest first by IssueDateTime, falling back to DeliveryNoteDate when it is
                // null, then by Year and by backend number. Sorting is deferred, so it is
                // re-evaluated each time GridData is enumerated.
                GridData = GridData
                    ?.OrderByDescending(o => o.IssueDateTime ?? o.DeliveryNoteDate)
                    .ThenByDescending(o => o.Year)
                    .ThenByDescending(o => o.DeliveryNoteBackendNumber);
                deliveryNoteListModel.SelectedItems = deliveryNoteListModel.SelectedItems;
            }
        }

        /// <summary>
        /// Restores the saved column layout when the grid initialises; with nothing saved, the grid
        /// keeps its default state.
        /// </summary>
        private void OnStateInitHandler(GridStateEventArgs<DeliveryNoteDto> args)
        {
            // The key must match the one in OnStateChangedHandler, or saved layouts will not load
            // back.
            var state = RegisterLayoutService.LoadGrid<DeliveryNoteDto>(nameof(IssuedDeliveryNotesGridSettingsModel));
            if (state is not null)
            {
                args.GridState = state;
            }
        }

        /// <summary>
        /// Saves the layout after each grid state change, such as resizing, reordering or hiding
        /// columns, under the same key.
        /// </summary>
        private Task OnStateChangedHandler(GridStateEventArgs<DeliveryNoteDto> args) => RegisterLayoutService.SaveGrid(args.GridState, nameof(IssuedDeliveryNotesGridSettingsModel));

        /// <summary>
        /// Stores the selection as a list and reports its first item; because selection is single,
        /// that is the selected note, and an empty selection reports null.
        /// </summary>
        Task OnSelected(IEnumerable<DeliveryNoteDto> dtos)
        {
            DeliveryNotesListModel.SelectedItems = dtos.ToList();
            return OnSelectedDeliveryNote.InvokeAsync(DeliveryNotesListModel.SelectedItems.FirstOrDefault());
        }

        Task OnPageChanged()
        {
            return OnSelectedDeliveryNote.InvokeAsync(null);
        }

        /// <summary>
        /// Makes the grid raise OnRead again, which in the default mode calls OnLoadData for fresh
        /// data; it needs the grid reference captured at render time.
        /// </summary>
        public void ReloadData()
        {
            DeliveryNoteGrid.Rebind();
        }

        /// <summary>
        /// Selects the first row of the whole sorted GridData, which is not necessarily on the
        /// current page; with no data nothing is selected and the parent is not notified. It does
        /// not change FirstLoad.
        /// </summary>
        public Task SelectFirstDeliveryNote()
        {
            if (GridData is null || !GridData.Any())
                return Task.CompletedTask;

            DeliveryNotesListModel.SelectedItems = [GridData.First()];
            return OnSelected(DeliveryNotesListModel.SelectedItems);
        }
    }
}
#pragma warning restore 1591
