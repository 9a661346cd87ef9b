/*
 * Blazor sets the injected services when it creates the component and fills the cascaded provider
 * before OnInitialized, so derived pages can use all three from OnInitialized onward.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using miteRen.Common.UI.Services.Dialog;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components
{
    /// <summary>
    /// Base for pages: exposes the cascaded AppContextProvider and re-exposes the injected dialog
    /// service and navigation manager publicly. AppContextProvider is null when no provider sits
    /// above the component.
    /// </summary>
    public class AppContextBase : ComponentBase
    {
        /// <summary>
        /// Matched by type against an enclosing CascadingValue and set again whenever the parent
        /// passes parameters.
        /// </summary>
        [CascadingParameter]
        public AppContextProvider? AppContextProvider { get; set; }

        #region ==================================== Blazor Components ====================================

        #region Private

        /// <summary>
        /// The null! initializer only quiets nullable warnings, because Blazor sets [Inject]
        /// properties, private ones included, before any lifecycle method runs.
        /// </summary>
        [Inject]
        private ISDialogService _dialogService { get; set; } = null!;

        [Inject]
        private NavigationManager _navigation { get; set; } = null!;

        #endregion

        #region Public

        /// <summary>
        /// Getter-only pass-through, so derived or outside code can read the injected instance but
        /// cannot replace it.
        /// </summary>
        public NavigationManager Navigation => _navigation;

        public ISDialogService DialogService => _dialogService;

        #endregion

        #endregion ==================================== Blazor Components ====================================
    }
}
