/*
 * Reads each current POS setting into bindable page state and writes it back, each through the
 * same channel it was read from: the parameter service, mediator queries and commands, the log
 * settings provider and, on Windows only, the monitor service. OnInitializedAsync must run before
 * SaveParameters. It fills the option lists and the selected values, and it stores the loaded
 * InputMode parameter whose id a save reuses. Both methods throw when
 * ContextProvider.CurrentPosDevice is null. A save keeps going after an individual failure and
 * only controls whether the success toast appears.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Logger;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using MediatR;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Helpers;
using miteRen.Common.Utils;
using miteRen.Common.Localization.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Base component for the parameter settings page, encapsulating all POS parameter logic
/// (input mode, order processing, small-adjustment mode, button schemas, logging, and
/// customer display monitor selection).
/// The Razor template handles the visual layout; <see cref="SaveParameters"/> saves all
/// page-specific settings.
/// </summary>
public abstract class ParameterSettingsBase : ComponentBase
{
    [Inject]
    protected ClientLocalizer Loc { get; set; } = null!;

    [Inject]
    protected EnumLocalizer EnumLoc { get; set; } = null!;

    [Inject]
    protected IMediator Mediator { get; set; } = null!;

    [Inject]
    protected IPosAppContext ContextProvider { get; set; } = null!;

    [Inject]
    protected IPosParameterService PosParameterService { get; set; } = null!;

    [Inject]
    protected ILogSettingsProvider LogSettingsProvider { get; set; } = null!;

    [Inject]
    protected IPosInputModeService InputService { get; set; } = null!;

    [Inject]
    protected ILogger Logger { get; set; } = null!;

    [Inject]
    protected IToastService ToastService { get; set; } = null!;

    [Inject]
    protected CustomerDisplayMonitorService CustomerDisplayMonitorService { get; set; } = null!;

    [CascadingParameter]
    protected RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;

    //
    // Page state exposed for template binding
    //
    protected Dictionary<InvoiceSmallAdjustmentMode, string> SmallAdjustmentModes { get; private set; } = new();
    /// <summary>
    /// Holds the enum's default value until initialization parses a stored setting.
    /// </summary>
    protected InvoiceSmallAdjustmentMode SmallAdjustmentMode { get; set; }

    protected PosInputMode InputMode { get; set; }

    protected List<IdTextModel<LogType>> LoggingLevels { get; } = new();
    /// <summary>
    /// Replaced during initialization by the provider's level, or by Debug when the provider
    /// returns none.
    /// </summary>
    protected LogType LoggingLevel { get; set; } = LogType.Debug;

    /// <summary>Logging archive period in days. Default 30.</summary>
    protected int LogArchiveInDays { get; set; } = 30;

    protected List<IdTextModel<PosInputMode>> InputModes { get; } = new();

    protected List<TileSchemaDto> ButtonSchemas { get; } = new();
    /// <summary>
    /// Holds the Id of an entry in ButtonSchemas, including the default entry that initialization
    /// adds with Id "-1".
    /// </summary>
    protected string ButtonSchema { get; set; } = string.Empty;

    /// <summary>
    /// Customer display monitors detected on the system (Windows only).
    /// </summary>
    protected List<CustomerDisplayMonitorInfo> CustomerDisplayMonitors { get; } = new();

    /// <summary>
    /// Currently selected monitor id.
    /// </summary>
    protected string? CustomerDisplayMonitorId { get; set; }

    /// <summary>
    /// The loaded input mode parameter DTO, kept for SaveParameters to reuse
    /// the existing parameter id and structure.
    /// </summary>
    private ParameterDto? InputModeParameter { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Throws before any setting is loaded, because the input mode query needs the device's
        // premise and device ids.
        var currentPosDevice = ContextProvider.CurrentPosDevice
            ?? throw new Exception("CurrentPosDevice is null");

        // A null result from the localizer leaves an empty option collection rather than throwing.
        SmallAdjustmentModes = EnumLoc.GetLocalizedEnum<InvoiceSmallAdjustmentMode>()
            ?? new Dictionary<InvoiceSmallAdjustmentMode, string>();

        foreach (var logType in EnumLoc.GetLocalizedEnum<LogType>() ?? new Dictionary<LogType, string>())
        {
            LoggingLevels.Add(new IdTextModel<LogType>(logType.Key, logType.Value));
        }

        foreach (var inputMode in EnumLoc.GetLocalizedEnum<PosInputMode>() ?? new Dictionary<PosInputMode, string>())
        {
            InputModes.Add(new IdTextModel<PosInputMode>(inputMode.Key, inputMode.Value));
        }

        //
        // Load SmallAdjustmentMode setting
        //
        if (int.TryParse(await PosParameterService.GetParameter("InvoiceSmallAdjustmentSetting"), out int smallAdjustmentValue))
        {
            // The cast does no range check, so a stored integer outside the enum's defined values
            // is kept as it is.
            SmallAdjustmentMode = (InvoiceSmallAdjustmentMode)smallAdjustmentValue;
        }
        else
        {
            // When the stored value is missing or not an integer (for example "abc"), the current
            // default mode's number is written back, so the parameter exists from then on.
            await PosParameterService.SaveParameter("InvoiceSmallAdjustmentSetting", ((int)SmallAdjustmentMode).ToString());
        }

        //
        // Load logging level and archive period
        //
        LoggingLevel = LogSettingsProvider.LoggingLevel ?? LogType.Debug;
        LogArchiveInDays = LogSettingsProvider.ArchiveAfterDays;

        //
        // Load InputMode parameter
        //
        var parameterQuery = new GetParameterQuery
        {
            BusinessPremiseId = currentPosDevice.BusinessPremiseID,
            ElectronicDeviceId = currentPosDevice.ElectronicDeviceID,
            Name = "InputMode"
        };
        // If the query fails or returns no data, InputMode keeps its default and
        // InputModeParameter stays null, so the next save creates a new id.
        var parameterResult = await Mediator.Send(parameterQuery);
        if (parameterResult is { Succeeded: true, Data: { } parameter })
        {
            InputModeParameter = parameter;
            InputMode = EnumHelper<PosInputMode>.Parse(parameter.Value);
        }

        //
        // Load tile schemas
        //
        var tileSchemaResult = await Mediator.Send(new GetTileSchemasQuery());
        // The default entry always comes first and is added even when loading schemas fails, so
        // the list is never empty.
        ButtonSchemas.Add(new TileSchemaDto
        {
            Id = "-1",
            Active = true,
            Name = Loc.GetSettingsDefaultButtonSchema()
        });
        if (tileSchemaResult is { Succeeded: true, Data: not null })
        {
            ButtonSchemas.AddRange(tileSchemaResult.Data);
        }

        var buttonSchema = await PosParameterService.GetParameter("ButtonSchema");
        // A stored id that matches no schema gives an empty selection, not the default entry. An
        // empty stored value selects the first entry, which is the default.
        ButtonSchema = !string.IsNullOrEmpty(buttonSchema)
            ? ButtonSchemas.FirstOrDefault(schema => schema.Id.Equals(buttonSchema))?.Id ?? string.Empty
            : ButtonSchemas.FirstOrDefault()?.Id ?? string.Empty;

        //
        // Enumerate customer display monitors (Windows only)
        //
        if (OperatingSystem.IsWindows())
        {
            CustomerDisplayMonitors.AddRange(CustomerDisplayMonitorService.GetDisplays());
            // The saved monitor id is used even if that monitor is not among the ones detected
            // now.
            CustomerDisplayMonitorId = CustomerDisplayMonitorService.GetSelection().MonitorId;
        }
    }

    /// <summary>Save all page-specific settings.</summary>
    public async Task SaveParameters()
    {
        var currentPosDevice = ContextProvider.CurrentPosDevice
            ?? throw new Exception("CurrentPosDevice is null");

        // Success is collected with &= so that one failed parameter save suppresses the toast
        // while the later saves still run.
        bool saved = await PosParameterService.SaveParameter(
            "InvoiceSmallAdjustmentSetting", ((int)SmallAdjustmentMode).ToString());

        var saveInputModeCommand = new SaveParameterCommand
        {
            Parameter = new ParameterDto
            {
                Id = InputModeParameter?.Id ?? GuidHelper.GetUUID(),
                BuisnessPremiseId = currentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = currentPosDevice.ElectronicDeviceID,
                BackendCompanyId = currentPosDevice.CompanyID,
                Name = "InputMode",
                Value = ((int)InputMode).ToString()
            },
            SaveRemotely = true
        };
        // The command result is a bool, combined with the small-adjustment result.
        saved &= await Mediator.Send(saveInputModeCommand);
        if (saved)
        {
            // The live input mode service changes only when both saves so far have succeeded.
            InputService.InputMode = InputMode;
            Logger.AddToLog("InputMode", $"Parameter saved: {InputMode}", LogType.Debug);
        }

        // Runs whether or not the earlier saves succeeded.
        await InvoiceModel.LoadPosParameters();

        var setLoggingLevelCommand = new SetLoggingLevelCommand { LoggingLevel = LoggingLevel };
        var loggingResult = await Mediator.Send(setLoggingLevelCommand);
        if (loggingResult.Succeeded)
        {
            // The provider's cached level is reset only after the command succeeds.
            LogSettingsProvider.ResetLoggingLevel();
        }

        var setLogArchiveCommand = new SetLogArchiveInDaysCommand { LogArchiveInDays = LogArchiveInDays };
        // The archive period result is not checked and has no effect on the success toast.
        await Mediator.Send(setLogArchiveCommand);

        saved &= await PosParameterService.SaveParameter("ButtonSchema", ButtonSchema);

        if (OperatingSystem.IsWindows())
        {
            // If the selected id is not among the detected monitors, a null id and name are saved.
            var selectedMonitor = CustomerDisplayMonitors.FirstOrDefault(m => m.Id == CustomerDisplayMonitorId);
            CustomerDisplayMonitorService.SaveSelection(selectedMonitor?.Id, selectedMonitor?.Name);
        }

        if (saved && loggingResult.Succeeded)
        {
            ToastService.Success(Loc.GetSettingsParametersSaved());
        }
    }
}
