/*
 * Provides the body of a Blazor dialog for editing one document item. On initialization it takes
 * the incoming item as ItemToEdit, can build a price-segment list labelled with prices looked up
 * through the pricelist service, and filters the VAT rates by the allow flags. Quantity,
 * price-segment and VAT-rate handlers change ItemToEdit; the first two rerun the calculation
 * service when the item is also a TCalculation. Callers of the two implemented interfaces read the
 * edited item through GetComponentData and check it with IsValid, which reports problems through
 * toasts and the Error flag.
 */
using miteRen.Common.DTOs.Document.Invoice;
using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common;
using miteRen.Common.Utils;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class DocumentItemBaseDialogContent<TItem, TCalculation> : BaseComponent, IComponentDataProvider, IComponentDataValidator
		where TItem : DocumentItemDto where TCalculation : DocumentItemDto
{

	/// <summary>
	/// True when at least one segment has a non-empty Id; the price-segment list is built only when
	/// this holds.
	/// </summary>
	protected bool HasPriceSegments = false;

	[Inject] private IToastService ToastService { get; set; }

	[Inject] private ISDialogService DialogService { get; set; }

	[Inject] private IDocumentCalculationService<TCalculation> CalculationService { get; set; }

	[Inject] private IPricelistService PricelistService { get; set; }

	[Inject] private IMapper Mapper { get; set; }

	[Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

	/// <summary>
	/// A segment with an empty Id is priced for the legal person and loyalty flag; any other
	/// segment is priced by forcing its Id as the price list.
	/// </summary>
	[Parameter] public List<PriceSegmentDto> PriceSegments { get; set; } = new List<PriceSegmentDto>();
	[Parameter] public string DefaultPriceSegment { get; set; } = string.Empty;
	[Parameter] public bool IsPriceEditable { get; set; } = true;
	[Parameter] public string Currency { get; set; } = "€";

	[Parameter] public List<VatItemDto> VATRates { get; set; } = new List<VatItemDto>();
	protected List<VatItemDto> FilteredVATRates { get; set; } = new List<VatItemDto>();

	[Parameter] public bool AllowTaxExempt { get; set; } = true;
	[Parameter] public bool AllowReducedRate1 { get; set; } = true;
	[Parameter] public bool AllowReducedRate2 { get; set; } = true;

	[Parameter] public TItem Item { get; set; }
	[Parameter] public Func<TItem, TItem> OnPriceSegmentChanged { get; set; }

	[Parameter] public bool PriceCalculationWithVAT { get; set; } = true;

	[Parameter] public bool PreventEditingWorkOrders { get; set; }

	[Parameter] public bool AllowItemPriceSelection { get; set; }

	[Parameter] public LegalPersonDto? LegalPerson { get; set; }
	[Parameter] public ItemInventoryCheck ItemCheck { get; set; }

	[Parameter] public ICommonParametersLoader? ParameterLoader { get; set; }

	/// <summary>
	/// Upper bound checked in OnQuantityChanged; a larger entry is rejected and LastQuantity is
	/// restored.
	/// </summary>
	[Parameter] public int MaxQuantity { get; set; } = 10000;

	[Parameter] public bool IsReadOnly { get; set; } = false;

	protected List<IdTextModel<string>> PriceSegmentList = new List<IdTextModel<string>>();
	protected string SelectedSegment = string.Empty;

	protected TItem ItemToEdit { get; set; }
	/// <summary>
	/// Last accepted quantity, kept so that a rejected entry can be rolled back.
	/// </summary>
	private decimal? LastQuantity { get; set; }

	[Parameter] public bool DisableDiscountEditing { get; set; }

	/// <summary>
	/// False only when the item is linked to a work order and PreventEditingWorkOrders is set; a
	/// null Item counts as allowed.
	/// </summary>
	protected bool WorkOrderAllow => (Item is null || Item.ConnectedDocumentType is not ItemCopyDocumentType.WorkOrder) || !PreventEditingWorkOrders;

	protected bool Error { get; set; }

	protected override void OnInitialized()
	{
		base.OnInitialized();

		HasPriceSegments = PriceSegments.Any(f => !f.Id.Equals(string.Empty));

		if (Item is not null)
		{
			ItemToEdit = Item;

			if (AllowItemPriceSelection && HasPriceSegments && IsPriceEditable && WorkOrderAllow)
			{
				Dictionary<(string ItemCode, string ClassificationCode), PriceInfoForItemDto> prices;

				if (PriceSegments.Any(f => !f.Id.Equals(string.Empty)))
				{
					foreach (PriceSegmentDto item in PriceSegments)
					{
						// With SellingPrice 12.5 and Currency "€", a segment named Retail gets the
						// label "Retail (12.50 €)".
						if (String.IsNullOrEmpty(item.Id))
						{
							prices = PricelistService.GetPrices(new GetPriceInfoQuery { LegalPersonId = LegalPerson?.Id ?? string.Empty, EnableLoyaltyCardPriceList = LegalPerson?.LoyalityCardValid ?? false, Items = [new() { ItemCode = Item.ItemCode, Quantity = Item.Quantity ?? 0 }] }, CancellationToken.None);
							PriceSegmentList.Add(new IdTextModel<string>(item.Id, $"{item.Name} ({prices.FirstOrDefault().Value.SellingPrice.GetValueOrDefault().ToString("0.00")} {Currency})")); ;
						}
						else
						{
							// The legal person is not sent here, so a forced price list ignores
							// the customer and the loyalty flag.
							prices = PricelistService.GetPrices(new GetPriceInfoQuery { Items = [new() { ItemCode = Item.ItemCode, Quantity = Item.Quantity ?? 0, ForcedPriceList = item.Id }] }, CancellationToken.None);
							PriceSegmentList.Add(new IdTextModel<string>(item.Id, $"{item.Name} ({prices.FirstOrDefault().Value.SellingPrice.GetValueOrDefault().ToString("0.00")} {Currency})")); ;
						}
					}
				}

				// When no segment has an empty Id, an extra default entry with Id "0" is placed
				// first and priced like the empty-Id case.
				if (!PriceSegments.Any(f => f.Id.Equals(string.Empty)))
				{
					PriceSegmentDto priceSegmentDto = new()
					{
						Guid = GuidHelper.GetUUID(),
						Id = "0",
						Name = Loc.GetInvoicesDefaultPriceSegment()
					};

					prices = PricelistService.GetPrices(new GetPriceInfoQuery { LegalPersonId = LegalPerson?.Id ?? string.Empty, EnableLoyaltyCardPriceList = LegalPerson?.LoyalityCardValid ?? false, Items = [new() { ItemCode = Item.ItemCode, Quantity = Item.Quantity ?? 0 }] }, CancellationToken.None);
					PriceSegmentList.Insert(0, new IdTextModel<string>(priceSegmentDto.Id, $"{priceSegmentDto.Name} ({prices.FirstOrDefault().Value.SellingPrice.GetValueOrDefault().ToString("0.00")} {Currency})")); ;
				}

				// The selection comes from the item's ForcedPriceList first, then
				// DefaultPriceSegment, and otherwise stays empty.
				if (!string.IsNullOrEmpty(ItemToEdit.ForcedPriceList))
				{
					SelectedSegment = ItemToEdit.ForcedPriceList;
				}
				else
				{
					if (!string.IsNullOrEmpty(DefaultPriceSegment))
						SelectedSegment = DefaultPriceSegment;
				}
			}
			// Set whenever Item is present, even when no price list is built, so the first
			// over-limit quantity can still be rolled back.
			LastQuantity = ItemToEdit.Quantity;
		}

		foreach (var vatRate in VATRates)
		{
			// N, R1 and R2 are each kept only if their flag allows them, and every other Id is
			// always kept; for example Id "R1" is renamed from the key "VATRate.R1".
			if ((vatRate.Id.Equals("N") && AllowTaxExempt) || (vatRate.Id.Equals("R1") && AllowReducedRate1) || (vatRate.Id.Equals("R2") && AllowReducedRate2) || (!vatRate.Id.Equals("N") && !vatRate.Id.Equals("R1") && !vatRate.Id.Equals("R2")))
			{
				vatRate.Name = Loc.Get($"VATRate.{vatRate.Id}");
				FilteredVATRates.Add(vatRate);
			}
		}
	}

	/// <summary>
	/// With a manual price and a pricelist price of 9.999, the result combines the stored
	/// description with 10.00. A manual price with no positive pricelist price gives the generic
	/// text, any other source gives the stored description, and null gives an empty string.
	/// </summary>
	public string ItemPriceCalculationDescriptionCalc(DocumentItemDto item)
	{
		if (item is not null)
		{
			if (item.ItemPriceSource == (int)ItemPriceSourceEnum.ManuallyEntered)
			{
				if (item.PricelistItemPrice > default(decimal))
				{
					return Loc.GetItemsManualCalculationWithDetail(item.ItemPriceCalculationDescription, item.PricelistItemPrice.RoundTo2());
				}
				else
				{
					return string.Format(Loc.GetItemsManualCalculation());
				}
			}
			return item.ItemPriceCalculationDescription;
		}
		return string.Empty;
	}

	/// <summary>
	/// Follows the same rules as the price description, applied to the discount source, discount
	/// description and pricelist discount.
	/// </summary>
	public string ItemDiscountCalculationDescriptionCalc(DocumentItemDto item)
	{
		if (item is not null)
		{
			if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.ManuallyEntered)
			{
				if (item.PricelistItemDiscount > default(decimal))
				{
					return Loc.GetItemsManualDiscountCalculationWithDetail(item.ItemDiscountCalculationDescription, item.PricelistItemDiscount.RoundTo2());
				}
				else
				{
					return string.Format(Loc.GetItemsDiscountManualCalculation());
				}
			}
			return item.ItemDiscountCalculationDescription;
		}
		return string.Empty;
	}
	/// <summary>
	/// Discards manual price and discount edits: the pricelist values are copied back and marked
	/// FromPricelist before the callback runs, so the callback sees pricelist-based values. The
	/// description becomes the matching segment name, or empty for the synthetic "0" entry unless a
	/// segment has that Id.
	/// </summary>
	protected async Task ResetPrices(string priceSegment = "0")
	{
		ItemToEdit.ForcedPriceList = priceSegment;
		SelectedSegment = priceSegment;
		if (!string.IsNullOrEmpty(priceSegment))
		{
			ItemToEdit.ItemPriceCalculationDescription = PriceSegments.Where(f => f.Id.Equals(priceSegment)).Select(s => s.Name).FirstOrDefault() ?? string.Empty;
		}

		ItemToEdit.ItemPrice = ItemToEdit.PricelistItemPrice;
		ItemToEdit.ItemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;

		ItemToEdit.DiscountPercent = ItemToEdit.PricelistItemDiscount;
		ItemToEdit.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;

		// The callback must exist and return the updated item; a missing callback or a null result
		// throws.
		ItemToEdit = OnPriceSegmentChanged?.Invoke(ItemToEdit) ?? throw new InvalidOperationException("Failed to update price segment");
		if (ItemToEdit is TCalculation calcItem)
		{
			// This recalculation passes PriceCalculationWithVAT for the VAT flag, like
			// OnQuantityChanged.
			CalculationService.CalculateDocumentItem(calcItem, PriceCalculationWithVAT, ParameterLoader?.CommonParameters?.CompoundItemMode ?? 0);
		}

		await Task.Delay(50);
		await InvokeAsync(StateHasChanged);
	}

	/// <summary>
	/// Returns the edited item itself, boxed as object, with no copy.
	/// </summary>
	public async Task<object> GetComponentData()
	{
		return await Task.FromResult(ItemToEdit);
	}

	/// <summary>
	/// All checks run even after one fails, so each problem raises its own toast. When the loader
	/// or its parameters are missing, zero prices count as not allowed.
	/// </summary>
	public virtual async Task<bool> IsValid()
	{
		bool ok = true;

		if (PriceCalculationWithVAT)
		{
			if (ParameterLoader?.CommonParameters?.AllowItemsWithValue0 is not true)
			{
				if (ItemToEdit.ItemPrice.GetValueOrDefault() <= default(decimal))
				{
					ToastService.Error(Loc.GetInvoicesInvoicePriceZeroError(), options => options.Duration = TimeSpan.FromSeconds(3));
					ok = false;
				}
			}
		}
		else if (ParameterLoader?.CommonParameters?.AllowItemsWithValue0 is not true)
		{
			if (ItemToEdit.ItemPriceWithoutVAT.GetValueOrDefault() <= default(decimal))
			{
				ToastService.Error(Loc.GetInvoicesInvoicePriceZeroError(), options => options.Duration = TimeSpan.FromSeconds(3));
				ok = false;
			}
		}

		// Discount outside 0 to 100 or a price above 10,000,000 only sets Error and shows no
		// toast.
		Error = ItemToEdit.DiscountPercent < default(decimal) || ItemToEdit.DiscountPercent > 100 || ItemToEdit.ItemPrice > 10000000;
		if (Error)
		{
			ok = false;
		}

		// Applies only to type "A" items with positive quantity; a null Inventory makes the
		// comparison false, so no error is raised. Quantities use QuantityNumberOfDecimals,
		// defaulting to 2 ("n2").
		if (ItemCheck is ItemInventoryCheck.Prevent && Item.Type == "A" && Item.Quantity > default(decimal) && Item.Quantity > Item.Inventory)
		{
			ToastService.Error(Loc.GetInvoicesInvoiceInventoryItemInventoryNotification(Item.Quantity.GetValueOrDefault().ToString("n" + (ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2)), Item.Inventory.GetValueOrDefault().ToString("n" + (ParameterLoader?.CommonParameters?.QuantityNumberOfDecimals ?? 2))), options => options.Duration = TimeSpan.FromSeconds(3));
			ok = false;
		}

		await InvokeAsync(StateHasChanged);

		return ok;
	}

	/// <summary>
	/// Rates with a null StartDate always qualify but sort after dated ones, so an undated rate is
	/// chosen only when no dated rate is in effect.
	/// </summary>
	protected virtual Task OnVATRateChanged(string Id)
	{
		ItemToEdit.VATRateId = Id;
		// The item takes the rate with the latest StartDate that is not in the future. An unknown
		// Id sets VATRate to null.
		ItemToEdit.VATRate = VATRates.FirstOrDefault(f => f.Id.Equals(Id))?.VatRates.Where(f => f.StartDate == null || f.StartDate <= DateTime.Now).OrderByDescending(f => f.StartDate).FirstOrDefault()?.Rate;

		return Task.CompletedTask;
	}

	/// <summary>
	/// With MaxQuantity 10000, entering 12000 shows the message and restores the previous quantity.
	/// A null value passes the check because null &gt; 10000 is false. The item is recalculated
	/// only when it is also a TCalculation.
	/// </summary>
	protected virtual async Task OnQuantityChanged(decimal? value)
	{
		if (value > MaxQuantity)
		{
			await DialogService.ShowMessageBox(Loc.GetExceptionQuantityError(), Loc.GetExceptionQuantityErrorMessage(MaxQuantity), "OK");
			ItemToEdit.Quantity = LastQuantity;
		}
		else
		{
			ItemToEdit.Quantity = value;
			if (ItemToEdit is TCalculation calcItem)
			{
				CalculationService.CalculateDocumentItem(calcItem, PriceCalculationWithVAT, ParameterLoader?.CommonParameters?.CompoundItemMode ?? 0);
			}
			LastQuantity = ItemToEdit.Quantity;
		}
	}
}
