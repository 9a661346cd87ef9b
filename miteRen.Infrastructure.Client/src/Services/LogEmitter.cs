/*
 * Serves as the client's log emitter and remote log emitter, built on the shared RPC client base
 * for the gRPC Logs service with a channel provider and version service. Both emission methods
 * complete with false and send nothing, whatever log or command they receive.
 */
using System;
using Grpc.Core.Interceptors;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.gRPC.Client;
using System.Threading.Tasks;
using Grpc.Core;
using MediatR;
using miteRen.gRPC.Protos.Logs;
using miteRen.Common;
using System.Threading;
using miteRen.Common.Interfaces.Logger;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Features.Logger.Commands;

namespace miteRen.Infrastructure.Client.Services;
public class LogEmitter(
                IMediator mediator,
                GrpcChannelProvider channelProvider,
                IVersionService versionService,
                IPosAppContext appContext

    ) : BaseRpcClient<Logs.LogsClient>(channelProvider, versionService), ILogEmitter, ILogRemoteEmitter
{
    private readonly IMediator Mediator = mediator;
    private readonly IPosAppContext AppContext = appContext;

    /// <summary>
    /// Returns a completed false result without looking at the log, so callers see every emission
    /// as not sent.
    /// </summary>
    public async Task<bool> EmitLogs(AdminServiceLogDto Log)
    {
        return await Task.FromResult(false);
    }

    /// <summary>
    /// Also reports false for every command; the cancellation token is not checked.
    /// </summary>
    public async Task<bool> EmitLogRemotely(SendLogsCommand command, CancellationToken cancellationToken = default)
    {
        return await Task.FromResult(false);
    }
}
