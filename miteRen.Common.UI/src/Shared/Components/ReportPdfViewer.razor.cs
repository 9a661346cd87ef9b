/*
 * Shows PDF bytes in a viewer and hands email, download and print actions to the parent through
 * callbacks. The same bytes are exposed through IComponentDataProvider so other code can fetch the
 * component's data.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class ReportPdfViewer : ComponentBase, IComponentDataProvider
{
    #region Injects

    [Inject]
    private IJSRuntime JS { get; set; }
    [Inject]
    private ISDialogService DialogService { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public byte[] PdfData { get; set; }
    [Parameter]
    public EventCallback<ReportPdfViewer> EmailCallback { get; set; }
    [Parameter]
    public EventCallback DownloadCallback { get; set; }
    [Parameter]
    public EventCallback PrintCallback { get; set; }

    [Parameter]
    public bool ShowToolbar { get; set; } = true;

    [Parameter]
    public string Height { get; set; } = "100%";
    [Parameter]
    public string Width { get; set; } = "500px";

    [Parameter]
    public decimal Zoom { get; set; } = 1.25M;

    [Parameter]
    public PaperType PaperType { get; set; } = PaperType.A4;
    [Parameter]
    public bool PrintEnabled { get; set; }

    #endregion

    #region Lifecycle Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Roll paper overrides Width and Zoom at initialization, so 500px and 1.25 become 50vw and
        // 1.0.
        if (PaperType == PaperType.ROLLPAPER)
        {
            Width = "50vw";
            Zoom = 1.0M;
        }
    }

    #endregion

    #region Actions

    public async Task<object?> GetComponentData()
    {
        // Returns the raw PDF bytes, which are null if PdfData was never set, wrapped in an
        // already completed task.
        return await Task.FromResult(PdfData);
    }
    public TelerikNotification? Notification { get; set; }
    public Task SendEmail(MouseEventArgs args)
    {
        // The component passes itself, so the handler can read its data or use its Notification.
        return EmailCallback.InvokeAsync(this);
    }
    public Task OnDownload(PdfViewerDownloadEventArgs args)
    {
        // Cancelling stops the viewer's built-in download, so saving is done by the parent's
        // DownloadCallback instead.
        args.IsCancelled = true;

        return DownloadCallback.InvokeAsync();
    }

    Task PrintPdf()
    {
        // Printing is left entirely to the parent, and PrintEnabled is not checked here.
        return PrintCallback.InvokeAsync();
    }

    #endregion
}
