/*
 * Requests a FURSNumberStatusDto for one electronic device and premise. The handler forwards the
 * query to IInvoiceService.GetLastFURSNumberStatus inside a new DI scope and wraps the DTO in a
 * Result, or wraps the exception message in a failure.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetFURSNumberStatusQuery : IRequest<Result<FURSNumberStatusDto>>
{
    /// <summary>
    /// Both IDs default to empty strings, and the handler sends them on as given, without
    /// validation.
    /// </summary>
    public string ElectronicDeviceId { get; set; } = string.Empty;
    public string BuisnessPremiseId { get; set; } = string.Empty;
}

public class GetFURSNumberStatusQueryHandler : IRequestHandler<GetFURSNumberStatusQuery, Result<FURSNumberStatusDto>>
{
    public GetFURSNumberStatusQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<FURSNumberStatusDto>> Handle(GetFURSNumberStatusQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            // The service method invoked is GetLastFURSNumberStatus, and the handler adds no
            // filtering of its own.
            var data = await service.GetLastFURSNumberStatus(request, cancellationToken);
            return await Result<FURSNumberStatusDto>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            return await Result<FURSNumberStatusDto>.FailureAsync(e.Message);
        }
    }
}
