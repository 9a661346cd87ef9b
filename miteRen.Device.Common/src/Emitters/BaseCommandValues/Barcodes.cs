namespace miteRen.Device.Common.Emitters.BaseCommandValues
{
    /// <summary>
    /// Barcode and 2D-code bytes. The 2D-code commands all start GS ( k pL pH cn fn: the arrays below
    /// hold pL pH cn fn (cn 0x30 = PDF417, 0x31 = QR code); StorePDF417Data and StoreQRCodeData hold
    /// only what follows the length bytes.
    /// </summary>
    public static class Barcodes
    {
        public static readonly byte PrintBarcode = 0x6B;            // 'k'
        public static readonly byte SetBarcodeHeightInDots = 0x68;  // 'h'
        public static readonly byte SetBarWidth = 0x77;             // 'w'
        public static readonly byte SetBarLabelPosition = 0x48;     // 'H'
        public static readonly byte SetBarLabelFont = 0x66;         // 'f'
        public static readonly byte Set2DCode = 0x28;               // '('
        public static readonly byte AutoEnding = 0x00;

        public static readonly byte[] SetPDF417NumberOfColumns = [0x03, 0x00, 0x30, 0x41];
        public static readonly byte[] SetPDF417NumberOfRows = [0x03, 0x00, 0x30, 0x42];
        public static readonly byte[] SetPDF417DotSize = [0x03, 0x00, 0x30, 0x43];
        public static readonly byte[] SetPDF417CorrectionLevel = [0x04, 0x00, 0x30, 0x45, 0x30];
        public static readonly byte[] StorePDF417Data = [0x00, 0x30, 0x50, 0x30];
        public static readonly byte[] PrintPDF417 = [0x03, 0x00, 0x30, 0x51, 0x30];

        public static readonly byte[] SelectQRCodeModel = [0x04, 0x00, 0x31, 0x41];
        public static readonly byte[] SetQRCodeDotSize = [0x03, 0x00, 0x31, 0x43];
        public static readonly byte[] SetQRCodeCorrectionLevel = [0x03, 0x00, 0x31, 0x45];
        public static readonly byte[] StoreQRCodeData = [0x31, 0x50, 0x30];
        public static readonly byte[] PrintQRCode = [0x03, 0x00, 0x31, 0x51, 0x30];

        public static class Chars
        {
            public static readonly byte a = 0x61;
            public static readonly byte h = 0x68;
            public static readonly byte w = 0x77;
            public static readonly byte H = 0x48;
            public static readonly byte k = 0x6B;
            public static readonly byte LeftBrace = 0x7B; // '{'
        }
    }
}
