using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Services.CustomerDisplay;

/// <summary>
/// Pole display for the portrait item selection: the line of the item just added (staged, else
/// already on the document) with the staged total, or the default view when nothing was added.
/// </summary>
public static class PortraitSelectionPosDisplay
{
	public static Task ShowAsync(IPosDisplayService? displayService, IEnumerable<InvoiceItemDto> originalItems,
		SelectItemsPortraitChanges changes, decimal total, string? addedItemCode = null)
	{
		if (displayService is null)
			return Task.CompletedTask;

		var item = string.IsNullOrEmpty(addedItemCode)
			? null
			: changes.AddedItems.LastOrDefault(i => i.ItemCode == addedItemCode)
				?? originalItems.LastOrDefault(i => i.ItemCode == addedItemCode);

		return item is null ? displayService.ShowDefaultView() : displayService.DisplayItem(item, total);
	}
}
