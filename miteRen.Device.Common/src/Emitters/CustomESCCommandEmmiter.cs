/*
 * Builds printer command byte sequences for one configurable printer type, where most commands can
 * be replaced by bytes looked up by name in that type's command table. Most methods follow one
 * pattern. A whole-command entry, when present, supplies the complete sequence. Otherwise the
 * command is assembled from a prefix (ESC, GS or DLE, each itself overridable), a sub-command
 * entry with a built-in default, and any parameter bytes. Barcode and 2D-code output use the same
 * lookups, and QR and PDF417 data is written after a length prefix. SetStyles also calls into the
 * base class for its style byte.
 */
using System;
using System.Text;
using System.Linq;

using System.Runtime.CompilerServices;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Extensions;
using System.Text.Json;
using System.Collections.Generic;
using miteRen.Device.Common.Emitters.BaseCommandValues;

namespace miteRen.Device.Common.Emitters
{
    /// <summary>
    /// Epson Command Emitter
    /// </summary>
    public class CustomESCCommandEmmiter : BaseEpsonESCCommandEmitter, ICommandEmitter
    {
        #region Composure
        /// <summary>
        /// Name-keyed command table taken from the printer type. A missing key, or a key that maps
        /// to null, makes each method fall back to its built-in bytes. The field is public, so
        /// outside code can replace or edit it, and the next call sees the change.
        /// </summary>
        public Dictionary<string, PosPrinterTypeCommand> _commandDictionary;
        /// <summary>
        /// Kept for its SupportsLineFeed flag, which decides whether PartialCutAfterFeed appends
        /// its feed byte.
        /// </summary>
        public PosPrinterType _printerType;
        public CustomESCCommandEmmiter(PosPrinterType type,
                                    PosHardwarePrinterSettings settings)
            : base(settings)
        {
            // Built once here. Every lookup in this class reads this field rather than the printer
            // type.
            _commandDictionary = type.Commands.GetDictionary();
            _printerType = type;
        }
        #endregion

        #region Base commands
        /// <summary>
        /// Fixed three-byte sequence with no table lookup, so a printer type cannot override it.
        /// </summary>
        public override byte[] SetEncoding() => [Cmd.ESC, Chars.CapitalR, 17/*Encoding*/];
        #endregion

        #region Dictionary data

        /// <summary>
        /// Prefix accessor. It returns the table entry for "GS", or the one-byte default when the
        /// key is missing or null. Overriding "GS" changes every fallback below that starts with
        /// GS, but not the fixed bytes in BarcodeBytes.
        /// </summary>
        protected byte[] GetGS()
        {
            // On a miss, TryGetValue leaves cmd_data null, and the ?? below turns that into the
            // default.
            _commandDictionary.TryGetValue("GS", out var cmd_data);
            return cmd_data?.GetValue() ?? [Cmd.GS];
        }
        /// <summary>
        /// Among the methods here, only RequestOnlineStatus uses this prefix.
        /// </summary>
        protected byte[] GetDLE()
        {
            _commandDictionary.TryGetValue("DLE", out var cmd_data);
            return cmd_data?.GetValue() ?? [Cmd.DLE];
        }
        /// <summary>
        /// ESC prefix for most fallback sequences. PrintQRCode's table path writes ESC directly
        /// instead of calling this.
        /// </summary>
        protected byte[] GetESC()
        {
            _commandDictionary.TryGetValue("ESC", out var cmd_data);
            return cmd_data?.GetValue() ?? [Cmd.ESC];
        }

        /// <summary>
        /// Sub-command getters follow the same lookup-or-default rule. Their bytes are always
        /// appended after a prefix and never sent alone.
        /// </summary>
        protected byte[] GetPaperCut()
        {
            _commandDictionary.TryGetValue("PaperCut", out var cmd_data);
            return cmd_data?.GetValue() ?? [Ops.PaperCut];
        }
        /// <summary>
        /// Used after GetESC by both drawer methods, followed by the pin byte and the two
        /// pulse-time bytes.
        /// </summary>
        protected byte[] GetCashDrawerPulse()
        {
            _commandDictionary.TryGetValue("CashDrawerPulse", out var cmd_data);
            return cmd_data?.GetValue() ?? [Ops.CashDrawerPulse];
        }

        /// <summary>
        /// Shared by the enable and disable methods. Only the trailing byte (255 or 0 by default)
        /// tells them apart.
        /// </summary>
        protected byte[] GetAutomaticStatusBack()
        {
            _commandDictionary.TryGetValue("AutomaticStatusBack", out var cmd_data);
            return cmd_data?.GetValue() ?? [Status.AutomaticStatusBack];
        }
        /// <summary>
        /// Shared in the same way by the ink enable and disable methods.
        /// </summary>
        protected byte[] GetAutomaticInkStatusBack()
        {
            _commandDictionary.TryGetValue("AutomaticInkStatusBack", out var cmd_data);
            return cmd_data?.GetValue() ?? [Status.AutomaticInkStatusBack];
        }
        /// <summary>
        /// Shared by four status requests. The online request puts it after DLE, while paper,
        /// drawer and ink put it after GS. A trailing selector byte then picks which status is
        /// asked for.
        /// </summary>
        protected byte[] GetRequestStatus()
        {
            _commandDictionary.TryGetValue("RequestStatus", out var cmd_data);
            return cmd_data?.GetValue() ?? [Status.RequestStatus];
        }

