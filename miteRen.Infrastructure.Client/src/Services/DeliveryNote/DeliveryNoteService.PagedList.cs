/*
 * Builds one delivery note list for the client by merging locally stored temporary notes with
 * notes fetched over RPC, both requested through Mediator. Local notes are added first; the remote
 * query adds paging, number and book-group filters and is skipped when LoadUnsynchronized is set.
 * If the remote call throws NoInternetAccessException, only the local notes are returned.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Domain.Client.Exceptions;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public partial class DeliveryNoteService : IDeliveryNoteService
    {
        public async Task<DeliveryNoteListModel> GetPagedDeliveryNotes(GetPagedDeliveryNotesQuery query, CancellationToken cancellationToken)
        {
            var allDeliveryNotes = new List<DeliveryNoteDto>();

            // Only the search text is passed, so local notes are not paged or filtered by number
            // or book group.
            var localQuery = new GetTempDeliveryNotesQuery
            {
                SearchQuery = query.SearchQuery
            };

            var localResult = await Mediator.Send(localQuery, cancellationToken);

            if (localResult != null && localResult.Succeeded && localResult.Data != null)
            {
                var localItems = localResult.Data.ToList();
                allDeliveryNotes.AddRange(localItems);
            }

            if (!query.LoadUnsynchronized)
            {
                try
                {
                    // Without Skip or Take, the remote query defaults to skip 0 and take
                    // Int32.MaxValue; null filters become empty strings.
                    var rpcQuery = new GetDeliveryNotesQuery
                    {
                        Skip = query.Skip ?? 0,
                        Take = query.Take ?? Int32.MaxValue,
                        SearchQuery = query.SearchQuery ?? string.Empty,
                        DocumentNumber = query.DeliveryNoteNumber ?? string.Empty,
                        IgnoreCreatedBy = true,
                        AccountingBookGroup = query.AccountingBookGroup ?? string.Empty
                    };

                    var rpcResult = await Mediator.Send(rpcQuery, cancellationToken);

                    if (rpcResult != null && rpcResult.Succeeded && rpcResult.Data != null)
                    {
                        // The enumerable form is preferred, then the queryable form, then an empty
                        // list.
                        var rpcItems = rpcResult.Data.DeliveryNotesEnumerable?.ToList() ?? rpcResult.Data.DeliveryNotesQueryable?.ToList() ?? new List<DeliveryNoteDto>();
                        allDeliveryNotes.AddRange(rpcItems);
                    }

                    // The local count is added to the server-reported total, e.g. 3 local notes
                    // and a remote Total of 40 give 43, even if the page holds fewer items.
                    return new DeliveryNoteListModel
                    {
                        DeliveryNotesEnumerable = allDeliveryNotes,
                        Total = (localResult?.Data?.Count() ?? 0) + (rpcResult?.Data?.Total ?? 0),
                    };
                }
                catch (NoInternetAccessException)
                {
                    // Offline, the local notes and their count are returned.
                    return new DeliveryNoteListModel
                    {
                        DeliveryNotesEnumerable = allDeliveryNotes,
                        Total = localResult?.Data?.Count() ?? 0
                    };
                }
            }

            return new DeliveryNoteListModel
            {
                DeliveryNotesEnumerable = allDeliveryNotes,
                Total = localResult?.Data?.Count() ?? 0
            };
        }
    }
}
