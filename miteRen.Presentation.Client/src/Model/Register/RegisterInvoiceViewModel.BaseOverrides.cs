using AutoMapper;
using DevExpress.XtraPrinting;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Logger;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Email;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Email;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.Register.Invoice;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Telerik.DataSource;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
         IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        public override async Task SetQuantity(RegisterInvoiceItem item, decimal quantity, bool refreshItems = false)
        {
            if (!string.IsNullOrEmpty(item.SerialNumber) && quantity != 1 && quantity != -1)
            {
                await DialogService.ShowMessageBox(Loc.GetSerialNumberErrorTitle(), Loc.GetSerialNumberQuantityError(), "OK");
            }
            else if (item.ConnectedDocumentType == ItemCopyDocumentType.ConsignmentNote)
            {
                await DialogService.ShowMessageBox(Loc.GetInvoicesConsignmentNote(), Loc.GetInvoicesChangeConsignmentNote(), "OK");
            }
            else if (quantity > Convert.ToDecimal(MaxQuantity))
            {
                await DialogService.ShowMessageBox(Loc.GetExceptionQuantityError(), Loc.GetExceptionQuantityErrorMessage(MaxQuantity), "OK");
            }
            else
            {
                decimal? oldQuantity = item.Quantity;

                if (RegisterStateViewModel.IsCompoundEdit && CompoundItem is not null)
                {
                    InvoiceItemDto? subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

                    if (subItem is not null)
                    {
                        subItem.Quantity = quantity;
                        item.Quantity = subItem.Quantity ?? 0;

                        InvoiceCalculationService.CalculateDocumentItem(subItem, calculateFromVAT: true,
                            CompoundMode: ParameterLoader.CompoundItemMode);
                    }
                }
                else
                {
                    item.Quantity = quantity;
                }

                InvoiceCalculationService.CalculateDocumentItem(item, calculateFromVAT: true, CompoundMode: ParameterLoader.CompoundItemMode);

                if (!RegisterStateViewModel.IsTechnicalCorrection)
                {
                    UpdateInvoiceItemCommand command = new()
                    {
                        InvoiceItemDto = item
                    };

                    Result<bool> result = await Mediator.Send(command);

                    if (result is null || !result.Succeeded || !result.Data)
                    {
                        item.Quantity = oldQuantity;

                        InvoiceCalculationService.CalculateDocumentItem(item, calculateFromVAT: true, CompoundMode: ParameterLoader.CompoundItemMode);

                        throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateItemQuantitiy());
                    }
                }

                if (refreshItems)
                {
                    //Update
                    InvoiceItemDto invoiceDocumentTmp = Document.Items.FirstOrDefault(w => w.Id == item.Id);

                    if (invoiceDocumentTmp is not null)
                    {
                        invoiceDocumentTmp.Quantity = item.Quantity;
                        InvoiceCalculationService.CalculateDocumentItem(invoiceDocumentTmp, calculateFromVAT: true,
                            CompoundMode: ParameterLoader.CompoundItemMode);
                    }
                }

                //Check Inventory
                await CheckItemInventory(item);

                //alert on overstock
                if (!item.QuantityWarned && (item.Quantity ?? 0m) > 0m)
                {
                    if (item.QuantityOk == ItemInventoryCheck.Prevent)
                    {
                        await DialogProxyService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                            new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemPrevent(
                                $"({item.ItemCode}){item.Name}", (item.Quantity ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"),
                                (item.Inventory ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"))), "OK", null, null,
                                btn => {
                                    btn.PreventSubmit = true;
                                },
                                btn => {
                                    btn.Submit = true;
                                    btn.PreventSubmit = false;
                                }, null, null,
                                opts => {
                                    opts.EnterConfirms = true;
                                });

                            item.QuantityWarned = true;
                    }
                    else if (item.QuantityOk == ItemInventoryCheck.Warn)
                    {
                        await DialogProxyService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(),
                            new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemWarn(
                                $"({item.ItemCode}){item.Name}", (item.Quantity ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"),
                                (item.Inventory ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"))), "OK", null, null,
                                btn => {
                                    btn.PreventSubmit = true;
                                },
                                btn => {
                                    btn.Submit = true;
                                    btn.PreventSubmit = false;
                                }, null, null,
                                opts =>
                                {
                                    opts.EnterConfirms = true;
                                });

                            item.QuantityWarned = true;
                    }
                }
                await InvoiceRecalculationService.RequestRecalculation(token => RecalculateAllInvoiceItems(Document, token));

                OnDocumentItemChanged?.Invoke(item, this);
            }

            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }

        public override Task RemoveItem(RegisterInvoiceItem item) 
            => RemoveItem(item, null);

        /// <summary>
        /// Removes the line through HandleItemDelete; true when it has left the invoice. With
        /// runAfterRemoval, afterRemoval runs once it has.
        /// </summary>
        private async Task<bool> RemoveItem(RegisterInvoiceItem item, bool runAfterRemoval, Func<Task> afterRemoval, Func<Task>? onRemovalConfirmed)
        {
            await HandleItemDelete(item, onRemovalConfirmed);
            bool removed = !Document.Items.Any(x => x.Id == item.Id);
            if (removed && runAfterRemoval)
                await afterRemoval();
            return removed;
        }

        public override async Task RemoveItem(RegisterInvoiceItem item, Func<Task>? onRemovalConfirmed)
        {
            bool hasRemoved = await RemoveItem(item, true, () =>
            {
                //Check Inventory
                return CheckItemInventory(item);
            }, onRemovalConfirmed);

            if (hasRemoved)
            {
                await InvoiceRecalculationService.RequestRecalculation(token => RecalculateAllInvoiceItems(Document, token));

                OnDocumentItemChanged?.Invoke(item, this);
            }

            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }

        public override async Task<bool> UpdateLegalPerson(LegalPersonInfoDto LegalPerson, LegalPersonSelectionType legalPersonSelectionType)
        {
            UpdateInvoiceLegalPersonCommand command = new()
            {
                Id = Document.Id,
                IsTemporaryPersonId = (int)legalPersonSelectionType,
                Person = LegalPerson
            };

            Result<bool> result = await Mediator.Send(command);

            if (result is null || !result.Succeeded || !result.Data)
            {
                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateLegalPerson());
            }

            await UpdateDraftDocument(Document).ConfigureAwait(false);

            return true;
        }

        public async Task ChangeInvoice(InvoiceDto invoice)
        {
            InitializeFromDto(invoice, voidingInvoice: false);

            if (CodeTableCacheService.CashiersMap.TryGetValue(Document.CashierId, out CashierDto? name))
            {
                HeaderViewModel.CashierName = name?.Name ?? string.Empty;
            }
            HeaderViewModel.IssuedFURSNumber = invoice.GetFURSNumber(Country) ?? "";

            HeaderViewModel.SetDocument(Mapper.Map<RegisterInvoice>(invoice));

            if (RegisterHeader is not null)
            {
                await RegisterHeader.Refresh();
            }

            await (ItemsContainer?.RefreshDrafts() ?? Task.CompletedTask);
        }

        public override bool HasItems()
        {
            return Document.Items.Count > 0;
        }

        public List<RegisterInvoiceItem> GetDraftDocumentItems(RegisterInvoice document)
        {
            return Mapper.Map<List<RegisterInvoiceItem>>(document.Items);
        }


#if INVOICE_VM_OTHER_MODEL // written against another model (ScannerResult.ScannerVariables, GeneratedWebDatabase, ItemWithStockDto, GetDynamicQuery): none stands in this program; the build scans through ExecuteScannerQuery in .Scanner
        public override async Task ExecuteScannerQuery(ScannerResult scannerResult, string ShortcutKeyValue)
        {
            StringBuilder sql = new();
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            await ScannerVariableExecution(scannerResult, ShortcutKeyValue);

            foreach (ScannerVariable scannerVariable in scannerResult.ScannerVariables
                .Where(f => f.ResponseParameterType == (int)ResponseParameterType.DocumentHeader)
            )
            {
                if (scannerVariable.ColumnType == (int)ScannerVariableColumnType.ColumnBased)
                {
                    sql.Append($"UPDATE {GeneratedWebDatabase.tableInvoice} SET {scannerVariable.ResponseParameterValue} = \"{scannerVariable.DocumentParameterValue?.Replace("\"", "\"\"")}\";");
                }
                else if (scannerVariable.ColumnType == (int)ScannerVariableColumnType.ParameterBased)
                {
                    sql.Append($"UPDATE {GeneratedWebDatabase.tableInvoice} SET {scannerVariable.ResponseParameterValue} = \"{scannerVariable.DocumentParameterValue?.Replace("\"", "\"\"")}\";");
                }
                else if (scannerVariable.ColumnType == (int)ScannerVariableColumnType.ComboBoxField)
                {
                    string val = Regex.IsMatch(scannerVariable.DocumentParameterValue, @"\s")
                        ? string.Concat(scannerVariable.DocumentParameterValue.Where(f => !char.IsWhiteSpace(f)))
                        : scannerVariable.DocumentParameterValue;

                    Dictionary<string, string> codeListValues = scannerVariable.Tag as Dictionary<string, string>;
                    string matchedItemValue = scannerVariable.DocumentParameterValue;

                    if (codeListValues is not null)
                    {
                        bool isEqualConent = codeListValues.Keys.Any(f => string.Equals(f, val));

                        if (!isEqualConent)
                        {
                            KeyValuePair<string, string>? match = codeListValues.FirstOrDefault(f => f.Key.Contains(val));
                            matchedItemValue = match?.Value ?? scannerVariable.DefaultCodeListValue;
                        }
                        else
                        {
                            matchedItemValue = codeListValues[val];
                        }
                    }

                    sql.Append($"UPDATE {GeneratedWebDatabase.tableInvoice} SET {scannerVariable.ResponseParameterValue} = \"{matchedItemValue?.Replace("\"", "\"\"")}\";");
                }
                else
                {
                    parameters.Add(scannerVariable.ResponseParameterValue?.Replace("@", ""), scannerVariable.DocumentParameterValue);
                }
            }

            Result<Dictionary<string, object>> recordCount = await Mediator.Send(new GetRecordCountQuery
            {
                Query = sql.ToString()
            });

            if (recordCount.Succeeded)
            {
                int rowsAffectedCount = Convert.ToInt32(recordCount.Data.FirstOrDefault().Value);

                if (rowsAffectedCount == 0)
                {
                    Result<IEnumerable<dynamic>> headerResult = await Mediator.Send(new GetDynamicQuery
                    {
                        Query = sql.ToString(),
                        Parameters = parameters
                    });

                    if (headerResult is null || !headerResult.Succeeded || !headerResult.Data.Any())
                    {
                        return;
                    }
                }
            }

            //Process the item section

            IEnumerable<ItemWithStockDto> items = await scannerQuery(scannerResult, parameters);

            items = Mapper.Map<List<ItemWithStockDto>>(items);

            //Create an invoice item

            foreach (ItemWithStockDto item in items.Where(f => f.AssociatedTax > 0))
            {
                decimal quantity = 1;
                decimal price = item.SalePrice.GetValueOrDefault();
                decimal priceWithoutDiscount = price;

                Dictionary<string, string> response = GetResponseParameters(item);

                Dictionary<string, string> itemRespParams = await ScannerItemVariableExecution(scannerResult, response);

                foreach (KeyValuePair<string, string> itemKeyVal in itemRespParams.Where(f => !response.ContainsKey(f.Key)))
                {
                    response.Add(itemKeyVal.Key, itemKeyVal.Value);
                }

                foreach (KeyValuePair<string, string> itemKeyVal in itemRespParams.Where(f => response.ContainsKey(f.Key)))
                {
                    response[itemKeyVal.Key] = itemKeyVal.Value;
                }


                bool isDeposit = Convert.ToBoolean(item.IsDeposit ?? 0) && ItemHelper.DepositItemTypeShortcutKeys.Contains(ShortcutKeyValue);

                if (!isDeposit)
                {
                    if (response.ContainsKey("COLUMN") && !decimal.TryParse(response["COLUMN"], out _))
                    {
                        break;
                    }
                    else if (response.ContainsKey("PARAGON"))
                    {
                        if (decimal.TryParse(response["PARAGON"], out decimal quant))
                        {
                            quantity = quant;
                        }
                        else break;
                    }
                    else if (response.ContainsKey("ARTIKEL-PARAGON") && !string.IsNullOrWhiteSpace(response["ARTIKEL-PARAGON"]))
                    {
                        ItemWithStockDto itemParagon = items.FirstOrDefault(f => f.X4Code == response["ARTIKEL-PARAGON"]);

                        if (itemParagon is not null)
                        {
                            // Without a COLUMN the default quantity stays.
                            if (decimal.TryParse(response.GetValueOrDefault("COLUMN"), out decimal quant))
                            {
                                quantity = quant;
                            }
                            else if (response.ContainsKey("COLUMN")) break;
                        }
                        else break;
                    }
                    else if (response.ContainsKey("PARAGON-EK-PLUS") && !string.IsNullOrWhiteSpace(response["PARAGON-EK-PLUS"]) &&
                             response.ContainsKey("ARTIKEL-EK-PLUS"))
                    {
                        ItemWithStockDto itemParagon = items.FirstOrDefault(f => f.X4Code == response["ARTIKEL-EK-PLUS"]);

                        if (itemParagon is not null)
                        {
                            if (decimal.TryParse(response["PARAGON-EK-PLUS"], out decimal quant))
                            {
                                quantity = quant;
                            }
                            else break;
                        }
                        else break;
                    }
                }
                else
                {
                    quantity = 1;
                }

                if (response.ContainsKey("CENA") && decimal.TryParse(response["CENA"], out decimal prc))
                {
                    price = prc;
                }

                if (response.ContainsKey("CENA-BREZ-POPUSTA") && decimal.TryParse(response["CENA-BREZ-POPUSTA"], out prc))
                {
                    priceWithoutDiscount = prc;
                }

                string serialNumber = null;
                if (response.ContainsKey("SERIAL-NUMBER"))
                {
                    serialNumber = response["SERIAL-NUMBER"];
                }


                await AddItem(
                  item,
                  quantity,
                  priceWithoutDiscount,
                  discount: priceWithoutDiscount != 0 ? (double)(((priceWithoutDiscount - price) / priceWithoutDiscount) * 100) : 0,
                  discountMode: Common.Enumerations.ItemDiscountType.Percentage,
                  priceMode: Common.Enumerations.ItemPriceType.WithTax,
                  taxIncluded: true,
                  marginCalc: MarginCalculation.WithoutTax,
                  inventory: item.Status != null ? item.Status.SoldInventory : 1,
                  minimalQuantity: 0,
                  warnedQuantity: false,
                  mass: (double)item.Mass,
                  serialNumber: serialNumber,
                  interestsRebate: item.InterestsRebate);

            }
        }