        /// <summary>
        /// In the six alignment fallbacks this is followed by one Align value.
        /// </summary>
        protected byte[] GetAlignment()
        {
            _commandDictionary.TryGetValue("Alignment", out var cmd_data);
            return cmd_data?.GetValue() ?? [Chars.Alignment];
        }

        /// <summary>
        /// Used only as the third byte group of the prefix that TwoDimensionCodeBytes repeats
        /// before every 2D-code step.
        /// </summary>
        protected byte[] GetPrintBarcode()
        {
            _commandDictionary.TryGetValue("PrintBarcode", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.PrintBarcode];
        }
        /// <summary>
        /// Used by SetBarcodeHeightInDots. BarcodeBytes writes its own fixed height bytes and does
        /// not call this.
        /// </summary>
        protected byte[] GetSetBarcodeHeightInDots()
        {
            _commandDictionary.TryGetValue("SetBarcodeHeightInDots", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.SetBarcodeHeightInDots];
        }
        /// <summary>
        /// Used by SetBarWidth, followed by the BarWidth value cast to one byte.
        /// </summary>
        protected byte[] GetSetBarWidth()
        {
            _commandDictionary.TryGetValue("SetBarWidth", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.SetBarWidth];
        }
        /// <summary>
        /// Used by SetBarLabelPosition, followed by the BarLabelPrintPosition value.
        /// </summary>
        protected byte[] GetSetBarLabelPosition()
        {
            _commandDictionary.TryGetValue("SetBarLabelPosition", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.SetBarLabelPosition];
        }
        /// <summary>
        /// Used by SetBarLabelFontB, followed by 1 for font B or 0 otherwise.
        /// </summary>
        protected byte[] GetSetBarLabelFont()
        {
            _commandDictionary.TryGetValue("SetBarLabelFont", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.SetBarLabelFont];
        }

