/*
 * Handles GetPaymentMethodQuery by resolving IPaymentMethodService in a new DI scope, reading its
 * items asynchronously into a list and returning them in a success Result. Errors are never
 * rethrown; the catch turns each one into a failure Result holding the exception message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;
public class GetPaymentMethodQueryHandler(IServiceScopeFactory serviceScopeFactory)
    : IRequestHandler<GetPaymentMethodQuery, Result<IEnumerable<PaymentMethodDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<IEnumerable<PaymentMethodDto>>> Handle(GetPaymentMethodQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var paymentMethodService = scope.ServiceProvider.GetRequiredService<IPaymentMethodService>();
            // The whole request is handed to GetItems. Awaiting ToListAsync here finishes the read
            // before the scope and its services are disposed.
            var paymentMethods = await paymentMethodService.GetItems(request, cancellationToken).ToListAsync(cancellationToken);
            return await Result<IEnumerable<PaymentMethodDto>>.SuccessAsync(paymentMethods);
        }
        catch (Exception exception)
        {
            return await Result<IEnumerable<PaymentMethodDto>>.FailureAsync(exception.Message);
        }
    }
}
