/*
 * Looks up one legal person by Id through ILegalPersonRemoteService and wraps the answer in a
 * Result. A new DI scope supplies the service for each call. Whatever the service returns,
 * including null, becomes a success, and only thrown exceptions become failures carrying the
 * exception's message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

    public class GetBackendLegalPersonQuery : AuthorizedRpcBase, IRequest<Result<LegalPersonSearchDto?>>
    {
        /// <summary>
        /// Empty by default; the handler passes it on as is.
        /// </summary>
        public string Id { get; set; } = string.Empty;
    }

    public class GetBackendLegalPersonQueryHandler : IRequestHandler<GetBackendLegalPersonQuery, Result<LegalPersonSearchDto?>>
    {
        public GetBackendLegalPersonQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }


        public async Task<Result<LegalPersonSearchDto?>> Handle(GetBackendLegalPersonQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using (var scope = ServiceScopeFactory.CreateScope())
                {
                    var service = scope.ServiceProvider.GetRequiredService<ILegalPersonRemoteService>();
                    var legalPerson = await service.GetBackendLegalPerson(request, cancellationToken);
                    // A null legal person still produces a success Result whose data is null, so
                    // callers must check the data as well as the success flag.
                    return await Result<LegalPersonSearchDto?>.SuccessAsync(legalPerson);
                }
            }
            catch (Exception ex)
            {
                return await Result<LegalPersonSearchDto?>.FailureAsync(ex.Message);
            }

        }
    }
