// Stand-in for the SIX.TimApi terminal SDK (not served): settings, requests and responses the client uses.
using System.Globalization;
using SIX.TimApi.Constants;

namespace SIX.TimApi;

public class TimException(string message) : Exception(message);

public class TerminalSettings
{
    public string? ConnectionIPString { get; set; }
    public ConnectionMode ConnectionMode { get; set; }
    public List<Guides> Guides { get; set; } = [];
    public string? TerminalId { get; set; }
}

public class PrintOption(Recipient recipient)
{
    public Recipient Recipient { get; } = recipient;
    public int PrintWidth { get; set; } = 40;
    public List<PrintFlag> PrintFlags { get; set; } = [];
}

public class PrintOptionList
{
    public PrintOption? Cardholder { get; set; }
    public PrintOption? Merchant { get; set; }
}

public class TerminalStatus
{
    public ConnectionStatus ConnectionStatus { get; internal set; }
    public TransactionStatus TransactionStatus { get; internal set; }
}

public class Amount(decimal value, string currency)
{
    public decimal Value { get; } = value;
    public string Currency { get; } = currency;
    public decimal DecValue => Value;

    public override string ToString() => Value.ToString("0.00", CultureInfo.InvariantCulture) + " " + Currency;
}

public class TransactionData
{
    public string? TransSeq { get; set; }
}

public class TransactionRequest
{
    public Amount? Amount { get; set; }
    public TransactionData? TransactionData { get; set; }
}

public class TransactionInformation
{
    public string AuthCode { get; set; } = "";
    public string TransSeq { get; set; } = "";
    public string TransRef { get; set; } = "";
    public string SixTrxRefNum { get; set; } = "";
    public DateTime TimeStamp { get; set; }
}

public class CardData
{
    public string BrandName { get; set; } = "";
}

public class Receipt(Recipient recipient, string value)
{
    public Recipient Recipient { get; } = recipient;
    public string Value { get; } = value;
}

public class PrintData
{
    public List<Receipt> Receipts { get; set; } = [];
    public string? CardholderReceipt => Receipts.FirstOrDefault(r => r.Recipient == Recipient.Cardholder)?.Value;
    public string? MerchantReceipt => Receipts.FirstOrDefault(r => r.Recipient == Recipient.Merchant)?.Value;
}

public class TransactionResponse
{
    public TransactionType TransactionType { get; set; }
    public Amount? Amount { get; set; }
    public TransactionInformation? TransactionInformation { get; set; }
    public CardData? CardData { get; set; }
    public PrintData? PrintData { get; set; }
}

public class BalanceResponse
{
    public PrintData? PrintData { get; set; }
}

public class SixmlFeatures
{
    public List<FinancialTransactions> FinancialFunctions { get; set; } = [];
    public bool Ep2ReferencedTransaction { get; set; }
}

public class Features
{
    public SixmlFeatures Sixml { get; } = new();
}
