/*
 * Resolves IParameterService in a new async DI scope, passes the filter query to
 * GetParametersAsync, and wraps the returned list in a successful Result. Exceptions become
 * failures.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.Parameter.Queries;

public class GetParametersQueryHandler : IRequestHandler<GetParametersQuery, Result<List<ParameterDto>>>
{
    public GetParametersQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<ParameterDto>>> Handle(GetParametersQuery request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            // The query and cancellation token go to the service as is; the handler applies no
            // filtering of its own.
            var result = await scope.ServiceProvider.GetRequiredService<IParameterService>().GetParametersAsync(request, cancellationToken);

            return Result<List<ParameterDto>>.Success(result);

        }
        catch (Exception ex)
        {
            // Only the exception message is carried into the failed Result.
            return Result<List<ParameterDto>>.Failure(ex.Message);
        }

    }
}
