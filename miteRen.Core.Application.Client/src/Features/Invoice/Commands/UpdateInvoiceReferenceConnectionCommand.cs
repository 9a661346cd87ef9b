/*
 * Describes a link from the invoice given by Id to a referenced invoice, identified by storage
 * kind, number, premise, device, year, book number and issue time. The handler forwards the
 * command to IInvoiceService.UpdateInvoiceReferenceConnection inside a new DI scope and wraps the
 * returned bool in a Result.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;
using miteRen.Common.Enumerations;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

public class UpdateInvoiceReferenceConnectionCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// Id and RefInvoiceNumber default to empty strings; every other reference field is nullable,
    /// so the service receives null for any part the sender leaves out.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public RefInvoiceStorage? RefInvoiceStorage { get; set; }
    public string RefInvoiceNumber { get; set; } = string.Empty;
    public string? RefInvoiceBusinessPremiseId { get; set; }
    public string? RefInvoiceElectroniceDeviceId { get; set; }
    public int? RefInvoiceYear { get; set; }
    public string? RefInvoiceBookNumber { get; set; }
    public DateTime? RefInvoiceIssueDateTime { get; set; }
}

public class UpdateInvoiceReferenceConnectionCommandHandler : IRequestHandler<UpdateInvoiceReferenceConnectionCommand, Result<bool>>
{
    public UpdateInvoiceReferenceConnectionCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateInvoiceReferenceConnectionCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var result = await service.UpdateInvoiceReferenceConnection(command, cancellationToken);

            return await Result<bool>.SuccessAsync(result);
        }
        catch (Exception e)
        {
            // The failure Result keeps only e.Message, so the exception type is not passed on to
            // the caller.
            return await Result<bool>.FailureAsync(e.Message);
        }
    }
}
