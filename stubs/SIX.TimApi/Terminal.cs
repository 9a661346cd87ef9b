// Stand-in for the SIX.TimApi terminal SDK (not served). The terminal is simulated in-process: connect,
// login, a debit, credit or reversal that completes after a short card wait for the requested amount
// with a new transaction sequence number and receipts, a cancel of the pending transaction, and a
// balance of the transactions since the last one. Results arrive through the events, as in the SDK.
using System.Globalization;
using System.Text;
using SIX.TimApi.Constants;

namespace SIX.TimApi;

public class Terminal : IDisposable
{
    public class TransactionCompletedEventArgs : EventArgs
    {
        public TransactionResponse? TransactionResponse { get; init; }
        public TimException? Error { get; init; }
    }

    public class BalanceCompletedEventArgs : EventArgs
    {
        public BalanceResponse? BalanceResponse { get; init; }
        public Exception? Error { get; init; }
        public TimException? TimError { get; init; }
        public bool Cancelled { get; init; }
    }

    public class LoginCompletedEventArgs : EventArgs;

    public class LogoutCompletedEventArgs : EventArgs;

    /// <summary>
    /// Card presentation is simulated by this fixed delay, unlike a real terminal, which waits for
    /// the cardholder and can decline. No card is read, Cancel takes effect only while the delay
    /// runs, and every transaction that outlives it succeeds.
    /// </summary>
    private const int CardWaitMs = 300;
    private readonly TerminalSettings? _settings;
    private readonly List<(TransactionResponse Response, bool Reversed)> _journal = [];
    private CancellationTokenSource? _pending;
    private int _lastSequence = Random.Shared.Next(1000, 9000);

    public Terminal(TerminalSettings? settings)
    {
        _settings = settings;
        Features.Sixml.FinancialFunctions = [FinancialTransactions.Reversal, FinancialTransactions.UnreferencedCredit];
        Features.Sixml.Ep2ReferencedTransaction = true;
    }

    public event EventHandler<TerminalStatus>? TerminalStatusChanged;
    public event EventHandler<TransactionCompletedEventArgs>? TransactionCompleted;
    public event EventHandler<BalanceCompletedEventArgs>? BalanceCompleted;
    public event EventHandler<TimException?>? ConnectCompleted;
    public event EventHandler<TimException?>? Disconnected;
    public event EventHandler<LoginCompletedEventArgs>? LoginCompleted;
    public event EventHandler<LogoutCompletedEventArgs>? LogoutCompleted;

    public PrintOptionList PrintOptions { get; set; } = new();
    public TerminalStatus TerminalStatus { get; } = new();
    public Features Features { get; } = new();

    /// <summary>
    /// Unlike the SDK, which opens a connection to the terminal at the configured address, this
    /// only checks that settings were given and then marks the terminal connected.
    /// </summary>
    public void ConnectAsync() => Task.Run(() =>
    {
        if (_settings == null)
        {
            ConnectCompleted?.Invoke(this, new TimException("No terminal settings."));
            return;
        }
        SetStatus(ConnectionStatus.ConnectedToTerminal, TransactionStatus.Idle);
        ConnectCompleted?.Invoke(this, null);
    });

    public void Login()
    {
        SetStatus(ConnectionStatus.LoggedIn, TerminalStatus.TransactionStatus);
        Task.Run(() => LoginCompleted?.Invoke(this, new LoginCompletedEventArgs()));
    }

    public void Logout()
    {
        SetStatus(ConnectionStatus.ConnectedToTerminal, TerminalStatus.TransactionStatus);
        Task.Run(() => LogoutCompleted?.Invoke(this, new LogoutCompletedEventArgs()));
    }

    public void Disconnect()
    {
        _pending?.Cancel();
        SetStatus(ConnectionStatus.Disconnected, TransactionStatus.Idle);
        Task.Run(() => Disconnected?.Invoke(this, null));
    }

    public void Cancel() => _pending?.Cancel();

    public void TransactionAsync(TransactionType type, Amount amount) => TransactionAsync(type, new TransactionRequest { Amount = amount });

    public void TransactionAsync(TransactionType type, TransactionRequest request)
    {
        if (TerminalStatus.ConnectionStatus == ConnectionStatus.Disconnected)
        {
            Task.Run(() => TransactionCompleted?.Invoke(this, new TransactionCompletedEventArgs { Error = new TimException("Terminal is not connected.") }));
            return;
        }
        var pending = _pending = new CancellationTokenSource();
        SetStatus(TerminalStatus.ConnectionStatus, TransactionStatus.WaitForCard);
        Task.Run(async () =>
        {
            try { await Task.Delay(CardWaitMs, pending.Token); }
            catch (OperationCanceledException)
            {
                SetStatus(TerminalStatus.ConnectionStatus, TransactionStatus.TransactionCancelled);
                TransactionCompleted?.Invoke(this, new TransactionCompletedEventArgs { Error = new TimException("Transaction cancelled.") });
                return;
            }
            SetStatus(TerminalStatus.ConnectionStatus, TransactionStatus.Idle);
            TransactionCompleted?.Invoke(this, Complete(type, request));
        });
    }

