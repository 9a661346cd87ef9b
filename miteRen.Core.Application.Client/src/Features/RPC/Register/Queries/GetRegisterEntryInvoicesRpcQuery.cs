/*
 * Asks for the invoices tied to one register entry, identified by entry number and optional year,
 * through IRegisterRemoteService. The handler returns the service's async stream inside a success
 * Result without enumerating it. Errors from the remote side therefore appear only while the
 * caller iterates, not as a failure Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.RPC.Register.Queries;

public class GetRegisterEntryInvoicesRpcQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<RegisterInvoiceDto>>>
    {
        public string EntryNumber { get; set; } = string.Empty;
        /// <summary>
        /// Nullable, so the year can be left out and the request then carries only the entry
        /// number.
        /// </summary>
        public int? EntryYear { get; set; }
    }

    public class GetRegisterEntryInvoicesRpcQueryHandler : IRequestHandler<GetRegisterEntryInvoicesRpcQuery, Result<IAsyncEnumerable<RegisterInvoiceDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetRegisterEntryInvoicesRpcQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IAsyncEnumerable<RegisterInvoiceDto>>> Handle(GetRegisterEntryInvoicesRpcQuery request, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterRemoteService>();
                // Obtaining the stream here does not read it; nothing is iterated inside this
                // handler.
                IAsyncEnumerable<RegisterInvoiceDto> result = service.GetRegisterEntryInvoices(request, cancellationToken);
             
                   // The Result is always a success at this point, whatever the stream later
                   // yields.
                   return await Result<IAsyncEnumerable<RegisterInvoiceDto>>.SuccessAsync(result);
                
               
            }
        }
    }
