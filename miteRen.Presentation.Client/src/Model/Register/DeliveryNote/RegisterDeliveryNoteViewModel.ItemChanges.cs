using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.Collections;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<
    RegisterDeliveryNote, 
    RegisterDeliveryNoteItem, 
    RegisterHeaderDeliveryNoteViewModel>,
    IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // repeat: the build takes these members from RegisterDeliveryNoteViewModel.cs
    public readonly IDocumentCalculationService<DeliveryNoteItemDto> DeliveryNoteCalculationService;
#endif

#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // repeat: the build takes these members from RegisterDeliveryNoteViewModel.cs
    public override Shared.Components.Register.RegisterHeader<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>? RegisterHeader { get; set; }
#endif


#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // repeat: the build takes these members from RegisterDeliveryNoteViewModel.cs
    private CommonParamModel CommonParameters{ get; }
#endif


    /// <summary>
    /// Adds the selected voucher request
    /// </summary>
    /// <param name="item">The item</param>
    /// <returns></returns>
    public override async Task AddSelectedVoucherRequest(ItemDto? item)
    {
        await PosDialogService.GetAddVoucherDialog<DeliveryNoteItemDto>(new DocumentVoucherAddModel<DeliveryNoteItemDto>()
        {
            Item = item == null ? new ItemDto() : new ItemDto()
            {
                Id = item.Id,
                VoucherType = item.VoucherType,
                Group = item.Group,
                Price = item.Price,
                Name = item.Name,
                Name2 = item.Name2,
                MeasurementUnit = item.MeasurementUnit,
                VATRateId = item.VATRateId
            },
            // Filter out used vouchers
            Items = Document.Items.Where(w => w.Id != (item?.Id ?? string.Empty)).ToList(),
        }, false
        ,
        EventCallback.Factory.Create<List<ItemDto>>(this, async (vouchers) =>
        {
            foreach (var voucher in vouchers)
            {
                await AddDeliveryNoteItem(voucher);
            }
        })
        );

        await (UpdateDraftDocument(Document).ConfigureAwait(false));
    }


    /// <summary>
    /// Uses the voucher request using the specified item
    /// </summary>
    /// <param name="item">The item</param>
    /// <returns>A task</returns>
    public override async Task UseVoucherRequest(ItemDto? item)
    {
        if (!Document.Items.Where(w => w.VoucherType != VoucherType.None
        && w.Price > 0)
            .Any() )
        {

            // Prepare the voucher details
            await PosDialogService.GetAddVoucherDialog<DeliveryNoteItemDto>(new DocumentVoucherAddModel<DeliveryNoteItemDto>()
            {
                Item = item ?? new ItemDto(),
                // Filter out used vouchers
                Items = Document.Items.Where(w => w.Id != (item?.Id ?? string.Empty)).ToList(),
                UsageMode = true
            }, false
            , EventCallback.Factory.Create<List<ItemDto>>(this, async (vouchers) =>
            {
                var multiplier = - 1;
                foreach (var voucher in vouchers)
                {
                    voucher.Price = voucher.Price * multiplier;
                    await AddDeliveryNoteItem(voucher);
                }
            })
            );
        }
        else
        {
            await PosDialogService.GetVoucherUsePrompt();
        }
        await (UpdateDraftDocument(Document).ConfigureAwait(false));
    }

    public override async Task<bool> OnLegalPersonChanged(LegalPersonSearchDto LegalPerson)
    {
        // Copy legal person data to document
        Document.LegalPerson = Document.ToLegalPersonDto();

        // Delete voucher items when the customer has changed
        foreach (var voucherItem in Document.Items.Where(w => w.Type == "V").ToList())
        {
            await RemoveItem((RegisterDeliveryNoteItem)voucherItem);
        }

        await (UpdateDraftDocument(Document).ConfigureAwait(false));
        return true;
    }


    public override RangeObservableCollection<RegisterDeliveryNoteItem> GetDocumentItems()
    {
        var items = new List<RegisterDeliveryNoteItem>();


        if ((RegisterStateViewModel.RegisterState == RegisterInvoiceState.InitiatCompoundItem
            || RegisterStateViewModel.IsCompoundEdit)
            && CompoundItem != null)
        {
            foreach (var item in CompoundItem.SubItems)
            {
                if (item is RegisterDeliveryNoteItem deliveryNoteItem)
                {
                    items.Add(deliveryNoteItem);
                }
                else if (item is DeliveryNoteItemDto deliveryNoteItemDto)
                {
                    items.Add(Mapper.Map<RegisterDeliveryNoteItem>(deliveryNoteItemDto));
                }
            }
        }
        else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.DocumentFinish
            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.TechOperation
            || RegisterStateViewModel.RegisterState == RegisterInvoiceState.Start)
        {
            foreach (var item in Document?.Items ?? new List<DeliveryNoteItemDto>()!)
            {
                if (item is RegisterDeliveryNoteItem deliveryNoteItem)
                {
                    items.Add(deliveryNoteItem);
                }
                else if (item is DeliveryNoteItemDto deliveryNoteItemDto)
                {
                    items.Add(Mapper.Map<RegisterDeliveryNoteItem>(deliveryNoteItemDto));
                }
            }
        }
        else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.DocumentItemDiscount)
        {
            foreach (var item in Document?.Items ?? new List<DeliveryNoteItemDto>()!)
            {
                if (item is RegisterDeliveryNoteItem deliveryNoteItem)
                {
                    items.Add(deliveryNoteItem);
                }
            }
        }

        DisplayedDocumentItems.ReplaceRange(items);
        return DisplayedDocumentItems;
    }



    /// <summary>
    /// This method handles changing item quantity
    /// </summary>
    /// <param name="item">The delivery note item</param>
    /// <param name="delta">The quantity change</param>
    public override async Task ChangeQuantity(RegisterDeliveryNoteItem item, decimal delta)
    {
        //Do not edit quantities connected documents types 4 if setting turned on.
        if ((item.ConnectedDocumentType ?? ItemCopyDocumentType.None) == ItemCopyDocumentType.WorkOrder
            && CommonParameters.PreventEditingWorkOrders)
        {
            await DialogService.ShowMessageBox(
            Loc.GetInvoicesWorkOrderNoNumber(),
            Loc.GetInvoicesChangeWorkOrder(),
            "OK");
        }
        else
        {
            var currentQuantity = item.Quantity ?? 0;

            if ((currentQuantity + delta) > MaxQuantity)
            {
                await DialogService.ShowMessageBox(
                Loc.GetExceptionQuantityError(),
                    Loc.GetExceptionQuantityErrorMessage(MaxQuantity), 
                    "OK");
            }
            else
            {
                //Use actual quantity from subitem when editing invoice as compound item
                if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
                {
                    var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

                    if (subItem != null)
                    {
                        subItem.Quantity = subItem.Quantity + delta;
                        item.Quantity = subItem.Quantity ?? 0;

                        DeliveryNoteCalculationService.CalculateDocumentItem(subItem, Document.CalculateFromVAT,ParameterLoader.CompoundItemMode);
                    }
                 
                }
                else
                {
                    item.Quantity = (item.Quantity) + delta;
                }

                //Change item total price
                DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT,ParameterLoader.CompoundItemMode);

                var subItemQuantities = item.SubItems.Select(s => s.Quantity).ToList();

                foreach (var subItem in item.SubItems)
                {
                    //Calculate subitems quantities when changing item quantity
                    decimal calc = currentQuantity != 0 ? ((subItem.Quantity ?? 0) / currentQuantity) : 0;

                    subItem.Quantity = subItem.Quantity + (delta * calc);
                    DeliveryNoteCalculationService.CalculateDocumentItem(subItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                }


                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    var command = new UpdateDeliveryNoteItemCommand()
                    {
                        DeliveryNoteItem = item
                    };

                    var result = await Mediator.Send(command);

                    if (result == null || !result.Succeeded || result.Data == null)
                    {
                        item.Quantity = (item.Quantity) - delta;
                        //Change item total price
                        DeliveryNoteCalculationService.CalculateDocumentItem(item, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);

                        foreach (var (restoredSubItem, quantity) in item.SubItems.Zip(subItemQuantities))
                        {
                            restoredSubItem.Quantity = quantity;
                            DeliveryNoteCalculationService.CalculateDocumentItem(restoredSubItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                        }

                        if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
                        {
                            var compoundSubItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

                            if (compoundSubItem != null)
                            {
                                compoundSubItem.Quantity = item.Quantity;
                                DeliveryNoteCalculationService.CalculateDocumentItem(compoundSubItem, Document.CalculateFromVAT, ParameterLoader.CompoundItemMode);
                            }
                        }

                        throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotChangeItemQuantitiy());
                    }

                    var dto = Document.Items.FirstOrDefault(f => f.Id.Equals(item.Id));

                    if (dto != null)
                        dto.CopyPropertiesFrom(item);

                }

                //Check item inventory
                await CheckItemInventory(item);


                if (item.QuantityWarned == false
                   && item.Quantity > 0)
                {
                    if (item.QuantityOk == ItemInventoryCheck.Prevent)
                    {
                        await DialogService.ShowMessageBox(
                           Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                           new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemPrevent("(" + item.ItemCode + ")" + item.Name, ((decimal)item.Quantity).ToString($"n{CommonParameters.QuantityNumberOfDecimals}"), (item.Inventory ?? 0).ToString($"n{CommonParameters.QuantityNumberOfDecimals}"))),
                           "OK",
                           null,
                           null,
                           new Action<SDialogButton>(o => { o.PreventSubmit = true; }),
                           new Action<SDialogButton>(o => { o.Submit = true; o.PreventSubmit = false; }),
                           null,
                           null,
                           new Action<SDialogOptions>(o => { o.EnterConfirms = true; })
                           );

                        item.QuantityWarned = true;
                    }
                    else if (item.QuantityOk == ItemInventoryCheck.Warn)
                    {
                        await DialogService.ShowMessageBox(
                           Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                           new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemWarn("(" + item.ItemCode + ")" + item.Name, ((decimal)item.Quantity).ToString($"n{CommonParameters.QuantityNumberOfDecimals}"), (item.Inventory ?? 0).ToString($"n{CommonParameters.QuantityNumberOfDecimals}"))),
                           "OK",
                           null,
                           null,
                           new Action<SDialogButton>(o => { o.PreventSubmit = true; }),
                           new Action<SDialogButton>(o => { o.Submit = true; o.PreventSubmit = false; }),
                           null,
                           null,
                           new Action<SDialogOptions>(o => { o.EnterConfirms = true; })
                           );

                        item.QuantityWarned = true;
                    }
                }


                // Recalculate the document
                if (!await RecalculateAllDeliveryNoteItems())
                {
                    OnDocumentItemChanged?.Invoke(item, this);

                    await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
                }
            }
        }

        await (UpdateDraftDocument(Document).ConfigureAwait(false));
    }


    public override async Task SetSerialNumber(RegisterDeliveryNoteItem deliveryNoteItem, bool UpdateItem=false)
    {
        // Check if can have serial number
        if (deliveryNoteItem.Quantity != 1
            && deliveryNoteItem.Quantity != -1)
        {
            await DialogService.ShowMessageBox(
                    Loc.GetSerialNumberErrorTitle(),
                    Loc.GetSerialNumberQuantityError(),
                    "OK");
        }
        else
        {
            // Get the item
            var item = CodeTableCacheService.Items.FirstOrDefault(f => f.Id.Equals(deliveryNoteItem.ItemCode));

            if (item != null)
            {
                // Show the dialog for getting the number
                var (isSuccessful, newSerialNumber) = await PosDialogService.GetSerialNumberDialog(
                    item,
                    CommonParameters.SerialNumberControl,
                    deliveryNoteItem.SerialNumber);

                if (isSuccessful)
                {
                    deliveryNoteItem.SerialNumber = newSerialNumber;


                    if (UpdateItem && !RegisterStateViewModel.IsTechnicalCorrection)
                    {
                        await SaveChangedItem(deliveryNoteItem);
                    }
                  
                }
            }
        }
    }

    /// <summary>
    /// Stores an item whose serial or batch number changed; on failure the item change is raised instead.
    /// </summary>
    private async Task SaveChangedItem(RegisterDeliveryNoteItem deliveryNoteItem)
    {
        var command = new UpdateDeliveryNoteItemCommand()
        {
            DeliveryNoteItem = deliveryNoteItem
        };

        var result = await Mediator.Send(command);

        if (result == null || !result.Succeeded || result.Data == null)
        {
            OnDocumentItemChanged?.Invoke(deliveryNoteItem, this);
        }
        else
        {
            var dto = Document.Items.FirstOrDefault(f => f.Id.Equals(deliveryNoteItem.Id));

            if (dto != null)
                dto.CopyPropertiesFrom(deliveryNoteItem);
        }
    }

    public override async Task SetBatchNumber(RegisterDeliveryNoteItem deliveryNoteItem, bool UpdateItem = false)
    {
        var item = CodeTableCacheService.Items.FirstOrDefault(f => f.Id.Equals(deliveryNoteItem.ItemCode));

        if (item != null)
        {
            var (isSuccessful, newBatchNumber) = await PosDialogService.GetBatchNumberDialog(item, deliveryNoteItem.BatchNumberMode, deliveryNoteItem.BatchNumber);

            if (isSuccessful)
            {
                deliveryNoteItem.BatchNumber = newBatchNumber;

                if (UpdateItem && !RegisterStateViewModel.IsTechnicalCorrection)
                {
                    await SaveChangedItem(deliveryNoteItem);
                }
            }
        }
    }

    public override async Task ShowVoucherEditDialog(RegisterDeliveryNoteItem item)
    {
        // A negative price opens the dialog in usage mode; the edited line is left out of the list.
        await PosDialogService.GetAddVoucherDialog<DeliveryNoteItemDto>(new DocumentVoucherAddModel<DeliveryNoteItemDto>()
        {
            Item = Mapper.Map<ItemDto>(item) ?? new ItemDto(),
            Items = Document.Items.Where(w => w.Id != item.Id).ToList(),
            UsageMode = (item.Price ?? 0) < 0
        }, true
        , EventCallback.Factory.Create<List<ItemDto>>(this, async (vouchers) =>
        {
            foreach (var voucher in vouchers)
            {
                if (voucher.Id == item.ItemCode)
                {
                    item.SerialNumber = voucher.SerialNumber;
                    await UpdateItem(item, item);
                }
            }
        }), false);

        await (UpdateDraftDocument(Document).ConfigureAwait(false));
    }
}
