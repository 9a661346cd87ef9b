/*
 * Shows the cashier login screen on the invoice view and accepts a PIN or an RFID value, either
 * from a touch numeric keypad or from a password text box, depending on the input mode. Both
 * inputs lead to ExecuteLogin, which shows a spinner, hashes the value as RFID when it is longer
 * than six characters and as a PIN otherwise, and asks the login service to change the cashier on
 * the invoice. On success with a cashier VAT number, it updates the header, moves the invoice to
 * the Issue state, clears the last printed invoice and enables menu items; otherwise a
 * non-closable error toast appears. IsLoaderVisible and _restoreLoginFocus are shared by
 * ExecuteLogin, the render tree and the text box's after-render hook, so input is blocked while
 * busy and focus returns after a failed attempt.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Telerik.Blazor.Components;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class InvoiceLogin : ComponentBase
    {
        /// <summary>
        /// Cascaded model that supplies the focus mode, input mode, header, parameter loader and
        /// the state transition used after login.
        /// </summary>
        [CascadingParameter] public RegisterInvoiceViewModel InvoiceModel { get; set; }

        [Inject] IToastService ToastService { get; set; } = default!;
        [Inject] IRegisterLoginService RegisterLoginService { get; set; } = default!;
        [Inject] ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// Set by the component reference capture; stays unset in touch mode, where no text box is
        /// rendered.
        /// </summary>
        STextBox PinTextBoxRef { get; set; }
        /// <summary>
        /// True while a login runs: the wrapper becomes inert, the keypad and text box turn
        /// read-only, and further ExecuteLogin calls return at once.
        /// </summary>
        bool IsLoaderVisible { get; set; }
        /// <summary>
        /// Set in ExecuteLogin's finally block after a failed attempt so the next after-render of
        /// the text box focuses it again.
        /// </summary>
        private bool _restoreLoginFocus;

        /// <summary>
        /// Passed to the text box as AfterRenderAsync; it focuses on the first render or after a
        /// failure, but not while loading or in Cashier focus mode, and clears the flag first so
        /// that focus is requested only once.
        /// </summary>
        protected async Task PinTextBoxAfterRender(bool firstRender)
        {
            if (!IsLoaderVisible &&
                (firstRender || _restoreLoginFocus) &&
                PinTextBoxRef != null &&
                InvoiceModel.LoginFocusMode != LoginFocusMode.Cashier)
            {
                _restoreLoginFocus = false;
                await PinTextBoxRef.Focus();
            }
        }

        protected Task OnCashierPinValueConfirmed(NumericKeyPadValue value)
        {
            return ExecuteLogin(value.ValueAsText);
        }

        /// <summary>
        /// The argument is expected to be the text box itself; any other object is ignored.
        /// </summary>
        protected Task PinTextBoxOnEnterKeyDown(object args)
        {
            var textBox = args as STextBox;
            if (textBox is null)
                return Task.CompletedTask;

            return ExecuteLogin(textBox.Value);
        }

        protected async Task ExecuteLogin(string loginValue)
        {
            // This return comes before the try block, so the finally block does not run and no
            // state changes.
            if (loginValue is null || IsLoaderVisible)
                return;

            bool loginSucceeded = false;

            try
            {
                // Lowercasing does not affect RFID prefix removal, because the Replace call below
                // ignores case.
                loginValue = loginValue?.ToLower() ?? string.Empty;
                ToastService.Clear();

                // The loader is rendered and the method pauses briefly so that the spinner and
                // inert state can appear before the login work begins.
                IsLoaderVisible = true;
                await InvokeAsync(StateHasChanged);
                await Task.Delay(10);

                // The callback reloads settings and then loads permissions for the cashier that
                // was found; when it runs is left to the query and service.
                var query = new GetCashierQuery()
                {
                    AfterLoginAction = async (cashier) =>
                    {
                        await InvoiceModel.ParameterLoader.ReloadSettings();
                        await InvoiceModel.ParameterLoader.LoadPermissions(cashier.Id);
                    }
                };

                // The length is checked before any prefix is removed: "rfid12345678" is hashed as
                // RFID "12345678", "1234" as a PIN, and the six-character "rfid12" as the PIN
                // "rfid12".
                if (!string.IsNullOrEmpty(loginValue) && loginValue.Length > 6)
                {
                    query.SetRfidComputeHash(loginValue.Replace("RFID", "", StringComparison.OrdinalIgnoreCase) ?? "");
                }
                else
                {
                    query.SetPinComputeHash(loginValue ?? "");
                }

                // A true result means the service accepted the credentials and changed the
                // cashier.
                var status = await RegisterLoginService.ChangeCashierOnInvoice(query);

                if (status)
                {
                    // A cashier without a VAT number is refused; the return still passes through
                    // finally with loginSucceeded false, so focus is restored.
                    if (string.IsNullOrEmpty(RegisterLoginService.CurrentCashier?.VatNumber))
                    {
                        // Toasts from earlier attempts are removed by the Clear call at the start
                        // of each attempt.
                        ToastService.Error(Loc.GetDeviceRegistrationCashierPinMandatory(), options =>
                        {
                            options.Closable = false;
                            options.Duration = TimeSpan.Zero;
                        });

                        return;
                    }

                    InvoiceModel.HeaderViewModel.CashierName = RegisterLoginService.CurrentCashier!.Name;
                    
                    // When no header component is attached, a completed task is awaited instead.
                    await (InvoiceModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
                    // This flag is set before the state change, so if a later step throws, finally
                    // does not request refocus.
                    loginSucceeded = true;

                    await InvoiceModel.GoToState(RegisterInvoiceState.Issue);

                    await InvoiceModel.ClearLastPrintedInvoice();

                    InvoiceModel.HeaderViewModel.SetMenuItemsEnabled();
                }
                else
                {
                    ToastService.Error(Loc.GetDeviceRegistrationWrongPIN(), options =>
                    {
                        options.Closable = false;
                        options.Duration = TimeSpan.Zero;
                    });
                }
            }
            finally
            {
                // Runs on success, failure and early return inside the try block: it hides the
                // loader, arms refocus only on failure, and re-renders.
                IsLoaderVisible = false;
                _restoreLoginFocus = !loginSucceeded;
                await InvokeAsync(StateHasChanged);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: contents");
            // An empty string renders a bare inert attribute, while null leaves the attribute out.
            builder.AddAttribute(2, "inert", IsLoaderVisible ? string.Empty : null);
            builder.AddAttribute(3, "aria-busy", IsLoaderVisible ? "true" : "false");
            builder.OpenComponent<ScreenCenter>(4);
            builder.AddComponentParameter(5, "Class", "invoice-login-text");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(7, "div");
                content.AddAttribute(8, "class", "loaderContainer");
                content.OpenComponent<TelerikLoader>(9);
                content.AddComponentParameter(10, "Visible", IsLoaderVisible);
                content.AddComponentParameter(11, "Class", "loader-indicator");
                content.AddComponentParameter(12, "Type", LoaderType.InfiniteSpinner);
                content.AddComponentParameter(13, "Size", "lg");
                content.CloseComponent();
                content.CloseElement();

                // In touch mode only the keypad is rendered and the method returns, so the text
                // box and its focus hook are skipped.
                if (InvoiceModel.InputService.InputMode == PosInputMode.Touch)
                {
                    content.OpenComponent<NumericKeyPad>(14);
                    content.AddComponentParameter(15, "AllowNegative", false);
                    content.AddComponentParameter(16, "PasswordMode", true);
                    content.AddComponentParameter(17, "KeyboardEnabled", !IsLoaderVisible);
                    content.AddComponentParameter(18, "ReadOnly", IsLoaderVisible);
                    content.AddComponentParameter(19, "ValueCaption", Loc.GetDeviceRegistrationEnterLoginPIN());
                    content.AddComponentParameter(20, "OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, OnCashierPinValueConfirmed));
                    content.AddAttribute(21, "ChildContent", (RenderFragment)(caption =>
                    {
                        // The caption variant depends on whether the focus mode is PINMandatory.
                        if (InvoiceModel.LoginFocusMode != LoginFocusMode.PINMandatory)
                        {
                            caption.OpenElement(22, "h2");
                            caption.AddContent(23, Loc.GetInvoicesInvoiceLoginAfterIssue());
                            caption.CloseElement();
                        }
                        else
                        {
                            caption.OpenElement(24, "h2");
                            caption.AddContent(25, Loc.GetInvoicesInvoiceLoginAfterIssueOnlyPIN());
                            caption.CloseElement();
                        }
                    }));
                    content.CloseComponent();
                    return;
                }

                // In keyboard mode, the same caption choice appears above the password text box.
                content.OpenElement(26, "h2");
                if (InvoiceModel.LoginFocusMode != LoginFocusMode.PINMandatory)
                {
                    content.OpenElement(27, "h2");
                    content.AddContent(28, Loc.GetInvoicesInvoiceLoginAfterIssue());
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(29, "h2");
                    content.AddContent(30, Loc.GetInvoicesInvoiceLoginAfterIssueOnlyPIN());
                    content.CloseElement();
                }
                content.CloseElement();
                content.AddMarkupContent(31, "\r\n        ");
                content.OpenComponent<STextBox>(32);
                content.AddComponentParameter(33, "PlaceHolder", Loc.GetDeviceRegistrationEnterLoginPIN());
                content.AddComponentParameter(34, "PasswordMode", true);
                content.AddComponentParameter(35, "ReadOnly", IsLoaderVisible);
                content.AddComponentParameter(36, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, PinTextBoxOnEnterKeyDown));
                // The text box calls this with its firstRender flag after each of its renders.
                content.AddComponentParameter(37, "AfterRenderAsync", new Func<bool, Task>(PinTextBoxAfterRender));
                content.AddComponentReferenceCapture(38, value => PinTextBoxRef = (STextBox)value);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(39, "\r\n\r\n\r\n");
            // The negative top margin moves the centered login content upward.
            builder.AddMarkupContent(40, "<style>\r\n    .invoice-login-text {\r\n        margin-top: -62px;\r\n    }\r\n</style>");
        }
    }
}
