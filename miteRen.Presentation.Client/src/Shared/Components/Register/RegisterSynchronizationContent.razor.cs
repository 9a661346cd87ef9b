/*
 * Code-behind for a Razor component that shows register synchronization status. Its parent
 * supplies the invoice view model, a read-only error collection and callbacks for the start and
 * continue clicks, and it injects a localizer for its text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model.Register;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterSynchronizationContent : ComponentBase
{
    [Parameter] public RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;
    /// <summary>
    /// Defaults to an empty collection, so the markup can enumerate it without a null check.
    /// </summary>
    [Parameter] public IReadOnlyCollection<ErrorDescription> Errors { get; set; } = [];

    [Parameter] public EventCallback<MouseEventArgs> OnStart { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnContinue { get; set; }

    [Inject] private ClientLocalizer Loc { get; set; }
}
