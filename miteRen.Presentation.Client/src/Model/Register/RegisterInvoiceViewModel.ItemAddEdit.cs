using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Application.Client.Features.Document.Services;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
#if INVOICE_VM_OTHER_MODEL // written against another view model (document, Items, RegisterItem, ScaleCalculator, SetDialogParameters, DialogProxyService.ShowDialogAsync, base EditItem/AfterAddingItem): none stands in this program
        public async void AddInvoiceItem(AdvanceDto advance)
        {
            ItemDto item = Items.FirstOrDefault(w => w.Id == advance.ItemCode);

            if (item == null)
            {
                await OpenItemListOnAdvanceAdding(advance);
            }
            else
            {
                // An advance is matched by its internal number and year together. If a line for it
                // already exists, that line is passed on instead of a second line being added.
                var itemDto = document.Items.FirstOrDefault(w => w.AdvanceNumber == advance.InternalNumber &&
                                                                w.AdvanceYear == advance.Year);
                if (itemDto != null)
                    await AddInvoiceItem(item, null, null, false, itemDto, true, false);
                else
                {
                    // The advance's item was found in Items but has no line yet, so a new line is
                    // built from the advance and appended.
                    var newItem = await RegisterItem.CreateFromAdvance(item, advance: advance, mapper: Mapper, scaleProvider: ScaleProvider, currentPosDevice: CurrentPosDevice, commonParameters: CommonParameters);
                    document.Items.Add(newItem);
                }

                // Totals are recalculated after either path so that merged or appended lines are
                // reflected before the UI refreshes.
                await RecalculateAllInvoiceItems();
                await InvokeAsync(StateHasChanged);
            }

        }

        private async Task OpenItemListOnAdvanceAdding(AdvanceDto advance)
        {
            ItemDto item = Items.FirstOrDefault(w => w.Id == advance.ItemCode);

            var dialogViewModel = await DialogProxyService.ShowDialogAsync<DocumentVoucherAddModel<InvoiceItemDto>, SEmptyDialogResult>(
            settings =>
            {
                settings.Size = DialogSize.High;
            }).ToTaskChecked();

            List<ItemDto> vouchers;

            vouchers = await dialogViewModel.SelectVouchers(true, advanceItemCode: advance.ItemCode);


            // Zero-priced vouchers are kept only when AllowItemsWithValue0 is explicitly true. A
            // missing CommonParameters counts as not allowed. A null price counts as zero.
            if (vouchers.Any(f => f.Price.GetValueOrDefault() == 0m) && ParameterLoader.CommonParameters?.AllowItemsWithValue0 != true)
            {
                await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                      Loc.GetInvoicesInvoiceVoucherPriceZeroError(), "OK");
                // After the error message, only vouchers with a non-zero price continue to be
                // added.
                vouchers = vouchers.Where(f => f.Price.GetValueOrDefault() != 0m).ToList();
            }

            foreach (var voucher in vouchers)
            {
                await AddInvoiceItem(voucher, null, null, false, null, false, false);
            }

            // The picker is refilled with every document line except those holding the advance's
            // item. When that item is not in Items, lines are compared against an empty Id.
            dialogViewModel.Items = Document.Items.Where(w => w.Id != (item?.Id ?? string.Empty)).ToList();
        }

        #region Edit

        protected override async Task EditItem(RegisterInvoiceItem item, int? discountCount = 1, bool itemPriceEditable = false)
        {
            // Copies the price-list, price-source and discount fields chosen in the dialog back
            // onto the edited line, then recalculates. It returns the edited line, not the
            // dialog's copy.
            Func<RegisterInvoiceItem, RegisterInvoiceItem> onPriceSegmentChanged = changedItem =>
            {
                item.ForcedPriceList = changedItem.ForcedPriceList;
                item.ItemPriceSource = changedItem.ItemPriceSource;
                item.DiscountInAmount = changedItem.DiscountInAmount;
                item.DiscountPercent = changedItem.DiscountPercent;
                item.DiscountPercent2 = changedItem.DiscountPercent2;
                item.DiscountPercentHead = changedItem.DiscountPercentHead;
                RecalculateAllInvoiceItems();
                return item;
            };

            // Declared before assignment so the Submit callback below can capture it. The callback
            // only acts on the dialog once SetDialogParameters has returned it.
            ISDialogReference dialog = null;

            dialog = await SetDialogParameters((p) =>
            {
                p.Size = DialogSize.MediumHigh;
            }, parameters =>
            {
                parameters.Add("MaxQuantity", 100000);
                parameters.Add("IsPriceEditable", itemPriceEditable);
                if (item != null)
                {
                    parameters.Add("Item", item);
                    parameters.Add("OnSerialClicked", EventCallback.Factory.Create(this, () => SetSerialNumber(item, true)));
                    parameters.Add("OnBatchClicked", EventCallback.Factory.Create(this, () => SetBatchNumber(item, true)));
                }
                parameters.Add("ItemCheck", (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded);
                parameters.Add("PreventEditingWorkOrders", CommonParameters.PreventEditingWorkOrders);
                parameters.Add("PriceSegments", CodeTableCacheService.PriceSegments);
                parameters.Add("DefaultPriceSegment", this.CurrentPosDevice.DefaultPriceSegment);
                parameters.Add("AllowItemPriceSelection", CommonParameters.AllowItemPriceSelection);
                parameters.Add("OnPriceSegmentChanged", onPriceSegmentChanged);
                parameters.Add("ParameterLoader", ParameterLoader);
                if (Document.LegalPerson != null)
                    parameters.Add("LegalPerson", Document.LegalPerson);
                parameters.Add("Currency", Currency);
                parameters.Add("DiscountCount", 1);
                // Discounts are editable unless the permission is explicitly true. Missing
                // permissions leave editing on.
                parameters.Add("DisableDiscountEditing", ParameterLoader.Permissions?.ForbidDiscountOnInvoiceItem == true);
                parameters.Add("VATRates", CodeTableCacheService.VatItems.Values.ToList());
                // Lines copied from an issue pickup open read-only.
                parameters.Add("IsReadOnly", item?.ConnectedDocumentType == ItemCopyDocumentType.IssuePickup);
                // Serial entry is hidden for PerStock serial mode and whenever the serial numbers
                // module is off. With no item, only the module setting decides.
                parameters.Add("IsSerialNumberVisible", (item == null || item.SerialNumberMode != SerialNumberMode.PerStock) && CommonParameters.SerialNumbersModule);
                // Batch entry is hidden for NoControll batch mode and whenever batches are
                // disabled.
                parameters.Add("IsBatchNumberVisible", (item == null || item.BatchNumberMode != BatchNumberMode.NoControll) && CommonParameters.EnableBatch);
                parameters.Add("Submit", EventCallback.Factory.Create(this, async () =>
                {
                    // Submit may fire before the dialog reference is assigned, so nothing runs
                    // until both the reference and its instance exist.
                    if (dialog != null && dialog.DialogInstance != null)
                    {
                        await dialog.DialogInstance.ExecuteSubmitButton();
                    }
                }));
            });
        }

        #endregion

        protected override async Task AfterAddingItem(RegisterInvoiceItem newItem, ItemDto item)
        {
            // A null quantity on the new line counts as 0.
            var quantity = newItem.Quantity.GetValueOrDefault();

            var discountsGroup = item.DiscountGroup;

            // A line counts as the same entry only when item code, discount percent and item price
            // all match. Otherwise the addition becomes a new line.
            var prevItems = Document.Items.Where(f => f.ItemCode == item.Id && f.DiscountPercent == item.DiscountPercent && f.ItemPrice == item.Price).ToList();

            if (prevItems.Count > 0)
            {
                foreach (var prevItem in prevItems)
                {
                    quantity = quantity + prevItem.Quantity.GetValueOrDefault();
                    // Stock is validated against the line before its quantity is overwritten.
                    await ValidateAddedItemQuantity(prevItem, item.Inventory);
                    prevItem.Quantity = quantity;
                    prevItem.Price = newItem.Price;
                    prevItem.ItemPrice = newItem.ItemPrice;
                    // A null discount group is treated as 0.
                    prevItem.Discount = ScaleCalculator.CalculateMarketValue((prevItem.Quantity.GetValueOrDefault()), (discountsGroup ?? 0));
                    prevItem.RebateAmount = prevItem.Discount;
                    // Total is quantity times price, for example 3 × 2.50 = 7.50.
                    prevItem.TotalAmount = prevItem.Quantity.GetValueOrDefault() * prevItem.Price.GetValueOrDefault();

                    newItem = null;
                    break;
                }

                await RecalculateAllInvoiceItems(true);
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                await CheckItemInventory(newItem, CancellationToken.None);

                // With Prevent, confirming the message keeps it open and only cancel closes it.
                // Enter confirms.
                if (newItem.QuantityOk == ItemInventoryCheck.Prevent)
                {
                    await DialogProxyService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemPrevent($"({newItem.ItemCode}){newItem.Name}", newItem.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}"), newItem.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}"))), "OK", onButtonSubmit: o =>
                      {
                          o.PreventSubmit = true;
                      }, onButtonCancel: o =>
                      {
                          o.Submit = true;
                          o.PreventSubmit = false;
                      },
                      onDialog: opt =>
                      {
                          opt.EnterConfirms = true;
                      });
                    // Marking the line as warned stops the Warn message from showing again for it.
                    newItem.QuantityWarned = true;
                }
                else if (newItem.QuantityOk == ItemInventoryCheck.Warn && !newItem.QuantityWarned)
                {
                    await DialogProxyService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemWarn($"({newItem.ItemCode}){newItem.Name}", newItem.Quantity.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}"), newItem.Inventory.GetValueOrDefault().ToString($"n{CommonParameters.QuantityNumberOfDecimals}"))), "OK", onDialog: opt =>
                    {
                        opt.EnterConfirms = true;
                    });
                    newItem.QuantityWarned = true;
                }

                // A Prevent result never reaches the document. Other lines go in at index 0, so
                // the newest line is listed first.
                if (newItem.QuantityOk != ItemInventoryCheck.Prevent)
                    document.Items.Insert(0, newItem);
            }
        }
#endif
    }
}
