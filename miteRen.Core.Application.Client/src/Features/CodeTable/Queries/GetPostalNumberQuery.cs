/*
 * Looks up one postal number record through MediatR. The handler resolves IPostalNumberService in
 * its own DI scope and passes it the whole request, with both number and country code. It wraps
 * the returned PostalNumberDto in a success Result, and any exception becomes a failure Result
 * holding its message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetPostalNumberQuery : IRequest<Result<PostalNumberDto>>
{
    /// <summary>
    /// Defaults to an empty string, so an unset value reaches the service as empty rather than
    /// null.
    /// </summary>
    public string PostalNumber { get; set; } = string.Empty;

    /// <summary>
    /// Empty means any country.
    /// </summary>
    public string CountryCode { get; set; } = string.Empty;
}

public class GetPostalNumberQueryHandler(IServiceScopeFactory serviceScopeFactory)
    : IRequestHandler<GetPostalNumberQuery, Result<PostalNumberDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<PostalNumberDto>> Handle(GetPostalNumberQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var shopService = scope.ServiceProvider.GetRequiredService<IPostalNumberService>();
            var shop = await shopService.GetPostalNumber(request, cancellationToken);
            return await Result<PostalNumberDto>.SuccessAsync(shop);
        }
        catch (Exception exception)
        {
            return await Result<PostalNumberDto>.FailureAsync(exception.Message);
        }
    }
}
