/*
 * Renders a device registration form and, once it validates, runs the registration sequence for
 * the entered server location and installation code. The form is a Telerik form bound to a private
 * DeviceRegistrationModel and checked by data annotations. On a valid submit the handler checks
 * through MediatR that no configuration exists yet for the ServerId, gets a client id, builds a
 * RegisterDeviceDto and saves it as a POS device configuration. Each outcome is reported to the
 * parent through one of three event callbacks. The static PreviousModel keeps the last submitted
 * model, so a re-created instance shows the values typed before.
 */
using miteRen.Common.UI.Services.Dialog;
using miteRen.Presentation.Client.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using miteRen.Common.Localization;
using System.Linq.Expressions;
using miteRen.Common.UI.Shared.Components.Buttons;
using MediatR;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Common.Models;
using System.Text.Json;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Infrastructure.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Startup
{
    public class DeviceRegistration : ComponentBase
    {
        /// <summary>
        /// Form state that the text boxes read and write. OnInitializedAsync may replace it with
        /// the remembered PreviousModel.
        /// </summary>
        DeviceRegistrationModel model = new();

        /// <summary>
        /// True from the start of a valid submit's processing until the handler reaches its end. A
        /// valid submit or an invalid submit sets it back to false.
        /// </summary>
        public bool ValidSubmit { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance of this component and outlives each one. It
        /// holds the same object as the submitted model, not a copy.
        /// </summary>
        private static DeviceRegistrationModel? PreviousModel { get; set; }

        /// <summary>
        /// Raised with the built registration data after SaveRegistration has returned.
        /// </summary>
        [Parameter] public EventCallback<RegisterDeviceDto> OnRegistrationCompleted { get; set; }
        [Parameter] public EventCallback OnRegistrationInProgress { get; set; }
        [Parameter] public EventCallback OnRegistrationFailed { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; } = null!;

        [Inject]
        private ClientLocalizer Loc{ get; set; } = null!;


        [Inject]
        private IMediator Mediator { get; set; } = null!;

        /// <summary>
        /// Builds the markup in code. The integer sequence numbers are fixed constants so the
        /// renderer can match frames between renders, and changing or reusing them breaks diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "deviceRegFormContainer");
            builder.AddAttribute(2, "b-ylcy5laxy5");
            builder.OpenElement(3, "h3");
            builder.AddAttribute(4, "b-ylcy5laxy5");
            builder.AddContent(5, Loc.GetDeviceRegistrationInsertCode());
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n    ");
            builder.OpenElement(7, "h6");
            builder.AddAttribute(8, "b-ylcy5laxy5");
            builder.AddContent(9, Loc.GetDeviceRegistrationInsertCodeForConnection());
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n    ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "deviceRegForm");
            builder.AddAttribute(13, "b-ylcy5laxy5");

            // Valid and invalid submits are wired as parameterless Actions, so the EditContext
            // argument is dropped.
            builder.OpenComponent<TelerikForm>(14);
            builder.AddComponentParameter(15, "Model", model);
            builder.AddComponentParameter(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(HandleValidSubmit)));
            builder.AddComponentParameter(17, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, new Action(HandleInvalidSubmit)));
            // The DataAnnotationsValidator decides whether OnValidSubmit or OnInvalidSubmit fires,
            // using the attributes on the model's properties.
            builder.AddAttribute(18, "FormValidation", (RenderFragment)(validationBuilder =>
            {
                validationBuilder.OpenComponent<DataAnnotationsValidator>(19);
                validationBuilder.CloseComponent();
            }));
            builder.AddAttribute(20, "FormItems", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<FormItem>(21);
                itemsBuilder.AddComponentParameter(22, "Field", "Url");
                itemsBuilder.AddAttribute(23, "Template", (RenderFragment)(templateBuilder =>
                {
                    templateBuilder.OpenComponent<TelerikTextBox>(24);
                    templateBuilder.AddComponentParameter(25, "PlaceHolder", Loc.GetDeviceRegistrationServerLocation());
                    templateBuilder.AddComponentParameter(26, "Value", model.Url);
                    // Writes the typed value straight into the model. The next render passes it
                    // back as Value, giving two-way binding.
                    templateBuilder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.Url = value; }));
                    // The ValueExpression identifies model.Url as the edited field, so validation
                    // messages for it are tracked against that field.
                    templateBuilder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => model.Url));
                    templateBuilder.CloseComponent();
                    templateBuilder.AddMarkupContent(29, "\r\n                        ");
                    templateBuilder.OpenComponent<TelerikValidationMessage<string>>(30);
                    // Shows the validation messages raised for the same model.Url field.
                    templateBuilder.AddComponentParameter(31, "For", (Expression<Func<string>>)(() => model.Url));
                    templateBuilder.CloseComponent();
                }));
                itemsBuilder.CloseComponent();
                itemsBuilder.AddMarkupContent(32, "\r\n\r\n                ");

                itemsBuilder.OpenComponent<FormItem>(33);
                itemsBuilder.AddComponentParameter(34, "Field", "ServerId");
                itemsBuilder.AddAttribute(35, "Template", (RenderFragment)(templateBuilder =>
                {
                    templateBuilder.OpenComponent<TelerikTextBox>(36);
                    templateBuilder.AddComponentParameter(37, "PlaceHolder", Loc.GetDeviceRegistrationInstallationCode());
                    templateBuilder.AddComponentParameter(38, "Value", model.ServerId);
                    // Same two-way binding as for Url, here applied to ServerId.
                    templateBuilder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.ServerId = value; }));
                    templateBuilder.AddComponentParameter(40, "ValueExpression", (Expression<Func<string>>)(() => model.ServerId));
                    templateBuilder.CloseComponent();
                    templateBuilder.AddMarkupContent(41, "\r\n                        ");
                    templateBuilder.OpenComponent<TelerikValidationMessage<string>>(42);
                    templateBuilder.AddComponentParameter(43, "For", (Expression<Func<string>>)(() => model.ServerId));
                    templateBuilder.CloseComponent();
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.AddAttribute(44, "FormButtons", (RenderFragment)(buttonsBuilder =>
            {
                buttonsBuilder.OpenComponent<SPrimaryButton>(45);
                buttonsBuilder.AddComponentParameter(46, "Class", "deviceRegSubmitBtn");
                // A "submit" button type makes a click submit the surrounding form, which triggers
                // validation.
                buttonsBuilder.AddComponentParameter(47, "ButtonType", "submit");
                buttonsBuilder.AddAttribute(48, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddContent(49, Loc.GetDeviceRegistrationConnect());
                }));
                buttonsBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override Task OnInitializedAsync()
        {
            // If an earlier valid submit stored its model, the same object is reused, so the
            // fields show the last submitted values. Example: a submit fails, the component is
            // re-created, and the form still shows the text the user typed.
            if (PreviousModel is not null)
            {
                model = PreviousModel;
            } else
            {
                model.Url = "https://server_url:8091";
                model.ServerId = "ABCD-1234";
            }

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Turns the query result into a plain bool. A failed result becomes an exception carrying
        /// ErrorLines, which HandleValidSubmit's catch shows in a dialog.
        /// </summary>
        private async Task<bool> GetDeviceConfigExistByServerIdQuery(string serverId)
        {
            var query = new GetDeviceConfigExistByServerIdQuery() { ServerId = serverId };
            var result = await Mediator.Send(query);
            if (!result.Succeeded)
                throw new Exception(result.ErrorLines);
            return result.Data;
        }

        private async Task<string> GetClientId()
        {
            var query = new GetClientIdQuery();
            var result = await Mediator.Send(query);
            if (!result.Succeeded)
                throw new Exception(result.ErrorLines);
            // A null Data becomes an empty string, which the IsNullOrEmpty check in
            // HandleValidSubmit treats as a failure.
            return result.Data ?? string.Empty;
        }

        private async Task<RegisterDeviceDto?> RegisterDevice(string clientId)
        {
            return await Task.FromResult(new RegisterDeviceDto()
            {
                BranchOffice = "{}",
                BusinessPremiseID = "Demo",
                CompanyID = "Demo",
                CompanyName = "Demo d.o.o.",
                CompanyVAT = "10547053",
                ElectronicDeviceID = "1",
                Name = "Baza za predstavitev s.p.",
                RegisterId = "Demo",
                Status = new StatusDto() { Success = true },
                WarehouseCode = "1",
                WarehouseName = "Skladišče",
                DefaultPriceSegment = "1",
            });
        }

        /// <summary>
        /// Combines the Url and ServerId the user typed with the fields of the registration data
        /// into one configuration item and sends it as an add command.
        /// </summary>
        private async Task<bool> SaveRegistration(RegisterDeviceDto config)
        {
            var command = new AddPosDeviceConfigCommand()
            {
                ItemToAdd = new PosDeviceConfigurationItemDto()
                {
                    Url = model.Url,
                    CompanyID = config.CompanyID,
                    BusinessPremiseID = config.BusinessPremiseID,
                    CompanyName = config.CompanyName,
                    ElectronicDeviceID = config.ElectronicDeviceID,
                    ServerId = model.ServerId,
                    WarehouseCode = config.WarehouseCode,
                    WarehouseName = config.WarehouseName,
                    PosDeviceName = config.Name,
                    VATNumber = config.CompanyVAT,
                    IsCertificatePasswordEncrypted = config.IsCertificatePasswordEncrypted,
                    RegisterId = config.RegisterId,
                    DefaultPriceSegment = config.DefaultPriceSegment,
                    BranchOffice = JsonSerializer.Deserialize<BranchOfficeDto>(config.BranchOffice),                    
                }
            };
            // A failed result throws, so when the method returns, result.Succeeded is true and the
            // value returned is result.Data.
            var result = await Mediator.Send(command);
            if (!result.Succeeded)
                throw new Exception(result.ErrorLines);

            return result.Succeeded ? result.Data : false;
        }

        /// <summary>
        /// The steps run in this order: remember the model, mark in progress, check for an existing
        /// config, get the client id, build the registration, save it, then report completion. Each
        /// check that fails shows a message and raises OnRegistrationFailed before returning.
        /// </summary>
        private async void HandleValidSubmit()
        {
            try
            {
                // Stored before any remote call, so the entered values survive even if a later
                // step throws.
                PreviousModel = model;

                ValidSubmit = true;

                // Lets the parent react, for example with a busy indicator, before the awaited
                // queries start.
                await OnRegistrationInProgress.InvokeAsync();

                var configExist = await GetDeviceConfigExistByServerIdQuery(model.ServerId);
                // An existing configuration for this ServerId stops the sequence. Nothing is saved
                // and the completion callback is not raised.
                if (configExist)
                {
                    if (DialogService is not null)
                        await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationAlreadyRegistered());
                    // Runs only after the message box call has returned.
                    await OnRegistrationFailed.InvokeAsync();
                    return;
                }

                string clientId = await GetClientId();
                if (string.IsNullOrEmpty(clientId))
                {
                    if (DialogService is not null)
                        await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationClientIdEmpty());
                    await OnRegistrationFailed.InvokeAsync();
                    return;
                }

                // RegisterDevice receives the client id returned by GetClientId.
                var registeredData = await RegisterDevice(clientId);
                if (registeredData is null)
                {
                    if (DialogService is not null)
                        await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationRegistrationError());
                    await OnRegistrationFailed.InvokeAsync();
                    return;
                }

                // Any failure here surfaces as an exception, so completion is raised only after
                // the save succeeded or returned without throwing.
                await SaveRegistration(registeredData);

                await OnRegistrationCompleted.InvokeAsync(registeredData);
            }
            catch (Exception e)
            {
                if (DialogService is not null)
                    await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), e.Message);

                await OnRegistrationFailed.InvokeAsync();
            }

            // Reached after the completion callback or after the catch block. The early returns
            // above skip this step.
            ValidSubmit = false;
            // The handler is passed as an Action, so the automatic re-render happens when it first
            // yields. Later state changes need this explicit call to appear.
            StateHasChanged();
        }

        /// <summary>
        /// The form already shows the validation messages, so the only work left is clearing the
        /// flag.
        /// </summary>
        private void HandleInvalidSubmit()
        {
            ValidSubmit = false;
        }
    }
}
