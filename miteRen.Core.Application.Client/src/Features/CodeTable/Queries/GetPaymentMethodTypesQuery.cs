/*
 * Returns the list of payment method types through MediatR. The handler follows the same steps as
 * the other code-table queries: it opens a new DI scope, resolves IPaymentMethodService from it,
 * reads GetPaymentMethodTypes fully with ToListAsync and wraps the list as a success Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

/// <summary>
/// Has no properties; it reaches the service only as a call argument.
/// </summary>
public class GetPaymentMethodTypesQuery : IRequest<Result<IEnumerable<PaymentMethodTypeDto>>>
{
}

public class GetPaymentMethodTypesQueryHandler(IServiceScopeFactory serviceScopeFactory)
    : IRequestHandler<GetPaymentMethodTypesQuery, Result<IEnumerable<PaymentMethodTypeDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<IEnumerable<PaymentMethodTypeDto>>> Handle(GetPaymentMethodTypesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var paymentMethodService = scope.ServiceProvider.GetRequiredService<IPaymentMethodService>();
            var paymentMethodTypes = await paymentMethodService.GetPaymentMethodTypes(request, cancellationToken).ToListAsync(cancellationToken);
            return await Result<IEnumerable<PaymentMethodTypeDto>>.SuccessAsync(paymentMethodTypes);
        }
        catch (Exception exception)
        {
            // A cancelled token also ends up here, because OperationCanceledException derives from
            // Exception. Cancellation therefore comes back as a failure Result rather than as a
            // thrown exception.
            return await Result<IEnumerable<PaymentMethodTypeDto>>.FailureAsync(exception.Message);
        }
    }
}
