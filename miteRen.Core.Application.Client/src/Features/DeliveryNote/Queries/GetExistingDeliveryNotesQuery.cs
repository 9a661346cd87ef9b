/*
 * Parameterless query answered with a non-generic Result that
 * IDeliveryNoteService.GetExisitingDeliveryNotes builds itself. The handler only resolves the
 * service in a fresh DI scope, passes its Result back unchanged and turns any thrown exception
 * into a failure carrying the message.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetExistingDeliveryNotesQuery : IRequest<Result>
    {
        
    }

    public class GetExistingDeliveryNotesQueryHandler : IRequestHandler<GetExistingDeliveryNotesQuery, Result>
    {
        public GetExistingDeliveryNotesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result> Handle(GetExistingDeliveryNotesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

                // A failure the service returns without throwing passes straight through; only
                // thrown exceptions reach the catch.
                return await service.GetExisitingDeliveryNotes(request, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result.FailureAsync(ex.Message);
            }
        }
    }
}
