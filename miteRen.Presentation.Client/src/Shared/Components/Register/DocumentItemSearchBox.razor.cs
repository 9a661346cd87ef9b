/*
 * Renders one entry row in a Telerik grid layout where the user types an item search, then
 * quantity, discount and, when the shared parameters enable them, serial and batch numbers.
 * Pressing Enter moves through the boxes in that order. The item box searches through the mediator
 * and takes a single match directly, or opens the view model's selection dialog when there are
 * several. After discount or serial entry the code may first open a serial or batch dialog.
 * Otherwise it hands Item and Quantity to the cascaded view model and clears the row. Item and
 * Quantity are the shared state bound into every box, and the other boxes stay read-only while
 * Item has an empty IdName.
 */
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Controls;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using MediatR;
using Microsoft.AspNetCore.Components.Forms;
using miteRen.Common.Models;
using Microsoft.AspNetCore.Components.Web;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DocumentItemSearchBox : ComponentBase
{ 
    /// <summary>
    /// Emitted as raw markup after the grid so that the class names set in BuildRenderTree and
    /// AddLayoutItem have styles; the equal-width auto columns put every box side by side at the
    /// same width.
    /// </summary>
    private const string InlineSearchStyle = @"<style>
    .inline-search {
        min-height: 50px;
        grid-auto-columns: minmax(0, 1fr);
        background-color: #fcfcfc;
        border: 1px solid #e6e6e6;
    }

    .inline-search .vertical-center {
        display: grid;
        align-items: center;
        min-width: 0;
        padding: 8px;
    }
</style>";

    [Inject]
    private IPosDialogService PosDialogService { get; set; }
    [Inject]
    private ClientLocalizer Loc { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }
    /// <summary>
    /// Must be supplied by an ancestor: BuildLayoutItems and the Enter handlers dereference it
    /// without a null check.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel ViewModel { get; set; }

    /// <summary>
    /// Replaced wholesale by search results and reset to an empty ItemDto after each commit; an
    /// empty IdName both locks the other boxes and makes AddItem do nothing.
    /// </summary>
    public ItemDto Item { get; set; } = new ItemDto();
    /// <summary>
    /// Null until an item is found; AddItem treats null as 1.
    /// </summary>
    public decimal? Quantity { get; set; }

    /// <summary>
    /// Captured during rendering and null before the first render, which is why every focus call
    /// goes through a null-conditional with Task.CompletedTask as fallback.
    /// </summary>
    private STextBox ItemTextBox { get; set; }
    private SNumericTextBox<decimal?> DiscountTextBox { get; set; }
    private SNumericTextBox<decimal?> QuantityTextBox { get; set; }
    private STextBox SerialNumberTextBox { get; set; }
    private STextBox BatchTextBox { get; set; }

    /// <summary>
    /// A single auto-height row holds all the boxes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGridLayout>(0);
        builder.AddComponentParameter(1, "Class", "inline-search");
        builder.AddAttribute(2, "GridLayoutRows", (RenderFragment)(rows =>
        {
            rows.OpenComponent<GridLayoutRow>(0);
            rows.AddComponentParameter(1, "Height", "auto");
            rows.CloseComponent();
        }));
        builder.AddAttribute(3, "GridLayoutItems", (RenderFragment)BuildLayoutItems);
        builder.CloseComponent();
        builder.AddMarkupContent(4, InlineSearchStyle);
    }

    /// <summary>
    /// Each box gets a fixed sequence (0 to 4) rather than a running counter, so showing or hiding
    /// the serial or batch box does not shift the sequences of the boxes after it.
    /// </summary>
    private void BuildLayoutItems(RenderTreeBuilder builder)
    {
        AddLayoutItem(builder, 0, BuildItemTextBox);
        AddLayoutItem(builder, 1, BuildQuantityTextBox);
        AddLayoutItem(builder, 2, BuildDiscountTextBox);

        // Both optional boxes depend only on the shared parameters; when ParameterLoader or
        // CommonParameters is null the box is left out.
        if (ViewModel.ParameterLoader?.CommonParameters?.SerialNumbersModule == true)
        {
            AddLayoutItem(builder, 3, BuildSerialNumberTextBox);
        }

        if (ViewModel.ParameterLoader?.CommonParameters?.EnableBatch == true)
        {
            AddLayoutItem(builder, 4, BuildBatchTextBox);
        }
    }

    /// <summary>
    /// The region gives each fragment its own sequence scope, so the inner sequences 0 to 4 here
    /// and inside each box never clash between cells.
    /// </summary>
    private static void AddLayoutItem(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridLayoutItem>(0);
        builder.AddComponentParameter(1, "Row", (int?)1);
        builder.AddComponentParameter(2, "RowSpan", (int?)1);
        builder.AddComponentParameter(3, "Class", "vertical-center");
        builder.AddAttribute(4, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void BuildItemTextBox(RenderTreeBuilder builder)
    {
        builder.OpenComponent<STextBox>(0);
        builder.AddComponentParameter(1, "PlaceHolder", Loc.GetInvoicesItemSearchBoxItem());
        // Value is bound one way, with no ValueChanged, so OnItemEnter reads the typed text from
        // the captured ItemTextBox reference.
        builder.AddComponentParameter(2, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnItemEnter));
        builder.AddComponentParameter(3, "Value", Item.IdName);
        builder.AddComponentReferenceCapture(4, component => ItemTextBox = (STextBox)component);
        builder.CloseComponent();
    }

    private void BuildQuantityTextBox(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // Key presses are caught on the wrapping div, and OnQuantityEnter reacts only to Enter.
        builder.AddAttribute(1, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnQuantityEnter));
        builder.OpenComponent<SNumericTextBox<decimal?>>(2);
        builder.AddComponentParameter(3, "PlaceHolder", Loc.GetInvoicesItemSearchBoxQuantity());
        builder.AddComponentParameter(4, "Arrows", false);
        builder.AddComponentParameter(5, "Step", (decimal?)0);
        // Locked until a search has loaded an item with a non-empty IdName.
        builder.AddComponentParameter(6, "ReadOnly", string.IsNullOrEmpty(Item.IdName));
        builder.AddComponentParameter(7, "Value", Quantity);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { Quantity = value; }));
        builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<decimal?>>)(() => Quantity));
        builder.AddComponentReferenceCapture(10, component => QuantityTextBox = (SNumericTextBox<decimal?>)component);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildDiscountTextBox(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnDiscountEnter));
        builder.OpenComponent<SNumericTextBox<decimal?>>(2);
        builder.AddComponentParameter(3, "PlaceHolder", Loc.GetInvoicesItemSearchBoxDiscount());
        // Limits the discount to a 0 to 100 percent range.
        builder.AddComponentParameter(4, "Min", (decimal?)0);
        builder.AddComponentParameter(5, "Max", (decimal?)100);
        builder.AddComponentParameter(6, "Arrows", false);
        builder.AddComponentParameter(7, "Step", (decimal?)0);
        builder.AddComponentParameter(8, "ReadOnly", string.IsNullOrEmpty(Item.IdName));
        builder.AddComponentParameter(9, "Value", Item.DiscountPercent);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { Item.DiscountPercent = value; }));
        builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<decimal?>>)(() => Item.DiscountPercent));
        builder.AddComponentReferenceCapture(12, component => DiscountTextBox = (SNumericTextBox<decimal?>)component);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildSerialNumberTextBox(RenderTreeBuilder builder)
    {
        builder.OpenComponent<STextBox>(0);
        builder.AddComponentParameter(1, "PlaceHolder", Loc.GetInvoicesItemSearchBoxSerialNumber());
        builder.AddComponentParameter(2, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnSerialNumberEnter));
        builder.AddComponentParameter(3, "ReadOnly", string.IsNullOrEmpty(Item.IdName));
        builder.AddComponentParameter(4, "Value", Item.SerialNumber);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Item.SerialNumber = value; }));
        builder.AddComponentReferenceCapture(6, component => SerialNumberTextBox = (STextBox)component);
        builder.CloseComponent();
    }

    private void BuildBatchTextBox(RenderTreeBuilder builder)
    {
        builder.OpenComponent<STextBox>(0);
        builder.AddComponentParameter(1, "PlaceHolder", Loc.GetInvoicesItemSearchBoxBatchNumber());
        builder.AddComponentParameter(2, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnBatchEnter));
        builder.AddComponentParameter(3, "ReadOnly", string.IsNullOrEmpty(Item.IdName));
        builder.AddComponentParameter(4, "Value", Item.BatchNumber);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Item.BatchNumber = value; }));
        builder.AddComponentReferenceCapture(6, component => BatchTextBox = (STextBox)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// With empty text the row is cleared. With one search match, that item is loaded, the quantity
    /// becomes 1 and focus moves to quantity. With several matches a dialog opens. With zero
    /// matches or an unsuccessful response nothing changes.
    /// </summary>
    private async Task OnItemEnter()
    {
        int quantity = 1;
        if (!string.IsNullOrEmpty(ItemTextBox?.Value))
        {
            var response = await Mediator.Send(new GetItemSearchQuery { Query = ItemTextBox.Value });
            if (response != null && response.Succeeded && response.Data != null)
            {
                if (response.Data.Count() == 1)
                {
                    Item = response.Data.First();
                    // Clears any discount carried in the returned DTO so the discount box starts
                    // empty.
                    Item.DiscountPercent = null;

                    Quantity = quantity;
                    await (QuantityTextBox?.FocusAsync() ?? Task.CompletedTask);
                }
                else if (response.Data.Count() > 1)
                {
                    // Passes an empty legal-person list so that only items are offered; the
                    // callback runs once the user has chosen.
                    ViewModel.ShowItemOrLegalPersonSelectionDialog(response.Data.ToList(), [],
                        EventCallback.Factory.Create<(ItemDto, LegalPersonSearchDto)>(this, searchResult =>
                        {
                            // If the dialog returns no item, the previous Item is kept, but
                            // Quantity is still set to 1 and focus still moves.
                            if (searchResult.Item1 != null)
                            {
                                Item = searchResult.Item1;
                            }

                            Quantity = quantity;
                            return QuantityTextBox?.FocusAsync() ?? Task.CompletedTask;
                        }));
                }
            }
        }
        else
        {
            Item = new();
            Quantity = null;
        }
    }
    
    private async Task OnQuantityEnter(KeyboardEventArgs args)
    {
        if (args.Key.Equals("Enter"))
        {
            await (DiscountTextBox?.FocusAsync() ?? Task.CompletedTask);
        }
    }

    /// <summary>
    /// Decides the step after the discount: the serial dialog, the batch dialog, or committing the
    /// row.
    /// </summary>
    private async Task OnDiscountEnter(KeyboardEventArgs args)
    {
        if (args.Key.Equals("Enter"))
        {
            // The serial check comes first, so an article needing both a serial and a batch gets
            // the serial dialog now and the batch dialog from the serial box's Enter. Only
            // articles in Mandatory serial mode are asked here.
            if (ViewModel.ParameterLoader.CommonParameters?.SerialNumbersModule == true && Item.SerialNumberMode == Common.Enumerations.SerialNumberMode.Mandatory)
            {
                // On cancel Item stays unchanged and focus stays in the discount box, so pressing
                // Enter again reopens the dialog.
                var (confirmed, serialNumber) = await PosDialogService.GetSerialNumberDialog(Item, ViewModel.ParameterLoader.CommonParameters!.SerialNumberControl);
                if (confirmed)
                {
                    Item.SerialNumber = serialNumber;
                    // Moving focus to the serial box lets the next Enter continue in
                    // OnSerialNumberEnter, which handles any batch number.
                    await (SerialNumberTextBox?.Focus() ?? Task.CompletedTask);
                }
            }
            else if (ViewModel.ParameterLoader.CommonParameters?.EnableBatch == true && Item.BatchNumberMode != Common.Enumerations.BatchNumberMode.None)
            { 
                var (confirmed, batchNumber) = await PosDialogService.GetBatchNumberDialog(Item, Item.BatchNumberMode);
                if (confirmed)
                {
                    Item.BatchNumber = batchNumber;
                    await (BatchTextBox?.Focus() ?? Task.CompletedTask);
                }
            }
            else
            {
                // Commit order: add the row, return focus to the item box, then clear the state
                // for the next entry.
                await AddItem();

                await (ItemTextBox?.Focus() ?? Task.CompletedTask);
                await ResetRow();
            }
        }
    }

    private async Task OnSerialNumberEnter()
    { 
        // Serial mode is not checked again here; only the batch requirement decides between the
        // dialog and committing.
        if (ViewModel.ParameterLoader.CommonParameters?.EnableBatch == true && Item.BatchNumberMode != Common.Enumerations.BatchNumberMode.None)
        {
            var (confirmed, batchNumber) = await PosDialogService.GetBatchNumberDialog(Item, Item.BatchNumberMode);
            if (confirmed)
            {
                Item.BatchNumber = batchNumber;
                await (BatchTextBox?.Focus() ?? Task.CompletedTask);
            }
        }
        else
        {
            await AddItem();

            await (ItemTextBox?.Focus() ?? Task.CompletedTask);
            await ResetRow();
        }
    }

    /// <summary>
    /// Enter in the batch box always commits and opens no dialog.
    /// </summary>
    private async Task OnBatchEnter()
    { 
        await AddItem();

        await (ItemTextBox?.Focus() ?? Task.CompletedTask);
        await ResetRow();
    }

    private async Task AddItem()
    { 
        // Skips rows with no loaded item; a cleared quantity box (Quantity null) is sent as 1.
        if (Item is not null && !string.IsNullOrEmpty(Item.IdName))
        {
            await ViewModel.AddInlineSelectedItemRequest(Item, Quantity ?? 1);
        }
    }

    private async Task ResetRow()
    {
        // Waits 50 ms after the focus call before replacing Item and Quantity. The cleared values
        // show once the handler's task completes and the component re-renders.
        await Task.Delay(50);
        Item = new ItemDto();
        Quantity = null;
    }
}
