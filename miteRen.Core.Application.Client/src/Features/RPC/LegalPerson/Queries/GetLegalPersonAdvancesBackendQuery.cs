/*
 * Fetches a legal person's advances through ILegalPersonRemoteService and collects the streamed
 * items into a list. The handler enumerates the whole stream inside one DI scope, skips null items
 * and returns a success Result. Any exception, whether at service resolution or partway through
 * the stream, yields a failure Result with the exception's message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

    public class GetLegalPersonAdvancesBackendQuery : AuthorizedRpcBase, IRequest<Result<List<AdvanceDto>>>
    {
        public string VAT { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true, unlike the false default in GetAdvanceValidationQuery.
        /// </summary>
        public bool AllowRetailAdvances { get; set; } = true;
        /// <summary>
        /// True when at least one of VAT or Id is non-empty. For example, VAT "" and Id "" give
        /// false, while VAT "" and Id "42" give true.
        /// </summary>
        public bool AnyFilter()
        {
            return !string.IsNullOrEmpty(VAT) || !string.IsNullOrEmpty(Id);
        }
    }

    public class GetLegalPersonAdvancesBackendQueryHandler : IRequestHandler<GetLegalPersonAdvancesBackendQuery, Result<List<AdvanceDto>>>
    {
        public GetLegalPersonAdvancesBackendQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }


        public async Task<Result<List<AdvanceDto>>> Handle(GetLegalPersonAdvancesBackendQuery request, CancellationToken cancellationToken)
        {
            try
            {

                // Filled while the stream is read; if an exception interrupts the stream, the
                // items already collected are discarded and a failure is returned.
                List<AdvanceDto> items = new List<AdvanceDto>();

                    using (var scope = ServiceScopeFactory.CreateScope())
                    {

                        var service = scope.ServiceProvider.GetRequiredService<ILegalPersonRemoteService>();

                        var result = service.GetBackendLegalPersonAdvances(request, cancellationToken);
                        // The stream is fully read inside the using block, so the service stays
                        // alive until the last item arrives.
                        await foreach (var item in result)
                        {
                            // Null items are dropped; a stream of a, null, b yields a list of two.
                            if (item != null)
                            {
                                items.Add(item);

                            }
                        }
                    
                    // An empty stream still gives a success Result holding an empty list.
                    return await Result<List<AdvanceDto>>.SuccessAsync(items);
                }
            }
            catch (Exception ex)
            {
            return await Result<List<AdvanceDto>>.FailureAsync(ex.Message);
            }
        }
    }
