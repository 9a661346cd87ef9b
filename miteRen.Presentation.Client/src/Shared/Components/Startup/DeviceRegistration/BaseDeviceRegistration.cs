/*
 * Registers this point-of-sale device with a server, either from a submitted form or from scanned
 * QR data, and reports the outcome to the parent through three callbacks. Both paths first ask the
 * mediator whether a configuration already exists for the server id. If none does, they fetch a
 * client id, send a registration command with a 30-second timeout, store the returned
 * configuration locally, and then raise the completion callback. Every failure goes through one
 * handler, which raises the failure callback and shows a message box. The form model is kept in a
 * static property, so a recreated component reopens with the last submitted values.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Common.Models.RegistrationQR;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceRegistration
{
    public class BaseDeviceRegistration : ComponentBase
    {
        /// <summary>
        /// Used only by the QR scan button, which asks for camera access.
        /// </summary>
        [Inject] private ICameraPermissionsService CameraPermissionsService { get; set; } = null!;
        [Inject] private IDeviceFingerprintService FingerPrintService { get; set; } = null!;
        /// <summary>
        /// Its Mode decides which endpoint selection dialog is shown.
        /// </summary>
        [Inject] private LayoutService DeviceLayoutService { get; set; } = null!;
        [Inject] private FlexibleDialogService FlexibleDialogService { get; set; } = null!;
        [Inject] private ISDialogService StandardDialogService { get; set; } = null!;
        [Inject] private IDialogProxyService DialogService { get; set; } = null!;
        [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;

        [Inject] private ClientLocalizer Loc  { get; set; } = null!;
        
        [Inject] private MediatR.IMediator Mediator { get; set; } = null!;
        /// <summary>
        /// Form state: Url and ServerId are read by the register and save commands, and the whole
        /// instance is swapped for PreviousModel on init.
        /// </summary>
        protected DeviceRegistrationModel Model { get; set; } = new DeviceRegistrationModel();
        /// <summary>
        /// Renders nothing, so the derived component must supply the markup.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
        /// <summary>
        /// Static, so it is shared by every instance of this component in the process. It is set on
        /// each valid submit and never cleared here.
        /// </summary>
        private static DeviceRegistrationModel? PreviousModel { get; set; }
        /// <summary>
        /// True only while HandleValidSubmit runs. Its finally block resets it, as does an invalid
        /// submit.
        /// </summary>
        public bool ValidSubmit { get; set; }
        /// <summary>
        /// Receives the server's registration data, after it has been saved locally.
        /// </summary>
        [Parameter]
        public EventCallback<RegisterDeviceDto> OnRegistrationCompleted { get; set; }
        [Parameter]
        public EventCallback OnRegistrationInProgress { get; set; }
        [Parameter]
        public EventCallback OnRegistrationFailed { get; set; }
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Restores the model from the last valid submit, so the fields keep what was typed
            // before a failure.
            if (PreviousModel != null)
            {
                Model = PreviousModel;
            }
        }
        #region Queries
        /// <summary>
        /// Returns true when a configuration for the server id already exists. A failed result
        /// throws with its error lines, and the callers' catch blocks turn that into a failure
        /// message.
        /// </summary>
        private async Task<bool> GetDeviceConfigExistByServerIdQuery(string serverId)
        {
            var query = new GetDeviceConfigExistByServerIdQuery { ServerId = serverId };
            var result = await Mediator.Send(query);
            if (result.Succeeded == false)
            {
                throw new Exception(result.ErrorLines);
            }
            return result.Data;
        }
        private async Task<string> GetClientId()
        {
            var query = new GetClientIdQuery();
            var result = await Mediator.Send(query);
            if (result.Succeeded == false)
            {
                throw new Exception(result.ErrorLines);
            }
            // Null data becomes an empty string, which both callers treat as a failure.
            return result.Data ?? string.Empty;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Form-path overload; the null-forgiving Url assumes validation has already filled it.
        /// </summary>
        private Task<RegisterDeviceDto?> RegisterDevice(string clientId)
            => RegisterDevice(clientId, Model.Url!);
        
        private async Task<RegisterDeviceDto?> RegisterDevice(string clientId, string url)
        {
            // The token is given only to the mediator send. When it expires, the send surfaces as
            // OperationCanceledException, which callers report as a timeout.
            using var source = new CancellationTokenSource(TimeSpan.FromSeconds(30));

            var command = new RegisterDeviceCommand()
            {
                ClientID = clientId,
                ServerID = Model.ServerId,
                Url = url,
                OSID = FingerPrintService.GetFingerprint(),
                Platform = PlatformHelper.Platform
            };
            var result = await Mediator.Send(command, source.Token);
            if (result.Succeeded == false)
            {
                // Only the first error whose text contains "No route to host" has its text
                // replaced with the localized connection error before the throw.
                var connectionException = result.Errors.Where(f => f.Error.Contains("No route to host")).FirstOrDefault();
                if (connectionException != null)
                {
                    connectionException.Error = Loc.GetExceptionConnectionError();
                }
                throw new Exception(result.ErrorLines);
            }

            // A successful transport result is not enough: a missing status, or Success not being
            // true, throws with the server's status message.
            if (result.Data?.Status?.Success != true)
            {
                throw new Exception(result.Data?.Status?.Message);
            }

            return result.Succeeded ? result.Data : null;
        }
        /// <summary>
        /// Combines the server's reply with the form's Url and ServerId into a local configuration
        /// item. Because Url comes from Model, the QR path must set Model.Url before calling this.
        /// </summary>
        private async Task<bool> SaveRegistration(RegisterDeviceDto config)
        {
            var command = new AddPosDeviceConfigCommand()
            {
                ItemToAdd = new PosDeviceConfigurationItemDto
                {
                    Url = Model.Url,
                    CompanyID = config.CompanyID,
                    BusinessPremiseID = config.BusinessPremiseID,
                    CompanyName = config.CompanyName,
                    ElectronicDeviceID = config.ElectronicDeviceID,
                    ServerId = Model.ServerId,
                    PosDeviceName = config.Name,
                    VATNumber = config.CompanyVAT,
                    IsCertificatePasswordEncrypted = config.IsCertificatePasswordEncrypted,
                    RegisterId = config.RegisterId,
                    DefaultPriceSegment = config.DefaultPriceSegment,
                }
            };
            var result = await Mediator.Send(command);
            if (result.Succeeded == false)
            {
                throw new Exception(result.ErrorLines);
            }
            return result.Succeeded ? result.Data : false;
        }
        #endregion

        private async Task HandleRegistrationFailure(string message)
        {
            // The parent is notified before the message box is shown.
            await OnRegistrationFailed.InvokeAsync();
            if (DialogService != null)
            {
                await DialogService.ShowMessageBox(
                        Loc.GetDeviceRegistrationError(),
                        message,
                        "OK");
            }
        }
        /// <summary>
        /// Form path: exists check, client id, register, save, then the completion callback, in
        /// that order.
        /// </summary>
        protected async Task HandleValidSubmit()
        {
            try
            {

                // Stored first, so the entered values survive even when the steps below fail.
                PreviousModel = Model;
                ValidSubmit = true;
                await OnRegistrationInProgress.InvokeAsync();
                // An existing configuration ends the attempt with the already-registered message
                // and makes no registration call.
                if (!(await GetDeviceConfigExistByServerIdQuery(Model.ServerId!)))
                {
                    string clientId = await GetClientId();
                    if (string.IsNullOrEmpty(clientId))
                    {
                        await HandleRegistrationFailure(Loc.GetDeviceRegistrationClientIdEmpty());
                        return;
                    }

                    var registeredData = await RegisterDevice(clientId);
                    if (registeredData is null)
                    {
                        await HandleRegistrationFailure(Loc.GetDeviceRegistrationRegistrationError());
                        return;
                    }

                    // A save failure throws into the catch below, so the completion callback is
                    // not raised.
                    await SaveRegistration(registeredData);
                    await OnRegistrationCompleted.InvokeAsync(registeredData);

                }
                else
                {
                    await HandleRegistrationFailure(Loc.GetDeviceRegistrationAlreadyRegistered());
                }
            }
            catch(OperationCanceledException opEx)
            {
                // Because this catch comes before the general Exception one, timeouts show the
                // localized timeout text instead of a raw exception message.
                await HandleRegistrationFailure(CommonLoc.GetExceptionConnectionTimeoutException());
                return;
            }
            catch (Exception ex)
            {
                await HandleRegistrationFailure(ex.Message);
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns inside try.
                ValidSubmit = false;
            }
        }

        protected void HandleInvalidSubmit()
        {
            ValidSubmit = false;
        }

        /// <summary>
        /// QR path: unlike the form path, it leaves PreviousModel and ValidSubmit untouched.
        /// </summary>
        private async Task AttemptRegistration(RegistrationQRModel qrModel)
        {
            try
            {
                var endpoints = qrModel.Endpoints.AsEnumerable();

                // If multiple endpoints, let user select one
                if (qrModel.Endpoints.Count > 1)
                {
                    // A null result means the dialog was cancelled. The method then returns
                    // without the in-progress or failure callbacks.
                    var selectedEndpoint = await SelectEndpoint(qrModel.Endpoints);
                    if (selectedEndpoint == null)
                        return;

                    // The loop below now tries only the chosen endpoint. With exactly one endpoint
                    // no dialog appears, and with none the loop is skipped and the all-failed
                    // message is shown.
                    endpoints = [selectedEndpoint];
                }

                await OnRegistrationInProgress.InvokeAsync();
                // The QR registration code becomes the ServerId read by both the register and save
                // commands.
                Model.ServerId = qrModel.RegistrationCode;

                if (!(await GetDeviceConfigExistByServerIdQuery(Model.ServerId!)))
                {
                    string clientId = await GetClientId();
                    if (string.IsNullOrEmpty(clientId))
                    {
                        await HandleRegistrationFailure(Loc.GetDeviceRegistrationClientIdEmpty());
                        return;
                    }

                    foreach (var endpoint in endpoints)
                    {
                        try
                        {
                            // Each endpoint attempt gets its own 30-second timeout inside
                            // RegisterDevice.
                            var registeredData = await RegisterDevice(clientId, endpoint);
                            if (registeredData is not null)
                            {
                                // Set before saving, because SaveRegistration takes the Url from
                                // Model.
                                Model.Url = endpoint;

                                try
                                {
                                    await SaveRegistration(registeredData);
                                }
                                catch (Exception saveEx)
                                {
                                    // A save failure ends the attempt without trying the remaining
                                    // endpoints.
                                    await HandleRegistrationFailure(saveEx.Message);
                                    return;
                                }
                                await OnRegistrationCompleted.InvokeAsync(registeredData);
                                return;
                            }
                        }
                        catch (OperationCanceledException opEx)
                        {
                            // A timeout on any endpoint stops the whole loop instead of moving on
                            // to the next endpoint.
                            await HandleRegistrationFailure(CommonLoc.GetExceptionConnectionTimeoutException());
                            return;
                        }
                        catch
                        {
                            //We are trying to authenticate PosDevice Register for the all available endpoints and if that one endpoint is caught
                            //exception, continue for the next one.
                        }
                    }

                    // All endpoints failed
                    await HandleRegistrationFailure(Loc.GetDeviceRegistrationRegistrationError());
                }
                else
                {
                    await HandleRegistrationFailure(Loc.GetDeviceRegistrationAlreadyRegistered());
                }
            }
            catch (OperationCanceledException opEx)
            {
                // These outer handlers cover the exists query and the client id lookup, which run
                // outside the per-endpoint try.
                await HandleRegistrationFailure(CommonLoc.GetExceptionConnectionTimeoutException()); 
            }
            catch (Exception ex)
            {
                await HandleRegistrationFailure(ex.Message);
            }
        }

        private async Task<string?> SelectEndpoint(List<string> endpoints)
        {
            // Portrait mode uses the flexible dialog, and every other mode uses the standard one.
            return DeviceLayoutService.Mode == ScreenMode.Portrait
                ? await SelectEndpointWithFlexibleDialog(endpoints)
                : await SelectEndpointWithStandardDialog(endpoints);
        }

        private async Task<string?> SelectEndpointWithFlexibleDialog(List<string> endpoints)
        {
            var result = await FlexibleDialogService.ShowValueSelection<string, string>(
                Loc.GetDeviceRegistrationSelectEndpoint(),
                endpoints);

            return GetSelectedEndpoint(result);
        }

        private async Task<string?> SelectEndpointWithStandardDialog(List<string> endpoints)
        {
            // Declared before Show, so the ValueSelected callback can capture the variable and
            // close the dialog once it has been assigned.
            ISDialogReference? dialog = null;
           
            dialog = StandardDialogService
                    .Show<SValueSelectionDialog<string, string>>(
                        Loc.GetDeviceRegistrationSelectEndpoint(),
                        parameters =>
                        {
                            parameters.Add("Data", endpoints);
                            // Picking a value does not close the dialog by itself; the callback
                            // below closes it with an Ok result that carries the endpoint.
                            parameters.Add("CloseOnSelection", false);
                            parameters.Add("ValueSelected", EventCallback.Factory.Create<string>(this,
                                endpoint =>
                                {
                                    // A null selection is ignored, and the dialog stays open.
                                    if (endpoint is not null)
                                    {
                                        dialog?.Close(SDialogResult.Ok(endpoint));
                                    }       
                                }));
                        },
                        options =>
                        {
                            options.HideDefaultFooterButtons = true;
                            options.FinalClass = "s-value-selection-dialog-content";
                            options.Width = "600px";
                            // The cancel button yields a cancelled result, which
                            // GetSelectedEndpoint maps to null.
                            options.AddCancelButton();
                        });

            // Waits until the dialog is closed, either by a selection or by cancel.
            var result = await dialog.Result;

            return GetSelectedEndpoint(result);
        }

        // Helper to extract endpoint from a dialog result
        private static string? GetSelectedEndpoint(SDialogResult? result)
        {
            // A null or cancelled result gives null. An Ok result with "x" gives "x", and Ok data
            // that is not a string also gives null.
            return result is not { Cancelled: false } ? null : result.Data as string;
        }

        protected async Task OnQRScanClicked()
        {
            // Only checks for and requests camera permission; it starts no registration by itself.
            await CameraPermissionsService.CheckAndRequestCameraPermission();
        }
    }
}
