/*
 * Turns card-terminal transaction data, and any report bytes a caller generates, into printer
 * command bytes through Emitter, and sends them to Printer. Every print path follows the same
 * order: build the bytes, wait on _printSemaphore, call Printer.Write, then start a background
 * task that calls Printer.Print and releases the semaphore in its finally block. Holding the
 * semaphore from Write until Print finishes stops two jobs from mixing their bytes on the device.
 * The caller sees the outcome through callbacks, because print errors inside the background task
 * are caught there. waitForPrint only decides whether the caller awaits that task. The plain slip
 * path reads its text with POSTerminalHelper.ParseSlips, while the issuer path reads a JSON list
 * of terminal responses and adds customer lines from the mapped invoice data.
 */
using AutoMapper;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Reporting;
using miteRen.Device.Common.Utilities;
using System.Text;
using System.Text.Json;
using System.Linq;

namespace miteRen.Presentation.Client.Services
{
    public partial class PosPrintService : IPosPrintService
    {
        /// <summary>
        /// Sends the bytes from reportGenerator to the printer and reports the result through the
        /// two callbacks. If documentId is set and addCopy is true, a successful print also records
        /// a print copy. If Emitter or Printer is null, the method returns without calling
        /// anything.
        /// </summary>
        private async Task BasePrintESCReport(Func<Task<byte[]>> reportGenerator, Func<Task> onPrintFinished, Func<Task> onPrintingFailed, string? documentId = null, bool addCopy = false, string? printReason = null, bool waitForPrint = false, DocumentType documentType = default)
        {
            // Tracks whether this method still owns the semaphore, so the outer catch releases it
            // only while it does. Once the background task takes over, the task releases it.
            bool semaphoreHeld = false;
            try
            {
                if (Emitter == null || Printer == null) return;

                // Connecting and report generation are both started before the semaphore wait, so
                // they overlap with the time spent waiting for another print job to finish.
                Task<bool> connectTask = Printer.Connect();
                Task<byte[]> reportTask = reportGenerator.Invoke();
                await _printSemaphore.WaitAsync();
                semaphoreHeld = true;
                byte[] reportBytes = await reportTask;

                bool connected = await connectTask;
                // On a failed connection nothing is written. The failure is instead raised inside
                // the background task, so it ends up in onPrintingFailed rather than in the
                // exception thrown to the caller.
                if (connected) Printer.Write(reportBytes);

                // From here the background task owns the semaphore. Clearing the flag first keeps
                // the outer catch from releasing it a second time.
                semaphoreHeld = false;
                Task printTask = Task.Run(async () =>
                {
                    try
                    {
                        // Each exception thrown in this block is caught below and becomes a call
                        // to onPrintingFailed. When waitForPrint is set, awaiting printTask
                        // therefore does not throw for these failures.
                        if (!connected) throw new Exception(Printer.LastErrorMessage);
                        if (!await Printer.Print("")) throw new Exception(Loc.GetExceptionPrintCannotPrint());
                        
                        if (addCopy && !string.IsNullOrEmpty(documentId))
                            await AddPrintCopy(documentId, documentType, $"{printReason}");

                        // A null callback is replaced by a completed task, so the await still
                        // works.
                        await (onPrintFinished?.Invoke() ?? Task.CompletedTask);
                    }
                    catch
                    {
                        await (onPrintingFailed?.Invoke() ?? Task.CompletedTask);
                    }
                    finally
                    {
                        _printSemaphore.Release();
                    }
                });

                if (waitForPrint)
                    await printTask;

            }
            catch (Exception ex)
            {
                // The semaphore is released only if the wait succeeded and ownership was not yet
                // handed to the background task. Any exception is then rethrown wrapped in a
                // UserFriendlyException carrying its message.
                if (semaphoreHeld) _printSemaphore.Release();
                throw new UserFriendlyException(ex.Message, "Printing error");
            }

        }


