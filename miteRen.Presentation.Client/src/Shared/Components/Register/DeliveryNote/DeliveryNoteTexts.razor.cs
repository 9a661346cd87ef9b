/*
 * Shows and edits a delivery note's free text, which lives on the cascaded view model's document.
 * In read-only mode, text that starts with an RTF header is converted to HTML once at
 * initialisation, and RTF found embedded in the resulting HTML is unwrapped for up to eight
 * rounds. Typed edits and texts picked in a multi-select code-table dialog both replace the
 * document text. Outside read-only mode, each change is then sent through the mediator as an
 * update command carrying the document id.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.CodeTableSearch;
using MediatR;
using Microsoft.AspNetCore.Components;
using System.Text;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Editor;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public partial class DeliveryNoteTexts : ComponentBase
    {
        [CascadingParameter]
        public RegisterDeliveryNoteViewModel ViewModel { get; set; }
        [Parameter]
        public bool ReadOnly { get; set; }
        [Inject]
        private IMediator Mediator { get; set; }
        [Inject]
        private ISDialogService DialogService { get; set; }
        [Inject]
        private ClientLocalizer Loc { get; set; }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Conversion runs only for read-only views whose text begins with "{\rtf1" (case
            // ignored), so editable text reaches the editor unchanged.
            if (ReadOnly && IsRtf(ViewModel.Document.DeliveryNoteText))
            {
                try
                {
                    // The HTML is written back only to the view model; OnDocumentChanged is not
                    // called, so no update command is sent.
                    ViewModel.Document.DeliveryNoteText = ConvertRtfToHtml(ViewModel.Document.DeliveryNoteText);
                }
                catch
                {
                    // Keep the original text if the legacy RTF could not be converted.
                }
            }
        }
        private async Task OnTextSelectionClicked()
        {
            // Opens a dialog over the text code table, keyed by Id and allowing several rows to be
            // selected, sized to 90% of the viewport divided by the --zoom CSS variable; Enter
            // confirms.
            var result = await DialogService.Show<CodeTableDialogContent<Text, miteRen.Common.DTOs.TextDto>>(Loc.GetCodeTableSearchTitle(),
                parameters =>
                {
                    parameters.Add("KeyField", "Id");
                    parameters.Add("GridSelectionMode", GridSelectionMode.Multiple);
                },
                d =>
                {
                    d.MinWidth = "calc(90vw / var(--zoom))";
                    d.Width = "calc(90vw / var(--zoom))";
                    d.MaxWidth = "calc(90vw / var(--zoom))";
                    d.MinHeight = "calc(90vh / var(--zoom))";
                    d.Height = "calc(90vh / var(--zoom))";
                    d.MaxHeight = "calc(90vh / var(--zoom))";

                    d.AddConfirmCancelButton();
                    d.EnterConfirms = true;
                }).Result;

            // Only the Confirm button continues; cancelling or closing the dialog leaves the text
            // untouched.
            if (result is not null && result.BtnId is not null && result.BtnId.ButtonId == SDialogButtonId.Confirm)
            {
                await Task.Delay(1);

                // If Data is not a sequence of TextDto, nothing is changed or sent.
                var selectedTexts = result.Data as IEnumerable<miteRen.Common.DTOs.TextDto>;

                if (selectedTexts is not null)
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (var item in selectedTexts)
                    {
                        try
                        {
                            // Each selected text becomes one line of HTML; if the RTF conversion
                            // throws, the raw content is appended instead.
                            sb.AppendLine(RtfPipe.Rtf.ToHtml(item.Content));
                        }
                        catch
                        {
                            sb.AppendLine(item.Content);
                        }
                    }

                    // The selection replaces the existing text rather than being added to it.
                    ViewModel.Document.DeliveryNoteText = sb.ToString();
                    await OnDocumentChanged();
                }
            }
        }

        private Task OnValueChanged(string value)
        {
            ViewModel.Document.DeliveryNoteText = value;
            return OnDocumentChanged();
        }

        private async Task OnDocumentChanged()
        {
            // In read-only mode changes stay in memory only.
            if (!ReadOnly)
            {
                UpdateDeliveryNoteTextsCommand cmd = new UpdateDeliveryNoteTextsCommand()
                {
                    DeliveryNoteId = ViewModel.Document.Id,
                    DeliveryNoteText = ViewModel.Document.DeliveryNoteText
                };

                await Mediator.Send(cmd);
            }
        }

        /// <summary>
        /// Public so a parent can force a re-render from outside the renderer's context.
        /// </summary>
        public async Task Refresh()
        {
            await this.InvokeAsync(StateHasChanged);
            await Task.Delay(1);
        }

        private static bool IsRtf(string value)
        {
            return value.StartsWith(@"{\rtf1", StringComparison.OrdinalIgnoreCase);
        }

        private static string ConvertRtfToHtml(string rtf)
        {
            var currentRtf = rtf;
            var html = rtf;

            // Example: RTF whose HTML output contains only another complete RTF block (inside
            // tags) is converted again; after at most eight conversions, or once no nested block
            // is found, the last HTML is returned.
            for (var i = 0; i < 8; i++)
            {
                html = RtfPipe.Rtf.ToHtml(currentRtf);

                if (!TryExtractNestedRtf(html, out var nestedRtf))
                {
                    break;
                }

                currentRtf = nestedRtf;
            }

            return html;
        }

        private static bool TryExtractNestedRtf(string html, out string nestedRtf)
        {
            nestedRtf = string.Empty;
            // Entities are decoded so that encoded braces and backslashes are matched as literal
            // characters.
            var decodedHtml = System.Net.WebUtility.HtmlDecode(html);
            var start = decodedHtml.IndexOf(@"{\rtf1", StringComparison.OrdinalIgnoreCase);

            if (start < 0)
            {
                return false;
            }

            var depth = 0;
            var end = -1;

            // Walks from the opening brace and counts unescaped braces until the depth returns to
            // zero. For "<p>{\rtf1 {\b x}}</p>" the depths run 1, 2, 1, 0, so end is the last
            // brace before "</p>".
            for (var i = start; i < decodedHtml.Length; i++)
            {
                var current = decodedHtml[i];

                if (current != '{' && current != '}')
                {
                    continue;
                }

                if (IsEscaped(decodedHtml, i))
                {
                    continue;
                }

                depth += current == '{' ? 1 : -1;

                if (depth == 0)
                {
                    end = i;
                    break;
                }
            }

            // Fails if the braces never balance or if any visible text sits before or after the
            // block, so RTF mixed into real content is not extracted.
            if (end < 0 ||
                ContainsVisibleText(decodedHtml.AsSpan(0, start)) ||
                ContainsVisibleText(decodedHtml.AsSpan(end + 1)))
            {
                return false;
            }

            nestedRtf = decodedHtml[start..(end + 1)];
            return true;
        }

        private static bool IsEscaped(string value, int index)
        {
            var backslashCount = 0;

            // An odd run of backslashes escapes the brace: "\{" is escaped, while "\\{" is a
            // literal backslash followed by a real brace.
            for (var i = index - 1; i >= 0 && value[i] == '\\'; i--)
            {
                backslashCount++;
            }

            return backslashCount % 2 != 0;
        }

        private static bool ContainsVisibleText(ReadOnlySpan<char> html)
        {
            var isInsideHtmlTag = false;

            // Characters from '<' to '>' count as tag content; any non-whitespace character
            // outside a tag counts as visible text.
            foreach (var current in html)
            {
                if (current == '<')
                {
                    isInsideHtmlTag = true;
                    continue;
                }

                if (current == '>')
                {
                    isInsideHtmlTag = false;
                    continue;
                }

                if (!isInsideHtmlTag && !char.IsWhiteSpace(current))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
