/*
 * Builds a register report as one ESC/POS byte array and passes it, with the finish and failure
 * callbacks, to BasePrintESCReport. For each entry in ReportList it prints header lines, then for
 * each day an optional invoice table, a VAT-rate table and a payment table, then the entry's own
 * VAT and payment totals. After all entries it prints the received-advance, used-advance and
 * advance-VAT tables, each only when its list has items, then any external payment receipt text,
 * then a paper cut. Every table divides ReportLineCharCount into eighths. Each cell is written
 * with Print and padded, so a row fills the line and wraps on its own.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using System.Globalization;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        /// <summary>
        /// Returns the task from BasePrintESCReport. The report bytes come from the lambda passed
        /// to it, so nothing is built until that method invokes it. model supplies the line width
        /// and the localizer and culture choice, and data supplies every printed value.
        /// </summary>
        public Task PrintESCReport(PosReportModel model, RegisterReportDataListDto data, Func<Task> onPrintFinished, Func<Task> onPrintingFailed)
        {
            return BasePrintESCReport(
                async () =>
                {
                    // All section titles and column labels come from this localizer. Amounts below
                    // are formatted with ToString("0.00") without a provider, so their decimal
                    // separator follows the current thread culture.
                    CommonLocalizer localizer = GetReportLocalizer(model, false);
                    CultureInfo culture = GetReportCulture(model, false);
                    // The helper gets only the report line width and the same Emitter. Below it is
                    // used only for the CharLine('-') separators between titles, rows and totals.
                    PrintHelper printHelper = new(new PosHardwarePrinterSettings() { LineCharCount = model.ReportLineCharCount }, Emitter);

                    // Commands and text are appended in print order and turned into an array once
                    // at the end, so the order of AddRange calls is the order on paper.
                    List<byte> byteResult = new();

                    // Alignment is set once, before any text, and holds for the whole report.
                    byteResult.AddRange(Emitter.LeftAlign());

                    // Passed unchanged to Emitter.CodePage. Changing it changes the character
                    // table used for every line that follows.
                    int cd = 18;

                    byteResult.AddRange(Emitter.CodePage(cd));

                    // Leaves a blank line ahead of the report title.
                    byteResult.AddRange(Emitter.PrintLine("", false));
                    byteResult.AddRange(Emitter.PrintLine(localizer.GetReportRegisterFinishHeaderInvoiceOverview(), false, useDiacritics: Settings.DiacriticSupport));

                    // Each entry produces its own header, its per-day sections and its entry
                    // totals. With an empty ReportList the output goes straight from the title to
                    // the advance sections.
                    foreach (RegisterReportDataDto fiscal in data.ReportList)
                    {
                        // The timestamp is the time of printing, taken from DateTime.Now on each
                        // pass, not a value from the data. Every entry repeats it, and a minute
                        // past nine prints its time part as 09:01.
                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishHeaderDate()}: {DateTime.Now:dd.MM.yyyy HH:mm}", false, useDiacritics: Settings.DiacriticSupport));
                        // GetValueOrDefault turns a missing DateFrom or DateTo into DateTime's
                        // default value, so the period line is still printed when either is null.
                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishHeaderFromDate()} {fiscal.DateFrom.GetValueOrDefault().ToShortDateStringSlo()} {localizer.GetReportRegisterFinishHeaderToDate()} {fiscal.DateTo.GetValueOrDefault().ToShortDateStringSlo()}", false, useDiacritics: Settings.DiacriticSupport));
                        // The cashier line is printed only when CashierId is neither null nor
                        // empty. The text shown is the Cashier value, not the id.
                        if (!string.IsNullOrEmpty(fiscal.CashierId))
                        {
                            byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishHeaderForCashier()}: " + fiscal.Cashier, false, useDiacritics: Settings.DiacriticSupport));
                        }

                        // A blank line separates the entry header from its first day section.
                        byteResult.AddRange(Emitter.PrintLine("", false));

                        // Each day gets up to three blocks in fixed order: the invoice table when
                        // enabled, the VAT-rate table, then the payment table. An entry with no
                        // DayData goes straight to its totals.
                        foreach (RegisterReportDayDataDto days in fiscal.DayData)
                        {
                            #region Summary by Fiscals

                            // ShowAllInvoices belongs to data, not to an entry or a day, so it
                            // turns the invoice table on or off for every day of every entry. The
                            // VAT and payment blocks below are printed either way.
                            if (data.ShowAllInvoices)
                            {
                                // The line is split into eight equal units, and each table uses
                                // 3+2+1+2 or 2+2+2+2 of them. At 48 characters a unit is 6, so the
                                // columns are 18, 12, 6 and 12 wide. Integer division leaves a
                                // remainder, which the last column takes so rows fill the line.
                                int charA = model.ReportLineCharCount / 8;

                                // Rows are written with Print, not PrintLine, so no line break is
                                // added here. Each row is padded to the full line width so that
                                // the next row starts on a new printer line. PadRight never
                                // truncates, so a value longer than its column shifts the rest of
                                // the row.
                                byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishDayInvoicesNumber().PadRight(charA * 3), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithoutVAT().PadRight(charA * 2), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonVAT().PadRight(charA), useDiacritics: Settings.DiacriticSupport));
                                // The last column is the line width minus six units. With 50
                                // characters the unit is 6, so this column gets 50 - 36 = 14.
                                byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithVAT().PadRight(model.ReportLineCharCount - charA * 6), useDiacritics: Settings.DiacriticSupport));
                                // A dashed line separates the column titles from the invoice rows,
                                // and another after the loop separates the rows from the day
                                // totals.
                                byteResult.AddRange(printHelper.CharLine('-'));

                                // One row per invoice. With an empty Invoices list the header is
                                // followed directly by both separators and a totals row of 0.00
                                // values.
                                foreach (RegisterReportInvoiceDto invoices in days.Invoices)
                                {
                                    byteResult.AddRange(Emitter.Print(invoices.FURSNumber.PadRight(charA * 3), useDiacritics: Settings.DiacriticSupport));
                                    // A null amount prints as 0.00. The "0.00" format always shows
                                    // two decimals, so 7 prints as 7.00 and 12.3 as 12.30.
                                    byteResult.AddRange(Emitter.Print((invoices.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charA * 2), useDiacritics: Settings.DiacriticSupport));
                                    byteResult.AddRange(Emitter.Print((invoices.VAT ?? 0).ToString("0.00").PadRight(charA), useDiacritics: Settings.DiacriticSupport));
                                    byteResult.AddRange(Emitter.Print((invoices.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charA * 6), useDiacritics: Settings.DiacriticSupport));
                                }

                                byteResult.AddRange(printHelper.CharLine('-'));
                                // The totals row is labelled with the day's DateString. Its sums
                                // are recomputed from the invoice rows just printed, counting
                                // nulls as zero, so they match the listed rows.
                                byteResult.AddRange(Emitter.Print(days.DateString.PadRight(charA * 3), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print(days.Invoices.Sum(s => s.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charA * 2), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print(days.Invoices.Sum(s => s.VAT ?? 0).ToString("0.00").PadRight(charA), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print(days.Invoices.Sum(s => s.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charA * 6), useDiacritics: Settings.DiacriticSupport));

                                // Three empty lines separate the invoice table from the VAT-rate
                                // section.
                                byteResult.AddRange(Emitter.PrintLine("", false));
                                byteResult.AddRange(Emitter.PrintLine("", false));
                                byteResult.AddRange(Emitter.PrintLine("", false));
                            }
                            
                            #endregion

                            #region Summary by VAT Rates

                            // This uses the same eighth-of-line unit, split 2+2+2+2. At 32
                            // characters every column is 8 wide, and at 42 the columns are 10, 10,
                            // 10 and 12.
                            int charB = model.ReportLineCharCount / 8;
                            // The section title carries the day's DateString, the same text that
                            // labels the invoice totals row.
                            byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishDayVATSummaryByVATRates()} {days.DateString}", false, useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishDayVATSummaryVATRate().PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithoutVAT().PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonVAT().PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithVAT().PadRight(model.ReportLineCharCount - charB * 6), useDiacritics: Settings.DiacriticSupport));

                            byteResult.AddRange(printHelper.CharLine('-'));

                            // One row per VAT rate for the day, taken from days.VATSummary rather
                            // than from the invoices, so this table is printed even when the
                            // invoice table is off.
                            foreach (RegisterReportDataVATSummary day in days.VATSummary)
                            {
                                // A null RateString prints as an empty padded cell, which keeps
                                // the amounts in their columns.
                                byteResult.AddRange(Emitter.Print((day.RateString ?? "").PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print((day.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print((day.VAT ?? 0).ToString("0.00").PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print((day.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charB * 6), useDiacritics: Settings.DiacriticSupport));
                            }
                            byteResult.AddRange(printHelper.CharLine('-'));
                            // The rate cell of the totals row is left blank at its full width, so
                            // the three sums line up under their headers.
                            byteResult.AddRange(Emitter.Print("".PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            // Each sum runs over days.VATSummary with nulls as zero. An empty list
                            // gives 0.00 in every column.
                            byteResult.AddRange(Emitter.Print(days.VATSummary.Sum(s => s.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(days.VATSummary.Sum(s => s.VAT ?? 0).ToString("0.00").PadRight(charB * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(days.VATSummary.Sum(s => s.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charB * 6), useDiacritics: Settings.DiacriticSupport));

                            #endregion

                            #region Payment Summary

                            // Three empty lines follow the VAT totals row, the same spacing this
                            // report uses between every section.
                            byteResult.AddRange(Emitter.PrintLine("", false));
                            byteResult.AddRange(Emitter.PrintLine("", false));
                            byteResult.AddRange(Emitter.PrintLine("", false));

                            // Unlike the other tables, this one has no column-title row. The title
                            // line and a separator are followed straight by the payment rows.
                            byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishDayPaymentSummaryCashSpecification()} {days.DateString}", false, useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(printHelper.CharLine('-'));

                            // Payment rows split the unit 3+3+2. At 48 characters the name and
                            // amount columns take 18 each and the percent column 12, and at 42
                            // they take 15, 15 and 12.
                            int charC = model.ReportLineCharCount / 8;
                            foreach (RegisterReportDataPaymentSummary day in days.PaymentSummary)
                            {
                                // PaymentName is printed as given, padded to three units.
                                byteResult.AddRange(Emitter.Print(day.PaymentName.PadRight(charC * 3), useDiacritics: Settings.DiacriticSupport));
                                byteResult.AddRange(Emitter.Print((day.Amount ?? 0).ToString("0.00").PadRight(charC * 3), useDiacritics: Settings.DiacriticSupport));
                                // PercentOfTotal is printed as supplied, not computed here from
                                // Amount. The percent sign is appended after formatting, so 37.5
                                // prints as 37.50%.
                                byteResult.AddRange(Emitter.Print(((day.PercentOfTotal ?? 0).ToString("0.00") + "%").PadRight(model.ReportLineCharCount - charC * 6), useDiacritics: Settings.DiacriticSupport));
                            }

                            byteResult.AddRange(printHelper.CharLine('-'));
                            // The total label takes the name column, so the sum after it lines up
                            // with the amounts.
                            byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonTotal().PadRight(charC * 3), useDiacritics: Settings.DiacriticSupport));
                            // This total is the sum of the listed Amounts, with nulls counted as
                            // zero. The empty padding fills the percent column so the row still
                            // spans the full line.
                            byteResult.AddRange(Emitter.Print(days.PaymentSummary.Sum(s => s.Amount ?? 0).ToString("0.00").PadRight(charC * 3), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(("").PadRight(model.ReportLineCharCount - charC * 6), useDiacritics: Settings.DiacriticSupport));

                            // Three empty lines close the day, before the next day's blocks or the
                            // entry totals.
                            byteResult.AddRange(Emitter.PrintLine("", false));
                            byteResult.AddRange(Emitter.PrintLine("", false));
                            byteResult.AddRange(Emitter.PrintLine("", false));

                            #endregion
                        }

                        #region Sum

                        // Entry totals reuse the 2+2+2+2 layout of the daily VAT table. They read
                        // fiscal.VATSummary, the entry's own list, rather than summing the day
                        // tables above.
                        int vatColumnUnit = model.ReportLineCharCount / 8;

                        // This title carries no date, because the section covers the whole entry.
                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishVATSummaryByVATRates()}", false, useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishDayVATSummaryVATRate().PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithoutVAT().PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonVAT().PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithVAT().PadRight(model.ReportLineCharCount - vatColumnUnit * 6), useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(printHelper.CharLine('-'));

                        // One row per rate in the entry's VATSummary. A null RateString prints
                        // blank and null amounts print as 0.00.
                        foreach (RegisterReportDataVATSummary fiscalTotal in fiscal.VATSummary)
                        {
                            byteResult.AddRange(Emitter.Print((fiscalTotal.RateString ?? "").PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((fiscalTotal.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((fiscalTotal.VAT ?? 0).ToString("0.00").PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((fiscalTotal.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - vatColumnUnit * 6), useDiacritics: Settings.DiacriticSupport));
                        }
                        byteResult.AddRange(printHelper.CharLine('-'));
                        // The blank rate cell shifts the sums under their headers, as in the daily
                        // totals row.
                        byteResult.AddRange(Emitter.Print("".PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        // Sums run over the rows of fiscal.VATSummary just printed, so they agree
                        // with that table and not necessarily with the day totals.
                        byteResult.AddRange(Emitter.Print(fiscal.VATSummary.Sum(s => s.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(fiscal.VATSummary.Sum(s => s.VAT ?? 0).ToString("0.00").PadRight(vatColumnUnit * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(fiscal.VATSummary.Sum(s => s.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - vatColumnUnit * 6), useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));

                        // The entry payment section follows the daily layout: a title, a separator
                        // and the rows, with no column-title row.
                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishPaymentSummaryCashSpecification()}", false, useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(printHelper.CharLine('-'));

                        // The 3+3+2 split again. At 32 characters the columns are 12, 12 and 8.
                        int paymentColumnUnit = model.ReportLineCharCount / 8;
                        foreach (RegisterReportDataPaymentSummary day in fiscal.PaymentSummary)
                        {

                            // One row per payment in the entry's PaymentSummary, with the name
                            // padded to three units.
                            byteResult.AddRange(Emitter.Print(day.PaymentName.PadRight(paymentColumnUnit * 3), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((day.Amount ?? 0).ToString("0.00").PadRight(paymentColumnUnit * 3), useDiacritics: Settings.DiacriticSupport));
                            // The percentage comes from the data and gets a percent sign after
                            // two-decimal formatting.
                            byteResult.AddRange(Emitter.Print(((day.PercentOfTotal ?? 0).ToString("0.00") + "%").PadRight(model.ReportLineCharCount - paymentColumnUnit * 6), useDiacritics: Settings.DiacriticSupport));
                        }

                        byteResult.AddRange(printHelper.CharLine('-'));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonTotal().PadRight(paymentColumnUnit * 3), useDiacritics: Settings.DiacriticSupport));
                        // The total sums fiscal.PaymentSummary Amounts with nulls as zero and is
                        // independent of the daily payment totals.
                        byteResult.AddRange(Emitter.Print(fiscal.PaymentSummary.Sum(s => s.Amount ?? 0).ToString("0.00").PadRight(paymentColumnUnit * 3), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(("").PadRight(model.ReportLineCharCount - paymentColumnUnit * 6), useDiacritics: Settings.DiacriticSupport));

                        // Three empty lines close the entry before the next entry's header or the
                        // advance sections.
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));


                        #endregion
                    }

                    #region Sum

                    // The three advance tables are printed once for the whole report, after every
                    // entry. Each appears only when its list has items, and an empty list prints
                    // nothing, not even its title.
                    if (data.AdvanceSummary.RecievedAdvances.Count != 0)
                    {
                        // Four 2-unit columns hold buyer, advance number, item and received
                        // amount, with the last one taking the division remainder.
                        int charNumber = model.ReportLineCharCount / 8;

                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishRecievedAdvancesSpecification()}", false, useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishRecievedAdvancesBuyer().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishRecievedAdvancesAdvanceNumber().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishRecievedAdvancesItem().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishRecievedAdvancesRecieved().PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(printHelper.CharLine('-'));

                        foreach (RegisterReportAdvanceSummaryData advance in data.AdvanceSummary.RecievedAdvances)
                        {
                            // The buyer cell joins the id in parentheses with the name, so id 12
                            // and name X print as "(12) X".
                            byteResult.AddRange(Emitter.Print($"({advance.CustomerId}) {advance.CustomerName}".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            // The advance number is InternalNumber, a dot, then Year, so 7 and a
                            // year value Y print as "7.Y".
                            byteResult.AddRange(Emitter.Print($"{advance.InternalNumber}.{advance.Year}".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(advance.ItemName.PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            // A null Recieved prints as 0.00.
                            byteResult.AddRange(Emitter.Print((advance.Recieved ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));
                        }

                        byteResult.AddRange(printHelper.CharLine('-'));

                        // Three blank 2-unit cells move the total under the amount column, which
                        // starts at six units, character 36 on a 48-character line.
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        // The total sums Recieved over every listed advance, counting nulls as
                        // zero.
                        byteResult.AddRange(Emitter.Print(data.AdvanceSummary.RecievedAdvances.Sum(s => s.Recieved ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));


                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                    }

                    // Used advances get the same layout as received ones. The table is printed
                    // only when UsedAdvances has items, and its amount column shows Used.
                    if (data.AdvanceSummary.UsedAdvances.Count != 0)
                    {
                        int charNumber = model.ReportLineCharCount / 8;

                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishUtilizedAdvancesSpecification()}", false, useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishUtilizedAdvancesBuyer().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishUtilizedAdvancesAdvanceNumber().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishUtilizedAdvancesItem().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishUtilizedAdvancesUsed().PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(printHelper.CharLine('-'));

                        foreach (RegisterReportAdvanceSummaryData advance in data.AdvanceSummary.UsedAdvances)
                        {
                            // Buyer and advance number use the same "(id) name" and "number.year"
                            // forms as the received table.
                            byteResult.AddRange(Emitter.Print($"({advance.CustomerId}) {advance.CustomerName}".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print($"{advance.InternalNumber}.{advance.Year}".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print(advance.ItemName.PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            // A null Used prints as 0.00.
                            byteResult.AddRange(Emitter.Print((advance.Used ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));
                        }

                        byteResult.AddRange(printHelper.CharLine('-'));

                        // Three blank cells move the total under the used-amount column.
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print($"".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        // The total sums Used over every listed advance, counting nulls as zero.
                        byteResult.AddRange(Emitter.Print(data.AdvanceSummary.UsedAdvances.Sum(s => s.Used ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));


                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                    }

                    // The advance VAT table uses the 2+2+2+2 layout of the other VAT tables and is
                    // printed only when AdvanceVATSummary has items.
                    if (data.AdvanceSummary.AdvanceVATSummary.Count != 0)
                    {
                        int charNumber = model.ReportLineCharCount / 8;

                        byteResult.AddRange(Emitter.PrintLine($"{localizer.GetReportRegisterFinishAdvanceVATSummarySpecification()}", false, useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishAdvanceVATSummaryVATRate().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithoutVAT().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonVAT().PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(localizer.GetReportRegisterFinishCommonWithVAT().PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));

                        byteResult.AddRange(printHelper.CharLine('-'));

                        foreach (RegisterReportDataVATSummary advancesVAT in data.AdvanceSummary.AdvanceVATSummary)
                        {
                            // A null RateString prints as an empty padded cell, and null amounts
                            // below print as 0.00.
                            byteResult.AddRange(Emitter.Print((advancesVAT.RateString ?? "").PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((advancesVAT.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((advancesVAT.VAT ?? 0).ToString("0.00").PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                            byteResult.AddRange(Emitter.Print((advancesVAT.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));
                        }
                        byteResult.AddRange(printHelper.CharLine('-'));
                        byteResult.AddRange(Emitter.Print("".PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        // Each sum runs over AdvanceVATSummary with nulls as zero, matching the
                        // rows above.
                        byteResult.AddRange(Emitter.Print(data.AdvanceSummary.AdvanceVATSummary.Sum(s => s.ValueWithoutVAT ?? 0).ToString("0.00").PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(data.AdvanceSummary.AdvanceVATSummary.Sum(s => s.VAT ?? 0).ToString("0.00").PadRight(charNumber * 2), useDiacritics: Settings.DiacriticSupport));
                        byteResult.AddRange(Emitter.Print(data.AdvanceSummary.AdvanceVATSummary.Sum(s => s.ValueWithVAT ?? 0).ToString("0.00").PadRight(model.ReportLineCharCount - charNumber * 6), useDiacritics: Settings.DiacriticSupport));


                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                        byteResult.AddRange(Emitter.PrintLine("", false));
                    }

                    // Text in SIXPaymentsReciept is printed after all tables, one PrintLine per
                    // line. Nothing is printed when it is null or empty.
                    if (!string.IsNullOrEmpty(data.SIXPaymentsReciept))
                    {
                        // Splitting on "\r\n" with RemoveEmptyEntries drops blank lines, so
                        // "A\r\n\r\nB" prints A and B with no gap. Text separated only by "\n" is
                        // not split and reaches PrintLine as one piece.
                        foreach (string recieptLine in data.SIXPaymentsReciept.Split("\r\n", StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Receipt lines are printed as given, without padding to the report
                            // width.
                            byteResult.AddRange(Emitter.PrintLine(recieptLine, false, useDiacritics: Settings.DiacriticSupport));
                        }
                    }

                    #endregion

                    // The cut is the last command in the array. When HasLFSupport is set, the cut
                    // that includes a feed of 3 is used; otherwise a plain full cut follows the
                    // last line.
                    if (Settings.HasLFSupport)
                    {
                        byteResult.AddRange(Emitter.FullCutAfterFeed(3));
                    }
                    else
                    {
                        byteResult.AddRange(Emitter.FullCut());
                    }

                    // The lambda has no other await, so the bytes are built synchronously and this
                    // only fits the async signature with an already completed task.
                    await Task.CompletedTask;

                    // The whole report, cut included, is returned as one array for
                    // BasePrintESCReport to send.
                    return byteResult.ToArray();
                }, onPrintFinished, onPrintingFailed, null, false, null, false, DocumentType.Invoice);

        }

    }
}
