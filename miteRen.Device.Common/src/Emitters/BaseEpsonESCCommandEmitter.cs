/*
 * Builds raw ESC/POS byte sequences. Every method returns a new array for the caller to join and
 * send, and nothing reaches a device here. The byte values come from the BaseCommandValues
 * constants, and most commands are virtual so that a printer-specific subclass can replace them.
 * The only instance state is the accumulated print-style set, which SetStyles and PrintLine
 * change, so style bytes depend on earlier calls on the same instance. Barcodes and 2D codes are
 * wrapped in centre and left alignment, and printers without a QR command get the code as a raster
 * image.
 */
using System.Globalization;
using System.Text;
using miteRen.Device.Common.Emitters.BaseCommandValues;
using miteRen.Device.Common.Model;
using QRCoder;

namespace miteRen.Device.Common.Emitters
{
    /// <summary>
    /// Standard Epson ESC/POS commands. Text goes out in code page 852 (ESC t 18, the code page the
    /// receipts select) or, without diacritic support, as plain ASCII with the marks stripped.
    /// </summary>
    public abstract class BaseEpsonESCCommandEmitter
    {
        private static readonly Encoding DefaultEncoding;
        /// <summary>
        /// The style bits sent so far. Initialize() resets the printer but not this field, so later
        /// SetStyles calls resend the old bits.
        /// </summary>
        private PrintStyle _style = PrintStyle.None;

        static BaseEpsonESCCommandEmitter()
        {
            // Must come before GetEncoding(852): .NET has no code page 852 until this provider is
            // registered, and would throw.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            DefaultEncoding = Encoding.GetEncoding(852);
        }

        protected BaseEpsonESCCommandEmitter(PosHardwarePrinterSettings settings)
        {
            // A null settings object is replaced by defaults, so Settings is never null.
            Settings = settings ?? new PosHardwarePrinterSettings();
        }

        protected PosHardwarePrinterSettings Settings { get; }

        #region Text
        public virtual byte[] Print(string text, Encoding? encoding = null, bool useDiacritics = true)
        {
            // Null prints as nothing instead of throwing.
            text ??= "";
            // This path ignores encoding: 'Č' becomes 'C', and a character with no ASCII form
            // becomes '?'.
            if (!useDiacritics) return Encoding.ASCII.GetBytes(RemoveDiacritics(text));
            // Characters the encoding lacks are replaced by its fallback, not rejected.
            return (encoding ?? DefaultEncoding).GetBytes(text);
        }

        public virtual byte[] PrintLine(string line = "", bool smallFont = false, int widthMultiplier = 1, int heightMultiplier = 1, Encoding? encoding = null, bool useDiacritics = true)
        {
            var bytes = new List<byte>();
            // Size is set only when enlarging and is reset to 1x1 after the linefeed, so it covers
            // this line only.
            var sized = widthMultiplier > 1 || heightMultiplier > 1;
            // FontB is set before the text and cleared after it; other style bits survive, but
            // FontB is off afterwards even if it was on before the call.
            if (smallFont) bytes.AddRange(SetStyles(PrintStyle.FontB, true));
            if (sized) bytes.AddRange(CharSize(widthMultiplier, heightMultiplier));
            bytes.AddRange(Print(line, encoding, useDiacritics));
            bytes.Add(Whitespace.Linefeed);
            if (sized) bytes.AddRange(CharSize(1, 1));
            if (smallFont) bytes.AddRange(SetStyles(PrintStyle.FontB, false));
            return [.. bytes];
        }

        /// <summary>GS ! n: width in the high nibble, height in the low one, 1 to 8 each.</summary>
        protected byte[] CharSize(int width, int height) =>
            [Cmd.GS, Chars.StyleMode, (byte)(((Math.Clamp(width, 1, 8) - 1) << 4) | (Math.Clamp(height, 1, 8) - 1))];

