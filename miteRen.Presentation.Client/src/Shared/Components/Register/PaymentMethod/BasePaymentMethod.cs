/*
 * Abstract base for payment-method input components: holds their shared parameters, the cascaded
 * view model and a per-method payment map, and after the first render calls the derived Focus
 * except on mobile.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Helpers;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public abstract class BasePaymentMethod : ComponentBase
{
    [CascadingParameter]
    public RegisterPaymentMethodsViewModel ViewModel { get; set; }

    [Parameter]
    public decimal MaxValue { get; set; }

    [Parameter]
    public PosInputMode InputMode { get; set; }

    [Parameter]
    public bool BlockInput { get; set; }

    [Parameter]
    public EventCallback<bool> BlockInputChanged { get; set; }

    [Parameter]
    public string InputValue { get; set; } = string.Empty;

    [Parameter]
    public string Currency { get; set; } = "€";

    [Parameter]
    public decimal TotalValue { get; set; }

    [Parameter]
    public int MaxPaymentMethods { get; set; } = int.MaxValue;

    protected Dictionary<PaymentMethodDto, decimal> Payments { get; set; } = new();

    /// <summary>
    /// True while fewer than MaxPaymentMethods entries hold a nonzero amount. Zero entries are
    /// ignored, so with a limit of 2 and payments {A:10, B:0} one more may be entered.
    /// </summary>
    protected bool CanEnterPayment => Payments.Count(f => f.Value != decimal.Zero) < MaxPaymentMethods;

    public abstract Task Focus();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Focus runs at most once, after the first render, and is skipped on mobile.
        if (!firstRender || MobileHelper.IsMobile)
        {
            return;
        }

        await Focus();
    }

    /// <summary>
    /// Renders no markup of its own.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    { }
}
