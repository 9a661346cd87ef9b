/*
 * Fetches a single button schema by Id through IButtonSchemaService, which is resolved from a
 * scope created for each call. Any exception, cancellation included, is caught and turned into a
 * failed Result that holds only the exception message. Callers therefore check the Result rather
 * than catching exceptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.ButtonSchemas.Queries
{
    public class GetButtonSchemaQuery : IRequest<Result<ButtonSchemaDto>>
    {
        public string Id { get; set; } = string.Empty;
    }

    public class GetButtonSchemaQueryHandler : IRequestHandler<GetButtonSchemaQuery, Result<ButtonSchemaDto>>
    {
        public GetButtonSchemaQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        /// <summary>
        /// Handle is implemented explicitly, so it can be reached only through the IRequestHandler
        /// interface, as MediatR calls it, and not on the class type.
        /// </summary>
        async Task<Result<ButtonSchemaDto>> IRequestHandler<GetButtonSchemaQuery, Result<ButtonSchemaDto>>.Handle(GetButtonSchemaQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IButtonSchemaService>();
                ButtonSchemaDto data = await service.GetSchema(request, cancellationToken);
                return await Result<ButtonSchemaDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<ButtonSchemaDto>.FailureAsync(ex.Message);
            }
        }
    }
}
