/*
 * Requests a page of entries from one register through IRegisterRemoteService. The handler wraps
 * the service's async stream in a success Result without reading it. Any remote failure therefore
 * surfaces only when the caller enumerates the stream, not through the Result's failure state.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.RPC.Register.Queries;

    public class GetRegisterEntriesQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<RegisterEntryDto>>>
    {
        public string RegisterId { get; set; } = string.Empty;
        /// <summary>
        /// Skip 0 with Take int.MaxValue means that, by default, the request asks for every entry
        /// from the start of the register.
        /// </summary>
        public int Skip { get; set; } = 0;
        public int Take { get; set; } = int.MaxValue;
    }

    public class GetRegisterEntriesQueryHandler : IRequestHandler<GetRegisterEntriesQuery, Result<IAsyncEnumerable<RegisterEntryDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetRegisterEntriesQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IAsyncEnumerable<RegisterEntryDto>>> Handle(GetRegisterEntriesQuery request, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
             var service = scope.ServiceProvider.GetRequiredService<IRegisterRemoteService>();
              // Success is reported before any entry is fetched, and no exception handling wraps
              // this call.
              return await Result<IAsyncEnumerable<RegisterEntryDto>>.SuccessAsync( service.GetRegisterEntries(request, cancellationToken));
            }
        }
    }
