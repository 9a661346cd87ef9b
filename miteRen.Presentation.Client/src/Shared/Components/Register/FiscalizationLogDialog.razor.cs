using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Presentation.Client.Shared.Components.Register;

/// <summary>
/// Content for the refiscalize dialog showing the count of unfiscalized receipts.
/// </summary>
public class RefiscalizeDialogContent : ComponentBase
{
  [Parameter]
  public int UnfiscalizedCount { get; set; }

  [Inject]
  private ClientLocalizer Loc { get; set; } = null!;

  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    // The localized message is rendered as raw markup, so any HTML in the translation is kept
    // rather than escaped.
    builder.AddContent(0, new MarkupString(Loc.GetDialogsRefiscalizeMessage(UnfiscalizedCount)));
  }
}
