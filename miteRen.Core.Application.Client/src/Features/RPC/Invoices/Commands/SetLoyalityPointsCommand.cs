/*
 * Passes one invoice to the remote service's SetLoyalityPoints and returns its LoyalityPointsDto
 * result. Unlike the list commands, the handler awaits the call and returns the service's Result
 * as is. Success or failure therefore comes from the service and is not wrapped here.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetLoyalityPointsCommand : AuthorizedRpcBase, IRequest<Result<LoyalityPointsDto>>
{
    /// <summary>
    /// Callers must set this; the null-forgiving initializer still leaves it null by default.
    /// </summary>
    public InvoiceDto Invoice { get; set; } = null!;
}

public class SetLoyalityPointsCommandHandler : IRequestHandler<SetLoyalityPointsCommand, Result<LoyalityPointsDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SetLoyalityPointsCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<LoyalityPointsDto>> Handle(SetLoyalityPointsCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        return await service.SetLoyalityPoints(request, cancellationToken);
    }
}
