/*
 * Payment-method picker that marks exactly one of cash, card, POS terminal or other as active
 * through four boolean flags. A method passed in at initialization is preselected and reported to
 * the parent through OnPaymentMethodSelected. Each click handler then records the chosen method,
 * switches the flags and raises the same callback. ShowPOSTerminal and ShowOther are the inputs
 * that choose which optional buttons appear.
 */
using miteRen.Common.Enumerations;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod
{
    public partial class PaymentMethodButtonContainer : ComponentBase
    {
        /// <summary>
        /// When this is null, OnInitializedAsync sets no flag and raises no callback, so no button
        /// starts active.
        /// </summary>
        [Parameter]
        public Common.Enumerations.PaymentMethod? PaymentMethod { get; set; }

        [Parameter]
        public EventCallback<Common.Enumerations.PaymentMethod> OnPaymentMethodSelected { get; set; }

        [Parameter]
        public bool ShowPOSTerminal { get; set; }

        [Parameter]
        public bool ShowOther { get; set; }

        /// <summary>
        /// Each handler sets one of these four flags to true and the other three to false, so at
        /// most one is active at a time.
        /// </summary>
        private bool CashState { get; set; }

        private bool CardState { get; set; }

        private bool PosState { get; set; }

        private bool OtherState { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; } = null!;

        /// <summary>
        /// Runs once, so a later change to the PaymentMethod parameter does not update the flags.
        /// For example, a parameter of Card sets CardState and reports Card to the parent.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (this.PaymentMethod == Common.Enumerations.PaymentMethod.Cash)
            {
                CashState = true;
                CardState = false;
                PosState = false;
                OtherState = false;
                // The parent hears about the preselected method just as it would about a click.
                await OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Cash);
            }
            else if (this.PaymentMethod == Common.Enumerations.PaymentMethod.Card)
            {
                CashState = false;
                CardState = true;
                PosState = false;
                OtherState = false;
                await OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Card);
            }
            else if (this.PaymentMethod == Common.Enumerations.PaymentMethod.PosTerminal)
            {
                CashState = false;
                CardState = false;
                PosState = true;
                OtherState = false;
                await OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.PosTerminal);
            }
            else if (this.PaymentMethod == Common.Enumerations.PaymentMethod.Other)
            {
                CashState = false;
                CardState = false;
                PosState = false;
                OtherState = true;
                await OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Other);
            }
        }

        /// <summary>
        /// Stores cash as the current method, makes it the only active flag and returns the
        /// parent's callback task for the caller to await.
        /// </summary>
        public Task OnCashButtonClicked(bool state)
        {
            this.PaymentMethod = Common.Enumerations.PaymentMethod.Cash;

            CashState = true;
            CardState = false;
            PosState = false;
            OtherState = false;

            return OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Cash);
        }

        /// <summary>
        /// Same pattern as cash, with card as the only active flag.
        /// </summary>
        public Task OnCardButtonClicked(bool state)
        {
            this.PaymentMethod = Common.Enumerations.PaymentMethod.Card;

            CashState = false;
            CardState = true;
            PosState = false;
            OtherState = false;

            return OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Card);
        }

        /// <summary>
        /// Same pattern, selecting the POS terminal.
        /// </summary>
        public Task OnPosButtonClicked(bool state)
        {
            this.PaymentMethod = Common.Enumerations.PaymentMethod.PosTerminal;

            CashState = false;
            CardState = false;
            PosState = true;
            OtherState = false;

            return OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.PosTerminal);
        }

        /// <summary>
        /// Same pattern, selecting the other method.
        /// </summary>
        public Task OnOtherButtonClicked(bool state)
        {
            this.PaymentMethod = Common.Enumerations.PaymentMethod.Other;

            CashState = false;
            CardState = false;
            PosState = false;
            OtherState = true;

            return OnPaymentMethodSelected.InvokeAsync(Common.Enumerations.PaymentMethod.Other);
        }
    }
}
