/*
 * Switches the application culture through ICultureManager via MediatR. The command carries the
 * target culture, and the handler asks the manager to switch to it, turning the boolean answer or
 * any exception into a Result.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Models;
using System;
using System.Globalization;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CultureManager.Commands;

public class SetCurrentCultureCommand : IRequest<Result>
{
    /// <summary>
    /// Defaults to the creating thread's current culture, so a command sent without setting it asks
    /// for the culture already in effect.
    /// </summary>
    public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentCulture;
}

public class SetCurrentCultureCommandHandler : IRequestHandler<SetCurrentCultureCommand, Result>
{
    public ICultureManager CultureManager { get; }

    public SetCurrentCultureCommandHandler(ICultureManager cultureManager)
    {
        CultureManager = cultureManager;
    }

    public async Task<Result> Handle(SetCurrentCultureCommand request, CancellationToken cancellationToken)
    {
        try
        {
            bool isOk = await CultureManager.SwitchCultureInfoTo(request.CurrentCulture);
            // A false answer falls through to the generic failure message below, while an
            // exception reports its own message instead.
            if (isOk) return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {
            return await Result.FailureAsync(ex.Message);
        }

        return await Result.FailureAsync("Cannot set culture!");
    }
}
