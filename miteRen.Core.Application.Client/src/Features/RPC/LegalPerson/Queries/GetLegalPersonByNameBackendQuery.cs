/*
 * Searches legal persons by name through ILegalPersonRemoteService and collects the streamed
 * matches into a list. A new DI scope supplies the service, and null items are skipped. Unlike the
 * advances handler, no exception is caught, so remote or stream errors propagate to the mediator's
 * caller instead of becoming a failure Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

    public class GetLegalPersonByNameBackendQuery : AuthorizedRpcBase, IRequest<Result<List<LegalPersonSearchDto>?>>
    {
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to false and is passed to the service with the rest of the request.
        /// </summary>
        public bool IsCode { get; set; } = false;
        /// <summary>
        /// Defaults to true and is passed through unchanged.
        /// </summary>
        public bool UseVPI { get; set; } = true;

    /// <summary>
    /// True only when Name is non-empty; IsCode and UseVPI do not affect it.
    /// </summary>
    public bool AnyFilter()
    {
        return !string.IsNullOrEmpty(Name);
    }
    }

    public class GetLegalPersonByNameBackendQueryHandler : IRequestHandler<GetLegalPersonByNameBackendQuery, Result<List<LegalPersonSearchDto>?>>
    {
        public GetLegalPersonByNameBackendQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<LegalPersonSearchDto>?>> Handle(GetLegalPersonByNameBackendQuery request, CancellationToken cancellationToken)
    {
        // Although the declared result type allows a null list, this handler always returns a
        // non-null list, empty when nothing matches.
        List<LegalPersonSearchDto> items = new List<LegalPersonSearchDto>();

        using (var scope = ServiceScopeFactory.CreateScope())

        {
            var service = scope.ServiceProvider.GetRequiredService<ILegalPersonRemoteService>();

            var result = service.GetLegalPersonByName(request, cancellationToken);

            await foreach (var item in result)
            {
                // Null entries from the stream are skipped; for example, three items with one null
                // give two results.
                if (item != null)
                {
                    items.Add(item);

                }

            }
            return await Result<List<LegalPersonSearchDto>?>.SuccessAsync(items);
        }
    }
}
