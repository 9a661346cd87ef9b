using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.Register.Invoice;
using Telerik.Blazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using System.Runtime.InteropServices.JavaScript;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
    /// <summary>
    /// Rejects quantities above MaxQuantity with a message box and returns before anything changes,
    /// so the item, the server and the draft stay untouched.
    /// </summary>
    public override async Task SetQuantity(RegisterDeliveryNoteItem item, decimal quantity, bool refreshItems = false)
    {
        if (quantity > MaxQuantity)
        {

            await DialogService.ShowMessageBox(Loc.GetExceptionQuantityError(), Loc.GetExceptionQuantityErrorMessage(MaxQuantity));

            return;
        }

        // Kept so the local quantity and totals can be rolled back if the server refuses the
        // update.
        var oldQuantity = item.Quantity;

        // ako se uređuje compound item potrebno je take item promijeniti u subitems
        if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
        {
            // In compound edit the sub-item is the source of truth; the edited row takes its
            // quantity back from the sub-item, with a null quantity read as 0.
            var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

            if (subItem != null)
            {
                subItem.Quantity = quantity;
                item.Quantity = subItem.Quantity ?? 0;
                DeliveryNoteCalculationService.CalculateDocumentItem(subItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
            }
        }
        else
        {
            item.Quantity = quantity;
        }

        // Recalculated before sending so the command carries totals that match the new quantity.
        DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);


        // A technical correction changes the item locally only; no update command is sent and
        // Document.Items is not synced here.
        if (!RegisterStateViewModel.IsTechnicalCorrection)
        {

            var command = new UpdateDeliveryNoteItemCommand()
            {
                DeliveryNoteItem = item
            };

            Result<DeliveryNoteItemDto> result = await Mediator.Send(command);

            // On failure the quantity and its totals are restored before throwing, so the screen
            // keeps showing what the server holds.
            if (result == null || !result.Succeeded || result.Data == null)
            {
                item.Quantity = oldQuantity;
                DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateItemQuantitiy());
            }
            var updateItem = Document.Items.FirstOrDefault(f => f.Id.Equals(item.Id));

            if (updateItem == null)
            {
            }
            else
            {

                // The item passed in may be a different instance from the one in Document.Items,
                // so the stored row is overwritten field by field.
                updateItem.CopyPropertiesFrom(item);

            }
        }

        // Callers that edit a copy pass refreshItems so the matching row in Document.Items gets
        // the new quantity and fresh totals as well.
        if (refreshItems)
        {
            // also update existing item
            var refreshItem = Document.Items.Where(w => (w).Id == item.Id).FirstOrDefault();
            if (refreshItem != null)
            {
                refreshItem.Quantity = item.Quantity;
                DeliveryNoteCalculationService.CalculateDocumentItem(refreshItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
            }
        }

        // Sets QuantityOk and Inventory, which the stock checks below read.
        await CheckItemInventory(item);

        // QuantityWarned limits the stock dialog to once per item, and a zero or negative quantity
        // never triggers it.
        if (item.QuantityWarned == false && item.Quantity > 0)
        {

            // Prevent and Warning both only show a message here; the quantity already saved is not
            // reverted.
            if (item.QuantityOk == ItemInventoryCheck.Prevent)
            {
                await DialogService.ShowMessageBox(
                    Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                    new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemPrevent("("+item.ItemCode+")" +item.Name,
                        $"{item.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}",
                        $"{item.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}")),
                    "OK",
                    null,
                    null,
                    (o => { o.PreventSubmit = true;}),//buttonok
                    (o => { o.Submit = true; o.PreventSubmit = false; }),// buttoCancel
                    null,
                    null,
                    (o => { o.EnterConfirms = true; }));
                item.QuantityWarned = true;
            }
            else if (item.QuantityOk == ItemInventoryCheck.Warn)
            {
                await DialogService.ShowMessageBox(
                    Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                    new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemWarn("(" + item.ItemCode + ")" + item.Name,
                        $"{item.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}",
                        $"{item.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}")}")),
                    "OK",
                    null,
                    null,
                    (o => { o.PreventSubmit = true;}),//buttonok
                    (o => { o.Submit = true; o.PreventSubmit = false; }),// buttoCancel
                    null,
                    null,
                    (o => { o.EnterConfirms = true; }));
                item.QuantityWarned = true;
            }
        }



        // The item-changed event is raised only when the full recalculation returns false, so
        // listeners are not notified twice.
        if (await RecalculateAllDeliveryNoteItems().ConfigureAwait(false) == false) OnDocumentItemChanged?.Invoke(item, this);
        // The draft is written last so it holds the quantity and totals after all recalculation.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
    /// <summary>
    /// Raised after a removed row has left the note and the draft is saved.
    /// </summary>
    public event Action<RegisterDeliveryNoteItem>? OnItemRemoved;

    /// <summary>
    /// The row leaves the local list only after the server confirms the removal; on failure nothing
    /// changes and no error is raised.
    /// </summary>
    public override async Task RemoveItem(RegisterDeliveryNoteItem item)
    {
        var command = new RemoveDeliveryNoteItemCommand()
        {
            DeliveryNote = item
        };

        var result = await Mediator.Send(command);

        if (result != null && result.Succeeded)
        {
            var removeItem = Document.Items.FirstOrDefault(f => f.Id.Equals(item.Id));

            if (removeItem != null)
            {
                Document.Items.Remove(removeItem);
            }

            // When the last item is removed there is a short pause before totals are recalculated
            // on the empty list.
            if (Document.Items.Count == 0)
            {
                await Task.Delay(200);
            }

            await RecalculateAllDeliveryNoteItems();
            

            await UpdateDraftDocument(Document).ConfigureAwait(false);

            // Listeners and the issue button are refreshed after the draft is saved, so they see
            // the final state.
            OnItemRemoved?.Invoke(item);

            IssueDeliveryNoteButton?.RefreshButtonText();
        }


    }

    /// <summary>
    /// A null result is treated as nothing to do: the advance stays in the list, yet the draft is
    /// still saved.
    /// </summary>
    public async Task RemoveAdvance(AdvanceDto advance)
    {
        var command = new RemoveDeliveryNoteAdvanceCommand()
        {
            Id = Document.Id,
            Advance = advance
        };

        var result = await Mediator.Send(command);

        if (result != null)
        {
            // The server error text is used both as the message and as its details.
            if (!result.Succeeded) throw new UserFriendlyException(result.ErrorLines, result.ErrorLines);

            // Removed by reference, so the same AdvanceDto instance that is in Document.Advances
            // must be passed.
            Document.Advances.Remove(advance);

            RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.DeliveryNoteAdvances?.Rebind();

        }

        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    public async Task EditAdvance(AdvanceDto advance)
    {
        // Advances belong to a legal person, so without one there is nothing to edit.
        if (Document.LegalPerson == null) return;

        // The server list confirms that the advance can still be read online before the user is
        // allowed to change it.
        var response = await Mediator.Send(new GetLegalPersonAdvancesBackendQuery()
        {
            Id = Document.LegalPerson.Id,
            AllowRetailAdvances = CommonParameters.DeliveryNoteAllowRetailAdvances
        });
        if (response != null && response.Succeeded && response.Data != null)
        {
            var serverAdvance = response.Data?.FirstOrDefault(f => f.InternalNumber.Equals(advance.InternalNumber) && f.Year == advance.Year); // provjera dali je stvarno uracunat

            // The ceiling is the lower of the amount already used from this advance (summed over
            // every entry with the same internal number and year) and the document's total
            // payment. For example, with 300 used and a total payment of 250, the most that can be
            // entered is 250.
            var maxValue = Math.Min(Document.Advances.Where(f => f.InternalNumber.Equals(advance.InternalNumber) && f.Year == advance.Year).Sum(s => s.Using ?? 0), Document.TotalPayment ?? 0m);

            // The dialog starts at the ceiling, accepts 0 up to the ceiling, and uses 2 decimals.
            var tuple = await PosDialogService.GetItemPriceDialog(advance.ItemCode, Loc.GetItemsTypesAdvance(), maxValue, 0m, maxValue, 2);

            // Zero is treated as a cancel; an advance is removed with RemoveAdvance, not by
            // setting its use to 0.
            if (tuple.Item2 > 0)
            {
                // The new amount is written to the local advance before the server replies and is
                // not rolled back if the server refuses it.
                advance.Using = tuple.Item2;
                var command = new EditDeliveryNoteAdvanceCommand()
                {
                    Id = Document.Id,
                    Advance = advance
                };

                var result = await Mediator.Send(command);

                if (result != null && !result.Succeeded) throw new UserFriendlyException(result.ErrorLines, result.ErrorLines);

                RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.DeliveryNoteAdvances?.Rebind();
            }
            
        }
        else
        {
            // Shown when the advances cannot be loaded from the server; the draft is still saved
            // afterwards.
            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesDeliveryNoteAdvancesOnlineError());
        }

        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    public override async Task SetDiscount(RegisterDeliveryNoteItem item, decimal discount, string FieldName = "DiscountPercent")
    {
        // The current value is read by reflection so that any discount field named by FieldName
        // can be handled. If it is null or cannot be read as a decimal, a FormatException is
        // thrown.
        if (decimal.TryParse(item.GetType().GetProperty(FieldName)?.GetValue(item, null)?.ToString(), out var oldDiscount))
        {
            if (FieldName.Equals("DiscountPercent"))
            {
                item.DiscountPercent = discount;
                // Compared at 2 decimals, rounded away from zero, so a discount typed in that
                // matches the price list is still recorded as coming from the price list.
                if (item.PricelistItemDiscount.GetValueOrDefault().RoundTo2(MidpointRounding.AwayFromZero) == discount.RoundTo2(MidpointRounding.AwayFromZero))
                {
                    item.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
                }
                else
                {
                    item.ItemDiscountSource = (int)ItemPriceSourceEnum.ManuallyEntered;
                }
            }
            else
            {
                // Other discount fields are set by reflection and leave ItemDiscountSource as it
                // is.
                item.GetType().GetProperty(FieldName)?.SetValue(item, discount);
            }

            DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);

            if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
            {
                var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));
                if (subItem != null)
                {
                    typeof(RegisterDeliveryNoteItem).GetProperty(FieldName)?.SetValue(subItem, discount);
                    // The sub-item's DiscountPercent is also set when that is the field edited.
                    if (FieldName.Equals("DiscountPercent")) subItem.DiscountPercent = discount;
                    DeliveryNoteCalculationService.CalculateDocumentItem(subItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                }
            }


            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                var command = new UpdateDeliveryNoteItemCommand()
                {
                    DeliveryNoteItem = item
                };
                Result<DeliveryNoteItemDto> result = await Mediator.Send(command) ;

                if (result == null || !result.Succeeded || result.Data == null)
                {
                    // The rollback always restores DiscountPercent, using the old value of
                    // FieldName, even when another field was edited.
                    item.DiscountPercent = oldDiscount;
                    DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                    throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDiscount());
                }

                var updateItem = Document.Items.FirstOrDefault(f => f.Id.Equals(item.Id));

                if (updateItem == null)
                {
                }
                else
                {
                    updateItem.CopyPropertiesFrom(item);
                }
            }

            if (await RecalculateAllDeliveryNoteItems().ConfigureAwait(false) == false) OnDocumentItemChanged?.Invoke(item, this);
            

            IssueDeliveryNoteButton?.RefreshButtonText();

        }
        else
        {
            throw new FormatException();
        }

        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    public override async Task ShowItemDiscountDialog(RegisterDeliveryNoteItem? item = null, string FieldName = "DiscountPercent")
    {
        // With no item given, the last row of the document is used; on an empty document nothing
        // happens.
        if (item == null) item = (RegisterDeliveryNoteItem)Document.Items.LastOrDefault();

        if (item != null)
        {
            if (decimal.TryParse(item.GetType().GetProperty(FieldName)?.GetValue(item, null)?.ToString(),
                    out var itemDiscountPercent))
            {
                if (InputService.InputMode == PosInputMode.Touch)
                {
                    if (DialogService == null) return;
                    // The touch keypad limits the value to 0–100 with 2 decimals.
                    var result = await DialogService.ShowKeyPad(Loc.GetInvoicesChangeDiscount(), itemDiscountPercent, 2, 0, 100,
                    null, null, null, null,
                    p => p.Add("KeyboardEnabled", true));

                    if (result != null) await SetDiscount(item, result.ValueAsDecimal ?? 0, FieldName);
                }
                else if (InputService.InputMode == PosInputMode.Keyboard)
                {
                    if (PosDialogService == null) return;
                    var result = await PosDialogService.GetDiscountDialog(itemDiscountPercent);

                    if (result != null) await SetDiscount(item, result.GetValueOrDefault(), FieldName);
                }
            }
            else
            {
                throw new FormatException();
            }
        }
    }


