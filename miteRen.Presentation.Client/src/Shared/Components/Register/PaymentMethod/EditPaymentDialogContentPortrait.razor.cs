/*
 * Runs a two-step dialog for adding a payment to an issued invoice. At ViewModel.Step 0 it lists
 * PaymentMethods for selection. Picking one builds a new IssuedInvoicePaymentDialogState with no
 * item to edit, advances the step and rerenders. After that, one State object is passed to three
 * child components (selected method, totals and amount editor), so all of them read the same
 * figures. GetComponentData and IsValid forward to the amount editor captured during that render.
 * On the selection step they report null and false instead.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using System.Linq;
using System;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public class IssuedInvoiceAddPaymentDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Supplies Step and Next; Step 0 is the selection list.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public SDialogUIState ViewModel { get; set; }

    [Parameter]
    [EditorRequired]
    public List<PaymentMethodDto> PaymentMethods { get; set; } = new();

    [Parameter]
    public decimal TotalInvoiceValue { get; set; }

    [Parameter]
    public decimal TotalPaymentValue { get; set; }

    [Parameter]
    public decimal AllOtherPaymentsSum { get; set; }

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    [Parameter]
    public int NumberOfDecimals { get; set; }

    /// <summary>
    /// Passed back as Value, so the list marks the chosen method if step 0 is shown again.
    /// </summary>
    private string SelectedPaymentMethodId { get; set; }

    /// <summary>
    /// Stays null until a method is picked. Past step 0, the markup below renders nothing while it
    /// is still null.
    /// </summary>
    private IssuedInvoicePaymentDialogState State { get; set; }

    private IssuedInvoiceEditPaymentDialogContentPortrait PaymentContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (ViewModel.Step == 0)
        {
            __builder.OpenComponent<SValueSelectionDialog<PaymentMethodDto, string>>(0);
            __builder.AddComponentParameter(1, "Data", PaymentMethods);
            __builder.AddComponentParameter(2, "Value", SelectedPaymentMethodId);
            __builder.AddComponentParameter(3, "ValueField", "Id");
            __builder.AddComponentParameter(4, "TextField", "Name");
            __builder.AddComponentParameter(5, "ValueSelected", EventCallback.Factory.Create<string>(this, OnPaymentMethodSelected));
            // Keeps the dialog open after a pick so it can move on to the amount step.
            __builder.AddComponentParameter(6, "CloseOnSelection", false);
            __builder.CloseComponent();
        }
        else if (State != null)
        {
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "flexible-dialog-content-section");
            __builder.OpenComponent<IssuedInvoiceSelectedPaymentDialogContentPortrait>(9);
            __builder.AddComponentParameter(10, "State", State);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n    ");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "flexible-dialog-content-section");
            __builder.OpenComponent<IssuedInvoicePaymentTotalsDialogContentPortrait>(14);
            __builder.AddComponentParameter(15, "State", State);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\r\n    ");
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "flexible-dialog-content-section");
            __builder.OpenComponent<IssuedInvoiceEditPaymentDialogContentPortrait>(19);
            __builder.AddComponentParameter(20, "State", State);
            __builder.AddComponentReferenceCapture(21, (__value) =>
            {
                PaymentContent = (IssuedInvoiceEditPaymentDialogContentPortrait)__value;
            });
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Ids are compared ordinally, so case must match, and an id that matches no method is ignored.
    /// Each successful pick replaces State, which drops any amount entered before.
    /// </summary>
    private Task OnPaymentMethodSelected(string paymentMethodId)
    {
        var paymentMethod = PaymentMethods.FirstOrDefault(method => string.Equals(method.Id, paymentMethodId, System.StringComparison.Ordinal));
        if (paymentMethod is null)
        {
            return Task.CompletedTask;
        }

        SelectedPaymentMethodId = paymentMethod.Id;
        State = new IssuedInvoicePaymentDialogState(
            paymentMethod,
            null,
            TotalInvoiceValue,
            TotalPaymentValue,
            AllOtherPaymentsSum,
            Currency,
            NumberOfDecimals);
        ViewModel.Next();
        // InvokeAsync runs StateHasChanged on the renderer's context, so the new step is drawn.
        return InvokeAsync(StateHasChanged);
    }

    public Task<object> GetComponentData()
    {
        // PaymentContent is set only once the editor has rendered; until then the result is null.
        return ViewModel.Step == 0 ? Task.FromResult<object>(null) : PaymentContent?.GetComponentData() ?? Task.FromResult<object>(null);
    }

    public Task<bool> IsValid()
    {
        // Reports invalid on step 0 and while no editor has been captured.
        return ViewModel.Step == 0 ? Task.FromResult(false) : PaymentContent?.IsValid() ?? Task.FromResult(false);
    }
}
