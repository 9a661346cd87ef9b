/*
 * Validates a set of advances for a legal person and a delivery note through
 * ILegalPersonRemoteService. The handler resolves the service from a new DI scope, returns its
 * Result unchanged on success, and converts any thrown exception into a failure Result carrying
 * the exception's message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

    public class GetAdvanceValidationQuery : AuthorizedRpcBase, IRequest<Result>
    {
        public string Id { get; set; } = string.Empty;
        public string DeliveryNoteId { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to false, whereas GetLegalPersonAdvancesBackendQuery defaults its own flag to
        /// true.
        /// </summary>
        public bool AllowRetailAdvances { get; set; } = false;
        /// <summary>
        /// Starts as an empty list, so a request built without advances still sends a non-null
        /// collection.
        /// </summary>
        public List<AdvanceDto> Advances { get; set; } = new List<AdvanceDto>();
    }

    public class GetAdvanceValidationQueryHandler : IRequestHandler<GetAdvanceValidationQuery, Result>
    {
        public GetAdvanceValidationQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }


        public async Task<Result> Handle(GetAdvanceValidationQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using (var scope = ServiceScopeFactory.CreateScope())
                {
                    var service = scope.ServiceProvider.GetRequiredService<ILegalPersonRemoteService>();
                    // Awaited inside the using block so the scope and service stay alive until the
                    // remote call finishes.
                    return await service.GetAdvanceValidation(request, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing service registration, reaches the caller as a
                // failure Result rather than an exception.
                return await Result.FailureAsync(ex.Message);
            }

        }
    }
