/*
 * Chooses one card-payment terminal for the client and forwards most terminal operations to the
 * vendor service that matches it. SetPOSTerminal fills the shared PosTerminal state. It asks the
 * mediator for the configured hardware, takes the first valid POSTerminal entry, falls back to an
 * installed app provider, and then initialises the vendor services that need it. Each routing
 * property and operation compares PosTerminal.TypeId with the names of the POSTerminal enum
 * members and calls the matching service, passing the hardware DTO to the services that take it.
 * When PosTerminal is null, IsPosTerminalSet decides whether callers get a neutral default or an
 * ArgumentNullException, so SetPOSTerminal must run before these members return real values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using MediatR;
using System.Text.Json;


namespace miteRen.Infrastructure.Client.Services.PosTerminal;

/// <summary>
/// The four vendor services are held side by side. Which one a call reaches is decided on each call
/// from PosTerminal.TypeId, so replacing PosTerminal redirects all later calls without rebuilding
/// this object.
/// </summary>
public class PosTerminalService : IPosTerminalService
{
    private readonly IBankartPosTerminalService BankartPosTerminalService;
    private readonly ISIXPaymentsPosTerminalService SIXPaymentsPosTerminalService;
    private readonly ILannezoPosTerminalService LannezoPosTerminalService;
    private readonly IMonriPosTerminalService MonriPosTerminalService;
    private readonly ICommonParametersLoader ParameterLoader;
    private readonly IMediator Mediator;
    private readonly IPosHardwareCacheService PosHardwareCacheService;
    /// <summary>
    /// App-based terminals, consulted only when the hardware query yields no usable terminal. Their
    /// order matters because GetInstalledAppPosTerminalProvider returns the first one that reports
    /// itself installed.
    /// </summary>
    private readonly IReadOnlyList<IAppPosTerminalProvider> AppPosTerminalProviders;


    public PosTerminalService(IBankartPosTerminalService bankartService, ISIXPaymentsPosTerminalService sixPaymentsService,
        ICommonParametersLoader parameterLoader,
        IMediator mediator,
        ILannezoPosTerminalService lannezoPosTerminalService,
        IPosHardwareCacheService posHardwareCacheService,
        IMonriPosTerminalService monriPosTerminalService,
        IEnumerable<IAppPosTerminalProvider> appPosTerminalProviders)
    {
        BankartPosTerminalService = bankartService;
        SIXPaymentsPosTerminalService = sixPaymentsService;
        LannezoPosTerminalService = lannezoPosTerminalService;
        MonriPosTerminalService = monriPosTerminalService;
        ParameterLoader = parameterLoader;
        Mediator = mediator;
        PosHardwareCacheService = posHardwareCacheService;
        // ToList enumerates the injected sequence once, so later lookups walk a fixed list in
        // registration order.
        AppPosTerminalProviders = appPosTerminalProviders.ToList();
    }

    /// <summary>
    /// SetPOSTerminal sets this to true when it picks a terminal. When PosTerminal is null, the
    /// flag chooses between returning a neutral default (false) and throwing ArgumentNullException
    /// (true). The catch in SetPOSTerminal clears it without clearing PosTerminal.
    /// </summary>
    private bool IsPosTerminalSet { get; set; }

    /// <summary>
    /// The chosen hardware entry. Its TypeId string is matched against the POSTerminal enum names,
    /// so a TypeId of "Monri" routes to MonriPosTerminalService. A TypeId that matches no member is
    /// handled differently by different members: some fall back to the Bankart service and some
    /// throw.
    /// </summary>
    public PosHardwareDto? PosTerminal { get; private set; }

    public ISubject<string> Message
    {
        get
        {

            // While no terminal is chosen and the flag is clear, this returns a null subject
            // rather than throwing, so subscribers must handle null.
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                return null;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.Message;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.Message;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.Message;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.Message;

            // An unrecognised TypeId falls back to the Bankart subject instead of throwing, unlike
            // Status, LastMessage and LastErrorMessage.
            return BankartPosTerminalService.Message;
        }
    }

    public ISubject<bool> View
    {
        get
        {

            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                return null;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.View;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.View;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.View;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.View;

            // Same rule as Message: an unknown TypeId gets the Bankart subject.
            return BankartPosTerminalService.View;
        }
    }

    public ISubject<bool> Cancelable
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                return null;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.Cancelable;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.Cancelable;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.Cancelable;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.Cancelable;

            // Same Bankart fallback for an unknown TypeId as Message and View.
            return BankartPosTerminalService.Cancelable;
        }
    }

    public TerminalStatus Status
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                // With no terminal chosen and the flag clear, the status reads as
                // TerminalStatus.None.
                return TerminalStatus.None;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.Status;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.Status;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.Status;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.Status;

            // Unlike the subject properties, an unrecognised TypeId throws here instead of falling
            // back to Bankart.
            throw new ArgumentException("Unsupported POS terminal");
        }
    }

    /// <summary>
    /// The only routing member that never throws: a null terminal or an unknown TypeId both map to
    /// POSTerminal.Undefined.
    /// </summary>
    public POSTerminal PosTerminalType
    {
        get
        {
            if (PosTerminal is not null)
            {
                if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                    return POSTerminal.Bankart;
                else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                    return POSTerminal.SIXPayments;
                else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                    return POSTerminal.Lannezo;
                else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                    return POSTerminal.Monri;
                else
                    return POSTerminal.Undefined;
            }

            return POSTerminal.Undefined;
        }
    }

    public string LastMessage
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                // No terminal and a clear flag read as an empty string.
                return string.Empty;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.LastMessage;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.LastMessage;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.LastMessage;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.LastMessage;

            // An unknown TypeId throws ArgumentException instead of returning an empty string,
            // unlike GetLastMessage.
            throw new ArgumentException("Unsupported POS terminal");

        }
        set
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");
                // Writes are dropped without notice when no terminal is chosen and the flag is
                // clear.
                return;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                BankartPosTerminalService.LastMessage = value;
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                SIXPaymentsPosTerminalService.LastMessage = value;
            }
            else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
            {
                LannezoPosTerminalService.LastMessage = value;
            }
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            {
                MonriPosTerminalService.LastMessage = value;
            }
            else
            {
                // Setting the message for an unknown TypeId throws, matching the getter.
                throw new ArgumentException("Unsupported POS terminal");
            }

        }
    }

    public string LastErrorMessage
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                return string.Empty;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.LastErrorMessage;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.LastErrorMessage;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.LastErrorMessage;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.LastErrorMessage;

            // Same rules as LastMessage: empty with no terminal, ArgumentException for an unknown
            // TypeId.
            throw new ArgumentException("Unsupported POS terminal");
        }
    }

    public bool SimulatePOS
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                // With no terminal chosen, simulation reads as off.
                return false;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.SimulatePOS;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.SimulatePOS;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.SimulatePOS;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.SimulatePOS;

            // An unknown TypeId reports the Bankart service's simulation setting.
            return BankartPosTerminalService.SimulatePOS;
        }
    }

    public PosTerminalVoidScope VoidScope
    {
        get
        {
            if (PosTerminal == null)
            {
                if (IsPosTerminalSet)
                    throw new ArgumentNullException("POS terminal not initialized!");

                // No terminal reads as PosTerminalVoidScope.None, which makes SupportsVoid false.
                return PosTerminalVoidScope.None;
            }

            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return BankartPosTerminalService.VoidScope;

            if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.VoidScope;

            if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return LannezoPosTerminalService.VoidScope;

            if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return MonriPosTerminalService.VoidScope;

            // An unknown TypeId takes the Bankart service's void scope.
            return BankartPosTerminalService.VoidScope;
        }
    }

    /// <summary>
    /// Inherits VoidScope's rules. It is false when no terminal is chosen and the flag is clear,
    /// and it throws ArgumentNullException when PosTerminal is null but the flag is set.
    /// </summary>
    public bool SupportsVoid => VoidScope != PosTerminalVoidScope.None;

    public async Task SetPOSTerminal()
    {
        try
        {
            // If CommonParameters is null, each enable flag is sent as false, so the query runs
            // with every vendor switched off.
            var posHardwareListQuery = new GetHardwareListQuery()
            {
                PosTerminalEnabled = ParameterLoader.CommonParameters?.PosTerminalEnabled ?? false,
                BankartEnabled = ParameterLoader.CommonParameters?.BankartEnabled ?? false,
                SIXPaymentsEnabled = ParameterLoader.CommonParameters?.SIXPaymentsEnabled ?? false,
                LannezoEnabled = ParameterLoader.CommonParameters?.LannezoEnabled ?? false,
                MonriEnabled = ParameterLoader.CommonParameters?.MonriEnabled ?? false,
            };
            var result = await Mediator.Send(posHardwareListQuery);

            // A failed query or null data skips this block and keeps the previous PosTerminal.
            // That terminal then goes through the SIX or Monri initialisation below again.
            if (result.Succeeded && result.Data != null)
            {
                PosHardwareDto? posTerminal;
                // Only the first entry that is both a POSTerminal device and valid is used; any
                // further terminals in the list are ignored.
                posTerminal = result.Data.FirstOrDefault(f => f.DeviceType == PosDeviceType.POSTerminal && f.IsValid);

                if (posTerminal != null)
                {
                    // When the found entry equals the current one under ==, returning here skips
                    // the initialisation below, so an unchanged terminal is not initialised twice.
                    if (PosTerminal == posTerminal)
                        return;

                    PosTerminal = posTerminal;
                    IsPosTerminalSet = true;

                }
                else
                {
                    // A successful query with no valid terminal clears the choice, which lets the
                    // app provider fallback below run.
                    PosTerminal = null;
                    IsPosTerminalSet = false;
                }
            }

            if (PosTerminal == null)
            {
                // Reached when the query found no terminal, or failed while none was chosen
                // before. The first installed app provider supplies a synthetic terminal DTO.
                var appProvider = await GetInstalledAppPosTerminalProvider();

                if (appProvider is not null)
                {
                    PosTerminal = appProvider.CreateAppPosTerminal();
                    IsPosTerminalSet = true;
                }
            }

            // Only SIX and Monri need explicit initialisation. Bankart and Lannezo are used
            // without it; Lannezo receives the DTO on every call instead.
            if (PosTerminal?.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.InitializeTerminal(PosTerminal);
            }
            else if (PosTerminal?.TypeId == POSTerminal.Monri.ToString())
            {
                await MonriPosTerminalService.InitializeTerminal(PosTerminal);
            }

        }
        catch (Exception ex)
        {
            // Any failure, initialisation included, clears IsPosTerminalSet but keeps PosTerminal.
            // Routing therefore still reaches the chosen vendor, and if PosTerminal later becomes
            // null the members return defaults instead of throwing.
            IsPosTerminalSet = false;
        }
    }

    public async Task Reconnect()
    {
        // With no terminal this does nothing, whatever IsPosTerminalSet says.
        if (PosTerminal == null)
            return;

        // Bankart, Lannezo and Monri are reset through ResetConnection and SIX through Reconnect.
        // An unknown TypeId throws InvalidOperationException to the caller, because nothing here
        // catches it.
        if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            await BankartPosTerminalService.ResetConnection();
        else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            await SIXPaymentsPosTerminalService.Reconnect();
        else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
            await LannezoPosTerminalService.ResetConnection(PosTerminal);
        else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            await MonriPosTerminalService.ResetConnection();
        else
            throw new InvalidOperationException("Unsupported POS terminal");
    }


    public async Task<bool> PosTerminalConnected()
    {
        // No terminal counts as disconnected without consulting IsPosTerminalSet.
        if (PosTerminal == null)
            return false;

        try
        {
            // A null or empty TypeId is treated as Bankart. The SIX check is synchronous, and only
            // Lannezo receives the DTO.
            if (string.IsNullOrEmpty(PosTerminal.TypeId) || PosTerminal.TypeId == POSTerminal.Bankart.ToString())
                return await BankartPosTerminalService.PosTerminalConnected();
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
                return SIXPaymentsPosTerminalService.PosTerminalConnected();
            else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
                return await LannezoPosTerminalService.PosTerminalConnected(PosTerminal);
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
                return await MonriPosTerminalService.PosTerminalConnected();
            else
                return false;
        }
        catch (Exception ex1)
        {
            // Any vendor exception is reported as not connected, as is an unknown TypeId.
            return false;
        }
    }

    /// <summary>
    /// Routes by the DTO it is given instead of PosTerminal, so it works before SetPOSTerminal has
    /// run. An unknown TypeId yields an empty string.
    /// </summary>
    public string GetLastMessage(PosHardwareDto posTerminal)
    {
        if (posTerminal.TypeId == POSTerminal.Bankart.ToString())
            return BankartPosTerminalService.LastMessage;

        if (posTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            return SIXPaymentsPosTerminalService.LastMessage;

        if (posTerminal.TypeId == POSTerminal.Lannezo.ToString())
            return LannezoPosTerminalService.LastMessage;

        if (posTerminal.TypeId == POSTerminal.Monri.ToString())
            return MonriPosTerminalService.LastMessage;

        return string.Empty;
    }

    public async Task<PosHardwarePosTerminalSettings?> GetSettings()
    {
        // Reads the first cached POS terminal independently of PosTerminal, for example while an
        // app terminal is chosen. Its Settings JSON is deserialised with default System.Text.Json
        // options.
        var posTerminal = (await PosHardwareCacheService.GetPosTerminals()).FirstOrDefault();
        if (posTerminal is not null)
        {
            return JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posTerminal.Settings);
        }

        return null;
    }

    /// <summary>
    /// Lannezo has no cancel path and falls into the unsupported branch. That exception, and any
    /// vendor error, is swallowed, so callers get no failure signal.
    /// </summary>
    public async Task CancelTransaction()
    {
        // Same null rule as the properties: it throws only when the flag claims a terminal that is
        // missing.
        if (PosTerminal == null)
        {
            if (IsPosTerminalSet)
                throw new ArgumentNullException("POS terminal not initialized!");

            return;
        }

        try
        {
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                await BankartPosTerminalService.ExecuteCancel();
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.CancelTransaction();
            }
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            {
                await MonriPosTerminalService.CancelTransaction();
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex)
        {
            await Task.CompletedTask;
        }

    }

    public async Task ExecuteTest()
    {
        if (PosTerminal == null)
        {
            if (IsPosTerminalSet)
                throw new ArgumentNullException("POS terminal not initialized!");

            return;
        }

        try
        {
            // Only Bankart and SIX run a test. Lannezo, Monri and unknown types throw inside the
            // try and end silently, as any vendor error does.
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                await BankartPosTerminalService.ExecuteTest();
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.ExecuteTest();
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex)
        {
            await Task.CompletedTask;
        }
    }

    /// <summary>
    /// test defaults to true here, while BeginTransaction defaults it to false. Null comes back for
    /// no terminal with the flag clear, for Lannezo, Monri and unknown types, and for any vendor
    /// exception, so callers cannot tell these cases apart.
    /// </summary>
    public async Task<POSTerminalResponse?> BeginTransactionNoPOS(decimal paymentAmount, bool test = true, CancellationToken cancellationToken = default)
    {
        if (PosTerminal == null)
        {
            if (IsPosTerminalSet)
                throw new ArgumentNullException("POS terminal not initialized!");

            return null;
        }

        try
        {
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                // Only the Bankart branch receives no invoice here; the amount, test flag and
                // token go to both supported vendors unchanged.
                return await BankartPosTerminalService.ExecutePaymentRequestNoPOS(paymentAmount, test, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                return await SIXPaymentsPosTerminalService.BeginTransactionNoPOS(paymentAmount, test, cancellationToken);
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// The outcome reaches the caller only through the callbacks; an exception from the vendor call
    /// (the vendors throw only before a callback has run) is reported through the cancelled
    /// callback. The cancelled callback is passed on only to SIX.
    /// </summary>
    public async Task BeginTransaction(string invoiceId, decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default, Action? transactionCancelledAction = null)
    {
        if (PosTerminal == null)
        {
            if (IsPosTerminalSet)
                throw new ArgumentNullException("POS terminal not initialized!");

            return;
        }

        try
        {
            // invoiceId reaches only the Bankart service. Lannezo and Monri receive the hardware
            // DTO instead.
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                await BankartPosTerminalService.ExecutePaymentRequest(invoiceId, paymentAmount, transactionFinishedAction, test, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.BeginTransaction(paymentAmount, transactionFinishedAction, test, cancellationToken, transactionCancelledAction);
            }
            else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
            {
                await LannezoPosTerminalService.BeginTransaction(PosTerminal, paymentAmount, transactionFinishedAction, test, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            {
                await MonriPosTerminalService.BeginTransaction(PosTerminal, paymentAmount, transactionFinishedAction, test, cancellationToken);
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex)
        {
            // The InvalidOperationException for an unknown TypeId also lands here and is reported
            // as a cancellation. Without a cancelled callback, the failure produces no signal at
            // all.
            transactionCancelledAction?.Invoke();
        }
    }

    /// <summary>
    /// A null payment amount is sent as 0. Monri voids by transaction id alone. An exception is
    /// reported through OnVoidCancelled, as BeginTransaction reports it through its cancelled
    /// callback.
    /// </summary>
    public async Task VoidTransaction(string invoiceId, InvoicePaymentDto payment, bool isLastTransaction, Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default)
    {
        if (PosTerminal == null)
        {
            if (IsPosTerminalSet)
                throw new ArgumentNullException("POS terminal not initialized!");

            return;
        }

        try
        {
            // Bankart and Lannezo receive invoiceId and SIX does not. isLastTransaction is passed
            // to every vendor except Monri.
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                await BankartPosTerminalService.VoidTransaction(invoiceId, payment.Amount ?? 0, payment.TransactionId, isLastTransaction, transactionFinishedAction, OnVoidCancelled, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.VoidTransaction(payment.Amount ?? 0, payment.TransactionId, isLastTransaction, transactionFinishedAction, OnVoidCancelled, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
            {
                await LannezoPosTerminalService.VoidTransaction(PosTerminal, invoiceId, payment.Amount ?? 0, payment.TransactionId, isLastTransaction, transactionFinishedAction, OnVoidCancelled, cancellationToken);
            }
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            {
                await MonriPosTerminalService.VoidTransaction(PosTerminal, invoiceId, payment.TransactionId, transactionFinishedAction, OnVoidCancelled, cancellationToken);
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex)
        {
            // OnVoidCancelled is invoked without a null check, so a null delegate raises
            // NullReferenceException out of this catch.
            OnVoidCancelled();
        }
    }

    public async Task ExecuteBalance(bool resetBalance, Func<string, Task> balanceFinishedAction, Func<string, Task> balanceFailedAction)
    {
        // Both wrappers set this before running the caller's delegate. The exception filter below
        // reads it so that the failure callback is not added after a callback has already run.
        bool callbackInvoked = false;

        // The vendor services receive these wrappers rather than the caller's delegates, so that
        // any callback they raise is recorded in callbackInvoked.
        async Task OnBalanceFinished(string receipt)
        {
            callbackInvoked = true;
            await balanceFinishedAction(receipt);
        }

        async Task OnBalanceFailed(string error)
        {
            callbackInvoked = true;
            await balanceFailedAction(error);
        }

        if (PosTerminal == null)
        {
            // Unlike the other operations, a missing terminal is reported through the failure
            // callback even when IsPosTerminalSet is false, and nothing throws.
            await OnBalanceFailed("POS terminal not initialized!");
            return;
        }

        try
        {
            // Only SIX and Lannezo support balance. Bankart, Monri and unknown types throw, and
            // the catch turns that into balanceFailedAction("Unsupported POS terminal").
            if (PosTerminal.TypeId == POSTerminal.Bankart.ToString())
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
            else if (PosTerminal.TypeId == POSTerminal.SIXPayments.ToString())
            {
                await SIXPaymentsPosTerminalService.ExecuteBalance(OnBalanceFinished, OnBalanceFailed);
            }
            else if (PosTerminal.TypeId == POSTerminal.Lannezo.ToString())
            {
                // resetBalance is used only on this branch; SIX ignores it.
                await LannezoPosTerminalService.ExecuteBalance(PosTerminal, resetBalance, OnBalanceFinished, OnBalanceFailed);
            }
            else if (PosTerminal.TypeId == POSTerminal.Monri.ToString())
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
            else
            {
                throw new InvalidOperationException("Unsupported POS terminal");
            }
        }
        catch (Exception ex) when (!callbackInvoked)
        {
            // Runs only if no callback ran. If a callback ran and an exception still reaches this
            // method, the filter is false and the exception propagates. For example, SIX calls
            // OnBalanceFinished, balanceFinishedAction throws, callbackInvoked is already true,
            // and the exception leaves ExecuteBalance.
            await OnBalanceFailed(ex.Message);
        }
    }

    /// <summary>
    /// Answers without changing PosTerminal or IsPosTerminalSet. It checks three sources in turn:
    /// an already chosen valid terminal, the same hardware query SetPOSTerminal sends, then an
    /// installed app provider. Exceptions from the query or the providers are not caught here.
    /// </summary>
    public async Task<bool> HasPosTerminal()
    {
        if (this.PosTerminal?.DeviceType == PosDeviceType.POSTerminal && this.PosTerminal.IsValid)
            return true;

        var posHardwareListQuery = new GetHardwareListQuery()
        {
            PosTerminalEnabled = ParameterLoader.CommonParameters?.PosTerminalEnabled ?? false,
            BankartEnabled = ParameterLoader.CommonParameters?.BankartEnabled ?? false,
            SIXPaymentsEnabled = ParameterLoader.CommonParameters?.SIXPaymentsEnabled ?? false,
            LannezoEnabled = ParameterLoader.CommonParameters?.LannezoEnabled ?? false,
            MonriEnabled = ParameterLoader.CommonParameters?.MonriEnabled ?? false,
        };

        var result = await Mediator.Send(posHardwareListQuery);

        // Any valid POSTerminal entry counts, not only the first one that SetPOSTerminal would
        // pick.
        if (result.Succeeded && result.Data != null && result.Data.Any(f => f.DeviceType == PosDeviceType.POSTerminal && f.IsValid))
            return true;

        var appProvider = await GetInstalledAppPosTerminalProvider();

        return appProvider is not null;
    }

    private async Task<IAppPosTerminalProvider?> GetInstalledAppPosTerminalProvider()
    {
        // Providers are asked one at a time in list order, and the loop stops at the first
        // installed one, so later providers are never asked. An empty list yields null.
        foreach (var provider in AppPosTerminalProviders)
        {
            if (await provider.IsAppInstalled())
                return provider;
        }

        return null;
    }
}
