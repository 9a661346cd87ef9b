/*
 * Renders a print button paired with a copy counter and, when an email address is set, an email
 * button, all switched on or off by Enabled. On initialization the copy count starts at
 * DefaultPrintCount and is replaced by the device's stored DefaultDeliveryNotePrintCopyAmount
 * parameter when the MediatR query returns a numeric value. Changing the counter updates
 * PrintCount and sends that parameter back through MediatR, reusing the loaded parameter or
 * creating one for the current device. A print click hands the current PrintCount to the parent's
 * OnPrintClicked callback.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Extensions;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

public class IssuedDeliveryNoteActionButtons : ComponentBase
{
    /// <summary>
    /// Emitted as raw markup after the container: the container lays its button groups out as
    /// centered grid columns, and each group stacks its contents vertically.
    /// </summary>
    private const string ComponentStyle =
        "<style>\r\n    .DeliveryNoteActionButtonContainer {\r\n        display: grid;\r\n        grid-auto-flow: column;\r\n        grid-column-gap: 40px;\r\n        justify-content: center;\r\n    }\r\n\r\n    .DeliveryNoteActionButton {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        gap: 6px;\r\n    }\r\n</style>";

    /// <summary>
    /// Sequence numbers are fixed constants; the conditional email button has its own range
    /// (15–20), so the diff stays aligned whether or not it is rendered.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "DeliveryNoteActionButtonContainer");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "DeliveryNoteActionButton");

        // The print button and the counter share one group so the copy count sits directly under
        // the button it applies to.
        builder.OpenComponent<SImageButton>(4);
        builder.AddComponentParameter(5, "RadioButton", false);
        builder.AddComponentParameter(6, "ImageUrl", "_content/miteRen.Common.UI/images/print.svg");
        builder.AddComponentParameter(7, "Text", Loc.GetDeliveryNotesDeliveryNotePrint());
        builder.AddComponentParameter(8, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, OnPrintButtonClicked));
        builder.AddComponentParameter(9, "Enabled", Enabled);
        builder.CloseComponent();

        builder.AddMarkupContent(10, "\r\n\r\n        ");

        builder.OpenComponent<SCounter>(11);
        builder.AddComponentParameter(12, "CounterValue", PrintCount);
        builder.AddComponentParameter(13, "CounterValueChanged", EventCallback.Factory.Create<int>(this, OnCounterValueChanged));
        builder.AddComponentParameter(14, "Enabled", Enabled);
        builder.CloseComponent();

        builder.CloseElement();

        // Checked on every render, so the email button appears or disappears with the email
        // setting at the next render.
        if (CommonEmailService.HasEmailSet())
        {
            builder.OpenComponent<SImageButton>(15);
            builder.AddComponentParameter(16, "RadioButton", false);
            builder.AddComponentParameter(17, "ImageUrl", "_content/miteRen.Common.UI/images/mail.svg");
            builder.AddComponentParameter(18, "Text", Loc.GetDeliveryNotesDeliveryNoteEmail());
            builder.AddComponentParameter(19, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, OnMailClicked));
            builder.AddComponentParameter(20, "Enabled", Enabled);
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.AddMarkupContent(21, "\r\n\r\n\r\n");
        builder.AddMarkupContent(22, ComponentStyle);
    }

    [Parameter]
    public EventCallback<int> OnPrintClicked { get; set; }

    [Parameter]
    public EventCallback OnMailClicked { get; set; }

    [Parameter]
    public int DefaultPrintCount {get; set;}

    private int PrintCount {get; set;}

    private ParameterDto? PrintCountParameter {get; set;}

    private async Task OnPrintButtonClicked()
    {
        try
        {
            // Passes the count as it is at click time, which reflects any counter change made
            // since initialization.
            await OnPrintClicked.InvokeAsync(PrintCount);                
        }
        catch (Exception)
        {
        }
    }
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The default is set before the query so it stays in effect when there is no device, the
        // query fails or the value does not parse. Example: DefaultPrintCount 1 with a stored
        // value "3" gives 3; with "abc" it stays 1.
        PrintCount = DefaultPrintCount;

        var currentDevice = PosContext.CurrentPosDevice;

        if (currentDevice != null)
        {
            var defaultPrintCopiesAmountParameterQuery = new GetParameterQuery()
            {
                BusinessPremiseId = currentDevice.BusinessPremiseID,
                ElectronicDeviceId =  currentDevice.ElectronicDeviceID,
                Name = "DefaultDeliveryNotePrintCopyAmount"
            };

            var defaultPrintCopiesAmountResult = await Mediator.Send(defaultPrintCopiesAmountParameterQuery);

            if (defaultPrintCopiesAmountResult?.Succeeded == true && defaultPrintCopiesAmountResult.Data != null)
            {
                // Kept even when its value does not parse, so a later counter change reuses this
                // parameter and its Id instead of creating a new one.
                PrintCountParameter = defaultPrintCopiesAmountResult.Data;

                if (int.TryParse(PrintCountParameter.Value, out var countValue))
                {
                    PrintCount = countValue;
                }
            }
        }
    }
    
    private void OnCounterValueChanged(int value)
    {
        // Throws before PrintCount or the parameter is touched, so a missing device leaves the
        // state unchanged.
        if (PosContext.CurrentPosDevice == null)
        {
            throw new InvalidOperationException("CurrentPosDevice is null.");
        }

        PrintCount = value;
        
        if (PrintCountParameter == null)
        {
            // Only reached when initialization loaded nothing; the name matches the one queried in
            // OnInitializedAsync, so the saved value is found on the next initialization.
            PrintCountParameter = new ParameterDto()
            {
                Id = miteRen.Common.Utils.GuidHelper.GetUUID(),
                BackendCompanyId = PosContext.CurrentPosDevice.CompanyID,
                BuisnessPremiseId = PosContext.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = PosContext.CurrentPosDevice.ElectronicDeviceID,
                Name = "DefaultDeliveryNotePrintCopyAmount",
            };
        }
        
        PrintCountParameter.Value = value.ToString();
        
        var saveInventoryRegisterInitCommand = new SaveParameterCommand()
        {
            Parameter = PrintCountParameter,
            SaveRemotely = true
        };

        // The send is not awaited, so the handler returns before the save completes and its result
        // is not observed here.
        var _ = Mediator.Send(saveInventoryRegisterInitCommand);
    }

    [Inject]
    private IMediator Mediator {get; set;}

    [Inject]
    private miteRen.Core.Application.Client.Services.IPosAppContext PosContext { get; set; }
    
    [Inject]
    private IEmailService CommonEmailService {get; set;}
    
    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc {get; set;}

    /// <summary>
    /// Defaults to true, so the buttons and counter are active unless the parent passes false.
    /// </summary>
    [Parameter]
    public bool Enabled { get; set; } = true;
}
