/*
 * Streams the component items of a given delivery note item from IDeliveryNoteService as an
 * IAsyncEnumerable wrapped in a Result. Handle does no fetching itself: it wraps a lazy iterator.
 * The scope is created, the service resolved and the items read only when the caller enumerates.
 * Errors raised by that work therefore surface during enumeration, not in the catch of Handle,
 * which covers only building the Result.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Queries
{
    public class GetDeliveryNoteComponentItemsQuery : IRequest<Result<IAsyncEnumerable<DeliveryNoteItemDto>>>
    {
        public DeliveryNoteItemDto Item { get; set; }
    }

    public class GetDeliveryNoteComponentItemsQueryHandler : IRequestHandler<GetDeliveryNoteComponentItemsQuery, Result<IAsyncEnumerable<DeliveryNoteItemDto>>>
    {
        public readonly IServiceScopeFactory ServiceScopeFactory;

        public GetDeliveryNoteComponentItemsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<IAsyncEnumerable<DeliveryNoteItemDto>>> Handle(GetDeliveryNoteComponentItemsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                return await Result<IAsyncEnumerable<DeliveryNoteItemDto>>.SuccessAsync(GetComponentItems(request, cancellationToken));
            }
            catch (Exception ex)
            {
                return await Result<IAsyncEnumerable<DeliveryNoteItemDto>>.FailureAsync(ex.Message);
            }
        }

        /// <summary>
        /// EnumeratorCancellation joins this token with any token the consumer passes through
        /// WithCancellation or GetAsyncEnumerator, so either one can stop the stream.
        /// </summary>
        private async IAsyncEnumerable<DeliveryNoteItemDto> GetComponentItems(GetDeliveryNoteComponentItemsQuery request, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // The scope stays alive across every yield and is disposed when enumeration ends or
            // the enumerator is disposed, so the service remains usable while items are being
            // read.
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IDeliveryNoteService>();

            await foreach (var item in service.GetComponentItems(request, cancellationToken))
            {
                yield return item;
            }
        }
    }
}
