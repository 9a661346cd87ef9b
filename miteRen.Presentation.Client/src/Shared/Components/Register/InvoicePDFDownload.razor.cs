/*
 * Renders a dialog body that is a single paragraph of localized text about downloading the file,
 * and takes the invoice and an A4 flag as parameters.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document.Invoice;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class InvoicePDFDownloadDialogContent : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "p");
        // The MarkupString cast inserts the localized text as raw HTML instead of HTML-encoding
        // it.
        __builder.AddContent(1, (MarkupString)Loc.GetExceptionPrintDownloadFile());
        __builder.CloseElement();
    }
    [Parameter]
    [EditorRequired]
    public InvoiceDto Invoice { get; set; } = default!;
    [Parameter]
    public bool A4 { get; set; }
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
}
