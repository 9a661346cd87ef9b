/*
 * Holds the state behind an error dialog. The caller passes Message and StackTrace, the title
 * comes from localized text, and the stack trace starts hidden until ShowStackTrace is called.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Localization;

namespace miteRen.Common.UI.Shared.Components;

public partial class SErrorBoundaryDialogContent
{
    [Inject] private CommonLocalizer Loc { get; set; } = default!;

    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public string Message { get; set; } = string.Empty;
    [Parameter] public string StackTrace { get; set; } = string.Empty;
    private bool StackTraceVisible { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        StackTraceVisible = false;
        // Overwrites any Title passed in before first render with the localized error text.
        Title = Loc.GetCommonTextError();
    }

    private void ShowStackTrace()
    {
        // Each call flips visibility, so one control both shows and hides the trace.
        StackTraceVisible = !StackTraceVisible;
    }
}
