/*
 * Handles UpdateInvoiceEORCommand by resolving IInvoiceService from a new DI scope, passing the
 * command through unchanged and returning its bool as a success Result. Any exception becomes a
 * failure Result that holds only the exception message.
 */
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

public class UpdateInvoiceEORCommandHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<UpdateInvoiceEORCommand, Result<bool>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(UpdateInvoiceEORCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // The scope lives until the method returns, so the awaited update finishes before
            // scoped services are disposed.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            var result = await service.UpdateInvoiceEOR(command, cancellationToken);
            return await Result<bool>.SuccessAsync(result);
        }
        catch (Exception e)
        {
            return await Result<bool>.FailureAsync(e.Message);
        }
    }
}
