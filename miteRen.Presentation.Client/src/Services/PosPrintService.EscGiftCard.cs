/*
 * Builds a gift card sale receipt as one byte array of printer commands, inside the builder
 * delegate handed to BasePrintESCReport. The sale DTO is mapped to report data, then enriched from
 * a fresh database context: the cashier's name and each payment card's name are filled in, and
 * company info is loaded. The model then receives that data through WriteSegments before any bytes
 * are produced. The byte stream runs from header lines through the customer block, item rows, bold
 * total, payment lines and cashier text, to footer lines, a paper cut and a cash drawer pulse. The
 * delivery note overload forwards to another PrintESCReport overload with do-nothing callbacks.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.ApplicationModel;
using LinqToDB.Async;
using miteRen.Common.DTOs;
using miteRen.Device.Common.Reporting;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using Device = Microsoft.Maui.Controls.Device;

namespace miteRen.Presentation.Client.Services;

public partial class PosPrintService : IPosPrintService
{
    public Task PrintESCReport(PosReportModel model, GiftCardSaleDto data, bool addCopy = true, string printReason = "") =>
        BasePrintESCReport(async () =>
        {
            await using var Context = await ContextFactory.CreateDbContextAsync();
            var CommonLoc = GetReportLocalizer(model, false);
            var reportCulture = GetReportCulture(model, false);
            
            var rData = Mapper.Map<GiftCardSaleDto, ReportGiftCardData>(data);
            
            foreach (var itemModel in model.ItemLines)
            {
                foreach (var c in itemModel.Cols)
                {
                    // Appends the price format to the #106# token in every column expression,
                    // changing the shared model in place; a later call finds no #106# left to
                    // rewrite.
                    c.Expression = c.Expression.Replace("#106#", "#106!"+PriceFormat+"#");
                }
            }
            var Issuer = rData.Issuer;
            // FirstAsync throws when no cashier has this Id, so the whole build fails rather than
            // printing an empty issuer name.
            var cashier = await Context.Cashiers.Where(w => w.Id == rData.CashierId).FirstAsync();
            Issuer.Name = cashier.Name;

            await LoadCompanyInfo(rData);
            
            foreach (var p in rData.Payments.ToList())
            {
                // Each payment's PaymentMethod arrives holding a payment card Id and is
                // overwritten with that card's name, which the payment lines use as their label.
                var pc = await Context.PaymentCards.Where(w => w.Id == p.PaymentMethod).FirstAsync();
                p.PaymentMethod = pc.Name;
            }
            
            // Runs after the cashier name and company info are set, so those values are already in
            // rData when the model receives it.
            model.WriteSegments(rData);

            var printHelper = new PrintHelper(new PosHardwarePrinterSettings()
            {
                LineCharCount = model.ReportLineCharCount,
            },Emitter);
            
            List<byte> bytes = [];
            bytes.AddRange(Emitter.LeftAlign());

            int printCodePage = 18;
            
            bytes.AddRange(Emitter.CodePage(printCodePage));
            
            foreach (var h in model.HeaderLines.OrderBy(o=>o.Row))
            {
                bytes.AddRange(h.GetBytes(Emitter,Settings.DiacriticSupport));
            }
            
            bytes.AddRange(Emitter.PrintLine("")); 
            bytes.AddRange(Emitter.PrintLine(""));
            
            // The customer block is skipped both for an empty CustomerId and for the value "0";
            // inside it, each line prints only when its field is non-empty.
            if (!string.IsNullOrEmpty(rData.CustomerId) && rData.CustomerId != "0")
            {
                if (!string.IsNullOrEmpty(rData.Customer.Name))
                {
                    bytes.AddRange(Emitter.PrintLine(CommonLoc.GetReportInvoiceBuyer()+" "+rData.Customer.Name,smallFont: Settings.DiacriticSupport));
                }
                if (!string.IsNullOrEmpty(rData.Customer.Address))
                {
                    bytes.AddRange(Emitter.PrintLine("     : "+rData.Customer.Address,smallFont: Settings.DiacriticSupport));
                }
                if (!string.IsNullOrEmpty(rData.Customer.Post))
                {
                    bytes.AddRange(Emitter.PrintLine("     : "+rData.Customer.Post+" "+rData.Customer.City,smallFont: Settings.DiacriticSupport));
                }
            }

            bytes.AddRange(Emitter.PrintLine(""));

            // Captions print once, one per item line template in Row order, under a separator
            // line.
            if (model.PrintItemCaptions)
            {
                bytes.AddRange(printHelper.CharLine());
                foreach (var itemModel in model.ItemLines.OrderBy(o => o.Row))
                {
                    bytes.AddRange(itemModel.GetCaptionBytes(Emitter, Settings.DiacriticSupport));
                }
            }

            if (model.ItemSeperatorLine)
            {
                bytes.AddRange(printHelper.CharLine());
            }
            
            // Every sale item is rendered through all item line templates in Row order, so each
            // item may span several printed lines.
            foreach (var item in rData.Items)
            {
                foreach (var itemModel in model.ItemLines.OrderBy(o => o.Row))
                {
                    bytes.AddRange(itemModel.GetItemBytes(Emitter,item, Settings.DiacriticSupport));
                }
            }

            if (model.ItemSeperatorLine)
            {
                bytes.AddRange(printHelper.CharLine());
            }

            bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold));
            string total = CommonLoc.GetReportInvoiceTotalText("EUR");
            var ptotal = rData.TotalPayment.GetValueOrDefault().ToString("0.00", reportCulture);
            // Right-aligns the amount: with a 32-character line and "12.50", the label is padded
            // to 27 characters and the amount fills the last 5. A label already longer than that
            // is not cut.
            total = total.PadRight(model.ReportLineCharCount - ptotal.Length, ' ');
            total += ptotal;
            bytes.AddRange(Emitter.PrintLine(total,smallFont: Settings.DiacriticSupport));
            bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

            if (rData.Payments.Any())
            {
                foreach (var p in rData.Payments)
                {
                    // Lines of 32 characters or fewer use the short payment method text.
                    string pMethod = model.ReportLineCharCount <= 32 ? CommonLoc.GetReportInvoicePaymentMethodTextShort(p.PaymentMethod) : CommonLoc.GetReportInvoicePaymentMethodText(p.PaymentMethod);
                    var amt = p.Amount.GetValueOrDefault().ToString("0.00", reportCulture);
                    pMethod = pMethod.PadRight(model.ReportLineCharCount - amt.Length, ' ');
                    pMethod += amt;
                    bytes.AddRange(Emitter.PrintLine(pMethod, smallFont: Settings.DiacriticSupport));
                }
            }

            bytes.AddRange(Emitter.PrintLine(""));
            
            string footer = CommonLoc.GetReportInvoiceCashierText(rData.Issuer.Name);
            bytes.AddRange(Emitter.PrintLine(footer,smallFont: Settings.DiacriticSupport));

            bytes.AddRange(Emitter.CenterAlign());
            bytes.AddRange(Emitter.LeftAlign());
            
            bytes.AddRange(Emitter.PrintLine(""));

            foreach (var h in model.FooterLines.OrderBy(o=>o.Row))
            {
                bytes.AddRange(h.GetBytes(Emitter,Settings.DiacriticSupport));
            }
            
            // Printers with LF support feed 3 lines before the full cut; others get a plain full
            // cut.
            if (Settings.HasLFSupport)
            {
                bytes.AddRange(Emitter.FullCutAfterFeed(3));
            }
            else
            {
                bytes.AddRange(Emitter.FullCut());
            }
            // Sends the drawer-open pulse on pin 2 after the cut, for every receipt.
            bytes.AddRange(Emitter.CashDrawerOpenPin2());

            return bytes.ToArray();
        }, () =>
        {
            return Task.CompletedTask;
        }, () =>
        {
            return Task.CompletedTask;
        }, data.Id, addCopy, printReason);

    /// <summary>
    /// Passes no-op callbacks in both callback slots, as the gift card overload does.
    /// </summary>
    public Task PrintESCReport(PosReportModel model, DeliveryNoteDto data, bool addCopy = true, string printReason = "") =>
        PrintESCReport(model, data, () => Task.CompletedTask, () => Task.CompletedTask, addCopy, printReason);
}
