/*
 * Runs before each MediatR request deriving from AuthorizedRpcBase and stops it when the client
 * has no usable connection. It throws NoInternetAccessException with a localized message.
 */
using System;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using MediatR.Pipeline;

namespace miteRen.Core.Application.Client.Features.RPC;

public class CheckInternetAccessPreProcessor<T> : IRequestPreProcessor<T>
    where T : AuthorizedRpcBase
{
    private readonly INetworkConnectionState networkState;
    private readonly GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer loc;

    public CheckInternetAccessPreProcessor(
        INetworkConnectionState networkState,
        GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer loc
        )
    {
        this.networkState = networkState;
        this.loc = loc;
    }

    /// <summary>
    /// Either link is enough. The exception is thrown only when HasConnection and
    /// HasAdminConnection are both false.
    /// </summary>
    public async Task Process(T request, CancellationToken cancellationToken)
    {
        var isCommunicatedWithServer = networkState.HasConnection;

        if (!isCommunicatedWithServer)
        {
            if (!networkState.HasAdminConnection)
            {
                throw new NoInternetAccessException(loc.GetExceptionNoInternetConnection());
            }

        }

        await Task.CompletedTask;
    }

}
