/*
 * Carries an invoice Id, a LegalPersonInfoDto and an int IsTemporaryPersonId to
 * IInvoiceService.UpdateInvoiceLegalPerson. The handler resolves the service in its own DI scope
 * and turns either the returned bool or any exception into a Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

public class UpdateInvoiceLegalPersonCommand : IRequest<Result<bool>>
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// This is an int, not a bool, and defaults to 0; the handler gives it no meaning and passes it
    /// to the service as is.
    /// </summary>
    public int IsTemporaryPersonId { get; set; } = 0;
    /// <summary>
    /// Person is null unless set, and nothing checks it before the service call.
    /// </summary>
    public LegalPersonInfoDto Person { get; set; }
}

public class UpdateInvoiceLegalPersonCommandHandler : IRequestHandler<UpdateInvoiceLegalPersonCommand, Result<bool>>
{
    public UpdateInvoiceLegalPersonCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateInvoiceLegalPersonCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var result = await service.UpdateInvoiceLegalPerson(command, cancellationToken);

            return await Result<bool>.SuccessAsync(result);
        }
        catch (Exception e)
        {
            return await Result<bool>.FailureAsync(e.Message);
        }
    }
}
