/*
 * Lets the user re-enter the server location and installation code for the current POS device and
 * re-register that device. On initialization the form is filled from AppContext.CurrentPosDevice.
 * A valid submit notifies the parent that work has started, then checks through MediatR that a
 * configuration exists for the device's company, premise and device IDs. It then fetches a client
 * ID and sends a FixRegistrationCommand built from the form values. If that succeeds, it saves Url
 * and ServerId and raises OnRegistrationCompleted. In each failure branch it handles, it shows a
 * message box when a dialog service is present and raises OnRegistrationFailed.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using miteRen.Common.Localization;
using miteRen.Common.UI;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public class FixRegistration : ComponentBase
{
    /// <summary>
    /// Becomes true when the form passes validation and false when it fails. It is not reset after
    /// a registration attempt ends.
    /// </summary>
    public bool ValidSubmit { get; set; }
    /// <summary>
    /// Receives the reason FixDeviceRegistration gives when it returns null: a fixed text for a
    /// failed Result, or the status message from the returned DTO.
    /// </summary>
    private string ErrorMessage { get; set; }

    [Inject]
    private IPosAppContext AppContext { get; set; }

    [Inject]
    private ISDialogService DialogService { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Raised with the DTO returned by the fix command, and only after SaveRegistration has
    /// finished without throwing.
    /// </summary>
    [Parameter]
    public EventCallback<RegisterDeviceDto> OnRegistrationCompleted { get; set; }

    /// <summary>
    /// Awaited at the start of every valid submit, before any backend call is made.
    /// </summary>
    [Parameter]
    public EventCallback OnRegistrationInProgress { get; set; }

    [Parameter]
    public EventCallback OnRegistrationFailed { get; set; }

    /// <summary>
    /// Bound both ways to the two text boxes. FixDeviceRegistration and SaveRegistration read their
    /// Url and ServerId from here, so they send whatever the user last typed.
    /// </summary>
    private Model.DeviceRegistrationModel model = new Model.DeviceRegistrationModel();

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diff matches frames by them. Keep them
    /// unique and increasing in source order when adding or removing elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "deviceRegFormContainer");

        builder.OpenElement(2, "h3");
        builder.AddContent(3, Loc.GetDeviceRegistrationFixRegistration());
        builder.CloseElement();

        builder.OpenElement(4, "h6");
        builder.AddContent(5, Loc.GetDeviceRegistrationFixStepsStep1());
        builder.CloseElement();
        builder.AddMarkupContent(6, "<br>");

        builder.OpenElement(7, "h6");
        builder.AddContent(8, Loc.GetDeviceRegistrationFixStepsStep2());
        builder.CloseElement();
        builder.AddMarkupContent(9, "<br>");

        builder.OpenElement(10, "h6");
        builder.AddContent(11, Loc.GetDeviceRegistrationFixStepsStep3());
        builder.CloseElement();
        builder.AddMarkupContent(12, "<br><br>");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "deviceRegForm");

        // The DataAnnotationsValidator in FormValidation applies the attribute rules of
        // DeviceRegistrationModel, and those rules decide whether OnValidSubmit or OnInvalidSubmit
        // fires.
        builder.OpenComponent<TelerikForm>(15);
        builder.AddComponentParameter(16, "Model", model);
        builder.AddComponentParameter(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
        builder.AddComponentParameter(18, "OnInvalidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleInvalidSubmit));
        builder.AddAttribute(19, "FormValidation", (RenderFragment)(validationBuilder =>
        {
            validationBuilder.OpenComponent<DataAnnotationsValidator>(20);
            validationBuilder.CloseComponent();
        }));
        builder.AddAttribute(21, "FormItems", (RenderFragment)(itemsBuilder =>
        {
            itemsBuilder.OpenComponent<FormItem>(22);
            itemsBuilder.AddComponentParameter(23, "Field", "Url");
            itemsBuilder.AddAttribute(24, "Template", (RenderFragment)(urlBuilder =>
            {
                urlBuilder.OpenComponent<TelerikTextBox>(25);
                urlBuilder.AddComponentParameter(26, "Placeholder", Loc.GetDeviceRegistrationServerLocation());
                // Value, ValueChanged and ValueExpression together form a manual two-way binding.
                // ValueExpression tells the form's edit context which model property the box
                // edits, so validation can be reported for that field.
                urlBuilder.AddComponentParameter(27, "Value", model.Url);
                urlBuilder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Url = value));
                urlBuilder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => model.Url));
                urlBuilder.CloseComponent();

                urlBuilder.OpenComponent<TelerikValidationMessage<string>>(30);
                // Must point at the same property as the ValueExpression above, or the message
                // will not show that field's errors.
                urlBuilder.AddComponentParameter(31, "For", (Expression<Func<string>>)(() => model.Url));
                urlBuilder.CloseComponent();
            }));
            itemsBuilder.CloseComponent();

            itemsBuilder.OpenComponent<FormItem>(32);
            itemsBuilder.AddComponentParameter(33, "Field", "ServerId");
            itemsBuilder.AddAttribute(34, "Template", (RenderFragment)(serverIdBuilder =>
            {
                serverIdBuilder.OpenComponent<TelerikTextBox>(35);
                serverIdBuilder.AddComponentParameter(36, "Placeholder", Loc.GetDeviceRegistrationInstallationCode());
                serverIdBuilder.AddComponentParameter(37, "Value", model.ServerId);
                serverIdBuilder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.ServerId = value));
                serverIdBuilder.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => model.ServerId));
                serverIdBuilder.CloseComponent();

                serverIdBuilder.OpenComponent<TelerikValidationMessage<string>>(40);
                serverIdBuilder.AddComponentParameter(41, "For", (Expression<Func<string>>)(() => model.ServerId));
                serverIdBuilder.CloseComponent();
            }));
            itemsBuilder.CloseComponent();
        }));
        builder.AddAttribute(42, "FormButtons", (RenderFragment)(buttonsBuilder =>
        {
            buttonsBuilder.OpenComponent<SPrimaryButton>(43);
            buttonsBuilder.AddComponentParameter(44, "Class", "deviceRegSubmitBtn");
            // A submit-type button makes a click run form validation first, which then calls one
            // of the two handlers.
            buttonsBuilder.AddComponentParameter(45, "ButtonType", "submit");
            buttonsBuilder.AddAttribute(46, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(47, Loc.GetDeviceRegistrationConnect());
            }));
            buttonsBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Requires CurrentPosDevice to be set before this component is created; otherwise
    /// initialization throws. A null Url becomes an empty string, while ServerId is copied as it
    /// is.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (AppContext.CurrentPosDevice == null)
        {
            throw new Exception("CurrentPosDevice is null");
        }
        model.Url = AppContext.CurrentPosDevice.Url ?? string.Empty;
        model.ServerId = AppContext.CurrentPosDevice.ServerId;
    }

    /// <summary>
    /// async void because it is bound as a form callback; an exception thrown by the existence or
    /// client ID query is reported as a registration failure, while one thrown by a later step
    /// escapes to the synchronization context instead of reaching the parent.
    /// </summary>
    private async void HandleValidSubmit()
    {
        ValidSubmit = true;
        // Awaited before the queries start, so the parent is notified before any backend call
        // begins.
        await OnRegistrationInProgress.InvokeAsync();
        
        // configExists is assigned only inside the try block. This compiles because the catch
        // always returns.
        bool configExists;
        string clientId = null;
        try
        {
            // The client ID is fetched only when a configuration exists; with no configuration the
            // flow falls to the final else branch.
            configExists = await GetDeviceConfigExistQuery(model.ServerId);
            if (configExists)
            {
                clientId = await GetClientId();
            }
        }
        catch (Exception)
        {
            if (DialogService != null)
            {
                await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationRegistrationError(), "OK");
            }
            await OnRegistrationFailed.InvokeAsync();
            return;
        }

        // Outcomes: no configuration leads to the generic error; a configuration with an empty
        // client ID leads to the client-ID message; a null fix result leads to the generic error;
        // otherwise the registration is saved and then completion is raised.
        if(configExists)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                if (DialogService != null)
                {
                    await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationClientIdEmpty(), "OK");
                }
                await OnRegistrationFailed.InvokeAsync();
            }
            else
            {
                RegisterDeviceDto registeredData = await FixDeviceRegistration(clientId);
                if (registeredData == null)
                {
                    if(DialogService != null)
                    {
                        await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationRegistrationError(), "OK");
                    }
                    await OnRegistrationFailed.InvokeAsync();
                }
                else
                {
                    // Saving comes before OnRegistrationCompleted, so the parent is told of
                    // success only after the new Url and ServerId are stored.
                    await SaveRegistration(registeredData);
                    await OnRegistrationCompleted.InvokeAsync(registeredData);
                }
            }
        }
        else
        {
            if(DialogService != null)
            {
                await DialogService.ShowMessageBox(Loc.GetDeviceRegistrationError(), Loc.GetDeviceRegistrationRegistrationError(), "OK");
            }
            await OnRegistrationFailed.InvokeAsync();
        }
    }

    /// <summary>
    /// Raises no callbacks, so the parent hears nothing about an invalid submit; only the flag
    /// changes.
    /// </summary>
    private void HandleInvalidSubmit()
    {
        ValidSubmit = false;
    }

    
    /// <summary>
    /// The lookup is keyed by the three IDs of CurrentPosDevice. A failed Result is thrown with its
    /// ErrorLines as the message, which the catch in HandleValidSubmit turns into a failure. The
    /// method returns true exactly when Data is not null.
    /// </summary>
    private async Task<bool> GetDeviceConfigExistQuery(string serverId)
    {
        if (AppContext.CurrentPosDevice == null)
        {
            throw new Exception("CurrentPosDevice is null");
        }
        GetDeviceQuery query = new()
        {
            BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
            CompanyID = AppContext.CurrentPosDevice.CompanyID,
            ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
        };

        var result = await Mediator.Send(query);
        if (!result.Succeeded)
        {
            throw new Exception(result.ErrorLines);
        }
        return result.Data != null;
    }

    private async Task<string> GetClientId()
    {
        GetClientIdQuery query = new();
        var result = await Mediator.Send(query);
        if (!result.Succeeded)
        {
            throw new Exception(result.ErrorLines);
        }
        // A null client ID becomes an empty string, so the caller's single IsNullOrEmpty check
        // covers both cases.
        return result.Data ?? "";
    }

    /// <summary>
    /// Combines the current device's IDs with the client ID and the form values into one command.
    /// It returns null instead of throwing when the command fails.
    /// </summary>
    private async Task<RegisterDeviceDto> FixDeviceRegistration(string clientId)
    {
        if (AppContext.CurrentPosDevice == null)
        {
            throw new Exception("CurrentPosDevice is null");
        }
        FixRegistrationCommand command = new()
        {
            BusinessPremiseId = AppContext.CurrentPosDevice.BusinessPremiseID,
            CompanyId = AppContext.CurrentPosDevice.CompanyID,
            ElectronicDeviceId = AppContext.CurrentPosDevice.ElectronicDeviceID,
            ClientID = clientId,
            ServerID = model.ServerId,
            Url = model.Url
        };

        Result<RegisterDeviceDto> result = await Mediator.Send(command);
        // The first level of failure: the mediator Result itself did not succeed.
        if (!result.Succeeded)
        {
            ErrorMessage = "Multiple errors!";
            return null;
        }

        // The second level of failure: the call succeeded, but the DTO does not report success.
        // For example, a null Data, a null Status, or Status.Success of false or null all make "!=
        // true" true, so the method returns null.
        if (result.Data?.Status?.Success != true)
        {
            ErrorMessage = result.Data?.Status?.Message;
            return null;
        }

        return result.Succeeded ? result.Data : null;
    }

    /// <summary>
    /// Persists Url and ServerId from the model rather than from the registration DTO. A failed
    /// Result throws here, and that exception is outside the try block in HandleValidSubmit.
    /// </summary>
    private async Task<bool> SaveRegistration(RegisterDeviceDto config)
    {
        if (AppContext.CurrentPosDevice == null)
        {
            throw new Exception("CurrentPosDevice is null");
        }
        UpdatePosDeviceConfigCommand query = new()
        {
            BusinessPremiseID = AppContext.CurrentPosDevice.BusinessPremiseID,
            CompanyID = AppContext.CurrentPosDevice.CompanyID,
            ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID,
            ServerId = model.ServerId,
            Url = model.Url
        };

        var result = await Mediator.Send(query);
        if (!result.Succeeded)
        {
            throw new Exception(result.ErrorLines);
        }
        return result.Succeeded ? result.Data : false;
    }
}
