/*
 * Backs a dialog for adding or editing one payment on an issued invoice. On initialization it
 * loads payment methods from the code table cache and, when an existing payment is passed in,
 * copies its amount and method. Typing an amount recomputes what is left to pay, and the remaining
 * action adds all of it at once. IsValid sets the error text shown, and GetComponentData builds
 * the resulting payment.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class IssuedInvoiceEditPaymentDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ICodeTableCacheService CodeTableCacheService { get; set; }

    [Inject] 
    private ClientLocalizer Loc { get; set; }
    
    [Parameter]
    public RegisterInvoicePayment ItemToEdit { get; set; }

    [Parameter]
    public decimal? RemainingValue { get; set; }

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    private decimal ThisPaymentRemainingValue { get; set; }

    private decimal? Value { get; set; } 

    private decimal? StartingValue { get; set; }
    [Parameter]
    public decimal? TotalAmount { get; set; }
    
    [Parameter]
    public decimal? AllOtherPaymentsSum { get; set; }

    private string ErrorMessage = string.Empty;

    private List<PaymentMethodDto> PaymentMethods = new List<PaymentMethodDto>();

    private string SelectedPaymentMethod = string.Empty;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        PaymentMethods = CodeTableCacheService.PaymentMethods;
        if (ItemToEdit != null)
        {
            Value = ItemToEdit.Amount;
            SelectedPaymentMethod = ItemToEdit.PaymentMethod;
        }
        // A null RemainingValue starts the remainder at 0.
        ThisPaymentRemainingValue = RemainingValue.GetValueOrDefault();
        StartingValue= Value;
    }

    public Task OnRemainingClicked()
    {
        // A null amount counts as 0, so with Value 30 and remainder 70 the amount becomes 100 and
        // the remainder 0.
        Value = Value == null ? 0 : Value;
        Value += ThisPaymentRemainingValue;
        ThisPaymentRemainingValue = 0;
        return InvokeAsync(StateHasChanged);
    }

    public async Task<object> GetComponentData()
    {
        // Without a matching method id, paymentMethod is null and the else branch runs.
        var paymentMethod = PaymentMethods.Where(f => f.Id.Equals(SelectedPaymentMethod)).FirstOrDefault();
        if (paymentMethod != null)
        {
            // An edited payment keeps its Id; a new one gets a fresh id from GuidHelper.
            return await Task.FromResult(new RegisterInvoicePayment() { Id = ItemToEdit != null ? ItemToEdit.Id : GuidHelper.GetUUID(), Amount = Value, PaymentMethod = paymentMethod.Id, PaymentMethodObj = paymentMethod });
        }
        else 
        {
            // A plain object carries no payment data when the selected method is not in the list.
            return await Task.FromResult(new object());            
        }
    }

    public async Task<bool> IsValid()
    {
        // When editing, only a nonzero amount is required; the method is not checked.
        if (ItemToEdit != null)
        {
            var state = Value.GetValueOrDefault() != 0;
            ErrorMessage = string.Empty;
            if (!state)
            {
                ErrorMessage = Loc.GetInvoicesValue0();
            }
            await InvokeAsync(StateHasChanged);
            return state;
        }
        else
        {
            var state = !string.IsNullOrEmpty(SelectedPaymentMethod) && Value.GetValueOrDefault() != 0;
            ErrorMessage = string.Empty;
            if (string.IsNullOrEmpty(SelectedPaymentMethod))
            {
                ErrorMessage += Loc.GetInvoicesPaymentMethodNotSelected();
            }
            if (Value.GetValueOrDefault() == 0)
            {
                // If both checks fail, the two messages are joined with an HTML line break.
                ErrorMessage += !string.IsNullOrEmpty(ErrorMessage) ? "<br />" + Loc.GetInvoicesValue0() : Loc.GetInvoicesValue0();
            }
            await InvokeAsync(StateHasChanged);
            return state;
        }
    }    

    private void ValueChanged(Decimal? value)
    {
        Value = value;
        // Nulls count as 0: total 100, other payments 40 and value 25 leave 35.
        ThisPaymentRemainingValue = TotalAmount.GetValueOrDefault() - AllOtherPaymentsSum.GetValueOrDefault() - Value.GetValueOrDefault();
    }
}
