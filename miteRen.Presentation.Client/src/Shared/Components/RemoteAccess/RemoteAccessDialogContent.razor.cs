/*
 * Code-behind for a dialog body whose only logic is an injected client localizer.
 */
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.RemoteAccess;
public partial class RemoteAccessDialogContent : ComponentBase
{
    [Inject] private ClientLocalizer Loc { get; set; }
}
