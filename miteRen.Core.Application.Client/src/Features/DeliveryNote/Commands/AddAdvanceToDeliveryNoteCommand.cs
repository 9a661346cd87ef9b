/*
 * Carries a delivery note Id and an AdvanceDto through MediatR to a handler that adds the advance
 * via IDeliveryNoteService. The handler resolves that service from a new DI scope on each call and
 * returns the service's Result<string> unchanged. If creating the scope, resolving the service or
 * awaiting the call throws, the handler returns a failed Result with the exception message instead
 * of letting the exception propagate.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands
{
    public class AddAdvanceToDeliveryNoteCommand : IRequest<Result<string>>
    {
        public string Id { get; set; } = string.Empty;
        public AdvanceDto Advance { get; set; }
    }

    public class AddAdvanceToDeliveryNoteCommandHandler : IRequestHandler<AddAdvanceToDeliveryNoteCommand, Result<string>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public AddAdvanceToDeliveryNoteCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<string>> Handle(AddAdvanceToDeliveryNoteCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is disposed when Handle returns, after the awaited call has finished,
                // so scoped dependencies of the service last for exactly this one request.
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                return await service.AddAdvanceToDeliveryNote(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<string>.FailureAsync(ex.Message);
            }
        }
    }
}
