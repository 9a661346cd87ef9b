/*
 * Builds the printer command bytes for one invoice receipt, or for a reduced issue note when
 * issueNote is true. The invoice DTO is mapped into report data and its items are filtered for
 * issue notes. Item column expressions get number formats, and VAT, discounts and advances are
 * calculated. Cashier, company and payment-card names are filled in, then header, items, totals,
 * tax table, payments, codes, footer and cut commands are emitted in order into one byte list. A
 * database context is opened for the lookups and disposed in finally. On an issue note the money
 * sections, copy number, fiscal codes, barcode and cash-drawer command are all skipped.
 */
using AutoMapper;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using LinqToDB.Async;
using miteRen.Common;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Logger;
using static LinqToDB.Common.Configuration;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    /// <summary>
    /// Produces the whole receipt as one byte array for the printer. The model is changed in place:
    /// item column expressions are rewritten and WriteSegments fills its segments. The expression
    /// rewrite does not repeat on a second call, because a replaced expression such as "#119!fmt#"
    /// no longer contains "#119#".
    /// </summary>
    public async Task<byte[]> CreateBytePrintInvoice(PosReportModel model, InvoiceDto data, bool issueNote)
    {
        // The context is created before the try block, so it is disposed only if creation
        // succeeds; every later path, including a failed lookup, reaches the finally block.
        var context = await ContextFactory.CreateDbContextAsync();

        try
        {
            // The culture obtained here formats every "0.00" amount below, so the decimal
            // separator follows the report language.
            var reportLocalizer = GetReportLocalizer(model, true);
            var culture = GetReportCulture(model, true);

            var rData = PosPrintService.Mapper.Map<InvoiceDto, ReportInvoiceData>(data);

            // An issue note keeps only items flagged for it. When free items are shown separately,
            // zero-value items are dropped as well, because the issue note has no free-items
            // section of its own.
            if (issueNote == true)
            {
                rData.Items = [.. rData.Items.Where(item => item.PrintOnIssueNote == true)];

                if (model.DisplayFreeItemsSeparately == true)
                    rData.Items = [.. rData.Items.Where(item => item.Value != 0)];
            }

            var priceNumberOfDecimalsParam = await ParameterService.GetParameterAsync(new GetParameterQuery { Name = "InvoicePrintPriceNumberOfDecimalsVAT" });
            // The parameter is read as a number and only the value 1 sets the flag; a missing or
            // unparsable value leaves the flag false.
            bool isNaturalPersonInvoice = int.TryParse(priceNumberOfDecimalsParam?.Value, out int priceNumberOfDecimals) && priceNumberOfDecimals == 1;

            // Each item carries both flags so item-line expressions can pick the price variant
            // without seeing the invoice header.
            foreach (var rDataItem in rData.Items)
            {
                // Only true when the customer is VAT liable and the invoice is fiscal; a
                // non-fiscal invoice for a liable customer leaves the flag false.
                rDataItem.IsCustomerVATLiable = data.CustomerVATLiability == VATLiability.Yes && data.IsFiscalInvoice;
                rDataItem.VATLiable4Decimals = isNaturalPersonInvoice;
            }

            var commonParams = ParametersLoader.CommonParameters ?? new CommonParamModel();

            // Expressions containing "#119#" get the price format when prices use four decimals,
            // or when the parameter equals 1 and the customer is VAT liable. Only when that test
            // fails may "#110#" get the quantity format, and only if quantity decimals are not 2.
            // So a column holding both placeholders gets at most one rewrite.
            foreach (var line in model.ItemLines)
                foreach (var column in line.Cols)
                    if (((commonParams.PriceIsFourDecimals == true) || (commonParams.InvoicePrintPriceNumberOfDecimalsVAT == 1 && data.CustomerVATLiability == VATLiability.Yes)) && column.IsExpression && column.Expression.Contains("#119#"))
                        column.Expression = column.Expression.Replace("#119#", $"#119!{PriceFormat}#");
                    else
                        if (commonParams.QuantityNumberOfDecimals != 2 && column.IsExpression && column.Expression.Contains("#110#"))
                        column.Expression = column.Expression.Replace("#110#", $"#110!{QuantityFormat}#");

            // VAT is calculated first, then discounts (invoices only), then advances, all on
            // rData. They run before WriteSegments so the segment text sees the calculated values.
            CalculateVAT<ReportInvoiceData, ReportInvoiceItem>(rData, rData.IsFiscalInvoice == true);
            if (issueNote == false)
                CalculateDiscounts<ReportInvoiceData, ReportInvoiceItem>(rData);
            ProcessAdvances<ReportInvoiceData, ReportInvoiceItem>(rData);

            // FirstAsync throws when no cashier row matches CashierId. The exception leaves the
            // method without any bytes, and the context is still disposed.
            rData.Issuer.Name = (await context.Cashiers.Where(w => w.Id == rData.CashierId).FirstAsync()).Name;
            await LoadCompanyInfo<ReportInvoiceItem>(rData);
            // An issue note always shows copy 0, so the copy line further down is never printed
            // for it.
            rData.Copies = issueNote == true ? 0 : await GetPrintCopyNumber(data.Id);
            // The list is copied before looping because each entry is updated while iterating. The
            // value "-1" is left as is. Any other value is used as a payment-card id and replaced
            // by the card's name, and an unknown id throws.
            foreach (var p in rData.Payments.ToList())
                if (p.PaymentMethod != "-1") p.PaymentMethod = (await context.PaymentCards.Where(w => w.Id == p.PaymentMethod).FirstAsync()).Name;

            // Must run after all calculations and lookups and before the header, item and footer
            // lines are turned into bytes, since those lines render from the written segments.
            model.WriteSegments<ReportInvoiceData, ReportInvoiceItem>(rData);

            // The helper only needs the line width, which sets how long the separator lines of
            // dashes are.
            var helper = new PrintHelper(new PosHardwarePrinterSettings { LineCharCount = model.ReportLineCharCount }, Emitter);
            var bytes = new List<byte>();
            bytes.AddRange(Emitter.LeftAlign());
            // Left alignment and the code page are sent first so that every following text line is
            // encoded and placed the same way.
            int codePage = 18;
            bytes.AddRange(Emitter.CodePage(codePage));

            foreach (var segLine in model.HeaderLines.OrderBy(o => o.Row))
                bytes.AddRange(segLine.GetBytes(Emitter, Settings.DiacriticSupport));

            bytes.AddRange(Emitter.PrintLine());
            bytes.AddRange(Emitter.PrintLine());

            // The document number joins premise, device and invoice number with dashes, e.g.
            // "P1-D2-15"; the barcode at the end adds the year to the same pattern.
            var oNumber = $"{rData.BusinessPremiseId}-{rData.ElectronicDeviceId}-{rData.InvoiceNumber}";
            bytes.AddRange(Emitter.PrintLine(issueNote == true ? $"{reportLocalizer.GetReportIssueNoteTitleText()} {oNumber}" : $"{reportLocalizer.GetReportInvoiceTitleText()} {oNumber}", false, 1, 1, null, Settings.DiacriticSupport));
            // The branch office city is preferred over the company city. A missing issue date
            // prints as the default DateTime, 01.01.0001 00:00:00.
            if (!string.IsNullOrEmpty(rData.Company.BranchOfficeCity))
                bytes.AddRange(Emitter.PrintLine($"{rData.Company.BranchOfficeCity}: {rData.IssueDateTime.GetValueOrDefault():dd.MM.yyyy HH:mm:ss}", false, 1, 1, null, Settings.DiacriticSupport));
            else
                bytes.AddRange(Emitter.PrintLine($"{rData.Company.City}: {rData.IssueDateTime.GetValueOrDefault():dd.MM.yyyy HH:mm:ss}", false, 1, 1, null, Settings.DiacriticSupport));



            if (!string.IsNullOrEmpty(rData.HeaderDescription))
            {
                bytes.AddRange(Emitter.PrintLine());
                bytes.AddRange(Emitter.PrintLine(rData.HeaderDescription ?? "", false, 1, 1, null, Settings.DiacriticSupport));
                bytes.AddRange(Emitter.PrintLine());
            }

            // The customer block is skipped for an empty id and for the id "0". A customer who is
            // not VAT liable prints the tax-number label with Customer.VAT; a liable one prints
            // the VAT-id label with IdentificationNumber.
            if (!string.IsNullOrEmpty(rData.CustomerId) && rData.CustomerId != "0")
            {
                if (rData.Customer.VATLiability != VATLiability.Yes)
                    bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceTaxNumber()} {rData.Customer.VAT}", false, 1, 1, null, Settings.DiacriticSupport));
                else
                    bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceVATId()} {rData.Customer.IdentificationNumber ?? string.Empty}", false, 1, 1, null, Settings.DiacriticSupport));

                if (!string.IsNullOrEmpty(rData.Customer.Name))
                    bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceBuyer()} {rData.Customer.Name}", false, 1, 1, null, Settings.DiacriticSupport));
                // Address and post lines start with spaces and a colon so they sit under the buyer
                // line without repeating its label.
                if (!string.IsNullOrEmpty(rData.Customer.Address))
                    bytes.AddRange(Emitter.PrintLine($"     : {rData.Customer.Address}", false, 1, 1, null, Settings.DiacriticSupport));
                if (!string.IsNullOrEmpty(rData.Customer.Post))
                    bytes.AddRange(Emitter.PrintLine($"     : {rData.Customer.Post} {rData.Customer.City}", false, 1, 1, null, Settings.DiacriticSupport));
            }

            bytes.AddRange(Emitter.PrintLine());

            // Captions are printed in the same Row order as the item lines so headings line up
            // with the columns below them.
            if (model.PrintItemCaptions)
            {
                bytes.AddRange(helper.CharLine('-'));
                foreach (var segLine in model.ItemLines.OrderBy(o => o.Row))
                    bytes.AddRange(segLine.GetCaptionBytes(Emitter, Settings.DiacriticSupport));
            }

            if (model.ItemSeperatorLine)
                bytes.AddRange(helper.CharLine('-'));

            // Every item renders all item lines in Row order, so an item can take several printed
            // rows.
            foreach (var item in rData.Items)
            {
                foreach (var segLine in model.ItemLines.OrderBy(o => o.Row))
                    bytes.AddRange(segLine.GetItemBytes<ReportInvoiceItem>(Emitter, item, Settings.DiacriticSupport));
            }

            if (model.ItemSeperatorLine)
                bytes.AddRange(helper.CharLine('-'));

            // Amount rows are right-aligned by padding the label to the line width minus the value
            // length. For example, with 32 characters and "12.50" the label is padded to 27 and
            // the value ends at column 32. A label longer than that is not cut, so the line gets
            // longer than the width.
            if (issueNote == false && rData.Discounts.Any())
            {
                var str = reportLocalizer.GetReportInvoiceValueWithoutDiscountText();
                // VAT-liable customers see the value before discount without VAT (TotalValue);
                // others see TotalAmount. The discount rows below follow the same split.
                decimal valueWithout = rData.Customer.VATLiabilityBool ? (rData.TotalValue ?? 0) : (rData.TotalAmount ?? 0);
                string strValueWithout = valueWithout.ToString("0.00", culture);
                str = str.PadRight(model.ReportLineCharCount - strValueWithout.Length, ' ');
                str += strValueWithout;
                bytes.AddRange(Emitter.PrintLine(str, false, 1, 1, null, Settings.DiacriticSupport));

                foreach (var discount in rData.Discounts)
                {
                    var strDis = reportLocalizer.GetReportInvoiceDiscountText() + " " + (discount.Percent ?? 0).ToString("0.00", culture) + "%";
                    var strDisValue = !rData.Customer.VATLiabilityBool ? discount.InvertedAmount : discount.InvertedAmountWithoutVAT;
                    string strDisStrValue = strDisValue.ToString("0.00", culture) ?? "";
                    strDis = strDis.PadRight(model.ReportLineCharCount - strDisStrValue.Length, ' ');
                    strDis += strDisStrValue;
                    bytes.AddRange(Emitter.PrintLine(strDis, false, 1, 1, null, Settings.DiacriticSupport));
                }

                bytes.AddRange(helper.CharLine('-'));
            }

            if (issueNote == false && rData.Taxes.Any())
            {
                // The tax table has a rate column of 5 or 6 characters and three equal value
                // columns. At 42 characters (not narrow), 6 + 3 × 12 = 42. At 32 characters
                // (narrow), 5 + 3 × 9 = 32. Integer division can leave one or two characters
                // unused, e.g. 40 gives 6 + 3 × 11 = 39.
                bool narrowReportWidth = (model.ReportWidthInMM <= 45 || model.ReportLineCharCount < 35);
                int descLen = narrowReportWidth ? 5 : 6;
                int valuesLen = (model.ReportLineCharCount - descLen) / 3;
                var valuesStr = String.Empty;

                // Narrow receipts use the short texts for price with VAT and VAT amount so the
                // headings fit the smaller columns.
                if (narrowReportWidth)
                    valuesStr = $"{reportLocalizer.GetReportCommonVATText().PadRight(descLen, ' ')}{reportLocalizer.GetReportCommonPriceWithVATShortText().PadLeft(valuesLen, ' ')}{reportLocalizer.GetReportCommonVATBaseText().PadLeft(valuesLen, ' ')}{reportLocalizer.GetReportCommonVATAmountShortText().PadLeft(valuesLen, ' ')}";
                else
                    valuesStr = $"{reportLocalizer.GetReportCommonVATText().PadRight(descLen, ' ')}{reportLocalizer.GetReportCommonPriceWithVATText().PadLeft(valuesLen, ' ')}{reportLocalizer.GetReportCommonVATBaseText().PadLeft(valuesLen, ' ')}{reportLocalizer.GetReportCommonVATAmountText().PadLeft(valuesLen, ' ')}";

                bytes.AddRange(Emitter.PrintLine(valuesStr, false, 1, 1, null, Settings.DiacriticSupport));

                foreach (var tax in rData.Taxes)
                {
                    // A missing rate prints as blank and missing amounts print as 0.00, so every
                    // row keeps the column widths.
                    var valuesStrTax = $"{(tax.Rate ?? "").PadRight(descLen, ' ')}" +
                        $"{(tax.Amount ?? 0).ToString("0.00", culture).PadLeft(valuesLen, ' ')}" +
                        $"{(tax.Base ?? 0).ToString("0.00", culture).PadLeft(valuesLen, ' ')}" +
                        $"{(tax.VATAmount ?? 0).ToString("0.00", culture).PadLeft(valuesLen, ' ')}";

                    bytes.AddRange(Emitter.PrintLine(valuesStrTax, false, 1, 1, null, Settings.DiacriticSupport));
                }

                bytes.AddRange(helper.CharLine('-'));
            }

            // The total without VAT and the VAT total are shown only on invoices for VAT-liable
            // customers.
            if (issueNote == false && rData.Customer.VATLiability == VATLiability.Yes)
            {
                var str = reportLocalizer.GetReportInvoiceTotalWithoutVATText();
                string strTotalWithoutVAT = (rData.TotalWithoutVAT ?? 0).ToString("0.00", culture);
                str = str.PadRight(model.ReportLineCharCount - strTotalWithoutVAT.Length, ' ');
                str += strTotalWithoutVAT;
                bytes.AddRange(Emitter.PrintLine(str, false, 1, 1, null, Settings.DiacriticSupport));

                var strVAT = reportLocalizer.GetReportInvoiceTotalVATText();
                var strTotalVat = (rData.TotalVAT ?? 0).ToString("0.00", culture);
                strVAT = strVAT.PadRight(model.ReportLineCharCount - strTotalVat.Length, ' ');
                strVAT += strTotalVat;
                bytes.AddRange(Emitter.PrintLine(strVAT, false, 1, 1, null, Settings.DiacriticSupport));
            }

            if (issueNote == false)
            {
                // Bold is turned on only for the total line and turned off right after, so the
                // payment lines print in normal weight.
                bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));
                var strTotal = reportLocalizer.GetReportInvoiceTotalText("EUR");
                string strRDataTotalPayment = (rData.TotalPayment ?? 0).ToString("0.00", culture);
                strTotal = strTotal.PadRight(model.ReportLineCharCount - strRDataTotalPayment.Length, ' ');
                strTotal += strRDataTotalPayment;
                bytes.AddRange(Emitter.PrintLine(strTotal, false, 1, 1, null, Settings.DiacriticSupport));
                bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                if (rData.Payments.Any())
                {
                    foreach (var pm in rData.Payments)
                    {
                        // At 32 characters or fewer the short payment-method text is used so the
                        // amount still fits on the line.
                        var pmStr = model.ReportLineCharCount <= 32 ? reportLocalizer.GetReportInvoicePaymentMethodTextShort(pm.PaymentMethod) : reportLocalizer.GetReportInvoicePaymentMethodText(pm.PaymentMethod);
                        string pmStrAmount = (pm.Amount ?? 0).ToString("0.00", culture);
                        pmStr = pmStr.PadRight(model.ReportLineCharCount - pmStrAmount.Length, ' ');
                        pmStr += pmStrAmount;

                        bytes.AddRange(Emitter.PrintLine(pmStr, false, 1, 1, null, Settings.DiacriticSupport));
                    }
                }

                // With a loyalty card, the points before, new and after are shown when the
                // calculation succeeded, otherwise a single notice; either case ends with a blank
                // line.
                if (data.HasLoyalityCard == true)
                {
                    if (data.HasLoyalityCalculationSucceeded == true)
                    {
                        bytes.AddRange(Emitter.PrintLine(reportLocalizer.GetReportInvoiceLoyalityPointsBefore(data.LoyalityStartingBalance), false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine(reportLocalizer.GetReportInvoiceLoyalityPointsNew(data.LoyalityNewBalance), false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine(reportLocalizer.GetReportInvoiceLoyalityPointsAfter(data.LoyalityEndingBalance), false, 1, 1, null, Settings.DiacriticSupport));
                    }
                    else
                    {
                        bytes.AddRange(Emitter.PrintLine(reportLocalizer.GetReportInvoiceLoyalityPointsNotPossible(), false, 1, 1, null, Settings.DiacriticSupport));
                    }

                    bytes.AddRange(Emitter.PrintLine());
                }
            }

            // Free items come from the original DTO, not from rData.Items, so on invoices they
            // also still appear in the item lines above. They are listed by name only.
            List<InvoiceItemDto> items = data.Items.Where(f => f.Value == 0).ToList();

            if (issueNote == false && model.DisplayFreeItemsSeparately == true && items.Count != 0)
            {
                bytes.AddRange(Emitter.PrintLine(reportLocalizer.GetReportInvoiceFreeItems(), false, 1, 1, null, Settings.DiacriticSupport));

                foreach (var item in items)
                    bytes.AddRange(Emitter.PrintLine(item.Name, false, 1, 1, null, Settings.DiacriticSupport));

                bytes.AddRange(Emitter.PrintLine());
                bytes.AddRange(Emitter.PrintLine());
            }

            if (issueNote == false && !string.IsNullOrEmpty(rData.PosTerminalSlip))
            {
                bytes.AddRange(GetESCPosTransactionSlip(model, rData.PosTerminalSlip));
            }

            bytes.AddRange(Emitter.PrintLine());

            // Voucher clauses are printed once each even when several items carry the same text,
            // and they print on issue notes too.
            if (rData.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Any())
            {
                foreach (var s in rData.Items.Where(w => !string.IsNullOrEmpty(w.VoucherClause)).Select(s => s.VoucherClause).Distinct())
                    bytes.AddRange(Emitter.PrintLine(s ?? "", false, 1, 1, null, Settings.DiacriticSupport));

                bytes.AddRange(Emitter.PrintLine());
            }

            // The void notice needs both a reference value and the Voided status.
            if (issueNote == false && !string.IsNullOrEmpty(rData.RefFURS) && rData.VoidStatus == InvoiceVoidStatus.Voided)
            {
                var strVoid = reportLocalizer.GetReportInvoiceInvoiceVoidText(rData.RefFURS ?? "");
                bytes.AddRange(Emitter.PrintLine(strVoid, false, 1, 1, null, Settings.DiacriticSupport));
            }

            if (issueNote == false)
            {
                var strCashier = reportLocalizer.GetReportInvoiceCashierText(rData.Issuer.Name ?? "");
                bytes.AddRange(Emitter.PrintLine(strCashier, false, 1, 1, null, Settings.DiacriticSupport));
            }

            if (issueNote == false && rData.Copies > 0)
                bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceCopy()} {rData.Copies}", false, 1, 1, null, Settings.DiacriticSupport));

            // If HasQRSupport is set, the printer builds the QR code natively; otherwise the same
            // data goes through GetLogo with the printer type.
            if (issueNote == false)
            {
                bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceZOI()} {rData.ZOI}", false, 1, 1, null, Settings.DiacriticSupport));
                bytes.AddRange(Emitter.PrintLine($"{reportLocalizer.GetReportInvoiceEOR()} {rData.EOR}", false, 1, 1, null, Settings.DiacriticSupport));
                bytes.AddRange(Emitter.CenterAlign());
                // Any exception while building the code is caught, so the receipt continues
                // without it. The finally block restores left alignment after the centered code
                // either way.
                try
                {
                    if (Settings.HasQRSupport == true)
                        bytes.AddRange(Emitter.PrintQRCode(ReportHelper.GetQRCodeData(rData.ZOI, rData.Company.VATNumber, rData.IssueDateTime.GetValueOrDefault()),
                        TwoDimensionCodeType.QRCODE_MODEL2,
                        Size2DCode.LARGE,
                        CorrectionLevel2DCode.PERCENT_7));
                    else
                        bytes.AddRange(Emitter.GetLogo(ReportHelper.GetQRCodeData(rData.ZOI, rData.Company.VATNumber, rData.IssueDateTime.GetValueOrDefault()), Printer.PrinterType));

                }
                catch
                {

                }
                finally
                {
                    bytes.AddRange(Emitter.LeftAlign());
                }
            }


            bytes.AddRange(Emitter.PrintLine());

            if (!string.IsNullOrEmpty(rData.FooterDescription))
            {
                bytes.AddRange(Emitter.PrintLine());
                bytes.AddRange(Emitter.PrintLine(rData.FooterDescription ?? "", false, 1, 1, null, Settings.DiacriticSupport));
                bytes.AddRange(Emitter.PrintLine());
            }

            // Footer segment lines follow the free footer description, in Row order, like the
            // header.
            foreach (var segLine in model.FooterLines.OrderBy(o => o.Row))
                bytes.AddRange(segLine.GetBytes(Emitter, Settings.DiacriticSupport));

            // The Code 128 barcode carries the document number plus the year, e.g.
            // "P1-D2-15-2024", in code set B.
            if (issueNote == false && model.FURSNumberBarCode == true)
            {
                bytes.AddRange(Emitter.PrintLine());
                bytes.AddRange(Emitter.PrintBarcode(BarcodeType.CODE128, $"{rData.BusinessPremiseId}-{rData.ElectronicDeviceId}-{rData.InvoiceNumber}-{rData.Year}", BarcodeCode.CODE_B));
            }

            // Printers with line-feed support feed 3 lines before the full cut, others cut
            // directly.
            if (Settings.HasLFSupport == true)
                bytes.AddRange(Emitter.FullCutAfterFeed(3));
            else
                bytes.AddRange(Emitter.FullCut());

            // The cash-drawer command is sent only for invoices and comes after the cut.
            if (issueNote == false)
                bytes.AddRange(Emitter.CashDrawerOpenPin2());

            return bytes.ToArray();
        }
        finally
        {
            // The null check guards disposal so the context from CreateDbContextAsync is always
            // released before the method returns or rethrows.
            if (context != null) await context.DisposeAsync();
        }
    }
}
