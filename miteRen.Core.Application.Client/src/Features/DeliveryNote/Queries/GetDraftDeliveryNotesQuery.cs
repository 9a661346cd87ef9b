/*
 * Lists draft delivery notes for a business premise and electronic device, with an optional
 * CurrentDeliveryNoteId and Year, as a Result<List<DeliveryNoteDto>>. The query goes unchanged to
 * IDeliveryNoteService.GetDraftDeliveryNotes inside a per-call DI scope. The returned list is
 * wrapped as success, and any exception becomes a failure holding its message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetDraftDeliveryNotesQuery : IRequest<Result<List<DeliveryNoteDto>>>
    {
        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;

        /// <summary>
        /// Nullable with no default, so leaving it unset sends null, unlike the two ids above,
        /// which default to empty strings.
        /// </summary>
        public string? CurrentDeliveryNoteId { get; set; }

        /// <summary>
        /// Year is nullable here, unlike in GetDeliveryNoteNumberQuery, so an unset Year reaches
        /// the service as null rather than 0.
        /// </summary>
        public int? Year { get; set; }
    }

    public class GetDraftDeliveryNotesQueryHandler : IRequestHandler<GetDraftDeliveryNotesQuery, Result<List<DeliveryNoteDto>>>
    {
        public GetDraftDeliveryNotesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<List<DeliveryNoteDto>>> Handle(GetDraftDeliveryNotesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetDraftDeliveryNotes(request, cancellationToken);

                return await Result<List<DeliveryNoteDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<List<DeliveryNoteDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
