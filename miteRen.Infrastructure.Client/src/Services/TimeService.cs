/*
 * Fetches the server time through MediatR and accepts it only if it lies within 10 minutes of an
 * NTP time and of the local UTC clock. The NTP check runs first, and each failure carries a
 * localized message built from its reference time.
 */
using GeneratedLocalization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Time.Queries;
using miteRen.Core.Application.Client.Features.Time.Queries;
using miteRen.Core.Application.Client.Features.Time.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class TimeService(IMediator mediator, ClientLocalizer loc) : ITimeService
{
    private readonly IMediator Mediator = mediator;
    private readonly ClientLocalizer Loc = loc;

    public async Task<Result<DateTime>> GetServerTime(CheckTimeQuery query, CancellationToken cancellationToken = default)
    {
        var adminTimeQuery = new GetAdminTimeQuery();
        var adminTime = await Mediator.Send(adminTimeQuery, cancellationToken);

        var ClientTime = DateTime.UtcNow;
        var AdminTime = adminTime.Data;

        var ntpTime = await TimeHelper.GetNTPTime();
        // A null NTP result gives a zero difference, so this check passes when no NTP time is
        // available.
        var diff = (ntpTime - AdminTime) ?? TimeSpan.Zero;
        // The bound is inclusive, and Math.Abs makes it work in either direction: a gap of 9.9
        // minutes passes, while exactly 10 minutes fails.
        if (Math.Abs(diff.TotalMinutes) >= 10)
        {
            return Result<DateTime>.Failure(Loc.GetImportBackendDataAdminClockNotSynced(ntpTime));
        }


        if (Math.Abs(AdminTime.Subtract(ClientTime).TotalMinutes) >= 10)
        {
            return Result<DateTime>.Failure(Loc.GetImportBackendDataClockNotSynced(AdminTime));
        }
        return Result<DateTime>.Success(AdminTime);
    }
}