        protected static string RemoveDiacritics(string text)
        {
            var sb = new StringBuilder();
            // 'đ' and 'Đ' have no decomposition in FormD, so they are mapped by hand first.
            foreach (var c in text.Replace('đ', 'd').Replace('Đ', 'D').Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
                // Anything still non-ASCII once marks are dropped, e.g. 'ß' or '€', becomes '?',
                // so the result is pure ASCII.
                sb.Append(c < 128 ? c : '?');
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>ESC ! n carries all the PrintStyle bits at once, so the current set is kept.</summary>
        public virtual byte[] SetStyles(PrintStyle style, bool set = true)
        {
            // Example: after some style A is set, setting FontB sends A and FontB together, and
            // clearing FontB then sends A alone.
            _style = set ? _style | style : _style & ~style;
            return [Cmd.ESC, Chars.StyleMode, (byte)_style];
        }
        #endregion

        #region Base commands
        public virtual byte[] Initialize() => [Cmd.ESC, Ops.Initialize];
        public virtual byte[] Enable() => [Cmd.ESC, Ops.EnableDisable, 1];
        public virtual byte[] Disable() => [Cmd.ESC, Ops.EnableDisable, 0];
        public virtual byte[] StandardMode() => [Cmd.ESC, Ops.StandardMode];
        public virtual byte[] SetEncoding() => [Cmd.ESC, Chars.CapitalR, 0];
        public virtual byte[] Clear() => [Display.CLR];
        #endregion

        #region Feed and cut
        /// <summary>
        /// A negative LinesBeforeCut counts as zero; these feeds go before every cut command below.
        /// </summary>
        protected virtual byte[] GetLinesBeforeCut() =>
            Enumerable.Repeat(Whitespace.Linefeed, Math.Max(0, Settings.LinesBeforeCut)).ToArray();

        public virtual byte[] FullCut() => [.. GetLinesBeforeCut(), Cmd.GS, Ops.PaperCut, Functions.PaperCutFullCut];
        public virtual byte[] PartialCut() => [.. GetLinesBeforeCut(), Cmd.GS, Ops.PaperCut, Functions.PaperCutPartialCut];
        /// <summary>
        /// (byte)lineCount keeps only the low eight bits, so 260 is sent as 4; the same holds for
        /// every count cast below.
        /// </summary>
        public virtual byte[] FullCutAfterFeed(int lineCount) => [.. GetLinesBeforeCut(), Cmd.GS, Ops.PaperCut, Functions.PaperCutFullCutWithFeed, (byte)lineCount];
        public virtual byte[] PartialCutAfterFeed(int lineCount) => [.. GetLinesBeforeCut(), Cmd.GS, Ops.PaperCut, Functions.PaperCutPartialCutWithFeed, (byte)lineCount];
        public virtual byte[] FeedLines(int lineCount) => [Cmd.ESC, Whitespace.FeedLines, (byte)lineCount];
        public virtual byte[] FeedLinesReverse(int lineCount) => [Cmd.ESC, Whitespace.FeedLinesReverse, (byte)lineCount];
        public virtual byte[] FeedDots(int dotCount) => [Cmd.ESC, Whitespace.FeedDots, (byte)dotCount];
        public virtual byte[] ResetLineSpacing() => [Cmd.ESC, Whitespace.ResetLineSpacing];
        public virtual byte[] SetLineSpacingInDots(int dots) => [Cmd.ESC, Whitespace.LineSpacingInDots, (byte)dots];
        #endregion

        #region Cash drawer
        /// <summary>ESC p m t1 t2, the pulse times in units of 2 ms.</summary>
        public virtual byte[] CashDrawerOpenPin2(int t1 = 120, int t2 = 240) => [Cmd.ESC, Ops.CashDrawerPulse, 0, (byte)(t1 / 2), (byte)(t2 / 2)];
        /// <summary>
        /// Pin 5 differs from pin 2 only in the byte after the command. The defaults send 60 and
        /// 120, and times of 512 ms or more wrap.
        /// </summary>
        public virtual byte[] CashDrawerOpenPin5(int t1 = 120, int t2 = 240) => [Cmd.ESC, Ops.CashDrawerPulse, 1, (byte)(t1 / 2), (byte)(t2 / 2)];
        #endregion

        #region Alignment, characters, modes
        public virtual byte[] LeftAlign() => [Cmd.ESC, Chars.Alignment, (byte)Align.Left];
        public virtual byte[] CenterAlign() => [Cmd.ESC, Chars.Alignment, (byte)Align.Center];
        public virtual byte[] RightAlign() => [Cmd.ESC, Chars.Alignment, (byte)Align.Right];
        public virtual byte[] LeftAlignAlt() => [Cmd.ESC, Chars.Alignment, (byte)Align.LeftAlt];
        public virtual byte[] CenterAlignAlt() => [Cmd.ESC, Chars.Alignment, (byte)Align.CenterAlt];
        public virtual byte[] RightAlignAlt() => [Cmd.ESC, Chars.Alignment, (byte)Align.RightAlt];
        public virtual byte[] RightCharacterSpacing(int spaceCount) => [Cmd.ESC, Chars.RightCharacterSpacing, (byte)spaceCount];
        public virtual byte[] CodePage(CodePage codePage) => [Cmd.ESC, Chars.CodePage, (byte)codePage];
        /// <summary>
        /// Unlike the enum overload, this one first sends CancelKanjiCharacterMode and then selects
        /// the table.
        /// </summary>
        public virtual byte[] CodePage(int codePage) => [.. Chars.CancelKanjiCharacterMode, Cmd.ESC, Chars.CodePage, (byte)codePage];
        public virtual byte[] Color(Color color) => [Cmd.ESC, Chars.Color, (byte)color];
        public virtual byte[] ReverseMode(bool enable) => [Cmd.GS, Chars.ReversePrintMode, (byte)(enable ? 1 : 0)];
        public virtual byte[] UpsideDownMode(bool enable) => [Cmd.ESC, Chars.UpsideDownMode, (byte)(enable ? 1 : 0)];
        #endregion

        #region Status
        public virtual byte[] EnableAutomaticStatusBack() => [Cmd.GS, Status.AutomaticStatusBack, 255];
        public virtual byte[] EnableAutomaticInkStatusBack() => [Cmd.GS, Status.AutomaticInkStatusBack, 255];
        public virtual byte[] DisableAutomaticStatusBack() => [Cmd.GS, Status.AutomaticStatusBack, 0];
        public virtual byte[] DisableAutomaticInkStatusBack() => [Cmd.GS, Status.AutomaticInkStatusBack, 0];
        public virtual byte[] RequestOnlineStatus() => [Cmd.DLE, Status.RealtimeStatus, 1];
        public virtual byte[] RequestPaperStatus() => [Cmd.GS, Status.RequestStatus, 1];
        public virtual byte[] RequestDrawerStatus() => [Cmd.GS, Status.RequestStatus, 2];
        public virtual byte[] RequestInkStatus() => [Cmd.GS, Status.RequestStatus, 4];
        #endregion

        #region Barcodes
        public virtual byte[] SetBarcodeHeightInDots(int height) => [Cmd.GS, Barcodes.SetBarcodeHeightInDots, (byte)height];
        public virtual byte[] SetBarWidth(BarWidth width) => [Cmd.GS, Barcodes.SetBarWidth, (byte)width];
        public virtual byte[] SetBarLabelPosition(BarLabelPrintPosition position) => [Cmd.GS, Barcodes.SetBarLabelPosition, (byte)position];
        public virtual byte[] SetBarLabelFontB(bool fontB) => [Cmd.GS, Barcodes.SetBarLabelFont, (byte)(fontB ? 1 : 0)];

        public virtual byte[] PrintBarcode(BarcodeType type, string barcode, BarcodeCode code = BarcodeCode.CODE_B) => BarcodeBytes(type, barcode, code);

        /// <summary>GS k m n d1..dn; CODE128 data starts with '{' and the code set.</summary>
        protected virtual byte[] BarcodeBytes(BarcodeType type, string barcode, BarcodeCode code)
        {
            // For CODE128, the '{' and the code-set byte count in the length byte; other types
            // send the text alone.
            List<byte> data = type == BarcodeType.CODE128 ? [Barcodes.Chars.LeftBrace, (byte)code] : [];
            // Characters outside ASCII become '?'.
            data.AddRange(Encoding.ASCII.GetBytes(barcode));
            // The length is one byte, so more than 255 data bytes wraps. The code prints centred
            // and leaves alignment at left, whatever it was before.
            return [.. CenterAlign(), Cmd.GS, Barcodes.PrintBarcode, (byte)type, (byte)data.Count, .. data, Whitespace.Linefeed, .. LeftAlign()];
        }

        public virtual byte[] PrintQRCode(string data, TwoDimensionCodeType type = TwoDimensionCodeType.QRCODE_MODEL2, Size2DCode size = Size2DCode.NORMAL, CorrectionLevel2DCode correction = CorrectionLevel2DCode.PERCENT_7)
            => Print2DCode(type, data, size, correction);

        public byte[] Print2DCode(TwoDimensionCodeType type, string data, Size2DCode size = Size2DCode.NORMAL, CorrectionLevel2DCode correction = CorrectionLevel2DCode.PERCENT_7)
            => TwoDimensionCodeBytes(type, data, size, correction);

        /// <summary>GS ( k: select model, module size, error correction, store the data, print it.</summary>
        protected virtual byte[] TwoDimensionCodeBytes(TwoDimensionCodeType type, string data, Size2DCode size, CorrectionLevel2DCode correction)
        {
            byte[] gs = [Cmd.GS, Barcodes.Set2DCode, Barcodes.PrintBarcode];
            // Each char is cut to its low byte with no encoding, so characters above U+00FF do not
            // survive.
            var payload = data.Select(c => (byte)c).ToArray();
            // The store command counts three bytes besides the payload, sent low byte first: 300
            // payload bytes give 303, sent as 47 then 1.
            var len = payload.Length + 3;
            // Both branches set size and correction before storing the data and print last, since
            // the print command renders what was stored.
            if (type == TwoDimensionCodeType.PDF417)
                return [.. gs, .. Barcodes.SetPDF417NumberOfColumns, Barcodes.AutoEnding, .. gs, .. Barcodes.SetPDF417NumberOfRows, Barcodes.AutoEnding,
                        .. gs, .. Barcodes.SetPDF417DotSize, (byte)size, .. gs, .. Barcodes.SetPDF417CorrectionLevel, (byte)correction,
                        .. gs, (byte)(len % 256), (byte)(len / 256), .. Barcodes.StorePDF417Data.Skip(1), .. payload, .. gs, .. Barcodes.PrintPDF417];
            return [.. gs, .. Barcodes.SelectQRCodeModel, (byte)type, Barcodes.AutoEnding, .. gs, .. Barcodes.SetQRCodeDotSize, (byte)size,
                    .. gs, .. Barcodes.SetQRCodeCorrectionLevel, (byte)correction,
                    .. gs, (byte)(len % 256), (byte)(len / 256), .. Barcodes.StoreQRCodeData, .. payload, .. gs, .. Barcodes.PrintQRCode];
        }

        /// <summary>
        /// For printers without a QR command: the QR code drawn as a raster image (GS v 0), four dots
        /// per module, centred.
        /// </summary>
        public virtual byte[] GetLogo(string qrData, PrinterType printerType)
        {
            using var generator = new QRCodeGenerator();
            // Error correction is fixed at M here, independent of the CorrectionLevel2DCode used
            // by the native command.
            using var qr = generator.CreateQrCode(qrData, QRCodeGenerator.ECCLevel.M);
            const int scale = 4;
            var matrix = qr.ModuleMatrix;
            // Example: a 25-module code gives 100 dots a side, 13 bytes per row, and 4 unused bits
            // at the end of each row.
            int dots = matrix.Count * scale, widthBytes = (dots + 7) / 8;
            var raster = new byte[widthBytes * dots];
            for (int y = 0; y < dots; y++)
                for (int x = 0; x < dots; x++)
                    if (matrix[y / scale][x / scale]) raster[y * widthBytes + x / 8] |= (byte)(0x80 >> (x % 8));
            // Width goes in bytes and height in dots, each low byte first, followed by the raster
            // row by row.
            return [.. CenterAlign(), Cmd.GS, Images.ImageCmdLegacy, 0x30, 0, (byte)(widthBytes % 256), (byte)(widthBytes / 256),
                    (byte)(dots % 256), (byte)(dots / 256), .. raster, Whitespace.Linefeed, .. LeftAlign()];
        }
        #endregion
    }
}
