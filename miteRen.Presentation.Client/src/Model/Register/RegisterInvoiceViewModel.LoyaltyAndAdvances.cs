/*
 * Adds negative lines to the register invoice that use up loyalty points or deduct a customer
 * advance, and then recalculates the document. Loyalty redemption splits the amount across the
 * document's VAT rates. For each rate it finds the configured item through the loyalty VAT
 * connector and adds it at a negative amount. Adding an advance requires a legal person and asks
 * the cashier for the amount. The line is stored through AddInvoiceItemCommand unless a technical
 * correction is in progress, and the draft is saved afterwards.
 */
using System.Collections.Concurrent;
using System.Data;

using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Services.Dialog;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<
    RegisterInvoice, RegisterInvoiceItem,
    RegisterInvoiceHeaderViewModel
>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    public async Task AddLoyaltyCardAsCashier(decimal usingValue)
    {
        // A zero amount adds nothing and does not throw.
        if (usingValue != 0)
        {
            var loyalityPointsVATItem = ParameterLoader.CommonParameters?.LoyalityPointsVATItem;

            // Each merged entry pairs a VAT rate with the part of the redeemed amount added at
            // that rate.
            var mergedVATRates = MergeVATRatesWithAmounts(Document.Items, usingValue);

            foreach (var VATRate in mergedVATRates)
            {
                // If no loyalty VAT parameters are loaded, the connector is null and the first
                // rate throws the connector error.
                var connector = loyalityPointsVATItem?.VATItem
                    .Where(v => v.VATId == VATRate.VATRateId)
                    .FirstOrDefault();

                if (connector is not null)
                {
                    var item = CodeTableCacheService.Items
                        .Where(f => f.Id.Equals(connector.ItemId))
                        .FirstOrDefault();

                    if (item is not null)
                    {
                        // The connector's item must carry the same VAT rate it is mapped to, or
                        // the negative line would reduce tax at the wrong rate.
                        if (!item.VATRateId.Equals(VATRate.VATRateId))
                        {
                            throw new UserFriendlyException(Loc.GetInvoicesInvoiceLoyalityCardsVATRateError(),
                                Loc.GetInvoicesInvoiceLoyalityCardsVATRateError());
                        }

                        // The amount is negated so the line lowers the invoice total. Lines
                        // already added for earlier rates stay on the document if a later rate
                        // throws.
                        await AddInvoiceItem(item, null, -VATRate.Amount);
                    }
                    else
                    {
                        throw new UserFriendlyException(Loc.GetExceptionLoyalityVATRateItemError(VATRate.VATRateId),
                            Loc.GetExceptionLoyalityVATRateItemError(VATRate.VATRateId));
                    }
                }
                else
                {
                    throw new UserFriendlyException(Loc.GetExceptionLoyalityVATRateConnectorError(VATRate.VATRateId),
                        Loc.GetExceptionLoyalityVATRateConnectorError(VATRate.VATRateId));
                }
            }
        }
    }

    public async Task AddAdvanceItem(AdvanceDto advance)
    {
        // The first cached item with this type code becomes the advance line. If none exists,
        // nothing is added, but the draft is still saved.
        var item = CodeTableCacheService.Items.FirstOrDefault(x => x.Type == "V");
        if (item is not null)
        {
            if (Document.LegalPerson is not null)
            {
                // An advance cannot be deducted on an advance document, and only one advance line
                // is allowed per invoice.
                if (HeaderViewModel.IsAdvanceDocument)
                {
                    await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsSale());
                    return;
                }
                else if (Document.Items.Any(x => x.IsAdvance))
                {
                    await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsExists());
                    return;
                }
            }
            else
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsLegalPerson());
                return;
            }


            decimal qty = 1;
            int itemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;
            if (item != null)
            {
                // The dialog receives the smaller of the advance still available and the invoice
                // total. For example, 500 available against a 300 total passes 300.
                var price = (await PosDialogService.GetItemPriceDialog(advance.ItemCode, Loc.GetItemsTypesAdvance(),
                    Math.Min(advance.Available.GetValueOrDefault(), GetInvoiceSummary()), 0, advance.Available)).Item2;
                // A cancelled or non-positive entry leaves without adding a line or saving the
                // draft.
                if (price > 0)
                {
                    itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                    item.Price = price;
                    // Stored as negative, so an entry of 300 becomes a line price of -300.
                    item.Price *= -1;
                }
                else
                {
                    return;
                }
            }


            // A loaded document is reopened for editing before the line is added.
            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.LoadingDocument)
            {
                await ClearLastPrintedInvoice();
                await GoToState(RegisterInvoiceState.Invoice);
            }


            if (item != null)
            {
                decimal? discountPercent = item.DiscountPercent;
                decimal itemPrice = item.Price ?? 0;
                if (itemPrice == 0 && (item.CompoundAmount == 0 || CommonParameters.CompoundItemMode == CompoundItemMode.Standard))
                {
                    var customPrice = (await PosDialogService.GetItemPriceDialog(item.Id, item.Name)).Item2;

                    if (customPrice > 0)
                    {
                        itemPrice = customPrice.Value;
                        itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                    }
                }

                var newItem = Mapper.Map<RegisterInvoiceItem>(item);
                newItem.Id = GuidHelper.GetUUID();
                newItem.Quantity = qty;
                newItem.VATRate = GetVatRate(item.VATRateId) ?? 0;
                // Sub-items of a compound item being edited belong to that compound, not directly
                // to the invoice.
                newItem.InvoiceId = RegisterStateViewModel.IsCompoundEdit ? null : Document.Id;
                newItem.ItemPrice = itemPrice;
                newItem.ItemPriceSource = itemPriceSource;
                newItem.AdvanceId = advance.AdvanceId;
                newItem.AdvanceNumber = advance.InternalNumber;
                newItem.AdvanceYear = advance.Year;
                newItem.IsAdvanceWholesale = advance.IsWholesale;

                // Numbering continues from the current count, so three existing lines give this
                // line number 4. In compound edit without a compound item, the number is null.
                newItem.ConsecutiveNr = RegisterStateViewModel.IsCompoundEdit
                    ? CompoundItem?.SubItems.Count + 1
                    : Document.Items.Count + 1;
                newItem.DiscountPercent = discountPercent;

                InvoiceCalculationService.CalculateDocumentItem(newItem, true, ParameterLoader.CompoundItemMode);
                newItem.SubItems = await GetSubItems(newItem) ?? new List<InvoiceItemDto>();

                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    // Outside a technical correction the line is persisted first, and the returned
                    // data replaces the local copy. A failed or empty result throws with the
                    // server's error lines.
                    var result = await SendInScope(new AddInvoiceItemCommand
                    {
                        InvoiceItemDto = newItem,
                        CompoundId = CompoundItem?.Id
                    });

                    if (result == null || result.Data == null || !result.Succeeded)
                    {
                        throw new UserFriendlyException(result?.ErrorLines ?? string.Empty,
                            Loc.GetExceptionCannotAddInvoiceItem());
                    }

                    newItem = Mapper.Map<RegisterInvoiceItem>(result.Data);
                }

                if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
                {
                    CompoundItem.SubItems.Add(newItem);
                }
                else
                {
                    UpdateDocumentItems(value => value.Add(newItem));
                }

                // Totals are recalculated after the list changes so the deduction affects the
                // document summary.
                RecalculateAllInvoiceItems();
            }
        }

        // Reached after a successful add or when no advance item exists. Every warning or cancel
        // path returns before this point.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
}
