/*
 * Shows a list of gift cards in a single-select Telerik grid and hands back the chosen card when
 * another component asks for this component's data. BuildRenderTree binds GiftCards as the grid
 * rows and routes every selection change into SelectedGiftCards. GetComponentData then reads that
 * field, so it returns the last selected card, or null before any row is picked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.GiftCard;

public class GiftCardSelectorDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Parameter]
    public List<GiftCardDto> GiftCards { get; set; } = new();
    /// <summary>
    /// Starts empty, so GetComponentData yields null until the grid's callback replaces it.
    /// </summary>
    private IEnumerable<GiftCardDto> SelectedGiftCards { get; set; } = Array.Empty<GiftCardDto>();

    public async Task<object> GetComponentData()
    {
        // FirstOrDefault takes the first selected card and gives null on an empty selection;
        // Task.FromResult only wraps that synchronous value for the async interface.
        return await Task.FromResult(SelectedGiftCards.FirstOrDefault());
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TelerikGrid<GiftCardDto>>(0);
        __builder.AddComponentParameter(1, "Data", GiftCards);
        __builder.AddComponentParameter(2, "SelectionMode", GridSelectionMode.Single);
        __builder.AddComponentParameter(3, "RowHeight", 35m);
        __builder.AddComponentParameter(4, "SelectedItems", SelectedGiftCards);
        // Saving the grid's new selection here is the only way GetComponentData sees it; without
        // this callback the returned card would stay null.
        __builder.AddComponentParameter(5, "SelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<GiftCardDto>>(this, value => SelectedGiftCards = value));
        __builder.AddComponentParameter(6, "GridColumns", (RenderFragment)(columns =>
        {
            // Sequence numbers step by four because AddColumn uses sequence, sequence+1 and
            // sequence+2; for example 7 covers 7 to 9 and the next column starts at 11, keeping
            // every number unique and ascending.
            AddColumn(columns, 7, "Id", Loc.GetGiftCardsDialogNumber());
            AddColumn(columns, 11, "LegalPersonText", Loc.GetGiftCardsDialogCustomer());
            AddColumn(columns, 15, "PaymentMethodText", Loc.GetGiftCardsDialogPaymentMethod());
            AddColumn(columns, 19, "Created", Loc.GetGiftCardsDialogCreated());
            AddColumn(columns, 23, "ValidFrom", Loc.GetGiftCardsDialogValidFrom());
            AddColumn(columns, 27, "ValidTo", Loc.GetGiftCardsDialogValidTo());
            AddColumn(columns, 31, "StartingAmount", Loc.GetGiftCardsDialogStartingAmount());
            AddColumn(columns, 35, "CurrentAmount", Loc.GetGiftCardsDialogCurrentAmount());
            AddColumn(columns, 39, "IsValid", Loc.GetGiftCardsDialogValid());
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Emits one GridColumn bound to the named GiftCardDto property with a localized title, using
    /// three consecutive sequence numbers.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string title)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Field", field);
        builder.AddComponentParameter(sequence + 2, "Title", title);
        builder.CloseComponent();
    }
}
