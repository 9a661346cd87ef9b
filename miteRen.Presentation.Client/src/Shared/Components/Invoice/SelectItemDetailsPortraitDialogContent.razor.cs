/*
 * Blazor component logic for a dialog that edits an item's serial number, price and batch number,
 * checks them and hands the model back. When parameters change, it rebuilds the price text for a
 * new model instance and, once per item id, loads the allowed serial and batch numbers through
 * MediatR queries. The validation checks later compare input against those lists. GetComponentData
 * and IsValid both parse the typed price text into Value.Price, so the model's price reflects the
 * text only after one of them runs.
 */
using System.Globalization;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Core.Application.Client.Features.Batch.Queries;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Presentation.Client.Model.Register;
namespace miteRen.Presentation.Client.Shared.Components.Invoice;
public partial class SelectItemDetailsPortraitDialogContent : IComponentDataProvider, IComponentDataValidator
{
    [Parameter, EditorRequired] public ItemDto Item { get; set; } = null!;
    [Parameter, EditorRequired] public SelectItemDetailsPortraitModel Value { get; set; } = null!;
    [Parameter] public bool ShowSerialNumber { get; set; }
    [Parameter] public bool ShowPrice { get; set; }
    [Parameter] public bool ShowBatchNumber { get; set; }
    [Parameter] public bool SerialNumberControl { get; set; }
    [Parameter] public bool PriceRequired { get; set; }
    [Parameter] public int MaxSerialNumberLength { get; set; }
    [Parameter] public int PriceNumberOfDecimals { get; set; } = 2;

    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private EnumLocalizer EnumLoc { get; set; } = null!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Upper bound on the absolute price, checked in IsValid only when the price field is shown.
    /// </summary>
    private const decimal MaximumPrice = 10000000M;

    private List<SerialNumberDto> ValidSerialNumbers { get; set; } = [];
    private List<BatchDto> ValidBatchNumbers { get; set; } = [];
    private SelectItemDetailsPortraitModel? InitializedValue { get; set; }
    private string LoadedItemId { get; set; } = string.Empty;
    private string PriceText { get; set; } = string.Empty;
    private string PriceErrorMessage { get; set; } = string.Empty;
    private bool SerialNumberInvalid { get; set; }
    private bool PriceValueInvalid { get; set; }
    private bool PriceRequiredInvalid { get; set; }
    private bool BatchNumberInvalid { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Reference comparison, so the price text is rebuilt only when a different model instance
        // is passed in, not on every parameter refresh.
        if (InitializedValue != Value)
        {
            InitializedValue = Value;

            // Null or zero shows as an empty box. For example, 12.5 with two decimals becomes
            // "12.50", or "12,50" in a culture that uses a comma.
            PriceText = Value.Price is not null and not 0
                ? Value.Price.Value.ToString($"F{PriceNumberOfDecimals}", CultureInfo.CurrentCulture)
                : string.Empty;
        }

        // The lists are reloaded only when the item changes, so they keep the serial number that
        // was on the model when they were loaded.
        if (LoadedItemId == Item.Id)
        {
            return;
        }

        LoadedItemId = Item.Id;

        if (ShowSerialNumber && SerialNumberControl)
        {
            List<SerialNumberDto> serialNumbers = await Mediator.Send(new GetSerialNumbersQuery
            {
                ItemCode = Item.Id,
                EnumLocalizer = EnumLoc
            });

            // Keeps unused serials plus the model's current one, so a line that already holds a
            // used serial still passes validation.
            ValidSerialNumbers = serialNumbers.Where(serialNumber => !serialNumber.Used || serialNumber.Value.Equals(Value.SerialNumber)).ToList();
        }

        if (ShowBatchNumber && Item.BatchNumberMode == BatchNumberMode.PredefinedNoEmpty)
        {
            List<BatchDto> batchNumbers = await Mediator.Send(new GetBatchNumbersQuery
            {
                ItemCode = Item.Id
            });

            ValidBatchNumbers = batchNumbers;
        }
    }

    public Task<object?> GetComponentData()
    {
        UpdatePrice();

        return Task.FromResult<object?>(Value);
    }

