/*
 * Renders an empty div whose background colour marks the document. It is grey when voided,
 * whatever the type, and otherwise one colour for invoices and another for credit notes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DocumentIndicator : ComponentBase
{
    [Parameter]
    public DocumentType DocumentType { get; set; }

    [Parameter]
    public bool Voided { get; set; }

    private string BannerColor { get; set; } = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "document-indicator");
        // BannerColor stays empty for other document types, which leaves the declaration without a
        // value, so no background colour applies.
        builder.AddAttribute(2, "style", "background-color: " + BannerColor);
        builder.CloseElement();
    }

    /// <summary>
    /// The colour is worked out each time parameters are set, so later changes to DocumentType or Voided
    /// recolour the strip.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Voided)
        {
            BannerColor = "#A4A6A7";
            return;
        }

        // Reset first so a component that was voided, or held another type, does not keep its old
        // colour when the new type has no case.
        BannerColor = "";
        switch (DocumentType)
        {
            case DocumentType.Invoice:
                BannerColor = "#0567A8";
                break;
            case DocumentType.CreditNote:
                BannerColor = "#ED964E";
                break;
        }
    }
}
