/*
 * Answers GetParameterQuery by resolving IParameterService in a new scope and awaiting
 * GetParameterAsync. The DTO comes back as a successful Result. Any exception the service throws,
 * cancellation included, becomes a failed Result with the exception's message, so service errors
 * do not escape Handle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.ButtonSchemas.Queries
{
    public class GetParameterQueryHandler : IRequestHandler<GetParameterQuery, Result<ParameterDto>>
    {
        public GetParameterQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<ParameterDto>> Handle(GetParameterQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IParameterService>();
                // The scope stays open until this await completes, so the service remains usable
                // for the whole lookup.
                ParameterDto data = await service.GetParameterAsync(request, cancellationToken);
                return await Result<ParameterDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<ParameterDto>.FailureAsync(ex.Message);
            }
        }
    }
}
