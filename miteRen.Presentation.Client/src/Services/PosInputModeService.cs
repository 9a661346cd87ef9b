/*
 * Loads the POS input mode from the "InputMode" row of the Parameter table into the InputMode
 * property, which callers read afterwards. LoadInputModeFromSettings opens its own context from
 * the factory, reads the row, accepts either a number or an enum member name, logs the outcome and
 * disposes the context. When the row is missing or its value fits neither form, InputMode keeps
 * whatever value it already had.
 */
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Logger;
using MediatR;

namespace miteRen.Presentation.Client.Services;

public class PosInputModeService : IPosInputModeService
{
    public PosInputModeService(IPosDbContextFactory dbContextFactory, Logger.Interfaces.ILogger logger)
    {
        DbContextFactory = dbContextFactory;
        Logger = logger;
    }

    private IPosDbContextFactory DbContextFactory { get; set; }
    private Logger.Interfaces.ILogger Logger { get; set; }

    public PosInputMode InputMode   { get; set; }

    public async Task LoadInputModeFromSettings()
    {
        var dbContext = await DbContextFactory.CreateDbContextAsync();
        try
        {
            // The entity is read without being tracked by the context, and FirstOrDefaultAsync
            // yields null when no row is named "InputMode".
            var param = await dbContext.Parameter.AsNoTracking().FirstOrDefaultAsync(
                f => f.Name.Equals("InputMode")
            );

            if (param != null)
            {
                // Ako je vrednost numerička, konvertuj u enum
                if (int.TryParse(param.Value, out var numericValue))
                {
                    // Any integer is cast straight to the enum, so a stored value "1" becomes
                    // (PosInputMode)1.
                    InputMode = (PosInputMode)numericValue;
                    Logger.AddToLog(nameof(InputMode), InputMode.ToString(), LogType.Info);
                }
                else
                {
                    // Ako nije numerička, pokušaj da parsiraš kao string
                    if (Enum.TryParse(param.Value, out PosInputMode parsedMode))
                    {
                        // Enum.TryParse is called without ignoreCase, so the stored text must
                        // match a member name's casing exactly.
                        InputMode = parsedMode;
                        Logger.AddToLog(nameof(InputMode), InputMode.ToString(), LogType.Info);
                    }
                    else
                    {
                        // InputMode is left unchanged here, so the message reports the previous or
                        // default value.
                        Logger.AddToLog(nameof(InputMode), $"Parameter does not exist, selected {InputMode}",
                            LogType.Info);
                    }
                }
            }
            else
            {
                Logger.AddToLog(nameof(InputMode), $"Parameter does not exist, selected {InputMode}",
                    LogType.Info);
            }
        }
        finally
        {
            if (dbContext != null)
            {
                // Runs in finally, so the context is disposed even when the query throws; the
                // exception still reaches the caller.
                await dbContext.DisposeAsync();
            }
        }
    }
}