        /// <summary>
        /// Prints the card slip attached to an invoice. The invoice is first mapped to
        /// ReportInvoiceData and LoadCompanyInfo is awaited on it. With issuer set, the slip is
        /// printed with the customer header and the mapped data; otherwise it is printed from the
        /// serialized slip string alone.
        /// </summary>
        public async Task PrintESCPosSlip(PosReportModel model, InvoiceDto data, Func<Task> onPrintingFailed, bool issuer = false, bool waitForPrint = false)
        {
            try
            {
                var reportInvoiceData = Mapper.Map<InvoiceDto, ReportInvoiceData>(data);

                await LoadCompanyInfo(reportInvoiceData);

                // Only the issuer branch uses reportInvoiceData, since the other branch receives
                // just data.PosTerminalSlip.
                if (issuer)
                    await PrintESCPosTransactionIssuer(model, data.PosTerminalSlip, reportInvoiceData, onPrintingFailed, waitForPrint);
                else
                    await PrintESCPosTransaction(model, data.PosTerminalSlip, onPrintingFailed, waitForPrint);

            }
            catch (Exception ex)
            {
                throw new UserFriendlyException(ex.Message, "Printing error");
            }
        }

        /// <summary>
        /// Prints a slip that is already serialized, without invoice data, by passing it straight
        /// to PrintESCPosTransaction.
        /// </summary>
        public Task PrintESCPosSlip(PosReportModel model, string SerializedSlip, Func<Task> onPrintingFailed, bool waitForPrint = false)
        {

            try
            {
                return PrintESCPosTransaction(model, SerializedSlip, onPrintingFailed, waitForPrint);
            }
            catch (Exception ex)
            {
                throw new UserFriendlyException(ex.Message, "Printing error");
            }
        }


        /// <summary>
        /// Wraps the slip body from GetESCPosTransactionSlip with a code-page command and one blank
        /// line before and after it, then sends it as a single print job. The bytes are built
        /// before the semaphore is taken, so only Write and Print run while it is held.
        /// </summary>
        private async Task PrintESCPosTransaction(PosReportModel model, string transaction, Func<Task> onPrintingFailed, bool waitForPrint = false)
        {
            var defaultData = new ReportInvoiceData().GetDefaultData().First();

            if (Emitter != null && Printer != null)
            {
                List<byte> bytes = new();
                CodePage selectedCodePage = CodePage.PC852_LATIN2; // (18) PC852 - Latin 2

                bytes.AddRange(Emitter.CodePage(selectedCodePage));
                bytes.AddRange(Emitter.PrintLine(""));
                bytes.AddRange(GetESCPosTransactionSlip(model, transaction));
                bytes.AddRange(Emitter.PrintLine(""));

                // The semaphore is taken after the byte list is complete and released by the
                // background task once Print finishes or fails.
                await _printSemaphore.WaitAsync();
                Printer.Write(bytes.ToArray());
                Task printTask = Task.Run(async () =>
                {
                    // A failed Print calls onPrintingFailed without checking it for null, unlike
                    // BasePrintESCReport.
                    try { await Printer.Print(""); }
                    catch { await onPrintingFailed.Invoke(); }
                    finally { _printSemaphore.Release(); }
                });
                if (waitForPrint)
                    await printTask;
            }

        }

