namespace miteRen.Common.Enumerations
{
    /// <summary>
    /// Specifies the type of EAN-13 barcode encoding.
    /// Determines whether the barcode encodes item code, price, bulk weight, or should be ignored.
    /// </summary>
    public enum EANCodeType
    {
        /// <summary>
        /// Encodes item code and fixed quantity.
        /// EAN-13 structure: [NN][CCCCCCC][QQQQQ][C]
        /// - NN: Prefix (printable)
        /// - CCCCCCC: Item code (printable)
        /// - QQQQQ: Quantity (5-digit, 1-99999) in thousands (kg/l/pcs)
        /// - C: Check digit
        /// </summary>
        Quantity,

        /// <summary>
        /// Encodes item code and bulk quantity (weighted items).
        /// EAN-13 structure: [QQ][CCCCC][QQQQQQ][C]
        /// - QQ: Quantity prefix (2-digit, 10-99)
        /// - CCCCC: Item code (5-digit)
        /// - QQQQQQ: Quantity (6-digit, 000001-999999) in thousandths (kg/l/pcs)
        /// - C: Check digit
        /// </summary>
        Bulk,

        /// <summary>
        /// Encodes item code and price in cents.
        /// EAN-13 structure: [NN][CCCCCCC][QQQQQ][C]
        /// - NN: Prefix (printable)
        /// - CCCCCCC: Item code (printable)
        /// - QQQQQ: Price (5-digit) in cents
        /// - C: Check digit
        /// </summary>
        Value,

        /// <summary>
        /// Ignores the barcode - no parsing or processing.
        /// The raw barcode is passed through unchanged.
        /// </summary>
        None
    }
}
