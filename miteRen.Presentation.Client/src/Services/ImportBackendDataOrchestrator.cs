/*
 * Runs the client startup sequence. It loads synchronization parameters, checks client and backend
 * version compatibility, and starts backend data synchronization. On success it navigates onward
 * and launches an optional background SyncEORZOI invoice sync. The caller supplies UI callbacks. A
 * StartAsync call made while a run is unfinished gets that same task back, and a semaphore makes
 * runs execute one after another. Failures in either phase are handed to the import service
 * through SetExternalException rather than thrown, and the completion callback always runs.
 */
using miteRen.Common.DTOs.Version;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Helpers;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Presentation.Client.Services;

public class ImportBackendDataOrchestrator
{
    private readonly ICommonParametersLoader _commonParametersLoader;
    private readonly BackupService _backupService;
    private readonly IImportBackendDataService _importBackendDataService;
    private readonly IServiceProvider _serviceProvider;
    private readonly IMediator _mediator;
    /// <summary>
    /// Lets only one ExecuteAsync body run at a time, so two runs started close together run one
    /// after the other instead of overlapping.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// The most recent run. StartAsync hands it back to callers while it is unfinished, so repeated
    /// calls share one run.
    /// </summary>
    private Task? _runningTask;
    /// <summary>
    /// Stays false until the parameter load inside ExecuteAsync copies the loader's value.
    /// </summary>
    public bool AllowSynchronizationCancellation { get; private set; } = false;

    /// <summary>
    /// Guards the check-and-start of _syncEorZoiTask, so concurrent callers cannot launch two
    /// background syncs.
    /// </summary>
    private readonly object _syncEorZoiTaskLock = new();
    private Task? _syncEorZoiTask;

    public ImportBackendDataOrchestrator(IMediator mediator,ICommonParametersLoader commonParametersLoader, BackupService backupService, IImportBackendDataService importBackendDataService, IServiceProvider serviceProvider)
    {
        _commonParametersLoader = commonParametersLoader;
        _backupService = backupService;
        _importBackendDataService = importBackendDataService;
        _serviceProvider = serviceProvider;
        _mediator = mediator;
    }

    /// <summary>
    /// The optional completed callback is invoked in ExecuteAsync's finally block, so it fires
    /// after success, failure or an early sync rejection alike.
    /// </summary>
    public Task StartAsync(Func<Task> notifyUi, Action navigate, Action updateClient, Func<VersionCompatibilityDto, Task> onVersionIncompatible, Func<Task> backendCompatibilityAction, Action? completed = null)
    {
        if (_runningTask != null && !_runningTask.IsCompleted)
            return _runningTask;

        _runningTask = ExecuteAsync(notifyUi, navigate, updateClient, onVersionIncompatible, backendCompatibilityAction, completed);
        return _runningTask;
    }

    private async Task ExecuteAsync(Func<Task> notifyUi, Action navigate, Action updateClient, Func<VersionCompatibilityDto, Task> versionIncompatibleAction, Func<Task> backendCompatibilityAction, Action? syncFinished = null)
    {
        await _gate.WaitAsync();
        try
        {
            try
            {
                _backupService.StartScheduler();

                // This delegate is not awaited here, so the compatibility checks below do not wait
                // on it. AllowSynchronizationCancellation is set before notifyUi, so the UI reads
                // the fresh value.
                TaskHelper.ExecuteTask(async cancellationToken =>
            {
                await _commonParametersLoader.LoadSynchronizationParameters();
                AllowSynchronizationCancellation = _commonParametersLoader.AllowSynchronizationCancellation;
                await notifyUi.Invoke();
            }, null);

                await Task.Delay(40);

                try
                {
                    // The incompatibility callback runs only when a result exists, the client is
                    // incompatible and an update exists. An incompatible client with no update
                    // continues silently.
                    var versionCompatibility = await CheckCompatibility();
                    if (versionCompatibility is not null
                        && !versionCompatibility.IsCompatible
                        && versionCompatibility.UpdateExists)
                    {
                        await versionIncompatibleAction.Invoke(versionCompatibility);
                    }
                }
                catch (NoInternetAccessException)
                {

                }

                var query = new GetCompatibilityQuery();

                try
                {
                    // A successful result whose Data is false marks the backend as incompatible
                    // and triggers the callback. Any exception from this query is swallowed.
                    var result = await _mediator.Send(query);

                    if (result != null && result.Succeeded && !result.Data)
                    {
                        await backendCompatibilityAction.Invoke();
                    }
                }
                catch
                {

                }
            }
            catch (Exception ex)
            {
                // Any other failure in the compatibility phase is recorded, and the sync phase
                // below still runs.
                await _importBackendDataService.SetExternalException(ex);
            }

            try
            {
                // 1024 * 256 evaluates to 262144 and is passed unchanged to StartSync.
                var syncDelay = 1024 * 256;
                var syncTask = _importBackendDataService.StartSync(syncDelay);

                // StartSync is started before the warmup and awaited after it, so the warmup runs
                // while the sync task is in flight.
                WarmupHelper.Warmup(_serviceProvider);

                var syncStarted = await syncTask;
                // Both Succeeded and Data must be true. A null result or a false flag only
                // notifies the UI and does not navigate.
                if (syncStarted?.Succeeded == true && syncStarted.Data)
                {
                    // Bluetooth is enabled before navigation, and the background sync starts only
                    // after navigate has returned.
                    await ForceEnableBluetooth();
                    navigate.Invoke();
                    StartSyncEorZoiInBackground();
                }
                else
                {
                    await notifyUi.Invoke();
                }
            }
            catch (Exception ex)
            {
                await _importBackendDataService.SetExternalException(ex);
                await notifyUi.Invoke();
            }
        }
        finally
        {
            syncFinished?.Invoke();
            // The gate is released last, so a waiting run starts only after the previous run's
            // completion callback.
            _gate.Release();
        }
    }

