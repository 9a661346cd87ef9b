/*
 * Gets the register balance. The query has no fields, and its handler resolves IRegisterService in
 * a fresh scope, awaits GetRegisterBalance and returns the balance in a Result, or a failure
 * result with the exception's message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    /// <summary>
    /// Carries no fields, so nothing in the request narrows which balance is returned; that choice
    /// rests with the service.
    /// </summary>
    public class GetRegisterBalanceQuery : IRequest<Result<RegisterBalanceDto>>
    {
    }

    public class GetRegisterBalanceQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterBalanceQuery, Result<RegisterBalanceDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<RegisterBalanceDto>> Handle(GetRegisterBalanceQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                // Resolved per call from a new scope, so the scoped dependencies of the service
                // live only as long as this Handle call.
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetRegisterBalance(request, cancellationToken);
                // Awaits the balance; a fault surfaces as its original exception and message.
                return await Result<RegisterBalanceDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<RegisterBalanceDto>.FailureAsync(ex.Message);
            }
        }
    }
}
