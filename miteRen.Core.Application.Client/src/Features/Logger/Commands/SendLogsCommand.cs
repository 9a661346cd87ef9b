/*
 * Sends a batch of log entries through a log emitter resolved from a fresh service scope and
 * reports the outcome as a Result<bool>; the scope, and with it the emitter, is disposed when
 * Handle returns.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Logger.Commands;
public class SendLogsCommand : AuthorizedRpcBase, IRequest<Result<bool>>
{
    /// <summary>
    /// Gets and sets log(s)
    /// </summary>
    public IEnumerable<LogDto> Logs { get; set; } = new List<LogDto>();
}

public class SendLogsCommandHandler : IRequestHandler<SendLogsCommand, Result<bool>>
{
    public SendLogsCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(SendLogsCommand request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<ILogRemoteEmitter>();

            var result = await service.EmitLogRemotely(request, cancellationToken);
            // A false reply becomes a failure with a fixed message rather than a success carrying
            // false.
            if (result)
            {
                return await Result<bool>.SuccessAsync(result);
            }
            return await Result<bool>.FailureAsync("Error sending logs");
        }
        catch (Exception ex)
        {
            // A failure to resolve the emitter or an error while sending ends up here as a failure
            // holding the exception's message.
            return await Result<bool>.FailureAsync(ex.Message);
        }
    }
}
