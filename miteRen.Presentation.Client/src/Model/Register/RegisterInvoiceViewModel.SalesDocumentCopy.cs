using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Services;
using System.Linq;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if INVOICE_VM_OTHER_MODEL // written against another model (_mediator, ItemCopyGetDocumentHeaderItemsQuery, document.SalesLegalPerson/DocumentJournal): the build copies items through CopyDocumentItems (.DocumentItemCopy); no callers
	/// <summary>
	/// Copies the lines of an existing sales document into this draft, replacing what the draft
	/// held. A failed lookup leaves the draft untouched.
	/// </summary>
	private async Task CopyItemsDocument(ItemCopyDocumentDto document)
	{
		var result = await _mediator.Send(new ItemCopyGetDocumentHeaderItemsQuery(document.SalesLegalPerson.Id, document.SalesLocation.Id)
		{
			DocumentDocumentJournalId = document.DocumentJournal.Id,
			DocumentReference = document.DocumentReference,
			DocumentYear = document.DocumentYear,
			DocumentExternalReference = document.DocumentExternalReference,
			DocumentTypeId = document.DocumentType.Id,
			ScopeType = document.ScopeType.Id,
		}, CancellationToken.None);
		if (result.IsSuccess)
		{
			var pp = result.Data;
			var res = new List<InvoiceItemDto>();
			// The query result is an async stream, so it is drained fully before the per-line item
			// lookups start.
			await foreach (var it in pp)
			{
				res.Add(it);
			}
			var items = new List<RegisterInvoiceItem>();
			foreach (var e in res)
			{
				// Both branches fetch the item the same way. A line whose item lookup fails is
				// skipped rather than aborting the whole copy.
				if (e.IsLegalPersonPackHeader && e.ItemUuid != Guid.Empty)
				{
					var item = await this._mediator.Send(new ItemGetQuery().WithUuid(e.ItemUuid));
					if (!item.IsSuccess)
						continue;
					items.Add(e.ToRegisterInvoiceItem(item.Data, false));
				}
				else
				{
					var item = await this._mediator.Send(new ItemGetQuery().WithUuid(e.ItemUuid));
					if (!item.IsSuccess)
						continue;
					items.Add(e.ToRegisterInvoiceItem(item.Data, false));
				}
			}

			// The draft reset, header takeover and item add run on the UI thread. The method
			// returns before they finish.
			MainThread.BeginInvokeOnMainThread(async () =>
			{
				// The draft is cleared before the header is set, so the copied header and lines
				// replace the old ones instead of merging with them.
				ClearDocument(false);
				await _documentHeaderPerformer.SetDocument(document);

				if (document.ScopeType.Id == ScopeTypeOptions.Tracking)
				{
					foreach (var item in items)
					{
						var swedTrack = item.GetTrackingSwed();
						foreach (var tr in swedTrack.Nodes)
						{
							// A node counts as a match only when its Swed id, node id and node
							// type all agree with a tracking copy entry.
							if (document.TrackingCopyDocuments.Any(p => p.SwedId == tr.SwedNode!.SwedId && p.Id == tr.SwedNode.Id && p.SwedNodeType.Id == tr.SwedNode.SwedNodeType.Id))
							{
								tr.TrackingPerformType = document.TrackingCopyDocuments.First(p => p.SwedId == tr.SwedNode!.SwedId && p.Id == tr.SwedNode.Id && p.SwedNodeType.Id == tr.SwedNode.SwedNodeType.Id).RefScopeItemSwedPerformType.ScopeType;
								tr.TrackingOriginalQty = document.TrackingCopyDocuments.First(p => p.SwedId == tr.SwedNode!.SwedId && p.Id == tr.SwedNode.Id && p.SwedNodeType.Id == tr.SwedNode.SwedNodeType.Id).RefScopeItemSwedPerformType.ScopeItemQty;
							}
							else
							{
								// A node with no matching entry gets an original quantity of zero,
								// and its perform type is left as it was.
								tr.TrackingOriginalQty = 0;
							}
						}
					}
				}
				AddItems(items);
				return;
			});
		}
		else
		{
			// Only a copy that is not allowed gives the user a notice. Other failures end
			// silently.
			if (result.RefOperationCode == ModelOperations.ITEM_COPY_ITEM_NOT_ALLOWED)
			{
				this._notificationService.NotifyInfo(result.RefOperationDecsription);
			}
		}
	}
#endif
}
