/*
 * Portrait variant that collects only a change reason. It prefills the cashier name and copies the
 * tag into the model at initialization, the same way the landscape dialog does. IsValid checks the
 * reason alone and queues a rerender.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class IssuedInvoiceChangeReasonDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private IRegisterLoginService LoginService { get; set; } = default!;
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    [Parameter]
    public string ReasonText { get; set; } = default!;

    private bool ReasonInvalid { get; set; } = false;

    [Parameter]
    public string Tag { get; set; } = string.Empty;

    private IssuedInvoiceChangeModel Value { get; set; } = new IssuedInvoiceChangeModel();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Only a null ReasonText falls back to the localized prompt.
        ReasonText ??= Loc.GetInvoicesReasonyMandatoryInvoiceChange();
        var cashier = LoginService.CurrentCashier;
        if (cashier != null)
        {
            Value.Name = cashier.Name;
        }
        Value.Tag = Tag;
    }

    public Task<object> GetComponentData()
    {
        return Task.FromResult((object)Value);
    }

    public async Task<bool> IsValid()
    {
        // The reason must not be blank and must be at least five characters long, so "abcd" is
        // rejected.
        ReasonInvalid = string.IsNullOrWhiteSpace(Value.Reason) || Value.Reason.Length < 5;
        await InvokeAsync(StateHasChanged);

        return !ReasonInvalid;
    }
}
