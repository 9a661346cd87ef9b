/*
 * Reprices the items of a delivery note against the price lists and pushes the results into the
 * register view. Top-level items and their sub-items are merged into one quantity per price key
 * and sent in a single query to PricelistService. The returned prices are matched back by item
 * code, or by Id, together with the forced price list. Each matched item is recalculated by
 * DeliveryNoteCalculationService and stored through UpdateItem, and compound items take their
 * totals from their children. Afterwards the document discount sums, the price table, the issue
 * button, the header and the draft copy are refreshed, and _changeRequests receives a change
 * signal.
 */
using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.CodeTable;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using System.Collections.Generic;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
    {
        /// <summary>
        /// Returns false if cancellation is seen before pricing or after the loop, even when items
        /// were already changed. If cancellation is seen inside the loop, it returns whether
        /// anything changed so far and raises OnDocumentItemChanged first. When the method runs to
        /// the end it returns true, even if no item matched a price.
        /// </summary>
        public async Task<bool> RecalculateAllDeliveryNoteItems(DeliveryNoteDto deliveryNote, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return false;

            // The identity Select only builds a new list of the same item objects, so every change
            // below also lands on deliveryNote's own items.
            var itemList = deliveryNote.Items.Select(x => x).ToList();
            var legalPersonDto = deliveryNote.ToLegalPersonDto();

            var items = new List<ItemInfo>();

            // In mode 0, lines that share an item code and forced price list are priced by their
            // total quantity. For example, code A on two lines with quantities 2 and 3 becomes one
            // ItemInfo with quantity 5. In the other mode the Id is part of the key, so each line
            // is priced with its own quantity and its Id is passed as InvoiceItemId.
            if (DiscountMode == 0)
            {
                // Sub-items are added to the query so that compound children get prices too. A
                // null quantity counts as 0 in the sum.
                var parentItems = (from item in itemList.Union(itemList.SelectMany(s => s.SubItems)).ToList()
                                   group item by new { item.ItemCode, item.ForcedPriceList } into g
                                   select new ItemInfo
                                   {
                                       ItemCode = g.Key.ItemCode,
                                       Quantity = g.Sum(s => s.Quantity.GetValueOrDefault()),
                                       ForcedPriceList = g.Key.ForcedPriceList
                                   }).ToList();

                items.AddRange(parentItems.Distinct());
            }
            else
            {
                var parentItems = (from item in itemList.Union(itemList.SelectMany(s => s.SubItems)).ToList()
                                   group item by new { item.Id, item.ItemCode, item.ForcedPriceList } into g
                                   select new ItemInfo
                                   {
                                       InvoiceItemId = g.Key.Id,
                                       ItemCode = g.Key.ItemCode,
                                       Quantity = g.Sum(s => s.Quantity.GetValueOrDefault()),
                                       ForcedPriceList = g.Key.ForcedPriceList
                                   }).ToList();

                items.AddRange(parentItems.Distinct());
            }

            // The query runs once for the whole note. The price list service gets the customer's
            // group discount and loyalty flag, the device's default price segment and the note's
            // forced segment.
            var prices = PricelistService.GetPricesAndDiscounts(new GetPriceAndDiscountInfoQuery
            {
                Items = items,
                LegalPersonId = legalPersonDto?.Id,
                GroupDiscount = legalPersonDto?.GroupDiscount,
                DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment,
                ForcedPricelistId = deliveryNote.PriceSegmentId,
                EnableLoyaltyCardPriceList = legalPersonDto?.LoyalityCardValid ?? false,
                DiscountMode = DiscountMode,
                PreferDiscountsFromCodeTable = PreferDiscountsFromCodeTable
            }, cancellationToken);

            // ToDictionary throws on a repeated key, so every returned price must have its own
            // (ItemCode, ForcedPriceList) pair.
            var pricesInfo = prices.ToDictionary(k => (k.ItemCode, k.ForcedPriceList), k => k);

            if (cancellationToken.IsCancellationRequested) return false;

            var changed = false;

            foreach (var item in itemList)
            {
                // Listeners are told about the partial changes before the early return, so the
                // view matches the items already repriced.
                if (cancellationToken.IsCancellationRequested)
                {
                    if (changed)
                    {
                        OnDocumentItemChanged?.Invoke(null, this);
                    }

                    return changed;
                }

                // These types are not repriced but still count as a change.
                if (item.Type == "V" || item.Type == "B")
                {
                    changed = true;
                    continue;
                }

                // Compound items are repriced child by child unless the mode uses the child items
                // only.
                if (item.SubItems.Any() && CommonParameters.CompoundItemMode != CompoundItemMode.ChildItemOnly)
                {
                    foreach (var childItem in item.SubItems)
                    {
                        // The second lookup uses the item's Id in place of its code, which matches
                        // prices keyed by line Id in the per-line discount mode.
                        if (pricesInfo.TryGetValue((childItem.ItemCode, childItem.ForcedPriceList), out var priceInfo) ||
                        pricesInfo.TryGetValue((childItem.Id, childItem.ForcedPriceList), out priceInfo))
                        {
                            if (childItem.Type != "V")
                            {
                                // Children store the gross SellingPrice as the price list price,
                                // while top-level items store SellingPriceWithoutVAT below.
                                childItem.PricelistItemPrice = priceInfo.SellingPrice;
                                childItem.PricelistItemDiscount = priceInfo.Discount;
                                childItem.DiscountPercentHead = deliveryNote.DiscountPercent;

                                if (childItem.ItemDiscountSource == (int)ItemPriceSourceEnum.FromPricelist)
                                {
                                    // Unlike the top-level rule further down, a child takes the
                                    // price list discount as it is, including null or zero.
                                    childItem.DiscountPercent = priceInfo.Discount;
                                    childItem.ItemDiscountCalculationDescription = priceInfo.DiscountDescription;
                                }
                                else
                                {
                                    childItem.ItemDiscountCalculationDescription = Loc.GetItemsPriceManualEntry();
                                }

                                if (childItem.ItemPriceSource == (int)ItemPriceSourceEnum.FromPricelist)
                                {
                                    // A child's ItemPrice is always set from the gross price,
                                    // whatever the document's CalculateFromVAT setting.
                                    childItem.ItemPrice = priceInfo.SellingPrice;
                                    childItem.ItemPriceCalculationDescription = priceInfo.PriceDescription;
                                }
                                else
                                {
                                    switch (childItem.ItemPriceSource)
                                    {
                                        case (int)ItemPriceSourceEnum.ManuallyEntered:
                                            childItem.ItemPriceCalculationDescription = Loc.GetItemsPriceManualEntry();
                                            break;
                                        case (int)ItemPriceSourceEnum.SmallAdjustment:
                                            childItem.ItemPriceCalculationDescription = Loc.GetItemsPriceSmallAdjustment();
                                            break;
                                    }
                                }

                                DeliveryNoteCalculationService.CalculateDocumentItem(childItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                                var registerItem = Mapper.Map<RegisterDeliveryNoteItem>(childItem);
                                // Each repriced child is stored in the register right away, before
                                // the parent totals are rebuilt.
                                await UpdateItem(registerItem, registerItem, false);

                                changed = true;
                            }
                        }
                    }

                    // Parent amounts are the sums of the children, so children priced 10 and 15
                    // give a parent ItemPrice of 25. Because ItemPriceSource becomes
                    // ComponentItems, the price block below takes the switch branch and keeps
                    // these sums instead of the parent's own list price.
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
                   
                    DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                    changed = true;
                }

                // Every remaining item, compound parents included, comes through here. An item
                // with no price entry keeps its values and is neither recalculated nor stored.
                if (pricesInfo.TryGetValue((item.ItemCode, item.ForcedPriceList), out var pip) ||
                    pricesInfo.TryGetValue((item.Id, item.ForcedPriceList), out pip))
                {
                    if (item.Type != "V")
                    {
                        item.PricelistItemPrice = pip.SellingPriceWithoutVAT;
                        item.PricelistItemDiscount = pip.Discount;
                        item.DiscountPercentHead = deliveryNote.DiscountPercent;

                        if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.FromPricelist)
                        {
                            // A zero or missing list discount overwrites the item only when
                            // DiscountToZero is set. With Discount 5 the item gets 5. With
                            // Discount null and DiscountToZero false the existing DiscountPercent
                            // stays. With DiscountToZero true and null it becomes 0.
                            if (pip.DiscountToZero || pip.Discount.GetValueOrDefault() != 0)
                                item.DiscountPercent = pip.Discount.GetValueOrDefault();
                            item.ItemDiscountCalculationDescription = pip.DiscountDescription;
                        }
                        else
                        {
                            item.ItemDiscountCalculationDescription = Loc.GetItemsPriceManualEntry();
                        }

                        if (item.ItemPriceSource == (int)ItemPriceSourceEnum.FromPricelist)
                        {
                            // Only the price on the side the document calculates from is taken
                            // from the list, gross or net.
                            if (Document.CalculateFromVAT)
                            {
                                item.ItemPrice = pip.SellingPrice;
                            }
                            else
                            {
                                item.ItemPriceWithoutVAT = pip.SellingPriceWithoutVAT;
                            }
                            
                            item.ItemPriceCalculationDescription = pip.PriceDescription;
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

                        DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);

                        // The inventory check works on a mapped register copy, not on the item
                        // itself.
                        await CheckItemInventory(Mapper.Map<RegisterDeliveryNoteItem>(item));

                        if (deliveryNote.Items.Any(f => f.Id.Equals(item.Id)))
                        {
                            var registerItem = Mapper.Map<RegisterDeliveryNoteItem>(item);
                            await UpdateItem(registerItem, registerItem, false);
                        }

                        // Marks the edit view for a rerender so the new prices show up in it.
                        if (RegisterNavigationContainer != null && RegisterNavigationContainer.RegisterNavigationReadyToEditState != null)
                        {
                            RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
                        }

                        changed = true;
                    }
                }
            }

            // A cancellation that arrives this late skips the totals, the refreshes and the draft
            // save, and returns false.
            if (cancellationToken.IsCancellationRequested) return false;

            // Only top-level items are summed, so a child's discount reaches these totals only
            // through what its parent holds.
            Document.DiscountInAmount = itemList.Sum(s => s.DiscountInAmount);
            Document.DiscountInAmount2 = itemList.Sum(s => s.DiscountInAmount2);
            Document.DiscountInAmount3 = itemList.Sum(s => s.DiscountInAmount3);

            if (DeliveryNotePricesTable != null)
            {
                await DeliveryNotePricesTable.Refresh();
            }

            // When the button is absent, the completed task stands in for it so there is never a
            // null to await.
            await (IssueDeliveryNoteButton?.RefreshButtonText() ?? Task.CompletedTask);

            await OnDocumentItemsChangedDelayed();

            OnDocumentItemChanged?.Invoke(null, this);

            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

            // With ConfigureAwait(false), anything after the draft save may resume off the
            // caller's context.
            await UpdateDraftDocument(Document).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Only pushes true into _changeRequests and returns a task that is already complete, so
        /// awaiting it does not wait for whatever handles that signal.
        /// </summary>
        public Task OnDocumentItemsChangedDelayed()
        {
            _changeRequests.OnNext(true);
            return Task.CompletedTask;
        }
    }
}
