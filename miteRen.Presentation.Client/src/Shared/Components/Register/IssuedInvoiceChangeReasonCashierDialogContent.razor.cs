/*
 * Code-behind that only injects the register login service and the client localizer, making both
 * available to the component's markup.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class IssuedInvoiceChangeReasonCashierDialogContent : ComponentBase
{
    [Inject]
    private IRegisterLoginService LoginService { get; set; } = default!;
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
}
