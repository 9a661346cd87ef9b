using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using LinqToDB.Async;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization;
using H = miteRen.Common.Helpers;

using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Infrastructure.Client.Persistence.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.Interfaces;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        
#if REPEAT_BUILT_FROM_PosPrintService // repeat: the build takes these members from PosPrintService.cs
        private readonly ICommonParametersLoader ParametersLoader;
        public IParameterService ParameterService { get; }
        private IPosDbContextFactory ContextFactory { get; set; }
        
        private ICommandEmitter Emitter { get; set; }

        private string PriceFormat { get; }
        private string QuantityFormat { get; }
#endif
        
        /// <summary>
        /// Builds the delivery note as one raw printer byte stream; BasePrintESCReport runs the
        /// render step and reports success or failure through the callbacks, and addCopy and
        /// printReason are passed to it with the document id.
        /// </summary>
        public Task PrintESCReport(PosReportModel model, Common.DTOs.Document.DeliveryNote.DeliveryNoteDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, bool addCopy = true, string printReason = "")
        {
            return BasePrintESCReport(
                reportGenerator: async () =>
                {
                    // The context is created inside the render step, so each print run opens and
                    // disposes its own database context.
                    await using var Context = await ContextFactory.CreateDbContextAsync();
                    CommonLocalizer CommonLoc = GetReportLocalizer(model);
                    var reportCulture = GetReportCulture(model);

                    var rData = Mapper.Map<ReportDeliveryNoteData>(data);

                    // The parameter is read as a number and only the value 1 sets
                    // VATLiable4Decimals; a missing or unparsable value leaves it false.
                    bool VATLiable4Decimals = int.TryParse((await ParameterService.GetParameterAsync(new Core.Application.Client.Features.Parameter.Queries.GetParameterQuery { Name = "InvoicePrintPriceNumberOfDecimalsVAT" }))?.Value, out int priceNumberOfDecimals) && priceNumberOfDecimals == 1;
                    foreach (ReportDeliveryNoteItem item in rData.Items)
                    {
                        // Every item gets the same two flags, taken from the delivery note's
                        // customer liability and the parameter read above, so the item rows format
                        // prices consistently.
                        item.IsCustomerVATLiable = data.CustomerVATLiability == VATLiability.Yes;
                        item.VATLiable4Decimals = VATLiable4Decimals;
                    }


                    var parameters = ParametersLoader.CommonParameters ?? new Common.Models.CommonParamModel();
                    
                    foreach (var line in model.ItemLines)
                    {
                        foreach (var col in line.Cols)
                        {
                            // The price expression is widened when four-decimal prices are on
                            // globally, or when the VAT decimals parameter is 1 and the customer
                            // is VAT liable.
                            if (parameters.PriceIsFourDecimals || (parameters.InvoicePrintPriceNumberOfDecimalsVAT == 1 && data.CustomerVATLiability == VATLiability.Yes))
                            {
                                // Because the placeholder is replaced in place on the model's
                                // columns, a second print with the same model no longer finds the
                                // bare "#119#" and is not rewritten twice.
                                if (col.IsExpression && col.Expression.Contains("#119#"))
                                {
                                    col.Expression = col.Expression.Replace("#119#", "#119!" + PriceFormat + "#");
                                    // Skipping the rest of the loop body means a column rewritten
                                    // for price is never also checked for the quantity
                                    // placeholder.
                                    continue;
                                }
                            }
                            // Two quantity decimals is the case that needs no format; any other
                            // setting adds QuantityFormat to the "#110#" placeholder.
                            if (parameters.QuantityNumberOfDecimals != 2)
                            {
                                if (col.IsExpression && col.Expression.Contains("#110#"))
                                {
                                    col.Expression = col.Expression.Replace("#110#", "#110!" + QuantityFormat + "#");
                                }
                            }
                        }
                    }

                    // VAT, discounts and advances are computed on rData before it is written into
                    // the model segments and printed, so the totals and tax rows below read these
                    // results.
                    CalculateDeliveryNoteVAT(rData);
                    CalculateDiscounts<ReportDeliveryNoteData, ReportDeliveryNoteItem>(rData);
                    ProcessAdvances<ReportDeliveryNoteData, ReportDeliveryNoteItem>(rData);
                    
                    var issuer = rData.Issuer;
                    // FirstAsync throws when no cashier matches CashierId, which fails the whole
                    // print rather than printing a blank issuer.
                    Cashier? user = await Context.Cashiers
                        .Where(w => w.Id == rData.CashierId)
                        .FirstAsync();
                    issuer.Name = user.Name;
                    

                    
                    await LoadCompanyInfo(rData);

                    // Copies is read before the bytes are built; a value above zero adds a copy
                    // line near the end.
                    rData.Copies = await GetPrintCopyNumber(data.Id);
                    
                    
                    // Segment data has to be written before the header, item and footer lines turn
                    // it into bytes.
                    model.WriteSegments<ReportDeliveryNoteData, ReportDeliveryNoteItem>(rData);

                    

                    var printHelper = new PrintHelper(new PosHardwarePrinterSettings { LineCharCount = model.ReportLineCharCount }, Emitter);
                    var bytes = new List<byte>();
                    bytes.AddRange(Emitter.LeftAlign());
                    // Code page 18 is selected right after left alignment, before any text, so all
                    // following lines use it.
                    int code = 18;
                    bytes.AddRange(Emitter.CodePage(code));


                    //Print header lines on the top
                    foreach (var headerLine in model.HeaderLines.OrderBy(o => o.Row))
                        bytes.AddRange(headerLine.GetBytes(Emitter, Settings.DiacriticSupport));

                    bytes.AddRange(Emitter.PrintLine(""));
                    bytes.AddRange(Emitter.PrintLine(""));
                    bytes.AddRange(Emitter.PrintLine($"{CommonLoc.GetReportDeliveryNoteTitleText()} {rData.DeliveryNoteNumber}.{rData.Year}", false, 1, 1, null, Settings.DiacriticSupport));

                    // The branch office city is preferred for the place and date line; the company
                    // city is used only when it is empty.
                    if(!string.IsNullOrEmpty(rData.Company.BranchOfficeCity))
                    {
                        bytes.AddRange(Emitter.PrintLine($"{rData.Company.BranchOfficeCity}: {rData.IssueDateTime.GetValueOrDefault():dd.MM.yyyy HH:mm:ss}", false, 1, 1, null, Settings.DiacriticSupport));
                    } else
                    {
                        bytes.AddRange(Emitter.PrintLine($"{rData.Company.City}: {rData.IssueDateTime.GetValueOrDefault():dd.MM.yyyy HH:mm:ss}", false, 1, 1, null, Settings.DiacriticSupport));
                    }
                    


                    if (!string.IsNullOrEmpty(rData.HeaderDescription))
                    {
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(rData.HeaderDescription ?? "", false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine(""));
                    }


                    // A customer id of "0" is treated the same as no customer, and no buyer block
                    // is printed.
                    if (!string.IsNullOrEmpty(rData.CustomerId) && rData.CustomerId != "0")
                    {
                        // Customers who are not VAT liable show the tax number, and VAT liable
                        // ones show the identification number.
                        if (rData.Customer.VATLiability != VATLiability.Yes)
                        {
                            bytes.AddRange(Emitter.PrintLine(CommonLoc.GetReportInvoiceTaxNumber() + " " + rData.Customer.VAT, false, 1, 1, null, Settings.DiacriticSupport));
                        }
                        else
                        {
                            bytes.AddRange(Emitter.PrintLine(CommonLoc.GetReportInvoiceVATId() + " " + rData.Customer.IdentificationNumber, false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        if (!string.IsNullOrEmpty(rData.Customer.Name))
                        {
                            bytes.AddRange(Emitter.PrintLine(CommonLoc.GetReportInvoiceBuyer() + " " + rData.Customer.Name, false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        if (!string.IsNullOrEmpty(rData.Customer.Address))
                        {
                            bytes.AddRange(Emitter.PrintLine("     : " + rData.Customer.Address, false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        if (!string.IsNullOrEmpty(rData.Customer.Post))
                        {
                            bytes.AddRange(Emitter.PrintLine("     : " + rData.Customer.Post + " " + rData.Customer.City, false, 1, 1, null, Settings.DiacriticSupport));
                        }
                    }
                    
                    bytes.AddRange(Emitter.PrintLine(""));

                    


                    if (model.PrintItemCaptions)
                    {
                        bytes.AddRange(printHelper.CharLine('-'));
                        //Print item captions
                        foreach (var headerLine in model.ItemLines.OrderBy(o => o.Row))
                            bytes.AddRange(headerLine.GetCaptionBytes(Emitter, Settings.DiacriticSupport));
                    }

                    if (model.ItemSeperatorLine)
                    {
                        bytes.AddRange(printHelper.CharLine('-'));
                    }

                    // Each item goes through every item line in Row order, so one item can span
                    // several printed rows.
                    foreach (var item in rData.Items)
                    {
                        foreach (var itemline in model.ItemLines.OrderBy(o => o.Row))
                            bytes.AddRange(itemline.GetItemBytes(Emitter, item, Settings.DiacriticSupport));
                    }

                    

                    if (model.ItemSeperatorLine)
                    {
                        bytes.AddRange(printHelper.CharLine('-'));
                    }


                    if (rData.Discounts.Any())
                    {
                        
                        string valueWithoutDis = CommonLoc.GetReportInvoiceValueWithoutDiscountText();
                        // VAT liable customers see values without VAT, and others see amounts with
                        // VAT, both here and in the discount rows.
                        string valueWithoutDisAmount = (rData.Customer.VATLiabilityBool ? rData.TotalValue.GetValueOrDefault() : rData.TotalAmount.GetValueOrDefault()).ToString("0.00", reportCulture);

                        // Padding the label to the line width minus the amount's length
                        // right-aligns the amount; for 42 characters and "12.50" the label is
                        // padded to 37. When the amount is as long as the line or longer, PadRight
                        // gets zero or less, and a negative width throws.
                        valueWithoutDis = valueWithoutDis.PadRight((model.ReportLineCharCount - valueWithoutDisAmount.Length), ' ');
                        valueWithoutDis += valueWithoutDisAmount;

                        bytes.AddRange(Emitter.PrintLine(valueWithoutDis, false, 1, 1, null, Settings.DiacriticSupport));

                        foreach (var discount in rData.Discounts)
                        {
                            string discountString = CommonLoc.GetReportInvoiceDiscountText() + " " + discount.Percent.GetValueOrDefault().ToString("0.00", reportCulture) + "%";
                            string discountStringAmount = (rData.Customer.VATLiabilityBool ? discount.InvertedAmountWithoutVAT : discount.InvertedAmount).ToString("0.00", reportCulture) ?? "";

                            discountString = discountString.PadRight((model.ReportLineCharCount - discountStringAmount.Length), ' ');
                            discountString += discountStringAmount;

                            bytes.AddRange(Emitter.PrintLine(discountString, false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        bytes.AddRange(printHelper.CharLine('-'));
                    }


                    

                    if (rData.Taxes.Any())
                    {
                        // Narrow paper, 45 mm or less, or fewer than 35 characters per line,
                        // switches to short column captions.
                        bool useShortText = (model.ReportWidthInMM <= 45 || model.ReportLineCharCount < 35);
                        var priceOffsetLenght = 5;
                        if (useShortText)
                        {
                            priceOffsetLenght = 5;
                        }
                        else
                        {
                            priceOffsetLenght = 6;
                        }
                        // The three numeric columns share what remains after the rate column. For
                        // 42 characters with the long layout, (42 - 6) / 3 = 12 characters each.
                        var priceOffset = (model.ReportLineCharCount - priceOffsetLenght)/3;

                        string txtVAT = useShortText ? CommonLoc.GetReportCommonPriceWithVATShortText() : CommonLoc.GetReportCommonPriceWithVATText();
                        string txtVATamount = useShortText ? CommonLoc.GetReportCommonVATAmountShortText() : CommonLoc.GetReportCommonVATAmountText();

                        string line = CommonLoc.GetReportCommonVATText().PadRight(priceOffsetLenght, ' ') + txtVAT.PadLeft(priceOffset, ' ') + CommonLoc.GetReportCommonVATBaseText().PadLeft(priceOffset, ' ') + txtVATamount.PadLeft(priceOffset, ' ');

                        bytes.AddRange(Emitter.PrintLine(line, false, 1, 1, null, Settings.DiacriticSupport));

                        foreach (var tax in rData.Taxes)
                        {
                            string txtVatPercentage = tax.Rate ?? "";
                            string txtVatAmount = tax.Amount.GetValueOrDefault().ToString("0.00", reportCulture) ?? "";
                            string txtVatTotal = tax.Base.GetValueOrDefault().ToString("0.00", reportCulture) ?? "";
                            string txtVatFinal = tax.VATAmount.GetValueOrDefault().ToString("0.00", reportCulture) ?? "";

                            // Tax rows use the same widths as the caption line, so the values line
                            // up under their headings.
                            string lineTax = txtVatPercentage.PadRight(priceOffsetLenght, ' ') + txtVatAmount.PadLeft(priceOffset, ' ') + txtVatTotal.PadLeft(priceOffset, ' ') + txtVatFinal.PadLeft(priceOffset, ' ');

                            bytes.AddRange(Emitter.PrintLine(lineTax, false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        bytes.AddRange(printHelper.CharLine('-'));
                    }

                    // The net total and the VAT total are printed only for VAT liable customers.
                    if (rData.Customer.VATLiability == VATLiability.Yes)
                    {
                        string valueTxtWithoutVAt = CommonLoc.GetReportInvoiceTotalWithoutVATText();
                        string valueTxtWithoutVAtAmount = rData.TotalWithoutVAT.GetValueOrDefault().ToString("0.00", reportCulture);

                        valueTxtWithoutVAt = valueTxtWithoutVAt.PadRight((model.ReportLineCharCount - valueTxtWithoutVAtAmount.Length), ' ');
                        valueTxtWithoutVAt += valueTxtWithoutVAtAmount;

                        bytes.AddRange(Emitter.PrintLine(valueTxtWithoutVAt, false, 1, 1, null, Settings.DiacriticSupport));


                        string valueTxtVAt = CommonLoc.GetReportInvoiceTotalVATText();
                        string valueTxtVAtAmount = rData.TotalVAT.GetValueOrDefault().ToString("0.00", reportCulture);

                        valueTxtVAt = valueTxtVAt.PadRight((model.ReportLineCharCount - valueTxtVAtAmount.Length), ' ');
                        valueTxtVAt += valueTxtVAtAmount;

                        bytes.AddRange(Emitter.PrintLine(valueTxtVAt, false, 1, 1, null, Settings.DiacriticSupport));
                    }
                    


                    // Bold is switched on only around the total line and switched off right after,
                    // so the following lines print in normal weight.
                    bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold));
                    // The currency code passed to the total caption is fixed to "EUR".
                    string valueTxt = CommonLoc.GetReportInvoiceTotalText("EUR");
                    string valueTxtAmount = rData.TotalPayment.GetValueOrDefault().ToString("0.00", reportCulture);

                    valueTxt = valueTxt.PadRight((model.ReportLineCharCount - valueTxtAmount.Length), ' ');
                    valueTxt += valueTxtAmount;

                    bytes.AddRange(Emitter.PrintLine(valueTxt, false, 1, 1, null, Settings.DiacriticSupport));

                    
                    bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                    bytes.AddRange(Emitter.PrintLine(""));

                    string datetimeCashier = CommonLoc.GetReportInvoiceCashierText(rData.Issuer.Name);
                    bytes.AddRange(Emitter.PrintLine(datetimeCashier, false, 1, 1, null, Settings.DiacriticSupport));

                    if (rData.Copies > 0)
                    {
                        bytes.AddRange(Emitter.PrintLine($"{CommonLoc.GetReportInvoiceCopy()} {rData.Copies}", false, 1, 1, null, Settings.DiacriticSupport));
                    }


                    // Center alignment is followed straight away by left alignment, so the footer
                    // lines start out left aligned.
                    bytes.AddRange(Emitter.CenterAlign());
                    bytes.AddRange(Emitter.LeftAlign());
                    bytes.AddRange(Emitter.PrintLine(""));

                    //Print footer at the bottom
                    if(!string.IsNullOrEmpty(rData.FooterDescription))
                    {
                        
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(rData.FooterDescription ?? "", false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine(""));
                    }

                    foreach (var footerLine in model.FooterLines.OrderBy(o => o.Row))
                        bytes.AddRange(footerLine.GetBytes(Emitter, Settings.DiacriticSupport));


                    
                    // Printers with line feed support feed 3 lines before the full cut, and others
                    // get a plain full cut.
                    if (Settings.HasLFSupport)
                        bytes.AddRange(Emitter.FullCutAfterFeed(3));
                    else
                        bytes.AddRange(Emitter.FullCut());

                    //Open cash drawer on PIN2
                    bytes.AddRange(Emitter.CashDrawerOpenPin2(t1: 120, t2: 240));

                    // The drawer pulse is the last command in the stream, so it is sent only after
                    // the cut.
                    return bytes.ToArray();
                },
                onPrintFinished: onPrintFinished,
                onPrintingFailed: onPrintingFailed,
                documentId: data.Id,
                addCopy: addCopy,
                printReason: printReason,
                documentType: DocumentType.DeliveryNote

            );
        }
    }
}
