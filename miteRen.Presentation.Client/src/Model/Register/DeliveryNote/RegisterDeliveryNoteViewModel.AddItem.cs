/*
 * Adds a catalogue item to the delivery note being edited, either by raising the quantity of a
 * line that already holds the same item or by building a new line. A new line takes its price from
 * the item or from a price dialog, and its VAT handling from the transaction type. Unless a
 * technical correction is in progress, each change goes through Mediator as an add or update
 * command before it is applied locally. New lines go into the open compound item's sub-items or,
 * after a stock check, into the document. Both paths then notify listeners, schedule a
 * recalculation of all lines and save the draft.
 */
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Utils;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote,
    RegisterDeliveryNoteItem,
    RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
    /// <summary>
    /// The quantity and value arguments override the default quantity of 1 and the looked-up price
    /// of a new line. An item flagged as a loyalty benefit never triggers the price dialog.
    /// </summary>
    public async Task AddDeliveryNoteItem(ItemDto item, decimal? quantity = null, decimal? value = null, bool isLoyalityBenefit = false)
    {
        // This is assigned only on the new-line path, so the shared tail below never reads it.
        RegisterDeliveryNoteItem invoiceItem;
        if (CommonParameters.EnableDeliveryNoteAnalytics)
        {
            // If RegisterNavigationContainer is null, the comparison is null != 2, which is true.
            // The block is then entered, but the assignment is skipped and Task.CompletedTask is
            // awaited instead of Refresh.
            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.ActiveTab != 2)
            {
                if (RegisterNavigationContainer != null) RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ActiveTab = 2;
                await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
            }
        }
        else
        {
            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.ActiveTab != 1)
            {
                if (RegisterNavigationContainer != null) RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ActiveTab = 1;
                await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
            }
        }

        // Leaves the compound-editing state for the add-items state without raising a state-change
        // notification.
        if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.ReadyToEditDeliveryNoteCompound)
            await GoToState(RegisterInvoiceState.ReadyToEditDeliveryNoteAddItems, invokeStateChanged: false);

        // This value is the increment for an existing line and the starting quantity of a new one.
        int defaultQuantity = 1;
        RegisterDeliveryNoteItem? existingItem = null;
        if (IncreaseSameItemQuantity)
        {
            // Lines are matched by ItemCode against the item's Id, and the first match wins. The
            // Cast throws if that line is not a RegisterDeliveryNoteItem.
            existingItem = Document.Items.Where(x =>
               x.ItemCode == item.Id)
                .Cast<RegisterDeliveryNoteItem>()
                .FirstOrDefault();

            if (existingItem != null)
            {
                // For example, a line at quantity 3 becomes 4 here and is recalculated with the
                // same flags used for new lines.
                existingItem.Quantity = existingItem.Quantity + defaultQuantity;

                DeliveryNoteCalculationService.CalculateDocumentItem(existingItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);

                // During a technical correction, the change stays local and no command is sent.
                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    var command = new UpdateDeliveryNoteItemCommand
                    {
                        DeliveryNoteItem = existingItem,
                    };

                    var result = await Mediator.Send(command);

                    // On a null, failed or empty result, the quantity goes back from 4 to 3 and
                    // the line is recalculated, so the local line matches its state before the
                    // attempt. Then the error is raised.
                    if (result == null || !result.Succeeded || result.Data == null)
                    {
                        existingItem.Quantity = existingItem.Quantity - defaultQuantity;
                        DeliveryNoteCalculationService.CalculateDocumentItem(existingItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                        throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoice());
                    }

                    // Copies the updated values onto the document line with the same Id.
                    var existingInDocument = Document.Items.FirstOrDefault(x => x.Id == existingItem.Id);
                    existingInDocument?.CopyPropertiesFrom(existingItem);
                }

                OnDocumentItemChanged?.Invoke(existingItem, this);
                OnScrollToItem?.Invoke(this, existingItem);
            }
        }

        if (existingItem == null)
        {
            // Starts as a price-list source and becomes ManuallyEntered only if the dialog
            // supplies a positive price or a value argument is given.
            var itemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;
            var itemDiscountSource = (int)item.ItemDiscountSource;
            var price = item.Price ?? 0;
            var priceWithoutVAT = item.PriceWithoutVAT ?? 0;

            var discountPercent = item.DiscountPercent;

            // Uses the gross or net price, depending on the document's calculation basis. The
            // dialog opens only when that price is zero, and only if the item has no compound
            // amount or compound mode is Standard.
            var itemPrice = Document.CalculateFromVAT ? price : priceWithoutVAT;
            if (!isLoyalityBenefit
                && itemPrice == 0M
                && (item.CompoundAmount == 0M
                    || CommonParameters.CompoundItemMode == CompoundItemMode.Standard))
            {
                var (resultString, resultDecimal) = await PosDialogService.GetItemPriceDialog(item.Id, item.Name, null, null, null, ParameterLoader.PriceNumberOfDecimals);
                // When both results are null, the method returns before adding anything. The tab
                // switch and state change above have already happened.
                if (resultString != null || resultDecimal != null)
                {
                    // Only a positive amount replaces the price. A zero or negative entry, or a
                    // string without a number, keeps the zero price and still adds the line.
                    if (resultDecimal > 0)
                    {
                        if (Document.CalculateFromVAT)
                        {
                            price = resultDecimal.GetValueOrDefault();
                        }
                        else
                        {
                            priceWithoutVAT = resultDecimal.GetValueOrDefault();
                        }

                        itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                    }
                }
                else return;
            }

            invoiceItem = Mapper.Map<RegisterDeliveryNoteItem>(item);
            // Gives the line a fresh identifier instead of keeping one from the mapped item.
            invoiceItem.Id = GuidHelper.GetUUID();

            invoiceItem.Quantity = defaultQuantity;
            // A rate that GetVatRate cannot resolve becomes 0.
            invoiceItem.VATRate = GetVatRate(item.VATRateId) ?? 0M;

            //Ako je posebno porezna stopa N
            if (item.VATRateId == "N")
            {
                //onda je transakcija TransactionType.Untaxed
                invoiceItem.TransactionType = TransactionType.Untaxed;

                //pa ako je trenutno aktiviran za partnera Transaction.Regular pita.
                if (Document.TransactionType == TransactionType.Taxed)
                {
                    // A confirmed dialog switches the whole document to Untaxed. Cancelling
                    // returns before the document changes.
                    var confirmed = await DialogService.ShowConfirmCancelMessageBox(
                        title: Loc.GetDeliveryNotesDeliveryNoteTransactionType(),
                        markupMessage: new MarkupString($"{Loc.GetDeliveryNotesDeliveryNoteTransactionTypeNotAllowed()}<br />{
                            Loc.GetDeliveryNotesDeliveryNoteChangeTransactionTypeAllItems(TransactionTypeList.FirstOrDefault(x => x.Id == TransactionType.Taxed)?.Name,
                            TransactionTypeList.FirstOrDefault(x => x.Id == TransactionType.Untaxed)?.Name)}"));
                    if (confirmed == true)
                    {
                        Document.TransactionType = TransactionType.Untaxed;
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // Lines added while editing a compound are not linked to the document Id.
            invoiceItem.DeliveryNoteId = RegisterStateViewModel.IsCompoundEdit ? null : Document.Id;

            if (Document.CalculateFromVAT)
            {
                invoiceItem.ItemPrice = price;
            }
            else
            {
                invoiceItem.ItemPriceWithoutVAT = priceWithoutVAT;
            }

            invoiceItem.ItemPriceSource = itemPriceSource;
            invoiceItem.ItemDiscountSource = itemDiscountSource;
            invoiceItem.DiscountPercent = discountPercent;

            // For example, a document with 4 lines gives the new line the number 5. In compound
            // edit, the number is the sub-item count plus 1, or null when there is no
            // CompoundItem.
            invoiceItem.ConsecutiveNr = RegisterStateViewModel.IsCompoundEdit
                ? CompoundItem?.SubItems.Count + 1
                : Document.Items.Count + 1;

            // The document's transaction type wins over the Untaxed value set above for rate "N".
            invoiceItem.TransactionType = Document.TransactionType;

            // For any non-taxed transaction, the mapped rate, VAT rate and VAT amount are kept as
            // originals before the calculation below. Then the line is forced to rate "N" at 0.
            if (invoiceItem.TransactionType != TransactionType.Taxed)
            {
                invoiceItem.OriginalVATRateId = invoiceItem.VATRateId;
                invoiceItem.OriginalVATRate = invoiceItem.VATRate;
                invoiceItem.OriginalVATAmount = invoiceItem.VATAmount;

                invoiceItem.VATRateId = "N";
                invoiceItem.VATRate = 0M;
            }

            if (quantity != null)
            {
                // A caller-supplied quantity or value marks any non-zero discount as manually
                // entered.
                if (discountPercent != 0M)
                {
                    itemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }

                invoiceItem.Quantity = quantity;
            }

            if (value != null)
            {
                itemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;

                if (discountPercent != 0M)
                {
                    itemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }

                if (Document.CalculateFromVAT)
                {
                    invoiceItem.ItemPrice = value;
                }
                else
                {
                    invoiceItem.ItemPriceWithoutVAT = value;
                }
            }

            // These are set again because the quantity and value branches may have changed both
            // locals since they were first assigned.
            invoiceItem.ItemPriceSource = itemPriceSource;
            invoiceItem.ItemDiscountSource = itemDiscountSource;

            // The line is calculated only after price, quantity, VAT and transaction type are all
            // in place.
            DeliveryNoteCalculationService.CalculateDocumentItem(invoiceItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);

            var subItems = await GetSubItems(invoiceItem);
            invoiceItem.SubItems = subItems ?? new System.Collections.Generic.List<DeliveryNoteItemDto>();

            // In Standard compound mode with an open compound, every amount the calculation just
            // produced is zeroed.
            if (ParameterLoader.CompoundItemMode == CompoundItemMode.Standard && CompoundItem != null)
            {
                invoiceItem.BasePrice = 0M;
                invoiceItem.BasePriceWithoutVAT = 0M;
                invoiceItem.BaseValue = 0M;
                invoiceItem.BaseValueWithoutVAT = 0M;
                invoiceItem.ItemPrice = 0M;
                invoiceItem.Price = 0M;
                invoiceItem.PriceWithoutVAT = 0M;
                invoiceItem.VATAmount = 0M;
                invoiceItem.VATBase = 0M;
                invoiceItem.Value = 0M;
                invoiceItem.ValueWithoutVAT = 0M;
            }

            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                var command = new AddDeliveryNoteItemCommand
                {
                    DeliveryNoteItem = invoiceItem,
                    CompoundId = CompoundItem?.Id,
                };

                var result = await Mediator.Send(command);

                if (result == null || !result.Succeeded || result.Data == null)
                {
                    throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, result?.ErrorLines ?? Loc.GetExceptionCannotAddInvoiceItem());
                }

                // The line returned by the server replaces the local one, so the steps below work
                // with the stored version.
                invoiceItem = Mapper.Map<RegisterDeliveryNoteItem>(result.Data);
            }

            // Sub-items of a compound skip the stock check.
            if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
            {
                CompoundItem.SubItems.Add(invoiceItem);
            }
            else
            {
                await CheckItemInventory(invoiceItem);

                // When the check gives Prevent, the message is shown and the line is still added
                // below. Warn shows its message only for a line not yet warned.
                if (invoiceItem.QuantityOk == ItemInventoryCheck.Prevent)
                {
                    await DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                    new MarkupString(
                        Loc.GetInvoicesInvoiceInventoryMessageItemPrevent(
                            $"({invoiceItem.ItemCode}){invoiceItem.Name}",
                            $"{invoiceItem.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}",
                            $"{invoiceItem.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}")),
                    "OK");

                    invoiceItem.QuantityWarned = true;
                }
                else if (invoiceItem.QuantityOk == ItemInventoryCheck.Warn && !invoiceItem.QuantityWarned)
                {
                    await DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                    new MarkupString(
                        Loc.GetInvoicesInvoiceInventoryMessageItemWarn(
                            $"({invoiceItem.ItemCode}){invoiceItem.Name}",
                            $"{invoiceItem.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}",
                            $"{invoiceItem.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}")),
                    "OK");

                    invoiceItem.QuantityWarned = true;
                }

                Document.Items.Add(invoiceItem);
            }

            AfterItemAddedState = true;
            // Only compound edits and manually priced lines raise the item-changed event.
            if (RegisterStateViewModel.IsCompoundEdit || itemPriceSource == (int)ItemPriceSourceEnum.ManuallyEntered)
            {
                OnDocumentItemChanged?.Invoke(invoiceItem, this);
            }

            OnScrollToItem?.Invoke(this, invoiceItem);
        }

        // Both paths end here: listeners are told the items changed, and all lines are
        // recalculated through TaskHelper.
        OnDocumentItemsChangedDelayed();

        TaskHelper.ExecuteTask(RecalculateAllDeliveryNoteItems, RecalculateWrapper);

        if (RegisterNavigationContainer != null) RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;

        // Every add or quantity increase that gets this far ends by saving the draft.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
}
