/*
 * Edits a sales book record given as a parameter, checks its invoice and serial numbers on
 * request, and hands the same object back as the dialog's data.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public partial class SalesBookDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Parameter]
    public SalesBookDto SalesBook { get; set; } = new();

    private bool IsInvoiceNumberValid { get; set; } = true;
    private bool IsSerialNumberValid { get; set; } = true;

    public async Task<bool> IsValid()
    {
        // For example, "00123" passes, "12A" fails, and a string of 21 digits fails; char.IsDigit
        // also accepts non-ASCII decimal digits.
        IsInvoiceNumberValid = !string.IsNullOrEmpty(SalesBook.InvoiceNumber)
                               && SalesBook.InvoiceNumber.Length <= 20
                               && SalesBook.InvoiceNumber.All(char.IsDigit);

        IsSerialNumberValid = !string.IsNullOrEmpty(SalesBook.SerialNumber)
                              && SalesBook.SerialNumber.Length <= 7
                              && SalesBook.SerialNumber.All(char.IsDigit);

        // Re-renders so markup bound to the validity flags reflects the new results, since the
        // flags change only here.
        await InvokeAsync(StateHasChanged);
        return IsInvoiceNumberValid && IsSerialNumberValid;
    }

    public async Task<object?> GetComponentData()
    {
        // Returns the parameter instance itself, so edits made in this component reach the caller.
        return await Task.FromResult(SalesBook);
    }
}
