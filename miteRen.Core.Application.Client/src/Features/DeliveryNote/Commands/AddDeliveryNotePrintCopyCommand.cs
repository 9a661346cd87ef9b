/*
 * Requests a print copy of a delivery note, given by Id with a free-text Description, and returns
 * the resulting DocumentPrintCopyDto. Unlike the item and advance commands, the service returns
 * the bare DTO here, so the handler wraps it in a success Result itself. Any exception becomes a
 * failure Result with the exception message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands
{
    public class AddDeliveryNotePrintCopyCommand : IRequest<Result<DocumentPrintCopyDto>>
    {
        public string Id { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }

    public class AddDeliveryNotePrintCopyCommandHandler : IRequestHandler<AddDeliveryNotePrintCopyCommand, Result<DocumentPrintCopyDto>>
    {
        public AddDeliveryNotePrintCopyCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<DocumentPrintCopyDto>> Handle(AddDeliveryNotePrintCopyCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                var result = await service.AddDeliveryNotePrintCopy(command, cancellationToken);

                // Any value the service returns is reported as success; only an exception thrown
                // in the try block produces a failure.
                return await Result<DocumentPrintCopyDto>.SuccessAsync(result);
            }
            catch (Exception ex)
            {
                return await Result<DocumentPrintCopyDto>.FailureAsync(ex.Message);
            }
        }
    }
}
