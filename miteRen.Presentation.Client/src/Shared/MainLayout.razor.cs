/*
 * Top-level layout that wraps each page in AppContextProvider, with the dialog provider and toast
 * host ahead of Body, and keeps a reference to the provider for language switching. It also
 * watches the certificate cache: OnInitialized subscribes to CertificateExpired and marks expiry
 * pending if the cached certificate is already past NotAfter. The first render, or a later event
 * after it, shows a modal message box at most once, and the process exits once that call ends. The
 * flags are shared between the event handler and the render callbacks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using System.Globalization;
using miteRen.Common;
using miteRen.Core.Application.Client.Services;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Toast;

namespace miteRen.Presentation.Client.Shared
{
    /// <summary>
    /// Places this layout inside TelerikLayout.
    /// </summary>
    [Layout(typeof(TelerikLayout))]
    public class MainLayout : LayoutComponentBase, IDisposable
    {
        [Inject]
        private CommonLocalizer CommonLoc { get; set; } = null!;

        [Inject]
        private ClientLocalizer Loc { get; set; } = null!;

        [Inject]
        private ISDialogService DialogService { get; set; } = null!;

        [Inject]
        private ICertificateCacheService CertificateCacheService { get; set; } = null!;

        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        /// <summary>
        /// Filled by the reference capture during rendering, so it is null until then and
        /// OnLanguageSelected checks it.
        /// </summary>
        public AppContextProvider AppContext { get; set; } = null!;

        private volatile bool _certificateExpirationPending;
        private volatile bool _hasRendered;
        private volatile bool _disposed;
        /// <summary>
        /// One-shot guard used with Interlocked.Exchange: 0 means no dialog yet, 1 means one was
        /// started.
        /// </summary>
        private int _certificateExpiredDialogShown;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "b-d4q20lvj7g");
            builder.OpenComponent<AppContextProvider>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<SDialogProvider>(5);
                childBuilder.CloseComponent();
                childBuilder.AddMarkupContent(6, "\r\n        ");
                childBuilder.OpenComponent<ToastHost>(7);
                childBuilder.CloseComponent();
                childBuilder.AddMarkupContent(8, "\r\n        ");
                childBuilder.AddContent(9, Body);
            }));
            builder.AddComponentReferenceCapture(10, component => AppContext = (AppContextProvider)component);
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            CertificateCacheService.CertificateExpired += OnCertificateExpired;

            var cachedCert = CertificateCacheService.GetCertificate();
            // Compared in UTC; a NotAfter exactly equal to now already counts as expired because
            // of the <= test.
            _certificateExpirationPending = cachedCert != null && cachedCert.Value.Certificate.NotAfter.ToUniversalTime() <= DateTime.UtcNow;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                _hasRendered = true;
                // The dialog cannot be shown before the first render, so OnInitialized only
                // records the flag and this picks it up.
                if (_certificateExpirationPending)
                {
                    await ShowCertificateExpiredDialog();
                }
            }
        }

        public async Task OnLanguageSelected(string SelectedLanguage)
        {
            // A null or empty tag, or a missing provider reference, leaves the culture unchanged.
            if (AppContext != null && !string.IsNullOrEmpty(SelectedLanguage))
            {
                AppContext.CultureManager.SwitchCultureInfoTo(CultureInfo.GetCultureInfoByIetfLanguageTag(SelectedLanguage));
                // Re-renders the provider subtree so text localized under the new culture is
                // rebuilt.
                await AppContext.RefreshPage();
            }
        }

        private void OnCertificateExpired()
        {
            // Set before the render check so an expiry arriving before the first render is still
            // shown by OnAfterRenderAsync.
            _certificateExpirationPending = true;

            if (_hasRendered && !_disposed)
            {
                // Fire-and-forget call marshalled onto the renderer's dispatcher.
                _ = InvokeAsync(ShowCertificateExpiredDialog);
            }
        }

        private async Task ShowCertificateExpiredDialog()
        {
            // Exchange stores 1 and returns the old value, so only the first caller sees 0 and
            // continues; a first render and an event racing each other still produce one dialog.
            if (_disposed || Interlocked.Exchange(ref _certificateExpiredDialogShown, 1) != 0)
            {
                return;
            }

            try
            {
                await DialogService.ShowMessageBox(
                    messageOptions =>
                    {
                        messageOptions.Title = Loc.GetCertificateExpiredTitle();
                        messageOptions.Message = Loc.GetCertificateExpiredMessage();
                        messageOptions.SetupYesButton(button =>
                        {
                            button.Text = CommonLoc.GetButtonsbtnClose();
                            // The Close button ends the process directly.
                            button.CustomAction = CloseApplication;
                        });
                    },
                    dialogOptions =>
                    {
                        // Modal, fixed in place and without a close button, so the Close button is
                        // the only way out of the box.
                        dialogOptions.IsModal = true;
                        dialogOptions.IsDraggable = false;
                        dialogOptions.CloseButton = false;
                    }
                );
            }
            finally
            {
                // The process exits however the message box call ends, including by an exception.
                Environment.Exit(0);
            }
        }

        private static Task CloseApplication()
        {
            Environment.Exit(0);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            // Set before unsubscribing so a handler already running stops scheduling the dialog.
            _disposed = true;
            CertificateCacheService.CertificateExpired -= OnCertificateExpired;
        }
    }
}
