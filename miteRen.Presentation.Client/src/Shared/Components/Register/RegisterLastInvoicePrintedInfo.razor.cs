/*
 * Shows the result of a just-finished invoice and the actions that follow it. InvoiceFinished in
 * the upper part of a TopBottomLayout gets the invoice number, return amount and currency.
 * ConfirmVoidInvoice in the lower part gets the parent's void and email callbacks plus this
 * component's own OnOkInvoice. OnOkInvoice resets the shared RegisterInvoiceViewModel for a new
 * sale and returns it to ScanItem, and ClearLastPrintedInvoice only acts after the first render
 * has set Rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Core.Application.Client.Common;
using miteRen.Common.UI.Shared.Layout.TopBottomLayout;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterLastInvoicePrintedInfo : ComponentBase
{
    /// <summary>
    /// Comes from an ancestor as a cascading value rather than from the parent; OnOkInvoice skips
    /// all its work when none is present.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceModel { get; set; } = default!;

    [Parameter]
    public string InvoiceNumber { get; set; } = string.Empty;

    [Parameter]
    public decimal ReturnAmount { get; set; }

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    [Parameter]
    public EventCallback OnVoidInvoice { get; set; }

    [Parameter]
    public EventCallback OnEmailInvoice { get; set; }

    /// <summary>
    /// False until the first OnAfterRender, and ClearLastPrintedInvoice changes the view model only
    /// once it is true.
    /// </summary>
    private bool Rendered { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TopBottomLayout>(0);
        builder.AddComponentParameter(1, "TopBottomPercent", 70);
        builder.AddAttribute(2, "TopContent", (RenderFragment)(top =>
        {
            top.OpenComponent<InvoiceFinished>(3);
            top.AddComponentParameter(4, "InvoiceNumber", InvoiceNumber);
            top.AddComponentParameter(5, "ReturnAmount", ReturnAmount);
            top.AddComponentParameter(6, "Currency", Currency);
            top.CloseComponent();
        }));
        builder.AddAttribute(7, "BottomContent", (RenderFragment)(bottom =>
        {
            bottom.OpenComponent<ConfirmVoidInvoice>(8);
            bottom.AddComponentParameter(9, "ButtonWidth", "80%");
            // OK is handled here, while void and email below go to the parent's callbacks.
            bottom.AddComponentParameter(10, "OnOkInvoice", EventCallback.Factory.Create(this, OnOkInvoice));
            bottom.AddComponentParameter(11, "OnVoidInvoice", EventCallback.Factory.Create(this, OnVoidInvoice));
            bottom.AddComponentParameter(12, "OnEmailInvoice", EventCallback.Factory.Create(this, OnEmailInvoice));
            bottom.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        if (firstRender)
            Rendered = true;
    }

    /// <summary>
    /// Runs on the renderer's dispatcher in this order: ask the customer display for a new invoice,
    /// mark the ready-to-edit navigation state to rerender, clear the finished-document panel,
    /// switch to ScanItem, re-enable the header menu items, then refresh the header if one is
    /// attached.
    /// </summary>
    public async Task OnOkInvoice()
    {
        await InvokeAsync(async () =>
        {
            if (InvoiceModel != null) 
            { 
                InvoiceModel.CustomerDisplayNewInvoiceRequested?.Invoke();

                if (InvoiceModel.RegisterNavigationContainer != null)
                    InvoiceModel.RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;

                await ClearLastPrintedInvoice();
                await InvoiceModel.GoToState(RegisterInvoiceState.ScanItem);
                InvoiceModel.HeaderViewModel.SetMenuItemsEnabled();
                await (InvoiceModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
            }                
        });            
    }
    /// <summary>
    /// Hides the last-finished-document panel, drops the document, then runs the optional callback;
    /// before the first render nothing happens, and the callback is not invoked either.
    /// </summary>
    public async Task ClearLastPrintedInvoice(Action? OnLastInvoiceOk=null)
    {
        if (Rendered)
        {
            await InvokeAsync(() => {
                InvoiceModel.ShowLastFinishedDocumentPanel = false;
                InvoiceModel.LastFinishedDocument = null;
                OnLastInvoiceOk?.Invoke();
            });
        }
    }
}
