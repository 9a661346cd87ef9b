/*
 * Injects the localizer that the new-state dialog uses for its displayed text.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishNewStateDialogContent
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
}
