/*
 * Builds receipt output with the Epson and custom command emitters, SegmentedLine columns and
 * PrintHelper. The bytes are read back as Latin-1 text and compared character for character.
 * Further checks cover the QR code commands and data, code page 852 output, and the uniqueness of
 * the designer's field labels.
 */
using System.Text;
using miteRen.Device.Common;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Services;
using miteRen.Device.Common.Utilities;

namespace Device.Tests;

public class ReceiptTests
{
    /// <summary>
    /// A 32-character line width shared by the Epson emitter and the character-line test.
    /// </summary>
    private static readonly PosHardwarePrinterSettings Settings = new() { LineCharCount = 32 };

    private static ICommandEmitter Epson() =>
        new CommandEmitterProvider().GetCommandEmitter(new PosPrinterType { Type = PrinterType.EPSON }, Settings);

    /// <summary>
    /// Latin-1 turns each byte into one character of the same value, so control bytes and code-page
    /// bytes survive into the compared string.
    /// </summary>
    private static string Text(byte[] bytes) => Encoding.Latin1.GetString(bytes);

    [Fact]
    public void Item_line_evaluates_fields_and_aligns_columns()
    {
        // Two columns over a 32-character width: positions 0–19 are left-aligned and 20–31
        // right-aligned. The expected row shows the name padded to 20 characters and 1234.5
        // printed as "1.234,50" in the last 12.
        var line = new SegmentedLine(32, 0);
        line.AddColumn("#105#", 0, 20, Align.Left, "");
        line.AddColumn("#111#", 20, 12, Align.Right, "");
        var item = new ReportInvoiceItem { Name = "Kava", Value = 1234.5m };

        var row = Text(line.GetItemBytes(Epson(), item));

        Assert.Equal("Kava".PadRight(20) + "1.234,50".PadLeft(12) + "\n", row);
    }

    [Fact]
    public void Long_text_wraps_onto_a_second_row_and_bold_is_switched_around_it()
    {
        // At width 10, "Mineralna voda" (14 characters) wraps: "Mineralna" takes 9 characters plus
        // one padding space, and "voda" goes on the second row. The style commands surround each
        // row's text.
        var line = new SegmentedLine(10, 0);
        line.AddColumn("#105#", 0, 10, Align.Left, "", s => s.IsBold = true);
        var item = new ReportInvoiceItem { Name = "Mineralna voda" };

        var bytes = Text(line.GetItemBytes(Epson(), item));

        Assert.StartsWith("\x1B!\x08Mineralna\x1B!\x00 \n\x1B!\x08voda\x1B!\x00", bytes);
    }

    [Fact]
    public void Header_line_evaluates_document_expression_once()
    {
        var data = new ReportInvoiceData { InvoiceNumber = 42 };
        var line = new SegmentedLine(16, 0);
        // The expression joins a literal with a document field; "Racun 42" has 8 characters, so
        // centering in 16 adds 4 spaces on each side.
        line.AddColumn("'Racun ' + #013#", 0, 16, Align.Center, "");
        line.WriteLines<ReportInvoiceData, ReportInvoiceItem>(data);

        Assert.Equal("    Racun 42    \n", Text(line.GetBytes(Epson())));
    }

    [Fact]
    public void Char_line_fills_the_width_and_qr_code_is_emitted_with_gs_k()
    {
        var emitter = Epson();
        Assert.Equal(new string('=', 32) + "\n", Text(new PrintHelper(Settings, emitter).CharLine('=')));

        var qr = emitter.PrintQRCode("ZOI123", TwoDimensionCodeType.QRCODE_MODEL2, Size2DCode.NORMAL, CorrectionLevel2DCode.PERCENT_7);

        // store: GS ( k pL pH 31 50 30 data (length = data + 3), then print: GS ( k 03 00 31 51 30
        Assert.Contains("\x1D(k\x09\x00\x31\x50\x30ZOI123", Text(qr));
        Assert.EndsWith("\x1D(k\x03\x00\x31\x51\x30", Text(qr));
        Assert.StartsWith("\x1D(k\x04\x00\x31\x41\x32\x00", Text(qr));
    }

    [Fact]
    public void Custom_printer_commands_replace_the_defaults()
    {
        var type = new PosPrinterType
        {
            Type = PrinterType.CUSTOM,
            Commands = [new PosPrinterTypeCommand { Id = "FullCut", Value = "1B;69" }]
        };
        // Two lines before the cut give two newlines ahead of the command. The command's Value is
        // semicolon-separated hex bytes, and the cash drawer command, which is not overridden,
        // keeps its default bytes.
        var emitter = new CommandEmitterProvider().GetCommandEmitter(type, new PosHardwarePrinterSettings { LinesBeforeCut = 2 });

        Assert.Equal("\n\n\x1Bi", Text(emitter.FullCut()));
        Assert.Equal("\x1Bp\x00\x3C\x78", Text(emitter.CashDrawerOpenPin2()));
    }

    [Fact]
    public void Custom_printer_without_style_keys_sets_the_requested_styles()
    {
        var emitter = new CommandEmitterProvider().GetCommandEmitter(new PosPrinterType { Type = PrinterType.CUSTOM }, Settings);

        Assert.Equal("\x1B!\x08\x1B!\x88\x1B!\x80", Text([.. emitter.SetStyles(PrintStyle.Bold), .. emitter.SetStyles(PrintStyle.Underline), .. emitter.SetStyles(PrintStyle.Bold, false)]));
    }

    [Fact]
    public void Qr_data_pads_a_zoi_with_leading_zeros_to_39_digits()
    {
        // The asserted prefix is the 39-digit padded number, then the 8-digit tax number, then the
        // issue time as two-digit year, month, day, hour, minute and second. That is 59
        // characters, and one more follows to reach 60.
        var data = ReportHelper.GetQRCodeData("004fe2b1a4c2d6e8f0a1b2c3d4e5f607", "12345678", new DateTime(2026, 1, 2, 3, 4, 5));

        Assert.StartsWith("000414789350770529788074600476040361479" + "12345678" + "260102030405", data);
        Assert.Equal(60, data.Length);
    }

    [Fact]
    public void Text_goes_out_in_code_page_852_or_without_diacritics()
    {
        var emitter = Epson();
        // By default text is written in code page 852; passing false as the last argument writes
        // the letters without their diacritics.
        Assert.Equal(new byte[] { 0x9F, 0xE7 }, emitter.Print("čš"));
        Assert.Equal("cs", Text(emitter.Print("čš", null, false)));
    }

    [Fact]
    public void Designer_lists_each_customer_field_under_its_own_label()
    {
        // Every field of ReportCustomer must have a label different from all the others.
        var labels = ReportFieldsReflectionHelper.GetFieldList(typeof(ReportCustomer)).Select(f => f.Metadata.LabelLocalizerField).ToList();

        Assert.Equal(labels.Count, labels.Distinct().Count());
    }
}