    public async Task<bool> IsValid()
    {
        SerialNumberInvalid = !IsSerialNumberValid();
        // UpdatePrice fails only when the text does not parse, which gives the generic
        // data-validation message.
        PriceValueInvalid = !UpdatePrice();
        PriceErrorMessage = PriceValueInvalid ? CommonLoc.GetCommonTextDataValidation() : string.Empty;
        BatchNumberInvalid = !IsBatchNumberValid();
        bool isValid = !SerialNumberInvalid && !PriceValueInvalid && !BatchNumberInvalid;

        // Range checks run only after a successful parse, so at most one price message is shown.
        // The maximum check uses the absolute value and runs first, so -20000000 reports the
        // maximum error rather than the minimum.
        if (!PriceValueInvalid && ShowPrice && Math.Abs(Value.Price ?? 0) > MaximumPrice)
        {
            PriceErrorMessage = CommonLoc.GetCommonTextMaxValueError(MaximumPrice.ToString("0.00"));
            PriceValueInvalid = true;
            isValid = false;
        }

        if (!PriceValueInvalid && ShowPrice && (Value.Price ?? 0) < 0)
        {
            PriceErrorMessage = CommonLoc.GetCommonTextMinValueError(decimal.Zero.ToString("0.00"));
            PriceValueInvalid = true;
            isValid = false;
        }

        // A missing price is always flagged while the price is shown. A zero price is flagged only
        // when PriceRequired is set, because && binds tighter than ||.
        PriceRequiredInvalid = ShowPrice && !PriceValueInvalid && (Value.Price is null || PriceRequired && Value.Price <= 0);

        if (PriceRequiredInvalid)
        {
            isValid = false;
        }

        // Re-renders through the renderer's dispatcher so the new invalid flags appear.
        await InvokeAsync(StateHasChanged);

        return isValid;
    }

    private bool IsSerialNumberValid()
    {
        if (!ShowSerialNumber)
        {
            return true;
        }

        string serialNumber = Value.SerialNumber ?? string.Empty;

        // A MaxSerialNumberLength of zero or less turns off the length limit.
        if (MaxSerialNumberLength > 0 && serialNumber.Length > MaxSerialNumberLength)
        {
            return false;
        }

        if (Item.SerialNumberMode == SerialNumberMode.Mandatory && string.IsNullOrEmpty(serialNumber))
        {
            return false;
        }

        // An empty optional serial passes. Any other value must match one of the loaded valid
        // serials exactly.
        if (SerialNumberControl && (!string.IsNullOrEmpty(serialNumber) || Item.SerialNumberMode == SerialNumberMode.Mandatory))
        {
            return ValidSerialNumbers.Any(validSerialNumber => validSerialNumber.Value.Equals(serialNumber));
        }

        return true;
    }

    private bool IsBatchNumberValid()
    {
        if (!ShowBatchNumber || Item.BatchNumberMode == BatchNumberMode.None)
        {
            return true;
        }

        string batchNumber = Value.BatchNumber ?? string.Empty;

        if (Item.BatchNumberMode == BatchNumberMode.ManualRequired)
        {
            return !string.IsNullOrEmpty(batchNumber);
        }

        if (Item.BatchNumberMode == BatchNumberMode.PredefinedNoEmpty)
        {
            BatchDto? validBatchNumber = ValidBatchNumbers.FirstOrDefault(validBatchNumber => validBatchNumber.Value.Equals(batchNumber));

            // The batch must exist in the loaded list and still have a positive amount.
            return validBatchNumber != null && validBatchNumber.Amount > 0;
        }

        return true;
    }

    private bool UpdatePrice()
    {
        if (!ShowPrice)
        {
            return true;
        }

        // Blank text clears the price and counts as valid here; IsValid decides whether a price is
        // required.
        if (string.IsNullOrWhiteSpace(PriceText))
        {
            Value.Price = null;

            return true;
        }

        // NumberStyles.Number accepts a sign, thousands separators and decimals in the current
        // culture, but no currency symbol or exponent.
        if (!decimal.TryParse(PriceText, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal price))
        {
            return false;
        }

        Value.Price = price;

        return true;
    }
}
