/*
 * Returns the list that IDeliveryNoteService.GetEmptyDraftDeliveryNotes gives for a business
 * premise and electronic device. Unlike the other delivery note queries, its response is a plain
 * List<DeliveryNoteDto> without a Result wrapper. The handler creates a DI scope per call and has
 * no failure channel, so errors are folded into the list it returns.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using MediatR;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetEmptyDraftDeliveryNotesQuery : IRequest<List<DeliveryNoteDto>>
    {
        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetEmptyDraftDeliveryNoteQueryHandler : IRequestHandler<GetEmptyDraftDeliveryNotesQuery, List<DeliveryNoteDto>>
    {
        public GetEmptyDraftDeliveryNoteQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<List<DeliveryNoteDto>> Handle(GetEmptyDraftDeliveryNotesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                return await service.GetEmptyDraftDeliveryNotes(request, cancellationToken);
            }
            catch
            {
                // Every exception is swallowed and a new empty list is returned, so a caller sees
                // the same answer for a failure as for no matching drafts.
                return new List<DeliveryNoteDto>();
            }
        }
    }
}