    /// <summary>
    /// Resolves the Bluetooth service from its own scope. A missing registration or any exception
    /// simply leaves Bluetooth untouched.
    /// </summary>
    private async Task ForceEnableBluetooth()
    {
        try
        {
            using var scope = _serviceProvider.CreateScope();
            var bluetoothService = scope.ServiceProvider.GetService<IBluetoothPermissionsService>();
            if (bluetoothService is not null)
                await bluetoothService.ForceEnableBluetooth();
        }
        catch
        {
            // best effort only
        }
    }

    /// <summary>
    /// If an earlier background sync is still running, this call does nothing rather than queueing
    /// a second one.
    /// </summary>
    private void StartSyncEorZoiInBackground()
    {
        lock (_syncEorZoiTaskLock)
        {
            if (_syncEorZoiTask is not null && !_syncEorZoiTask.IsCompleted)
                return;

            // Task.Run moves the work to the thread pool, so ExecuteAsync returns without waiting
            // for the invoice sync.
            _syncEorZoiTask = Task.Run(ExecuteSyncEorZoiIfRequestedAsync);
        }
    }

    private async Task ExecuteSyncEorZoiIfRequestedAsync()
    {
        try
        {
            // Services come from a dedicated async scope that lives exactly as long as this
            // background job.
            await using var scope = _serviceProvider.CreateAsyncScope();

            var posAppContext = scope.ServiceProvider.GetRequiredService<IPosAppContext>();
            var posDevice = posAppContext.CurrentPosDevice;
            if (posDevice is null)
                return;

            var parameterService = scope.ServiceProvider.GetRequiredService<IParameterService>();

            // The parameter is looked up by name, scoped to the current device's business premise
            // and electronic device.
            var parameter = await parameterService.GetParameterAsync(new GetParameterQuery
            {
                Name = "SyncEORZOI",
                BusinessPremiseId = posDevice.BusinessPremiseID,
                ElectronicDeviceId = posDevice.ElectronicDeviceID
            }, default);

            // Only a value that bool.TryParse reads as true proceeds. "True" or "true" pass, while
            // "1", a missing parameter or unparsable text end the job.
            if (parameter is null || !bool.TryParse(parameter.Value, out var syncEorZoiParameter) || syncEorZoiParameter == false)
                return;

            var invoiceService = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            var sync = await invoiceService.SyncEORZOI(default);
            // Both the outer result and the nested result must report success before the flag is
            // cleared.
            if (!sync.Succeeded || sync.Data?.Succeeded != true)
                return;

            var mediator = scope.ServiceProvider.GetRequiredService<IMediator>();
            // The persisted copy keeps the loaded parameter's identity and scope but sets Value to
            // "False". CompanyId is taken from BackendCompanyId.
            var command = new SaveParameterCommand
            {
                Parameter = new Parameter
                {
                    Id = parameter.Id,
                    Name = parameter.Name,
                    Value = bool.FalseString,
                    CompanyId = parameter.BackendCompanyId,
                    BuisnessPremiseId = parameter.BuisnessPremiseId,
                    ElectronicDeviceId = parameter.ElectronicDeviceId,
                    UserId = parameter.UserId,
                    ViewMode = parameter.ViewMode
                }
            };

            var saved = await mediator.Send(command);
            // If the command fails, the loaded model keeps its true value and nothing else is
            // saved.
            if (!saved)
                return;

            // Keep the already loaded parameter model in sync with what we persisted in DB.
            parameter.Value = bool.FalseString;

            // The second save goes through parameterService with SaveRemotely set to false, while
            // the first went through the mediator command.
            await parameterService.SaveParameter(new Core.Application.Client.Features.Parameter.Commands.SaveParameterCommand
            {
                Parameter = parameter,
                SaveRemotely = false
            }, default);
        }
        catch
        {
            // best effort only
        }
    }

    /// <summary>
    /// Returns null when there is no internet access or the server login fails. Any other exception
    /// reaches ExecuteAsync's outer handler and is recorded there.
    /// </summary>
    private async Task<VersionCompatibilityDto?> CheckCompatibility()
    {
        try
        {
            var query = new IsClientCompatibleQuery();
            var result = await _mediator.Send(query);

            return result?.Data;
        }
        catch (Exception ex) when (ex is NoInternetAccessException || ex is LoginToServerException)
        {
            return null;
        }
    }

    public bool IsSyncing => _importBackendDataService.Syncing;

    /// <summary>
    /// Only exceptions thrown synchronously by CancelSync become false. A fault inside the returned
    /// task reaches whoever awaits it.
    /// </summary>
    public Task<bool> CancelSync()
    {
        try
        {
            return _importBackendDataService.CancelSync();
        }
        catch
        {
            return Task.FromResult(false);
        }
    }
}
