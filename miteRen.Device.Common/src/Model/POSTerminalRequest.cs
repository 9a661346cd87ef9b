/*
 * Holds the fields of a request to a POS payment terminal as strings preset to fixed defaults,
 * next to the invoice id, sequential number and decimal payment amount kept for local use. The
 * constructor takes the invoice and amount, switches to a void when asked, and fills
 * TransactionAmount1 with the text POSTerminalHelper builds from the amount.
 */
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Utilities;

namespace miteRen.Device.Common.Model;

public class POSTerminalRequest
{
    /// <summary>
    /// The constructor leaves these preset values alone; it only sets TransactionType, PrinterFlag
    /// and TransactionAmount1, so any other field a request needs must be assigned by the caller
    /// afterwards.
    /// </summary>
    public string Identifier { get; set; } = "00";
    public string TerminalID { get; set; } = "00";
    public string SourceID { get; set; } = "00";
    public TransactionType TransactionType { get; set; } = TransactionType.Sale;
    public PrinterFlag PrinterFlag { get; set; } = PrinterFlag.Terminal;
    public string CashierID { get; set; } = "00";
    public string TransactionNumber { get; set; } = string.Empty;
    public string TransactionAmount1 { get; set; } = string.Empty;
    public string AmountExponent { get; set; } = "+0";
    public string AmountCurrency { get; set; } = "978";
    public string AuthorizationCode { get; set; } = string.Empty;
    public string InputLabel { get; set; } = string.Empty;
    public string InsurancePolicyNumber { get; set; } = string.Empty;
    public string InstallmentsNumber { get; set; } = string.Empty;
    public string MinimumInputLength { get; set; } = "01";
    public string MaximumInputLength { get; set; } = "20";
    public string MaskInputData { get; set; } = "0";
    public string LanguageID { get; set; } = "00";
    public string PrintData { get; set; } = string.Empty;
    public string CashierID2 { get; set; } = string.Empty;
    public string TransactionAmount2 { get; set; } = string.Empty;
    public string PayservicesData { get; set; } = string.Empty;
    public string TransactionActivationCode { get; set; } = string.Empty;
    public string InstantPaymentReference { get; set; } = string.Empty;
    public string QRCodeData { get; set; } = string.Empty;
    public string SpecificProcessingFlag { get; set; } = string.Empty;
    public string RadcomTransportationSpecificData { get; set; } = string.Empty;

    public string InvoiceId { get; set; } = string.Empty;
    public int SequentialNumber { get; set; }

    public decimal PaymentAmount { get; set; }

    /// <summary>
    /// PaymentAmount always keeps the caller's amount, and only the local copy used for
    /// TransactionAmount1 is zeroed for a void: a void of 25.00 stores PaymentAmount 25.00 while
    /// TransactionAmount1 is built from 0. A null printerFlag keeps the default
    /// PrinterFlag.Terminal.
    /// </summary>
    public POSTerminalRequest(string invoiceId, decimal paymentAmount, bool isVoid = false, PrinterFlag? printerFlag = null)
    {
        InvoiceId = invoiceId;
        PaymentAmount = paymentAmount;
        if (isVoid)
        {
            TransactionType = TransactionType.VoidTransaction;
            paymentAmount = 0.0m;
        }
        if (printerFlag.HasValue)
        {
            PrinterFlag = printerFlag.Value;
        }
        // The amount and the number 12 go to POSTerminalHelper.GetTransactionAmount, and the
        // string it returns is what this field carries, not PaymentAmount itself.
        TransactionAmount1 = POSTerminalHelper.GetTransactionAmount(paymentAmount, 12);
    }
}
