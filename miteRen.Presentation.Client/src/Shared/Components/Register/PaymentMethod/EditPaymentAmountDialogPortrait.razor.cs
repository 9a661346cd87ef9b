/*
 * Holds the figures for one invoice payment being added or edited, and is shared by the dialog's
 * sub-components. Every value except Amount is fixed when the object is built. SetAmount changes
 * Amount and raises Changed, so listeners can show the new RemainingValue.
 */
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public sealed class IssuedInvoicePaymentDialogState
{
    public IssuedInvoicePaymentDialogState(
        PaymentMethodDto paymentMethod,
        RegisterInvoicePayment itemToEdit,
        decimal totalInvoiceValue,
        decimal totalPaymentValue,
        decimal allOtherPaymentsSum,
        string currency,
        int numberOfDecimals)
    {
        PaymentMethod = paymentMethod;
        ItemToEdit = itemToEdit;
        TotalInvoiceValue = totalInvoiceValue;
        TotalPaymentValue = totalPaymentValue;
        AllOtherPaymentsSum = allOtherPaymentsSum;
        Currency = currency;
        NumberOfDecimals = numberOfDecimals;
        // A null itemToEdit, as passed when adding a new payment, starts the amount at 0.
        Amount = itemToEdit?.Amount ?? 0m;
    }

    public PaymentMethodDto PaymentMethod { get; }

    public RegisterInvoicePayment ItemToEdit { get; }

    public decimal TotalInvoiceValue { get; }

    public decimal TotalPaymentValue { get; }

    public decimal AllOtherPaymentsSum { get; }

    public string Currency { get; }

    public int NumberOfDecimals { get; }

    public decimal Amount { get; private set; }

    /// <summary>
    /// For example, TotalPaymentValue 100, other payments 30 and Amount 50 give 20. The result
    /// turns negative once Amount exceeds what is left.
    /// </summary>
    public decimal RemainingValue => TotalPaymentValue - AllOtherPaymentsSum - Amount;

    public event System.Action Changed;

    public void SetAmount(decimal amount)
    {
        // Setting an unchanged amount raises no event.
        if (Amount == amount)
        {
            return;
        }

        Amount = amount;
        Changed?.Invoke();
    }
}
