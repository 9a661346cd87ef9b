/*
 * Toolbar component for the delivery note register that passes search, copy, PDF, email,
 * synchronisation and accounting-book-group actions to its parent through event callbacks. At
 * initialisation it asks the print service for the configured printers and records whether any of
 * them prints on A4 paper. Toggling the unsynchronised filter keeps the value locally and also
 * reports it to the parent.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Device.Common.Model;
using Microsoft.AspNetCore.Components;
using System.Text.Json;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public partial class DeliveryNoteToolBar : ComponentBase
    {
        [Inject]
        private ICodeTableCacheService CodeTableCacheService { get; set; }
        [Inject]
        private IPosPrintService PrintService { get; set; }
        [Inject]
        private ISDialogService DialogService { get; set; }
        [Inject]
        private IEmailService EmailService { get; set; }
        [Inject]
        private ClientLocalizer loc { get; set; }
        /// <summary>
        /// Defaults to an empty string when the parent does not supply a query.
        /// </summary>
        [Parameter]
        public string SearchQuery { get; set; } = string.Empty;
        [Parameter]
        public EventCallback<string> SearchCallback { get; set; }
        [Parameter]
        public EventCallback CopyCallback { get; set; }
        [Parameter]
        public EventCallback CopyCallbackA4 { get; set; }
        [Parameter]
        public EventCallback CopyPromptCallback { get; set; }
        [Parameter]
        public EventCallback CopyToPdfCallback { get; set; }
        [Parameter]
        public EventCallback SendEmailCallback { get; set; }
        [Parameter]
        public EventCallback SendEmailA4Callback { get; set; }
        [Parameter]
        public EventCallback<bool> SynchronizedChanged { get; set; }
        [Parameter]
        public EventCallback<string> AccountingBookGroupChanged { get; set; }
        [Parameter]
        public bool EnableButtons { get; set; }
        [Parameter]
        public bool UsesAccountingBookGroup { get; set; }
        [Parameter]
        public string AccountingBookGroup { get; set; }
        /// <summary>
        /// Set once in OnInitializedAsync and not refreshed when the printers change later.
        /// </summary>
        private bool HasA4Printer { get; set; }
        private bool ShowUnsynchronized { get; set; } = false;
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            var printers = await PrintService.GetPrinters();
            // Each printer's Settings JSON is deserialised into PosHardwarePrinterSettings;
            // settings that deserialise to null are skipped, and the flag becomes true as soon as
            // any printer has the A4 paper type.
            HasA4Printer = printers.Select(s => JsonSerializer.Deserialize<PosHardwarePrinterSettings>(s.Settings)).Any(f => f is not null && f.PrintType == miteRen.Common.Enumerations.Report.PaperType.A4);
        }
        /// <summary>
        /// Stores the new value before raising SynchronizedChanged, so the local state and the
        /// parent receive the same value.
        /// </summary>
        private Task OnSynchrnizedChanged(bool value)
        {
            ShowUnsynchronized = value;

            return SynchronizedChanged.InvokeAsync(ShowUnsynchronized);

        }
    }
}
