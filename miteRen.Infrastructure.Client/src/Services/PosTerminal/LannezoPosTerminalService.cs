/*
 * Sends card payments, voids and reconciliations to a terminal, either by launching an on-device
 * payment app through AppService or by posting JSON over HTTP to the terminal's address.
 * BeginTransaction and VoidTransaction build a request and hand it to ProcessTransaction, which
 * drives the shared progress state and calls SendRequest; ExecuteBalance calls SendRequest
 * directly and skips that state. The HTTP client is created lazily by InitializeTerminal and kept
 * across calls until ResetConnection clears it. Progress reaches observers through the Message,
 * View and Cancelable subjects, which the LastMessage and IsCancelable setters push to before
 * storing. Outcomes are delivered only through the caller's callbacks, never as return values.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Lannezo;
using miteRen.Common.Models.Lannezo.Request;
using miteRen.Common.Models.Lannezo.Response;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using System.Net.Http.Headers;
using System.Reactive.Subjects;
using System.Text;
using System.Text.Json;

namespace miteRen.Infrastructure.Client.Services.PosTerminal;

/// <summary>
/// Service for processing POS terminal transactions.
/// </summary>
public class LannezoPosTerminalService : ILannezoPosTerminalService, IAppPosTerminalProvider
{
    /// <summary>
    /// Identifier of the payment app that AppService launches for app-interface terminals and
    /// checks for installation.
    /// </summary>
    private const string LannezoPackageId = "com.pc3k.p2pro.paymentapp.sia.ipos";
    /// <summary>
    /// Key under which the serialized request JSON is handed to the launched app.
    /// </summary>
    private const string NexoRequestKey = "NEXO_REQUEST";
    /// <summary>
    /// Key from which the app's response JSON is read back.
    /// </summary>
    private const string NexoResponseKey = "NEXO_RESPONSE";
    /// <summary>
    /// Used only when deserializing terminal responses in SendRequest; requests are serialized with
    /// default options.
    /// </summary>
    private readonly JsonSerializerOptions JsonSerializerOptions;
    /// <summary>
    /// Backing field for LastMessage; write through the property so subscribers are notified.
    /// </summary>
    private string _lastMessage;

    /// <summary>
    /// Backing field for IsCancelable; it is public, so assigning it directly bypasses the
    /// Cancelable notification.
    /// </summary>
    public bool _cancelable;
    private IHttpClientFactory HttpClientFactory { get; set; }
    /// <summary>
    /// Cached across calls; stays null until InitializeTerminal or ResetConnection creates it, and
    /// is never used for the App interface.
    /// </summary>
    private HttpClient HttpClient { get; set; }
    private ClientLocalizer Loc { get; set; }
    private IAppService AppService { get; set; }

    /// <summary>
    /// Holds the raw error text (exception message or terminal response text), while LastMessage
    /// holds the localized wrapper shown to the user.
    /// </summary>
    public string LastErrorMessage { get; set; }
    public string LastMessage
    {
        get
        {
            return _lastMessage;
        }
        set
        {
            // Subscribers are notified before the field changes, so a subscriber reading
            // LastMessage inside OnNext still sees the previous value.
            Message.OnNext(value);
            _lastMessage = value;
        }
    }

    public bool IsCancelable
    {
        get
        {
            return _cancelable;
        }
        set
        {
            // Same order as LastMessage: Cancelable subscribers run before _cancelable is updated.
            Cancelable.OnNext(value);
            _cancelable = value;
        }
    }
    public bool SimulatePOS { get; private set; }
    /// <summary>
    /// Static so that static code can query it without an instance; because it is not None,
    /// SupportsVoid is always true here.
    /// </summary>
    internal static PosTerminalVoidScope SupportedVoidScope => PosTerminalVoidScope.LastInvoiceOnly;
    public PosTerminalVoidScope VoidScope => SupportedVoidScope;
    public bool SupportsVoid => VoidScope != PosTerminalVoidScope.None;

    /// <summary>
    /// Message is a plain Subject, so late subscribers miss earlier texts, whereas View and
    /// Cancelable replay their current value, starting at false.
    /// </summary>
    public ISubject<string> Message { get; set; }
    public ISubject<bool> View { get; set; }
    public ISubject<bool> Cancelable { get; set; }

    public LannezoPosTerminalService(IHttpClientFactory httpClientFactory, ClientLocalizer loc, IAppService appService)
    {
        HttpClientFactory = httpClientFactory;
        Loc = loc;
        AppService = appService;
        Message = new Subject<string>();
        View = new BehaviorSubject<bool>(false);
        Cancelable = new BehaviorSubject<bool>(false);
    }

    public TerminalStatus Status { get; set; }

    /// <summary>
    /// Returns true at once if a client exists; otherwise creation fails, returning false, only
    /// when the terminal has no usable settings.
    /// </summary>
    private bool InitializeTerminal(PosHardwareDto posTerminal)
    {
        // Reuse existing client when available — its BaseAddress was already
        // configured correctly during CreateHTTPClient and would be lost if
        // we recreated it here without the IP-derived base address.
        if (HttpClient != null)
            return true;

        return CreateHTTPClient(posTerminal);
    }

    /// <summary>
    /// Resets the HTTP client used for POS terminal communication.
    /// Call before recreating a POS terminal processor to ensure a fresh TCP connection.
    /// </summary>
    public async Task ResetConnection(PosHardwareDto posTerminal)
    {
        // Clearing the client forces the next InitializeTerminal to build a new one; for the App
        // interface it stays null because that path never uses HTTP.
        HttpClient = null;

        if (posTerminal.DeviceInterface != PosDeviceInterface.App)
            CreateHTTPClient(posTerminal);

        // No asynchronous work is done; the await only satisfies the Task signature.
        await Task.CompletedTask;
    }

    private bool CreateHTTPClient(PosHardwareDto posTerminal)
    {
        // Null or blank Settings yields null settings and a false result, so a terminal without
        // settings cannot be reached over HTTP even if it has an IP address.
        var settings = string.IsNullOrWhiteSpace(posTerminal.Settings)
            ? null
            : JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posTerminal.Settings);

        if (settings == null)
            return false;

        // Takes the named client from the factory; any defaults it carries come from the factory
        // registration.
        HttpClient = HttpClientFactory.CreateClient("LannezoPOS");

        // With no IP address the client keeps whatever base address the named "LannezoPOS" client
        // carries, because requests are posted to an empty relative path.
        if (!string.IsNullOrEmpty(posTerminal.IPAddress))
            HttpClient.BaseAddress = new Uri("http://" + posTerminal.IPAddress);

        // Basic authentication is added only when both values are non-empty; for "user" and "pw"
        // the header carries the Base64 of the UTF-8 bytes of "user:pw".
        if (!string.IsNullOrEmpty(settings.Username) && !string.IsNullOrEmpty(settings.Password))
        {
            var authenticationString = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{settings.Username}:{settings.Password}"));
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authenticationString);
        }

        return true;
    }

    /// <summary>
    /// Begins a transaction on the POS terminal.
    /// </summary>
    /// <param name="posTerminal">The Terminal</param>
    /// <param name="paymentAmount">The transaction payment amount</param>
    /// <param name="transactionFinishedAction">Action invoked when transaction is finished</param>
    /// <param name="test">Flag indicating test mode</param>
    public async Task BeginTransaction(PosHardwareDto posTerminal, decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default)
    {
        // Settings may be null here; ShouldPrintWithMiteRen then decides from the device interface
        // alone.
        var settings = string.IsNullOrWhiteSpace(posTerminal.Settings)
            ? null
            : JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posTerminal.Settings);
        // When true, the terminal is told neither to require a signature nor to print a receipt.
        var printWithMiteRen = ShouldPrintWithMiteRen(posTerminal, settings);

        // Every call creates fresh GUIDs for SaleID, ServiceID and TransactionID, so no two
        // requests share identifiers; the amount is sent unchanged, the currency is fixed to EUR,
        // and the timestamp is UTC with milliseconds and a literal Z.
        var request = new LannezoRequest
        {
            SaleToPOIRequest = new SaleToPOIRequest
            {
                MessageHeader = new MessageHeader
                {
                    MessageCategory = "Payment",
                    MessageClass = "Service",
                    MessageType = "Request",
                    POIID = "TID001",
                    ProtocolVersion = "3.1",
                    SaleID = Guid.NewGuid().ToString(),
                    ServiceID = Guid.NewGuid().ToString()
                },
                PaymentRequest = new PaymentRequest
                {
                    PaymentTransaction = new Common.Models.Lannezo.Request.PaymentTransaction
                    {
                        AmountsReq = new AmountsReq
                        {
                            RequestedAmount = paymentAmount,
                            Currency = "EUR"
                        },
                        ProprietaryTags = new ProprietaryTags
                        {
                            SignatureRequired = !printWithMiteRen,
                            PrintReceipt = !printWithMiteRen
                        }
                    },
                    SaleData = new SaleData
                    {
                        SaleTransactionID = new SaleTransactionID
                        {
                            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                            TransactionID = Guid.NewGuid().ToString()
                        }
                    }
                }
            }
        };

        // ProcessTransaction catches its own errors, so the outcome arrives only through
        // transactionFinishedAction.
        await ProcessTransaction(posTerminal, request, transactionFinishedAction, cancellationToken);
    }

    /// <summary>
    /// Voids a transaction on the POS terminal.
    /// </summary>
    /// <param name="invoiceId">Invoice to void (not used)</param>
    /// <param name="paymentAmount">Original payment amount to reverse</param>
    /// <param name="transSeq">Original transaction ID</param>
    public async Task VoidTransaction(PosHardwareDto posTerminal, string invoiceId, decimal paymentAmount,
        string transSeq, bool isLastTransaction,
        Action<POSTerminalResponseDto> transactionFinishedAction,
        Action OnVoidCancelled,
        CancellationToken cancellationToken = default)
    {
        // Covers settings parsing and the missing-ID exception from CreateVoidRequest, which
        // happen before ProcessTransaction's own handling applies.
        try
        {
            var settings = string.IsNullOrWhiteSpace(posTerminal.Settings)
                ? null
                : JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posTerminal.Settings);
            var printWithMiteRen = ShouldPrintWithMiteRen(posTerminal, settings);
            var request = CreateVoidRequest(paymentAmount, transSeq, isLastTransaction, printWithMiteRen);

            await ProcessTransaction(posTerminal, request, transactionFinishedAction, cancellationToken);
        }
        catch (Exception ex)
        {
            LastErrorMessage = ex.Message;
            LastMessage = Loc.GetPosHardwarePosTerminalError(ex.Message);

            // This failure record carries the exception object as Response and has no Request,
            // because none was built or sent.
            transactionFinishedAction(new POSTerminalResponseDto()
            {
                POSTerminal = POSTerminal.Lannezo,
                Response = ex,
                Success = false
            });
        }
    }

    /// <summary>
    /// Builds one of two shapes: when isLastTransaction is false, a new Payment request of type
    /// Refund for the absolute amount (for example -12.50 becomes 12.50); when true, a Reversal
    /// that references transSeq and carries no amount.
    /// </summary>
    internal static LannezoRequest CreateVoidRequest(decimal paymentAmount, string transSeq,
        bool isLastTransaction, bool printWithMiteRen)
    {
        if (!isLastTransaction) // Void partial transaction
        {
            return new LannezoRequest
            {
                SaleToPOIRequest = new SaleToPOIRequest
                {
                    MessageHeader = CreateMessageHeader("Payment"),
                    PaymentRequest = new PaymentRequest
                    {
                        PaymentData = new PaymentData
                        {
                            PaymentType = "Refund"
                        },
                        PaymentTransaction = new Common.Models.Lannezo.Request.PaymentTransaction
                        {
                            AmountsReq = new AmountsReq
                            {
                                RequestedAmount = Math.Abs(paymentAmount),
                                Currency = "EUR"
                            },
                            ProprietaryTags = new ProprietaryTags
                            {
                                SignatureRequired = !printWithMiteRen,
                                PrintReceipt = !printWithMiteRen
                            }
                        },
                        SaleData = new SaleData
                        {
                            SaleTransactionID = new SaleTransactionID
                            {
                                TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                                TransactionID = Guid.NewGuid().ToString()
                            }
                        }
                    }
                }
            };
        }

        // Precondition only for the reversal branch; the refund branch above ignores transSeq.
        if (string.IsNullOrWhiteSpace(transSeq))
            throw new InvalidOperationException("The original Lannezo transaction ID is missing.");

        // The reversal carries no amount or print tags; the terminal identifies the original
        // payment by its transaction ID alone.
        return new LannezoRequest
        {
            SaleToPOIRequest = new SaleToPOIRequest
            {
                MessageHeader = CreateMessageHeader("Reversal"),
                ReversalRequest = new ReversalRequest
                {
                    OriginalPOITransaction = new OriginalPOITransaction
                    {
                        POITransactionID = new POITransactionID
                        {
                            TransactionId = transSeq
                        }
                    },
                    ReversalReason = "CustCancel"
                }
            }
        };
    }

    internal static bool ShouldPrintWithMiteRen(PosHardwareDto posTerminal,
        PosHardwarePosTerminalSettings settings)
    {
        // True for the App interface regardless of settings; otherwise only when settings exist
        // and PrintWithMiteRen is true, so null settings give false.
        return posTerminal.DeviceInterface == PosDeviceInterface.App || settings?.PrintWithMiteRen == true;
    }

    /// <summary>
    /// Same fixed values as the header built inline in BeginTransaction; only the category varies.
    /// </summary>
    private static MessageHeader CreateMessageHeader(string messageCategory)
    {
        return new MessageHeader
        {
            MessageCategory = messageCategory,
            MessageClass = "Service",
            MessageType = "Request",
            POIID = "TID001",
            ProtocolVersion = "3.1",
            SaleID = Guid.NewGuid().ToString(),
            ServiceID = Guid.NewGuid().ToString()
        };
    }


    /// <summary>
    /// Processes a POS terminal transaction request.
    /// </summary>
    private async Task ProcessTransaction(PosHardwareDto posTerminal, LannezoRequest request, Action<POSTerminalResponseDto> transactionFinishedAction, CancellationToken cancellationToken = default)
    {
        try
        {
            // View is raised before any work and lowered in the finally block, so observers see it
            // close on every outcome.
            View.OnNext(true);

            Status = TerminalStatus.Working;
            LastMessage = Loc.GetPosHardwarePosTerminalSending();

            var response = await SendRequest(posTerminal, request, cancellationToken);

            // Either a payment or a reversal response with Result "Success" counts; a null
            // response, such as the JSON literal null, goes to the failure branch.
            if (response?.SaleToPOIResponse?.PaymentResponse?.Response?.Result == "Success" || response?.SaleToPOIResponse?.ReversalResponse?.Response?.Result == "Success")
            {
                LastMessage = Loc.GetPosHardwarePosTerminalSuccess();

                // The request is stored as a JSON string in the success record.
                var jsonRequestString = JsonSerializer.Serialize(request);
                transactionFinishedAction(new POSTerminalResponseDto()
                {
                    POSTerminal = POSTerminal.Lannezo,
                    Success = true,
                    Request = jsonRequestString,
                    Response = response
                });
            }
            else
            {
                // Fallback chain: payment AdditionalResponse, then reversal AdditionalResponse,
                // then the localized unknown text; ?? skips only null, so an empty string is kept
                // as the error.
                LastErrorMessage = response?.SaleToPOIResponse?.PaymentResponse?.Response?.AdditionalResponse ?? response?.SaleToPOIResponse?.ReversalResponse?.Response?.AdditionalResponse ?? Loc.GetPosHardwarePosTerminalUnknown();
                LastMessage = Loc.GetPosHardwarePosTerminalError(LastErrorMessage);

                transactionFinishedAction(new POSTerminalResponseDto()
                {
                    POSTerminal = POSTerminal.Lannezo,
                    Success = false,
                    Request = JsonSerializer.Serialize(request),
                    Response = response
                });
            }
        }
        catch (OperationCanceledException)
        {
            // Reached when the token cancels the app launch or the HTTP post or read.
            LastMessage = Loc.GetPosHardwarePosTerminalCancel();
            LastErrorMessage = Loc.GetPosHardwarePosTerminalCancel();
            Status = TerminalStatus.Cancel;
            transactionFinishedAction(new POSTerminalResponseDto()
            {
                POSTerminal = POSTerminal.Lannezo,
                Request = request,
                Response = Loc.GetPosHardwarePosTerminalCancel(),
                Success = false
            });
        }
        catch (Exception ex)
        {
            LastErrorMessage = ex.Message;
            LastMessage = Loc.GetPosHardwarePosTerminalError(ex.Message);
            Status = TerminalStatus.Error;

            transactionFinishedAction(new POSTerminalResponseDto()
            {
                POSTerminal = POSTerminal.Lannezo,
                Request = request,
                Response = Loc.GetPosHardwarePosTerminalError(ex.Message),
                Success = false
            });
        }
        finally
        {
            // The finally block runs after the callback, so the callback sees Working, Cancel or
            // Error, but Status is always None once this method returns.
            Status = TerminalStatus.None;
            // Resetting notifies Cancelable subscribers; nothing in this method sets it to true.
            IsCancelable = false;
            View.OnNext(false);
        }
    }

    /// <summary>
    /// Sends a request to the POS terminal and processes the response.
    /// </summary>
    /// <param name="posTerminal">The Terminal</param>
    /// <param name="request">The request to send</param>
    /// <returns>The POS terminal response</returns>
    private async Task<LannezoResponse?> SendRequest(PosHardwareDto posTerminal, LannezoRequest request, CancellationToken cancellationToken = default)
    {
        // Serialized once; the same string goes to the app or into the HTTP body.
        var jsonRequestString = JsonSerializer.Serialize(request);
        if (posTerminal.DeviceInterface == PosDeviceInterface.App)
        {
            // The request JSON is passed under the request key and the response read from the
            // response key; the cancellation token is forwarded to the launch.
            var result = await AppService.LaunchAppForResultAsync(
                LannezoPackageId,
                NexoRequestKey,
                jsonRequestString,
                NexoResponseKey,
                cancellationToken);

            // Failure or empty data throws with the trimmed error lines, or the unknown text if
            // there are none; callers' catch blocks turn this into a failure callback.
            if (!result.Succeeded || string.IsNullOrWhiteSpace(result.Data))
            {
                var errorMessage = result.ErrorLines.Trim();
                throw new InvalidOperationException(string.IsNullOrEmpty(errorMessage)
                    ? Loc.GetPosHardwarePosTerminalUnknown()
                    : errorMessage);
            }

            LastMessage = Loc.GetPosHardwarePosTerminalProcessing();

            return JsonSerializer.Deserialize<LannezoResponse>(result.Data, JsonSerializerOptions);
        }

        // The HTTP path fails here when the terminal has no settings.
        if (!InitializeTerminal(posTerminal))
            throw new InvalidOperationException(Loc.GetPosHardwarePosTerminalUnknown());

        if (HttpClient == null)
            throw new InvalidOperationException(Loc.GetPosHardwarePosTerminalUnknown());

        var jsonContent = new StringContent(jsonRequestString, Encoding.UTF8, "application/json");

        LastMessage = Loc.GetPosHardwarePosTerminalWaiting();
        // An empty relative URI targets the client's BaseAddress itself.
        var response = await HttpClient.PostAsync(string.Empty, jsonContent, cancellationToken);

        // Any non-success status code throws, which callers report as an error.
        response.EnsureSuccessStatusCode();

        var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);

        // Shown after the body has been read, just before parsing.
        LastMessage = Loc.GetPosHardwarePosTerminalProcessing();

        return JsonSerializer.Deserialize<LannezoResponse>(responseContent, JsonSerializerOptions);
    }


    /// <summary>
    /// Checks if the POS terminal is currently connected.
    /// </summary>
    /// <param name="posTerminal">The Terminal</param>
    /// <returns>True if connected and ready for transactions</returns>
    public async Task<bool> PosTerminalConnected(PosHardwareDto posTerminal)
    {
        try
        {
            // For an app terminal, being connected means only that the payment app is installed.
            if (posTerminal.DeviceInterface == PosDeviceInterface.App)
                return AppService.IsAppInstalled(LannezoPackageId);

            // Creating the client touches no network, so a TCP connect to IP and Port checks
            // reachability; a null Port becomes 0.
            if (InitializeTerminal(posTerminal) && HttpClient != null)
            {
                // Pre-check: Verify TCP reachability of the terminal.
                using var tcpClient = new System.Net.Sockets.TcpClient();
                await tcpClient.ConnectAsync(posTerminal.IP!, posTerminal.Port.GetValueOrDefault());
                // The connection is closed at once; any failure, including a refused connection,
                // ends in the catch and returns false.
                tcpClient.Close();

                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Executes a balance/reconciliation command on the POS terminal.
    /// </summary>
    public async Task ExecuteBalance(PosHardwareDto posTerminal, bool resetBalance, Func<string, Task> balanceFinishedAction, Func<string, Task> balanceFailedAction)
    {

        // Cleared so an earlier failure's text does not linger after a successful balance.
        this.LastErrorMessage = "";
        // resetBalance selects AcquirerReconciliation, otherwise SaleReconciliation; this path
        // bypasses ProcessTransaction, so View, Status and IsCancelable are untouched and no
        // cancellation token is passed.
        var request = new LannezoRequest
        {
            SaleToPOIRequest = new SaleToPOIRequest
            {
                MessageHeader = new MessageHeader
                {
                    MessageCategory = "Reconciliation",
                    MessageClass = "Service",
                    MessageType = "Request",
                    POIID = "TID001",
                    ProtocolVersion = "3.1",
                    SaleID = Guid.NewGuid().ToString(),
                    ServiceID = Guid.NewGuid().ToString()
                },
                ReconciliationRequest = new ReconciliationRequest
                {
                    ReconciliationType = resetBalance ? "AcquirerReconciliation" : "SaleReconciliation"
                }
            }
        };

        LannezoResponse? response;
        try
        {
            response = await SendRequest(posTerminal, request);
        }
        catch (Exception ex)
        {
            LastErrorMessage = ex.Message;
            LastMessage = Loc.GetPosHardwarePosTerminalError(LastErrorMessage);

            // The failure callback receives the raw error text and the method stops here.
            await balanceFailedAction(LastErrorMessage)!;
            return;
        }

        // Success is judged only from the reconciliation response; the success callback gets an
        // empty string.
        if (response?.SaleToPOIResponse?.ReconciliationResponse?.Response?.Result == "Success")
        {
            await balanceFinishedAction(string.Empty)!;
            return;
        }

        var reconciliationResult = response?.SaleToPOIResponse?.ReconciliationResponse?.Response;
        var errorMessage = reconciliationResult?.AdditionalResponse;
        // Unlike ProcessTransaction, blank as well as null text falls through: AdditionalResponse,
        // then ErrorCondition, then the localized unknown text.
        if (string.IsNullOrWhiteSpace(errorMessage))
            errorMessage = reconciliationResult?.ErrorCondition;

        LastErrorMessage = string.IsNullOrWhiteSpace(errorMessage)
            ? Loc.GetPosHardwarePosTerminalUnknown()
            : errorMessage;
        LastMessage = Loc.GetPosHardwarePosTerminalError(LastErrorMessage);

        await balanceFailedAction(LastErrorMessage)!;
    }

    public Task<bool> IsAppInstalled()
    {
        // The install check is synchronous and only wrapped in a completed task.
        return Task.FromResult(AppService.IsAppInstalled(LannezoPackageId));
    }

    public PosHardwareDto CreateAppPosTerminal()
    {
        // Builds an app-interface terminal record with a new id; the stored PrintWithMiteRen flag
        // matches what ShouldPrintWithMiteRen already returns for the App interface.
        return new PosHardwareDto
        {
            Id = Common.Utils.GuidHelper.GetUUID(),
            DeviceInterface = PosDeviceInterface.App,
            DeviceName = "Lannezo POS terminal",
            DeviceType = PosDeviceType.POSTerminal,
            InterfaceValue = PosDeviceInterface.App.ToString(),
            IsValid = true,
            TypeId = POSTerminal.Lannezo.ToString(),
            Settings = JsonSerializer.Serialize(new PosHardwarePosTerminalSettings
            {
                POSTerminalType = POSTerminal.Lannezo.ToString(),
                PrintWithMiteRen = true
            })
        };
    }
}
