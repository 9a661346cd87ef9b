/*
 * Lists the entries of a register. GetRegisterEntriesListQuery names the register by id and code.
 * GetRegisterEntriesQueryHandler resolves IRegisterService in a scope of its own, awaits
 * GetRegisterEntries with the query and wraps the list in a Result, or returns a failure result
 * with the exception's message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetRegisterEntriesListQuery : IRequest<Result<List<RegisterEntryDto>>>
    {
        /// <summary>
        /// Both identifiers default to empty strings and are forwarded unchecked; the service, not
        /// this code, decides which one it uses and what happens when both are empty.
        /// </summary>
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterCode { get; set; } = string.Empty;
    }

    public class GetRegisterEntriesQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterEntriesListQuery, Result<List<RegisterEntryDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<List<RegisterEntryDto>>> Handle(GetRegisterEntriesListQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetRegisterEntries(request, cancellationToken);
                // Awaits the entries, so a fault arrives as its original exception.
                return await Result<List<RegisterEntryDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<List<RegisterEntryDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
