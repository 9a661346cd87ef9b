/*
 * Loads one delivery note by a Guid string through IDeliveryNoteService.GetLocalDeliveryNote and
 * returns it as a success Result<DeliveryNoteDto>. The handler keeps its scope factory in a public
 * readonly field instead of a property. It creates a DI scope per call and turns any exception
 * into a failure with its message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetLocalDeliveryNoteQuery : IRequest<Result<DeliveryNoteDto>>
    {
        /// <summary>
        /// Guid is a plain string that defaults to empty, and nothing here checks its format before
        /// the service receives it.
        /// </summary>
        public string Guid { get; set; } = string.Empty;
    }

    public class GetLocalDeliveryNoteQueryHandler : IRequestHandler<GetLocalDeliveryNoteQuery, Result<DeliveryNoteDto>>
    {
        public readonly IServiceScopeFactory ServiceScopeFactory;

        public GetLocalDeliveryNoteQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<DeliveryNoteDto>> Handle(GetLocalDeliveryNoteQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetLocalDeliveryNote(request, cancellationToken);

                return await Result<DeliveryNoteDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DeliveryNoteDto>.FailureAsync(ex.Message);
            }
        }
    }
}
