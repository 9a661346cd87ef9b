    /*
     * Renders delivery note lines as a Telerik grid whose columns and cell templates are built by
     * hand in the render tree. The column set depends on the mobile flag, the common parameters
     * and the compound edit state. Cell buttons pass each edit to the view model: quantity,
     * discounts, name, serial and batch numbers, removal and compound entry. The grid layout is
     * loaded from and saved to the register layout service under one key. Both directions pass
     * through the same normalization: unknown column ids are dropped, the delete column is held
     * locked at a fixed width, and the compound column's remembered state survives while that
     * column is hidden.
     */
    using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    /// <summary>
    /// Specializes the shared document item grid for delivery notes. ColumnIds, the Events map
    /// filled in SetActions and the dialog overrides plug into the base class, which supplies
    /// members such as ViewModel, IsReadonly, Id, LastAddeditem and the layout flags.
    /// </summary>
    public class RegisterDeliveryNoteItems : DocumentItems<Model.Register.DeliveryNote.RegisterDeliveryNote, Model.Register.DeliveryNote.RegisterDeliveryNoteItem, Model.Register.DeliveryNote.RegisterHeaderDeliveryNoteViewModel>
    {
        /// <summary>
        /// Ids of the two command columns. They must match the Id passed when these columns are
        /// built and the entries in ColumnIds, or saved state for these columns is dropped as
        /// invalid.
        /// </summary>
        protected const string CompoundButtonColumnId = "CompoundButton";
        protected const string DeleteButtonColumnId = "DeleteButtons";

        /// <summary>
        /// Width of both command columns, as CSS text and as a number, and the two must describe
        /// the same size. The text sets the column width and the stylesheet width; the number pins
        /// the minimum and maximum resize width. For example, 40px with 40 holds the column at
        /// exactly 40 pixels.
        /// </summary>
        protected string CommandColumnWidth => "40px";
        protected int CommandColumnWidthValue => 40;

        /// <summary>
        /// The compound column appears only when the grid is editable, compound items are enabled
        /// and the register is not already inside a compound edit. The layout normalization reads
        /// this on every load and save, so a change here also changes what is stored.
        /// </summary>
        protected bool ShowCompoundButtonColumn
            => !IsReadonly && IsCompoundEnabled && !Model.Register.RegisterStateViewModel.IsCompoundEdit;

        /// <summary>
        /// Last state seen for the compound column, kept across normalization calls so it can be
        /// put back into saved layouts while the column is hidden. It stays null until a layout
        /// containing that column has been seen.
        /// </summary>
        private GridColumnState? CompoundButtonColumnState { get; set; }

        [Inject] private RegisterLayoutService RegisterLayoutService { get; set; }
        [Parameter] public int DiscountCount { get; set; }
        [Inject] private IPosInputModeService inputService { get; set; }
        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it is null until the
        /// grid has rendered once.
        /// </summary>
        public TelerikGrid<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> ItemGrid { get; set; }
        [Inject] private Core.Application.Client.Features.Document.Services.IDocumentCalculationService<DeliveryNoteItemDto> DeliveryNoteCalculationService { get; set; }
        [Inject] private Core.Application.Client.Services.IPricelistService pricelistService { get; set; }
        [Inject] private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; }
        [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
        [Inject] private IPosDialogService PosDialogService { get; set; }
        [Inject] private ISDialogService DialogService { get; set; }
        /// <summary>
        /// Passed straight to the grid's Height parameter; the default fills the parent.
        /// </summary>
        [Parameter] public string Height { get; set; } = "100%";

        /// <summary>
        /// Every column id a layout may keep. RemoveInvalidColumnStates drops saved column states
        /// whose id is missing here, so a new column needs its id added before its saved state
        /// survives. A new array is built on each read.
        /// </summary>
        protected override string[] ColumnIds => new string[]
        {
            CompoundButtonColumnId,
            "ItemCode",
            "Name",
            "DiscountPercent",
            "DiscountPercent2",
            "DiscountPercent3",
            "Quantity",
            "Value",
            "ValueWithoutVAT",
            "SerialNumber",
            "BatchNumber",
            DeleteButtonColumnId,
            "checkbox",
        };

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // An id is generated only when the parent supplied none. The N format gives 32 hex
            // digits without hyphens, so separate instances get separate grid ids.
            if (string.IsNullOrEmpty(Id))
                Id = $"deliveryNoteItems{Guid.NewGuid():N}";
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Click actions are registered only after base initialization has run.
            await SetActions();
        }

        /// <summary>
        /// Maps column ids to click handlers in the base Events collection. Name and Value open the
        /// item edit dialog, and the second and third discount columns open the discount dialog for
        /// their own field. The first discount column is wired in BuildGridColumns instead.
        /// </summary>
        private Task SetActions()
        {
            Events.Add("Name", ShowItemEditDialog);
            Events.Add("Value", ShowItemEditDialog);
            Events.Add("DiscountPercent2", (item) => ShowDeliveryNoteDiscountDialog(item, "DiscountPercent2"));
            Events.Add("DiscountPercent3", (item) => ShowDeliveryNoteDiscountDialog(item, "DiscountPercent3"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adapts the untyped item from an Events handler to the typed discount dialog. The cast
        /// throws if anything other than a delivery note item is passed.
        /// </summary>
        protected Task ShowDeliveryNoteDiscountDialog(object item, string field)
        {
            var deliverynoteItem = (Model.Register.DeliveryNote.RegisterDeliveryNoteItem)item;
            return ShowDiscountDialog(deliverynoteItem, field);
        }
        /// <summary>
        /// Same adaptation for the item edit dialog.
        /// </summary>
        protected Task ShowItemEditDialog(object item)
        {
            var deliverynoteItem = (Model.Register.DeliveryNote.RegisterDeliveryNoteItem)item;
            return ShowItemEditDialog(deliverynoteItem);
        }
        /// <summary>
        /// Picks the quantity dialog by input mode. Touch shows a numeric keypad with physical
        /// keyboard input enabled, keyboard mode uses the POS quantity dialog, and any other mode
        /// does nothing. Decimal places come from the common parameters, or 2 when they are absent.
        /// </summary>
        protected override async Task ShowQuantityDialog(Model.Register.DeliveryNote.RegisterDeliveryNoteItem item)
        {
            if (inputService.InputMode == PosInputMode.Touch)
            {
                if (DialogService != null)
                {
                    miteRen.Common.UI.Shared.Model.NumericKeyPadValue? result = await DialogService.ShowKeyPad(Loc.GetInvoicesChangeQuantity(),
                        item.Quantity, ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2, null, null, null, null, null, null, (p) =>
                            {
                                p.Add("KeyboardEnabled", true);
                            });
                    // No result leaves the quantity unchanged. A result without a decimal value
                    // sets the quantity to 0.
                    if (result != null)
                    {
                        await ViewModel.SetQuantity(item, result.ValueAsDecimal ?? 0, false);
                    }
                }
                return;
            }
            else if (inputService.InputMode == PosInputMode.Keyboard)
            {
                if (PosDialogService != null)
                {
                    // A null current quantity is offered to the dialog as 0. A null result leaves
                    // the item untouched.
                    var result = await PosDialogService.GetItemQuantityDialog(item.Quantity ?? 0, ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
                    if (result != null)
                    {
                        await ViewModel.SetQuantity(item, result.Quantity ?? 0, false);
                    }
                }
            }
        }
        /// <summary>
        /// The field name picks which of the three discount percentages the view model dialog
        /// edits. The default targets the first one.
        /// </summary>
        protected override Task ShowDiscountDialog(Model.Register.DeliveryNote.RegisterDeliveryNoteItem item, string FieldName = "DiscountPercent")
        {
            return ViewModel.ShowItemDiscountDialog(item, FieldName);
        }
        private Task ShowItemEditDialog(Model.Register.DeliveryNote.RegisterDeliveryNoteItem item)
        {
            return ViewModel.ShowItemEditDialog(item);
        }

        /// <summary>
        /// Returns lastInvoiceItem for the row whose Id matches the most recently added item and an
        /// empty string otherwise. That class runs the scaleItem animation from GetItemStyles, so
        /// the new line grows to 1.25 and back twice within a quarter second.
        /// </summary>
        private string GetSelectedItemClass(Model.Register.DeliveryNote.RegisterDeliveryNoteItem itemToRender)
        {
            var sb = new StringBuilder();
            if (LastAddeditem != null && LastAddeditem.Id.Equals(itemToRender.Id))
                sb.Append("lastInvoiceItem");
            return sb.ToString();
        }
        /// <summary>
        /// Makes the grid re-read its Data. It does nothing until the component reference has been
        /// captured.
        /// </summary>
        public void RecalculateData()
        {
            ItemGrid?.Rebind();
        }

        /// <summary>
        /// Runs when the grid builds its initial state. A saved layout is cleaned and handed to the
        /// grid. With no saved layout the grid keeps its default state.
        /// </summary>
        private void OnStateInitHandler(GridStateEventArgs<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> args)
        {
            try
            {
                var state = RegisterLayoutService.LoadGrid<Model.Register.DeliveryNote.RegisterDeliveryNoteItem>("DeliveryNoteItemGridSettings");
                if (state == null)
                    return;
                if (state.ColumnStates != null && state.ColumnStates.Count > 0)
                    RemoveInvalidColumnStates(state);
                // With persistMissingCompoundColumn false, a hidden compound column is removed
                // from the loaded layout instead of being re-added, so the indices match the
                // columns actually rendered.
                NormalizeCompoundButtonColumnState(state, persistMissingCompoundColumn: false);
                NormalizeDeleteButtonColumnWidth(state);
                args.GridState = state;
            }
            catch (Exception e)
            {
                // Any failure while loading or normalizing is only written to the console, and the
                // grid keeps its default layout.
                Console.WriteLine($"[GridStateInit] Failed to restore grid state: {e.Message}");
            }
        }

        /// <summary>
        /// Runs on every layout change, such as a resize, reorder or column menu change. The same
        /// cleaning as on load runs first. A hidden compound column's remembered state is put back,
        /// so a layout saved while it is hidden still places it when it returns. The save task is
        /// returned to the caller.
        /// </summary>
        private Task OnStateChangedHandler(GridStateEventArgs<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> args)
        {
            RemoveInvalidColumnStates(args.GridState);
            NormalizeCompoundButtonColumnState(args.GridState, persistMissingCompoundColumn: true);
            NormalizeDeleteButtonColumnWidth(args.GridState);
            return RegisterLayoutService.SaveGrid(args.GridState, "DeliveryNoteItemGridSettings");
        }

        /// <summary>
        /// Removes column states whose id is empty or not in ColumnIds and closes the index gaps
        /// they leave. The loop runs over a copy because removing from the list being enumerated
        /// would throw. A null entry reaches RemoveColumnStateAndShift, which returns without
        /// removing it.
        /// </summary>
        private void RemoveInvalidColumnStates(GridState<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> gridState)
        {
            if (gridState?.ColumnStates == null)
                return;

            var validColumnIds = new HashSet<string>(ColumnIds);
            foreach (var columnState in gridState.ColumnStates.ToList())
            {
                if (string.IsNullOrEmpty(columnState?.Id) || !validColumnIds.Contains(columnState.Id))
                    RemoveColumnStateAndShift(gridState, columnState);
            }
        }

        /// <summary>
        /// Brings the compound column's stored state in line with ShowCompoundButtonColumn. When
        /// the column is shown, its width and unlocked flag are forced. When it is hidden during a
        /// save, the remembered state is reinserted at index 0. When it is hidden during a load,
        /// its entry is removed and later indices shift down.
        /// </summary>
        private void NormalizeCompoundButtonColumnState(GridState<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> gridState, bool persistMissingCompoundColumn)
        {
            if (gridState?.ColumnStates == null)
                return;

            var columnState = gridState.ColumnStates.FirstOrDefault(c => c?.Id == CompoundButtonColumnId);
            // Any state found is remembered, so a later save while the column is hidden can
            // restore it.
            if (columnState != null)
                CompoundButtonColumnState = columnState;

            if (ShowCompoundButtonColumn)
            {
                if (columnState != null)
                {
                    columnState.Width = CommandColumnWidth;
                    columnState.Locked = false;
                }

                return;
            }

            if (!ShowCompoundButtonColumn && persistMissingCompoundColumn)
            {
                if (columnState == null && CompoundButtonColumnState != null)
                {
                    // Example: a layout saved as Name 0, Quantity 1 while the column is hidden.
                    // Each non-negative index moves up by one, giving Name 1 and Quantity 2, and
                    // the remembered compound state takes index 0. Negative indices are left as
                    // they are.
                    foreach (var col in gridState.ColumnStates.Where(c => c.Index >= 0))
                        col.Index++;

                    CompoundButtonColumnState.Index = 0;
                    gridState.ColumnStates.Add(CompoundButtonColumnState);
                }

                // Width and lock are forced whether the state was just reinserted or was already
                // present, matching the shown branch.
                if (CompoundButtonColumnState != null)
                {
                    CompoundButtonColumnState.Width = CommandColumnWidth;
                    CompoundButtonColumnState.Locked = false;
                }

                return;
            }

            if (columnState == null)
                return;

            // Reached only while loading with the column hidden. Its entry is removed so the
            // stored indices line up with the rendered columns. Example: compound 0, Name 1,
            // Quantity 2 becomes Name 0, Quantity 1.
            RemoveColumnStateAndShift(gridState, columnState);
        }

        /// <summary>
        /// Forces the delete column's stored width to CommandColumnWidth and keeps it locked, so a
        /// stored layout cannot widen or unlock it. These are the same values the column is built
        /// with in BuildGridColumns.
        /// </summary>
        private void NormalizeDeleteButtonColumnWidth(GridState<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> gridState)
        {
            if (gridState?.ColumnStates == null)
                return;

            foreach (var columnState in gridState.ColumnStates)
            {
                if (columnState?.Id == DeleteButtonColumnId)
                {
                    columnState.Width = CommandColumnWidth;
                    columnState.Locked = true;
                }
            }
        }

        /// <summary>
        /// Removes one column state and decrements every index above it, so indices stay
        /// contiguous. Example: removing index 2 from 0, 1, 2, 3 turns the 3 into 2. A state with a
        /// negative index is removed without shifting anything.
        /// </summary>
        private static void RemoveColumnStateAndShift(GridState<Model.Register.DeliveryNote.RegisterDeliveryNoteItem> gridState, GridColumnState columnState)
        {
            if (gridState?.ColumnStates == null || columnState == null)
                return;

            var removedIndex = columnState.Index;
            _ = gridState.ColumnStates.Remove(columnState);
            if (removedIndex < 0)
                return;

            foreach (var col in gridState.ColumnStates.Where(c => c.Index > removedIndex))
                col.Index--;
        }



        /// <summary>
        /// Routes StateHasChanged through InvokeAsync so it runs on the renderer's context even
        /// when called from outside a component event.
        /// </summary>
        public Task Rerender()
        {
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Clears browser focus through the removeFocus script function, then asks the view model
        /// to edit the serial number of the row.
        /// </summary>
        protected Task SetSerialNumber(object item)
        {
            JSRuntime.InvokeVoidAsync("removeFocus");
            var deliveryNoteItem = (Model.Register.DeliveryNote.RegisterDeliveryNoteItem)item;
            return ViewModel.SetSerialNumber(deliveryNoteItem);
        }
        /// <summary>
        /// Same steps as SetSerialNumber, for the batch number.
        /// </summary>
        protected Task SetBatchNumber(object item)
        {
            JSRuntime.InvokeVoidAsync("removeFocus");
            var deliveryNoteItem = (Model.Register.DeliveryNote.RegisterDeliveryNoteItem)item;
            return ViewModel.SetBatchNumber(deliveryNoteItem);
        }

        /// <summary>
        /// Builds the grid directly with RenderTreeBuilder. The sequence numbers are fixed per
        /// source position and must stay unique, because Blazor's diffing pairs frames by them.
        /// Data is the view model's displayed items. Selection is multiple only when item selection
        /// is allowed. The columns come from BuildGridColumns.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // invoiceItems picks up the rules from GetItemStyles, items-readonly greys the cells,
            // and grid-columns-editable marks a grid whose columns can be resized or reordered.
            var gridClass = $"invoiceItems {(IsReadonly ? "items-readonly" : "")} {(Resizable || Reorderable ? "grid-columns-editable" : "")}";

            builder.OpenComponent<TelerikGrid<Model.Register.DeliveryNote.RegisterDeliveryNoteItem>>(0);
            builder.AddComponentParameter(1, "Id", Id);
            builder.AddComponentParameter(2, "Class", gridClass);
            builder.AddComponentParameter(3, "RowHeight", (decimal)RowHeight);
            builder.AddComponentParameter(4, "ScrollMode", GridScrollMode.Scrollable);
            builder.AddComponentParameter(5, "Height", Height);
            builder.AddComponentParameter(6, "PageSize", 20);
            builder.AddComponentParameter(7, "Data", ViewModel.DisplayedDocumentItems);
            builder.AddComponentParameter(8, "SelectionMode", AllowItemSelection ? GridSelectionMode.Multiple : GridSelectionMode.None);
            builder.AddComponentParameter(9, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<Model.Register.DeliveryNote.RegisterDeliveryNoteItem>>(this, OnStateInitHandler));
            builder.AddComponentParameter(10, "OnStateChanged", EventCallback.Factory.Create<GridStateEventArgs<Model.Register.DeliveryNote.RegisterDeliveryNoteItem>>(this, OnStateChangedHandler));
            builder.AddComponentParameter(11, "Resizable", Resizable);
            builder.AddComponentParameter(12, "Reorderable", Reorderable);
            builder.AddComponentParameter(13, "ShowColumnMenu", ColumnsSelectable);
            builder.AddComponentParameter(14, "GridColumns", new RenderFragment(BuildGridColumns));
            builder.AddComponentReferenceCapture(303, component => ItemGrid = (TelerikGrid<Model.Register.DeliveryNote.RegisterDeliveryNoteItem>)component);
            builder.CloseComponent();

            // The inline stylesheet is emitted after the grid on every render.
            builder.OpenElement(305, "style");
            builder.AddMarkupContent(306, GetItemStyles());
            builder.CloseElement();
        }

        /// <summary>
        /// Adds the columns in display order: compound button, item code, name, up to three
        /// discounts, quantity, value columns, serial and batch numbers, then delete. Each Id
        /// matches an entry in ColumnIds so saved state can address it.
        /// </summary>
        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            if (ShowCompoundButtonColumn)
            {
                // Fixed-width command column that cannot be locked, resized, reordered or listed
                // in the column chooser. Its header menu is hidden through the
                // ColumnHeaderNoButton rule.
                builder.OpenComponent<GridCommandColumn>(15);
                builder.AddComponentParameter(16, "Width", CommandColumnWidth);
                builder.AddComponentParameter(17, "MinResizableWidth", (decimal)CommandColumnWidthValue);
                builder.AddComponentParameter(18, "MaxResizableWidth", (decimal)CommandColumnWidthValue);
                builder.AddComponentParameter(19, "Lockable", false);
                builder.AddComponentParameter(20, "Resizable", false);
                builder.AddComponentParameter(21, "Reorderable", false);
                builder.AddComponentParameter(22, "ShowColumnChooser", false);
                builder.AddComponentParameter(23, "HeaderClass", "ColumnHeaderNoButton");
                builder.AddComponentParameter(24, "Id", CompoundButtonColumnId);
                builder.AddAttribute(25, "ChildContent", new RenderFragment<object>(CompoundButtonTemplate));
                builder.CloseComponent();
            }

            // The item code column exists only on non-mobile devices and is visible only in the
            // extended preset view mode.
            if (!MobileHelper.IsMobile)
            {
                builder.OpenComponent<GridColumn>(33);
                builder.AddComponentParameter(34, "Id", "ItemCode");
                builder.AddComponentParameter(35, "Field", "ItemCode");
                builder.AddComponentParameter(36, "Title", Loc.Get("Items.BarcodeOrID"));
                builder.AddComponentParameter(37, "Visible", RegisterLayoutService.PresetViewMode == PresetViewMode.Extended);
                builder.AddComponentParameter(38, "TextAlign", ColumnTextAlign.Left);
                builder.AddComponentParameter(39, "MinResizableWidth", 75m);
                builder.AddComponentParameter(40, "Sortable", false);
                builder.AddComponentParameter(41, "Filterable", false);
                builder.AddComponentParameter(42, "Lockable", false);
                builder.CloseComponent();
            }

            builder.OpenComponent<GridColumn>(43);
            builder.AddComponentParameter(44, "Id", "Name");
            builder.AddComponentParameter(45, "Field", "Name");
            builder.AddComponentParameter(46, "Title", Loc.Get("Items.Item"));
            builder.AddComponentParameter(47, "TextAlign", ColumnTextAlign.Left);
            builder.AddComponentParameter(48, "MinResizableWidth", 75m);
            builder.AddComponentParameter(49, "Visible", true);
            builder.AddComponentParameter(50, "Sortable", false);
            builder.AddComponentParameter(51, "Filterable", false);
            builder.AddComponentParameter(52, "Lockable", false);
            builder.AddAttribute(53, "Template", new RenderFragment<object>(ItemNameTemplate));
            builder.CloseComponent();

            // DeliveryNoteDiscounts sets how many discount columns render, and defaults to 1 when
            // the parameters are absent. A value of 0 gives none, 2 gives the first two, and 3 or
            // more gives all three. The bases 62, 82 and 102 are 20 apart because
            // BuildDiscountColumn uses base plus 0 to 19. The last range ends at 121, just before
            // the quantity column's 122.
            var discountCount = ViewModel.ParameterLoader.CommonParameters?.DeliveryNoteDiscounts ?? 1;
            if (discountCount > 0)
            {
                // Each title falls back to a localized default when the parameter name is missing.
                // The first column routes clicks to the base class discount handler, the others to
                // the field-specific dialog.
                BuildDiscountColumn(builder, 62, "DiscountPercent",
                    ViewModel.ParameterLoader.CommonParameters?.Discount1Name ?? Loc.Get("Items.Discount"),
                    item => item.DiscountPercent,
                    item => ShowBaseDiscountDialog(item));
            }
            if (discountCount > 1)
            {
                BuildDiscountColumn(builder, 82, "DiscountPercent2",
                    ViewModel.ParameterLoader.CommonParameters?.Discount2Name ?? Loc.Get("Items.Discount2"),
                    item => item.DiscountPercent2,
                    item => ShowDeliveryNoteDiscountDialog(item, "DiscountPercent2"));
            }
            if (discountCount > 2)
            {
                BuildDiscountColumn(builder, 102, "DiscountPercent3",
                    ViewModel.ParameterLoader.CommonParameters?.Discount3Name ?? Loc.Get("Items.Discount3"),
                    item => item.DiscountPercent3,
                    item => ShowDeliveryNoteDiscountDialog(item, "DiscountPercent3"));
            }

            // Quantity cells are drawn by QuantityTemplate as increment, quantity button and
            // decrement.
            builder.OpenComponent<GridColumn>(122);
            builder.AddComponentParameter(123, "Id", "Quantity");
            builder.AddComponentParameter(124, "Field", "Quantity");
            builder.AddComponentParameter(125, "Title", Loc.Get("Items.Quantity"));
            builder.AddComponentParameter(126, "Visible", true);
            builder.AddComponentParameter(127, "TextAlign", ColumnTextAlign.Left);
            builder.AddComponentParameter(128, "MinResizableWidth", 75m);
            builder.AddComponentParameter(129, "DisplayFormat", "{0:F2}");
            builder.AddComponentParameter(130, "Sortable", false);
            builder.AddComponentParameter(131, "Filterable", false);
            builder.AddComponentParameter(132, "Lockable", false);
            builder.AddAttribute(133, "Template", new RenderFragment<object>(QuantityTemplate));
            builder.CloseComponent();

            // Mobile shows one value column: Value when the document calculates from VAT,
            // ValueWithoutVAT otherwise. Desktop shows both. Each branch has its own sequence
            // range, because BuildValueColumn uses base plus 0 to 14: 175 to 189, 190 to 204, 205
            // to 219 and 221 to 235.
            if (MobileHelper.IsMobile)
            {
                if (ViewModel.Document.CalculateFromVAT)
                    BuildValueColumn(builder, 175, "Value", item => item.Value);
                else
                    BuildValueColumn(builder, 190, "ValueWithoutVAT", item => item.ValueWithoutVAT);
            }
            else
            {
                BuildValueColumn(builder, 205, "Value", item => item.Value);
                BuildValueColumn(builder, 221, "ValueWithoutVAT", item => item.ValueWithoutVAT);
            }

            if (!MobileHelper.IsMobile)
            {
                // Serial numbers are visible only with the serial numbers module on. The column
                // can also be picked in the column chooser when vouchers are enabled.
                var serialNumbersModule = ViewModel.ParameterLoader.CommonParameters?.SerialNumbersModule ?? false;
                builder.OpenComponent<GridColumn>(236);
                builder.AddComponentParameter(237, "Id", "SerialNumber");
                builder.AddComponentParameter(238, "Field", "SerialNumber");
                builder.AddComponentParameter(239, "Title", Loc.Get("Items.SerialNumber"));
                builder.AddComponentParameter(240, "TextAlign", ColumnTextAlign.Left);
                builder.AddComponentParameter(241, "Visible", serialNumbersModule);
                builder.AddComponentParameter(242, "ShowColumnChooser", serialNumbersModule || (ViewModel.ParameterLoader.CommonParameters?.EnableVouchers ?? false));
                builder.AddComponentParameter(243, "Sortable", false);
                builder.AddComponentParameter(244, "Filterable", false);
                builder.AddComponentParameter(245, "Lockable", false);
                builder.AddComponentParameter(246, "MinResizableWidth", 65m);
                builder.AddAttribute(247, "Template", new RenderFragment<object>(SerialNumberTemplate));
                builder.CloseComponent();

                // The batch column is visible and offered in the chooser only when batches are
                // enabled.
                var enableBatch = ViewModel.ParameterLoader.CommonParameters?.EnableBatch ?? false;
                builder.OpenComponent<GridColumn>(259);
                builder.AddComponentParameter(260, "Id", "BatchNumber");
                builder.AddComponentParameter(261, "Field", "BatchNumber");
                builder.AddComponentParameter(262, "Title", Loc.Get("Items.BatchNumber"));
                builder.AddComponentParameter(263, "TextAlign", ColumnTextAlign.Left);
                builder.AddComponentParameter(264, "Visible", enableBatch);
                builder.AddComponentParameter(265, "ShowColumnChooser", enableBatch);
                builder.AddComponentParameter(266, "Sortable", false);
                builder.AddComponentParameter(267, "Filterable", false);
                builder.AddComponentParameter(268, "Lockable", false);
                builder.AddComponentParameter(269, "MinResizableWidth", 65m);
                builder.AddAttribute(270, "Template", new RenderFragment<object>(BatchNumberTemplate));
                builder.CloseComponent();
            }

            // The delete column is locked, fixed in width and left out of the chooser list.
            // NormalizeDeleteButtonColumnWidth reapplies the same width and lock to saved layouts,
            // and the stylesheet sizes its DeleteButtonsHeader cells from CommandColumnWidth.
            builder.OpenComponent<GridCommandColumn>(282);
            builder.AddComponentParameter(283, "Width", CommandColumnWidth);
            builder.AddComponentParameter(284, "MinResizableWidth", (decimal)CommandColumnWidthValue);
            builder.AddComponentParameter(285, "MaxResizableWidth", (decimal)CommandColumnWidthValue);
            builder.AddComponentParameter(286, "Lockable", false);
            builder.AddComponentParameter(287, "Resizable", false);
            builder.AddComponentParameter(288, "Reorderable", false);
            builder.AddComponentParameter(289, "ShowColumnChooser", true);
            builder.AddComponentParameter(290, "VisibleInColumnChooser", false);
            builder.AddComponentParameter(291, "HeaderClass", "ColumnHeaderNoButton DeleteButtonsHeader");
            builder.AddComponentParameter(292, "Locked", true);
            builder.AddComponentParameter(293, "Id", DeleteButtonColumnId);
            builder.AddAttribute(294, "ChildContent", new RenderFragment<object>(DeleteButtonTemplate));
            builder.CloseComponent();
        }

        /// <summary>
        /// Voucher rows (type V) get no compound entry button. Unless all items may be compounds,
        /// only type N rows get one. The chevron points down when the item already has sub-items,
        /// and a click enters the compound state for the clicked row.
        /// </summary>
        private RenderFragment CompoundButtonTemplate(object context) => builder =>
        {
            var item = (Model.Register.DeliveryNote.RegisterDeliveryNoteItem)context;
            if (item.Type.Equals("V"))
                return;
            if (!(ViewModel.ParameterLoader.CommonParameters?.AllowAllItemsAsCompound ?? false) && !item.Type.Equals("N"))
                return;

            builder.OpenComponent<GridCommandButton>(26);
            builder.AddComponentParameter(27, "Size", "lg");
            builder.AddComponentParameter(28, "FillMode", "flat");
            builder.AddComponentParameter(29, "Icon", item.SubItems.Any() ? "chevron-down" : "chevron-right");
            builder.AddComponentParameter(30, "ShowInEdit", false);
            builder.AddComponentParameter(31, "Class", "compound-entry-button " + GetSelectedItemClass(item));
            builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this,
                (GridCommandEventArgs args) => ViewModel.GoToCompoundState((Model.Register.DeliveryNote.RegisterDeliveryNoteItem)args.Item)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Item name rendered as a flat button that opens the item edit dialog for that row.
        /// </summary>
        private RenderFragment ItemNameTemplate(object context) => builder =>
        {
            var item = context as Model.Register.DeliveryNote.RegisterDeliveryNoteItem;
            builder.OpenComponent<SWhiteButton>(54);
            builder.AddComponentParameter(55, "Class", "btnItemName");
            builder.AddComponentParameter(56, "Shadow", false);
            builder.AddComponentParameter(57, "FillMode", "flat");
            builder.AddComponentParameter(58, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => ShowItemEditDialog(item)));
            builder.AddAttribute(59, "ChildContent", new RenderFragment(content =>
            {
                content.OpenElement(60, "span");
                content.AddContent(61, item.Name);
                content.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds one discount column using sequence numbers base to base+19, so callers must space
        /// their bases at least 20 apart. The discount function picks the percentage shown, and
        /// showDialog is called with the row on click.
        /// </summary>
        private void BuildDiscountColumn(RenderTreeBuilder builder, int sequence, string field, string title,
            Func<Model.Register.DeliveryNote.RegisterDeliveryNoteItem, decimal?> discount,
            Func<Model.Register.DeliveryNote.RegisterDeliveryNoteItem, Task> showDialog)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Id", field);
            builder.AddComponentParameter(sequence + 2, "Field", field);
            builder.AddComponentParameter(sequence + 3, "Title", title);
            builder.AddComponentParameter(sequence + 4, "Visible", true);
            builder.AddComponentParameter(sequence + 5, "TextAlign", ColumnTextAlign.Right);
            builder.AddComponentParameter(sequence + 6, "MinResizableWidth", 75m);
            builder.AddComponentParameter(sequence + 7, "DisplayFormat", "{0:F2}");
            builder.AddComponentParameter(sequence + 8, "Sortable", false);
            builder.AddComponentParameter(sequence + 9, "Filterable", false);
            builder.AddComponentParameter(sequence + 10, "Lockable", false);
            builder.AddAttribute(sequence + 11, "Template", new RenderFragment<object>(context => template =>
            {
                var item = context as Model.Register.DeliveryNote.RegisterDeliveryNoteItem;
                // The button is enabled only for a real, non-voucher item whose manual discount is
                // not disabled. Non-voucher means VoucherType is at its default and Type is not V.
                // A null context counts as a voucher, so the button is disabled.
                var isVoucher = item == null || item.VoucherType != default;
                var isVoucherItem = item?.Type == "V";

                template.OpenComponent<SWhiteButton>(sequence + 12);
                template.AddComponentParameter(sequence + 13, "Enabled", !isVoucher && !isVoucherItem && item != null && !item.DisableManualDiscount);
                template.AddComponentParameter(sequence + 14, "Class", "iconBlueColor btnDiscount");
                template.AddComponentParameter(sequence + 15, "FillMode", "flat");
                template.AddComponentParameter(sequence + 16, "Shadow", false);
                template.AddComponentParameter(sequence + 17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => showDialog(item)));
                template.AddAttribute(sequence + 18, "ChildContent", new RenderFragment(content =>
                    content.AddContent(sequence + 19, FormatDiscount(discount(item)))));
                template.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Zero shows the localized enter prompt instead of a number. Otherwise the value uses the
        /// n format with NumberOfDiscountDecimals places (2 by default) plus a percent sign, so
        /// 12.5 with 2 decimals gives 12.50 %. A null discount does not compare equal to 0, so it
        /// prints as 0.00 % rather than the prompt.
        /// </summary>
        private string FormatDiscount(decimal? discount)
        {
            if (discount == 0)
                return CommonLoc.GetCommonTextEnter();

            var format = $"n{ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2}";
            return discount.GetValueOrDefault().ToString(format) + " %";
        }

        /// <summary>
        /// Draws the quantity cell as three equal flex columns: increment, quantity button and
        /// decrement. Editing is off for a null item, a voucher or a type V row. Increment is also
        /// off when the inventory check says Prevent; decrement is not. The step buttons pass +1
        /// and -1 to the base class quantity change.
        /// </summary>
        private RenderFragment QuantityTemplate(object context) => builder =>
        {
            var item = context as Model.Register.DeliveryNote.RegisterDeliveryNoteItem;
            var isVoucher = item == null || item.VoucherType != default;
            var isVoucherItem = item?.Type == "V";
            var editable = !isVoucher && !isVoucherItem;

            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "tcontainer");

            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "tcolumn");
            builder.OpenComponent<SWhiteButton>(138);
            builder.AddComponentParameter(139, "Enabled", editable && item?.QuantityOk != ItemInventoryCheck.Prevent);
            builder.AddComponentParameter(140, "Class", "iconBlueColor");
            builder.AddComponentParameter(141, "Icon", FontIcon.ChevronUp);
            builder.AddComponentParameter(142, "FillMode", "flat");
            builder.AddComponentParameter(143, "Shadow", false);
            builder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => ChangeBaseQuantity(item, 1)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "tcolumn");
            // The quantity button is left out when there is no item or no quantity, leaving the
            // middle column empty.
            if (item != null && item.Quantity.HasValue)
            {
                builder.OpenComponent<SWhiteButton>(148);
                builder.AddComponentParameter(149, "Enabled", editable);
                builder.AddComponentParameter(150, "Class", "btnItemQuantity");
                builder.AddComponentParameter(151, "Shadow", false);
                builder.AddComponentParameter(152, "FillMode", "flat");
                builder.AddComponentParameter(153, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => ShowBaseQuantityDialog(item)));
                builder.AddAttribute(154, "ChildContent", new RenderFragment(content => RenderQuantity(content, item)));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(166, "div");
            builder.AddAttribute(167, "class", "tcolumn");
            builder.OpenComponent<SWhiteButton>(168);
            builder.AddComponentParameter(169, "Enabled", editable);
            builder.AddComponentParameter(170, "Class", "iconRedColor");
            builder.AddComponentParameter(171, "Icon", FontIcon.ChevronDown);
            builder.AddComponentParameter(172, "FillMode", "flat");
            builder.AddComponentParameter(173, "Shadow", false);
            builder.AddComponentParameter(174, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => ChangeBaseQuantity(item, -1)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        };

        /// <summary>
        /// Zero is written without the n2 format. Any other value uses n2 and is coloured by the
        /// inventory check: light coral for Prevent, orange for Warn, plain otherwise. For example,
        /// 3 becomes 3.00.
        /// </summary>
        private static void RenderQuantity(RenderTreeBuilder builder, Model.Register.DeliveryNote.RegisterDeliveryNoteItem item)
        {
            var quantity = item.Quantity.GetValueOrDefault();
            if (quantity == 0)
            {
                builder.AddContent(164, quantity);
                return;
            }

            if (item.QuantityOk == ItemInventoryCheck.Prevent)
            {
                builder.OpenElement(155, "div");
                builder.AddAttribute(156, "class", "tcolumn");
                builder.AddAttribute(157, "style", "color:lightcoral !important");
                builder.AddContent(158, quantity.ToString("n2"));
                builder.CloseElement();
            }
            else if (item.QuantityOk == ItemInventoryCheck.Warn)
            {
                builder.OpenElement(159, "div");
                builder.AddAttribute(160, "class", "tcolumn");
                builder.AddAttribute(161, "style", "color:#ED964E !important");
                builder.AddContent(162, quantity.ToString("n2"));
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(163, quantity.ToString("n2"));
            }
        }

        /// <summary>
        /// Builds one value column using sequence numbers base to base+14. The localization key for
        /// the title is Items. followed by the field name. Cells show the value with
        /// SummaryNumberOfDecimals places and the view model currency, so 10 with 2 decimals and
        /// currency EUR gives 10.00 EUR. A null value shows as 0.
        /// </summary>
        private void BuildValueColumn(RenderTreeBuilder builder, int sequence, string field,
            Func<Model.Register.DeliveryNote.RegisterDeliveryNoteItem, decimal?> value)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Id", field);
            builder.AddComponentParameter(sequence + 2, "Field", field);
            builder.AddComponentParameter(sequence + 3, "Title", Loc.Get($"Items.{field}"));
            builder.AddComponentParameter(sequence + 4, "MinResizableWidth", 75m);
            builder.AddComponentParameter(sequence + 5, "Visible", true);
            builder.AddComponentParameter(sequence + 6, "Sortable", false);
            builder.AddComponentParameter(sequence + 7, "Filterable", false);
            builder.AddComponentParameter(sequence + 8, "Lockable", false);
            builder.AddAttribute(sequence + 9, "Template", new RenderFragment<object>(context => content =>
            {
                var item = context as Model.Register.DeliveryNote.RegisterDeliveryNoteItem;
                var format = $"n{ViewModel.SummaryNumberOfDecimals}";
                content.OpenElement(sequence + 10, "span");
                content.AddAttribute(sequence + 11, "class", "hRight");
                content.OpenElement(sequence + 12, "span");
                content.AddAttribute(sequence + 13, "class", "hRight");
                content.AddContent(sequence + 14, value(item).GetValueOrDefault().ToString(format) + " " + ViewModel.Currency);
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Reads the row as DeliveryNoteItemDto. When the grid is editable and the item uses serial
        /// or batch numbers, a button opens the serial number editor and shows the stored serial or
        /// the enter prompt. Voucher rows also get the btnDisabled class. In every other case the
        /// serial number is shown as plain text.
        /// </summary>
        private RenderFragment SerialNumberTemplate(object context) => builder =>
        {
            var item = context as DeliveryNoteItemDto;
            var isVoucherItem = item?.Type == "V";
            if (!IsReadonly && item != null
                && (item.SerialNumberMode != SerialNumberMode.None || item.BatchNumberMode != BatchNumberMode.None))
            {
                builder.OpenElement(248, "span");
                builder.OpenComponent<SWhiteButton>(249);
                builder.AddComponentParameter(250, "Class", isVoucherItem ? "btnDisabled iconBlueColor hCenter btnSerial" : "iconBlueColor hCenter btnSerial");
                builder.AddComponentParameter(251, "FillMode", "flat");
                builder.AddComponentParameter(252, "Shadow", false);
                builder.AddComponentParameter(253, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => SetSerialNumber(item)));
                builder.AddAttribute(254, "ChildContent", new RenderFragment(content =>
                {
                    if (!string.IsNullOrEmpty(item.SerialNumber?.ToString()))
                        content.AddContent(255, item.SerialNumber);
                    else
                        content.AddContent(256, CommonLoc.GetCommonTextEnter());
                }));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(257, "span");
            builder.AddContent(258, item.SerialNumber);
            builder.CloseElement();
        };

        /// <summary>
        /// Built like the serial cell, but the button is offered only when the item uses batch
        /// numbers. The btnDisabled class is added when the item has a voucher type or is type V.
        /// </summary>
        private RenderFragment BatchNumberTemplate(object context) => builder =>
        {
            var item = context as DeliveryNoteItemDto;
            var isVoucher = item == null || item.VoucherType != default;
            var isVoucherItem = item?.Type == "V";
            if (!IsReadonly && item != null && item.BatchNumberMode != BatchNumberMode.None)
            {
                builder.OpenElement(271, "span");
                builder.OpenComponent<SWhiteButton>(272);
                builder.AddComponentParameter(273, "Class", isVoucher || isVoucherItem ? "btnDisabled iconBlueColor hRight" : "iconBlueColor hRight");
                builder.AddComponentParameter(274, "FillMode", "flat");
                builder.AddComponentParameter(275, "Shadow", false);
                builder.AddComponentParameter(276, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs _) => SetBatchNumber(item)));
                builder.AddAttribute(277, "ChildContent", new RenderFragment(content =>
                {
                    if (!string.IsNullOrEmpty(item.BatchNumber?.ToString()))
                        content.AddContent(278, item.BatchNumber);
                    else
                        content.AddContent(279, CommonLoc.GetCommonTextEnter());
                }));
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(280, "span");
            builder.AddContent(281, item.BatchNumber);
            builder.CloseElement();
        };

        /// <summary>
        /// Trash button that removes the clicked row through the view model, left out when
        /// read-only. When item selection is allowed, the checkbox column is also placed inside
        /// this cell content.
        /// </summary>
        private RenderFragment DeleteButtonTemplate(object context) => builder =>
        {
            if (!IsReadonly)
            {
                builder.OpenComponent<GridCommandButton>(295);
                builder.AddComponentParameter(296, "Size", "lg");
                builder.AddComponentParameter(297, "FillMode", "flat");
                builder.AddComponentParameter(298, "Icon", FontIcon.Trash);
                builder.AddComponentParameter(299, "ShowInEdit", false);
                builder.AddComponentParameter(300, "Class", "iconDeleteColor");
                builder.AddComponentParameter(301, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this,
                    (GridCommandEventArgs args) => ViewModel.RemoveItem((Model.Register.DeliveryNote.RegisterDeliveryNoteItem)args.Item)));
                builder.CloseComponent();
            }

            if (AllowItemSelection)
            {
                builder.OpenComponent<GridCheckboxColumn>(302);
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// Stylesheet for the grid, written as a raw string with $$ so single braces stay literal
        /// CSS and only double braces interpolate. CommandColumnWidth is inserted so the delete
        /// column's cell width follows the same value as the column definition.
        /// </summary>
        private string GetItemStyles() => $$"""
            @keyframes scaleItem {
                from {
                    transform: scale(1.0);
                }

                to {
                    transform: scale(1.25);
                }
            }

            .lastInvoiceItem {
                transform: scale(1.0);
                animation: scaleItem 0.125s;
                animation-direction: alternate;
                animation-iteration-count: 2;
            }


            .invoiceItems {
                max-height: 100%;
                height: 100%;
                border-style: none;
            }

            .btnItemName {
                padding-left: 2px !important;
                padding-right: 2px !important;
                font: normal normal 500 14px/19px Open Sans !important;
            }

            .btnItemSerial {
                padding-left: 2px !important;
                padding-right: 2px !important;
                font: normal normal 500 12px/17px Open Sans !important;
            }

            .btnItemQuantity {
                padding-left: 2px !important;
                padding-right: 2px !important;
            }

            .btnDiscount {
                padding-left: 2px !important;
                padding-right: 2px !important;
            }

            .k-grid .k-alt, .k-grid-header {
                background-color: #FCFCFC;
            }

            .hCenter {
                text-align: center !important;
                vertical-align: middle;
                height: 100% !important;
            }

            .hRight {
                text-align: right !important;
                vertical-align: middle !important;
            }

            table {
                font-family: "Open Sans";
                border-collapse: collapse;
                border: none;
                width: 100%;
                background-color: white;
            }

            .invoiceItems th {
                background: #FCFCFC 0% 0% no-repeat padding-box;
                text-align: left;
                font: normal normal 600 14px/19px Open Sans;
                letter-spacing: 0px;
                color: #121212;
                opacity: 1;
            }

            .invoiceItems td {
                background-color: white !important;
                font-size: 14px;
                font: normal normal normal 14px/19px Open Sans;
                letter-spacing: 0px;
                color: #121212;
            }

            .tcolumn {
                flex: 33.33%;
                text-align: center;
                margin: 0px;
                align-self: center;
                vertical-align: central;
            }

            .tcontainer {
                display: flex;
            }

            .iconDeleteColor {
                color: red !important;
                padding: 0px;
                height: 24px;
                width: 24px;
            }

            .invoiceItems .DeleteButtonsHeader,
            .invoiceItems .k-table-td:has(.iconDeleteColor) {
                width: {{CommandColumnWidth}} !important;
                min-width: {{CommandColumnWidth}} !important;
                max-width: {{CommandColumnWidth}} !important;
                box-sizing: border-box;
            }

            .invoiceItems .k-table-td:has(.iconDeleteColor) {
                padding-left: 0px !important;
                padding-right: 0px !important;
                text-align: center;
            }

            .iconDeleteColor .k-icon {
                font-size: 24px;
            }

            .iconRedColor {
                color: red !important;
            }

            .iconBlueColor {
                color: #0072BC !important;
            }

            .iconRedColor .k-icon {
                font-size: 22px;
            }

            .iconBlueColor .k-icon {
                font-size: 22px;
            }

            th.ColumnHeaderNoButton > .k-grid-header-menu {
                visibility: hidden;
            }

            .IconCompound {
                background: purple;
            }

            span.PriceInfoContainer > .PriceInfoIcon {
                box-shadow: 0px 0px 0px #00000029 !important;
                vertical-align: middle;
            }

            td:has(.loyalityItem) {
                background-color: #BADBFF;
            }

            .items-readonly .k-table-td {
                color: #757575 !important;
            }

            .row-disabled .iconBlueColor:not(.btnSerial) {
                background-color: white !important;
                border-color: white !important;
                color: #A4A6A7 !important;
                opacity: 1;
            }

            .row-disabled .iconRedColor {
                background-color: white !important;
                border-color: white !important;
                color: #A4A6A7 !important;
                opacity: 1;
            }

            .row-disabled .btnItemName {
                background-color: white !important;
                border-color: white !important;
            }

            .row-disabled .btnItemQuantity {
                background-color: white !important;
                border-color: white !important;
                color: #A4A6A7 !important;
                opacity: 1;
            }

            """;
    }
}
