/*
 * Collects a reason for changing an issued invoice and, optionally, the name of the person
 * changing it, then validates both for the hosting dialog. On initialization the prompt falls back
 * to a localized text, the name is prefilled from the current cashier, and the Tag parameter is
 * copied into the model. The caller reads the model through GetComponentData and checks it with
 * IsValid.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class IssuedInvoiceChangeReasonDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private IRegisterLoginService LoginService { get; set; } = default!;

    [Parameter]
    public string ReasonText { get; set; } = default!;
    [Inject]
    private ClientLocalizer loc { get; set; } = default!;

    private TelerikTextArea ReasonInput { get; set; } = default!;
    private bool ReasonInvalid { get; set; } = false;
    private bool NameInvalid { get; set; } = false;

    [Parameter]
    public string Tag { get; set; } = string.Empty;

    [Parameter]
    public bool IsChangingPersonVisible { get; set; } = true;

    private IssuedInvoiceChangeModel Value { get; set; } = new IssuedInvoiceChangeModel();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Only a null ReasonText is replaced; an empty string given by the parent is kept.
        ReasonText ??= loc.GetInvoicesReasonyMandatoryInvoiceChange();
        var cashier = LoginService.CurrentCashier;
        if (cashier != null)
        {
            Value.Name = cashier.Name;
        }
        Value.Tag = Tag;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender && ReasonInput != null)
        {
            // Waits briefly before focusing, and only on the first render when the text area
            // reference has been set.
            await Task.Delay(200);
            await ReasonInput.FocusAsync();
        }
    }

    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(Value);
    }

    public async Task<bool> IsValid()
    {
        // A reason must not be blank and must have at least five characters, so "abcd" fails and
        // "abcde" passes.
        ReasonInvalid = string.IsNullOrWhiteSpace(Value.Reason) || Value.Reason.Length < 5;
        // When the name field is hidden, NameInvalid keeps its last value, which starts as false.
        if (IsChangingPersonVisible)
        {
            NameInvalid = string.IsNullOrWhiteSpace(Value.Name) || Value.Name.Length < 5;
        }
        await InvokeAsync(StateHasChanged);

        return !ReasonInvalid && !NameInvalid;
    }
}
