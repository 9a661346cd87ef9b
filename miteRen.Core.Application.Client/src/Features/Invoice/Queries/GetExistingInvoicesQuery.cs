/*
 * Defines an empty request and a handler that resolves IInvoiceService in a fresh DI scope. The
 * handler returns the non-generic Result from GetExisitingInvoices unchanged, so success, failure
 * and message all come from the service.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetExistingInvoicesQuery : IRequest<Result>
{
}

public class GetExistingInvoicesQueryHandler : IRequestHandler<GetExistingInvoicesQuery, Result>
{
    public GetExistingInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory)
       => ServiceScopeFactory = serviceScopeFactory;


    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result> Handle(GetExistingInvoicesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            return await service.GetExisitingInvoices(request, cancellationToken);
        }
        catch (Exception e)
        {
            // Only thrown exceptions are converted here; a failure Result returned by the service
            // passes through untouched.
            return await Result.FailureAsync(e.Message);
        }
    }
}
