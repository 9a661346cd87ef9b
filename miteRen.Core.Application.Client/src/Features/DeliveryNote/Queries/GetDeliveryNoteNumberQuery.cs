/*
 * Looks up delivery note numbering for a year, business premise and electronic device, and returns
 * a DeliveryNoteNumberDto in a Result. The query object is passed whole to
 * IDeliveryNoteService.GetDeliveryNoteNumber, so every field reaches it, IncludeDraft included.
 * The handler creates a DI scope per call, wraps the returned value as success and reports any
 * exception as a failure carrying its message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetDeliveryNoteNumberQuery : IRequest<Result<DeliveryNoteNumberDto>>
    {
        /// <summary>
        /// Year has no default, so a query built without setting it sends 0.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Both ids default to empty strings, so an unset id reaches the service as an empty string
        /// rather than null.
        /// </summary>
        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;

        public bool IncludeDraft { get; set; } = false;
    }

    public class GetDeliveryNoteNumberQueryHandler : IRequestHandler<GetDeliveryNoteNumberQuery, Result<DeliveryNoteNumberDto>>
    {
        public GetDeliveryNoteNumberQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<DeliveryNoteNumberDto>> Handle(GetDeliveryNoteNumberQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var data = await service.GetDeliveryNoteNumber(request, cancellationToken);

                return await Result<DeliveryNoteNumberDto>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DeliveryNoteNumberDto>.FailureAsync(ex.Message);
            }
        }
    }
}
