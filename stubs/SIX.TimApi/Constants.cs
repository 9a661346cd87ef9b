// Stand-in for the SIX.TimApi terminal SDK (not served): the constants the client names.
namespace SIX.TimApi.Constants;

public enum ConnectionMode { TcpIp, FlashUsb }

public enum ConnectionStatus { Disconnected, ConnectedToTerminal, LoggedIn }

public enum Guides { GuideSEPA }

public enum Recipient { Merchant, Cardholder }

public enum PrintFlag { SuppressEcrInfo }

public enum TransactionType { Debit, Credit, Reversal }

public enum TransactionStatus { Idle, WaitForCard, WaitForProcessing, TransactionCancelled }

public enum FinancialTransactions { Reversal, UnreferencedCredit }

/// <summary>
/// Only EUR is defined in this stub, unlike the SDK, which offers many currencies.
/// </summary>
public sealed class Currency
{
    public static readonly Currency EUR = new("EUR");

    public readonly string code;

    private Currency(string code) => this.code = code;
}
