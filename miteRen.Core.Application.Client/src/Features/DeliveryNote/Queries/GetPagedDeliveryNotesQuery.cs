/*
 * Fetches one page of delivery notes as a DeliveryNoteListModel inside a Result. The query carries
 * paging, year, note number, search text, accounting book group and a LoadUnsynchronized flag to
 * IDeliveryNoteService.GetPagedDeliveryNotes, which interprets them. The handler resolves the
 * service in a per-call DI scope, wraps the model as success and reports exceptions as failures
 * with their message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetPagedDeliveryNotesQuery : IRequest<Result<DeliveryNoteListModel>>
    {
        /// <summary>
        /// Skip, Take and Year are nullable, so unset values reach the service as null rather than
        /// 0; the service decides how null paging is handled.
        /// </summary>
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public int? Year { get; set; }
        /// <summary>
        /// The string filters default to empty rather than null, so the service always receives a
        /// non-null string when they are unset.
        /// </summary>
        public string DeliveryNoteNumber { get; set; } = string.Empty;
        public string SearchQuery { get; set; } = string.Empty;
        public bool LoadUnsynchronized { get; set; } = false;
        public string AccountingBookGroup { get; set; } = string.Empty;
    }

    public class GetPagedDeliveryNotesQueryHandler : IRequestHandler<GetPagedDeliveryNotesQuery, Result<DeliveryNoteListModel>>
    {
        public GetPagedDeliveryNotesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<DeliveryNoteListModel>> Handle(GetPagedDeliveryNotesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetPagedDeliveryNotes(request, cancellationToken);

                return await Result<DeliveryNoteListModel>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DeliveryNoteListModel>.FailureAsync(ex.Message);
            }
        }
    }
}