#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel_ItemEditDialog // other version, written against another model (GetDeliveryNoteItemEditDialog, PosSecurityService, ItemPriceType, ApplyCustomPrice: none exist): the build takes ShowItemEditDialog from RegisterDeliveryNoteViewModel.ItemEditDialog.cs
    public override async Task ShowItemEditDialog(RegisterDeliveryNoteItem? item = null)
    {
        if (item == null) item = (RegisterDeliveryNoteItem)Document.Items.LastOrDefault();

        if (item != null)
        {
            var newValue = await PosDialogService.GetDeliveryNoteItemEditDialog(item);

            if (newValue.IsChanged)
            {
                // The edit is dropped as a whole unless the user has at least one of the edit
                // rights or quantity changes are allowed for everyone.
                if (PosSecurityService != null &&
                        !(PosSecurityService.HasRight("RegArticleQtyChange", true) ||
                          PosSecurityService.HasRight("RegArticlePriceChange", true) ||
                          PosSecurityService.HasRight("RegArticlePriceChangeDiscount", true) ||
                          CommonParameters.QuantityChange))
                {
                    return;
                }

                // Quantity is applied first, so the price and discount steps below work on the
                // recalculated item.
                if (item.Quantity != newValue.Quantity && (PosSecurityService == null || PosSecurityService.HasRight("RegArticleQtyChange", true) ||
                                                            CommonParameters.QuantityChange))
                {
                    await SetQuantity(item, newValue.Quantity);
                }

                // A custom-price item with no automatic discount base gets the price entered
                // directly as a price without VAT.
                if ((item.ItemPriceType == PriceTypeEnum.Custom
                     && item.DiscountAutoCalcPriceWithVat == 0)
                    && (PosSecurityService == null || PosSecurityService.HasRight("RegArticlePriceChange", true)))
                {
                    Document.ApplyCustomPrice(item, Document.CalculateFromVAT, ItemPriceElementMode.WithoutVat,
                        newValue.CustomPrice, DeliveryNoteCalculationService, null, !CommonParameters.AllowArticleDiscountChange);
                }
                else if ((item.ItemPriceType == PriceTypeEnum.Custom
                          && item.DiscountAutoCalcPriceWithVat > 0)
                         && (PosSecurityService == null || PosSecurityService.HasRight("RegArticlePriceChangeDiscount", true)))
                {
                    // When there is a base price, the price entered becomes a discount percent:
                    // 100 minus the price as a percent of that base. For a base of 80 and a price
                    // of 60 this is 25; any price above the base gives 0.
                    await SetDiscount(item, Math.Max(0,100 - (100 * newValue.CustomPrice / item.DiscountAutoCalcPriceWithVat.Value)));
                }
            }
        }
    }
#endif
}
