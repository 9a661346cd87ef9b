/*
 * Renders the landscape register screen, choosing one tree per render from the license flag and
 * the view model's current register state. A license block takes precedence over every state and
 * shows only an expiry message. Otherwise, initializing, setup wizard, printer fix and cashier PIN
 * login each use a left image plus a right header, content and footer frame. The
 * missing-device-context state shows a bare alert instead, and the ready state passes the view
 * model to the navigation container through cascading values. Child actions come back through
 * handlers on this component, bound with it as receiver, so each one re-renders this layout and
 * the switch can pick a different tree.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.UI;
using miteRen.Common.UI.Shared;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.Layouts;

/// <summary>
/// Overrides only the render method. The flags, services, localizer and handlers it reads are
/// members declared outside this method.
/// </summary>
public class RegisterLandscapeLayout : BaseRegisterLayout
{
    /// <summary>
    /// Every frame gets a fixed, distinct sequence number, and the renderer diffs trees by these
    /// numbers. Each state's branch uses its own number range, so switching state replaces the
    /// subtree instead of patching it. Keep new numbers unique and constant, never computed at run
    /// time.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The license check runs before the state switch. While it is true, the register state is
        // ignored and no wizard, login or navigation is rendered, whatever ViewModel holds.
        if (this.BlockDueToLicenseExpiration)
        {
            // LeftRightLayout takes its two sides as RenderFragment parameters. Each lambda runs
            // with its own nested builder when the layout renders, not at this point in the
            // method.
            __builder.OpenComponent<LeftRightLayout>(0);
            __builder.AddAttribute(1, "LeftContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<PosLogoImage>(2);
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(3, "RightContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<HeaderContentFooterLayout>(4);
                __builder2.AddAttribute(5, "HeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.RaldarexLogo>(6);
                    __builder3.CloseComponent();
                }));
                __builder2.AddAttribute(7, "MainContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenComponent<ScreenCenter>(8);
                    __builder3.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                    {
                        __builder4.OpenElement(10, "h1");
                        __builder4.AddAttribute(11, "class", "expiration");
                        // The expiry text comes from the localizer on every render, so a language
                        // change is picked up on the next render.
                        __builder4.AddContent(12, this.Loc.GetDeviceRegistrationLicenseExpired());
                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                }));
                // The footer holds the same right-aligned button group used in each framed state
                // below, so editing one copy changes only that state's footer.
                __builder2.AddAttribute(13, "FooterContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(14, "div");
                    __builder3.AddAttribute(15, "class", "RightButtons");
                    // Do not add FullScreenButton on mobile or phablet resolution
                    if (!miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                    {
                        __builder3.OpenComponent<FullScreenButton>(16);
                        __builder3.AddAttribute(17, "Flat", true);
                        __builder3.AddAttribute(18, "Round", true);
                        __builder3.CloseComponent();
                    }
                    __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Help>(19);
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        else
        {
            // A null ViewModel does not throw here; it falls back to the enum's zero-valued
            // member, whichever that is, and renders that state's tree.
            switch (ViewModel?.CurrentState ?? default(RegisterState))
            {
                // Initializing shows the same frame as the licensed states, with an indeterminate
                // spinner and a caption in the centre, and no input controls.
                case RegisterState.Initializing:
                    __builder.OpenComponent<LeftRightLayout>(20);

                    __builder.AddAttribute(21, "LeftContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<PosLogoImage>(22);
                        __builder2.CloseComponent();
                    }));

                    __builder.AddAttribute(23, "RightContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<HeaderContentFooterLayout>(24);
                        __builder2.AddAttribute(25, "HeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.RaldarexLogo>(26);
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(27, "MainContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<ScreenCenter>(28);
                            __builder3.AddAttribute(29, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                            {
                                __builder4.OpenElement(30, "div");
                                __builder4.AddAttribute(31, "class", "loaderContainer");
                                __builder4.OpenComponent<TelerikLoader>(32);
                                __builder4.AddAttribute(33, "Class", "loader-indicator");
                                __builder4.AddAttribute(34, "Type", LoaderType.InfiniteSpinner);
                                __builder4.AddAttribute(35, "Size", "lg");
                                __builder4.CloseComponent();
                                __builder4.CloseElement();
                                // Whitespace-only markup keeps the spacing between the loader
                                // container and the heading, which affects inline layout.
                                __builder4.AddMarkupContent(36, "\r\n                                ");
                                __builder4.OpenElement(37, "h3");
                                __builder4.AddContent(38, this.Loc.GetInitializationRegister());
                                __builder4.CloseElement();
                            }));
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(39, "FooterContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenElement(40, "div");
                            __builder3.AddAttribute(41, "class", "RightButtons");

                            // Do not add FullScreenButton on mobile or phablet resolution
                            if (!miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                            {
                                __builder3.OpenComponent<FullScreenButton>(42);
                                __builder3.AddAttribute(43, "Flat", true);
                                __builder3.AddAttribute(44, "Round", true);
                                __builder3.CloseComponent();
                            }
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Help>(45);
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    break;
                // The setup wizard is rendered inside the frame and reports back through two
                // callbacks. Finishing and failing both invoke handlers on this component, so
                // either outcome triggers a re-render here and can move the state on.
                case RegisterState.SetupWizard:
                    __builder.OpenComponent<LeftRightLayout>(46);

                    __builder.AddAttribute(47, "LeftContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<PosLogoImage>(48);
                        __builder2.CloseComponent();
                    }));

                    __builder.AddAttribute(49, "RightContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<HeaderContentFooterLayout>(50);
                        __builder2.AddAttribute(51, "HeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.RaldarexLogo>(52);
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(53, "MainContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<ScreenCenter>(54);
                            __builder3.AddAttribute(55, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                            {
                                __builder4.OpenComponent<SettingsWizard>(56);
                                __builder4.AddAttribute(57, "OnSetupFinished", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnSetupFinished));
                                // The error callback is typed to receive the Exception from the
                                // wizard, so the handler gets the failure object rather than a
                                // message string.
                                __builder4.AddAttribute(58, "OnSetupError", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Exception>(this, OnSetupError));
                                __builder4.CloseComponent();
                            }));
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(59, "FooterContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenElement(60, "div");
                            __builder3.AddAttribute(61, "class", "RightButtons");

                            // Do not add FullScreenButton on mobile or phablet resolution
                            if (!miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                            {
                                __builder3.OpenComponent<FullScreenButton>(62);
                                __builder3.AddAttribute(63, "Flat", true);
                                __builder3.AddAttribute(64, "Round", true);
                                __builder3.CloseComponent();
                            }
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Help>(65);
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    break;
                case RegisterState.PrinterFix:
                    // Same frame as the setup wizard; only the centred content differs.
                    __builder.OpenComponent<LeftRightLayout>(66);

                    __builder.AddAttribute(67, "LeftContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<PosLogoImage>(68);
                        __builder2.CloseComponent();
                    }));

                    __builder.AddAttribute(69, "RightContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<HeaderContentFooterLayout>(70);
                        __builder2.AddAttribute(71, "HeaderContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.RaldarexLogo>(72);
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(73, "MainContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<ScreenCenter>(74);
                            __builder3.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                            {
                                __builder4.OpenComponent<PrinterFix>(76);
                                // Confirming the printer fix returns control here, so the register
                                // state can move on from PrinterFix.
                                __builder4.AddAttribute(77, "OnConfirm", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnPrinterFix));
                                __builder4.CloseComponent();
                            }));
                            __builder3.CloseComponent();
                        }));
                        __builder2.AddAttribute(78, "FooterContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenElement(79, "div");
                            __builder3.AddAttribute(80, "class", "RightButtons");

                            // Do not add FullScreenButton on mobile or phablet resolution
                            if (!miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                            {
                                __builder3.OpenComponent<FullScreenButton>(81);
                                __builder3.AddAttribute(82, "Flat", true);
                                __builder3.AddAttribute(83, "Round", true);
                                __builder3.CloseComponent();
                            }
                            __builder3.OpenComponent<miteRen.Common.UI.Shared.Components.Help>(84);
                            __builder3.CloseComponent();
                            __builder3.CloseElement();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    break;
                // Missing device context skips the frame entirely and shows only a centred danger
                // alert. With role="alert", assistive technology announces the message.
                case RegisterState.DeviceContextRequired:
                    __builder.OpenComponent<ScreenCenter>(85);

                    __builder.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenElement(87, "div");
                        __builder2.AddAttribute(88, "class", "alert alert-danger");
                        __builder2.AddAttribute(89, "role", "alert");
                        __builder2.AddContent(90, this.Loc.GetDeviceRegistrationContextMissing());
                        __builder2.CloseElement();
                    }));
                    __builder.CloseComponent();
                    break;
                // Cashier login builds its right side by hand rather than through
                // HeaderContentFooterLayout, combining a loader overlay, logo, sync errors, PIN
                // entry and the footer buttons in one container.
                case RegisterState.CashierContextRequired:
                    __builder.OpenComponent<LeftRightLayout>(91);

                    __builder.AddAttribute(92, "LeftContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<PosLogoImage>(93);
                        __builder2.CloseComponent();
                    }));

                    __builder.AddAttribute(94, "RightContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenElement(95, "div");
                        __builder2.AddAttribute(96, "class", "login-container");
                        // The renderer omits an attribute whose value is null and writes a
                        // valueless one for an empty string. So inert is present, blocking focus
                        // and clicks in the whole container, exactly while the loader is visible.
                        __builder2.AddAttribute(97, "inert", this.IsLoaderVisible ? string.Empty : null);
                        // aria-busy mirrors the same flag as text, for example IsLoaderVisible
                        // true gives aria-busy="true" together with inert.
                        __builder2.AddAttribute(98, "aria-busy", this.IsLoaderVisible ? "true" : "false");
                        __builder2.OpenElement(99, "div");
                        __builder2.AddAttribute(100, "class", "loaderContainer");
                        __builder2.OpenComponent<TelerikLoader>(101);
                        // The loader stays in the tree in both cases and only its Visible flag
                        // changes, so showing it does not change the container's child structure.
                        __builder2.AddAttribute(102, "Visible", this.IsLoaderVisible);
                        __builder2.AddAttribute(103, "Class", "loader-indicator");
                        __builder2.AddAttribute(104, "Type", LoaderType.InfiniteSpinner);
                        __builder2.AddAttribute(105, "Size", "lg");
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(106, "\r\n                        ");
                        __builder2.OpenElement(107, "div");
                        __builder2.AddAttribute(108, "class", "logo-container");
                        __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.RaldarexLogo>(109);
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(110, "\r\n                        ");
                        __builder2.OpenElement(111, "div");
                        __builder2.AddAttribute(112, "class", "login-content-container");

                        // Sync errors from the backend data service are listed above the PIN entry
                        // whenever there is at least one, and both PIN input modes show them.
                        if (this.BackendDataService.SyncResult.Errors.Any())
                        {
                            __builder2.OpenElement(113, "div");
                            __builder2.AddAttribute(114, "class", "alert alert-danger");
                            // The inline limits stop a long error list from pushing the PIN
                            // controls off screen: it scrolls vertically after 300px and clips
                            // horizontal overflow.
                            __builder2.AddAttribute(115, "style", "max-height:300px;overflow-y:auto;overflow-x:clip;max-width:95%");
                            __builder2.AddAttribute(116, "role", "alert");
                            __builder2.AddContent(117, this.BackendDataService.SyncResult.ErrorLines);
                            __builder2.CloseElement();
                        }
                        // Touch input gets an on-screen numeric keypad. Any other input mode gets
                        // a masked text box and a submit button, and both paths end in a login
                        // attempt with the entered PIN.
                        if (this.InputService.InputMode == miteRen.Common.Enumerations.PosInputMode.Touch)
                        {
                            __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.KeyPad.NumericKeyPad>(118);

                            __builder2.AddAttribute(119, "AllowNegative", false);
                            __builder2.AddAttribute(120, "PasswordMode", true);
                            // While the loader is visible the keypad is both read-only and not
                            // listening to the physical keyboard, so no second PIN can be entered
                            // during a pending login.
                            __builder2.AddAttribute(121, "KeyboardEnabled", !this.IsLoaderVisible);
                            __builder2.AddAttribute(122, "ReadOnly", this.IsLoaderVisible);
                            __builder2.AddAttribute(123, "ValueCaption", this.Loc.GetDeviceRegistrationEnterLoginPIN());
                            // A confirmed keypad value goes to OnCashierPinValueConfirmed as a
                            // NumericKeyPadValue. Negative values are disallowed and the digits
                            // are masked by PasswordMode.
                            __builder2.AddAttribute(124, "OnValueConfirmed", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.UI.Shared.Model.NumericKeyPadValue>(this, OnCashierPinValueConfirmed));
                            __builder2.AddAttribute(125, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                            {
                                __builder3.OpenElement(126, "h2");
                                // Premise and device IDs are read through null-conditional access,
                                // so a missing context or device passes null into the heading text
                                // instead of throwing.
                                __builder3.AddContent(127, this.Loc.GetDeviceRegistrationRegister(this.AppContextProvider.Context?.CurrentPosDevice?.BusinessPremiseID, this.AppContextProvider.Context?.CurrentPosDevice?.ElectronicDeviceID));
                                __builder3.CloseElement();
                            }));
                            __builder2.CloseComponent();
                        }
                        else
                        {
                            __builder2.OpenElement(128, "h2");
                            __builder2.AddContent(129, this.Loc.GetDeviceRegistrationRegister(this.AppContextProvider.Context?.CurrentPosDevice?.BusinessPremiseID, this.AppContextProvider.Context?.CurrentPosDevice?.ElectronicDeviceID));
                            __builder2.CloseElement();
                            __builder2.AddMarkupContent(130, "\r\n                                ");
                            __builder2.OpenElement(131, "div");
                            __builder2.AddAttribute(132, "style", "display: flex; align-items: center; gap: 10px; margin-top: 14px;");
                            // The text box path covers physical-keyboard input. Enter and the
                            // arrow button are two routes to the same login, and read-only while
                            // loading keeps the value fixed.
                            __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Controls.STextBox>(133);
                            __builder2.AddAttribute(134, "PlaceHolder", this.Loc.GetDeviceRegistrationEnterLoginPIN());
                            __builder2.AddAttribute(135, "PasswordMode", true);
                            __builder2.AddAttribute(136, "ReadOnly", this.IsLoaderVisible);
                            __builder2.AddAttribute(137, "OnEnterKeyDown", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, PinTextBoxOnEnterKeyDown));
                            // AfterRenderAsync is passed as a plain delegate, not an
                            // EventCallback, so the text box calling it does not by itself
                            // re-render this layout.
                            __builder2.AddAttribute(138, "AfterRenderAsync", (Func<bool, Task>)PinTextBoxAfterRender);
                            // The reference is set when the text box renders. Until then
                            // PinTextBoxRef is null, and it is replaced whenever this branch
                            // renders a new text box instance.
                            __builder2.AddComponentReferenceCapture(139, (__value) => { this.PinTextBoxRef = (miteRen.Common.UI.Shared.Components.Controls.STextBox)__value; });
                            __builder2.CloseComponent();
                            __builder2.AddMarkupContent(140, "\r\n\r\n                                    ");
                            __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SPrimaryButton>(141);
                            __builder2.AddAttribute(142, "Class", "PinButton");
                            // The button reads the PIN from the captured reference at click time.
                            // If the reference is not yet set, ExecuteLogin receives null rather
                            // than an exception being thrown here.
                            __builder2.AddAttribute(143, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                            {
                                await this.ExecuteLogin(this.PinTextBoxRef?.Value);
                            }));
                            __builder2.AddAttribute(144, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                            {
                                // The arrow icon is static markup served from the shared UI
                                // assembly's content path, so it is emitted as raw HTML with no
                                // component around it.
                                __builder3.AddMarkupContent(145, "<img src=\"/_content/miteRen.Common.UI/images/white-arrow-right.svg\">");
                            }));
                            __builder2.CloseComponent();
                            __builder2.CloseElement();
                        }
                        // Closes the login-content container, which in the text box path holds the
                        // heading and the flex row closed just above.
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(146, "\r\n                        ");
                        __builder2.OpenElement(147, "div");
                        __builder2.AddAttribute(148, "class", "RightButtons");

                        // Do not add FullScreenButton on mobile or phablet resolution
                        if (!miteRen.Common.UI.Helpers.MobileHelper.IsMobile)
                        {
                            __builder2.OpenComponent<FullScreenButton>(149);
                            __builder2.AddAttribute(150, "Flat", true);
                            __builder2.AddAttribute(151, "Round", true);
                            __builder2.CloseComponent();
                        }
                        __builder2.OpenComponent<miteRen.Common.UI.Shared.Components.Help>(152);
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        // Closes the outer login container; this is the element carrying inert and
                        // aria-busy, so the footer buttons are blocked along with the PIN entry.
                        __builder2.CloseElement();
                    }));
                    __builder.CloseComponent();
                    break;
                // In the ready state the whole view model is cascaded by type. Any descendant with
                // an unnamed RegisterViewModel cascading parameter receives this instance without
                // explicit parameter passing.
                case RegisterState.Ready:
                    __builder.OpenComponent<CascadingValue<RegisterViewModel>>(153);
                    __builder.AddAttribute(154, "Value", this.ViewModel);
                    __builder.AddAttribute(155, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
                    {
                        __builder2.OpenComponent<CascadingValue<bool>>(156);

                        // ShortcutAsText is cascaded as an unnamed bool, so it matches by type any
                        // unnamed bool cascading parameter below this point. A second unnamed bool
                        // cascade nearer a consumer would shadow it.
                        __builder2.AddAttribute(157, "Value", this.ViewModel.ShortcutAsText);
                        __builder2.AddAttribute(158, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                        {
                            __builder3.OpenComponent<RegisterNavigationContainer>(159);
                            // Menu item selection arrives wrapped in EventArgsWithCancel, so the
                            // handler receives the item with cancel state on the same arguments
                            // object the navigation container raised.
                            __builder3.AddAttribute(160, "OnMenuItemCallback", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<EventArgsWithCancel<RegisterMenuItem>>(this, RegisterNavigationMenuItemCallback));
                            // Language changes are routed back here; with this component as
                            // receiver, the layout re-renders afterwards and the localized strings
                            // in every branch are read again.
                            __builder3.AddAttribute(161, "OnLanguageChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnLanguageChanged));

                            // The container reference is kept for the handlers to call into the
                            // navigation component. It is only assigned while the ready state is
                            // rendered.
                            __builder3.AddComponentReferenceCapture(162, (__value) => { this.RegisterNavigationContainer = (RegisterNavigationContainer)__value; });
                            __builder3.CloseComponent();
                        }));
                        __builder2.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    break;
                // Any other state renders nothing at all, leaving the layout empty until the state
                // changes.
                default:
                    break;
            }
        }
    }
}