        /// <summary>
        /// Second part of the prefix shared by every 2D-code step.
        /// </summary>
        protected byte[] GetSet2DCode()
        {
            _commandDictionary.TryGetValue("Set2DCode", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.Set2DCode];
        }
        /// <summary>
        /// Trailing group appended after the PDF417 column and row sub-commands and after the QR
        /// model byte.
        /// </summary>
        protected byte[] GetAutoEnding()
        {
            _commandDictionary.TryGetValue("AutoEnding", out var cmd_data);
            return cmd_data?.GetValue() ?? [Barcodes.AutoEnding];
        }
        /// <summary>
        /// Unlike the single-byte defaults above, the PDF417 and QR defaults are already byte
        /// arrays and are returned as they are.
        /// </summary>
        protected byte[] GetSetPDF417NumberOfColumns()
        {
            _commandDictionary.TryGetValue("SetPDF417NumberOfColumns", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetPDF417NumberOfColumns;
        }
        protected byte[] GetSetPDF417NumberOfRows()
        {
            _commandDictionary.TryGetValue("SetPDF417NumberOfRows", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetPDF417NumberOfRows;
        }
        protected byte[] GetSetPDF417DotSize()
        {
            _commandDictionary.TryGetValue("SetPDF417DotSize", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetPDF417DotSize;
        }
        protected byte[] GetSetPDF417CorrectionLevel()
        {
            _commandDictionary.TryGetValue("SetPDF417CorrectionLevel", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetPDF417CorrectionLevel;
        }
        /// <summary>
        /// In the PDF417 path these bytes come after the one-byte length, not before it.
        /// </summary>
        protected byte[] GetStorePDF417Data()
        {
            _commandDictionary.TryGetValue("StorePDF417Data", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.StorePDF417Data;
        }
        /// <summary>
        /// Last PDF417 step, sent after the shared prefix with no parameter.
        /// </summary>
        protected byte[] GetPrintPDF417()
        {
            _commandDictionary.TryGetValue("PrintPDF417", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.PrintPDF417;
        }
        /// <summary>
        /// Followed by (byte)type, so the enum value itself is sent as the model byte.
        /// </summary>
        protected byte[] GetSelectQRCodeModel()
        {
            _commandDictionary.TryGetValue("SelectQRCodeModel", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SelectQRCodeModel;
        }
        protected byte[] GetSetQRCodeDotSize()
        {
            _commandDictionary.TryGetValue("SetQRCodeDotSize", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetQRCodeDotSize;
        }
        protected byte[] GetSetQRCodeCorrectionLevel()
        {
            _commandDictionary.TryGetValue("SetQRCodeCorrectionLevel", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.SetQRCodeCorrectionLevel;
        }
        /// <summary>
        /// In the QR path this comes after nL and nH, and the raw text follows it.
        /// </summary>
        protected byte[] GetStoreQRCodeData()
        {
            _commandDictionary.TryGetValue("StoreQRCodeData", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.StoreQRCodeData;
        }
        protected byte[] GetPrintQRCode()
        {
            _commandDictionary.TryGetValue("PrintQRCode", out var cmd_data);
            return cmd_data?.GetValue() ?? Barcodes.PrintQRCode;
        }

        #endregion

        /// <summary>
        /// Starts with the base class's lines-before-cut bytes. Then it writes either the whole
        /// "FullCut" entry, or GS plus the paper-cut sub-command plus a mode byte. The mode byte
        /// comes from "PaperCutFullCut" or the built-in full-cut value.
        /// </summary>
        public override byte[] FullCut()
        {
            // Copied into a list so the cut bytes can be appended after it.
            var byteList = GetLinesBeforeCut().ToList();
            _commandDictionary.TryGetValue(nameof(FullCut), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                // backup
                byteList.AddRange(GetGS(), GetPaperCut());
                if (_commandDictionary.TryGetValue("PaperCutFullCut", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Functions.PaperCutFullCut]);
            }
            return [.. byteList];
        }
        /// <summary>
        /// Same structure as FullCut, using the "PartialCut" and "PaperCutPartialCut" keys and the
        /// built-in partial-cut default.
        /// </summary>
        public override byte[] PartialCut()
        {
            var byteList = GetLinesBeforeCut().ToList();
            _commandDictionary.TryGetValue(nameof(PartialCut), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                // backup
                byteList.AddRange(GetGS(), GetPaperCut());
                if (_commandDictionary.TryGetValue("PaperCutPartialCut", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Functions.PaperCutPartialCut]);
            }
            return [.. byteList];
        }
        /// <summary>
        /// Feeds by printing lineCount empty lines before the cut, so a zero or negative count adds
        /// none and 3 adds three empty lines. The fallback mode key is "PaperCutFullCutWithFeed",
        /// which falls back to the plain full-cut value.
        /// </summary>
        public override byte[] FullCutAfterFeed(int lineCount)
        {
            var byteList = GetLinesBeforeCut().ToList();

            // Each pass appends whatever the base produces for an empty line. These bytes sit
            // between the pre-cut lines and the cut command.
            for (int i = 0; i < lineCount; i++) byteList.AddRange(PrintLine(""));
            _commandDictionary.TryGetValue(nameof(FullCutAfterFeed), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                // backup
                byteList.AddRange(GetGS(), GetPaperCut());
                if (_commandDictionary.TryGetValue("PaperCutFullCutWithFeed", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Functions.PaperCutFullCut]);
            }
            return [.. byteList];
        }
        /// <summary>
        /// Unlike FullCutAfterFeed, the feed count is sent as one byte after the cut sequence, and
        /// only when the printer type reports line-feed support. The fallback mode key is
        /// "PaperCutPartialCutWithFeed", with the plain partial-cut default.
        /// </summary>
        public override byte[] PartialCutAfterFeed(int lineCount)
        {
            var byteList = GetLinesBeforeCut().ToList();

            _commandDictionary.TryGetValue(nameof(PartialCutAfterFeed), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                // backup
                byteList.AddRange(GetGS(), GetPaperCut());
                if (_commandDictionary.TryGetValue("PaperCutPartialCutWithFeed", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Functions.PaperCutPartialCut]);
            }
            // The count is cast to byte, so 3 sends 0x03 and 260 sends 0x04. With a count of zero
            // or less, or without SupportsLineFeed, nothing follows the cut.
            if (lineCount > 0 && _printerType.SupportsLineFeed) byteList.AddRange([(byte)lineCount]);
            return [.. byteList];
        }
        /// <summary>
        /// Produces a centred barcode, then a line feed and a return to left alignment. Only
        /// CODE128 adds barcode data; any other type yields the setup, line feed and alignment
        /// bytes alone. The height, width and label bytes are fixed here, so table overrides of GS
        /// or of the barcode sub-commands do not change them.
        /// </summary>
        protected override byte[] BarcodeBytes(BarcodeType type, string barcode, BarcodeCode code)
        {
            var byteList = new List<byte>();

            // Alignment goes through CenterAlign, so a "CenterAlign" table entry does apply here.
            byteList.AddRange(CenterAlign());
            byteList.AddRange([Cmd.GS, Barcodes.Chars.h, 100, Cmd.GS, Barcodes.Chars.w, (byte)BarWidth.Thinnest, Cmd.GS, Barcodes.Chars.H, (byte)BarLabelPrintPosition.Below]); // height 100, bar width 2, HRI position 2
            if (type == BarcodeType.CODE128)
            {
                // The data field starts with a left brace and the code-set byte. Both count toward
                // the length prefix written below.
                List<byte> barcode_data = [Barcodes.Chars.LeftBrace, (byte)code];

                if (code == BarcodeCode.CODE_C)
                {
                    // 1. Ensure barcode length is even an only contains digits
                    if (barcode.Length % 2 != 0 || !barcode.All(char.IsDigit))
                        throw new ArgumentException("CODE_C requires even-length numeric string.");

                    // 2. Pack digits two per byte

                    for (int i = 0; i < barcode.Length; i += 2)
                    {
                        // Each digit pair becomes its numeric value. "1234" gives 12 and 34, so
                        // barcode_data holds brace, code, 12, 34 and its Count is 4.
                        byte pack = (byte)((barcode[i] - '0') * 10 + (barcode[i + 1] - '0'));
                        barcode_data.Add(pack);
                    }
                }
                else
                {
                    // 3. Convert binarystring to ASCII bytes
                    barcode_data.AddRange(Encoding.ASCII.GetBytes(barcode));
                }

                // 4. Build final command: GS k m <Code>
                byteList.Add(Cmd.GS);
                // The GS and k bytes here are fixed values and are not looked up in the table.
                byteList.Add(Barcodes.Chars.k);
                byteList.Add((byte)BarcodeType.CODE128);
                // The length is a single byte, so data over 255 bytes wraps. The brace, the code
                // byte and 20 ASCII characters give 22.
                byteList.Add((byte)barcode_data.Count);          // length prefix
                byteList.AddRange(barcode_data);
            }

            // The line feed is written for every barcode type, including those that add no data.
            byteList.Add(Whitespace.Linefeed); // feed 1 line after barcode
            // Always ends in left alignment through LeftAlign, whatever alignment was active
            // before the call.
            byteList.AddRange(LeftAlign());
            return [.. byteList];
        }
        /// <summary>
        /// Takes one of two paths. If the table has a "SetQRModel" entry, the sequence is built
        /// only from table entries, and each later step is skipped when its key is absent.
        /// Otherwise the request, with type, size and correction, goes to the base Print2DCode. The
        /// table path does not use type, size or correction at all.
        /// </summary>
        public override byte[] PrintQRCode(string data, TwoDimensionCodeType type = TwoDimensionCodeType.QRCODE_MODEL2, Size2DCode size = Size2DCode.NORMAL, CorrectionLevel2DCode correction = CorrectionLevel2DCode.PERCENT_7)
        {
            var byteList = new List<byte>();

            // The length counts three bytes beyond the text and is split low byte first. For 300
            // characters, 303 gives nL = 47 and nH = 1. From 65533 characters on, nH exceeds 255
            // and its byte cast wraps.
            int dataLen = data.Length + 3;
            int nL = dataLen % 256;
            int nH = dataLen / 256;

            // If commands exist use them
            if (_commandDictionary.TryGetValue("SetQRModel", out var cmd_data))
            {
                // Reads the same key the outer check already found, so this step always runs in
                // this path.
                if (_commandDictionary.TryGetValue("SetQRModel", out cmd_data)) byteList.AddRange(cmd_data.GetValue());
                if (_commandDictionary.TryGetValue("SetQRCorrection", out cmd_data)) byteList.AddRange(cmd_data.GetValue());
                if (_commandDictionary.TryGetValue("SetQRCellSize", out cmd_data)) byteList.AddRange(cmd_data.GetValue());
                if (_commandDictionary.TryGetValue("SetQRData", out cmd_data))
                {
                    // The two length bytes follow the entry's bytes, then the text. Each char is
                    // cast to byte, which keeps only the low 8 bits of each UTF-16 unit.
                    byteList.AddRange(cmd_data.GetValue());
                    byteList.AddRange([(byte)nL, (byte)nH]);
                    byteList.AddRange(data.ToCharArray().Select(x => (byte)x));
                }
                // Centre alignment is written with fixed ESC bytes after the data and before the
                // print entry. No left alignment follows in this path.
                byteList.AddRange([Cmd.ESC, Barcodes.Chars.a, (byte)Align.Center]);

                // Without a "PrintQRCode" entry the sequence stores the data but adds no print
                // step.
                if (_commandDictionary.TryGetValue("PrintQRCode", out cmd_data)) byteList.AddRange(cmd_data.GetValue());
                return [.. byteList];
            }
            // Without a "SetQRModel" entry the base class's 2D-code handling builds the whole
            // sequence.
            return this.Print2DCode(type, data, size, correction);
        }

        /// <summary>
        /// Writes each setup step as a complete command: the shared prefix followed by the step's
        /// sub-command and parameters. PDF417 and the three QR types each follow a fixed five-step
        /// order: layout or model, size, correction, store data, print. Size and correction are
        /// sent as their enum values cast to byte. Any other type throws before any bytes are
        /// returned.
        /// </summary>
        protected override byte[] TwoDimensionCodeBytes(TwoDimensionCodeType type, string data, Size2DCode size, CorrectionLevel2DCode correction)
        {
            var byteList = new List<byte>();

            // Built once and repeated in front of every step, so an override of any of the three
            // prefix parts affects all steps at once.
            List<byte> gs_commands = [];
            // The prefix is GS, the 2D-code group and the print-barcode group, in that order.
            gs_commands.AddRange(GetGS(), GetSet2DCode(), GetPrintBarcode());

            switch (type)
            {
                case TwoDimensionCodeType.PDF417:

                    // 1. Setup number of rows and columns
                    byteList.AddRange(gs_commands, GetSetPDF417NumberOfColumns(), GetAutoEnding());
                    // Rows are set like the columns above, with no value byte, only the
                    // auto-ending group after the sub-command.
                    byteList.AddRange(gs_commands, GetSetPDF417NumberOfRows(), GetAutoEnding());

                    // 2. Setup size
                    byteList.AddRange(gs_commands, GetSetPDF417DotSize(), (byte)size);

                    // 3. Setup correction level
                    byteList.AddRange(gs_commands, GetSetPDF417CorrectionLevel(), (byte)correction);

                    // Only one length byte is sent in this path, placed before the store
                    // sub-command. A 10-character text gives 13, and from 253 characters on the
                    // byte cast wraps.
                    int dataLen = data.Length + 3;

                    // 4. Store Data
                    byteList.AddRange(gs_commands, (byte)dataLen, GetStorePDF417Data());
                    // Text bytes follow the store sub-command, with each char cast to its low 8
                    // bits.
                    byteList.AddRange(data.ToCharArray().Select(x => (byte)x));

                    // 5. Print it
                    byteList.AddRange(gs_commands, GetPrintPDF417());

                    break;
                // All three QR variants share one path. The model byte sent is the enum value of
                // type.
                case TwoDimensionCodeType.QRCODE_MODEL1:
                case TwoDimensionCodeType.QRCODE_MODEL2:
                case TwoDimensionCodeType.QRCODE_MICRO:
                    // 1. Select QR Model
                    byteList.AddRange(gs_commands, GetSelectQRCodeModel(), (byte)type, GetAutoEnding());

                    // 2. Setup size
                    byteList.AddRange(gs_commands, GetSetQRCodeDotSize(), (byte)size);

                    // 3. Setup correction level
                    byteList.AddRange(gs_commands, GetSetQRCodeCorrectionLevel(), (byte)correction);

                    // Same two-byte length as in PrintQRCode: 300 characters give 303, so nL is 47
                    // and nH is 1.
                    int dataLen2 = data.Length + 3;
                    int nL = dataLen2 % 256;
                    int nH = dataLen2 / 256;

                    // 4. Store Data (nL, nH)
                    byteList.AddRange(gs_commands, (byte)nL, (byte)nH, GetStoreQRCodeData());
                    // The text follows the store sub-command, each char cast to byte.
                    byteList.AddRange(data.ToCharArray().Select(x => (byte)x));

                    // 5. Print it
                    byteList.AddRange(gs_commands, GetPrintQRCode());

                    break;
                default:
                    // Thrown while the list is still being built, so no partial sequence reaches
                    // the caller.
                    throw new NotImplementedException($"2D Code '{type}' was not implemented yet.");
            }

            return [.. byteList];
        }

        #region Styles

        /// <summary>
        /// Writes GS, the height sub-command and one height byte. The cast wraps, so 256 becomes 0
        /// and 300 becomes 44.
        /// </summary>
        public override byte[] SetBarcodeHeightInDots(int height) // height from 1 to 255
        {
            List<byte> byteList = new();
            byteList.AddRange(GetGS(), GetSetBarcodeHeightInDots(), (byte)height);
            return byteList.ToArray();
        }
        /// <summary>
        /// The BarWidth enum value is sent unchanged as the parameter byte.
        /// </summary>
        public override byte[] SetBarWidth(BarWidth width)
        {
            List<byte> byteList = new();
            byteList.AddRange(GetGS(), GetSetBarWidth(), (byte)width);
            return byteList.ToArray();
        }
        /// <summary>
        /// The BarLabelPrintPosition enum value is sent unchanged as the parameter byte.
        /// </summary>
        public override byte[] SetBarLabelPosition(BarLabelPrintPosition position)
        {
            List<byte> byteList = new();
            byteList.AddRange(GetGS(), GetSetBarLabelPosition(), (byte)position);
            return byteList.ToArray();
        }
        /// <summary>
        /// Writes 1 for font B and 0 for the other font, after GS and the label-font sub-command.
        /// </summary>
        public override byte[] SetBarLabelFontB(bool fontB)
        {
            List<byte> byteList = new();
            byteList.AddRange(GetGS(), GetSetBarLabelFont(), (byte)(fontB ? 1 : 0));
            return byteList.ToArray();
        }
        /// <summary>
        /// A whole "CashDrawerOpenPin2" entry replaces the full sequence, timings included, so the
        /// two arguments are ignored when it exists. Otherwise the method writes ESC, the pulse
        /// sub-command, a pin byte from "CashDrawerPin2" (default 0), then the on and off times.
        /// </summary>
        public override byte[] CashDrawerOpenPin2(int pulseOnTimeMs = 120, int pulseOffTimeMs = 240)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(CashDrawerOpenPin2), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC(), GetCashDrawerPulse());
                if (_commandDictionary.TryGetValue("CashDrawerPin2", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([0]);
                // Times are sent in 2 ms units, so the defaults 120 and 240 become 60 and 120. The
                // cast keeps the low 8 bits, so 512 ms or more wraps: 600 gives 300, which is sent
                // as 44.
                byteList.AddRange((byte)(pulseOnTimeMs / 2), (byte)(pulseOffTimeMs / 2));
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Same as pin 2, but with the "CashDrawerOpenPin5" and "CashDrawerPin5" keys and a default
        /// pin byte of 1.
        /// </summary>
        public override byte[] CashDrawerOpenPin5(int pulseOnTimeMs = 120, int pulseOffTimeMs = 240)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(CashDrawerOpenPin5), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC(), GetCashDrawerPulse());
                if (_commandDictionary.TryGetValue("CashDrawerPin5", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([1]);
                // Same 2 ms units and byte wrap as the pin 2 timings.
                byteList.AddRange((byte)(pulseOnTimeMs / 2), (byte)(pulseOffTimeMs / 2));
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Bold and underline can use dedicated set and cancel entries, chosen by set. "SetBold" is
        /// read only when setting and "CancelBold" only when clearing. If the entry for the
        /// requested direction is missing, the call falls through to the style-mode path below, as
        /// do all other styles.
        /// </summary>
        public override byte[] SetStyles(PrintStyle style, bool set = true)
        {
            var byteList = new List<byte>();

            if (style == PrintStyle.Bold)
            {
                // When set is true and "SetBold" is missing, the second operand is false because
                // of !set, so "CancelBold" is never used in its place.
                if ((set && _commandDictionary.TryGetValue("SetBold", out var data1)) || (!set && _commandDictionary.TryGetValue("CancelBold", out data1)))
                {
                    byteList.AddRange(data1.GetValue());
                    // Returning here skips base.SetStyles, so the base does not record this bold
                    // change.
                    return [.. byteList];
                }
            }
            if (style == PrintStyle.Underline)
            {
                if ((set && _commandDictionary.TryGetValue("SetUnderline", out var data1)) || (!set && _commandDictionary.TryGetValue("CancelUnderline", out data1)))
                {
                    byteList.AddRange(data1.GetValue());
                    // The same early return applies to underline, so the base's record is not
                    // updated for this call either.
                    return [.. byteList];
                }
            }

            // This is the fallback for every style and for any missing set or cancel key. It emits
            // style mode with every style set so far, as the base keeps them.
            _commandDictionary.TryGetValue("StyleMode", out var cmd_data2);
            // The fallback sequence is ESC, then the style-mode sub-command ("StyleMode" entry or
            // built-in), then one style byte.
            byteList.AddRange(GetESC());
            byteList.AddRange(cmd_data2?.GetValue() ?? [Chars.StyleMode]);
            // Any leading bytes in the base's result are dropped, and only its final byte is
            // appended after this class's own ESC and style-mode bytes.
            byteList.Add(base.SetStyles(style, set)[^1]); // the base's style byte
            return [.. byteList];
        }
        #region Alignment
        /// <summary>
        /// Writes the whole "LeftAlign" entry, or ESC plus the alignment sub-command plus
        /// Align.Left. The other alignment methods follow the same rule with their own names and
        /// Align values.
        /// </summary>
        public override byte[] LeftAlign()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(LeftAlign), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.Left);

            return byteList.ToArray();
        }
        public override byte[] CenterAlign()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(CenterAlign), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.Center);

            return byteList.ToArray();
        }
        public override byte[] RightAlign()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(RightAlign), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.Right);

            return byteList.ToArray();
        }
        /// <summary>
        /// The Alt variants differ from the plain ones only in the Align value appended and in the
        /// key they look up.
        /// </summary>
        public override byte[] LeftAlignAlt()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(LeftAlignAlt), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.LeftAlt);

            return byteList.ToArray();
        }
        public override byte[] CenterAlignAlt()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(CenterAlignAlt), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.CenterAlt);

            return byteList.ToArray();
        }
        public override byte[] RightAlignAlt()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(RightAlignAlt), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else byteList.AddRange(GetESC(), GetAlignment(), (byte)Align.RightAlt);

            return byteList.ToArray();
        }
        #endregion

        #region Size / rotation settings
        /// <summary>
        /// Here the whole-command key carries a "Custom" prefix, and the method's own name is used
        /// as the sub-command key instead. The spacing byte is appended in both paths, so the
        /// argument supplies the value even when the custom entry is used.
        /// </summary>
        public override byte[] RightCharacterSpacing(int spaceCount)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomRightCharacterSpacing", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(RightCharacterSpacing), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.RightCharacterSpacing]);
            }
            // The cast wraps, so 256 spaces sends 0.
            byteList.AddRange([(byte)spaceCount]);
            return byteList.ToArray();
        }
        #endregion

