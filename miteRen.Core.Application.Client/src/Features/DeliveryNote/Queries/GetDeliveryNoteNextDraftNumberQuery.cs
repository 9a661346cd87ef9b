/*
 * Asks IDeliveryNoteService.GetNextDraftNumber for the next draft delivery note number and returns
 * it in a Result<int>. The query has no fields, so nothing the caller supplies affects the number.
 * The handler resolves the service in a per-call DI scope, wraps the int as success and turns any
 * exception into a failure with its message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetDeliveryNoteNextDraftNumberQuery : IRequest<Result<int>>
    {
    }

    public class GetDeliveryNoteNextDraftNumberQueryHandler : IRequestHandler<GetDeliveryNoteNextDraftNumberQuery, Result<int>>
    {
        public GetDeliveryNoteNextDraftNumberQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<int>> Handle(GetDeliveryNoteNextDraftNumberQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetNextDraftNumber(request, cancellationToken);

                // Any int the service returns is treated as success, zero and negative values
                // included.
                return await Result<int>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<int>.FailureAsync(ex.Message);
            }
        }
    }
}
