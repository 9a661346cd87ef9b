/*
 * Answers GetParameterQuery by resolving IParameterService in a new async DI scope and calling
 * GetParameterAsync with the query and cancellation token. The returned ParameterDto is wrapped in
 * a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.Parameter.Queries;

public class GetParameterQueryHandler : IRequestHandler<GetParameterQuery, Result<ParameterDto>>
{
    public GetParameterQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<ParameterDto>> Handle(GetParameterQuery request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            // Whatever the service returns, null included, is wrapped as success. Only a thrown
            // exception produces a failure.
            var result = await scope.ServiceProvider.GetRequiredService<IParameterService>().GetParameterAsync(request, cancellationToken);

            return Result<ParameterDto>.Success(result);

        }
        catch (Exception ex)
        {
            // The failure keeps the exception message only.
            return Result<ParameterDto>.Failure(ex.Message);
        }

    }
}
