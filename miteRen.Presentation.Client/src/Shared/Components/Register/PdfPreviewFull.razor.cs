/*
 * Shows a PDF preview that fills its container, with a portrait toolbar below it for download,
 * optional email and print actions. The viewer's own toolbar is turned off, so these actions reach
 * the parent only through the callbacks passed in. Each time parameters are set, the toolbar's
 * buttons are rebuilt from the current callbacks and ShowEmail flag. Inline styles size the
 * preview and restyle the viewer.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Shared.Components;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Shared.Components.Toolbar;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class PdfPreviewPortrait : ComponentBase
{
  [Parameter, EditorRequired]
  public byte[] PdfData { get; set; } = [];

  [Inject]
  private ClientLocalizer Loc { get; set; } = null!;
  /// <summary>
  /// One model instance is kept for the component's lifetime, and the toolbar is rendered against
  /// it while OnParametersSet replaces its button list.
  /// </summary>
  private ToolbarModel ToolbarModel { get; set; } = new();

  [Parameter]
  public EventCallback OnDownload { get; set; }
  [Parameter]
  public bool ShowEmail { get; set; }
  [Parameter]
  public EventCallback OnSendEmail { get; set; }
  [Parameter]
  public EventCallback OnPrint { get; set; }

  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "class", "pdf-preview-portrait");
    // The viewer fills the preview div at fixed zoom 1.0.
    builder.OpenComponent<ReportPdfViewer>(2);
    builder.AddComponentParameter(3, "PdfData", PdfData);
    builder.AddComponentParameter(4, "Width", "100%");
    builder.AddComponentParameter(5, "Height", "100%");
    builder.AddComponentParameter(6, "Zoom", 1.0m);
    builder.AddComponentParameter(7, "ShowToolbar", false);
    builder.CloseComponent();
    builder.CloseElement();
    // Rendered as a sibling after the preview div, so it sits below the PDF rather than inside the
    // viewer.
    builder.OpenComponent<SPortraitToolbar>(9);
    builder.AddComponentParameter(10, "Model", ToolbarModel);
    builder.CloseComponent();
    // The preview height subtracts a fixed 68px from its container so the toolbar below still
    // fits.
    builder.AddMarkupContent(12, """
      <style>
          .portrait-layout .portrait-content > .mainContainer:has(.pdf-preview-portrait) {
              height: 100%;
          }

          .pdf-preview-portrait {
              width: 100%;
              height: calc(100% - 68px);
          }

          .pdf-preview-portrait .k-pdf-viewer {
              border: 0;
          }

          .pdf-preview-portrait .k-pdf-viewer .k-toolbar {
              display: none;
          }

          .pdf-preview-portrait .k-loader-primary {
              color: #0072BC !important;
          }

          .portrait-toolbar .toolbar-btn.pdf-preview-toolbar-button .toolbar-btn-icon,
          .portrait-toolbar .toolbar-btn.pdf-preview-toolbar-button .toolbar-btn-text {
              color: #023444 !important;
          }

          .k-pdf-viewer-pages .k-page {
              margin-block: unset !important;
          }
      </style>
      """);
  }

  protected override void OnParametersSet()
  {
    base.OnParametersSet();

    // Clearing first stops buttons from piling up, since this runs again on every parameter
    // update.
    ToolbarModel.ButtonModels.Clear();
    ToolbarModel.ButtonModels.Add(new ToolbarButtonModel
    {
      Class = "pdf-preview-toolbar-button",
      IconPath = "_content/miteRen.Common.UI/ico/download.svg",
      Text = () => Loc.GetExceptionPrintDownloadFileButton(),
      OnClick = OnDownload
    });

    // Button order is always download, email, print; with ShowEmail false the toolbar holds only
    // two buttons.
    if (ShowEmail)
    {
      ToolbarModel.ButtonModels.Add(new ToolbarButtonModel
      {
        Class = "pdf-preview-toolbar-button",
        IconPath = "_content/miteRen.Common.UI/ico/mail.svg",
        Text = () => Loc.GetEmailSendEmail(),
        OnClick = OnSendEmail
      });
    }

    ToolbarModel.ButtonModels.Add(new ToolbarButtonModel
    {
      Class = "pdf-preview-toolbar-button",
      IconPath = "_content/miteRen.Common.UI/ico/print.svg",
      Text = () => Loc.GetReportsPrint(),
      OnClick = OnPrint
    });
  }
}
