/*
 * Renders the invoice total in a card and a grid of payment method buttons beneath it. Each button
 * click builds a one-entry parameter dictionary holding the chosen PaymentMethod and moves the
 * view model to the central panel state. Cash and Card are rendered every time. POS terminal
 * depends on the ShowPOSTerminal parameter. Other depends on the cached payment methods read
 * through the view model.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    using PaymentMethod = miteRen.Common.Enumerations.PaymentMethod;
    public class InvoicePaymentTypeSelection : ComponentBase
    {
        /// <summary>
        /// The grid has two 120px columns. When the button count is odd, the last button spans both
        /// columns and is centred. For example, Cash, Card and POS put POS alone in the middle of
        /// the second row, while four buttons fill two full rows.
        /// </summary>
        private const string Styles = """
            <style>
                .payment-total {
                    font-size: 18px;
                    font-weight: 500;
                }

                .payment-total-right {
                    text-align: right;
                    white-space: nowrap;
                }

                .payment-type-buttons {
                    display: grid;
                    grid-template-columns: repeat(2, 120px);
                    gap: 32px 12px;
                    justify-content: center;
                    margin-top: 24px;
                }

                .payment-type-buttons > .button-container-button:last-child:nth-child(odd),
                .payment-type-buttons > .button-container-button-selected:last-child:nth-child(odd) {
                    grid-column: 1 / -1;
                    justify-self: center;
                }
            </style>
            """;

        /// <summary>
        /// Read by the total card, by ShowOther and by the click handler.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel? ViewModel { get; set; }

        /// <summary>
        /// Adds the POS terminal button as the third button when true.
        /// </summary>
        [Parameter]
        public bool ShowPOSTerminal { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// True only when the cache service exists and at least one cached method has a Type
        /// greater than PaymentMethodType.Card in the enum's ordering. A null service gives null,
        /// which "== true" turns into false.
        /// </summary>
        public bool ShowOther => ViewModel.CodeTableCacheService?.PaymentMethods.Any(f => f.Type > PaymentMethodType.Card) == true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment cardListContent = cardListBuilder =>
            {
                RenderFragment leftContent = leftBuilder =>
                {
                    leftBuilder.AddContent(6, Loc.GetInvoicesInvoiceForPayment());
                };

                RenderFragment rightContent = rightBuilder =>
                {
                    // A null total shows as 0. The fixed "0.00" format gives two decimals, so 12.5
                    // renders as "12.50" with the current culture's decimal separator. The
                    // currency follows as separate content after a space.
                    rightBuilder.AddContent(8, (ViewModel.Document.TotalAmount ?? 0).ToString("0.00"));
                    rightBuilder.AddContent(9, " ");
                    rightBuilder.AddContent(10, ViewModel.Currency);
                };

                cardListBuilder.OpenComponent<SLeftRightContentCard>(2);
                cardListBuilder.AddComponentParameter(3, "LeftContentClass", "payment-total");
                cardListBuilder.AddComponentParameter(4, "RightContentClass", "payment-total payment-total-right");
                cardListBuilder.AddAttribute(5, "LeftContent", leftContent);
                cardListBuilder.AddAttribute(7, "RightContent", rightContent);
                cardListBuilder.CloseComponent();
            };

            builder.OpenComponent<SCardList>(0);
            builder.AddAttribute(1, "ChildContent", cardListContent);
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\r\n\r\n");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "payment-type-buttons");

            // Each button is non-selectable. The callback is typed for a bool argument, but the
            // lambda ignores it and passes a fixed PaymentMethod.
            builder.OpenComponent<SImageButton>(14);
            builder.AddComponentParameter(15, "Selectable", false);
            builder.AddComponentParameter(16, "ImageUrl", "_content/miteRen.Common.UI/images/cash.svg");
            builder.AddComponentParameter(17, "Text", Loc.GetInvoicesCash());
            builder.AddComponentParameter(18, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, () => OnPaymentMethodClicked(PaymentMethod.Cash)));
            builder.CloseComponent();
            builder.AddMarkupContent(19, "\r\n    ");

            builder.OpenComponent<SImageButton>(20);
            builder.AddComponentParameter(21, "Selectable", false);
            builder.AddComponentParameter(22, "ImageUrl", "_content/miteRen.Common.UI/images/card.svg");
            builder.AddComponentParameter(23, "Text", Loc.GetInvoicesCard());
            builder.AddComponentParameter(24, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, () => OnPaymentMethodClicked(PaymentMethod.Card)));
            builder.CloseComponent();

            if (ShowPOSTerminal)
            {
                builder.OpenComponent<SImageButton>(25);
                builder.AddComponentParameter(26, "Selectable", false);
                builder.AddComponentParameter(27, "ImageUrl", "_content/miteRen.Common.UI/images/pos.svg");
                builder.AddComponentParameter(28, "Text", Loc.GetInvoicesPosTerminal());
                builder.AddComponentParameter(29, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, () => OnPaymentMethodClicked(PaymentMethod.PosTerminal)));
                builder.CloseComponent();
            }

            // Renders last, so with the POS terminal button also shown this is the fourth button.
            if (ShowOther)
            {
                builder.OpenComponent<SImageButton>(30);
                builder.AddComponentParameter(31, "Selectable", false);
                builder.AddComponentParameter(32, "ImageUrl", "_content/miteRen.Common.UI/images/other.svg");
                builder.AddComponentParameter(33, "Text", Loc.GetInvoicesOther());
                builder.AddComponentParameter(34, "OnButtonClicked", EventCallback.Factory.Create<bool>(this, () => OnPaymentMethodClicked(PaymentMethod.Other)));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n\r\n\r\n");
            builder.AddMarkupContent(36, Styles);
        }

        /// <summary>
        /// Builds a fresh dictionary on each click, so no parameters from earlier clicks carry
        /// over.
        /// </summary>
        private Task OnPaymentMethodClicked(PaymentMethod paymentMethod)
        {
            var invoiceStateParameters = new Dictionary<string, object>
            {
                { "PaymentMethod", paymentMethod }
            };

            // Returns GoToState's task directly, so the EventCallback awaits the state change.
            return ViewModel.GoToState(RegisterPortraitState.CentralPanelContent, true, invoiceStateParameters);
        }
    }
}
