/*
 * Renders a grid of buttons for picking either one item or one legal person. It makes one white
 * button per entry in Items, then one per entry in LegalPersons, all inside a single two-column
 * grid. Clicking a button raises OnItemClicked or OnLegalPersonClicked with the entry behind that
 * button, and the component keeps no selection state of its own. Each button shows a localized
 * label plus fields of its entry, each wrapped in a span by AddText, and the CSS block is emitted
 * as raw markup after the grid on every render.
 */
using System.Collections.Generic;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using miteRen.Common.DTOs;
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class ItemOrLegalPersonSelectionDialogContent : ComponentBase
    {
        /// <summary>
        /// The grid class lays the buttons out two per row with 10px gaps and 48px of top padding.
        /// The other classes stack each button's lines in a centered column.
        /// </summary>
        private const string Styles = @"<style>
    .item-legalperson-selector {
        display: grid;
        grid-template-columns: repeat(2, 1fr);
        gap: 10px;
        height: 100%;
        width: 100%;
        padding-top: 48px;
    }

    .item-legalperson-selector-button {
        flex: 1;
        display: flex;
        align-items: center;
        justify-content: center;
        height: 100%;
    }

    .button-content {
        width: 100%;
        height: 100%;
        display: flex;
        flex-direction: column;
        align-items: center;
        justify-content: center;
        text-align: center;
    }

    .button-content-text {
        width: 100%;
        flex-grow: 1;
        display: flex;
        align-items: center;
        justify-content: center;
    }

    .k-button-text:has(> .button_content) {
        width: 100%;
        font-weight: 500;
    }

    .selector-cancel-button {
        width: 100%;
    }
</style>";

        [Parameter]
        public EventCallback<ItemDto> OnItemClicked { get; set; }

        [Parameter]
        public EventCallback<LegalPersonSearchDto> OnLegalPersonClicked { get; set; }

        [Parameter]
        public EventCallback OnCancelClicked { get; set; }

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Defaults to an empty list, so leaving this parameter unset renders no legal person
        /// buttons.
        /// </summary>
        [Parameter]
        public List<LegalPersonSearchDto> LegalPersons { get; set; } = new List<LegalPersonSearchDto>();

        /// <summary>
        /// Defaults to an empty list, so leaving this parameter unset renders no item buttons.
        /// </summary>
        [Parameter]
        public List<ItemDto> Items { get; set; } = new List<ItemDto>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "item-legalperson-selector");

            // Items are added first, so in the two-column grid legal persons follow directly after
            // them. For example, 3 items and 2 legal persons give rows of item/item, item/person
            // and person.
            foreach (var item in Items)
            {
                // These sequence numbers identify a position in this code, not a button instance,
                // so every iteration reuses 2 to 19.
                builder.OpenComponent<SWhiteButton>(2);
                builder.AddComponentParameter(3, "Class", "item-legalperson-selector-button");
                // Each iteration gets its own item variable, so each button reports its own entry
                // rather than the last one in the list.
                builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnItemClicked.InvokeAsync(item)));
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(6, "div");
                    content.AddAttribute(7, "class", "button-content");
                    // AddText uses three sequence numbers (8, 9 and 10), which is why the break
                    // starts at 11 and each later text call steps by four.
                    AddText(content, 8, Loc.GetInvoicesItemOrLegalPersonItem());
                    content.AddMarkupContent(11, "<br>");
                    AddText(content, 12, item.IdName);
                    content.AddMarkupContent(15, "<br>");
                    AddText(content, 16, item.Price);
                    // Item buttons have three text lines, and these extra breaks add blank lines
                    // below them.
                    content.AddMarkupContent(19, "<br><br><br>");
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            foreach (var legalPerson in LegalPersons)
            {
                // Starting at 20 keeps this loop's range (20 to 45) apart from the item loop's 2
                // to 19.
                builder.OpenComponent<SWhiteButton>(20);
                builder.AddComponentParameter(21, "Class", "item-legalperson-selector-button");
                builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnLegalPersonClicked.InvokeAsync(legalPerson)));
                builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(24, "div");
                    content.AddAttribute(25, "class", "button-content");
                    AddText(content, 26, Loc.GetInvoicesItemOrLegalPersonLegalPerson());
                    content.AddMarkupContent(29, "<br>");
                    AddText(content, 30, legalPerson.Name);
                    content.AddMarkupContent(33, "<br>");
                    AddText(content, 34, legalPerson.FullAddress);
                    content.AddMarkupContent(37, "<br>");
                    AddText(content, 38, legalPerson.FullPostalCode);
                    content.AddMarkupContent(41, "<br>");
                    AddText(content, 42, legalPerson.VatNumber);
                    content.AddMarkupContent(45, "<br>");
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
            // Added after the grid div closes, so the style block sits beside the grid rather than
            // inside it as a cell.
            builder.AddMarkupContent(47, Styles);
        }

        /// <summary>
        /// Wraps a value in a span with the growing text class. It uses sequence, sequence + 1 and
        /// sequence + 2, so callers must leave those three numbers free. The value is taken as
        /// object so that a price and text fields can share this helper.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, object text)
        {
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 1, "class", "button-content-text");
            builder.AddContent(sequence + 2, text);
            builder.CloseElement();
        }
    }
}
