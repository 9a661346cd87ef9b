/*
 * Fetches register information through IRegisterRemoteService and maps the answer onto a Result.
 * The handler takes the service from a new DI scope. A non-null answer becomes a success; a null
 * one becomes a failure. Exceptions are not caught and propagate to the caller.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Register.Queries;

/// <summary>
/// Has no fields; the service receives only what AuthorizedRpcBase carries.
/// </summary>
public class GetRegisterInfoQuery : AuthorizedRpcBase, IRequest<Result<RegisterInfoDto?>>
    {
      
    }

    public class GetRegisterInfoQueryHandler : IRequestHandler<GetRegisterInfoQuery, Result<RegisterInfoDto?>>
    {
        public GetRegisterInfoQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<RegisterInfoDto?>> Handle(GetRegisterInfoQuery request, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterRemoteService>();
                var result = await service.GetRegisterInfo(request, cancellationToken);
                // Here, unlike GetBackendLegalPersonQuery, null is treated as failure, so callers
                // can rely on a successful Result holding data.
                if (result != null)
                {
                    return await Result<RegisterInfoDto?>.SuccessAsync(result);
                }
                else
                {
                    // The failure carries no message text, so callers cannot tell from the message
                    // why nothing came back.
                    return await Result<RegisterInfoDto?>.FailureAsync("") ;
                }
                


            }
        }
    }
