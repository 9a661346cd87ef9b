/*
 * Blazor code-behind for the delivery note prices panel, which shows the net total plus VAT, the
 * three discount labels, a with/without VAT calculation toggle and, optionally, a price list
 * chooser. Initialization builds the toggle options and resolves the discount labels. When the
 * admin parameter allows it, initialization also loads the price lists through MediatR. Price list
 * and calculation changes are not applied here but reported to the parent through the event
 * callbacks. Discounts go through the cascaded view model's dialog, after which the component
 * re-renders. The view model's Document supplies the totals and the current calculation mode.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Presentation.Client.Services.Dialog;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public partial class DeliveryNotePricesTable : ComponentBase
    {
        [Inject]
        ICommonParametersLoader AdminParams { get; set; } = null!;
        [Inject]
        private IMediator Mediator { get; set; } = null!;
        [Inject]
        private IPosDialogService PosDialogService { get; set; } = null!;
        [Inject]
        ClientLocalizer Loc { get; set; } = null!;

        [Parameter]
        public List<DeliveryNoteItemDto> Items { get; set; } = null!;

        [Parameter]
        public EventCallback<decimal> OnDiscountChanged { get; set; }

        [Parameter]
        public EventCallback<PriceListDto> OnPriceSegmentChanged { get; set; }
        [Parameter]
        public EventCallback<bool> OnPriceCalculationChanged { get; set; }

        [Parameter]
        public string PriceSegment { get; set; } = string.Empty;

        [Parameter]
        public int AmountOfDecimals { get; set; } = 2;

        [CascadingParameter]
        public RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; set; } = null!;
        [Parameter]
        public bool ReadOnly { get; set; }
        [Parameter]
        public bool EnableReturnFee { get; set; }

        private List<PriceListDto> PriceSegments { get; set; } = new List<PriceListDto>();
        private List<KeyValuePair<bool, string>> PriceCalculation { get; set; } = new List<KeyValuePair<bool, string>>();
        private string SelectedPriceSegment { get; set; } = string.Empty;
        public bool isVisible { get; set; } = false;
        private string Discount1Text { get; set; } = string.Empty;
        private string Discount2Text { get; set; } = string.Empty;
        private string Discount3Text { get; set; } = string.Empty;

        /// <summary>
        /// Each total is formatted with the format string "n" plus AmountOfDecimals, and a missing
        /// total shows as zero. For example, with 2 decimals a net of 1234.5 becomes "1,234.50",
        /// with separators depending on the current culture.
        /// </summary>
        private string AmountText =>
            $"{DeliveryNoteViewModel.Document.TotalAmountWithoutVAT.GetValueOrDefault().ToString($"n{AmountOfDecimals}")} {DeliveryNoteViewModel.Currency} + {DeliveryNoteViewModel.Document.TotalVAT.GetValueOrDefault().ToString($"n{AmountOfDecimals}")} {DeliveryNoteViewModel.Currency} {Loc.GetRegisterReportVAT()}";

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // The key false means prices are calculated without VAT and true means with VAT.
            // OnPriceCalculationValueChanged compares this key against Document.CalculateFromVAT.
            PriceCalculation = new List<KeyValuePair<bool, string>>() { new KeyValuePair<bool, string>(false, Loc.GetDeliveryNotesDeliveryNotePriceCalculationWithoutVAT()),
                                                                        new KeyValuePair<bool, string>(true, Loc.GetDeliveryNotesDeliveryNotePriceCalculationWithVAT())};
            
            // The same rule holds for all three discounts: a configured name replaces the
            // localized default label. Missing common parameters or an empty name fall back to the
            // localized text.
            if (string.IsNullOrEmpty(DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty))
            {
                Discount1Text = $"{Loc.GetDeliveryNotesDeliveryNoteDiscount1()}";
            }
            else
            {
                Discount1Text = DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty;
            }
            
            if (string.IsNullOrEmpty(DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty))
            {
                Discount2Text = $"{Loc.GetDeliveryNotesDeliveryNoteDiscount2()}";
            }
            else
            {
                Discount2Text = DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty;
            }
            
            if (string.IsNullOrEmpty(DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty))
            {
                Discount3Text = $"{Loc.GetDeliveryNotesDeliveryNoteDiscount3()}";
            }
            else
            {
                Discount3Text = DeliveryNoteViewModel!.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty;
            }

            if (AdminParams.ShowPricelistChooser)
            {
                // The query is sent with IncludeItems set to false. If the result's Data is null,
                // only the default entry is added.
                var priceListOptionsResult = await Mediator.Send(new GetPricelistQuery() { IncludeItems = false });

                // The default entry with Id "0" is added before any loaded list, so it always
                // comes first.
                PriceSegments.Add(new PriceListDto() { Id = "0", Name = Loc.GetInvoicesDefaultPriceSegment() });

                // A null PriceSegment becomes empty here, which lets the loop below choose the
                // first loaded list.
                SelectedPriceSegment = PriceSegment ?? string.Empty;

                if (priceListOptionsResult.Data != null)
                {
                    foreach (var f in priceListOptionsResult.Data)
                    {
                        PriceSegments.Add(f);

                        // A stored price segment is kept as the selection; otherwise only the
                        // first returned price list becomes the initial selection, and the parent
                        // is notified once for it; the default "0" entry is never auto-selected.
                        if (SelectedPriceSegment == string.Empty)
                        {
                            SelectedPriceSegment = f.Id;
                            await OnPriceSegmentChanged.InvokeAsync(f);
                        }
                    }
                }

                // The chooser becomes visible only when at least one loaded list exists beside the
                // default entry. Otherwise isVisible stays false, as it also does when
                // ShowPricelistChooser is off.
                if (PriceSegments.Count() > 1)
                {
                    isVisible = true;
                }
            }
        }
        /// <summary>
        /// Finds the entry whose Id matches SelectedPriceSegment. If nothing matches, PriceSegment
        /// becomes empty and the parent receives null. The document's PriceSegmentSource is set to
        /// Default before the parent is notified.
        /// </summary>
        private Task OnPriceSegmentChange()
        {
            var selectedPriceSegment = PriceSegments.Where(f => f.Id.Equals(SelectedPriceSegment)).FirstOrDefault();

            PriceSegment = selectedPriceSegment?.Id ?? string.Empty;
            DeliveryNoteViewModel.Document.PriceSegmentSource = DeliveryNoteSuggestionSource.Default;

            return OnPriceSegmentChanged.InvokeAsync(selectedPriceSegment);
        }

        private Task OnPriceCalculationValueChanged(bool value)
        {
            // A toggle is ignored in read-only mode or when it matches the current mode, so the
            // parent hears only of real changes.
            if (ReadOnly || value == DeliveryNoteViewModel.Document.CalculateFromVAT)
            {
                return Task.CompletedTask;
            }

            return OnPriceCalculationChanged.InvokeAsync(value);
        }

        private async Task OnDiscountClicked(string fieldName)
        {
            if (ReadOnly)
            {
                return;
            }

            // The dialog is awaited before refreshing, so the re-render shows the amounts as they
            // stand after the dialog closes.
            await DeliveryNoteViewModel.ShowDiscountDialog(fieldName);
            await Refresh();
        }

        /// <summary>
        /// Refresh is public so other code can trigger a re-render. StateHasChanged runs through
        /// InvokeAsync, which places it on the component's renderer context.
        /// </summary>
        public Task Refresh() => InvokeAsync(StateHasChanged);
    }
}