#endif

        public override async Task SetBatchNumber(RegisterInvoiceItem InvoiceItem, bool UpdateItem = false)
        {
            ItemDto item = CodeTableCacheService.Items.FirstOrDefault(f => f.Id.Equals(InvoiceItem.ItemCode));

            if (item is not null)
            {
                (bool? success, string? batchNumber) = await PosDialogService.GetBatchNumberDialog(item, InvoiceItem.BatchNumberMode, InvoiceItem.BatchNumber);

                if (success.Value)
                {
                    InvoiceItem.BatchNumber = batchNumber;

                    if (UpdateItem && !RegisterStateViewModel.IsTechnicalCorrection)
                    {
                        UpdateInvoiceItemCommand command = new()
                        {
                            InvoiceItemDto = InvoiceItem
                        };

                        Result<bool> result = await Mediator.Send(command);

                        if (result is null || !result.Succeeded || !result.Data)
                        {
                            OnDocumentItemChanged?.Invoke(InvoiceItem, this);
                        }
                    }
                }
            }
        }

        public async Task HandleInvoicePostPrinting(bool printed, InvoiceDto invoice, string errorReason, Func<InvoiceDto, Task> downloadPdf)
        {
            if (printed)
            {
                return;
            }

            if (!EmailService.HasEmailSet())
            {
                await downloadPdf(invoice);
                return;
            }

            SDialogResult? emailResult;

            if (ScreenLayoutService.Mode == ScreenMode.Portrait)
            {
                emailResult = await DialogProxyService.Show<EmailDialogContentPortrait>(Loc.GetExceptionPrintTitle(), param =>
                {
                    param.Add("Invoice", invoice);
                    param.Add("A4", false);
                    param.Add("SendInDialog", true);
                    param.Add("DisplayedText", new MarkupString(Loc.GetExceptionPrintCannotPrint() + "<br/>" + Loc.GetExceptionPrintSendEmail()));
                    param.Add("Country", Country);
                    param.Add("ExtraText", errorReason ?? string.Empty);
                },
                opt =>
                {
                    opt.FinalClass = "email-dialog-portrait-content";
                    opt.AddConfirmCancelButton(
                        confirm => confirm.Class = "email-dialog-portrait-button",
                        cancel => cancel.Class = "email-dialog-portrait-button",
                        false);
                });
            }
            else
            {
                emailResult = await DialogProxyService.Show<EmailDialogContent>(Loc.GetExceptionPrintTitle(), param =>
                {
                    if (invoice is not null)
                    {
                        param.Add("Invoice", invoice);
                        param.Add("A4", false);
                        param.Add("SendInDialog", true);
                        param.Add("DisplayedText", new MarkupString(Loc.GetExceptionPrintCannotPrint() + "<br/>" + Loc.GetExceptionPrintSendEmail()));
                        param.Add("Country", Country);
                        param.Add("ExtraText", errorReason ?? string.Empty);
                    }
                },
                opt =>
                {
                    opt.AddConfirmCancelButton(null, null, false);
                    opt.MinWidth = "750px";
                    opt.MaxWidth = "750px";
                    opt.MinHeight = "565px";
                });
            }

            if (emailResult is null || !emailResult.HasConfirmed || emailResult.Data is null)
            {
                await downloadPdf(invoice);
            }
        }

        public override async Task<bool> RecalculateAllItems(CancellationToken cancellationToken = default)
        {
            await InvoiceRecalculationService.RequestRecalculation(token => RecalculateAllInvoiceItems(Document, token));

            return true;
        }

        public override Dictionary<string, decimal> GetLastUsedInventory()
        {
            return LastFinishedDocument?.Items?
            .GroupBy(d => d.ItemCode)
            .ToDictionary(d => d.Key, d => d.Sum(i => i.Quantity ?? 0)) ?? new();
        }

        public Task<Result> UpdateSalesBookConnection(SalesBookDto salesBook)
        {
            return InvoiceService.UpdateSalesBookConnection(Document.Id, salesBook);
        }

        public override void OnAdvancesDisplayed()
        {
            if (Document.LegalPerson is not null)
            {
                Document.LegalPerson.HasDisplayedAdvances = true;
            }
        }
    }
}
