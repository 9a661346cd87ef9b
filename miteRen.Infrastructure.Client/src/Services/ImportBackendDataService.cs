/*
 * Runs a full back-end synchronization as a fixed sequence of MediatR requests: database
 * migration, a cancellable code table sync, a server time check, pushing local invoices and
 * delivery notes, fetching existing invoices, FURS number status, warehouse use, and finally a
 * settings reload with an optional register sync. Each step's Result goes through
 * CheckAndLogErrorsFromResult, which copies errors and exception details into fields exposed
 * through the interface and raises SyncError. Failures in migration, code tables, existing
 * invoices, FURS status or warehouse use end the run early. The syncing flag, the error state and
 * the transaction id are shared, so CancelSync targets the transaction of the latest StartSync.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Time.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using MediatR;

namespace miteRen.Infrastructure.Client.Services;

public class ImportBackendDataService : IImportBackendDataService
{
    /// <summary>
    /// Cleared on every exit from StartSync by its finally block, and also by StopSync and by
    /// CheckAndLogErrorsFromResult when a step fails.
    /// </summary>
    private bool _syncing;
    /// <summary>
    /// Only recomputed when the code table sync fails. It is true when counting locally stored
    /// items succeeds and returns more than zero. Otherwise it keeps its earlier value, which
    /// starts as false.
    /// </summary>
    private bool _allowOffline;

    public ImportBackendDataService(IMediator mediator, ClientLocalizer loc, ILogger logger,
        ICommonParametersLoader parametersLoader, IPosAppContext context)
    {
        Mediator = mediator;
        Loc = loc;
        Logger = logger;
        ParametersLoader = parametersLoader;
        SyncResult = new Result<bool>();
        Context = context;

        ServerSyncErrorMessages = [];
        // Giving the id a value here means CancelSync sends an id even before the first StartSync.
        TransactionId = GuidHelper.GetUUID();
    }

    public IMediator Mediator { get; }
    public ClientLocalizer Loc { get; }
    public ILogger Logger { get; }
    public ICommonParametersLoader ParametersLoader { get; }

    public Result<bool> SyncResult { get; private set; }
    public IPosAppContext Context { get; private set; }

    public event EventHandler? SyncStarted;
    public event EventHandler? SyncStopped;
    public event EventHandler? SyncError;
    
    /// <summary>
    /// Replaced as a whole list, never appended to, by whichever step last reported errors.
    /// </summary>
    List<ErrorDescription> Errors { get; set; } = [];

    private string? CurrentExceptionName { get; set; }
    private string? CurrentExceptionMessage { get; set; }
    /// <summary>
    /// Set only by SetExternalException. Once set, these override the name and message of every
    /// later failed result in CheckAndLogErrorsFromResult.
    /// </summary>
    private string? ExternalExceptionName { get; set; }
    private string? ExternalExceptionMessage { get; set; }

    bool IImportBackendDataService.Syncing => _syncing;
    List<ErrorDescription>? IImportBackendDataService.Errors => Errors;
    string? IImportBackendDataService.CurrentExceptionName => CurrentExceptionName;
    string? IImportBackendDataService.CurrentExceptionMessage => CurrentExceptionMessage;

    private List<ServerSyncExceptionDto> ServerSyncErrorMessages { get; set; }

    List<ServerSyncExceptionDto>? IImportBackendDataService.ServerSyncErrorMessages => ServerSyncErrorMessages;

    private string TransactionId { get; set; }
    private CancellationTokenSource? CancellationTokenSource { get; set; }


    /// <summary>
    /// Returns true when the result carries errors. A null result or an empty error list returns
    /// false. The exception fields and the server sync messages are reset on every call, including
    /// successful ones, so they only describe the latest step checked.
    /// </summary>
    bool CheckAndLogErrorsFromResult(Result result)
    {
        CurrentExceptionName = null;
        CurrentExceptionMessage = null;
        ServerSyncErrorMessages.Clear();

        if (result != null && result.Errors.Count != 0)
        {
            Errors = result.Errors;
            CurrentExceptionName =
                Convert.ToString(result.GetParam(IBaseRpcHandler.CurrentExceptionNameKey)) ?? "";
            CurrentExceptionMessage =
                Convert.ToString(result.GetParam(IBaseRpcHandler.CurrentExceptionMessageKey)) ?? "";

            foreach (var errorDescription in Errors)
            {
                // A gRPC cancellation shows up as status text inside the error string. It is
                // swapped for the localized "import cancelled" message.
                if (errorDescription.Error.Contains("StatusCode=\"Cancelled\""))
                    errorDescription.Error = Loc.GetImportBackendDataCancelled();
            }

            if (result.ParamExist(CodeTableDto.SyncErrors))
            {
                // The cast requires the SyncErrors parameter to hold a
                // List<ServerSyncExceptionDto>.
                var errorMessages = (List<ServerSyncExceptionDto>)result.GetParam(CodeTableDto.SyncErrors)!;
                ServerSyncErrorMessages.AddRange(errorMessages);
            }

            if (!string.IsNullOrEmpty(ExternalExceptionName) || !string.IsNullOrEmpty(ExternalExceptionMessage))
            {
                CurrentExceptionMessage = ExternalExceptionMessage;
                CurrentExceptionName = ExternalExceptionName;
            }

            _syncing = false;
            SyncError?.Invoke(this, new EventArgs());
            return true;
        }

        return false;
    }

    /// <summary>
    /// The default 262144 (256 × 1024) is passed unchanged as ChunkSize to the code table sync
    /// command.
    /// </summary>
    public async Task<Result<bool>> StartSync(int chunkSize = 262144)
    {
        // A fresh result per run keeps errors from a previous run out of this one.
        SyncResult = new Result<bool>();

        try
        {
            _syncing = true;

            Logger.AddToLog("Synchronization", "Started", Common.Enumerations.LogType.Info);

            ClearErrors();
            SyncStarted?.Invoke(this, new EventArgs());
            // This await lets StartSync hand an incomplete task back to its caller after
            // SyncStarted fires and before the first step runs.
            await Task.Delay(10);

            // A new id and token source are created per run, and CancelSync uses both of them.
            TransactionId = GuidHelper.GetUUID();
            CancellationTokenSource = new CancellationTokenSource();

            var syncCommand = new SyncCodeTableCommand(TransactionId, ChunkSize: chunkSize);
            var migrateMainDatabaseCommand = new MigrateMainDatabaseCommand();
            var existingInvoicesQuery = new GetExistingInvoicesQuery();
            var fursNumberStatusCommand = new SetFURSNumberStatusCommand();
            var warehouseUseCommand = new SetWarehouseUseCommand();

            try
            {
                var migrateResult = await Mediator.Send(migrateMainDatabaseCommand);
                Logger.AddToLog("Synchronization", "DB migration finished", Common.Enumerations.LogType.Info);

                if (CheckAndLogErrorsFromResult(migrateResult))
                {
                    SyncResult.Errors = migrateResult.Errors;
                    SyncResult.Succeeded = false;
                    SyncResult.Data = false;

                    return SyncResult;
                }


                // This is the only step that receives the cancellation token.
                var codeTableResult =
                    await Mediator.Send(syncCommand, CancellationTokenSource.Token);
                Logger.AddToLog("Synchronization", "Code table sync finished", Common.Enumerations.LogType.Info);

                if (CheckAndLogErrorsFromResult(codeTableResult))
                {
                    try
                    {
                        var countCodeTablesQuery = new GetItemsCountQuery();
                        // Decides whether offline work is allowed after a failed code table sync.
                        // Any exception here is swallowed, leaving _allowOffline unchanged.
                        var getItemsCountResult = await Mediator.Send(countCodeTablesQuery);

                        if (getItemsCountResult == null || getItemsCountResult.Errors.Count != 0)
                            _allowOffline = false;
                        else
                            _allowOffline = getItemsCountResult.Data > 0;
                    }
                    catch (Exception)
                    {
                    }

                    SyncResult.Errors = codeTableResult.Errors;
                    SyncResult.Succeeded = false;
                    SyncResult.Data = false;

                    return SyncResult;
                }


                // The return value is ignored, so a failed time check records its errors and
                // raises SyncError, but the run continues.
                await GetServerTime();

                var sendInvoiceToServerResult = await SendInvoiceToServer();
                Logger.AddToLog("Synchronization", "Local invoice sync finished", Common.Enumerations.LogType.Info);

                // Errors from pushing invoices do not end the run. They are stored only if none of
                // them carries an Unavailable status; otherwise delivery notes are pushed at this
                // point as well.
                if (sendInvoiceToServerResult.Errors != null && sendInvoiceToServerResult.Errors.Count != 0)
                {
                    if (!sendInvoiceToServerResult.Errors.Where(x =>
                            x.Error.Contains("StatusCode=\"Unavailable\"")).Any())
                    {
                        Errors = sendInvoiceToServerResult.Errors;
                        SyncResult.Errors = sendInvoiceToServerResult.Errors;
                    }
                    else
                    {
                        var sendDeliveryNoteToServerResult = await SendDeliveryNoteToServer();
                        Logger.AddToLog("Synchronization", "Remote delivery note sync finished", Common.Enumerations.LogType.Info);

                        if (sendDeliveryNoteToServerResult.Errors != null && sendDeliveryNoteToServerResult.Errors.Count != 0)
                        {
                            if (!sendDeliveryNoteToServerResult.Errors.Where(x =>
                                    x.Error.Contains("StatusCode=\"Unavailable\"")).Any())
                            {
                                Errors = sendDeliveryNoteToServerResult.Errors;
                                SyncResult.Errors = sendDeliveryNoteToServerResult.Errors;
                            }
                        }
                    }

                }


                // Delivery note push errors follow the same rule: stored unless one of them has an
                // Unavailable status, and the run goes on either way.
                var sendDeliveryNote = await SendDeliveryNoteToServer();
                Logger.AddToLog("Synchronization", "Local delivery note sync finished", Common.Enumerations.LogType.Info);

                if (sendDeliveryNote.Errors != null && sendDeliveryNote.Errors.Count != 0)
                {
                    if (!sendDeliveryNote.Errors.Where(x => x.Error.Contains("StatusCode=\"Unavailable\"")).Any())
                    {
                        Errors = sendDeliveryNote.Errors;
                        SyncResult.Errors = sendDeliveryNote.Errors;
                    }
                }

                // From here on, any failed step ends the run with Succeeded and Data set to false.
                var existingInvoices = await Mediator.Send(existingInvoicesQuery);
                Logger.AddToLog("Synchronization", "Existing invoices finished", Common.Enumerations.LogType.Info);

                if (CheckAndLogErrorsFromResult(existingInvoices))
                {
                    SyncResult.Errors = existingInvoices.Errors;
                    SyncResult.Succeeded = false;
                    SyncResult.Data = false;

                    return SyncResult;
                }


                var fursNumberStatus = await Mediator.Send(fursNumberStatusCommand);
                Logger.AddToLog("Synchronization", "FURS number status finished", Common.Enumerations.LogType.Info);

                if (CheckAndLogErrorsFromResult(fursNumberStatus))
                {
                    SyncResult.Errors = fursNumberStatus.Errors;
                    SyncResult.Succeeded = false;
                    SyncResult.Data = false;

                    return SyncResult;
                }


                var warehouseUseResult = await Mediator.Send(warehouseUseCommand);
                Logger.AddToLog("Synchronization", "Warehouse sync finished", Common.Enumerations.LogType.Info);

                if (CheckAndLogErrorsFromResult(warehouseUseResult))
                {
                    SyncResult.Errors = warehouseUseResult.Errors;
                    SyncResult.Succeeded = false;
                    SyncResult.Data = false;

                    return SyncResult;
                }

                // RegisterEnabled is read from the settings just reloaded. The register sync
                // result is not checked.
                await ParametersLoader.ReloadSettings();
                if (ParametersLoader.CommonParameters?.RegisterEnabled == true)
                {
                    await SyncRegister();
                }
                
                _syncing = false;
            }
            catch (Exception e)
            {
                // An exception from any step becomes a single error holding its message. It
                // bypasses CheckAndLogErrorsFromResult, so the exception name and message keep
                // whatever values they had before.
                Errors = [new ErrorDescription { Error = e.Message }];

                _syncing = false;
                SyncError?.Invoke(this, new EventArgs());

                SyncResult.Errors = Errors;
                SyncResult.Succeeded = false;
                SyncResult.Data = false;

                return SyncResult;
            }


            // Succeeded is set to true even when invoice or delivery note errors were stored
            // above, so callers have to inspect Errors as well.
            SyncResult.Succeeded = true;
            SyncResult.Data = true;

            return SyncResult;
        }
        finally
        {
            _syncing = false;
        }
    }

    /// <summary>
    /// First cancels the local token, which stops the in-flight code table request. Then it asks
    /// the handler to cancel the current transaction id. Before any StartSync the token source is
    /// null and only the command is sent. Any exception returns false.
    /// </summary>
    public async Task<bool> CancelSync()
    {
        try
        {
            await (CancellationTokenSource?.CancelAsync() ?? Task.CompletedTask);

            var cancelCommand = new CancelCodeTableSyncCommand { TransactionId = TransactionId };
            var result = await Mediator.Send(cancelCommand);

            return result.Succeeded;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Leaves ServerSyncErrorMessages and the external exception fields untouched.
    /// </summary>
    public void ClearErrors()
    {
        Errors?.Clear();
        CurrentExceptionName = null;
        CurrentExceptionMessage = null;
    }

    /// <summary>
    /// Only resets the flag and raises SyncStopped. It does not cancel requests already in flight.
    /// </summary>
    public Task StopSync()
    {
        _syncing = false;

        SyncStopped?.Invoke(this, new EventArgs());
        return Task.CompletedTask;
    }


    /// <summary>
    /// The catch only sees exceptions thrown before Send returns its task. A task that faults later
    /// surfaces in StartSync's own catch.
    /// </summary>
    private Task<Result<bool>> SendInvoiceToServer()
    {
        try
        {
            var syncInvoicesCommand = new SynchronizationInvoiceTriggerCommand();
            return Mediator.Send(syncInvoicesCommand);
        }
        catch (Exception exception)
        {
            return Result<bool>.FailureAsync(exception.Message);
        }
    }

    private Task<Result<bool>> SendDeliveryNoteToServer()
    {
        try
        {
            var syncDeliveryNotesCommand = new SynchronizationDeliveryNoteTriggerCommand();
            return Mediator.Send(syncDeliveryNotesCommand);
        }
        catch (Exception exception)
        {
            return Result<bool>.FailureAsync(exception.Message);
        }
    }
    private Task<Result<bool>> SyncRegister()
    {
        var syncRegisterCommand = new SynchronizationRegisterTriggerCommand();
        return Mediator.Send(syncRegisterCommand);
    }


    /// <summary>
    /// On failure CheckAndLogErrorsFromResult has already raised SyncError once, and this raises it
    /// again after setting _syncing back to true. The finally block in StartSync clears the flag
    /// when the run ends.
    /// </summary>
    private async Task<bool> GetServerTime()
    {
        var query = new CheckTimeQuery();

        var result = await Mediator.Send(query);

        if (CheckAndLogErrorsFromResult(result))
        {
            _syncing = true;
            SyncError?.Invoke(this, new EventArgs());

            return false;
        }

        return true;
    }

    public bool AllowOffline()
    {
        return _allowOffline;
    }

    /// <summary>
    /// GetType().Name gives the short type name without its namespace, for example "RpcException".
    /// </summary>
    public Task SetExternalException(Exception exception)
    {
        ExternalExceptionName = exception.GetType().Name;
        ExternalExceptionMessage = exception.Message;

        return Task.CompletedTask;
    }
}
