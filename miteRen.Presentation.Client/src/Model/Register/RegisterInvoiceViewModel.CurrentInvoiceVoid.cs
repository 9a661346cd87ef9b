using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.FURS.Model;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
    : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another view model (an OnVoidFinished callback member that nothing sets): stands nowhere in this program; no callers (the build voids through FullVoidInvoice, .FullVoid)

    /// <summary>
    /// Voids the invoice being edited: save, confirm, fiscalize, queue for sync, then start a new
    /// document. Every exit calls OnVoidFinished, with null when nothing was confirmed.
    /// </summary>
    public async Task VoidCurrentInvoice(Common.Models.IssuedInvoiceChangeModel change = null)
    {
        // Re-entry guard. A call made while a sync is running ends at once and leaves the flag
        // untouched.
        if (SyncRunning)
        {
            OnVoidFinished(null);
            return;
        }
        SyncRunning = true;
        try
        {
        if (!await CheckVouchersBeforeSale())
        {
            // Each early exit clears the flag, because otherwise later voids would be blocked.
            SyncRunning = false;
            OnVoidFinished(null);
            return;
        }
        await SaveInvoice(Document, change);

        InvoiceDto invoice = null;
        try
        {
            invoice = await ConfirmCurrentInvoice();
        }
        catch (Exception ex)
        {
            await DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextError(), ex.Message);
        }
        // Covers both a thrown confirmation error and a null result.
        if (invoice == null)
        {
            SyncRunning = false;
            OnVoidFinished(null);
            return;
        }

        FiscalizationResult? fiscalResult = await FiscalService.FiscalizeInvoice(invoice, FailFiscalization);
        // If fiscalization yields nothing, the invoice continues without fiscal codes.
        if (fiscalResult != null)
        {
            // The local codes are set only after the stored update reports success.
            if (await UpdateEOR(invoice.Id, fiscalResult.EOR, fiscalResult.ZOI))
            {
                invoice.EOR = fiscalResult.EOR;
                invoice.ZOI = fiscalResult.ZOI;
            }
        }

        SendInvoiceToServer();

        await RefreshUnsynchronizedInvoicesAsync();

        await InitializeNewDocument(true);

        SyncRunning = false;
        OnVoidFinished(invoice);
        }
        catch
        {
            SyncRunning = false;
            OnVoidFinished(null);
            throw;
        }
    }

    /// <summary>
    /// Reverses the payments of an issued invoice into the current payment rows, then runs the void
    /// flow. When every payment is non-cash, or the user declines to return to the original
    /// methods, a single cash row refunds the whole sum.
    /// </summary>
    public async Task VoidInvoice(InvoiceDto invoice, Common.Models.IssuedInvoiceChangeModel change = null)
    {
        string cashId = CodeTableCacheService.PaymentMethods.Where(f => f.IsCash).Select(f => f.Id).FirstOrDefault() ?? string.Empty;
        string paymentMethods = string.Join(",", invoice.Payments.Select(f => f.PaymentMethod).ToList());

        decimal changeValue = invoice.Items.Where(f => f.VoucherType != Common.Enumerations.VoucherType.None && f.Price < 0).Sum(s => s.Value).GetValueOrDefault();

        // True when no payment uses the cash method, which includes an invoice with no payments at
        // all.
        if (invoice.Payments.Count(f => f.PaymentMethod != cashId) == invoice.Payments.Count)
        {
            // Negated payment total plus the voucher item values. Example: payments 50 with a
            // voucher item valued -10 give -50 + -10 = -60.
            decimal amount = -invoice.Payments.Sum(f => f.Amount).GetValueOrDefault() + invoice.Items.Where(f => f.VoucherType != Common.Enumerations.VoucherType.None && f.Price < 0).Sum(s => s.Value).GetValueOrDefault();
            // If no cash method exists, cashId is empty and paymentMethod stays null.
            CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(cashId, out var paymentMethod);
            var payment = new RegisterInvoicePayment()
            {
                Id = GuidHelper.GetUUID(),
                InvoiceId = invoice.Id,
                PaymentMethod = cashId,
                PaymentMethodObj = paymentMethod,
                Amount = amount
            };
            PaymentSummaryModel.AddRow(payment);
            PaymentMethodsModel.Rows.Add(payment);
        }
        else
        {
            // A true result returns each payment to its original method. A false or null result
            // falls through to a single cash refund.
            bool? returnToCash = await DialogProxyService.ShowYesNoMessageBox(Loc.GetInvoicesPayments(), Loc.GetInvoicesInvoiceVoidSelectPaymentMethod(), (b) => returnToCash = true, (b) => returnToCash = false);
            if (returnToCash.GetValueOrDefault())
            {
                foreach (var inv in invoice.Payments)
                {
                    CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(inv.PaymentMethod, out var paymentMethod);
                    var payment = new RegisterInvoicePayment()
                    {
                        Id = GuidHelper.GetUUID(),
                        InvoiceId = invoice.Id,
                        PaymentMethod = inv.PaymentMethod,
                        PaymentMethodObj = paymentMethod,
                        Amount = -inv.Amount
                    };
                    PaymentSummaryModel.AddRow(payment);
                    PaymentMethodsModel.Rows.Add(payment);
                }

                // Voucher value that the per-method reversals do not cover is settled as one extra
                // cash row.
                if (changeValue != 0)
                {
                    CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(cashId, out var paymentMethod);
                    var payment = new RegisterInvoicePayment()
                    {
                        Id = GuidHelper.GetUUID(),
                        InvoiceId = invoice.Id,
                        PaymentMethod = cashId,
                        PaymentMethodObj = paymentMethod,
                        Amount = changeValue
                    };
                    PaymentSummaryModel.AddRow(payment);
                    PaymentMethodsModel.Rows.Add(payment);
                }
            }
            else
            {
                decimal amount = -invoice.Payments.Sum(f => f.Amount).GetValueOrDefault() + invoice.Items.Where(f => f.VoucherType != Common.Enumerations.VoucherType.None && f.Price < 0).Sum(s => s.Value).GetValueOrDefault();
                CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(cashId, out var paymentMethod);
                var payment = new RegisterInvoicePayment()
                {
                    Id = GuidHelper.GetUUID(),
                    InvoiceId = invoice.Id,
                    PaymentMethod = cashId,
                    PaymentMethodObj = paymentMethod,
                    Amount = amount
                };
                PaymentSummaryModel.AddRow(payment);
                PaymentMethodsModel.Rows.Add(payment);
            }
        }

        await VoidCurrentInvoice(change);

    }
    
    
#endif
}
