/*
 * Fetches one draft delivery note, selected by a nullable Id and a LastDraft flag, and returns it
 * in a Result<DeliveryNoteDto>. How the two fields combine is decided by
 * IDeliveryNoteService.GetDraftDeliveryNote, which receives the whole query. The handler resolves
 * that service in its own DI scope and maps any exception to a failure with the message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetDraftDeliveryNoteQuery : IRequest<Result<DeliveryNoteDto>>
    {
        /// <summary>
        /// Unlike the string ids in most of these queries, Id is nullable and has no default, so an
        /// unset query sends null.
        /// </summary>
        public string? Id { get; set; }

        public bool LastDraft { get; set; } = false;
    }

    public class GetDraftDeliveryNoteQueryHandler : IRequestHandler<GetDraftDeliveryNoteQuery, Result<DeliveryNoteDto>>
    {
        public GetDraftDeliveryNoteQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<DeliveryNoteDto>> Handle(GetDraftDeliveryNoteQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetDraftDeliveryNote(request, cancellationToken);

                return await Result<DeliveryNoteDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
            }
        }
    }
}
