/*
 * Edits invoice lines on the register and keeps the draft in step. The discount and price edit
 * applies the values to the line, recalculates it, and sends the change to the server unless a
 * technical correction is in progress. It then refreshes the header, the issue button and
 * navigation, and finally saves the draft. The item dialog works from a serialized copy of the
 * line so that cancelling can restore it. On confirm, it routes the result through UpdateItem,
 * which sends the same update command before copying the values into the line.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Localization.Shared;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Shared.Components.Register;
using System.Text;
using System.Text.Json;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        public async Task EditInvoiceItemAndRefreshDocument(RegisterInvoiceItem item, decimal discount, decimal price)
        {
            // Keep the old values so that a rejected update can put the line back as it was.
            var discount0 = item.DiscountPercent;
            var price0 = item.Price;
            item.DiscountPercent = discount;
            item.Price = price;
            // Recalculate before sending so that the command carries the totals derived from the
            // new discount and price.
            InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                var command = new UpdateInvoiceItemCommand { InvoiceItemDto = item };
                var r = await Mediator.Send(command);
                // A null result, a failed result and a Data of false all count as rejection. The
                // line is restored and recalculated, so the screen does not show values the server
                // refused.
                if (r is null || !r.Succeeded || r.Data == false)
                {
                    item.DiscountPercent = discount0;
                    item.Price = price0;
                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                    throw new UserFriendlyException(r?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDiscount());
                }
            }
            OnDocumentItemChanged?.Invoke(item, this);
            IssueInvoiceButton?.RefreshButtonText();
            RegisterNavigationContainer?.RegisterNavigationReadyToEditState.ShouldRerender = true;
            await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
            // If the edit left the document with no lines, offer to discard the draft and start a
            // new document.
            if (Document.Items.Count == 0)
            {
                if (await PosDialogService.GetDiscardCurrentDocumentPromptDialog(DocumentType.Invoice, Document.DraftName))
                {
                    if (await DiscardDraftDocument(Document.Id, true, true))
                    {
                        _ = await InitializeNewDocument(true, null);
                        await (InvoiceLegalPersonDiscountTable?.Refresh() ?? Task.CompletedTask);
                    }
                    else
                    {
                        _ = await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetInvoicesInvoiceDiscardError(), yesText: "OK");
                    }
                }
            }
            // The draft is saved on every path that does not throw, including technical
            // corrections and a declined discard prompt.
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }

        public override async Task ShowItemEditDialog(RegisterInvoiceItem? item = null)
        {
            // With no argument, the dialog edits the last line, and it does nothing when the
            // document has no lines.
            item ??= (RegisterInvoiceItem)Document.Items.LastOrDefault();
            if (item is null)
                return;

            // Type "A" and type "S" lines follow their own price-manipulation parameters, and
            // other types default to editable. Type "V" is never editable, and a line with
            // sub-items is editable only in Standard compound mode.
            var itemPriceEditable = item.Type switch
            {
                "A" => CommonParameters.AllowItemPriceManipulation,
                "S" => CommonParameters.AllowServicePriceManipulation,
                _ => true
            } && (item.Type != "V" && (!item.SubItems.Any() || CommonParameters.CompoundItemMode == CompoundItemMode.Standard));

            if (ScreenLayoutService.Mode == ScreenMode.Portrait)
            {
                await ShowPortraitItemEditDialog(item, itemPriceEditable);
                return;
            }

            // A deep copy made by a JSON round trip, so the dialog can change the item freely and
            // a cancel can copy the old values back.
            RegisterInvoiceItem? itemCopyBeforeChange = JsonSerializer.Deserialize<RegisterInvoiceItem>(JsonSerializer.Serialize(item));
            if (DialogService != null)
            {
                if (item != null)
                {
                    await CheckItemInventory(item, CancellationToken.None);
                    if (item != null)
                    {
                        // The title becomes the name followed by " - " and the first EAN code
                        // listed for the item code, or just the name when there is none.
                        var eanCode = CodeTableCacheService.EANCodesLookup[item.ItemCode].FirstOrDefault()?.EANCode;
                        StringBuilder sb = new(item.Name);
                        if (!string.IsNullOrEmpty(eanCode))
                        {
                            sb.Append($" - {eanCode}");
                        }
                        var dialog = DialogService.Show<DocumentItemDialogContent<RegisterInvoiceItem, InvoiceItemDto>>
                            (Loc.GetInvoicesItemName(item.ItemCode, sb),
                            parameters =>
                            {
                                parameters.Add("Item", item);
                                parameters.Add("IsPriceEditable", itemPriceEditable);
                                // Price selection is allowed for fiscal invoices, or whenever
                                // non-fiscal transactions are enabled. A null Document counts as
                                // non-fiscal.
                                parameters.Add("AllowItemPriceSelection", (Document?.IsFiscalInvoice).GetValueOrDefault() || CommonParameters.AreNonFiscalTransactions);
                            },
                            d =>
                            {
                                d.MinWidth = "600px";
                                d.MinHeight = "675px";
                                d.AddConfirmCancelButton();
                            }
                        );
                        SDialogResult? result = await dialog.Result;
                        // Only an explicit Confirm button applies the edit, and closing or
                        // cancelling falls through to the restore branch.
                        if (result is not null && !result.Cancelled && result.BtnId?.ButtonId == SDialogButtonId.Confirm)
                        {
                            var userData = (InvoiceItemDto)result.Data;
                            await UpdateItem(Mapper.Map<RegisterInvoiceItem>(userData), item);
                            if (Document.Items.Any())
                            {
                                // The customer display shows the line with the highest
                                // ConsecutiveNr, which may not be the line just edited.
                                await DisplayService.DisplayItem(Document.Items.ToList().OrderBy(o => o.ConsecutiveNr).Last(), GetInvoiceSummary());
                            }
                            InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                            RecalculateAllInvoiceItems();
                        }
                        else if (itemCopyBeforeChange != null)
                        {
                            // Undo any changes the dialog made to the bound item while it was
                            // open.
                            item.CopyPropertiesFrom(itemCopyBeforeChange);
                            UpdatePriceSegment(itemCopyBeforeChange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The price-segment callback for a restored line: as the delivery note's, it keeps the
        /// item as it is.
        /// </summary>
        private RegisterInvoiceItem UpdatePriceSegment(RegisterInvoiceItem item) => item;

        /// <summary>
        /// Sends source to the server and copies it into dest only when the server reports success
        /// with Data true. In technical correction mode nothing is sent and dest is left unchanged,
        /// though the draft is still saved.
        /// </summary>
        public override async Task UpdateItem(RegisterInvoiceItem source, RegisterInvoiceItem dest, bool raiseOnInvoiceItemsChanged = true, CancellationToken cancellationToken = default)
        {
            if (!RegisterStateViewModel.IsTechnicalCorrection)
            {
                var command = new UpdateInvoiceItemCommand { InvoiceItemDto = source };

                var result = await Mediator.Send(command, cancellationToken);
                if (result is null || !result.Succeeded)
                {
                    // If every error is a cancellation, the method returns quietly, skipping the
                    // throw and the draft save.
                    if (result?.Errors is { Count: > 0 } errors &&
                        errors.All(error => error.Exception is OperationCanceledException ||
                                error.Exception is TaskCanceledException))
                        return;
                    throw new Exception(result?.ErrorLines ?? string.Empty);
                }

                if (result.Data)
                {
                    Mapper.Map(source, dest);

                    if (raiseOnInvoiceItemsChanged)
                    {
                        await OnInvoiceItemsChangedDelayed();
                    }
                }
            }

            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
    }
}
