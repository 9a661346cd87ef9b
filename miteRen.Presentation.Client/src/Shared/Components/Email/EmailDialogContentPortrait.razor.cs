/*
 * Builds an outgoing e-mail for one invoice or delivery note inside a dialog. On initialization it
 * loads the sender settings and the signature, fills the recipient and subject from the document,
 * and renders the document to a PDF attachment. The host calls IsValid and GetComponentData.
 * IsValid rejects an empty recipient and, when SendInDialog is set, sends the message itself
 * through the e-mail service. When both Invoice and DeliveryNote are set, the invoice wins in
 * every step. Attachments can be previewed in a PDF viewer dialog or removed, and GenerateModel
 * reads whatever remains in the list.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Presentation.Client.Shared.Components.Email
{
    public partial class EmailDialogContentPortrait : IComponentDataProvider, IComponentDataValidator
    {
        [Inject]
        private IToastService ToastService { get; set; } = default!;

        [Inject]
        private miteRen.Presentation.Client.Services.EmailService EmailSendService { get; set; } = default!;

        [Inject]
        private ICodeTableCacheService CodeTableCacheService { get; set; } = default!;

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = default!;

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;

        [Inject]
        private FlexibleDialogService DialogService { get; set; } = default!;

        [Inject]
        private IPosPrintService PrintService { get; set; } = default!;

        [Inject]
        private ICommonParametersLoader ParametersLoader { get; set; } = default!;

        [Inject]
        private IEmailSettingsLoader EmailSettingsLoader { get; set; } = default!;

        [Parameter]
        public InvoiceDto? Invoice { get; set; }

        [Parameter]
        public DeliveryNoteDto? DeliveryNote { get; set; }

        [Parameter]
        public bool A4 { get; set; }

        [Parameter]
        public bool SendInDialog { get; set; }

        [Parameter]
        public List<EmailAttachmentViewModel> ViewAttachments { get; set; } = new List<EmailAttachmentViewModel>();

        [Parameter]
        public MarkupString? DisplayedText { get; set; }

        [Parameter]
        public Country Country { get; set; }

        [Parameter]
        [Required]
        public string To { get; set; } = string.Empty;

        [Parameter]
        public string Subject { get; set; } = string.Empty;

        [Parameter]
        public string? ExtraText { get; set; }

        private string SenderName { get; set; } = string.Empty;

        private string SenderEmail { get; set; } = string.Empty;

        private string Body { get; set; } = string.Empty;
        private bool IsSending { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // ToList makes a new list, so the later Add and Remove calls change this copy and not
            // the list passed in as a parameter.
            ViewAttachments = ViewAttachments.ToList();
            // Settings must be loaded before SenderName and Username are read; the username
            // doubles as the sender address.
            EmailSettingsLoader.LoadSettings();
            SenderName = EmailSettingsLoader.SenderName;
            SenderEmail = EmailSettingsLoader.Username;
            // The body opens with a line break before the signature. Trim only strips whitespace
            // around the whole string, so an empty signature leaves just "<br />".
            Body = $"<br />{ParametersLoader.EmailSignature}".Trim();

            // Recipient and subject are set before the PDF is rendered, and the attachment is
            // awaited so initialization finishes with it in the list.
            SetRecipient();
            SetSubject();
            await AddDocumentAttachment();
        }

        private void SetRecipient()
        {
            if (Invoice is not null)
            {
                // A non-null customer address on the document replaces the To parameter; a null
                // one keeps the parameter's value.
                To = Invoice.CustomerEMail ?? To;
                To = GetLegalPersonEmail(Invoice.CustomerId, To);
            }
            else if (DeliveryNote is not null)
            {
                To = DeliveryNote.CustomerEMail ?? To;
                To = GetLegalPersonEmail(DeliveryNote.CustomerId, To);
            }
        }

        /// <summary>
        /// Falls back to the cached legal person's address only when no address is set yet and a
        /// customer id exists. For example, with an empty current address and id "17", it returns
        /// the e-mail of the legal person whose Id is "17", or the empty address if none matches.
        /// </summary>
        private string GetLegalPersonEmail(string customerId, string currentEmail)
        {
            if (!string.IsNullOrWhiteSpace(currentEmail) || string.IsNullOrWhiteSpace(customerId))
            {
                return currentEmail;
            }

            return CodeTableCacheService.LegalPersons.FirstOrDefault(legalPerson => legalPerson.Id.Equals(customerId))?.EMail ?? currentEmail;
        }

        private void SetSubject()
        {
            if (Invoice is not null)
            {
                // The subject is the localized invoice title built from the number that
                // GetFURSNumber derives for the selected country.
                Subject = Loc.GetInvoicesInvoiceWithNumber(Invoice.GetFURSNumber(Country));
            }
            else if (DeliveryNote is not null)
            {
                // The delivery note number is the backend number and the year joined by a dot,
                // number first.
                Subject = Loc.GetDeliveryNotesDeliveryNoteTitle($"{DeliveryNote.DeliveryNoteBackendNumber}.{DeliveryNote.Year}");
            }
        }

        private async Task AddDocumentAttachment()
        {
            if (Invoice is not null)
            {
                var bytes = await PrintService.PrintInvoiceToPdf(Invoice, A4);

                // The file name reuses the same localized title as the subject, with ".pdf"
                // appended.
                AddAttachment(Loc.GetInvoicesInvoiceWithNumber(Invoice.GetFURSNumber(Country)) + ".pdf", bytes);
            }
            else if (DeliveryNote is not null)
            {
                var bytes = await PrintService.PrintDeliveryNoteToPdf(DeliveryNote, A4);

                AddAttachment(Loc.GetDeliveryNotesDeliveryNoteTitle($"{DeliveryNote.DeliveryNoteBackendNumber}.{DeliveryNote.Year}") + ".pdf", bytes);
            }
        }

        private void AddAttachment(string name, byte[] bytes)
        {
            // Each attachment keeps both the raw bytes and a MemoryStream over those bytes.
            ViewAttachments.Add(new EmailAttachmentViewModel
            {
                Name = name,
                Bytes = bytes,
                Stream = new MemoryStream(bytes),
            });
        }

        /// <summary>
        /// Builds a new model from the current field values each time it is called. To is split on
        /// semicolons with trimmed, non-empty entries, so "a; ;b" yields two addresses. Cast throws
        /// if any attachment view model is not an EmailAttachment.
        /// </summary>
        private EmailModel GenerateModel()
        {
            return new EmailModel
            {
                SenderName = SenderName,
                SenderEmail = SenderEmail,
                ToEmailAddresses = To.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList(),
                Subject = Subject,
                Body = Body,
                IsHtml = true,
                EmailAttachments = ViewAttachments.Cast<miteRen.Common.Models.Email.EmailAttachment>().ToList(),
            };
        }

        public Task<object?> GetComponentData()
        {
            return Task.FromResult<object?>(GenerateModel());
        }

        public async Task<bool> IsValid()
        {
            // Earlier toasts are cleared so that only the result of this check is shown.
            ToastService.Clear();

            if (string.IsNullOrWhiteSpace(To))
            {
                ToastService.Error(Loc.GetEmailFormError(), options =>
                {
                    options.Duration = TimeSpan.Zero;
                });

                return false;
            }
            // Without SendInDialog, validation ends here and this component sends nothing.
            if (!SendInDialog)
            {
                return true;
            }

            try
            {
                // The component re-renders before the await so the sending state is visible while
                // SendEmail runs.
                IsSending = true;
                await InvokeAsync(StateHasChanged);

                // The send result becomes the validity result. ShowOAuthDialog is passed as the
                // callback the service can use to ask the user about OAuth.
                return await EmailSendService.SendEmail(GenerateModel(), ShowOAuthDialog);
            }
            finally
            {
                // The finally block resets the sending state even if SendEmail throws, and the
                // exception still propagates.
                IsSending = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task<bool> ShowOAuthDialog()
        {
            // The message box returns a nullable result; a null answer counts as false, the same
            // as cancel.
            return await DialogService.ShowMessageBox(Loc.GetEmailAuthentication(),
                Loc.GetEmailAfterOAuth(),
                CommonLoc.GetButtonsbtnContinue(),
                cancelText: CommonLoc.GetButtonsbtnCancel()) ?? false;
        }

        private async Task OnAttachmentClick(byte[] bytes)
        {
            await DialogService.Show<ReportPdfViewer>(parameters =>
            {
                parameters.Add(nameof(ReportPdfViewer.PdfData), bytes);
                parameters.Add(nameof(ReportPdfViewer.Width), "100%");
                parameters.Add(nameof(ReportPdfViewer.Height), "calc(100dvh - 176px)");

                // The paper type is passed only for A4, so other formats use the viewer's default.
                if (A4)
                {
                    parameters.Add(nameof(ReportPdfViewer.PaperType), PaperType.A4);
                }
            }, options =>
            {
                options.Title = Loc.GetPrintDialogReportDialog();
                options.FinalClass = "email-attachment-preview-portrait";
                options.AddCloseButton(button =>
                {
                    button.Class = "email-dialog-portrait-button";
                });
            });
        }

        private void OnAttachmentDelete(EmailAttachmentViewModel attachment)
        {
            // The attachment is removed only from the local copy, so the next GenerateModel call
            // leaves it out.
            ViewAttachments.Remove(attachment);
        }
    }
}
