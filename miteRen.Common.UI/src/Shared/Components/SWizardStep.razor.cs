/*
 * A single wizard page that registers with the cascading SWizard on initialization and unregisters
 * on disposal. It keeps copies of the parameters it last saw and notifies the wizard only when one
 * of them changes, so the wizard's navigation and progress re-render without reacting to every
 * parameter pass.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class SWizardStep : ComponentBase, IDisposable
{
    private bool _lastCompleted;
    /// <summary>
    /// Start at the parameter defaults, but _lastTitle starts null while Title defaults to empty,
    /// so the first parameter pass always notifies the wizard.
    /// </summary>
    private bool _lastNextEnabled = true;
    private bool _lastShowInProgress = true;
    private bool _lastShowTitle = true;

    private string _lastTitle;

    /// <summary>
    /// Set only after registration succeeds, so Dispose unregisters only a step the wizard holds.
    /// </summary>
    private bool _registered;

    public void Dispose()
    {
        if (_registered)
        {
            Wizard?.UnregisterStep(this);
        }
    }

    [CascadingParameter]
    private SWizard Wizard { get; set; }

    [Parameter]
    [EditorRequired]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public bool NextEnabled { get; set; } = true;

    [Parameter]
    public bool ShowInProgress { get; set; } = true;

    [Parameter]
    public bool ShowTitle { get; set; } = true;

    [Parameter]
    [EditorRequired]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    public bool Completed { get; set; }

    protected override void OnInitialized()
    {
        if (Wizard is null)
        {
            throw new InvalidOperationException("SWizardStep must be placed inside an SWizard.");
        }

        Wizard.RegisterStep(this);
        _registered = true;
    }

    protected override void OnParametersSet()
    {
        if (!_registered)
        {
            return;
        }

        if (_lastTitle != Title
            || _lastCompleted != Completed
            || _lastNextEnabled != NextEnabled
            || _lastShowInProgress != ShowInProgress
            || _lastShowTitle != ShowTitle)
        {
            _lastTitle = Title;
            _lastCompleted = Completed;
            _lastNextEnabled = NextEnabled;
            _lastShowInProgress = ShowInProgress;
            _lastShowTitle = ShowTitle;
            Wizard?.StepUpdated();
        }
    }
}
