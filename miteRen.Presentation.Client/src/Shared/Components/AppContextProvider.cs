/*
 * Wraps its child content in a CascadingValue that carries the provider itself, so descendant
 * components can receive the injected app context and culture manager through a cascading
 * parameter of this type. RefreshPage re-renders the provider and its subtree; MainLayout calls it
 * after switching culture so localized text is rebuilt.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components
{
    public class AppContextProvider : ComponentBase
    {
        #region ==================================== Blazor Components ====================================

        #region Parameters

        [Parameter]
        public RenderFragment ChildContent { get; set; } = null!;

        #endregion

        #region Private Properties

        [Inject]
        private ICultureManager cultureManager { get; set; } = null!;

        [Inject]
        private IPosAppContext appContext { get; set; } = null!;

        #endregion

        #region Public Properties

        public IPosAppContext Context { get => appContext; }

        public ICultureManager CultureManager { get => cultureManager; }

        #endregion

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<AppContextProvider>>(0);
            // Cascades this component rather than the context alone, so consumers get both
            // services and RefreshPage.
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(3, ChildContent);
            }));
            builder.CloseComponent();
        }

        #endregion ==================================== Blazor Components ====================================

        #region ==================================== Public Methods ====================================

        public Task RefreshPage()
        {
            // InvokeAsync lets callers outside the renderer's dispatcher trigger the re-render.
            return InvokeAsync(StateHasChanged);
        }

        #endregion ==================================== Public Methods ====================================
    }
}
