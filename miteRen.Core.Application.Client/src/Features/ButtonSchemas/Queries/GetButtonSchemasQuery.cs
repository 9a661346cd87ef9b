/*
 * Fetches a set of button schemas, chosen by the ids in ButtonSchemasRequested, through an
 * IButtonSchemaService resolved in a scope created for each call. On success the returned list is
 * wrapped in a Result. Any exception becomes a failed Result that carries just its message, so the
 * stack trace and exception type are dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;


namespace miteRen.Core.Application.Client.Features.ButtonSchemas.Queries
{
    public class GetButtonSchemasQuery : IRequest<Result<List<ButtonSchemaDto>>>
    {
        /// <summary>
        /// Ids of the schemas wanted; empty, or holding CommonStrings.ALL, asks for all.
        /// </summary>
        public string[]? ButtonSchemasRequested { get; set; }
    }

    public class GetButtonSchemasQueryHandler : IRequestHandler<GetButtonSchemasQuery, Result<List<ButtonSchemaDto>>>
    {
        public GetButtonSchemasQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        /// <summary>
        /// Explicit interface implementation: MediatR reaches it through IRequestHandler, but it
        /// cannot be called directly on a GetButtonSchemasQueryHandler reference.
        /// </summary>
        async Task<Result<List<ButtonSchemaDto>>> IRequestHandler<GetButtonSchemasQuery, Result<List<ButtonSchemaDto>>>.Handle(GetButtonSchemasQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IButtonSchemaService>();
                // The request, including its ids array, goes to the service unchanged; a null or
                // empty array gets no special handling here.
                List<ButtonSchemaDto> data = await service.GetSchemas(request, cancellationToken);
                return await Result<List<ButtonSchemaDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<List<ButtonSchemaDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
