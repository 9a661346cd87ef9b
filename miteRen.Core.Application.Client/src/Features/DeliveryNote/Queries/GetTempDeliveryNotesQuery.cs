/*
 * Returns the delivery notes that IDeliveryNoteService.GetDeliveryNotesWithTempId finds for a
 * search text, as a Result<IEnumerable<DeliveryNoteDto>>. The handler resolves the service in a
 * fresh DI scope per call and wraps the returned sequence as success. Any exception becomes a
 * failure carrying its message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetTempDeliveryNotesQuery : IRequest<Result<IEnumerable<DeliveryNoteDto>>>
    {
        /// <summary>
        /// SearchQuery defaults to empty, so an unset query sends an empty string rather than null.
        /// </summary>
        public string SearchQuery { get; set; } = string.Empty;
    }

    public class GetTempDeliveryNotesQueryHandler : IRequestHandler<GetTempDeliveryNotesQuery, Result<IEnumerable<DeliveryNoteDto>>>
    {
        public GetTempDeliveryNotesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<DeliveryNoteDto>>> Handle(GetTempDeliveryNotesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetDeliveryNotesWithTempId(request, cancellationToken);

                // The sequence is wrapped as it comes from the service, with no copy into a list
                // here.
                return await Result<IEnumerable<DeliveryNoteDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<IEnumerable<DeliveryNoteDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
