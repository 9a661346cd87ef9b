/*
 * Builds the body of an email dialog for an invoice or a delivery note. On initialization it reads
 * the sender from the email settings, fills in the recipient and subject from the document or the
 * cached customer record, renders the document to PDF and attaches it. The form binds the sender,
 * recipient, subject and an HTML body editor to private state, and lists the attachments with
 * preview and delete actions. A hosting container calls IsValid and GetComponentData, and both
 * build the same EmailModel from that state. Attachments holds the outgoing streams and must stay
 * index-aligned with ViewAttachments, which drives the displayed list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Email;
using EmailAttachment = miteRen.Common.Models.Email.EmailAttachment;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using Telerik.Blazor.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Email;

/// <summary>
/// IsValid and GetComponentData are exposed through these two interfaces, so a container can
/// validate the form and then collect its result without knowing the concrete type.
/// </summary>
public class EmailDialogContent : ComponentBase , IComponentDataProvider, IComponentDataValidator
{
    [Inject] private IToastService ToastService { get; set; }
    [Inject] private miteRen.Presentation.Client.Services.EmailService EmailSendService { get; set; }
    [Inject] IEmailService EmailService { get; set; }
    [Inject] private ICodeTableCacheService CodeTableCacheService { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }
    [Inject] private IPosPrintService PrintService { get; set; }
    [Inject] ICommonParametersLoader ParametersLoader { get; set; }
    [Inject] private IEmailSettingsLoader EmailSettingsLoader { get; set; }
    /// <summary>
    /// The caller's list is changed in place: the generated PDF is appended during initialization
    /// and entries are removed on delete, so the caller's reference sees both changes.
    /// </summary>
    [Parameter] public List<EmailAttachmentViewModel> ViewAttachments { get; set; } = new List<EmailAttachmentViewModel>();
    [Parameter] public InvoiceDto Invoice { get; set; }
    [Parameter] public DeliveryNoteDto DeliveryNote { get; set; }
    /// <summary>
    /// Selects the paper format both for rendering the PDF and for the preview viewer.
    /// </summary>
    [Parameter] public bool A4 { get; set; }
    /// <summary>
    /// When true, IsValid sends the email itself and returns the send result, instead of only
    /// checking the recipient.
    /// </summary>
    [Parameter] public bool SendInDialog { get; set; }

    [Parameter] public MarkupString? DisplayedText { get; set; }

    /// <summary>
    /// Filled from the email settings during initialization and shown in disabled text boxes, so
    /// the user cannot change them.
    /// </summary>
    private string SenderName { get; set; } = string.Empty;
    private string SenderEmail { get; set; } = string.Empty;
    /// <summary>
    /// May hold several addresses separated by semicolons; GenerateModel splits them.
    /// </summary>
    [Parameter] [Required] public string To { get; set; } = string.Empty;
    [Parameter] public string Subject { get; set; } = string.Empty;
    [Parameter] public Country Country { get; set; }
    [Parameter] public string ExtraText { get; set; }

    /// <summary>
    /// HTML content, sent with IsHtml set; it starts with the signature appended during
    /// initialization.
    /// </summary>
    private string Body { get; set; } = string.Empty;
    /// <summary>
    /// Outgoing attachments, kept at the same indices as ViewAttachments so that a delete can
    /// remove the matching entry by position.
    /// </summary>
    private List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();

    /// <summary>
    /// The render tree is written by hand with constant sequence numbers; these must stay unique
    /// and in source order so that Blazor's diff matches frames correctly across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "EmailDialog");

        // Because DisplayedText is a MarkupString, its content is inserted as raw HTML rather than
        // escaped text.
        if (DisplayedText.HasValue)
        {
            __builder.OpenElement(2, "p");
            __builder.AddContent(3, DisplayedText);
            __builder.CloseElement();
        }

        if (!string.IsNullOrEmpty(ExtraText))
        {
            __builder.OpenElement(4, "p");
            __builder.AddContent(5, ExtraText);
            __builder.CloseElement();
        }

        __builder.OpenComponent<SLabelTextBox>(6);
        __builder.AddComponentParameter(7, "Label", Loc.GetEmailFormName());
        __builder.AddComponentParameter(8, "Enabled", false);
        __builder.AddComponentParameter(9, "For", (Expression<Func<string>>)(() => SenderName));
        __builder.AddComponentParameter(10, "Value", SenderName);
        __builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SenderName = value));
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\r\n    ");

        __builder.OpenComponent<SLabelTextBox>(13);
        __builder.AddComponentParameter(14, "Label", Loc.GetEmailFormEmail());
        __builder.AddComponentParameter(15, "Enabled", false);
        __builder.AddComponentParameter(16, "For", (Expression<Func<string>>)(() => SenderEmail));
        __builder.AddComponentParameter(17, "Value", SenderEmail);
        __builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SenderEmail = value));
        __builder.CloseComponent();
        __builder.AddMarkupContent(19, "\r\n    ");

        __builder.OpenComponent<SLabelTextBox>(20);
        __builder.AddComponentParameter(21, "Label", Loc.GetEmailFormTo());
        __builder.AddComponentParameter(22, "For", (Expression<Func<string>>)(() => To));
        __builder.AddComponentParameter(23, "Value", To);
        __builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => To = value));
        __builder.CloseComponent();
        __builder.AddMarkupContent(25, "\r\n    ");

        __builder.OpenComponent<SLabelTextBox>(26);
        __builder.AddComponentParameter(27, "Label", Loc.GetEmailFormSubject());
        __builder.AddComponentParameter(28, "For", (Expression<Func<string>>)(() => Subject));
        __builder.AddComponentParameter(29, "Value", Subject);
        __builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Subject = value));
        __builder.CloseComponent();
        __builder.AddMarkupContent(31, "\r\n    <div class=\"email-vertical-spacer\"></div>\r\n    ");

        __builder.OpenElement(32, "label");
        __builder.AddAttribute(33, "for", "mail");
        __builder.AddAttribute(34, "class", "k-label k-form-label");
        __builder.AddContent(35, Loc.GetEmailFormBody());
        __builder.CloseElement();
        __builder.AddMarkupContent(36, "\r\n    ");

        // Two-way bound to Body through Value, ValueChanged and ValueExpression, so edits reach
        // the model built for sending.
        __builder.OpenComponent<TelerikEditor>(37);
        __builder.AddComponentParameter(38, "Width", "730px");
        __builder.AddComponentParameter(39, "Height", "300px");
        __builder.AddComponentParameter(40, "Class", "BodyArea");
        __builder.AddComponentParameter(41, "Value", Body);
        __builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Body = value));
        __builder.AddComponentParameter(43, "ValueExpression", (Expression<Func<string>>)(() => Body));
        __builder.CloseComponent();
        __builder.AddMarkupContent(44, "\r\n    <div class=\"email-vertical-spacer\"></div>");

        // Sequence numbers 45 to 54 repeat on every iteration and no key is set, so rows are
        // diffed by position. Each lambda captures that iteration's own attachment, because a C#
        // foreach variable is fresh per loop.
        foreach (EmailAttachmentViewModel attachment in ViewAttachments)
        {
            __builder.OpenElement(45, "div");
            __builder.AddAttribute(46, "class", "attachment");

            __builder.OpenElement(47, "span");
            __builder.AddAttribute(48, "class", "attachment-link");
            // The preview uses the Bytes array rather than the Stream, so reading the outgoing
            // stream is left untouched.
            __builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnAttachmentClick(attachment.Bytes)));
            __builder.AddContent(50, attachment.Name);
            __builder.CloseElement();
            __builder.AddMarkupContent(51, "\r\n            ");

            __builder.OpenElement(52, "img");
            __builder.AddAttribute(53, "src", "_content/miteRen.Common.UI/ico/raldarex-img-trash-red.svg");
            __builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAttachmentDelete(attachment)));
            __builder.CloseElement();

            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.AddMarkupContent(55, "\r\n\r\n\r\n\r\n");
        // The style block is emitted after the wrapper div on every render, and it also targets
        // the editor's inner textarea to fix its height.
        __builder.AddMarkupContent(56, "<style>\r\n    .EmailDialog {\r\n        /* height: 500px; */\r\n        /*display: grid;*/\r\n    }\r\n\r\n    .BodyArea {\r\n        min-height: 200px;\r\n        max-height: 200px;\r\n    }\r\n\r\n    textarea.k-input-inner {\r\n        margin: 0;\r\n        min-height: 200px;\r\n        max-height: 200px;\r\n    }\r\n\r\n    .email-vertical-spacer {\r\n        height: 20px;\r\n    }\r\n\r\n    .attachment {\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: space-between;\r\n        width: 100%;\r\n    }\r\n\r\n    .attachment img {\r\n        cursor: pointer;\r\n    }\r\n\r\n    .attachment-link {\r\n        font-size: 14px;\r\n        font-weight: 500;\r\n        color: #0072bc;\r\n        text-decoration: none;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .attachment-link:hover {\r\n        text-decoration: underline;\r\n    }\r\n\r\n</style>");
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // LoadSettings must run before SenderName and Username are read; the account username
        // doubles as the sender address.
        EmailSettingsLoader.LoadSettings();
        SenderName = EmailSettingsLoader.SenderName;
        SenderEmail = EmailSettingsLoader.Username;

        // Body is empty at this point, so it becomes just this string. A signature " Regards "
        // gives "<br /> Regards", because Trim only removes the trailing space, and a null
        // signature leaves "<br />".
        Body += ("<br />" + ParametersLoader.EmailSignature).Trim();

        // The recipient is chosen in this order: the document's CustomerEMail, otherwise the To
        // parameter passed in, and if that is still empty, the email of the cached legal person
        // whose Id equals CustomerId.
        if (Invoice != null)
        {
            To = Invoice.CustomerEMail ?? To;

            // Without a CustomerId there is nothing to look up, so To stays empty and IsValid will
            // reject the form.
            if (string.IsNullOrEmpty(To) && !string.IsNullOrEmpty(Invoice.CustomerId))
            {
                var legalPerson = CodeTableCacheService.LegalPersons.FirstOrDefault(f => f.Id.Equals(Invoice.CustomerId));

                if (legalPerson != null)
                {
                    To = legalPerson.EMail;
                }
            }
        }
        else if (DeliveryNote != null)
        {
            To = DeliveryNote.CustomerEMail ?? To;

            if (string.IsNullOrEmpty(To) && !string.IsNullOrEmpty(DeliveryNote.CustomerId))
            {
                var legalPerson = CodeTableCacheService.LegalPersons.FirstOrDefault(f => f.Id.Equals(DeliveryNote.CustomerId));

                if (legalPerson != null)
                {
                    To = legalPerson.EMail;
                }
            }
        }


        

        // Whenever an invoice or delivery note is present, this overwrites any Subject parameter;
        // only without either document does the passed-in subject remain.
        if (Invoice != null)
        {
            Subject = Loc.GetInvoicesInvoiceWithNumber(Invoice.GetFURSNumber(Country));
        }
        else if (DeliveryNote != null)
        {
            // With backend number 42, the title argument is "42." followed by the year.
            Subject = Loc.GetDeliveryNotesDeliveryNoteTitle(new string($"{DeliveryNote.DeliveryNoteBackendNumber}.{DeliveryNote.Year}"));
        }

        // Caller-supplied attachments are copied first, so both lists hold the same items at the
        // same indices before the PDF is appended to each at the same position.
        if (ViewAttachments.Any())
        {
            foreach (EmailAttachmentViewModel attachment in ViewAttachments)
            {
                // Only the stream reference is copied, so the view model and the outgoing
                // attachment share one Stream object.
                Attachments.Add(new EmailAttachment()
                {
                    Name = attachment.Name,
                    Stream = attachment.Stream
                });
            }
        }

        if (Invoice != null)
        {
            // The PDF is rendered once; the view entry and the outgoing entry get separate
            // MemoryStreams over the same bytes, so reading one stream does not move the other's
            // position.
            byte[] pdfFile = await PrintService.PrintInvoiceToPdf(Invoice, A4);
            ViewAttachments.Add(new EmailAttachmentViewModel()
            {
                Name = Loc.GetInvoicesInvoiceWithNumber(Invoice.GetFURSNumber(Country)) + ".pdf",
                Stream = new MemoryStream(pdfFile),
                Bytes = pdfFile
            });

            Attachments.Add(new EmailAttachment()
            {
                Name = Loc.GetInvoicesInvoiceWithNumber(Invoice.GetFURSNumber(Country)) + ".pdf",
                Stream = new MemoryStream(pdfFile)
            });
        }
        else if (DeliveryNote != null)
        {
            byte[] pdfFile = await PrintService.PrintDeliveryNoteToPdf(DeliveryNote, A4);
            ViewAttachments.Add(new EmailAttachmentViewModel()
            {
                Name = Loc.GetDeliveryNotesDeliveryNoteTitle(new string($"{DeliveryNote.DeliveryNoteBackendNumber}.{DeliveryNote.Year}")) + ".pdf",
                Stream = new MemoryStream(pdfFile),
                Bytes = pdfFile
            });

            Attachments.Add(new EmailAttachment()
            {
                Name = Loc.GetDeliveryNotesDeliveryNoteTitle(new string($"{DeliveryNote.DeliveryNoteBackendNumber}.{DeliveryNote.Year}")) + ".pdf",
                Stream = new MemoryStream(pdfFile)
            });
        }
    }

    private EmailModel GenerateModel()
    {
        return new EmailModel
        {
            SenderName = SenderName,
            SenderEmail = SenderEmail,
            ToEmailAddresses = To.Split(';').ToList(),
            Subject = Subject,
            Body = Body,
            IsHtml = true,
            EmailAttachments = Attachments
        };
    }

    /// <summary>
    /// Returns an already completed task; the return type is object to match the data-provider
    /// interface.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(GenerateModel());
    }

    /// <summary>
    /// Existing toasts are cleared first, so repeated validation shows only the latest error. An
    /// empty recipient fails with an error toast whose Duration is set to zero.
    /// </summary>
    public async Task<bool> IsValid()
    {
        bool isValid = true;
        ToastService.Clear();
        if (string.IsNullOrEmpty(To))
        {
            isValid = false;
            ToastService.Error(Loc.GetEmailFormError(), t => { t.Duration = TimeSpan.Zero; });
        }
        else if (SendInDialog)
        {
            // This callback is handed to SendEmail, which may call it to ask the user whether to
            // continue after authentication. The message box runs through InvokeAsync on the
            // component's dispatcher, and a null answer counts as false.
            Func<Task<bool>> _showDialog = async () =>
            {
                bool? success = false;
                await InvokeAsync(async () => { success = await DialogService.ShowMessageBox(Loc.GetEmailAuthentication(), Loc.GetEmailAfterOAuth(), CommonLoc.GetButtonsbtnContinue(), cancelText: CommonLoc.GetButtonsbtnCancel()); });
                return success.GetValueOrDefault();
            };
            // The loader dialog stays open while the send runs and is closed once SendEmail
            // returns.
            var loaderDialog = DialogService.ShowLoader();
            // The send result becomes the validation result, so a failed send keeps the form from
            // being accepted.
            isValid = await EmailSendService.SendEmail(GenerateModel(), _showDialog);
            loaderDialog.Close();
        }       
        return isValid;
    }

    private async Task OnAttachmentClick(byte[] Bytes)
    {
        // Opens the PDF viewer with the attachment's bytes; PaperType is passed only when A4 is
        // set, otherwise the viewer uses its own default.
        await DialogService.Show<ReportPdfViewer>(Loc.GetPrintDialogReportDialog(), p =>
        {
            p.Add(nameof(ReportPdfViewer.PdfData), Bytes);
            if (A4)
            {
                p.Add(nameof(ReportPdfViewer.PaperType), PaperType.A4);
            }
        }, d =>
        {
            d.AddCancelButton();
            d.Height = "90vh";
        }).Result;
    }

    private void OnAttachmentDelete(EmailAttachmentViewModel attachment)
    {
        // The index is taken before Remove, because removal shifts later items; the same position
        // is then removed from Attachments. An index of -1 (item not found) or one beyond
        // Attachments' length leaves Attachments unchanged.
        int index = ViewAttachments.IndexOf(attachment);
        ViewAttachments.Remove(attachment);
        if (index >= 0 && index < Attachments.Count)
        {
            Attachments.RemoveAt(index);
        }
    }
}
