/*
 * Builds the portrait register screen by hand on a RenderTreeBuilder. An expired license hides
 * everything else; otherwise the view model's CurrentState picks the initializing spinner, the
 * setup wizard, the printer fix prompt, the missing device context alert, the cashier PIN login or
 * the main navigation. Most of these views share the frame from RenderFramedContent, with the logo
 * in the top 30% and the centered content plus footer buttons in the bottom 70%. The login view
 * shows a numeric keypad under touch input and a text box with a button otherwise, and it locks
 * input while the loader is visible. Whatever the state, a style block and one SFlexibleDialog
 * follow. The dialog's reference is captured and handed to FlexibleDialogService after the first
 * render.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Model;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Shared;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Layouts;
using Telerik.Blazor.Components;
using TopBottomLayoutComponent = miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout;

namespace miteRen.Presentation.Client.Shared.Components.Register.Layouts
{
    /// <summary>
    /// State, handlers, services and the view model all come from BaseRegisterLayout. This class
    /// adds the markup for each state and registers the dialog host.
    /// </summary>
    public class RegisterPortraitLayout : BaseRegisterLayout
    {
        /// <summary>
        /// This valueless attribute goes on every plain element rendered here. The same token is
        /// also written literally into the style tag and the arrow image markup, so a new value has
        /// to be changed in all of those places.
        /// </summary>
        private const string ScopeAttribute = "b-spdacfwjj9";

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until that render has
        /// run. OnAfterRender reads it.
        /// </summary>
        private SFlexibleDialog? Dialog { get; set; }

        /// <summary>
        /// Branches that go through RenderFramedContent sit inside OpenRegion/CloseRegion because
        /// that helper numbers its frames from 0. Branches written straight into the builder use
        /// their own ranges (3–8, 20–24, 30–31, 40–42) so they stay clear of the shared 9–11
        /// numbers at the end.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // An expired license takes priority over every register state. Even then, the style
            // block and the dialog below are still rendered.
            if (BlockDueToLicenseExpiration)
            {
                builder.OpenRegion(0);
                RenderFramedContent(builder, content =>
                {
                    content.OpenElement(0, "h1");
                    content.AddAttribute(1, "class", "expiration");
                    content.AddAttribute(2, ScopeAttribute);
                    content.AddContent(3, Loc.GetDeviceRegistrationLicenseExpired());
                    content.CloseElement();
                });
                builder.CloseRegion();
            }
            else
            {
                // A null view model counts as Initializing, so the spinner shows until a view
                // model exists. A state matched by no case renders only the style block and the
                // dialog.
                switch (ViewModel?.CurrentState ?? RegisterState.Initializing)
                {
                    case RegisterState.Initializing:
                        builder.OpenRegion(1);
                        RenderFramedContent(builder, RenderInitializing);
                        builder.CloseRegion();
                        break;
                    case RegisterState.SetupWizard:
                        RenderSettingsWizard(builder);
                        break;
                    case RegisterState.PrinterFix:
                        builder.OpenRegion(2);
                        RenderFramedContent(builder, content =>
                        {
                            content.OpenComponent<PrinterFix>(0);
                            content.AddComponentParameter(1, "OnConfirm", EventCallback.Factory.Create(this, OnPrinterFix));
                            content.CloseComponent();
                        });
                        builder.CloseRegion();
                        break;
                    case RegisterState.DeviceContextRequired:
                        RenderContextMissing(builder);
                        break;
                    case RegisterState.CashierContextRequired:
                        // With display: contents this wrapper adds no box of its own. It only
                        // carries the inert and aria-busy attributes for the whole login frame.
                        builder.OpenElement(3, "div");
                        builder.AddAttribute(4, "style", "display: contents");
                        // Blazor writes a bare attribute for an empty string and leaves the
                        // attribute out for null. So the framed login turns inert exactly while
                        // IsLoaderVisible is true.
                        builder.AddAttribute(5, "inert", IsLoaderVisible ? string.Empty : null);
                        builder.AddAttribute(6, "aria-busy", IsLoaderVisible ? "true" : "false");
                        builder.AddAttribute(7, ScopeAttribute);
                        builder.OpenRegion(8);
                        RenderFramedContent(builder, RenderLogin);
                        builder.CloseRegion();
                        builder.CloseElement();
                        break;
                    case RegisterState.Ready:
                        RenderNavigation(builder);
                        break;
                }
            }

            // The style block and dialog sit after the switch, so every branch renders them. The
            // style rule removes top padding from the settings-wizard-content class that
            // RenderSettingsWizard passes as ContentClass.
            builder.AddMarkupContent(9, "<style b-spdacfwjj9>\r\n    .portrait-layout .portrait-content.settings-wizard-content {\r\n        padding-top: 0;\r\n    }\r\n</style>\r\n\r\n");
            builder.OpenComponent<SFlexibleDialog>(10);
            // Captures the dialog component instance so that OnAfterRender can register it as the
            // dialog host.
            builder.AddComponentReferenceCapture(11, value => Dialog = (SFlexibleDialog)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps mainContent in a TopBottomLayout split 30%/70%. The logo goes in the top part. The
        /// bottom part holds a HeaderContentFooterLayout with mainContent centered by ScreenCenter
        /// and the footer buttons below. Its sequence numbers start at 0, so callers open a region
        /// first.
        /// </summary>
        private void RenderFramedContent(RenderTreeBuilder builder, RenderFragment mainContent)
        {
            builder.OpenComponent<TopBottomLayoutComponent>(0);
            builder.AddComponentParameter(1, "UseCustomUnits", true);
            builder.AddComponentParameter(2, "TopHeight", "30%");
            builder.AddComponentParameter(3, "BottomHeight", "70%");
            builder.AddAttribute(4, "TopContent", (RenderFragment)RenderLogo);
            builder.AddAttribute(5, "BottomContent", (RenderFragment)(bottom =>
            {
                bottom.OpenComponent<HeaderContentFooterLayout>(0);
                bottom.AddAttribute(1, "MainContent", (RenderFragment)(main =>
                {
                    main.OpenComponent<ScreenCenter>(0);
                    main.AddAttribute(1, "ChildContent", mainContent);
                    main.CloseComponent();
                }));
                bottom.AddAttribute(2, "FooterContent", (RenderFragment)RenderFooterButtons);
                bottom.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the logo centered with fixed percentage sizing inside the top 30% band of the
        /// frame.
        /// </summary>
        private static void RenderLogo(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RaldarexLogo>(0);
            builder.AddComponentParameter(1, "Align", "center");
            builder.AddComponentParameter(2, "PaddingTop", "15%");
            builder.AddComponentParameter(3, "Width", "50%");
            builder.AddComponentParameter(4, "Height", "10%");
            builder.AddComponentParameter(5, "PaddingLeft", "0%");
            builder.AddComponentParameter(6, "PaddingRight", "0%");
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the footer button group. The full-screen button is left out when
        /// MobileHelper.IsMobile is true, and the Help component is always rendered.
        /// </summary>
        private static void RenderFooterButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "RightButtons");
            builder.AddAttribute(2, ScopeAttribute);
            if (!MobileHelper.IsMobile)
            {
                builder.OpenComponent<FullScreenButton>(3);
                builder.AddComponentParameter(4, "Flat", true);
                builder.AddComponentParameter(5, "Round", true);
                builder.CloseComponent();
            }
            builder.OpenComponent<Help>(6);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The spinner here has no Visible parameter, so it shows for as long as this state lasts.
        /// A localized initialization caption sits under it.
        /// </summary>
        private void RenderInitializing(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "loaderContainer");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<TelerikLoader>(3);
            builder.AddComponentParameter(4, "Class", "loader-indicator");
            builder.AddComponentParameter(5, "Type", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(6, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenElement(7, "h3");
            builder.AddAttribute(8, ScopeAttribute);
            builder.AddContent(9, Loc.GetInitializationRegister());
            builder.CloseElement();
        }

        /// <summary>
        /// Uses RegisterPortraitLayoutContent instead of the logo frame, with the app bar titled
        /// from the basic-settings text and the document indicator off. The wizard's finish and
        /// error events go to OnSetupFinished and OnSetupError in the base class.
        /// </summary>
        private void RenderSettingsWizard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RegisterPortraitLayoutContent>(20);
            builder.AddComponentParameter(21, "AppBarTitle", Loc.GetSettingsBasicSettings());
            builder.AddComponentParameter(22, "ContentClass", "settings-wizard-content");
            builder.AddComponentParameter(23, "ShowDocumentIndicator", false);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<SettingsWizardPortrait>(0);
                content.AddComponentParameter(1, "OnSetupFinished", EventCallback.Factory.Create(this, OnSetupFinished));
                content.AddComponentParameter(2, "OnSetupError", EventCallback.Factory.Create<Exception>(this, OnSetupError));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows a centered danger alert with the missing device context text, without the logo
        /// frame or footer buttons.
        /// </summary>
        private void RenderContextMissing(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScreenCenter>(30);
            builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "alert alert-danger");
                content.AddAttribute(2, "role", "alert");
                content.AddAttribute(3, ScopeAttribute);
                content.AddContent(4, Loc.GetDeviceRegistrationContextMissing());
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the cashier login. It shows backend sync errors first if there are any, then a
        /// loader, then either the touch keypad or the text box and button.
        /// </summary>
        private void RenderLogin(RenderTreeBuilder builder)
        {
            var syncResult = BackendDataService.SyncResult;
            // Any sync error shows the whole ErrorLines text in an alert. The alert's height is
            // capped at 300px and it scrolls vertically, so a long list does not push the PIN
            // input off screen.
            if (syncResult.Errors.Any())
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "alert alert-danger");
                builder.AddAttribute(2, "style", "max-height:300px;overflow-y:auto;overflow-x:clip;max-width:95%");
                builder.AddAttribute(3, "role", "alert");
                builder.AddAttribute(4, ScopeAttribute);
                builder.AddContent(5, syncResult.ErrorLines);
                builder.CloseElement();
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "loaderContainer");
            builder.AddAttribute(8, ScopeAttribute);
            builder.OpenComponent<TelerikLoader>(9);
            // Unlike the initializing spinner, this loader follows IsLoaderVisible. It appears
            // only while a login is being processed.
            builder.AddComponentParameter(10, "Visible", IsLoaderVisible);
            builder.AddComponentParameter(11, "Class", "loader-indicator");
            builder.AddComponentParameter(12, "Type", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(13, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();

            // Under touch input the keypad takes the PIN, masked and without a minus key, and
            // sends it to OnCashierPinValueConfirmed. While the loader shows, keyboard entry is
            // off and the pad is read-only. The return skips the text box path, so only one input
            // is rendered.
            if (InputService.InputMode == PosInputMode.Touch)
            {
                builder.OpenComponent<NumericKeyPad>(14);
                builder.AddComponentParameter(15, "AllowNegative", false);
                builder.AddComponentParameter(16, "PasswordMode", true);
                builder.AddComponentParameter(17, "KeyboardEnabled", !IsLoaderVisible);
                builder.AddComponentParameter(18, "ReadOnly", IsLoaderVisible);
                builder.AddComponentParameter(19, "ValueCaption", Loc.GetDeviceRegistrationEnterLoginPIN());
                builder.AddComponentParameter(20, "OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, OnCashierPinValueConfirmed));
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "h2");
                    content.AddAttribute(1, ScopeAttribute);
                    // The register caption is passed as the keypad's child content, so it appears
                    // inside the keypad and not as a separate heading.
                    content.AddContent(2, GetRegisterCaption());
                    content.CloseElement();
                }));
                builder.CloseComponent();
                return;
            }

            // The non-touch path puts the caption above a flex row that holds the PIN text box and
            // a submit button.
            builder.OpenElement(22, "h2");
            builder.AddAttribute(23, ScopeAttribute);
            builder.AddContent(24, GetRegisterCaption());
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "style", "display: flex; align-items: center; gap: 10px;");
            builder.AddAttribute(27, ScopeAttribute);
            builder.OpenComponent<STextBox>(28);
            builder.AddComponentParameter(29, "PlaceHolder", Loc.GetDeviceRegistrationEnterLoginPIN());
            builder.AddComponentParameter(30, "PasswordMode", true);
            builder.AddComponentParameter(31, "ReadOnly", IsLoaderVisible);
            // Pressing Enter in the text box goes to PinTextBoxOnEnterKeyDown in the base class.
            // The arrow button gives a second way to submit.
            builder.AddComponentParameter(32, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, PinTextBoxOnEnterKeyDown));
            builder.AddComponentParameter(33, "AfterRenderAsync", new Func<bool, Task>(PinTextBoxAfterRender));
            // The captured reference lets the button's click read the text box value. If the
            // reference is null, ExecuteLogin receives null.
            builder.AddComponentReferenceCapture(34, value => PinTextBoxRef = (STextBox)value);
            builder.CloseComponent();
            builder.OpenComponent<SPrimaryButton>(35);
            builder.AddComponentParameter(36, "Class", "PinButton");
            // The value is read when the button is clicked, not when the tree is built, so the PIN
            // typed since the last render is the one that gets used.
            builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ExecuteLogin(PinTextBoxRef?.Value)));
            builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, "<img src=\"/_content/miteRen.Common.UI/images/white-arrow-right.svg\" b-spdacfwjj9>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Takes the premise and device IDs from the current POS device and formats them through
        /// the localizer. A missing context or device passes nulls for both.
        /// </summary>
        private string GetRegisterCaption()
        {
            var device = AppContextProvider.Context?.CurrentPosDevice;
            return Loc.GetDeviceRegistrationRegister(device?.BusinessPremiseID, device?.ElectronicDeviceID);
        }

        /// <summary>
        /// Used only in the Ready state. It cascades the view model and the ShortcutAsText flag to
        /// everything under the navigation container. The container instance is stored in
        /// RegisterPortraitNavigationContainer, and its menu item and language events go to the
        /// base class handlers.
        /// </summary>
        private void RenderNavigation(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<RegisterViewModel>>(40);
            builder.AddComponentParameter(41, "Value", ViewModel);
            builder.AddComponentParameter(42, "ChildContent", (RenderFragment)(outer =>
            {
                outer.OpenComponent<CascadingValue<bool>>(0);
                outer.AddComponentParameter(1, "Value", ViewModel.ShortcutAsText);
                outer.AddComponentParameter(2, "ChildContent", (RenderFragment)(inner =>
                {
                    inner.OpenComponent<RegisterPortraitNavigationContainer>(0);
                    inner.AddComponentParameter(1, "OnMenuItemCallback", EventCallback.Factory.Create<EventArgsWithCancel<RegisterMenuItem>>(this, RegisterNavigationMenuItemCallback));
                    inner.AddComponentParameter(2, "OnLanguageChanged", EventCallback.Factory.Create(this, OnLanguageChanged));
                    inner.AddComponentReferenceCapture(3, value => RegisterPortraitNavigationContainer = (RegisterPortraitNavigationContainer)value);
                    inner.CloseComponent();
                }));
                outer.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Registration happens only on the first render. By then the reference capture has set
        /// Dialog. If Dialog were still null at that point, later renders would not register it.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            base.OnAfterRender(firstRender);
            if (firstRender && Dialog is not null)
            {
                FlexibleDialogService.RegisterHost(Dialog);
            }
        }
    }
}
