/*
 * Shows one percentage input for an item discount, kept between minValue and maxValue, inside a
 * dialog that supplies an SDialogInstance as a cascading value. The initial DiscountPercentage is
 * copied into an ItemDiscountModel, the input binds to its DiscountInPercentage, and a host reads
 * that model through GetComponentData. IsValid sets HasError and forces a render so the error span
 * appears or clears. Pressing Enter submits the dialog directly when the value is in range.
 */
#pragma warning disable RZ10012 // Found markup element with unexpected name
#pragma warning restore RZ10012 // Found markup element with unexpected name

using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class ItemDiscountPercentDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [CascadingParameter]
    public SDialogInstance DialogInstance { get; set; } = null!;

    [Parameter]
    public decimal? DiscountPercentage { get; set; }

    [Parameter]
    public int NumberOfDecimals { get; set; } = 2;

    /// <summary>
    /// These bounds are shared by the input's MinValue and MaxValue parameters, by IsValid and by
    /// OnEnterKeyDown, so changing them moves every one of those checks.
    /// </summary>
    private decimal minValue = 0.0M;

    private decimal maxValue = 100;

    private SNumericKeyPadInput ctrlRef;

    private bool HasError;

    private ItemDiscountModel Model { get; set; } = new ItemDiscountModel();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<SNumericKeyPadInput>(1);
        builder.AddComponentParameter(2, "Placeholder", Loc.GetDialogsItemDiscountDiscountInPercentage());
        builder.AddComponentParameter(3, "MinValue", (decimal?)minValue);
        builder.AddComponentParameter(4, "MaxValue", (decimal?)maxValue);
        builder.AddComponentParameter(5, "AfterRenderAsync", new Func<bool, Task>(InputAfterRenderAsync));
        builder.AddComponentParameter(6, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnEnterKeyDown));
        builder.AddComponentParameter(7, "DebouceDelay", 0);
        builder.AddComponentParameter(8, "NumberOfDecimals", NumberOfDecimals);
        builder.AddComponentParameter(9, "Value", Model.DiscountInPercentage);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Model.DiscountInPercentage = value));
        builder.AddComponentReferenceCapture(11, value => ctrlRef = (SNumericKeyPadInput)value);
        builder.CloseComponent();

        // The same message covers values that are too low and values that are too high.
        if (HasError)
        {
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "Error");
            builder.AddContent(14, Loc.GetInvoicesDiscountError());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(15, "\r\n\r\n\r\n\r\n");
        builder.AddMarkupContent(16, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    public async Task<bool> IsValid()
    {
        HasError = false;

        // A null percentage compares false against both bounds and so counts as valid.
        if (Model.DiscountInPercentage < minValue || Model.DiscountInPercentage > maxValue)
        {
            HasError = true;
        }

        // Renders again so HasError shows or hides the message without waiting for another event.
        await InvokeAsync(StateHasChanged);

        return await Task.FromResult<bool>(!HasError);
    }

    protected override async Task OnInitializedAsync()
    {
        // The value is copied once, so later changes to DiscountPercentage are not picked up.
        Model.DiscountInPercentage = DiscountPercentage;

        await Task.CompletedTask;
    }

    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult<ItemDiscountModel>(Model);
    }

    protected async Task InputAfterRenderAsync(bool firstRender)
    {
        if (firstRender && ctrlRef is not null)
        {
            await Task.Delay(TimeSpan.FromMilliseconds(10));
            await ctrlRef.FocusAsync();
        }

        await OnAfterRenderAsync(firstRender);
    }

    protected async Task OnEnterKeyDown(object args)
    {
        // The cast requires the input to pass itself as the Enter argument. Any other argument
        // type throws InvalidCastException.
        SNumericKeyPadInput numeric = (SNumericKeyPadInput)args;

        if (DialogInstance != null)
        {
            // A null value counts as 0 and so passes both bound checks. Out-of-range values return
            // silently, without setting HasError or showing a message.
            if (numeric.Value.GetValueOrDefault() < minValue)
            {
                return;
            }

            if (numeric.Value.GetValueOrDefault() > maxValue)
            {
                return;
            }

            // Without a cascaded dialog instance, pressing Enter does nothing.
            await DialogInstance.ExecuteSubmitButton();
        }

        await Task.CompletedTask;
    }
}