        #region Fonts settings
        /// <summary>
        /// Same pattern: "CustomCodePage" for the whole command, or ESC plus the "CodePage"
        /// sub-command. The enum value is appended as one byte in both paths.
        /// </summary>
        public override byte[] CodePage(CodePage codePage)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomCodePage", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(CodePage), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.CodePage]);
            }
            byteList.AddRange([(byte)codePage]);
            return byteList.ToArray();
        }
        /// <summary>
        /// The int overload sends the number cast to byte, so any code page above 255 wraps (256
        /// becomes 0).
        /// </summary>
        public override byte[] CodePage(int codePage)
        {
            var byteList = new List<byte>(Chars.CancelKanjiCharacterMode);

            _commandDictionary.TryGetValue("CustomCodePage", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(CodePage), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.CodePage]);
            }
            byteList.AddRange([(byte)codePage]);
            return byteList.ToArray();
        }
        #endregion

        #region Color
        /// <summary>
        /// Same pattern with "CustomColor" and "Color". The Color value is appended as one byte in
        /// both paths.
        /// </summary>
        public override byte[] Color(Color color)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomColor", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(Color), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.Color]);
            }
            byteList.AddRange([(byte)color]);
            return byteList.ToArray();
        }
        #endregion

        #region Display
        /// <summary>
        /// Uses three lookup levels with no prefix: "Clear", then "CLR", then the built-in display
        /// clear bytes.
        /// </summary>
        public override byte[] Clear()
        {
            var byteList = new List<byte>();
            
            _commandDictionary.TryGetValue(nameof(Clear), out var data1);
            if (data1 is not null) byteList.AddRange(data1.GetValue());
            else if (_commandDictionary.TryGetValue("CLR", out var data2)) byteList.AddRange(data2.GetValue());
            else byteList.AddRange([Display.CLR]);
            return byteList.ToArray();
        }
        #endregion
        #region Line spacing

        /// <summary>
        /// "CustomResetLineSpacing" replaces the whole command. Otherwise the method writes ESC
        /// plus the "ResetLineSpacing" sub-command, with no parameter.
        /// </summary>
        public override byte[] ResetLineSpacing()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomResetLineSpacing", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(ResetLineSpacing), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Whitespace.ResetLineSpacing]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Here the whole key is the method name, and "LineSpacingInDots" is the sub-command key.
        /// The dots byte follows either path, so 256 dots wraps to 0.
        /// </summary>
        public override byte[] SetLineSpacingInDots(int dots)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(SetLineSpacingInDots), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue("LineSpacingInDots", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Whitespace.LineSpacingInDots]);
            }
            byteList.AddRange([(byte)dots]);
            return byteList.ToArray();
        }

        #endregion

        /// <summary>
        /// "CustomInitialize" replaces the whole command. Otherwise the method writes ESC plus the
        /// "Initialize" sub-command or the built-in default, with no parameter.
        /// </summary>
        public override byte[] Initialize()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue("CustomInitialize", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(Initialize), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Ops.Initialize]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Has three overridable parts: the ESC prefix, the "EnableDisable" sub-command and the
        /// "Enable" value entry (default 1). "CustomEnable" replaces all three.
        /// </summary>
        public override byte[] Enable()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue("CustomEnable", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue("EnableDisable", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Ops.EnableDisable]);
                if (_commandDictionary.TryGetValue(nameof(Enable), out var data2)) byteList.AddRange(data2.GetValue());
                else byteList.AddRange([1]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Shares the ESC and "EnableDisable" parts with Enable. Only the value differs: the
        /// "Disable" entry, or 0 by default.
        /// </summary>
        public override byte[] Disable()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue("CustomDisable", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue("EnableDisable", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Ops.EnableDisable]);
                if (_commandDictionary.TryGetValue(nameof(Disable), out var data2)) byteList.AddRange(data2.GetValue());
                else byteList.AddRange([0]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// "CustomStandardMode" replaces the whole command. Otherwise the method writes ESC plus
        /// the "StandardMode" sub-command or its default.
        /// </summary>
        public override byte[] StandardMode()
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomStandardMode", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(StandardMode), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Ops.StandardMode]);
            }
            return byteList.ToArray();
        }
        
        /// <summary>
        /// The line count is appended as one byte in both paths, so a custom entry still gets the
        /// argument. 300 lines sends 44.
        /// </summary>
        public override byte[] FeedLines(int lineCount)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomFeedLines", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(FeedLines), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Whitespace.FeedLines]);
            }
            byteList.AddRange((byte)lineCount);
            return byteList.ToArray();
        }
        /// <summary>
        /// Same as FeedLines, with the "CustomFeedLinesReverse" and "FeedLinesReverse" keys.
        /// </summary>
        public override byte[] FeedLinesReverse(int lineCount)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomFeedLinesReverse", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(FeedLinesReverse), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Whitespace.FeedLinesReverse]);
            }
            byteList.AddRange((byte)lineCount);
            return byteList.ToArray();
        }
        /// <summary>
        /// Same as FeedLines, with the "CustomFeedDots" and "FeedDots" keys. The dot count is
        /// appended as one byte, so 256 becomes 0.
        /// </summary>
        public override byte[] FeedDots(int dotCount)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomFeedDots", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(FeedDots), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Whitespace.FeedDots]);
            }
            byteList.AddRange((byte)dotCount);
            return byteList.ToArray();
        }
        /// <summary>
        /// Here the whole key is the method name and the sub-command key is "ReversePrintMode". The
        /// 1 or 0 flag byte follows either path.
        /// </summary>
        public override byte[] ReverseMode(bool enable)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue(nameof(ReverseMode), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue("ReversePrintMode", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.ReversePrintMode]);
            }
            byteList.AddRange((byte)(enable ? 1 : 0));
            return byteList.ToArray();
        }
        /// <summary>
        /// "CustomUpsideDownMode" for the whole command, "UpsideDownMode" for the sub-command. The
        /// flag byte is 1 or 0 in both paths.
        /// </summary>
        public override byte[] UpsideDownMode(bool enable)
        {
            var byteList = new List<byte>();

            _commandDictionary.TryGetValue("CustomUpsideDownMode", out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetESC());
                if (_commandDictionary.TryGetValue(nameof(UpsideDownMode), out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([Chars.UpsideDownMode]);
            }
            byteList.AddRange((byte)(enable ? 1 : 0));
            return byteList.ToArray();
        }
        #region status back
        /// <summary>
        /// Writes GS, the status-back sub-command, then the "EnableStatusBack" entry or 255.
        /// DisableAutomaticStatusBack differs only in its keys and its default of 0.
        /// </summary>
        public override byte[] EnableAutomaticStatusBack()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(EnableAutomaticStatusBack), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetAutomaticStatusBack());
                if (_commandDictionary.TryGetValue("EnableStatusBack", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([255]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Same structure for ink status, with the "EnableInkStatusBack" entry or 255 as the final
        /// part.
        /// </summary>
        public override byte[] EnableAutomaticInkStatusBack()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(EnableAutomaticInkStatusBack), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetAutomaticInkStatusBack());
                if (_commandDictionary.TryGetValue("EnableInkStatusBack", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([255]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Writes GS, the status-back sub-command, then the "DisableStatusBack" entry or 0.
        /// </summary>
        public override byte[] DisableAutomaticStatusBack()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(DisableAutomaticStatusBack), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetAutomaticStatusBack());
                if (_commandDictionary.TryGetValue("DisableStatusBack", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([0]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Ink counterpart of DisableAutomaticStatusBack, ending in the "DisableInkStatusBack"
        /// entry or 0.
        /// </summary>
        public override byte[] DisableAutomaticInkStatusBack()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(DisableAutomaticInkStatusBack), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetAutomaticInkStatusBack());
                if (_commandDictionary.TryGetValue("DisableInkStatusBack", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([0]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// The only status request prefixed with DLE. Its selector comes from "OnlineStatus",
        /// defaulting to 1.
        /// </summary>
        public override byte[] RequestOnlineStatus()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(RequestOnlineStatus), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetDLE(), GetRequestStatus());
                if (_commandDictionary.TryGetValue("OnlineStatus", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([1]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Uses GS with the shared request sub-command. The selector comes from "PaperStatus",
        /// defaulting to 1.
        /// </summary>
        public override byte[] RequestPaperStatus()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(RequestPaperStatus), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetRequestStatus());
                if (_commandDictionary.TryGetValue("PaperStatus", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([1]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Same as the paper request, with the "DrawerStatus" selector defaulting to 2.
        /// </summary>
        public override byte[] RequestDrawerStatus()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(RequestDrawerStatus), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetRequestStatus());
                if (_commandDictionary.TryGetValue("DrawerStatus", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([2]);
            }
            return byteList.ToArray();
        }
        /// <summary>
        /// Same as the paper request, with the "InkStatus" selector defaulting to 4.
        /// </summary>
        public override byte[] RequestInkStatus()
        {
            var byteList = new List<byte>();
            _commandDictionary.TryGetValue(nameof(RequestInkStatus), out var cmd_data);
            if (cmd_data is not null) byteList.AddRange(cmd_data.GetValue());
            else
            {
                byteList.AddRange(GetGS(), GetRequestStatus());
                if (_commandDictionary.TryGetValue("InkStatus", out var data1)) byteList.AddRange(data1.GetValue());
                else byteList.AddRange([4]);
            }
            return byteList.ToArray();
        }
        #endregion
        #endregion
    }
}
