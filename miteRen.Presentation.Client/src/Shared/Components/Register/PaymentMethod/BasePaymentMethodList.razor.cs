/*
 * Base logic for a Blazor component that splits a register price across the listed payment
 * methods. It keeps one amount per method in Payments, seeded from the view model rows. Amounts
 * arrive through value-change, remainder, print and key handlers. Each handler offers its amount
 * to the parent through OnValueChanged. Once the balance reaches zero from the price's side, the
 * handler sets BlockInput, raises BlockInputChanged and then passes Payments to OnValueConfirmed.
 * A negative StartValue flips every comparison so refunds balance the same way, and ReloadPayments
 * resyncs amounts after the rows change.
 */
using miteRen.Common;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.DTOs;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using System;
using System.Timers;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod
{
    public class BasePaymentMethodList : BasePaymentMethod
    {
        /// <summary>
        /// Set while OnRemainderClicked or OnPaymentChanged awaits the parent; either handler
        /// returns at once while it is set, so a second event arriving mid-await is dropped rather
        /// than applied twice. Both reset it in a finally block, including on early return.
        /// </summary>
        private bool _isHandlingPaymentChange;
        [Parameter]
        public EventCallback<Dictionary<PaymentMethodDto, decimal>> OnValueConfirmed { get; set; }
        /// <summary>
        /// Returns true when the parent accepts the proposed amount; a null delegate counts as a
        /// rejection in both handlers that call it.
        /// </summary>
        [Parameter]
        public Func<(PaymentMethodDto paymentMethod, decimal paymentValue), Task<bool>>? OnValueChanged { get; set; }
        [Inject]
        public IJSRuntime JS { get; set; } = default!;

        [Parameter]
        public List<PaymentMethodDto> PaymentMethods { get; set; } = new();
        /// <summary>
        /// Navigation and focus check this keypad map first, so PaymentFieldsKey is used only while
        /// this map is empty; ElementAt indexes by the map's enumeration order.
        /// </summary>
        protected Dictionary<PaymentMethodDto, SNumericKeyPadInput> PaymentFields { get; set; } = new Dictionary<PaymentMethodDto, SNumericKeyPadInput>();
        protected SNumericKeyPadInput? FocusedField { get; set; }
        protected Dictionary<PaymentMethodDto, SNumericTextBox<decimal>> PaymentFieldsKey { get; set; } = new Dictionary<PaymentMethodDto, SNumericTextBox<decimal>>();
        protected SNumericTextBox<decimal>? FocusedFieldKey { get; set; }
        /// <summary>
        /// Amount left for the methods in this list after rows paid by other methods; its sign
        /// selects refund (negative) or payment handling.
        /// </summary>
        protected decimal StartValue { get; set; } = decimal.Zero;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Payments.Add throws if the same method is added twice, so PaymentMethods must not
            // repeat a key and Payments must not already hold it; with no view model, or no row
            // whose PaymentMethodObj Id matches, the amount starts at zero.
            foreach (PaymentMethodDto paymentMethod in PaymentMethods)
            {
                RegisterInvoicePayment? currentInvoicePayment = ViewModel?.Rows.FirstOrDefault(f => f.PaymentMethodObj?.Id.Equals(paymentMethod.Id) ?? false);
                if (currentInvoicePayment != null)
                    Payments.Add(paymentMethod, currentInvoicePayment.Amount.GetValueOrDefault());
                else
                    Payments.Add(paymentMethod, decimal.Zero);
            }

            StartValue = GetStartValue(ViewModel);
        }

        /// <summary>
        /// Subtracts rows paid by methods outside this list from Price and clamps toward zero on
        /// the price's side. Example: Price 100, a non-listed row of 30 and a listed card row of 20
        /// give 100 - 30 = 70. Price -50 with other rows totalling -60 gives 10, clamped to 0. A
        /// null model returns MaxValue.
        /// </summary>
        private decimal GetStartValue(RegisterPaymentMethodsViewModel paymentMethodsModel)
        {
            if (paymentMethodsModel == null)
                return MaxValue;

            decimal usedPayment = paymentMethodsModel.Rows
                .Where(row => !IsPaymentInList(row))
                .Sum(row => row.Amount) ?? 0m;

            decimal remainingPayment = paymentMethodsModel.Price - usedPayment;
            if (paymentMethodsModel.Price > 0)
                return Math.Max(remainingPayment, 0);
            if (paymentMethodsModel.Price < 0)
                return Math.Min(remainingPayment, 0);

            return 0;
        }

        private bool IsPaymentInList(RegisterInvoicePayment row)
        {
            // Falls back to the row's PaymentMethod id when PaymentMethodObj is null, compared
            // ordinally, so rows without the object still count as in the list.
            var paymentMethodId = row.PaymentMethodObj?.Id ?? row.PaymentMethod;
            return PaymentMethods.Any(paymentMethod => string.Equals(paymentMethod.Id, paymentMethodId, StringComparison.Ordinal));
        }

        /// <summary>
        /// Confirms only once balanced: a refund (StartValue &lt; 0) needs MaxValue &gt;= 0,
        /// anything else needs MaxValue &lt;= 0. BlockInput is set first so other handlers ignore
        /// input while the parent runs the callbacks.
        /// </summary>
        protected async Task OnPrintClicked()
        {
            if (!BlockInput)
            {
                if (StartValue < 0)
                {
                    if (MaxValue >= 0)
                    {
                        BlockInput = true;
                        await BlockInputChanged.InvokeAsync(BlockInput);
                        await OnValueConfirmed.InvokeAsync(Payments);
                    }
                }
                else
                {
                    if (MaxValue <= 0)
                    {
                        BlockInput = true;
                        await BlockInputChanged.InvokeAsync(BlockInput);
                        await OnValueConfirmed.InvokeAsync(Payments);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the whole outstanding amount of all rows to this method. Example: price 100, rows
        /// totalling 60, method at 10 becomes 50. The prior amount is captured before the try so a
        /// rejection can restore it.
        /// </summary>
        protected async Task OnRemainderClicked(PaymentMethodDto paymentMethod)
        {
            if (BlockInput || _isHandlingPaymentChange)
                return;

            _isHandlingPaymentChange = true;
            decimal previousPayment = Payments[paymentMethod];
            decimal remainderAmount = GetRemainingPayment();
            try
            {
                Payments[paymentMethod] += remainderAmount;

                var accepted = OnValueChanged != null && await OnValueChanged((paymentMethod, Payments[paymentMethod]));
                // Completion is read from ViewModel.Rows after OnValueChanged returns, so it
                // reflects whatever the rows hold at that point; the early return still clears the
                // flag through finally.
                if (accepted && IsPaymentComplete())
                {
                    BlockInput = true;
                    await BlockInputChanged.InvokeAsync(BlockInput);
                    await OnValueConfirmed.InvokeAsync(Payments);
                    return;
                }

                if (!accepted)
                    Payments[paymentMethod] = previousPayment;
            }
            finally
            {
                _isHandlingPaymentChange = false;
            }
        }

        /// <summary>
        /// Price minus every row's amount. A refund is complete at remaining &gt;= 0 (price -40,
        /// rows -40 gives 0), and any other price at remaining &lt;= 0, so a zero price is always
        /// complete.
        /// </summary>
        private bool IsPaymentComplete()
        {
            decimal remainingPayment = ViewModel.Price -
                                       (ViewModel.Rows.Sum(s => s.Amount)?? 0m);
            return ViewModel.Price < 0 ? remainingPayment >= 0 : remainingPayment <= 0;
        }

        /// <summary>
        /// Same clamping as GetStartValue but over all rows. Example: price 100, rows 120 gives
        /// -20, clamped to 0; a zero price yields 0.
        /// </summary>
        private decimal GetRemainingPayment()
        {
            decimal remainingPayment = ViewModel.Price -
                                       (ViewModel.Rows.Sum(s => s.Amount) ?? 0m);

            if (ViewModel.Price > 0)
                return Math.Max(remainingPayment, 0);
            if (ViewModel.Price < 0)
                return Math.Min(remainingPayment, 0);

            return 0;
        }
        /// <summary>
        /// Cash is stored as typed, so it may exceed the balance. Other methods are capped so this
        /// list's total cannot pass StartValue. Example: StartValue 100 with cash at 30, a typed 90
        /// on card becomes Min(90, 70) = 70. For a refund with StartValue -50 and others at -20, a
        /// typed -40 becomes Max(-40, -30) = -30.
        /// </summary>
        protected async Task OnPaymentValueChanged(PaymentMethodDto paymentMethod, decimal value)
        {
            if (paymentMethod.IsCash)
            {
                Payments[paymentMethod] = value;
            }
            else
            {
                // An unchanged non-cash value returns here, skipping the mobile commit below.
                if (Payments[paymentMethod] == value)
                    return;

                if (StartValue < 0)
                {
                    Payments[paymentMethod] = paymentMethod.IsCash
                        ? value
                        : Math.Max(value, StartValue - Payments.Where(f => f.Key != paymentMethod).Sum(s => s.Value));
                }
                else
                {
                    Payments[paymentMethod] = paymentMethod.IsCash
                        ? value
                        : Math.Min(value, StartValue - Payments.Where(f => f.Key != paymentMethod).Sum(s => s.Value));
                }
            }

            // On mobile every edit is committed immediately; the raw typed value is passed, while
            // OnPaymentChanged offers the stored, possibly capped, amount to the parent.
            if (MobileHelper.IsMobile)
                await OnPaymentChanged(paymentMethod, value);
        }

        /// <summary>
        /// An amount whose sign opposes the price is reset to zero without asking the parent. When
        /// MaxValue is already zero, Payments is confirmed directly without setting BlockInput.
        /// Otherwise the parent decides; on rejection the passed value is subtracted from the
        /// stored amount (stored 50, value 50 gives 0), and a non-decimal value subtracts nothing.
        /// </summary>
        protected async Task OnPaymentChanged(PaymentMethodDto paymentMethod, object value)
        {
            if (_isHandlingPaymentChange)
                return;

            _isHandlingPaymentChange = true;
            try
            {
                if (!BlockInput)
                {
                    if (value is decimal typedValue && ((ViewModel.Price > 0 && typedValue < 0) || (ViewModel.Price < 0 && typedValue > 0)))
                    {
                        Payments[paymentMethod] = 0;
                        BlockInput = false;
                        return;
                    }
                    if (MaxValue == 0)
                    {
                        await OnValueConfirmed.InvokeAsync(Payments);
                        return;
                    }

                    if (OnValueChanged != null && await OnValueChanged((paymentMethod, Payments[paymentMethod])))
                    {
                        await Task.Delay(10); // Waiting UI and Model update
                        // Here a refund must land exactly on MaxValue 0, whereas print and Enter
                        // accept MaxValue >= 0.
                        if ((StartValue < 0 && MaxValue == 0) || (StartValue >= 0 && MaxValue <= 0))
                        {
                            BlockInput = true;
                            await BlockInputChanged.InvokeAsync(BlockInput);
                            await OnValueConfirmed.InvokeAsync(Payments);
                            return;
                        }
                    }
                    else
                    {
                        Payments[paymentMethod] -= value is decimal decimalValue ? decimalValue : 0;
                    }
                }
            }
            finally
            {
                _isHandlingPaymentChange = false;
            }
        }

        /// <summary>
        /// Remembers the clicked field so Focus() reselects it later, then selects its text through
        /// the JS selectText function.
        /// </summary>
        protected async Task OnFieldClicked(SNumericKeyPadInput field)
        {
            FocusedField = field;
            await FocusedField.FocusAsync();
            await JS.InvokeVoidAsync("selectText", FocusedField?.Id);
        }

        protected async Task OnFieldClicked(SNumericTextBox<decimal> field)
        {
            FocusedFieldKey = field;
            await FocusedFieldKey.FocusAsync();
            await JS.InvokeVoidAsync("selectText", FocusedFieldKey?.Id);
        }

        /// <summary>
        /// Only overwrites existing keys; none are added or removed. A method with no row matching
        /// by PaymentMethodObj Id resets to zero. The model must be non-null because Rows is read
        /// before StartValue is recomputed.
        /// </summary>
        public void ReloadPayments(RegisterPaymentMethodsViewModel PaymentMethodsModel)
        {
            foreach (PaymentMethodDto payment in Payments.Keys)
            {
                RegisterInvoicePayment? findPaymentMethod = PaymentMethodsModel.Rows.Where(f => f.PaymentMethodObj != null && f.PaymentMethodObj.Id.Equals(payment.Id)).FirstOrDefault();
                if (findPaymentMethod != null)
                    Payments[payment] = findPaymentMethod.Amount.GetValueOrDefault();
                else
                    Payments[payment] = decimal.Zero;
            }

            StartValue = GetStartValue(PaymentMethodsModel);
        }

        /// <summary>
        /// Enter moves to the next field and Shift+Enter to the previous one, stopping at the
        /// first. Enter on the last field confirms only when balanced, and NumpadAdd fills in the
        /// remainder. A method missing from the map gives IndexOf -1, so Shift+Enter lands on
        /// Max(0, -2) = 0 and Enter on -1 + 1 = 0, the first field in both cases.
        /// </summary>
        protected async Task KeyHandlerNtb(KeyboardEventArgs e, PaymentMethodDto paymentMethod)
        {
            if (!BlockInput)
            {
                if (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))
                {
                    if (e.ShiftKey)
                    {
                        if (PaymentFields.Any())
                        {
                            var currentIndex = PaymentFields.Keys.ToList().IndexOf(paymentMethod);
                            FocusedField = PaymentFields.ElementAt(Math.Max(0, currentIndex - 1)).Value;
                            await FocusedField.FocusAsync();
                            await JS.InvokeVoidAsync("selectText", FocusedField?.Id);
                        }
                        else if (PaymentFieldsKey.Any())
                        {
                            var currentIndex = PaymentFieldsKey.Keys.ToList().IndexOf(paymentMethod);
                            FocusedFieldKey = PaymentFieldsKey.ElementAt(Math.Max(0, currentIndex - 1)).Value;
                            await FocusedFieldKey.FocusAsync();
                            await JS.InvokeVoidAsync("selectText", FocusedFieldKey?.Id);
                        }
                    }
                    else
                    {
                        if (PaymentFields.Any())
                        {
                            var currentIndex = PaymentFields.Keys.ToList().IndexOf(paymentMethod);
                            if (currentIndex == PaymentFields.Keys.Count - 1)
                            {
                                // Keypad fields check the balance from the side of the price,
                                // as the text-box branch does, so refunds are handled too.
                                if (StartValue < 0 ? MaxValue >= 0 : MaxValue <= 0)
                                {
                                    BlockInput = true;
                                    await BlockInputChanged.InvokeAsync(BlockInput);
                                    await OnValueConfirmed.InvokeAsync(Payments);
                                }
                            }
                            else
                            {
                                FocusedField = PaymentFields.ElementAt(currentIndex + 1).Value;
                                await FocusedField.FocusAsync();
                                await JS.InvokeVoidAsync("selectText", FocusedField?.Id);
                            }
                        }

                        else if (PaymentFieldsKey.Any())
                        {
                            var currentIndex = PaymentFieldsKey.Keys.ToList().IndexOf(paymentMethod);
                            if (currentIndex == PaymentFieldsKey.Keys.Count - 1)
                            {
                                // Same balance rule as OnPrintClicked: a refund confirms at
                                // MaxValue >= 0, any other case at MaxValue <= 0.
                                if (StartValue < 0)
                                {
                                    if (MaxValue >= 0)
                                    {
                                        BlockInput = true;
                                        await BlockInputChanged.InvokeAsync(BlockInput);
                                        await OnValueConfirmed.InvokeAsync(Payments);
                                    }
                                }
                                else
                                {
                                    if (MaxValue <= 0)
                                    {
                                        BlockInput = true;
                                        await BlockInputChanged.InvokeAsync(BlockInput);
                                        await OnValueConfirmed.InvokeAsync(Payments);
                                    }
                                }
                            }
                            else
                            {
                                FocusedFieldKey = PaymentFieldsKey.ElementAt(currentIndex + 1).Value;
                                await FocusedFieldKey.FocusAsync();
                                await JS.InvokeVoidAsync("selectText", FocusedFieldKey?.Id);
                            }
                        }
                    }
                }
                else if (e.Code.Equals("NumpadAdd"))
                {
                    await OnRemainderClicked(paymentMethod);
                }
            }
        }

        /// <summary>
        /// Keeps a previously focused field. Otherwise it picks the first non-cash field, falling
        /// back to the first field when all are cash. Keypad fields take precedence over text
        /// boxes, and nothing happens when both maps are empty.
        /// </summary>
        public override async Task Focus()
        {
            if (PaymentFields.Count > 0)
            {
                if (FocusedField == null)
                {
                    if (PaymentFields.Any(f => !f.Key.IsCash)) // Focus first field with non-cash payment method
                        FocusedField = PaymentFields.FirstOrDefault(f => !f.Key.IsCash).Value;
                    else
                        FocusedField = PaymentFields.FirstOrDefault().Value;
                }
                await JS.InvokeVoidAsync("selectText", FocusedField?.Id, false, 150);
            }
            else if (PaymentFieldsKey.Count > 0)
            {
                if (FocusedFieldKey == null)
                {
                    if (PaymentFieldsKey.Any(f => !f.Key.IsCash)) // Focus first field with non-cash payment method
                        FocusedFieldKey = PaymentFieldsKey.FirstOrDefault(f => !f.Key.IsCash).Value;
                    else
                        FocusedFieldKey = PaymentFieldsKey.FirstOrDefault().Value;
                }

                await JS.InvokeVoidAsync("selectText", FocusedFieldKey?.Id, false, 150);
            }
        }
    }
}
