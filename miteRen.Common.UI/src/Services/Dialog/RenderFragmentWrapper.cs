/*
 * Hosts one render fragment as dialog content: on the first parameter pass with a cascaded dialog
 * host, it creates parameters and options, lets the caller's setup delegates fill them and hands
 * them to the host. The fragment is rendered inside a cascading FlexibleDialogContext, whose
 * UpdateOptions hook lets content replace options later.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;


namespace miteRen.Common.UI.Services.Dialog;

/// <summary>
/// Wrappes a single render fragment for use as a dialog content.
/// </summary>
public class RenderFragmentWrapper : ComponentBase
{
    /// <summary>
    /// Makes setup run once, since OnParametersSet runs again whenever the parent re-renders.
    /// </summary>
    private bool _initialized;

    [Parameter]
    public RenderFragment? Content { get; set; }

    [Parameter]
    public Action<SDialogParameters> ParametersSetup { get; set; }

    [Parameter]
    public Action<SDialogOptions> OptionsSetup { get; set; }

    [Parameter]
    public FlexibleDialogContext Context { get; set; }

    [Inject]
    private CommonLocalizer Loc { get; set; }

    [CascadingParameter]
    public SFlexibleDialog DialogHost { get; set; }

    public SDialogParameters Parameters { get; set; }
    public SDialogOptions Options { get; set; }

    protected override void OnParametersSet()
    {
        // Without a host the flag stays false, so setup is retried on the next parameter pass.
        if (_initialized || DialogHost == null) return;

        _initialized = true;

        Parameters = new SDialogParameters();
        Options = new SDialogOptions(Loc);

        ParametersSetup?.Invoke(Parameters);
        OptionsSetup?.Invoke(Options);

        DialogHost.SetParametersAndOptions(Parameters, Options, Context);

        if (Context != null)
        {
            // InvokeAsync moves the update onto the renderer's synchronization context; Parameters
            // are kept and only Options replaced.
            Context.UpdateOptions = opts =>
            {
                InvokeAsync(() =>
                {
                    Options = opts;
                    DialogHost.SetParametersAndOptions(Parameters, Options, Context);
                    StateHasChanged();
                });
            };
        }
    }
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Expose the wrapper's FlexibleDialogContext as a cascading value.
        builder.OpenComponent<CascadingValue<FlexibleDialogContext>>(0);
        builder.AddAttribute(1, nameof(CascadingValue<FlexibleDialogContext>.Value), Context);
        builder.AddAttribute(2, nameof(CascadingValue<FlexibleDialogContext>.ChildContent), Content);
        builder.CloseComponent();
    }
}
