/*
 * Searches legal persons by VAT number through ILegalPersonRemoteService and collects the streamed
 * matches into a list. The handler reads the stream to the end inside one DI scope, skips null
 * items and returns success. Exceptions are not caught here and propagate to the caller.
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

    public class GetLegalPersonByVATBackendQuery : AuthorizedRpcBase, IRequest<Result<List<LegalPersonSearchDto?>>>
    {
        public string VAT { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to true and travels to the service as part of the request.
        /// </summary>
        public bool UseVPI { get; set; } = true;
        /// <summary>
        /// True only when VAT is non-empty; for example, "" gives false.
        /// </summary>
        public bool AnyFilter()
        {
            return !string.IsNullOrEmpty(VAT);
        }
        
        
        
    }

    public class GetLegalPersonByVATBackendQueryHandler : IRequestHandler<GetLegalPersonByVATBackendQuery, Result<List<LegalPersonSearchDto?>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetLegalPersonByVATBackendQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }


        public async Task<Result<List<LegalPersonSearchDto?>>> Handle(GetLegalPersonByVATBackendQuery request, CancellationToken cancellationToken)
        {
        // The list's element type is non-nullable, and because nulls are filtered out below, the
        // Result it fills never holds null entries, even though its declared type allows them.
        List<LegalPersonSearchDto> items = new List<LegalPersonSearchDto>();

        using (var scope = ServiceScopeFactory.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<ILegalPersonRemoteService>();

            var result = service.GetLegalPersonByVAT(request, cancellationToken);

            // Enumerated inside the using block so the scoped service outlives the whole stream.
            await foreach (var item in result)
            {
                if (item != null)
                {
                    items.Add(item);

                }

            }
            // No matches give a success Result with an empty list, not a failure.
            return await Result<List<LegalPersonSearchDto?>>.SuccessAsync(items);
        }
    }
}
