/*
 * Applies a VAT rate picked for the edited document item, looking up its current rate and then
 * recalculating the item. Delivery note items with an Article 76a transaction keep the pick only
 * as their original rate and are taxed at zero. All other items take the picked rate directly.
 */
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization;
using miteRen.Logger;
using miteRen.Presentation.Client.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DeliveryNoteItemDto = miteRen.Common.DTOs.Document.DeliveryNote.DeliveryNoteItemDto;
using InvoiceItemDto = miteRen.Common.DTOs.Document.Invoice.InvoiceItemDto;
using InvoiceDto = miteRen.Common.DTOs.Document.Invoice.InvoiceDto;
using VatItemRateDto = miteRen.Common.DTOs.VatItemRateDto;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class DocumentItemDialogContent<TItem, TCalculation> : DocumentItemBaseDialogContent<TItem, TCalculation> where TItem : miteRen.Common.DTOs.Document.DocumentItemDto where TCalculation : miteRen.Common.DTOs.Document.DocumentItemDto
{

	protected override async Task OnVATRateChanged(string Id)
	{
		// For Article 76a delivery notes, the picked rate is stored as the original, and the item
		// itself is forced to the zero "N" rate.
		if (ItemToEdit is DeliveryNoteItemDto deliveryNoteItem && deliveryNoteItem.TransactionType == TransactionType.Article76a)
		{
			VATRateId = Id;
			deliveryNoteItem.OriginalVATRateId = Id;

			// The rate is looked up as of now; a null result leaves OriginalVATRate null.
			var originalVATRate = await VATRateProvider.GetVATRate(Id, DateTime.Now);
			deliveryNoteItem.OriginalVATRate = originalVATRate?.Rate;

			deliveryNoteItem.VATRateId = "N";
			deliveryNoteItem.VATRate = 0;
			deliveryNoteItem.VATAmount = 0;

			if (ItemToEdit is TCalculation calculationPR)
			{
				// This passes true where the other branch passes PriceCalculationWithVAT.
				DocumentCalculationService.CalculateDocumentItem(calculationPR, true, ParameterLoader?.CompoundItemMode ?? 0);
			}

			// Returning here skips the InvokeAsync(StateHasChanged) call at the end.
			return;
		}
		else
		{
			VATRateId = Id;
			ItemToEdit.VATRateId = Id;
			var vatRate = await VATRateProvider.GetVATRate(Id, DateTime.Now);
			ItemToEdit.VATRate = vatRate?.Rate;

			// The item is recalculated only when it is also a TCalculation; otherwise only its
			// rate fields change.
			if (ItemToEdit is TCalculation calculation)
			{
				DocumentCalculationService.CalculateDocumentItem(calculation, PriceCalculationWithVAT, ParameterLoader?.CompoundItemMode ?? 0);
			}
		}

		// The re-render is marshalled through InvokeAsync because it runs after the awaited rate
		// lookup.
		await InvokeAsync(StateHasChanged);
	}
}
