/*
 * Declares the services that Blazor injects into the unbooked-invoice grid dialog: the app
 * context, the mediator and the localizer.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Services;
namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishUnbookedGridDialogContent
{
    /// <summary>
    /// Blazor assigns this before the lifecycle methods run, so default! only silences the nullable
    /// warning.
    /// </summary>
    [Inject]
    private IPosAppContext AppContext { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    /// <summary>
    /// Supplies the grid column titles and the to-book label.
    /// </summary>
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

}
