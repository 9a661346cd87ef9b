/*
 * Re-prices every line of an invoice against current price lists and discounts, recomputes line
 * totals and pushes the results back into the register document. Item codes and quantities from
 * top-level lines and their sub-items are gathered into one query to PricelistService. Each
 * top-level line is then walked: compound lines get their components re-priced and summed, and the
 * line itself is updated according to where its price and discount come from. Margin alerts, the
 * inventory warning flag, change notifications, the discount table refresh and the draft save
 * follow, with cancellation checked before, during and after the loop.
 */
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Domain.Client;
using miteRen.Presentation.Client.Shared.Components.Register;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Microsoft.Identity.Client.AppConfig;
using System.Threading;
using miteRen.Core.Application.Client.Features.CodeTable;
using miteRen.Common.Localization;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem> 
{
    /// <summary>
    /// Returns false if cancelled before or after the loop. If cancelled mid-loop, it returns
    /// whether any line was already changed and raises OnDocumentItemChanged first in that case.
    /// </summary>
    private async Task<bool> RecalculateAllInvoiceItems(InvoiceDto invoice, CancellationToken cancellationToken = default)
    {
        if (cancellationToken.IsCancellationRequested)
            return false;

        // Both lists hold the same item objects, so changes made while looping over itemList are
        // also seen through allItems.
        var allItems = invoice.Items.ToList();
        var itemList = allItems.Select(x => x).ToList();

        var legalPerson = invoice.ToLegalPersonDto();

        var ids = new List<ItemInfo>();
        // With DiscountMode 0, lines and sub-items sharing a code and forced price list are priced
        // on their combined quantity. For example, two lines of the same code with quantities 2
        // and 3 give one ItemInfo with quantity 5. Otherwise the line Id is part of the key, so
        // each line is priced on its own quantity.
        if (DiscountMode == 0)
        {
            var itemGroups = allItems.Union(allItems.SelectMany(s => s.SubItems)).GroupBy(g => new { g.ItemCode, g.ForcedPriceList }).ToList();
            ids.AddRange(itemGroups.Select(x => new ItemInfo
            {
                ItemCode = x.Key.ItemCode,
                Quantity = x.Sum(s => s.Quantity.GetValueOrDefault()),
                ForcedPriceList = x.Key.ForcedPriceList
            }).Distinct());
        }
        else
        {
            var itemGroups = allItems.Union(allItems.SelectMany(s => s.SubItems)).GroupBy(g => new { g.Id, g.ItemCode, g.ForcedPriceList }).ToList();
            ids.AddRange(itemGroups.Select(x => new ItemInfo
            {
                InvoiceItemId = x.Key.Id,
                ItemCode = x.Key.ItemCode,
                Quantity = x.Sum(s => s.Quantity.GetValueOrDefault()),
                ForcedPriceList = x.Key.ForcedPriceList
            }).Distinct());
        }

        // The small adjustment is refreshed only for a not-voided invoice while the register is
        // ready to edit.
        if (Document.VoidStatus == InvoiceVoidStatus.NotVoided && RegisterStateViewModel.IsReadyToEdit)
        {
            await RefreshSmallAdjustment(invoice, SmallAdjustmentMode, false, cancellationToken);
        }

        // Prices for all lines come from this single call. Without a legal person, its id and
        // group discount are null and the loyalty price list is off.
        var priceAndDiscountInfo = PricelistService.GetPricesAndDiscounts(new GetPriceAndDiscountInfoQuery
        {
            Items = ids,
            LegalPersonId = legalPerson?.Id,
            GroupDiscount = legalPerson?.GroupDiscount,
            DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment,
            ForcedPricelistId = invoice.PriceSegmentId,
            EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false,
            DiscountMode = DiscountMode,
            PreferDiscountsFromCodeTable = PreferDiscountsFromCodeTable
        }, cancellationToken);

        // Each (code, forced price list) pair may appear only once in the result, since
        // ToDictionary throws on a duplicate key.
        var pricesInfo = priceAndDiscountInfo.ToDictionary(k => (k.ItemCode, k.ForcedPriceList), k => k);

        if (cancellationToken.IsCancellationRequested)
        {
            return false;
        }

        var raiseOnInvoiceItemsChanged = false;
        foreach (var item in itemList)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                if (raiseOnInvoiceItemsChanged)
                {
                    OnDocumentItemChanged?.Invoke(null, this);
                }

                return raiseOnInvoiceItemsChanged;
            }

            // Lines of type V or B are not re-priced but still count as a change, so the
            // notifications after the loop fire.
            if (item.Type == "V" || item.Type == "B")
            {
                raiseOnInvoiceItemsChanged = true;
                continue;
            }

            // In Standard compound mode the parent line is priced like any other. In other modes
            // its price is built from its components.
            if (item.SubItems.Any() && CommonParameters.CompoundItemMode != CompoundItemMode.Standard)
            {
                foreach (var subItem in item.SubItems)
                {
                    // If no entry exists for the sub-item's code, the lookup falls back to the
                    // sub-item's Id in the code position.
                    if (pricesInfo.TryGetValue((subItem.ItemCode, subItem.ForcedPriceList), out PriceAndDiscountInfoForItemDto priceAndDiscountInfoForItem)
                        || pricesInfo.TryGetValue((subItem.Id, subItem.ForcedPriceList), out priceAndDiscountInfoForItem))
                    {
                        // Voucher sub-items and type V sub-items keep their existing values.
                        if (subItem.VoucherType == VoucherType.None && subItem.Type != "V")
                        {
                            subItem.PricelistItemPrice = priceAndDiscountInfoForItem.SellingPrice;
                            subItem.PricelistItemDiscount = priceAndDiscountInfoForItem.Discount;
                            subItem.DiscountPercentHead = invoice.DiscountPercent;

                            // The pricelist price and discount above are always refreshed for
                            // reference. The applied discount is overwritten only when its source
                            // is the pricelist; other sources only get a description.
                            if (subItem.ItemDiscountSource == (int)ItemPriceSourceEnum.FromPricelist)
                            {
                                subItem.DiscountPercent = priceAndDiscountInfoForItem.Discount;
                                subItem.ItemDiscountCalculationDescription = priceAndDiscountInfoForItem.DiscountDescription;
                            }
                            else if (subItem.ItemDiscountSource == (int)ItemPriceSourceEnum.LegalPerson)
                            {
                                subItem.ItemDiscountCalculationDescription = Loc.GetItemsPriceLegalPerson();
                            }
                            else
                            {
                                subItem.ItemDiscountCalculationDescription = Loc.GetItemsPriceManualEntry();
                            }

                            if (subItem.ItemPriceSource == (int)ItemPriceSourceEnum.FromPricelist)
                            {
                                subItem.ItemPrice = priceAndDiscountInfoForItem.SellingPrice;
                                subItem.ItemPriceCalculationDescription = priceAndDiscountInfoForItem.PriceDescription;
                            }
                            else
                            {
                                // Price sources other than the pricelist keep their price. Only
                                // manual entry and small adjustment get a new description, and any
                                // other source keeps its old description.
                                switch (subItem.ItemPriceSource)
                                {
                                    case (int)ItemPriceSourceEnum.ManuallyEntered:
                                        subItem.ItemPriceCalculationDescription = Loc.GetItemsPriceManualEntry();
                                        break;
                                    case (int)ItemPriceSourceEnum.SmallAdjustment:
                                        subItem.ItemPriceCalculationDescription = Loc.GetItemsPriceSmallAdjustment();
                                        break;
                                }
                            }

                            // Totals are recalculated after the price change and before mapping,
                            // so UpdateItem receives the final figures.
                            InvoiceCalculationService.CalculateDocumentItem(subItem, true, ParameterLoader.CompoundItemMode);

                            var mappedItem = Mapper.Map<RegisterInvoiceItem>(subItem);

                            await UpdateItem(mappedItem, mappedItem, false, cancellationToken);

                            raiseOnInvoiceItemsChanged = true;
                        }
                    }
                }

                // The parent's price and value fields become sums of the recalculated components.
                // For example, components at 2.50 and 1.50 give an ItemPrice of 4.00. Marking the
                // source as ComponentItems keeps the pricelist branch below from replacing this
                // summed price.
                item.ItemPrice = item.SubItems.Sum(s => s.ItemPrice);
                item.Price = item.SubItems.Sum(s => s.Price);
                item.PriceWithoutVAT = item.SubItems.Sum(s => s.PriceWithoutVAT);
                item.BasePrice = item.SubItems.Sum(s => s.BasePrice);
                item.BasePriceWithoutVAT = item.SubItems.Sum(s => s.BasePriceWithoutVAT);
                item.DefaultPrice = item.SubItems.Sum(s => s.DefaultPrice);
                item.Value = item.SubItems.Sum(s => s.Value);
                item.ValueWithoutVAT = item.SubItems.Sum(s => s.ValueWithoutVAT);
                item.BaseValue = item.SubItems.Sum(s => s.BaseValue);
                item.BaseValueWithoutVAT = item.SubItems.Sum(s => s.BaseValueWithoutVAT);
                item.ItemPriceSource = (int)ItemPriceSourceEnum.ComponentItems;
                InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                raiseOnInvoiceItemsChanged = true;
            }

            // When no entry matches, FirstOrDefault returns a default pair whose Value is null. A
            // special-offer entry for the same code moves the line to that offer's forced price
            // list, so the lookup below uses the offer's key.
            var forcedItem = pricesInfo.FirstOrDefault(f => f.Key.Item1.Equals(item.ItemCode) && f.Value.SpecialOffer);
            if (forcedItem.Value != null && !string.IsNullOrEmpty(forcedItem.Value.ForcedPriceList))
            {
                item.ForcedPriceList = forcedItem.Value.ForcedPriceList;
            }

            // The line Id is used as a fallback key in the same way as for sub-items.
            if (pricesInfo.TryGetValue((item.ItemCode, item.ForcedPriceList), out PriceAndDiscountInfoForItemDto priceAndDiscountInfoForMainItem)
                || pricesInfo.TryGetValue((item.Id, item.ForcedPriceList), out priceAndDiscountInfoForMainItem))
            {

                if (item.VoucherType == VoucherType.None && item.Type != "V")
                {
                    item.PricelistItemPrice = priceAndDiscountInfoForMainItem.SellingPrice;
                    item.PricelistItemDiscount = priceAndDiscountInfoForMainItem.Discount;
                    item.DiscountPercentHead = invoice.DiscountPercent;

                    item.DisableManualDiscount = priceAndDiscountInfoForMainItem.DisableManualItemDiscount;

                    if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.FromPricelist)
                    {
                        // A zero pricelist discount replaces the current percent only when
                        // DiscountToZero is set. For example, a line at 10% stays at 10% if the
                        // pricelist returns 0 or null without DiscountToZero.
                        if (priceAndDiscountInfoForMainItem.DiscountToZero || priceAndDiscountInfoForMainItem.Discount.GetValueOrDefault() != 0)
                        {
                            item.DiscountPercent = priceAndDiscountInfoForMainItem.Discount.GetValueOrDefault();
                        }
                        item.ItemDiscountCalculationDescription = priceAndDiscountInfoForMainItem.DiscountDescription;
                    }
                    else if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.LegalPerson)
                    {
                        item.ItemDiscountCalculationDescription = Loc.GetItemsPriceLegalPerson();
                    }
                    else
                    {
                        item.ItemDiscountCalculationDescription = Loc.GetItemsPriceManualEntry();
                    }

                    // For compound lines handled above, the source is ComponentItems, so the
                    // summed price stays and only the description is set.
                    if (item.ItemPriceSource == (int)ItemPriceSourceEnum.FromPricelist)
                    {
                        item.ItemPrice = priceAndDiscountInfoForMainItem.SellingPrice;
                        item.ItemPriceCalculationDescription = priceAndDiscountInfoForMainItem.PriceDescription;
                    }
                    else
                    {
                        switch (item.ItemPriceSource)
                        {
                            case (int)ItemPriceSourceEnum.ManuallyEntered:
                                item.ItemPriceCalculationDescription = Loc.GetItemsPriceManualEntry();
                                break;
                            case (int)ItemPriceSourceEnum.SmallAdjustment:
                                item.ItemPriceCalculationDescription = Loc.GetItemsPriceSmallAdjustment();
                                break;
                            case (int)ItemPriceSourceEnum.ComponentItems:
                                item.ItemPriceCalculationDescription = Loc.GetItemsPriceComponentItems();
                                break;
                        }
                    }

                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                    // The inventory check runs on a mapped RegisterInvoiceItem after totals are
                    // recalculated, so it sees the current quantity and values.
                    await CheckItemInventory(Mapper.Map<RegisterInvoiceItem>(item), cancellationToken);
                    if (allItems.Any(f => f.Id.Equals(item.Id)))
                    {
                        var mappedItem = Mapper.Map<RegisterInvoiceItem>(item);
                        await UpdateItem(mappedItem, mappedItem, false, cancellationToken);
                    }

                    // The ready-to-edit navigation view is asked to redraw only when both the
                    // container and its state exist.
                    if (RegisterNavigationContainer is not null && RegisterNavigationContainer.RegisterNavigationReadyToEditState is not null)
                    {
                        RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
                    }

                    raiseOnInvoiceItemsChanged = true;
                }
            }
        }

        if (cancellationToken.IsCancellationRequested)
            return false;

        // Margin alerts run once for the whole invoice, after all lines carry their new prices.
        await AlertMargin(invoice);

        // In warn mode, any line whose inventory check is not None clears InventoryOk. This code
        // never sets it back to true.
        if (CommonParameters.InventoryCheckOnItemAdded == (int)ItemInventoryCheck.Warn)
        {
            if (allItems.Any(w => w.QuantityOk != ItemInventoryCheck.None))
            {
                InventoryOk = false;
            }
        }

        // These notifications, the discount table refresh and the draft save run whether or not
        // any line changed.
        await OnInvoiceItemsChangedDelayed();
        OnDocumentItemChanged?.Invoke(null, this);

        if (InvoiceLegalPersonDiscountTable is not null)
        {
            await InvoiceLegalPersonDiscountTable.Refresh();
        }

        // With ConfigureAwait(false) the rest may continue off the original context, but only the
        // return follows.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
        // True when any line was re-priced or was a V or B line; false when no line matched a
        // price entry.
        return raiseOnInvoiceItemsChanged;
    }
}
