/*
 * Renders a clickable card for the invoice's header and footer descriptions, taken from the
 * cascaded view model. Clicking the card opens a dialog hosting DescriptionDialogContent,
 * prefilled with the current texts. A returned InvoiceAdditionalDataModel is handed to the view
 * model's UpdateInvoiceHeaderFooterDescription. A close icon appears only while at least one
 * description is non-empty, and it sends a freshly constructed model through the same update call.
 * No null checks are made on ViewModel or ViewModel.Document, so both must be set before the card
 * renders or is clicked.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Shared.Components.Description;

public class DescriptionCard : ComponentBase
{
    /// <summary>
    /// Nullable in its declaration, yet every builder and handler here dereferences
    /// ViewModel.Document directly, so an ancestor must cascade a populated instance.
    /// </summary>
    [CascadingParameter] public RegisterInvoiceViewModel? ViewModel { get; set; }


    [Inject] private FlexibleDialogService DialogService { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Emitted as markup after the card. The last rule keeps the card's background white and its
    /// cursor default while the close icon inside it is hovered, so the two hover effects don't
    /// overlap.
    /// </summary>
    private const string DescriptionCardStyle = """
        <style>
            .description-card-content {
                min-width: 0;
                overflow: hidden;
                flex: 1 1 85% !important;
            }

            .description-card-text {
                display: block;
                flex: 1 1 auto;
                min-width: 0;
                max-width: 100%;
                overflow: hidden;
                text-overflow: ellipsis;
                white-space: nowrap;
            }

            .description-close-icon {
                cursor: pointer;
            }

            .description-close-icon:hover {
                cursor: pointer;
                background-color: #f5f5f5;
            }

            .s-card-list .s-card.s-card-title-button.description-card-content:has(.description-close-icon:hover) {
                background-color: white;
                cursor: default;
            }
        </style>
        """;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SCard>(0);
        builder.AddComponentParameter(1, "Content1Class", "scard-icon");
        builder.AddComponentParameter(2, "Content2Class", "content2-left description-card-content");
        // A click anywhere on the card opens the edit dialog; the delete icon suppresses this
        // itself.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create(this, OnClicked));
        builder.AddComponentParameter(4, "Content1", (RenderFragment)(content =>
        {
            content.AddMarkupContent(0, "<div style=\"width: 24px; height: 24px; text-align: center;\"><img src=\"_content/miteRen.Common.UI/ico/document-blue.svg\"></div>");
        }));
        builder.AddComponentParameter(5, "Content2", (RenderFragment)BuildDescriptionText);
        builder.AddComponentParameter(6, "Content3", (RenderFragment)BuildDeleteIcon);
        builder.CloseComponent();
        builder.AddMarkupContent(7, DescriptionCardStyle);
    }

    /// <summary>
    /// Shows one line of text at most, and the header takes priority. With header "A" and footer
    /// "B", only "A" is shown; the footer is shown only when the header is null or empty.
    /// </summary>
    private void BuildDescriptionText(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(ViewModel.Document.HeaderDescription))
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "description-card-text");
            builder.AddContent(2, ViewModel.Document.HeaderDescription);
            builder.CloseElement();
            return;
        }

        if (!string.IsNullOrEmpty(ViewModel.Document.FooterDescription))
        {
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "description-card-text");
            builder.AddContent(5, ViewModel.Document.FooterDescription);
            builder.CloseElement();
            return;
        }

        // Reached only when both descriptions are empty: a plus icon with the localized add
        // prompt.
        builder.AddMarkupContent(6, "<img class=\"card-action-icon\" src=\"_content/miteRen.Common.UI/ico/plus.svg\">");
        builder.OpenElement(7, "span");
        builder.AddContent(8, Loc.GetInvoicesAddDescription());
        builder.CloseElement();
    }

    /// <summary>
    /// Uses the same emptiness test as BuildDescriptionText, so the icon is present exactly when
    /// description text is shown.
    /// </summary>
    private void BuildDeleteIcon(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(ViewModel.Document.HeaderDescription) ||
            !string.IsNullOrEmpty(ViewModel.Document.FooterDescription))
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", "description-close-icon");
            builder.AddAttribute(2, "src", "_content/miteRen.Common.UI/ico/close-gray.svg");
            // Stops the click from bubbling to the card's OnClick; without it, deleting would also
            // open the dialog.
            builder.AddEventStopPropagationAttribute(3, "onclick", true);
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClicked));
            builder.CloseElement();
        }
    }

    private async Task OnClicked()
    {
        // The dialog gets a new model with copied strings, so edits made in it leave Document
        // untouched until the update call below.
        var result = await DialogService.Show<DescriptionDialogContent>(p =>
            {
                p.Add("ViewModel", new InvoiceAdditionalDataModel
                {
                    IsReadOnly = false,
                    HeaderDescription = ViewModel.Document.HeaderDescription,
                    FooterDescription = ViewModel.Document.FooterDescription
                });
            },
            opt =>
            {
                opt.Title = Loc.GetInvoicesAddDescription() ;
                opt.AddSaveButton();
                opt.AddCancelButton();
            });

        // A null result, or Data of any other type, leaves the document unchanged.
        var data = result?.Data as InvoiceAdditionalDataModel;
        if (data != null)
        {
            await ViewModel.UpdateInvoiceHeaderFooterDescription(data);
        }
    }

    private async Task OnDeleteClicked()
    {
        // Passes a model with only its default property values, not the current texts.
        await ViewModel.UpdateInvoiceHeaderFooterDescription(new InvoiceAdditionalDataModel());
    }
}
