/*
 * A query carrying a RegisterReportDto filter, and a handler that resolves IRegisterService in a
 * fresh DI scope, passes the whole query to GetRegisterReportData, and wraps the returned
 * RegisterReportDataListDto in a Result. The scope is disposed after the result is built.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.Register.Queries;

public class GetRegisterReportDataQuery : IRequest<Result<RegisterReportDataListDto>>
{
    /// <summary>
    /// Defaults to a new filter, so a query built without setting Filter still carries a filter
    /// object.
    /// </summary>
    public RegisterReportDto Filter { get; set; } = new();
}

public class GetRegisterReportDataQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterReportDataQuery, Result<RegisterReportDataListDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<RegisterReportDataListDto>> Handle(GetRegisterReportDataQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetRegisterReportData(request, cancellationToken);

                // The report data is awaited; an exception from it is caught
                // below with its own message kept.
                return await Result<RegisterReportDataListDto>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            // Only the outer message is kept, whereas the RPC auth handlers prefer an inner
            // exception's message.
            return await Result<RegisterReportDataListDto>.FailureAsync(ex.Message);
        }
    }
}
