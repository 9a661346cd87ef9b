/*
 * Runs a multi-step wizard. Child SWizardStep components register themselves, and the wizard keeps
 * the ordered step list, which steps count as completed, and an active index taken from
 * CurrentStep. Back and Next move that index and report it through CurrentStepChanged, while Next
 * on the last step raises Completed instead. Steps call back in when they register, unregister or
 * change, and RequestRender merges those calls into one queued re-render.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class SWizard : ComponentBase, IDisposable
{
    /// <summary>
    /// Filled from steps before CurrentStep and from each successful Next; going back does not
    /// clear it, and only unregistering removes a step.
    /// </summary>
    private readonly HashSet<SWizardStep> _completedSteps = [];

    private readonly List<SWizardStep> _steps = [];

    private readonly string _titleId = $"s-wizard-title-{Guid.NewGuid():N}";

    private bool _disposed;

    /// <summary>
    /// True while a re-render is queued, so repeated requests before it runs merge into one.
    /// </summary>
    private bool _renderPending;

    public void Dispose()
    {
        _disposed = true;
    }

    [Parameter]
    [EditorRequired]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    public int CurrentStep { get; set; }

    [Parameter]
    public EventCallback<int> CurrentStepChanged { get; set; }

    [Parameter]
    public EventCallback Completed { get; set; }

    [Parameter]
    public bool BackEnabled { get; set; } = true;

    [Parameter]
    public bool NextEnabled { get; set; } = true;

    [Parameter]
    public string BackText { get; set; }

    [Parameter]
    public string NextText { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string Style { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    [Inject]
    private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Loc { get; set; }

    /// <summary>
    /// Keeps CurrentStep inside the registered range, e.g. CurrentStep 5 with 3 steps gives index
    /// 2.
    /// </summary>
    private int ActiveStepIndex => Math.Clamp(CurrentStep, 0, _steps.Count - 1);

    private SWizardStep ActiveStep => _steps[ActiveStepIndex];

    private IReadOnlyList<SWizardStep> ProgressSteps => _steps.Where(step => step.ShowInProgress).ToList();

    /// <summary>
    /// Position of the active step among the shown progress steps, e.g. steps [shown, hidden,
    /// shown] with index 2 gives 2.
    /// </summary>
    private int ActiveStepNumber => _steps
        .Take(ActiveStepIndex + 1)
        .Count(step => step.ShowInProgress);

    private string BackButtonText => BackText ?? Loc.GetButtonsbtnBack();

    private string NextButtonText => NextText ?? Loc.GetButtonsbtnNext();

    private string RootClass => string.IsNullOrWhiteSpace(Class)
        ? "s-wizard"
        : $"s-wizard {Class}";

    private bool CanGoBack => BackEnabled && ActiveStepIndex > 0;

    private bool CanGoNext => NextEnabled && ActiveStep.NextEnabled;

    protected override void OnParametersSet()
    {
        // Each registered step before CurrentStep counts as done, so setting the parameter ahead
        // marks the earlier steps complete.
        for (var i = 0; i < Math.Min(CurrentStep, _steps.Count); i++)
        {
            _completedSteps.Add(_steps[i]);
        }
    }

    internal void RegisterStep(SWizardStep step)
    {
        if (_steps.Contains(step))
        {
            return;
        }

        _steps.Add(step);
        // A step registered at an index below CurrentStep starts completed, e.g. CurrentStep 2
        // marks the first two steps.
        if (_steps.Count - 1 < CurrentStep)
        {
            _completedSteps.Add(step);
        }

        RequestRender();
    }

    internal void UnregisterStep(SWizardStep step)
    {
        if (!_steps.Remove(step))
        {
            return;
        }

        _completedSteps.Remove(step);
        RequestRender();
    }

    internal void StepUpdated()
    {
        RequestRender();
    }

    private Task GoBackAsync()
    {
        return CanGoBack ? SetCurrentStepAsync(ActiveStepIndex - 1) : Task.CompletedTask;
    }

    private Task GoNextAsync()
    {
        if (!CanGoNext)
        {
            return Task.CompletedTask;
        }

        // The active step is marked completed before moving on, and also on the last step, where
        // only Completed is raised.
        _completedSteps.Add(ActiveStep);
        return ActiveStepIndex == _steps.Count - 1
            ? Completed.InvokeAsync()
            : SetCurrentStepAsync(ActiveStepIndex + 1);
    }

    private Task SetCurrentStepAsync(int step)
    {
        // The local value is set first, so the wizard shows the new step even when the parent does
        // not handle CurrentStepChanged.
        CurrentStep = step;
        return CurrentStepChanged.InvokeAsync(step);
    }

    private static string GetProgressStepClass(bool isActive, bool isComplete)
    {
        return isActive || isComplete
            ? "s-wizard__progress-step s-wizard__progress-step--primary"
            : "s-wizard__progress-step";
    }

    private void RequestRender()
    {
        if (_disposed || _renderPending)
        {
            return;
        }

        _renderPending = true;
        // Runs through the component's dispatcher. The flag is reset before rendering, and
        // disposal is checked again because the component may be gone by then.
        InvokeAsync(() =>
        {
            _renderPending = false;
            if (!_disposed)
            {
                StateHasChanged();
            }
        });
    }
}