        /// <summary>
        /// Builds the printer bytes for every slip entry that POSTerminalHelper.ParseSlips returns.
        /// An entry with no Response prints its Text line by line, an entry whose Response has
        /// LocalPrint set prints a formatted transaction block, and any other entry adds nothing.
        /// If there are no entries, or Emitter or Printer is null, the method returns an empty
        /// array.
        /// </summary>
        private byte[] GetESCPosTransactionSlip(PosReportModel model, string transaction)
        {
            List<byte> bytes = new List<byte>();

            var slipContents = miteRen.Device.Common.Utilities.POSTerminalHelper.ParseSlips(transaction);

            if (Emitter != null && Printer != null && slipContents.Count > 0)
            {
                // Registers the code-page encodings with Encoding so that non-default code pages
                // can be resolved while the lines are encoded.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                foreach (var v in slipContents)
                {
                    var response = v.Response;

                    if (response == null)
                    {
                        // An entry with empty text prints nothing, not even the two blank lines.
                        if (!string.IsNullOrEmpty(v.Text))
                        {
                            bytes.AddRange(Emitter.PrintLine(""));
                            bytes.AddRange(Emitter.PrintLine(""));

                            // Splitting on all three line-ending forms keeps blank lines, because
                            // of StringSplitOptions.None, so the printed text has the same line
                            // breaks as the source. For example "A\r\n\nB" gives "A", "", "B".
                            var slipContentLines = v.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                            foreach (string line in slipContentLines)
                            {
                                bytes.AddRange(Emitter.PrintLine(line, false, 1, 1, null, Settings.DiacriticSupport));
                            }
                        }
                    }
                    else if (response.LocalPrint)
                    {
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));

                        var cdataSource = "";

                        // A card data source of "C" prints "Contactless" at the start of the line.
                        // Its length is then taken off the padding of the number that follows, so
                        // the number still ends at the right edge.
                        if (response.CardDataSource == "C")
                        {
                            cdataSource = "Contactless";
                            bytes.AddRange(Emitter.Print(cdataSource, null, Settings.DiacriticSupport));
                        }

                        string number = $"Št. potrdila: {response.TransactionNumber}";
                        // Example: with ReportLineCharCount 42 and "Contactless" printed (11
                        // characters), the number text is left-padded to 31 characters. A
                        // 17-character number text therefore gets 14 leading spaces.
                        bytes.AddRange(Emitter.Print(number.PadLeft(model.ReportLineCharCount - cdataSource.Length, ' '), null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine(""));

                        string amount1str = "";
                        if (!string.IsNullOrEmpty(response.CardNumber))
                        {
                            // This masks everything except the last four digits, e.g.
                            // "1234567890123456" becomes "xxxxxxxxxxxx3456". A number shorter than
                            // four characters throws.
                            string cardnumber = new string('x', response.CardNumber.Length - 4) + response.CardNumber.Substring(response.CardNumber.Length - 4);
                            amount1str = response.CompanyName + ": " + cardnumber;

                            bytes.AddRange(Emitter.Print(amount1str, null, Settings.DiacriticSupport));
                        }

                        // The amount is formatted with two decimals and group separators for the
                        // current culture, with " EUR" appended.
                        string amount1 = POSTerminalHelper.GetTransactionAmount(response.TransactionAmount1).ToString("n2") + " EUR";

                        // Fills the gap between the card text and the amount so the bold amount
                        // ends at the line width. Example: width 42, card text 20 characters and
                        // amount 9 characters give a padding of 13 characters. If the two texts
                        // together are longer than the width, the width is negative and PadLeft
                        // throws.
                        bytes.AddRange(Emitter.Print(" ".PadLeft(model.ReportLineCharCount - amount1.Length - amount1str.Length, ' '), null, Settings.DiacriticSupport));

                        // Bold is turned on just around the amount and turned off again right
                        // after it, so the lines that follow print in normal weight.
                        bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));
                        bytes.AddRange(Emitter.Print(amount1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                        bytes.AddRange(Emitter.PrintLine(""));
                        // TransactionDate is read as three 2-character pieces and TransactionTime
                        // as two, so they must be at least 6 and 4 characters long. For example a
                        // date of "ABCDEF" prints as "AB.CD.EF".
                        bytes.AddRange(Emitter.PrintLine($"TID:{response.TIDNumber} MID:{response.MIDNumber}    {response.TransactionDate.Substring(0, 2)}.{response.TransactionDate.Substring(2, 2)}.{response.TransactionDate.Substring(4, 2)} {response.TransactionTime.Substring(0, 2)}: {response.TransactionTime.Substring(2, 2)}", false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.PrintLine($"AID:{response.EMVAID}      APN:{response.CompanyName} ", false, 1, 1, null, Settings.DiacriticSupport));

                        var approved = $"Koda:{response.FullResponseCode}    AVT:{response.AuthorizationCode}";
                        bytes.AddRange(Emitter.Print(approved, null, Settings.DiacriticSupport));
                        // Transaction flags "01" and "02" print "Odobreno", and any other value,
                        // including null, prints "Zavrnjeno". The word is right-aligned into the
                        // width left over after the code text.
                        bytes.AddRange(Emitter.Print(("" + (new[] { "01", "02" }.Contains(response.TransactionFlag) ? "Odobreno" : "Zavrnjeno")).PadLeft(model.ReportLineCharCount - approved.Length, ' '), null, Settings.DiacriticSupport));
                        
                        bytes.AddRange(Emitter.PrintLine(""));
                    }
                }
                // One blank line is added after all entries, and only when at least one entry was
                // processed.
                bytes.AddRange(Emitter.PrintLine(""));
            }

            return bytes.ToArray();

        }




