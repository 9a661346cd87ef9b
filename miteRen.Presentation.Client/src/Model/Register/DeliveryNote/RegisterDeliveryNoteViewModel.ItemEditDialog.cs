using AutoMapper;
using miteRen.Common;
using miteRen.Common.Attributes;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models;
using miteRen.Common.UI;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Logger;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using miteRen.Core.Domain.Client.Entities;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Common.UI.Services.Dialog;
using MimeKit.Encodings;
using miteRen.Common.Extensions;
using System.Text;
using System.Text.Json;
using Toolbelt.Blazor.Extensions.DependencyInjection;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote
{
    public partial class RegisterDeliveryNoteViewModel :
        RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>,
        IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
    {
        /// <summary>
        /// Opens item dialog to edit item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override async Task ShowItemEditDialog(RegisterDeliveryNoteItem? item = null)
        {
            // With no argument the last line of the note is edited. On an empty note item stays
            // null and the method does nothing.
            if (item == null)
                item = (RegisterDeliveryNoteItem)Document.Items.LastOrDefault();

            // The JSON round trip gives a detached deep copy of the item as it was before editing.
            // A cancelled dialog copies it back over the item, because the dialog edits the live
            // item directly.
            var itemReset = JsonSerializer.Deserialize<RegisterDeliveryNoteItem>(JsonSerializer.Serialize(item));

            if (DialogService != null)
            {
                bool priceEditable = true;

                if (item != null)
                {
                    // Type "A" lines follow the item price setting, type "S" lines the service
                    // price setting, and any other type stays price-editable.
                    if (item.Type == "A")
                    {
                        priceEditable = CommonParameters.AllowItemPriceManipulation;
                    }
                    else if (item.Type == "S")
                    {
                        priceEditable = CommonParameters.AllowServicePriceManipulation;
                    }

                    // This is an identity callback, so the dialog can raise a price-segment change
                    // without the view model reacting to it.
                    Func<RegisterDeliveryNoteItem, RegisterDeliveryNoteItem> onPriceSegmentChanged = i =>
                    {
                        return i;
                    };

                    // The inventory check runs before the dialog opens, so the dialog starts from
                    // current stock data for this line.
                    await CheckItemInventory(item);

                    if (item != null)
                    {
                        ISDialogReference dialog;

                        if (CommonParameters.ExtendedDeliveryNoteItemData)
                        {
                            // The indexer throws if the item code has no entry in the lookup. An
                            // entry with no EAN codes only leaves the suffix off the title.
                            var EANCode = CodeTableCacheService.EANCodesLookup[item.ItemCode].FirstOrDefault()?.EANCode;
                            var dialogTitle = new StringBuilder(item.Name);
                            if (!string.IsNullOrEmpty(EANCode))
                            {
                                dialogTitle.Append($" - {EANCode}");
                            }

                            dialog = DialogService.Show<DocumentItemExtendedDialogContent<RegisterDeliveryNoteItem, DeliveryNoteItemDto>>(Loc.GetInvoicesItemName(item.ItemCode, dialogTitle),
                               par =>
                               {
#if DIALOG_TAKES_ITSELF // the dialog injects these services, reads CommonParameters through ParameterLoader, and the caller restores the item itself
                                   par.Add("CommonParameters", CommonParameters);
                                   par.Add("CodeTableCacheService", CodeTableCacheService);
#endif
                                   par.Add("ParameterLoader", ParameterLoader);
                                   par.Add("Item", item);
#if DIALOG_TAKES_ITSELF // the dialog injects these services, reads CommonParameters through ParameterLoader, and the caller restores the item itself
                                   par.Add("ItemReset", itemReset);
                                   par.Add("Loc", Loc);
                                   par.Add("Mediator", Mediator);
                                   par.Add("DialogService", DialogService);
                                   par.Add("EnumLoc", EnumLoc);
#endif
                                   par.Add("IsPriceEditable", priceEditable);
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   par.Add("IsReduced", CommonParameters.AllowDiscountOnDailyReducedPrice);
#endif
#if DIALOG_TAKES_ITSELF // the dialog has no document parameter
                                   par.Add("DeliveryNote", Document);
#endif
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   // This throws if the item's tax rate id is missing from
                                   // TaxRateList, because the null-forgiving operator does not
                                   // guard the Rate access.
                                   par.Add("ReductionRate", TaxRateList.FirstOrDefault(tr => tr.Id == item.TaxRateId)!.Rate);
                                   // Both parameters get the first inventory lot, or null when the
                                   // item has no lots.
                                   par.Add("InventoryLot", item.InventoryItems?.FirstOrDefault());
                                   par.Add("SelectedInventoryItem", item.InventoryItems?.FirstOrDefault());
#endif
                                   par.Add("OnPriceSegmentChanged", onPriceSegmentChanged);
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   // Stock checks from inside the dialog always call
                                   // GetInventoryItems with true.
                                   par.Add("CheckInventory", new Func<DeliveryNoteItemDto, Result<List<InventoryItemDto>?>?>(item => GetInventoryItems(item, true)));
                                   par.Add("IsVatExempt", IsVatExempt);
                                   par.Add("IsWholesalePriceAvailable", CommonParameters.EnableWholesalePrice);
                                   par.Add("IsReceived", Document.IsReceived);
                                   par.Add("ItemCodeLookupService", ItemCodeLookupService);
#endif
                               },
                                d =>
                                {
                                    // The extended dialog sets only a minimum width, while the
                                    // standard dialog also fixes a minimum height.
                                    d.MinWidth = "800px";
                                    d.AddConfirmCancelButton(null, null, false);
                                });


                        }
                        else
                        {
                            var EANCode = CodeTableCacheService.EANCodesLookup[item.ItemCode].FirstOrDefault()?.EANCode;
                            var dialogTitle = new StringBuilder(item.Name);
                            if (!string.IsNullOrEmpty(EANCode))
                            {
                                dialogTitle.Append($" - {EANCode}");
                            }

                            dialog = DialogService.Show<DocumentItemDialogContent<RegisterDeliveryNoteItem, DeliveryNoteItemDto>>(Loc.GetInvoicesItemName(item.ItemCode, dialogTitle),
                               par =>
                               {
#if DIALOG_TAKES_ITSELF // the dialog injects these services, reads CommonParameters through ParameterLoader, and the caller restores the item itself
                                   par.Add("CommonParameters", CommonParameters);
                                   par.Add("CodeTableCacheService", CodeTableCacheService);
#endif
                                   par.Add("ParameterLoader", ParameterLoader);
                                   par.Add("Item", item);
#if DIALOG_TAKES_ITSELF // the dialog injects these services, reads CommonParameters through ParameterLoader, and the caller restores the item itself
                                   par.Add("ItemReset", itemReset);
                                   par.Add("Loc", Loc);
                                   par.Add("Mediator", Mediator);
                                   par.Add("DialogService", DialogService);
                                   par.Add("EnumLoc", EnumLoc);
#endif
                                   par.Add("IsPriceEditable", priceEditable);
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   par.Add("IsReduced", CommonParameters.AllowDiscountOnDailyReducedPrice);
#endif
#if DIALOG_TAKES_ITSELF // the dialog has no document parameter
                                   par.Add("DeliveryNote", Document);
#endif
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   par.Add("ReductionRate", TaxRateList.FirstOrDefault(tr => tr.Id == item.TaxRateId)!.Rate);
                                   par.Add("InventoryLot", item.InventoryItems?.FirstOrDefault());
                                   par.Add("SelectedInventoryItem", item.InventoryItems?.FirstOrDefault());
#endif
                                   par.Add("OnPriceSegmentChanged", onPriceSegmentChanged);
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version's dialog parameters: the members they read exist nowhere
                                   par.Add("CheckInventory", new Func<DeliveryNoteItemDto, Result<List<InventoryItemDto>?>?>(item => GetInventoryItems(item, true)));
                                   par.Add("IsVatExempt", IsVatExempt);
                                   par.Add("IsWholesalePriceAvailable", CommonParameters.EnableWholesalePrice);
                                   par.Add("IsReceived", Document.IsReceived);
                                   par.Add("ItemCodeLookupService", ItemCodeLookupService);
#endif
                               },
                               d =>
                               {
                                   d.MinWidth = "600px";
                                   d.MinHeight = "675px";
                                   d.AddConfirmCancelButton(null, null, false);
                               });
                        }

                        // Only the Ok button counts as confirmation. Cancel, a null result or any
                        // other button falls through to the restore branch.
                        var result = await dialog.Result;

                        if (result != null && !result.Cancelled && result.BtnId?.ButtonId == SDialogButtonId.Ok)
                        {
                            // The old transaction type is captured before UpdateItem, because
                            // UpdateItem may overwrite it on the item.
                            var transactionType = item!.TransactionType;
                            var resultValue = (DeliveryNoteItemDto)result.Data;
                            await UpdateItem(Mapper.Map<RegisterDeliveryNoteItem>(resultValue), item);

                            // A changed line type only leads to a prompt when every line now
                            // shares one type. A mixed note keeps its header type without asking.
                            if (transactionType != resultValue.TransactionType)
                            {
                                var transactionTypes = Document.Items.Select(s => s.TransactionType).Distinct().ToList();
                                if (transactionTypes.Count == 1)
                                {
                                    var newTransactionType = transactionTypes.First();
                                    var headTransactionTypes = (EnumLoc.GetLocalizedEnum<TransactionType>() ?? new()).Select(s => new TransactionTypeModel
                                    {
                                        Id = s.Key,
                                        Name = s.Value.ToString()
                                    }).ToList();

                                    // The first name in the message comes from
                                    // item.TransactionType after UpdateItem, so it may already
                                    // show the new type.
                                    var result2 = await DialogService.ShowYesNoMessageBox(Loc.GetDeliveryNotesDeliveryNoteTransactionType(),
                                        Loc.GetDeliveryNotesDeliveryNoteChangeTransactionType(headTransactionTypes.FirstOrDefault(x => x.Id == item.TransactionType)?.Name,
                                        headTransactionTypes.FirstOrDefault(x => x.Id == newTransactionType)?.Name));
                                    // A null answer from the message box counts as a no.
                                    if (result2 == true)
                                    {
                                        Document.TransactionType = newTransactionType;
                                    }
                                }
                            }

                            // The line is recalculated before it is saved, so the stored item
                            // carries totals that match the edited values.
                            DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                            var command = new UpdateDeliveryNoteItemCommand()
                            {
                                DeliveryNoteItem = item
                            };
                            var result1 = await Mediator.Send(command);
                            if (result1 is null || !result1.Succeeded)
                            {
                                if (itemReset != null)
                                {
                                    item.CopyPropertiesFrom(itemReset);
                                }
                                throw new Common.UserFriendlyException(result1?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDeliveryNoteItemValues());
                            }
                            // The recalculation of all lines runs in the background and is not
                            // awaited. EditItem can return before note totals are current.
                            TaskHelper.ExecuteTask(RecalculateAllDeliveryNoteItems, RecalculateWrapper, 0, false);
                        }
                        else
                        {
                            if (itemReset != null)
                            {
                                // The pre-dialog snapshot is copied back property by property, so
                                // the same item instance stays in Document.Items.
                                item.CopyPropertiesFrom(itemReset);
                                onPriceSegmentChanged(itemReset);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates <see cref="LegalPerson"/> ID and other related properties.Then updates document.
        /// </summary>
        /// <param name="LegalPerson">Legal person</param>
        /// <param name="legalPersonSelectionType">Legal person selection type</param>
        /// <returns></returns>
        /// <exception cref="Common.UserFriendlyException"></exception>
        public override async Task<bool> UpdateLegalPerson(LegalPersonInfoDto? LegalPerson, LegalPersonSelectionType legalPersonSelectionType = LegalPersonSelectionType.Normal)
        {
            // Each discount and the payment term are copied only when the partner has a value.
            // Null fields keep the note's current values rather than clearing them, and a null
            // partner changes none of them.
            if (LegalPerson?.Discount != null)
            {
                Document.DiscountPercent = LegalPerson?.Discount;
            }

            if (LegalPerson?.Discount2 != null)
            {
                Document.DiscountPercent2 = LegalPerson?.Discount2;
            }

            if (LegalPerson?.Discount3 != null)
            {
                Document.DiscountPercent3 = LegalPerson?.Discount3;
            }

            if (LegalPerson?.PaymentInDays != null)
            {
                Document.PaymentInDays = LegalPerson?.PaymentInDays ?? 0;
            }

            // The selection type enum is sent as its integer value in IsTemporaryPersonId.
            var command = new UpdateDeliveryNoteLegalPersonCommand()
            {
                Id = Document.Id,
                IsTemporaryPersonId = (int)legalPersonSelectionType,
                Person = LegalPerson
            };

            var result = await Mediator.Send(command);
            // A failed send, a null result, or a result with false data all count as failure.
            // Document fields already changed above are not reverted before the throw.
            if (result is null || !result.Succeeded || !result.Data)
            {
                throw new Common.UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateLegalPerson());
            }

            // The draft is saved only after the backend has accepted the partner. The method never
            // returns false, since every failure throws instead.
            await UpdateDraftDocument(Document).ConfigureAwait(false);
            return true;
        }

    }
}
