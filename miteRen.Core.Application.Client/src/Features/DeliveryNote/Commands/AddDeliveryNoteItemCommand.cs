/*
 * Sends a DeliveryNoteItemDto and a CompoundId to IDeliveryNoteService.AddDeliveryNoteItem, and
 * returns the service's Result<DeliveryNoteItemDto> as it is. The handler opens its own DI scope
 * per call, so each request gets fresh scoped services. A thrown exception becomes a failed Result
 * that keeps only the exception message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands
{
    public class AddDeliveryNoteItemCommand : IRequest<Result<DeliveryNoteItemDto>>
    {
        public DeliveryNoteItemDto DeliveryNoteItem { get; set; }
        public string CompoundId { get; set; }
    }

    public class AddDeliveryNoteItemCommandHandler : IRequestHandler<AddDeliveryNoteItemCommand, Result<DeliveryNoteItemDto>>
    {
        public AddDeliveryNoteItemCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<DeliveryNoteItemDto>> Handle(AddDeliveryNoteItemCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                // The service already builds a Result, so it is passed straight through. A failure
                // the service reports itself, without throwing, never reaches the catch below.
                return await service.AddDeliveryNoteItem(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<DeliveryNoteItemDto>.FailureAsync(ex.Message);
            }
        }
    }
}
