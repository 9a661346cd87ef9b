/*
 * Defines a request carrying an invoice Id plus new header and footer description texts, together
 * with its handler. The handler resolves IInvoiceService in a new DI scope, forwards the command
 * unchanged and wraps the returned bool in a Result.
 */
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

/// <summary>
/// All three strings default to empty, so an unset property reaches the service as an empty string
/// rather than null.
/// </summary>
public class UpdateInvoiceHeaderFooterDescriptionCommand : IRequest<Result<bool>>
{
    public string Id { get; set; } = string.Empty;

    public string HeaderDescription { get; set; } = string.Empty;

    public string FooterDescription { get; set; } = string.Empty;
}

public class UpdateInvoiceHeaderFooterDescriptionCommandHandler : IRequestHandler<UpdateInvoiceHeaderFooterDescriptionCommand, Result<bool>>
{
    public UpdateInvoiceHeaderFooterDescriptionCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateInvoiceHeaderFooterDescriptionCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var result = await service.UpdateInvoiceHeaderFooterDescription(command, cancellationToken);

            return await Result<bool>.SuccessAsync(result);
        }
        catch (Exception e)
        {
            // Every exception is caught here, cancellation included, so callers get a failure
            // Result with only the message and no stack trace.
            return await Result<bool>.FailureAsync(e.Message);
        }
    }
}
