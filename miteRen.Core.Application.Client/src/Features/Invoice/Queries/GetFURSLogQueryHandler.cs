/*
 * Handles GetFURSLogQuery, whose type lives in the FURS.Queries namespace, by resolving
 * IFURSLogService rather than IInvoiceService from a new DI scope. It fetches a list of FURSLogDto
 * through GetFURSLogs and returns it as a success Result. Exceptions become a failure Result
 * carrying the message.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using miteRen.Core.Application.Client.Features.FURS.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetFURSLogQueryHandler : IRequestHandler<GetFURSLogQuery, Result<List<FURSLogDto>>>
    {
        public GetFURSLogQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<List<FURSLogDto>>> Handle(GetFURSLogQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is disposed at the end of the try block, after GetFURSLogs has
                // completed.
                using var scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IFURSLogService>();
                var data = await service.GetFURSLogs(request, cancellationToken);
                return await Result<List<FURSLogDto>>.SuccessAsync(data);
            }
            catch (Exception e)
            {
                return await Result<List<FURSLogDto>>.FailureAsync(e.Message);
            }
        }
    }
}
