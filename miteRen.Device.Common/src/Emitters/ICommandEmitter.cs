/*
 * Declares builders for text, formatting and code-page switches, 2D and linear codes, cuts and the
 * drawer; each returns its own array, so the caller assembles a receipt from these pieces.
 */
using System.Text;

namespace miteRen.Device.Common.Emitters
{
    /// <summary>
    /// Builds the ESC/POS byte sequences that receipts are made of. Every method only returns bytes;
    /// sending them is the printer's job.
    /// </summary>
    public interface ICommandEmitter
    {
        byte[] Print(string text, Encoding? encoding = null, bool useDiacritics = true);
        byte[] PrintLine(string line = "", bool smallFont = false, int widthMultiplier = 1, int heightMultiplier = 1, Encoding? encoding = null, bool useDiacritics = true);
        byte[] SetStyles(PrintStyle style, bool set = true);
        byte[] LeftAlign();
        byte[] CenterAlign();
        byte[] RightAlign();
        /// <summary>
        /// The enum overload names a table, while the int overload takes a raw table number, e.g.
        /// PC852_LATIN2 is 18.
        /// </summary>
        byte[] CodePage(CodePage codePage);
        byte[] CodePage(int codePage);
        /// <summary>
        /// With only data given, this yields a model 2 QR code of normal size at the 7 percent
        /// correction level.
        /// </summary>
        byte[] PrintQRCode(string data, TwoDimensionCodeType type = TwoDimensionCodeType.QRCODE_MODEL2, Size2DCode size = Size2DCode.NORMAL, CorrectionLevel2DCode correction = CorrectionLevel2DCode.PERCENT_7);
        byte[] PrintBarcode(BarcodeType type, string barcode, BarcodeCode code = BarcodeCode.CODE_B);
        byte[] GetLogo(string qrData, PrinterType printerType);
        byte[] FullCut();
        byte[] FullCutAfterFeed(int lineCount);
        byte[] CashDrawerOpenPin2(int t1 = 120, int t2 = 240);
    }
}