        /// <summary>
        /// Prints one slip per terminal response in the JSON text, and each slip is a separate
        /// semaphore-guarded job ending with a full cut. Each slip starts with the customer's name,
        /// address and post lines, word-wrapped. SignatureLinePrintFlag then chooses between an EMV
        /// detail block for "1" and a signature line for "0". If the JSON is the literal null,
        /// nothing prints.
        /// </summary>
        private async Task PrintESCPosTransactionIssuer(PosReportModel model, string transaction, ReportInvoiceData data, Func<Task> onPrintingFailed, bool waitForPrint = false)
        {
            var defaultData = new ReportInvoiceData().GetDefaultData().First();

            if (Emitter != null && Printer != null)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                var transactionSlips = JsonSerializer.Deserialize<List<POSTerminalResponse>>(transaction);

                if (transactionSlips != null)
                {
                    foreach (var slip in transactionSlips)
                    {
                        List<byte> bytes = new();
                        // The code page is given here as a plain number, while
                        // PrintESCPosTransaction uses the CodePage enum value.
                        int selectedCodePage = 18;

                        bytes.AddRange(Emitter.CodePage(selectedCodePage));
                        bytes.AddRange(Emitter.PrintLine(""));

                        // Width reserved for wrapped customer text. Example: ReportLineCharCount
                        // 42 gives 29.
                        int customerLinesNameTextLength = model.ReportLineCharCount - 13;

                        var customerNameLines = data.Customer.Name.Split(' ');
                        var lettercount = 0;

                        var customerNameLine = "";

                        // Greedy wrap: each word is added with a leading space while lettercount,
                        // which includes those spaces, stays below the limit. Example with limit
                        // 29: "Alpha" gives " Alpha" with count 6, then "Beta" (4 + 6 + 1 = 11)
                        // gives " Alpha Beta" with count 11.
                        foreach (var word in customerNameLines)
                        {
                            if ((word.Length + lettercount + 1) < customerLinesNameTextLength)
                            {
                                customerNameLine += " " + word;
                                lettercount += word.Length + 1;
                            }
                            else
                            {
                                // A word longer than the limit is split. Its head fills the
                                // current line, the line is printed, and the rest of the word
                                // starts the next line.
                                if (word.Length > customerLinesNameTextLength)
                                {
                                    customerNameLine += " " + word.Substring(0, customerLinesNameTextLength - lettercount - 1);

                                    if (slip.CardDataSource == "C")
                                    {
                                        // For contactless cards the text "Contactless",
                                        // left-padded to ReportLineCharCount - 1 characters, is
                                        // added to each name line printed.
                                        customerNameLine += "Contactless".PadLeft(model.ReportLineCharCount - 1, ' ');
                                    }

                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    customerNameLine = word.Substring(customerLinesNameTextLength - lettercount);
                                    lettercount = customerNameLine.Length - 1;
                                }
                                else
                                {
                                    if (slip.CardDataSource == "C")
                                    {
                                        customerNameLine += "Contactless".PadLeft(model.ReportLineCharCount - 1, ' ');
                                    }
                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    // A word that fits within the limit but not on the current
                                    // line starts a new line without a leading space.
                                    customerNameLine = word;
                                    lettercount = customerNameLine.Length - 1;
                                }

                            }
                            // The final line is printed when the current word equals the last word
                            // by value. So an earlier word with the same text as the last word
                            // also prints the current line at that point.
                            if (customerNameLines.Last() == word)
                            {
                                if (slip.CardDataSource == "C")
                                {
                                    customerNameLine += "Contactless".PadLeft(model.ReportLineCharCount - 1, ' ');
                                }
                                bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                            }
                        }

                        // Address and post are wrapped the same way as the name, but without the
                        // contactless marker.
                        var customerAddressLines = data.Customer.Address.Split(' ');
                        lettercount = 0;
                        customerNameLine = "";
                        foreach (var word in customerAddressLines)
                        {

                            if ((word.Length + lettercount + 1) < customerLinesNameTextLength)
                            {
                                customerNameLine += " " + word;
                                lettercount += word.Length + 1;
                            }
                            else
                            {
                                if (word.Length > customerLinesNameTextLength)
                                {
                                    customerNameLine += " " + word.Substring(0, customerLinesNameTextLength - lettercount - 1);
                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    customerNameLine = word.Substring(customerLinesNameTextLength - lettercount);
                                    lettercount = customerNameLine.Length - 1;
                                }
                                else
                                {
                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    customerNameLine = word;
                                    lettercount = customerNameLine.Length - 1;
                                }

                            }
                            if (customerAddressLines.Last() == word)
                            {
                                bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                            }
                        }
                        var customerPostLines = data.Customer.Post.Split(' ');
                        lettercount = 0;
                        customerNameLine = "";
                        foreach (var word in customerPostLines)
                        {

                            if ((word.Length + lettercount + 1) < customerLinesNameTextLength)
                            {
                                customerNameLine += " " + word;
                                lettercount += word.Length + 1;
                            }
                            else
                            {
                                if (word.Length > customerLinesNameTextLength)
                                {
                                    customerNameLine += " " + word.Substring(0, customerLinesNameTextLength - lettercount - 1);
                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    customerNameLine = word.Substring(customerLinesNameTextLength - lettercount);
                                    lettercount = customerNameLine.Length - 1;
                                }
                                else
                                {
                                    bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                                    customerNameLine = word;
                                    lettercount = customerNameLine.Length - 1;
                                }

                            }
                            if (customerPostLines.Last() == word)
                            {
                                bytes.AddRange(Emitter.PrintLine(customerNameLine, false, 1, 1, null, Settings.DiacriticSupport));
                            }
                        }

                        // Half the line width, using integer division, is the column where the
                        // second field of each two-column line starts. Example: 42 gives 21, and
                        // 41 gives 20.
                        var linecenter = model.ReportLineCharCount / 2;

                        // Flag "1" adds the terminal, card and EMV fields. Flag "0" instead adds a
                        // signature line further down, and any other value adds neither.
                        if (slip.SignatureLinePrintFlag == "1")
                        {
                            bytes.AddRange(Emitter.PrintLine(("TID: " + slip.TIDNumber).PadRight(linecenter, ' ') + "MID: " + slip.MIDNumber, false, 1, 1, null, Settings.DiacriticSupport));


                            if (!string.IsNullOrEmpty(slip.CardNumber))
                            {
                                // The card number is masked the same way as in
                                // GetESCPosTransactionSlip, keeping only the last four characters.
                                string cardnumber = new string('x', slip.CardNumber.Length - 4) + slip.CardNumber.Substring(slip.CardNumber.Length - 4);
                                bytes.AddRange(Emitter.PrintLine(slip.CompanyName + ": " + cardnumber, false, 1, 1, null, Settings.DiacriticSupport));
                            }

                            bytes.AddRange(Emitter.PrintLine(("AID: " + slip.EMVAID).PadRight(linecenter, ' ') + "TVR: " + slip.EMVTVR, false, 1, 1, null, Settings.DiacriticSupport));
                            bytes.AddRange(Emitter.PrintLine(("APN: " + slip.CompanyName).PadRight(linecenter, ' ') + "CVMR: " + slip.EMVCVMR, false, 1, 1, null, Settings.DiacriticSupport));
                            bytes.AddRange(Emitter.PrintLine("TC: " + slip.EMVTC, false, 1, 1, null, Settings.DiacriticSupport));

                        }

                        // The batch number is left-padded with zeros to six characters, so "42"
                        // prints as "000042".
                        string number = "Zbirnik št: " + slip.BatchNumber.PadLeft(6, '0');
                        bytes.AddRange(Emitter.PrintLine(number.PadRight(linecenter, ' ') + "Št. potrdila: " + slip.TransactionNumber, false, 1, 1, null, Settings.DiacriticSupport));

                        bytes.AddRange(Emitter.PrintLine($"Datum: {slip.TransactionDate.Substring(0, 2)}.{slip.TransactionDate.Substring(2, 2)}.{slip.TransactionDate.Substring(4, 2)}".PadRight(linecenter, ' ') + $"Ura: {slip.TransactionTime.Substring(0, 2)}:{slip.TransactionTime.Substring(2, 2)}", false, 1, 1, null, Settings.DiacriticSupport));

                        bytes.AddRange(Emitter.PrintLine($"Koda: {slip.FullResponseCode}".PadRight(linecenter, ' ') + $"AVT.: {slip.AuthorizationCode}", false, 1, 1, null, Settings.DiacriticSupport));
                        // The approval word is placed at the middle column and followed by the
                        // authorization code. Flags "01" and "02" give "Odobreno:", and any other
                        // value gives "Zavrnjeno:".
                        bytes.AddRange(Emitter.PrintLine("".PadLeft(linecenter, ' ') + (new[] { "01", "02" }.Contains(slip.TransactionFlag) ? "Odobreno:" : "Zavrnjeno:") + " " + slip.AuthorizationCode, false, 1, 1, null, Settings.DiacriticSupport));

                        var amount1 = POSTerminalHelper.GetTransactionAmount(slip.TransactionAmount1).ToString("n2") + " EUR";
                        bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, true));
                        bytes.AddRange(Emitter.PrintLine("ZNESEK: ".PadRight(linecenter, ' ') + amount1, false, 1, 1, null, Settings.DiacriticSupport));
                        bytes.AddRange(Emitter.SetStyles(PrintStyle.Bold, false));

                        if (slip.SignatureLinePrintFlag == "0")
                        {
                            bytes.AddRange(Emitter.PrintLine(""));
                            bytes.AddRange(Emitter.PrintLine(""));

                            int signaturelinesize = model.ReportLineCharCount - 10;
                            bytes.AddRange(Emitter.PrintLine("Podpis:_".PadRight(signaturelinesize, '_'), false, 1, 1, null, Settings.DiacriticSupport));
                        }

                        // Six empty lines come before the cut command, so the last printed text
                        // sits above the cut.
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.PrintLine(""));
                        bytes.AddRange(Emitter.FullCut());

                        // Each slip waits for the previous job's background Print to release the
                        // semaphore before it writes. Without waitForPrint, later slips queue on
                        // the semaphore inside this loop.
                        await _printSemaphore.WaitAsync();
                        Printer.Write(bytes.ToArray());
                        Task printTask = Task.Run(async () =>
                        {
                            try { await Printer.Print(""); }
                            catch { await onPrintingFailed.Invoke(); }
                            finally { _printSemaphore.Release(); }
                        });
                        if (waitForPrint)
                            await printTask;
                    }
                }



            }
        }

    }
}
