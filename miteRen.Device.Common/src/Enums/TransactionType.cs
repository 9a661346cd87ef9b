namespace miteRen.Device.Common.Enums
{
    /// <summary>
    /// Codes are sparse: 0x0D to 0x13, 0x15 to 0x1D and 0x23 to 0x4D are unused, so values are not
    /// a dense range.
    /// </summary>
    public enum TransactionType
    {
        // Standard transactions
        Initializer = 0x00,
        /// <summary>
        /// Sale is 0x01. The value 0x00 is Initializer, which is also what default(TransactionType)
        /// produces.
        /// </summary>
        Sale = 0x01,
        Preauthorization = 0x02,
        CashAdvance = 0x03,
        PreauthorizationCompletion = 0x04,
        Refund = 0x05,
        OfflineSale = 0x06,
        SaleCash = 0x07,
        Payservices = 0x08,
        BalanceInquiry = 0x09,
        VoidTransaction = 0x0A,
        CancelPreviousTransaction = 0x0B,
        VoidAuthorizationPreauthorization = 0x0C,
        SaleWithInstallments = 0x14,

        // Totals/Batch
        Settlement = 0x1E,
        BatchStatus = 0x1F,
        CurrentTotals = 0x20,
        CurrentIssuerTotals = 0x21,
        CurrentIssuerTransactionsTotals = 0x22,

        // Card data
        ReadPesonalCardData = 0x4E,
        ReadVehicleCardData = 0x4F,
        PinVerifyBegin = 0x50,
        PinVerifyEnd = 0x51,
        RestartTerminal = 0x52,
        CheckPINLukoil = 0x53,

        // Gas/Services
        SocarTransaction = 0x58,

        // Instant Payment operations
        InstantPaymentRefund = 0x59,
        InstantPaymentInquiry = 0x5A,

        // Card Reading operations
        ReadPaymentCard = 0x5B,

        // AS24 Fleet Card Operations
        AS24FleetCardTransactionCompletion = 0x5C,
        AS24FleetCardTransaction = 0x5D,

        // BusPlus loyalty operation
        BusPlusLoyaltyCheck = 0x5E,

        // Terminal Control operations
        SleepTransaction = 0x5F,     // Set terminal to sleep mode
        GetTerminalID = 0x60,        // Get terminal ID
        PrintDataTransaction = 0x61, // Print data on POS terminal

        // Card Reading operations
        CardRead = 0x62,

        // Input operations
        InputData = 0x63,
    }
}
