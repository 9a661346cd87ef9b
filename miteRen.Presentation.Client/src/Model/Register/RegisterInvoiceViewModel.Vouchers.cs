/*
 * Handles voucher lines on a register invoice. It assigns serials through an edit dialog, checks
 * voucher lines against the voucher registry with Mediator queries before a sale, and sends sold,
 * refunded or used commands afterwards. Lines with a positive price are vouchers being sold
 * (positive quantity) or refunded (negative quantity). Lines with a negative price are vouchers
 * being redeemed. Failed checks show an error dialog and return false, and ProcessVouchers runs
 * SellVouchers before UseVouchers. The file also covers the head discount dialog and removing the
 * last line.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.UI;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Presentation.Client.Services.Dialog;
using Telerik.DataSource.Extensions;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    public override async Task ShowVoucherEditDialog(RegisterInvoiceItem item)
    {
        // The dialog gets this line mapped to an ItemDto, or an empty one if mapping yields null,
        // plus every other document line. UsageMode is true only for a negative price: a price of
        // -500 gives true, while a null price counts as 0 and gives false.
        var viewModel = new DocumentVoucherAddModel<InvoiceItemDto>
        {
            Item = Mapper.Map<ItemDto>(item) ?? new ItemDto(),
            Items = Document.Items.Where(w => w.Id != item.Id).ToList(),
            UsageMode = (item.Price ?? 0) < 0
        };

        // Each returned voucher whose Id equals this line's ItemCode copies its serial onto the
        // line and updates it. If several match, UpdateItem runs once per match and the last
        // serial stays.
        await PosDialogService.GetAddVoucherDialog(viewModel, true, EventCallback.Factory.Create<List<ItemDto>>(this, async vouchers =>
        {
            foreach (var v in vouchers)
            {
                if (v.Id == item.ItemCode)
                {
                    item.SerialNumber = v.SerialNumber;
                    await UpdateItem(item, item);
                }
            }
        }), false);

        // The draft is saved once the dialog call completes, whether or not any voucher matched.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    #region Base

    #region Voucher processing + VAT calc

    public async Task<bool> CheckAdvancesBeforeSale()
    {
        return false;
    }

    /// <summary>
    /// Returns true when there are no voucher lines. Otherwise it runs exactly one branch, tested
    /// in order: sale, refund, then redemption. A document with any positive-price,
    /// positive-quantity voucher takes the sale branch, and that branch checks all voucher lines,
    /// including refund or redemption lines.
    /// </summary>
    public async Task<bool> CheckVouchersBeforeSale()
    {
        // Provera vaucera pre prodaje i provera vaucera registara vaucera pri povraćaju / vraćanju
        if (!Document.Items.Any(w => w.VoucherType != VoucherType.None)) return true;

        // provera prodaje ili prodaje
        if (Document.Items.Any(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) > 0 && (w.Quantity ?? 0) > 0))
        {
            // provera svojstava vaučera koji se prodaju, da li nemaju rok važenja kao i da je status u pripremi
            List<string> listSerials = new();

            // Voucher lines without a serial are skipped and never block the sale.
            foreach (var item in Document.Items.Where(w => w.VoucherType != VoucherType.None).ToList())
            {
                if (item.SerialNumber != null)
                {
                    GetVoucherSerialQuery req = new()
                    {
                        ItemCode = item.ItemCode,
                        Serial = item.SerialNumber
                    };

                    var response = await Mediator.Send(req);

                    // A failed or empty registry response aborts the whole check at once, with a
                    // dialog naming only this voucher.
                    if (response != null && response.Succeeded && response.Data != null)
                    {
                        // A voucher is rejected if it was already sold or its issue date is after
                        // today. A null issue date becomes DateTime.MinValue, so it passes the
                        // date test.
                        if (response.Data.IssueDateTime.GetValueOrDefault().Date > DateTime.Now.Date || response.Data.SaleDateTime is not null)
                        {
                            listSerials.Add($"({item.SerialNumber}) {item.Name}");
                        }
                    }
                    else
                    {
                        await PosDialogService.GetVoucherSaleErrorMessage
                            (Loc.GetDialogsAddVoucherSaleErrorTitle(), (MarkupString)Loc.GetDialogsAddVoucherSaleError($"({item.SerialNumber}) {item.Name}"));
                        return false;
                    }
                }
            }

            // All rejected serials are gathered first and then shown together, each after a <br/>,
            // in one dialog.
            if (listSerials.Count > 0)
            {
                string voucherErrorList = string.Empty;

                foreach (var serial in listSerials)
                    voucherErrorList += "<br/>" + serial;

                MarkupString messageVoucherError = new($"{Loc.GetDialogsAddVoucherSerialSoldMultiple()} {voucherErrorList}");
                await PosDialogService.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherSaleErrorTitle(), messageVoucherError);

                return false;
            }
        }
        // provera povraćaja
        else if (Document.Items.Any(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) > 0 && (w.Quantity ?? 0) < 0))
        {
            // provera svojstava vaučera koji se prodaju, da li nemaju rok važenja kao i da je status u pripremi
            List<string> listSerials = new();

            // The refund branch is reached only when no voucher line has a positive price and a
            // positive quantity.
            foreach (var item in Document.Items.Where(w => w.VoucherType != VoucherType.None).ToList())
            {
                if (item.SerialNumber != null)
                {
                    GetVoucherSerialQuery req = new()
                    {
                        ItemCode = item.ItemCode,
                        Serial = item.SerialNumber
                    };

                    var response = await Mediator.Send(req);

                    if (response != null && response.Succeeded && response.Data != null)
                    {
                        // A used voucher gets only the used message, even if it also lacks a sale
                        // date. Otherwise a voucher that was never sold is reported.
                        if (response.Data.UsageDateTime.HasValue)
                            listSerials.Add($"{Loc.GetDialogsAddVoucherRefundUsedError()} ({item.SerialNumber}) {item.Name}");

                        else if (!response.Data.SaleDateTime.HasValue)
                            listSerials.Add($"{Loc.GetDialogsAddVoucherRefundNotSoldError()}({item.SerialNumber}) {item.Name}");
                    }
                    else
                    {
                        await PosDialogService.GetVoucherSaleErrorMessage
                            (Loc.GetDialogsAddVoucherRefundErrorTitle(), (MarkupString)Loc.GetDialogsAddVoucherRefundError($"({item.SerialNumber}) {item.Name}"));
                        return false;
                    }
                }
            }

            if (listSerials.Count > 0)
            {
                string voucherErrorList = string.Empty;

                foreach (var serial in listSerials)
                    voucherErrorList += "<br/>" + serial;

                MarkupString messageVoucherError = new(Loc.GetDialogsAddVoucherRefundErrorMultiple() + " " + voucherErrorList);

                await PosDialogService.GetVoucherSaleErrorMessage
                    (Loc.GetDialogsAddVoucherRefundErrorTitle(), messageVoucherError);
                return false;
            }
        }
        else if (Document.Items.Any(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) < 0) && Document.VoidStatus == InvoiceVoidStatus.NotVoided)
        {
            // The redemption branch runs only on non-voided documents. It totals base and VAT per
            // VAT rate over all document lines, not just vouchers, so redeemed amounts offset
            // sales at the same rate.
            List<InvoiceTaxDto> taxes = new();
            List<string> vatErrorList = new();

            foreach (var item in Document.Items)
            {
                // Popravi osnovicu prije bilo kakvih kalkulacija
                if ((item.BaseValueWithoutVAT ?? 0) == 0.0m)
                {
                    // Fills a missing or zero base from unit value times quantity, for example 100
                    // × 3 = 300.
                    item.BaseValueWithoutVAT = item.ValueWithoutVAT * item.Quantity;
                }

                // SingleOrDefault relies on one entry per RateId, which the add-on-miss below
                // keeps true.
                var tax = taxes.SingleOrDefault(x => x.RateId == item.VATRateId);
                if (tax == null)
                {
                    tax = new()
                    {
                        Rate = item.VATRate,
                        RateId = item.VATRateId,
                        Amount = 0.0m,
                        Base = 0.0m,
                        VATAmount = 0.0m,
                    };

                    taxes.Add(tax);
                }

                tax.Base = tax.Base + item.VATBase;
                tax.VATAmount = tax.VATAmount + item.VATAmount;
            }

            // Loops over a sorted copy, so removing and re-adding entries in taxes is allowed. A
            // rate whose summed VAT is negative is reported; for example, base -200 and VAT -40
            // give an amount of -240, meaning redeemed vouchers exceed sales at that rate.
            foreach (var tax in taxes.OrderBy(o => o.Rate).ToList())
            {
                taxes.Remove(tax);

                tax.Amount = tax.Base + tax.VATAmount;
                taxes.Add(tax);

                if (tax.VATAmount < 0)
                    vatErrorList.Add($"{tax.RateString} ({tax.Amount} {Currency})");
            }

            // All offending rates are listed in one dialog, and the check fails.
            if (vatErrorList.Any())
            {
                string vatError = string.Empty;

                foreach (var serial in vatErrorList)
                    vatError += "<br/>" + serial;

                MarkupString messageVoucherError = new(Loc.GetDialogsAddVoucherUseVatError() + " " + vatError);

                await PosDialogService.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherUseErrorTitle(), messageVoucherError);
                return false;
            }
        }

        // Also reached when voucher lines match no branch, such as negative-price vouchers on a
        // voided document or zero-price vouchers.
        return true;
    }

    /// <summary>
    /// Sale or refund commands are dispatched before redemption commands.
    /// </summary>
    public async Task ProcessVouchers()
    {
        await SellVouchers();
        await UseVouchers();
    }

    public async Task SellVouchers()
    {
        // Nothing is sent unless some voucher line has a positive price.
        if (!(Document.Items.Where(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) > 0).Any()))
        {
            await Task.CompletedTask;
            return;
        }

        // Uzmi samo vaucere čiji je status pripreme i oni čija je važnost poništena nekim drugim narudžbama
        if (Document.VoidStatus == InvoiceVoidStatus.NotVoided)
        {
            // On a non-voided document, each positive-price, positive-quantity voucher is marked
            // sold with the invoice number, year and value. A missing serial is sent as an empty
            // string.
            foreach (var curVoucher in Document.Items.Where(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) > 0 && (w.Quantity ?? 0) > 0).ToList())
            {
                SetVoucherSoldCommand command = new()
                {
                    ItemCode = curVoucher.ItemCode,
                    Serial = curVoucher.SerialNumber ?? string.Empty,
                    InvoiceNumber = Document.InvoiceNumber,
                    InvoiceYear = Document.Year,
                    Value = curVoucher.Value
                };

                // The send is not awaited: its result is discarded, and the method returns without
                // waiting for the command to finish.
                _ = Mediator.Send(command);
            }
        }
        else
        {
            // On a voided document, positive-price lines with negative quantity are sent as
            // refunds instead.
            foreach (var curVoucher in Document.Items.Where(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) > 0 && (w.Quantity ?? 0) < 0).ToList())
            {
                VoucherRefundCommand command = new()
                {
                    ItemCode = curVoucher.ItemCode,
                    Serial = curVoucher.SerialNumber ?? string.Empty
                };

                _ = Mediator.Send(command);
            }
        }

        await Task.CompletedTask;
    }

    public async Task UseVouchers()
    {
        // Redemption runs only on non-voided documents with at least one negative-price voucher
        // line.
        if (!(Document.Items.Any(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) < 0)) || Document.VoidStatus != InvoiceVoidStatus.NotVoided)
        {
            await Task.CompletedTask;
            return;
        }

        // Uzmi samo vaucere čiji je status pripreme i oni čija je važnost poništena nekim drugim narudžbama
        foreach (var curVoucher in Document.Items.Where(w => w.VoucherType != VoucherType.None && (w.Price ?? 0) < 0).ToList())
        {
            SetVoucherUsedCommand command = new()
            {
                ItemCode = curVoucher.ItemCode,
                Serial = curVoucher.SerialNumber ?? string.Empty,
                InvoiceNumber = Document.InvoiceNumber,
                InvoiceYear = Document.Year,
                Value = curVoucher.Value
            };


            // As with sales, each used command is dispatched without awaiting or reading its
            // result.
            _ = Mediator.Send(command);
        }

        await Task.CompletedTask;
    }

    #endregion

    public async Task<decimal> OpenDiscountDialog()
    {
        // The dialog opens only when permissions are loaded and the flag is explicitly false. Null
        // permissions or a true flag just return the current discount, with 0 standing in for
        // null.
        if (ParameterLoader.Permissions?.ForbidDiscountOnInvoiceHead == false)
        {
            // The dialog's result replaces the head discount, is applied to the document through
            // UpdateDiscountOnHead and is then returned.
            Document.DiscountPercent = await PosDialogService.GetDiscountDialog(Document.DiscountPercent ?? 0);
            await UpdateDiscountOnHead(Document.DiscountPercent ?? 0, true);
            return Document.DiscountPercent ?? 0;
        }

        return Document.DiscountPercent ?? 0;
    }

    public override async Task RemoveLastItem()
    {
        // Takes the last line in list order. An empty document gives null, and nothing is removed.
        var item = (RegisterInvoiceItem?)Document.Items.LastOrDefault();
        if (item != null) await RemoveItem(item);

        // The draft is saved even when no line was removed.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
    #endregion
}
