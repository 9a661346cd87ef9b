/*
 * Decides whether and when a small adjustment is applied to an invoice, and queues recalculation
 * of its items. RefreshSmallAdjustment branches on the mode: Disabled does nothing, Prompt without
 * Apply compares item totals and may ask the user once, and any other case applies the adjustment
 * and saves the draft. SmallAdjustmentViable and SmallAdjustmentPrompted carry state between
 * calls.
 */
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Infrastructure.Client.Services.Invoice;
using Task = System.Threading.Tasks.Task;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel :
    RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
    IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    public async Task RefreshSmallAdjustment(InvoiceDto invoice,
        InvoiceSmallAdjustmentMode mode, bool Apply = false,
        CancellationToken cancellationToken = default)
    {
        if (mode == InvoiceSmallAdjustmentMode.Disabled)
            return;

        // Nothing in this branch saves the draft, even after applying; only the final path calls
        // UpdateDraftDocument.
        if (mode == InvoiceSmallAdjustmentMode.Prompt && Apply == false)
        {
            if (invoice.Items.Any(w => w.Type == "S"))
            {
                var totalGoods = invoice.Items.Where(w => w.Type == "A").Sum(s => s.ValueWithoutVAT);
                var totalServices = invoice.Items.Where(w => w.Type == "S").Sum(s => s.ValueWithoutVAT);

                // Example: type A items total 40 and type S items total 60, so the adjustment is
                // viable and the user may be asked.
                if (totalGoods < totalServices && totalGoods != null && totalServices != null)
                {
                    // A single-item invoice is viable only if its item is type S with VATRateId
                    // "S".
                    if (invoice.Items.Count == 1)
                    {
                        if (!invoice.Items.Any(w => w.Type == "S" && w.VATRateId == "S"))
                        {
                            SmallAdjustmentViable = false;
                            return;
                        }
                    }

                    SmallAdjustmentViable = true;

                    // Once SmallAdjustmentPrompted is set, later calls skip the dialog and just
                    // return.
                    if (SmallAdjustmentPrompted == false)
                    {
                        if (invoice.Items.Any(f => !f.SmallAdjustment))
                        {
                            SmallAdjustmentPrompted = true; //from this moment on, no alert required, only silently set
                            var shouldPromptAndApply = await PosDialogService.GetSmallAdjustmentPrompt();

                            if (shouldPromptAndApply == true)
                                await ApplySmallAdjustment(invoice, false, cancellationToken);
                        }
                    }

                    return;
                }
            }

            // Reached with no type S items or when goods do not fall below services; manually
            // priced items above services, such as 50 against 20, trigger the adjustment without
            // asking.
            var totalManuals = invoice.Items.Where(w => w.ItemPriceSource == (int)ItemPriceSourceEnum.ManuallyEntered)
                .Sum(s => s.ValueWithoutVAT);
            var totalServicesB = invoice.Items.Where(w => w.Type == "S").Sum(s => s.ValueWithoutVAT);

            if (totalManuals > totalServicesB && totalManuals != null && totalServicesB != null)
            {
                await ApplySmallAdjustment(invoice, false, cancellationToken);
            }

            // Cleared even when the adjustment was just applied above.
            SmallAdjustmentViable = false;
            return;
        }

        // Passes the invoice to ApplySmallAdjustment but saves Document as the draft.
        await ApplySmallAdjustment(invoice, false, cancellationToken);
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    /// <summary>
    /// Only queues the work; items are recalculated later against Document with the service's
    /// cancellation token.
    /// </summary>
    public void RecalculateAllInvoiceItems()
    {
        // Runs when the service executes the request.
        InvoiceRecalculationService.RequestRecalculation((cancellationToken) => RecalculateAllInvoiceItems(Document, cancellationToken));
    }
}
