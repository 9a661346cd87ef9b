/*
 * Declares an authorized query for compatibility details; its handler answers every request with a
 * failed Result whose message is empty and calls no service.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

/// <summary>
/// Adds no members beyond what AuthorizedRpcBase carries.
/// </summary>
public class GetCompatibilityInfoQuery : AuthorizedRpcBase, IRequest<Result<CompatibilityInfoDto>>
{
}

public class GetCompatibilityInfoHandler : IRequestHandler<GetCompatibilityInfoQuery, Result<CompatibilityInfoDto>>
{
    public GetCompatibilityInfoHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<CompatibilityInfoDto>> Handle(GetCompatibilityInfoQuery request, CancellationToken cancellationToken)
    {
        return await Result<CompatibilityInfoDto>.FailureAsync("");
    }
}
