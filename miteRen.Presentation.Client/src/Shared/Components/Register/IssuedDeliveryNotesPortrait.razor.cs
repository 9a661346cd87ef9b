/*
 * Code-behind that only injects the client localizer for the component's markup.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Layout;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class IssuedDeliveryNotesPortrait : ComponentBase
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
}
