/*
 * Renders the body of a loyalty card dialog and reports back the amount of card balance to use.
 * Editing the card number runs a lookup through the mediator and replaces the bound card with the
 * result, or with an empty card holding just that number. After the first render, the customer
 * search is set from the card's customer id, and then the amount to use defaults to the smaller of
 * the available amount and the total payment. The card, the error state, the amount to use and the
 * reference to the customer search are shared by the render, the lifecycle code and the change
 * handler. GetComponentData hands the current amount to use to whoever asks for it.
 */
#pragma warning disable 1591

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard
{
    /// <summary>
    /// Implements IComponentDataProvider so the host can read the chosen amount through
    /// GetComponentData without knowing this component's fields.
    /// </summary>
    public class LoyalityCardDialogContent : Microsoft.AspNetCore.Components.ComponentBase, miteRen.Common.Interfaces.IComponentDataProvider
    {
        #pragma warning disable 1998
        /// <summary>
        /// Draws either the full card form or, when Error is set, only the error text, followed by
        /// the shared styles in both cases. The integer sequence numbers mark fixed positions for
        /// Blazor's diffing, so each must stay unique and stable when markup is moved or added.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The card number is not bound directly to the card; each change goes through
            // OnCardNumberChanged, which stores the number and also runs the lookup.
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.Controls.SLabelTextBox>(0);
            __builder.AddComponentParameter(1, "Label", (
                Loc.GetInvoicesInvoiceLoyalityCardsCardNumber()
            ));
            __builder.AddComponentParameter(2, "PlaceHolder", (
                Loc.GetGiftCardsDialogNumber()
            ));
            __builder.AddComponentParameter(3, "Value", (
                this.LoyalityCard.CardNumber
            ));
            __builder.AddComponentParameter(4, "ValueChanged", (Microsoft.AspNetCore.Components.EventCallback<System.String>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, 
                OnCardNumberChanged
            )));
            __builder.AddComponentParameter(5, "DebounceDelay", (
                200
            ));
            __builder.AddComponentParameter(6, "ReadOnly", (
                !ViewOnlyMode
            ));
            // This id is the element that OnAfterRenderAsync passes to the selectText script in
            // view-only mode, so renaming it breaks that call.
            __builder.AddComponentParameter(7, "Id", "CardNumber");
            __builder.CloseComponent();
            // When the lookup has failed with no internet access, the customer, balance and use
            // fields are all left out and only the message is drawn.
            if (!Error)
            {
                __builder.OpenElement(8, "label");
                __builder.AddAttribute(9, "class", "loyalitycard-form-label");
                __builder.AddContent(10, 
                    Loc.GetInvoicesInvoiceLoyalityCardsBuyer()
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\r\n    ");
                // The customer search is always read-only here; its value changes only through
                // SetValueByKey on the captured reference or through the card's LegalPerson
                // binding.
                __builder.OpenComponent<miteRen.Presentation.Client.Shared.Components.CodeTableSearch.SCodeTableSearch<miteRen.Core.Domain.Client.Entities.LegalPerson, miteRen.Common.DTOs.LegalPersonDto>>(12);
                __builder.AddComponentParameter(13, "KeyField", "Id");
                __builder.AddComponentParameter(14, "DisplayField", "Name");
                __builder.AddComponentParameter(15, "PlaceHolder", (
                    Loc.GetGiftCardsDialogCustomer()
                ));
                __builder.AddComponentParameter(16, "WidthRatio", 20);
                __builder.AddComponentParameter(17, "KeyText", (
                    Loc.GetLegalPersonsCode()
                ));
                __builder.AddComponentParameter(18, "ValueText", (
                    Loc.GetLegalPersonsName()
                ));
                __builder.AddComponentParameter(19, "SearchByDisplay", true);
                __builder.AddComponentParameter(20, "ReadOnly", true);
                __builder.AddComponentParameter(21, "Value", (
                    this.LoyalityCard.LegalPerson
                ));
                __builder.AddComponentParameter(22, "ValueChanged", (Microsoft.AspNetCore.Components.EventCallback<miteRen.Common.DTOs.LegalPersonDto>)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.DTOs.LegalPersonDto>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.LegalPerson = __value, this.LoyalityCard.LegalPerson))));
                // The reference is filled in only while the tree is being built, so it is still
                // null before the first render; that is why callers reach it in OnAfterRenderAsync
                // or later, through a null-conditional call.
                __builder.AddComponentReferenceCapture(23, __value => LegalPersonSearch = (miteRen.Presentation.Client.Shared.Components.CodeTableSearch.SCodeTableSearch<miteRen.Core.Domain.Client.Entities.LegalPerson, miteRen.Common.DTOs.LegalPersonDto>)__value);
                __builder.CloseComponent();
                // Balance and points appear only in view-only mode, as numeric boxes bound two-way
                // to the card's BalanceAmount and PointsAmount.
                if (ViewOnlyMode)
                {
                    __builder.OpenElement(24, "label");
                    __builder.AddAttribute(25, "class", "loyalitycard-form-label");
                    __builder.AddContent(26, 
                        Loc.GetInvoicesInvoiceLoyalityCardsAmount()
                    );
                    __builder.CloseElement();
                    __builder.AddMarkupContent(27, "\r\n        ");
                    __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSNumericTextBox_0(__builder, 28, 29, 
                        false
                    , 30, true, 31, 
                        this.LoyalityCard.BalanceAmount
                    , 32, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.BalanceAmount = __value, this.LoyalityCard.BalanceAmount)), 33, (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<decimal>>>>(() => this.LoyalityCard.BalanceAmount)));
                    __builder.OpenElement(34, "label");
                    __builder.AddAttribute(35, "class", "loyalitycard-form-label");
                    __builder.AddContent(36, 
                        Loc.GetInvoicesInvoiceLoyalityCardsLoyalityPoints()
                    );
                    __builder.CloseElement();
                    __builder.AddMarkupContent(37, "\r\n        ");
                    __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSNumericTextBox_1(__builder, 38, 39, 
                        false
                    , 40, true, 41, 
                        this.LoyalityCard.PointsAmount
                    , 42, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<int>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.PointsAmount = __value, this.LoyalityCard.PointsAmount)), 43, (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<int>>>>(() => this.LoyalityCard.PointsAmount)));
                }
                // The amount section shows acquired benefit, expiration date, used and available
                // values, each bound two-way to the matching card property, so a card replaced by
                // a lookup refreshes all of them on the next render.
                __builder.OpenElement(44, "div");
                __builder.AddAttribute(45, "class", "loyalitycard-amount-container");
                __builder.OpenElement(46, "p");
                __builder.AddContent(47, 
                    Loc.GetInvoicesInvoiceLoyalityCardsAmountSection()
                );
                __builder.CloseElement();
                __builder.AddMarkupContent(48, "\r\n        ");
                __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSLabelNumericTextBox_2(__builder, 49, 50, 
                    Loc.GetInvoicesInvoiceLoyalityCardsAcquiredBenefitAmount()
                , 51, 
                    false
                , 52, true, 53, "0.00", 54, 
                    this.LoyalityCard.AcquiredBenefitAmount
                , 55, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.AcquiredBenefitAmount = __value, this.LoyalityCard.AcquiredBenefitAmount)));
                __builder.AddMarkupContent(56, "\r\n        ");
                __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSLabelDateInput_3(__builder, 57, 58, 
                    Loc.GetInvoicesInvoiceLoyalityCardsExpirationDate()
                , 59, 
                    true
                , 60, 
                    this.LoyalityCard.ExpirationDate
                , 61, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<System.DateTime>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.ExpirationDate = __value, this.LoyalityCard.ExpirationDate)));
                __builder.AddMarkupContent(62, "\r\n        ");
                __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSLabelNumericTextBox_4(__builder, 63, 64, 
                    Loc.GetInvoicesInvoiceLoyalityCardsUsed()
                , 65, 
                    false
                , 66, true, 67, "0.00", 68, 
                    this.LoyalityCard.UsedAmount
                , 69, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.UsedAmount = __value, this.LoyalityCard.UsedAmount)));
                __builder.AddMarkupContent(70, "\r\n        ");
                __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSLabelNumericTextBox_5(__builder, 71, 72, 
                    Loc.GetInvoicesInvoiceLoyalityCardsAvailable()
                , 73, 
                    false
                , 74, true, 75, "0.00", 76, 
                    this.LoyalityCard.AvailableAmount
                , 77, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.LoyalityCard.AvailableAmount = __value, this.LoyalityCard.AvailableAmount)));
                __builder.CloseElement();
                // The input for the amount to use is drawn only when the dialog is editable, which
                // matches the focus target chosen in OnAfterRenderAsync.
                if (!ViewOnlyMode)
                {
                    __builder.OpenElement(78, "div");
                    __builder.AddAttribute(79, "class", "loyalitycard-amount-container");
                    __builder.OpenElement(80, "label");
                    __builder.AddAttribute(81, "class", "loyalitycard-form-label");
                    __builder.AddContent(82, 
                        Loc.GetInvoicesInvoiceLoyalityCardsUse()
                    );
                    __builder.CloseElement();
                    __builder.AddMarkupContent(83, "\r\n            ");
                    // Besides binding UseBalance, this box gets a value computed in the same way
                    // as the default, the smaller of the available amount (null counts as 0) and
                    // TotalPayment. For example, with 30.00 available and 45.50 to pay, both the
                    // default and this value are 30.00. Its id is the focus target for the
                    // editable case.
                    __Blazor.miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard.LoyalityCardDialogContent.TypeInference.CreateSNumericTextBox_6(__builder, 84, 85, 
                        false
                    , 86, "0.00", 87, new System.Nullable<decimal>(System.Math.Min(
                        this.LoyalityCard.AvailableAmount.GetValueOrDefault(), TotalPayment
                    ))
                    , 88, "UseBalance", 89, 
                        UseBalance
                    , 90, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Nullable<decimal>>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => UseBalance = __value, UseBalance)), 91, (Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Nullable<decimal>>>>(() => UseBalance)));
                    __builder.CloseElement();
                }
            }
            else
            {
                // ErrorMessage holds the message of the no-internet exception caught in
                // OnCardNumberChanged.
                __builder.OpenElement(92, "span");
                __builder.AddAttribute(93, "class", "error");
                __builder.AddContent(94, 
                    ErrorMessage
                );
                __builder.CloseElement();
            }
            // The styles are emitted on every render, in both the form and the error branch.
            __builder.AddMarkupContent(95, "<style>\r\n    .loyalitycard-form-label {\r\n        margin-bottom: 0px;\r\n        margin-top: 0.5em;\r\n    }\r\n\r\n    .error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .loyalitycard-amount-container {\r\n        margin-top: 35px;\r\n        border-style: solid;\r\n        border-width: thin;\r\n        border-radius: 10px;\r\n        padding: 5px;\r\n        border-color: #ccc;\r\n    }\r\n</style>");
        }
        #pragma warning restore 1998

        /// <summary>
        /// Starts as an empty card, so the render can read its properties when the parent supplies
        /// none; a lookup in OnCardNumberChanged can later replace this instance.
        /// </summary>
        [Parameter]
        public miteRen.Common.DTOs.LoyalityCardDto LoyalityCard { get; set; } = new();

        [Parameter]
        public bool ViewOnlyMode { get; set; }

        /// <summary>
        /// The payment total, which limits the default amount to use.
        /// </summary>
        [Parameter]
        public decimal TotalPayment { get; set; }

        /// <summary>
        /// Reference to the customer search, assigned by the render's reference capture and used to
        /// set the customer by key.
        /// </summary>
        private miteRen.Presentation.Client.Shared.Components.CodeTableSearch.SCodeTableSearch<miteRen.Core.Domain.Client.Entities.LegalPerson, miteRen.Common.DTOs.LegalPersonDto> LegalPersonSearch { get; set; }

        /// <summary>
        /// When true, the render shows only ErrorMessage instead of the form. It is reset at the
        /// start of each card number change.
        /// </summary>
        private bool Error { get; set; }

        private string ErrorMessage { get; set; }

        /// <summary>
        /// Amount of card balance the user chooses to use. It stays null until the first render
        /// completes, and it is the value GetComponentData returns.
        /// </summary>
        private decimal? UseBalance { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private MediatR.IMediator Mediator { get; set; }

        [Inject]
        private global::GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Runs its work only on the first render, because LegalPersonSearch is set only after the
        /// tree has been built once. It sets the customer first and then the default amount, then
        /// moves focus to the field that fits the mode.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                if (this.LoyalityCard is not null)
                {
                    // Wait for legal person search to finish setting value, before setting UseBalance
                    // Otherwise it will not be displayed 
                    await (LegalPersonSearch?.SetValueByKey(this.LoyalityCard.CustomerId) ?? Task.CompletedTask);

                    // default to minimum of AvailableAmount and TotalPayment
                    UseBalance = Math.Min(this.LoyalityCard.AvailableAmount.GetValueOrDefault(), TotalPayment);
                    // UseBalance changes outside any UI event, so a re-render is requested
                    // explicitly; without it the default would not appear until some other update.
                    await InvokeAsync(StateHasChanged);
                }

                // View-only mode points selectText at the card number box; editable mode points it
                // at the amount-to-use box, which is drawn only in that mode.
                if (ViewOnlyMode)
                {
                    await JS.InvokeVoidAsync("selectText", "CardNumber", false, 150);
                }
                else
                {
                    await JS.InvokeVoidAsync("selectText", "UseBalance", false, 150);
                }

            }
        }

        /// <summary>
        /// Handles each change to the card number box. Only NoInternetAccessException is caught and
        /// turned into the error view; any other exception from the query propagates to the caller.
        /// </summary>
        public async Task OnCardNumberChanged(string cardNumber)
        {
            try
            {
                // Clearing the error first lets a new number bring the form back after an earlier
                // connection failure.
                Error = false;
                ErrorMessage = string.Empty;

                // The typed number is stored before the lookup. If the lookup fails or finds
                // nothing, the card data is cleared and only the new number is kept.
                this.LoyalityCard.CardNumber = cardNumber;
                // The typed card number is sent as the query's CardId.
                Core.Application.Client.Features.LoyalityCards.Queries.GetLoyalityCardQuery Query = new() { CardId = cardNumber};

                var result = await Mediator.Send(Query);

                // The card is replaced only when a result exists, it succeeded and it carries
                // data. Otherwise the card is reset to an empty one holding the typed number.
                if (result != null && result.Succeeded && result.Data != null)
                {
                    this.LoyalityCard = result.Data;

                    // After the card is replaced, the read-only customer search is pointed at the
                    // new card's customer, since it is not refreshed from CustomerId any other
                    // way. This call does not reset UseBalance.
                    await (LegalPersonSearch?.SetValueByKey(this.LoyalityCard.CustomerId) ?? Task.CompletedTask);
                }
                else
                {
                    this.LoyalityCard = new() { CardNumber = cardNumber };
                }
            }
            catch (Core.Domain.Client.Exceptions.NoInternetAccessException noInternetEx)
            {
                // Setting Error hides the whole form on the next render and shows the exception's
                // message in its place.
                Error = true;
                ErrorMessage = noInternetEx.Message;
            }
        }

        /// <summary>
        /// Returns UseBalance, boxed as an object, which is null if the first render has not yet
        /// set a default.
        /// </summary>
        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(UseBalance);
        }
    }
}
#pragma warning restore 1591
