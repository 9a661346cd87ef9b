/*
 * Injected services for the finish-filter dialog, supplied by the component framework before
 * OnInitialized runs.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Interfaces;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishFilterDialogContent : IComponentDataProvider
{
    [Inject]
    private IPosAppContext AppContext { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    /// <summary>
    /// OnInitialized uses it for the labels of the date-type options.
    /// </summary>
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

}
