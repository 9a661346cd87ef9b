/*
 * Renders one bold line of localized taxpayer text built from LegalPersonName, followed by an
 * inline style block that sets the weight for the TaxpayerText class used on that line.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceTaxpayerDialogContent : ComponentBase
{
    private const string Styles = """
        <style>
            .TaxpayerText {
                font-weight: 600;
            }
        </style>
        """;

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Parameter]
    public string LegalPersonName { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", "TaxpayerText");
        builder.AddContent(2, Loc.GetDialogsTaxpayerContent(LegalPersonName));
        builder.CloseElement();

        // The style block is added after the span as raw markup on every render.
        builder.AddMarkupContent(4, Styles);
    }
}
