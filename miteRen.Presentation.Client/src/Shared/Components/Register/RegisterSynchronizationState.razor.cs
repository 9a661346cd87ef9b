/*
 * Runs a full register synchronization with the backend and records the outcome on the cascaded
 * invoice model. On initialization, and again after StartSynchronization resets the model,
 * ExecuteSynchronization is handed to the model's RunOrContinueFullSynchronization. It sends local
 * invoices, then checks that no temporary invoices remain. It then syncs code tables, existing
 * invoices, input mode, register and FURS number status through MediatR, and finally reloads
 * caches, settings, menus and price lists. Errors land in the model's FullSynchronizationErrors,
 * and the model's Syncing flag brackets the whole run.
 */
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Features.Register.Commands;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterSynchronizationState
{
    [Inject] private IPricelistService PricelistService { get; set; } = null!;
    [Inject] private Services.IPosInputModeService PosInputModeService { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; }

    [Parameter] public EventCallback OnNavigationClicked { get; set; }
    [Parameter] public bool PortraitMode { get; set; } = false;

    [CascadingParameter] public RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;
    [CascadingParameter] public RegisterDeliveryNoteViewModel DeliveryNoteModel { get; set; } = null!;

    public LeftRightLayout? LayoutRef { get; set; }

    /// <summary>
    /// Backed by the invoice model rather than a field, so errors outlive this component instance.
    /// Assigning replaces the model's list.
    /// </summary>
    private List<ErrorDescription> Errors
    {
        get => InvoiceModel.FullSynchronizationErrors;
        set => InvoiceModel.FullSynchronizationErrors = value;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await ContinueSynchronization();
    }

    /// <summary>
    /// Resets the model through PrepareFullSynchronization, then takes the same path as
    /// initialization.
    /// </summary>
    private async Task StartSynchronization()
    {
        InvoiceModel.PrepareFullSynchronization();
        await ContinueSynchronization();
    }

    private Task ContinueSynchronization() => InvoiceModel.RunOrContinueFullSynchronization(ExecuteSynchronization);

    private async Task ExecuteSynchronization()
    {
        // Set before any request so the navigation containers show syncing. The finally block
        // clears it on every exit, including the early return below and exceptions.
        await SetSyncing(true);

        try
        {
            var syncCommand = new SyncCodeTableCommand(Common.Utils.GuidHelper.GetUUID(), 262144);
            var existingInvoicesQuery = new GetExistingInvoicesQuery();
            var fursNumberStatusCommand = new SetFURSNumberStatusCommand();

            var sendResult = await SendInvoiceToServer();

            if (sendResult.Errors is not null && sendResult.Errors.Any())
            {
                // If any send error contains StatusCode="Unavailable", the method returns without
                // assigning Errors, so the model keeps its earlier errors. Otherwise all send
                // errors are stored.
                if (!sendResult.Errors.Where(f => f.Error.Contains("StatusCode=\"Unavailable\"")).Any())
                {
                    Errors = sendResult.Errors;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Sending counts as successful only when the temporary-invoice query afterwards
                // finds none left.
                var syncSuccessful = await IsInvoiceSyncSuccessful();

                if (syncSuccessful)
                {
                    var codeTableResult = await Mediator.Send(syncCommand);
                    var existingInvoicesResult = await Mediator.Send(existingInvoicesQuery);
                    await PosInputModeService.LoadInputModeFromSettings();
                    await SyncRegister();

                    var fursNumberStatus = await Mediator.Send(fursNumberStatusCommand);

                    // A failure in any one of the three checked results takes this branch. The new
                    // list then collects the errors of all three, in code-table, existing-invoice,
                    // FURS order.
                    if (!codeTableResult.Succeeded || !existingInvoicesResult.Succeeded || !fursNumberStatus.Succeeded)
                    {
                        // A fresh list is assigned first, so the AddRange calls fill the model's
                        // list instead of appending to older errors.
                        Errors = [];
                        Errors.AddRange(codeTableResult.Errors);
                        Errors.AddRange(existingInvoicesResult.Errors);
                        Errors.AddRange(fursNumberStatus.Errors);
                    }
                    else
                    {
                        // Reached only when all three succeeded. Permissions are loaded only when
                        // a cashier is logged in.
                        await InvoiceModel.CodeTableCacheService.LoadCodeTables();
                        await InvoiceModel.ParameterLoader.ReloadSettings();
                        
                        if (InvoiceModel.LoginService.CurrentCashier != null)
                        {
                            await InvoiceModel.ParameterLoader.LoadPermissions(InvoiceModel.LoginService.CurrentCashier.Id);
                        }
                        
                        InvoiceModel.Synced = true;
                        InvoiceModel.RegisterNavigationContainer?.InitializeMenu();
                        InvoiceModel.RegisterPortraitNavigationContainer?.InitializeMenu();
                        // Reloads register state through the landscape container's view model when
                        // there is one, otherwise through the portrait one, and skips the reload
                        // when neither exists.
                        await (InvoiceModel.RegisterNavigationContainer?.ViewModel.ReloadRegisterState() ?? InvoiceModel.RegisterPortraitNavigationContainer?.ViewModel.ReloadRegisterState() ?? Task.CompletedTask);
                        await PricelistService.ReloadData(overrideExisting: true);
                        await InvoiceModel.ReloadParameters();
                        await DeliveryNoteModel.ReloadParameters();
                    }
                }
                else
                {
                    // Temporary invoices still present after sending produce one localized
                    // import-failure error.
                    Errors = new List<ErrorDescription>(1)
                    {
                        new ErrorDescription() { Error = Loc.GetImportBackendDataFailedInvoiceSync() }
                    };
                }
            }
        }
        catch (Exception exception)
        {
            // Any exception becomes a single error holding its message and replaces earlier
            // errors.
            Errors = new List<ErrorDescription>(1)
            {
                new ErrorDescription() { Error = exception.Message }
            };
        }
        finally
        {
            await SetSyncing(false);
        }
    }

    private async Task<Result<bool>> SendInvoiceToServer()
    {
        var command = new SynchronizationInvoiceTriggerCommand();

        return await Mediator.Send(command);
    }

    private async Task<Result<bool>> SyncRegister()
    {
        var command = new SynchronizationRegisterTriggerCommand();

        return await Mediator.Send(command);
    }

    private async Task<bool> IsInvoiceSyncSuccessful()
    {
        var query = new GetTempInvoicesQuery();

        var invoices = await Mediator.Send(query);
        // Null Data is treated like an empty list, so a result without data counts as success.
        return invoices.Data == null || !invoices.Data.Any();
    }
    
    /// <summary>
    /// Sets the flag, then rerenders only the container for the current screen mode: OnStateChanged
    /// in portrait, Rerender otherwise. A missing container is skipped.
    /// </summary>
    private async Task SetSyncing(bool syncing)
    {
        InvoiceModel.Syncing = syncing;

        if (InvoiceModel.ScreenLayoutService.Mode == Enumerations.ScreenMode.Portrait)
        {
            await (InvoiceModel.RegisterPortraitNavigationContainer?.OnStateChanged() ?? Task.CompletedTask);
        }
        else
        {
            await (InvoiceModel.RegisterNavigationContainer?.Rerender() ?? Task.CompletedTask);
        }
    }

    private Task OnContinueButtonClicked()
    {
        return InvoiceModel.GoToState(RegisterInvoiceState.Login);
    }
}
