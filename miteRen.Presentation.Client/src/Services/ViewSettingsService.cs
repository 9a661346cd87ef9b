/*
 * Reads and writes two per-company Parameter rows, "InputMode" and "PresetViewState", for the
 * current POS device. Each call opens its own DbContext from the factory and disposes it in a
 * finally block. When no device is set, the reads fall back: a missing device or row, or a value
 * that fails to parse, gives Keyboard or null. When no device is set, the writes do nothing. A
 * write updates the existing row or inserts a new one, saves locally, and then sends a
 * SaveParameterCommand through MediatR. SetInputMode also updates PosInputModeService and throws
 * if the command returns false, while SetPresetView ignores the command's result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.PresetView;
using miteRen.Logger.Interfaces;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace miteRen.Presentation.Client.Services;

public class ViewSettingsService : IViewSettingsService
{
    private readonly IPosDbContextFactory DbFactory;
    private readonly IPosAppContext AppContext;
    private readonly IMediator Mediator;
    private readonly IPosInputModeService PosInputModeService;
    private readonly ILogger Logger;

    public ViewSettingsService(IPosDbContextFactory dbFactory, IPosAppContext appContext, IMediator mediator, IPosInputModeService posInputModeService, ILogger logger)
    {
        DbFactory = dbFactory;
        AppContext = appContext;
        Mediator = mediator;
        PosInputModeService = posInputModeService;
        Logger = logger;
    }

    /// <summary>
    /// The stored text is parsed as an integer and cast directly. For example, "1" becomes
    /// (PosInputMode)1 and "abc" falls back to Keyboard. The cast accepts any integer, whether or
    /// not the enum defines it.
    /// </summary>
    public async Task<PosInputMode> GetInputMode()
    {
        var posDevice = AppContext.CurrentPosDevice;

        if (posDevice != null)
        {
            var dbContext = await DbFactory.CreateDbContextAsync();
            try
            {
                // Rows are matched only by name and company id, and the first match wins.
                // AsNoTracking is used because nothing is written back.
                var inputModeSetting = await dbContext.Parameter.AsNoTracking().Where(f => f.Name.Equals("InputMode") && f.CompanyId.Equals(posDevice.CompanyID)).FirstOrDefaultAsync();

                if (inputModeSetting != null && int.TryParse(inputModeSetting.Value, out int inputMode))
                {
                    Logger.AddToLog("InputMode", $"{(PosInputMode)inputMode}");
                    return (PosInputMode)inputMode;
                }
                else
                {
                    Logger.AddToLog("InputMode", $"Parameter does not exist, selected {PosInputMode.Keyboard}");
                    return PosInputMode.Keyboard;
                }
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }
        else
        {
            Logger.AddToLog("InputMode", $"POS device does not exist, selected {PosInputMode.Keyboard}");
            return PosInputMode.Keyboard;
        }        
    }

    /// <summary>
    /// The JSON is deserialized only to check it and to read PresetViewMode for Name. Preset
    /// carries the raw stored text. Id is a new UUID on every call, so two reads of the same row
    /// return different Ids.
    /// </summary>
    public async Task<PresetViewDto?> GetPresetView()
    {
        var posDevice = AppContext.CurrentPosDevice;

        if (posDevice != null)
        {
            var dbContext = await DbFactory.CreateDbContextAsync();
            try
            {
                var presetViewSetting = await dbContext.Parameter.AsNoTracking().Where(f => f.Name.Equals("PresetViewState") && f.CompanyId.Equals(posDevice.CompanyID)).FirstOrDefaultAsync();

                // A missing row, or a null or empty value, returns null without attempting to
                // deserialize.
                if (presetViewSetting != null && presetViewSetting.Value != null && !string.IsNullOrEmpty(presetViewSetting.Value))
                {
                    try
                    {
                        var presetViewModel = JsonSerializer.Deserialize<PresetViewModel>(presetViewSetting.Value);

                        if (presetViewModel != null)
                        {
                            var PresetViewDto = new PresetViewDto
                            {
                                Id = GuidHelper.GetUUID(),
                                Name = presetViewModel.PresetViewMode.ToString(),
                                Preset = presetViewSetting.Value,
                            };

                            return PresetViewDto;
                        }
                        return null;
                    }
                    catch
                    {
                        return null;
                    }
                }
                return null;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The mode is stored as its integer text, for example 2 is stored as "2", which matches the
    /// int.TryParse in GetInputMode.
    /// </summary>
    public async Task SetInputMode(PosInputMode InputMode)
    {
        var posDevice = AppContext.CurrentPosDevice;

        if (posDevice != null)
        {
            Parameter? param = null;
            var dbContext = await DbFactory.CreateDbContextAsync();
            try
            {
                // This query is tracked, unlike the read paths, so the Value change below is
                // picked up by SaveChangesAsync.
                param = await dbContext.Parameter.Where(f => f.Name.Equals("InputMode") && f.CompanyId.Equals(posDevice.CompanyID)).FirstOrDefaultAsync();
                if (param != null)
                {
                    param.Value = ((int)InputMode).ToString();
                }
                else
                {
                    // A new row also records the business premise and device ids, but lookups
                    // still filter only by name and company.
                    param = new Parameter()
                    {
                        Id = GuidHelper.GetUUID(),
                        BuisnessPremiseId = posDevice.BusinessPremiseID,
                        CompanyId = posDevice.CompanyID,
                        ElectronicDeviceId = posDevice.ElectronicDeviceID,
                        Name = "InputMode",
                        Value = ((int)InputMode).ToString(),
                    };
                    await dbContext.Parameter.AddAsync(param);
                }
                await dbContext.SaveChangesAsync();

                // The in-memory mode and the local row are already changed before the command
                // result is checked, so a false result throws without undoing either change.
                PosInputModeService.InputMode = InputMode;

                var command = new SaveParameterCommand() { Parameter = param };
                var result = await Mediator.Send(command);
                if (!result)
                {
                    throw new Exception("Parameter could not be saved!");
                }
                Logger.AddToLog("InputMode", $"Successfully saved: {InputMode}");
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
            
        }
    }

    /// <summary>
    /// Same update-or-insert flow as SetInputMode, storing the Preset text unchanged and without
    /// touching any in-memory state.
    /// </summary>
    public async Task SetPresetView(PresetViewDto PresetView)
    {
        var posDevice = AppContext.CurrentPosDevice;

        if (posDevice != null)
        {
            Parameter? param = null;
            var dbContext = await DbFactory.CreateDbContextAsync();
            try
            {
                param = await dbContext.Parameter.Where(f => f.Name.Equals("PresetViewState") && f.CompanyId.Equals(posDevice.CompanyID)).FirstOrDefaultAsync();
                if (param != null)
                {
                    // GetPresetView puts the stored text straight into Preset, so it is stored as
                    // it is.
                    param.Value = PresetView.Preset;
                }
                else
                {
                    param = new Parameter()
                    {
                        Id = GuidHelper.GetUUID(),
                        BuisnessPremiseId = posDevice.BusinessPremiseID,
                        CompanyId = posDevice.CompanyID,
                        ElectronicDeviceId = posDevice.ElectronicDeviceID,
                        Name = "PresetViewState",
                        Value = PresetView.Preset,
                    };
                    await dbContext.Parameter.AddAsync(param);
                }
                await dbContext.SaveChangesAsync();

                var command = new SaveParameterCommand() { Parameter = param };
                // The command's result is not checked here, so a failed remote save goes unnoticed
                // by the caller.
                await Mediator.Send(command);
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }
    }
}
