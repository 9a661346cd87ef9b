/*
 * Builds printable reports for invoices, gift card sales and delivery notes, and sends them to a
 * printer or to PDF. Each GetReport overload maps its DTO to a report data object and rewrites
 * placeholder tokens in the layout model's column expressions so they carry a number format. It
 * then fills copy counts, totals, advance labels, cashier and company data, and picks a report
 * class. GetModel resolves a stored layout by id, and falls back to the first stored layout.
 * Device printing waits on a shared semaphore that each job releases when it ends, while PDF
 * export widens the page and margins before rendering.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI;
using MediatR;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Reporting.Reports;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Common.Models;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Domain.Client.Entities;
using LinqToDB.Async;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        /// <summary>
        /// Rewrites the column expressions of the passed model in place, so the changes stay on
        /// that model object after the call returns.
        /// </summary>
        public async Task<XtraReport> GetReport(PosReportModel model, InvoiceDto data, bool preview = false)
        {
            try
            {
                // A null DTO returns null before any work is done; the callers of GetReportAsPDF
                // turn that into an empty byte array.
                if (data == null)
                    return null;

                // Falling back to a fresh parameter object lets the decimal and country settings
                // below be read without null checks.
                var commonParams = ParametersLoader.CommonParameters ?? new miteRen.Common.Models.CommonParamModel();
                ReportInvoiceData rData = Mapper.Map<InvoiceDto, ReportInvoiceData>(data);

                // If no cached country has a matching code, Customer.Country ends up null.
                if (rData.Customer != null && !string.IsNullOrEmpty(data.CustomerCountry))
                    rData.Customer.Country = CodeTableCacheService.Countries.FirstOrDefault(w => w.Code == data.CustomerCountry);

                foreach (ReportInvoiceItem item in rData.Items)
                {
                    // The VAT-liable flag needs both a liable customer and a fiscal invoice; a
                    // non-fiscal invoice always gets false.
                    item.IsCustomerVATLiable = data.CustomerVATLiability == Common.Enumerations.VATLiability.Yes && data.IsFiscalInvoice;
                    item.VATLiable4Decimals = commonParams.InvoicePrintPriceNumberOfDecimalsVAT == 1;
                }


                foreach (var line in model.ItemLines)
                {
                    foreach (var col in line.Cols)
                    {
                        // Tokens #190# to #198# are only rewritten when the same expression
                        // contains #119#. Because of the else-if, a column that gets price
                        // formatting skips the quantity rewrite even if it also holds #110#.
                        if ((commonParams.PriceIsFourDecimals ||
                            (commonParams.InvoicePrintPriceNumberOfDecimalsVAT == 1
                            && data.CustomerVATLiability == Common.Enumerations.VATLiability.Yes)) &&
                            col.IsExpression &&
                            col.Expression.Contains("#119#"))
                        {
                            // After the replacement the text reads #119!format#, which no longer
                            // matches "#119#". A second call with the same model therefore does
                            // not add the suffix twice.
                            col.Expression = col.Expression.Replace("#119#", $"#119!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#190#", $"#190!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#191#", $"#191!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#192#", $"#192!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#193#", $"#193!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#194#", $"#194!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#195#", $"#195!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#196#", $"#196!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#197#", $"#197!{PriceFormat}#");
                            col.Expression = col.Expression.Replace("#198#", $"#198!{PriceFormat}#");
                        }
                        else if (commonParams.QuantityNumberOfDecimals != 2 &&
                            col.IsExpression &&
                            col.Expression.Contains("#110#"))
                        {
                            col.Expression = col.Expression.Replace("#110#", $"#110!{QuantityFormat}#");
                        }

                    }
                }
                rData.Copies = await GetPrintCopyNumber(data.Id);

                // The check needs at least one multipurpose voucher with a positive value. Once it
                // passes, FillVoucherClause runs concurrently for every multipurpose item,
                // including those with zero or negative values.
                if (rData.Items.Any(w => w.VoucherType == Common.Enumerations.VoucherType.MultiPurpose && w.Value > 0))
                {
                    await Task.WhenAll(rData.Items.Where(w => w.VoucherType == Common.Enumerations.VoucherType.MultiPurpose).ToList().Select(FillVoucherClause));
                }

                // For example, a stored copy number of 3 becomes 2 when previewing.
                if (preview)
                    rData.Copies -= 1;

                CalculateVAT<ReportInvoiceData, ReportInvoiceItem>(rData, rData.IsFiscalInvoice);

                CalculateDiscounts<ReportInvoiceData, ReportInvoiceItem>(rData);
                ProcessAdvances<ReportInvoiceData, ReportInvoiceItem>(rData);


                // The cashier name is looked up in the in-memory cache; if it is not found, the
                // mapped issuer name stays.
                if (CodeTableCacheService.CashiersMap.TryGetValue(rData.CashierId, out var cashier))
                {
                    rData.Issuer.Name = cashier.Name;
                }


                await LoadCompanyInfo(rData);
                try
                {
                    // This reads rData.Company.VATNumber, so it comes after
                    // LoadCompanyInfo(rData). Any exception is swallowed, so the report is still
                    // built, only without QR data.
                    rData.ZOIQR = ReportHelper.GetQRCodeData(rData.ZOI, rData.Company.VATNumber, rData.IssueDateTime.GetValueOrDefault());
                }
                catch { }

                foreach (var payment in rData.Payments)
                {
                    if (CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(payment.PaymentMethod, out PaymentMethodDto paymentMethod))
                    {
                        // The payment method id is swapped for its display name; a missing name
                        // keeps the id.
                        payment.PaymentMethod = paymentMethod.Name ?? payment.PaymentMethod;
                    }
                }
                XtraReport rep = null;
                // Roll paper gets the narrow invoice layout and any other paper type gets the A4
                // layout. Country falls back to 0 when no common parameters are loaded.
                if (model.PaperType == Common.Enumerations.Report.PaperType.ROLLPAPER)
                {
                    rep = new InvoiceReport(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0); ;
                }
                else
                {
                    rep = new InvoiceA4Report(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0); ;
                }

                rep.DisplayName = data.GetFURSNumber(commonParams.Country);

                return rep;
            }
            catch (Exception e)
            {
                // Any failure above, including one from the awaited helpers, is rethrown with its
                // message and a fixed "Printing error" caption.
                throw new Common.UserFriendlyException(e.Message, "Printing error");
            }
        }
        /// <summary>
        /// Unlike the invoice path, this path reads the cashier and payment card names from the
        /// database through a fresh context rather than from the cache.
        /// </summary>
        public async Task<XtraReport> GetReport(PosReportModel model, GiftCardSaleDto data, bool preview = false)
        {
            try
            {
                using PosDbContext Context = await ContextFactory.CreateDbContextAsync();
                if (data == null)
                    return null;

                ReportGiftCardData rData = Mapper.Map<GiftCardSaleDto, ReportGiftCardData>(data);

                foreach (var line in model.ItemLines)
                {
                    foreach (var col in line.Cols)
                    {
                        // Every column is rewritten without checking IsExpression. The result no
                        // longer contains "#106#", so a repeated call does not stack the format.
                        col.Expression = col.Expression.Replace("#106#", "#106!N,NN0.00#");
                    }
                }

                var issuer = rData.Issuer;
                var cashier = await Context.Cashiers.FirstOrDefaultAsync(w => w.Id == rData.CashierId);
                // A missing cashier leaves an empty issuer name.
                issuer.Name = cashier?.Name ?? "";
                await LoadCompanyInfo(rData);

                // Each payment runs its own PaymentCards query. Iterating over a ToList snapshot
                // keeps the loop independent of the original collection.
                foreach (var payment in rData.Payments.ToList())
                {
                    PaymentCards? card = await Context.PaymentCards.Where(w => w.Id == payment.PaymentMethod).FirstOrDefaultAsync();
                    payment.PaymentMethod = card?.Name ?? payment.PaymentMethod;
                };
                return new GiftCardReport(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0);
            }
            catch (Exception e)
            {
                throw new Common.UserFriendlyException(e.Message, "Printing error");
            }
        }

        /// <summary>
        /// Follows the invoice flow. The differences are that the VAT-liable flag ignores fiscal
        /// status, only #119# and #110# are rewritten, and VAT comes from CalculateDeliveryNoteVAT.
        /// </summary>
        public async Task<XtraReport> GetReport(PosReportModel model, DeliveryNoteDto data, bool preview = false)
        {
            XtraReport report = null;
            try
            {
                using PosDbContext Context = await ContextFactory.CreateDbContextAsync();
                if (data == null)
                    return null;

                ReportDeliveryNoteData rData = Mapper.Map<DeliveryNoteDto, ReportDeliveryNoteData>(data);
                var param = ParametersLoader.CommonParameters ?? new miteRen.Common.Models.CommonParamModel();

                foreach (var item in rData.Items)
                {
                    item.IsCustomerVATLiable = data.CustomerVATLiability == Common.Enumerations.VATLiability.Yes;
                    item.VATLiable4Decimals = param.InvoicePrintPriceNumberOfDecimalsVAT == 1;
                }
                foreach (var line in model.ItemLines)
                {
                    foreach (var col in line.Cols)
                    {
                        if ((param.PriceIsFourDecimals ||
                            (param.InvoicePrintPriceNumberOfDecimalsVAT == 1
                            && data.CustomerVATLiability == Common.Enumerations.VATLiability.Yes)) &&
                            col.IsExpression &&
                            col.Expression.Contains("#119#"))
                        {
                            col.Expression = col.Expression.Replace("#119#", $"#119!{PriceFormat}#");
                        }
                        else if (param.QuantityNumberOfDecimals != 2 &&
                            col.IsExpression &&
                            col.Expression.Contains("#110#"))
                        {
                            col.Expression = col.Expression.Replace("#110#", $"#110!{QuantityFormat}#");
                        }


                    }
                }
                // As with invoices, a preview lowers the copy number by one.
                rData.Copies = await GetPrintCopyNumber(data.Id);
                if (preview)
                    rData.Copies -= 1;


                CalculateDeliveryNoteVAT(rData);

                CalculateDiscounts<ReportDeliveryNoteData, ReportDeliveryNoteItem>(rData);
                ProcessAdvances<ReportDeliveryNoteData, ReportDeliveryNoteItem>(rData);

                var issuer = rData.Issuer;
                // The cashier comes from the database here; a missing row gives an empty issuer
                // name.
                var cashier = await Context.Cashiers.Where(w => w.Id == rData.CashierId).FirstOrDefaultAsync();
                issuer.Name = cashier?.Name ?? "";
                await LoadCompanyInfo(rData);

                // This constructor takes the country before the model and data, unlike the invoice
                // report classes.
                report = new DeliveryNoteA4Report(PosReportProvider, LocalizerFactory, param.Country, model, rData);
                return report;
            }
            catch (Exception e)
            {
                throw new Common.UserFriendlyException(e.Message, "Printing error");
            }
        }
        private XtraReport GetTestReport(PosReportModel model)
        {
            // Uses the first sample record from GetDefaultData, so a layout can be rendered
            // without a real document. No try block guards the QR step here.
            ReportInvoiceData rData = new ReportInvoiceData().GetDefaultData().First();
            rData.ZOIQR = ReportHelper.GetQRCodeData(rData.ZOI, rData.Company.VATNumber, rData.IssueDateTime.GetValueOrDefault());

            return new InvoiceReport(PosReportProvider, LocalizerFactory, model, rData, ParametersLoader.CommonParameters?.Country ?? 0);
        }
        public async Task<byte[]> GetReportAsPDF(string model, InvoiceDto data, bool preview = false)
        {
            // Items are sorted by ConsecutiveNr on the caller's DTO itself, before mapping, so the
            // printed line order follows that number.
            data.Items = data.Items.OrderBy(x => x.ConsecutiveNr).ToList();
            // GetModel falls back to the first stored layout, so an unknown name still renders;
            // null only comes back when no layouts exist at all.
            PosReportModel reportModel = await GetModel(model);
            if (reportModel == null)
                return Array.Empty<byte>();

            XtraReport rep = await GetReport(reportModel, data, preview);
            if (rep == null)
                return Array.Empty<byte>();

            // The page grows by 100 in width and each margin by 50, in the report's own units. For
            // example, a left margin of 20 becomes 70.
            rep.PageWidth += 100;
            rep.Margins.Right += 50;
            rep.Margins.Left += 50;
            rep.Margins.Top += 50;
            rep.Margins.Bottom += 50;

            MemoryStream ms = new MemoryStream();
            // The document must be created before export; the PDF bytes are then copied out of the
            // memory stream.
            await rep.CreateDocumentAsync();
            await rep.ExportToPdfAsync(ms);
            return ms.ToArray();
        }

        public async Task<PosReportModel> GetModel(string report)
        {
            // The first query filters by id. Only if it returns nothing is the unfiltered list
            // queried, and its first entry taken.
            var posReport = (await GetReportModels(w => w.Id == report)).FirstOrDefault() ?? (await GetReportModels(null)).FirstOrDefault();
            if (posReport == null)
                return null;

            return GetModel(posReport);
        }

        public PosReportModel GetModel(miteRen.Core.Domain.Client.Entities.PosReport report)
        {
            // Json holds the serialized model; the lines are unpacked separately by
            // DeserializeLines. A report without layout JSON gets the default invoice layout. If
            // the JSON deserializes to null, an empty model is returned instead of null.
            var model = System.Text.Json.JsonSerializer.Deserialize<PosReportModel>(string.IsNullOrEmpty(report.Json) ? GetDefaultInvoiceReport(42) : report.Json);
            if (model != null)
            {
                model.DeserializeLines();
                return model;
            }
            return new PosReportModel();
        }

        /// <summary>
        /// The page and margin sizes are added to the passed report, so exporting the same instance
        /// twice widens it twice.
        /// </summary>
        public async Task<byte[]> PrintXtraReportAsPDF(XtraReport report, string documentId, DocumentType documentType, bool addCopy = true, string printReason = "")
        {
            MemoryStream stream = new();

            report.PageWidth += 100;
            report.Margins.Right += 50;
            report.Margins.Left += 50;
            report.Margins.Top += 50;
            report.Margins.Bottom += 50;

            await report.CreateDocumentAsync();
            await report.ExportToPdfAsync(stream);

            // The print copy is only recorded after the export has finished without throwing.
            if (addCopy)
                await AddPrintCopy(documentId, documentType, printReason);

            return stream.ToArray();
        }

        public async Task PrintXtraReport(XtraReport report, string documentId, DocumentType documentType, Func<Task> OnPrintFinished, Func<Task> OnPrintFailed, bool addCopy = true, string printReason = "", bool waitForPrint = false)
        {
            // Without a configured printer the method returns at once, and neither callback is
            // invoked.
            if (Printer == null)
                return;

            // The semaphore is taken on the caller's side and released inside the background task.
            // A following print call therefore waits until this job has finished or failed.
            await _printSemaphore.WaitAsync();

            var printTask = Task.Run(async () =>
            {
                try
                {
                    // The cash drawer opens only after Print returns, and the copy is recorded
                    // after that.
                    report.Print(Printer.PrinterName);

                    if (Settings.CashDrawerSupport)
                        await OpenCashDrawer("");

                    if (addCopy)
                        await AddPrintCopy(documentId, documentType, printReason);

                    await OnPrintFinished.Invoke();
                }
                catch
                {
                    // An exception from printing, the drawer, AddPrintCopy or OnPrintFinished all
                    // lead here. Because the release sits in finally, the semaphore is freed even
                    // if OnPrintFailed itself throws.
                    await OnPrintFailed.Invoke();
                }
                finally
                {
                    _printSemaphore.Release();
                }
            });

            // If the caller does not wait, the method returns once the semaphore is held, and the
            // outcome is only reported through the callbacks.
            if (waitForPrint)
                await printTask;
        }

        public async Task PrintXtraReport(XtraReport report, string printerId)
        {
            // This overload finds the printer by id. It takes no semaphore, opens no drawer and
            // records no copy.
            var printer = (await GetPrinters()).FirstOrDefault(f => f.Id.Equals(printerId));
            if (printer == null)
                return;

            report.Print(printer.PrinterName);
        }

        static void ProcessAdvances<T, TItem>(T data) where T : ReportBaseData<TItem> where TItem : ReportBaseItem
        {
            // Only items of type "V" with a negative value, a positive advance year and a
            // non-empty advance number are renamed.
            foreach (var item in data.Items.Where(w => w.Type == "V" &&
                                                       w.Value < 0 &&
                                                       w.AdvanceYear > 0 &&
                                                       !string.IsNullOrEmpty(w.AdvanceNumber)))
            {
                // For example, Name "Advance", AdvanceNumber "7" and AdvanceYear 5 give "Advance
                // (7.5)". Running this twice on the same data appends the suffix again.
                item.Name = $"{item.Name} ({item.AdvanceNumber}.{item.AdvanceYear})";
            }
        }
        /// <summary>
        /// Renders the invoice (or its issue note) to ESC/POS bytes and passes them to the ESC print
        /// path.
        /// </summary>
        public Task PrintESCReport(PosReportModel model, InvoiceDto data,
            Func<Task> onPrintFinished, Func<Task> onPrintingFailed,
            bool addCopy = true, string printReason = "", bool waitForPrint = false,
            bool issueNote = false)
        {
            // The byte rendering sits inside the delegate, so it runs when BasePrintESCReport
            // invokes it. The document type passed is Invoice even when issueNote is set.
            return BasePrintESCReport(async () =>
            {
                return await CreateBytePrintInvoice(model, data, issueNote);
            }, onPrintFinished, onPrintingFailed, data.Id, addCopy, printReason, waitForPrint, Common.Enumerations.DocumentType.Invoice);
        }
    }
}