    private TransactionCompletedEventArgs Complete(TransactionType type, TransactionRequest request)
    {
        lock (_journal)
        {
            if (type == TransactionType.Reversal)
            {
                var original = _journal.FindIndex(j => !j.Reversed && j.Response.TransactionInformation!.TransSeq == request.TransactionData?.TransSeq);
                if (original < 0)
                    return new TransactionCompletedEventArgs { Error = new TimException($"No transaction {request.TransactionData?.TransSeq} to reverse.") };
                _journal[original] = (_journal[original].Response, true);
            }
            // Authorization code, reference numbers and card brand are made up here, unlike the
            // SDK, where the terminal and acquirer supply them. The codes are random and the brand
            // is always MasterCard.
            var amount = request.Amount ?? new Amount(0, Currency.EUR.code);
            var information = new TransactionInformation
            {
                AuthCode = Random.Shared.Next(100000, 1000000).ToString(),
                TransSeq = (++_lastSequence).ToString(),
                TransRef = Random.Shared.NextInt64(100000000000, 1000000000000).ToString(),
                SixTrxRefNum = Guid.NewGuid().ToString("N")[..20],
                TimeStamp = DateTime.Now
            };
            var response = new TransactionResponse
            {
                TransactionType = type,
                Amount = amount,
                TransactionInformation = information,
                CardData = new CardData { BrandName = "MasterCard" },
                PrintData = new PrintData { Receipts = [Receipt(Recipient.Cardholder, type, amount, information), Receipt(Recipient.Merchant, type, amount, information)] }
            };
            _journal.Add((response, false));
            return new TransactionCompletedEventArgs { TransactionResponse = response };
        }
    }

    private Receipt Receipt(Recipient recipient, TransactionType type, Amount amount, TransactionInformation information)
    {
        var width = (recipient == Recipient.Cardholder ? PrintOptions.Cardholder : PrintOptions.Merchant)?.PrintWidth ?? 40;
        string Line(string left, string right) => left + right.PadLeft(Math.Max(1, width - left.Length));
        var text = new StringBuilder()
            .AppendLine(recipient == Recipient.Cardholder ? "CARDHOLDER RECEIPT" : "MERCHANT RECEIPT")
            .AppendLine(Line(type.ToString().ToUpperInvariant(), "MasterCard"))
            .AppendLine(Line("AMOUNT", amount.ToString()))
            .AppendLine(Line("AUTH CODE", information.AuthCode))
            .AppendLine(Line("TRX SEQ", information.TransSeq))
            .AppendLine(information.TimeStamp.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        return new Receipt(recipient, text.ToString());
    }

    /// <summary>
    /// This balance is built from an in-memory journal, unlike a terminal balance, which covers the
    /// terminal's own transactions. The journal holds only what this instance processed since the
    /// last balance, and any transaction type is totalled as EUR.
    /// </summary>
    public void BalanceAsync() => Task.Run(() =>
    {
        if (TerminalStatus.ConnectionStatus == ConnectionStatus.Disconnected)
        {
            BalanceCompleted?.Invoke(this, new BalanceCompletedEventArgs { TimError = new TimException("Terminal is not connected.") });
            return;
        }
        var text = new StringBuilder().AppendLine("BALANCE");
        lock (_journal)
        {
            foreach (var group in _journal.GroupBy(j => j.Response.TransactionType))
                text.AppendLine($"{group.Key}: {group.Count()} x, {group.Sum(j => j.Response.Amount!.Value).ToString("0.00", CultureInfo.InvariantCulture)} EUR");
            _journal.Clear();
        }
        BalanceCompleted?.Invoke(this, new BalanceCompletedEventArgs { BalanceResponse = new BalanceResponse { PrintData = new PrintData { Receipts = [new Receipt(Recipient.Merchant, text.ToString())] } } });
    });

    private void SetStatus(ConnectionStatus connection, TransactionStatus transaction)
    {
        TerminalStatus.ConnectionStatus = connection;
        TerminalStatus.TransactionStatus = transaction;
        TerminalStatusChanged?.Invoke(this, TerminalStatus);
    }

    public void Dispose() => _pending?.Cancel();
}
