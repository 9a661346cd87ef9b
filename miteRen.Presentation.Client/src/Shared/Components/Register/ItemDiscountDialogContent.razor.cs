/*
 * Shows three linked inputs for discounting one item: the discounted price, the discount amount
 * and the discount percentage. Editing any one of them recalculates the other two from the item
 * price. Price is copied into an ItemDiscountModel once, at initialization. Each input binds to
 * one model field, and its OnValueHasChanged callback calls Recalculate with that field's name. A
 * dialog host reads the finished model through GetComponentData.
 */
#pragma warning disable RZ10012 // Found markup element with unexpected name
#pragma warning restore RZ10012 // Found markup element with unexpected name

using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class ItemDiscountDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Parameter]
    public decimal? Price { get; set; }

    [Parameter]
    public string Currency { get; set; } = "€";

    private ItemDiscountModel Model { get; set; } = new ItemDiscountModel();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Recalculate multiplies and divides by Price directly, so percentages are kept as
        // fractions. This cap of 1 therefore means a discount equal to the full price.
        const int MaximumPercentage = 1;

        builder.OpenComponent<SNumericKeyPadInput>(0);
        builder.AddComponentParameter(1, "Format", "C");
        builder.AddComponentParameter(2, "Placeholder", Loc.GetDialogsItemDiscountPriceWithDiscount());
        builder.AddComponentParameter(3, "MinValue", (decimal?)0M);
        // The nameof string tells Recalculate which field the user edited, and so which two fields
        // it must derive.
        builder.AddComponentParameter(4, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, () => Recalculate(nameof(Model.PriceWithDiscount))));
        builder.AddComponentParameter(5, "Value", Model.PriceWithDiscount);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Model.PriceWithDiscount = value));
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\r\n");

        builder.OpenComponent<SNumericKeyPadInput>(8);
        builder.AddComponentParameter(9, "Format", "C");
        builder.AddComponentParameter(10, "Placeholder", Loc.GetDialogsItemDiscountDiscountInEur(Currency));
        builder.AddComponentParameter(11, "MinValue", (decimal?)0M);
        builder.AddComponentParameter(12, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, () => Recalculate(nameof(Model.Discount))));
        builder.AddComponentParameter(13, "Value", Model.Discount);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Model.Discount = value));
        builder.CloseComponent();
        builder.AddMarkupContent(15, "\r\n");

        builder.OpenComponent<SNumericKeyPadInput>(16);
        builder.AddComponentParameter(17, "Format", "P");
        builder.AddComponentParameter(18, "Placeholder", Loc.GetDialogsItemDiscountDiscountInPercentage());
        builder.AddComponentParameter(19, "MinValue", (decimal?)0M);
        builder.AddComponentParameter(20, "MaxValue", (decimal?)MaximumPercentage);
        builder.AddComponentParameter(21, "OnValueHasChanged", EventCallback.Factory.Create<decimal?>(this, () => Recalculate(nameof(Model.DiscountInPercentage))));
        builder.AddComponentParameter(22, "Value", Model.DiscountInPercentage);
        builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Model.DiscountInPercentage = value));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Price is copied only here, so a later change to the Price parameter reaches neither the
        // model nor the recalculations.
        Model.Price = Price;

        await Task.CompletedTask;
    }

    public async Task<object?> GetComponentData()
    {
        // Returns the same model instance that the inputs keep editing.
        return await Task.FromResult<ItemDiscountModel>(Model);
    }

    /// <summary>
    /// Derives the two other fields from the edited one, and an unknown name changes nothing.
    /// Example with Price 20: a PriceWithDiscount of 15 gives Discount 5 and a percentage of 0.25.
    /// A percentage of 0.1 gives Discount 2 and PriceWithDiscount 18.
    /// </summary>
    private async Task Recalculate(string field)
    {
        switch (field)
        {
            case nameof(Model.PriceWithDiscount):
                // A null Price or a null edited field clears Discount instead of throwing.
                Model.Discount = (Model.Price != null && Model.PriceWithDiscount != null) ? Model.Price.Value - Model.PriceWithDiscount.Value : null;
                // Nullable decimal division gives null if either side is null. A Price of 0 leaves
                // the percentage null.
                Model.DiscountInPercentage = Model.Price != 0 ? Model.Discount / Model.Price : null;
                break;
            case nameof(Model.Discount):
                Model.PriceWithDiscount = (Model.Price != null && Model.Discount != null) ? Model.Price.Value - Model.Discount.Value : null;
                Model.DiscountInPercentage = Model.Price != 0 ? Model.Discount / Model.Price : null;
                break;
            case nameof(Model.DiscountInPercentage):
                // There is no division here, so a Price of 0 yields Discount 0 and
                // PriceWithDiscount 0 instead of null.
                Model.Discount = (Model.Price != null && Model.DiscountInPercentage != null) ? Model.Price.Value * Model.DiscountInPercentage.Value : null;
                Model.PriceWithDiscount = (Model.Price != null && Model.Discount != null) ? Model.Price.Value - Model.Discount.Value : null;
                break;
            default:
                break;
        }

        await Task.CompletedTask;
    }
}
