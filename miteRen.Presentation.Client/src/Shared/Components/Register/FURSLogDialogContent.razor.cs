/*
 * Renders the body of a dialog for one FURS log entry: a localized label, a read-only Telerik text
 * area holding the entry's formatted request JSON, and an error section. The error section appears
 * only when the entry has an error code, and shows that code followed by the error message. The
 * style block comes last and gives the text area its fixed height. FURSLog must be set before
 * rendering, because the render tree reads its members without a null check.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class FURSLogDialogContent : ComponentBase
    {
        /// <summary>
        /// The second selector reaches the textarea element inside the Telerik component, whose
        /// outer element receives the FURSLogTextArea class, so both get the same 550px height.
        /// </summary>
        private const string Styles =
            "<style>\r\n" +
            "    .FURSLogTextArea {\r\n" +
            "        height: 550px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .FURSLogTextArea textarea {\r\n" +
            "        height: 550px;\r\n" +
            "    }\r\n" +
            "</style>";

        [Inject]
        private ClientLocalizer Loc { get; set; }

        [Parameter]
        [EditorRequired]
        public FURSLogDto FURSLog { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, Loc.GetFURSLogRequest());
            builder.AddContent(2, ":");
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenComponent<TelerikTextArea>(4);
            builder.AddComponentParameter(5, "Value", FURSLog.FormattedRequestJson);
            builder.AddComponentParameter(6, "ReadOnly", true);
            builder.AddComponentParameter(7, "Class", "FURSLogTextArea");
            builder.CloseComponent();

            // Null and empty codes both count as no error, so a log with ErrorCode "" shows only
            // the request.
            if (!string.IsNullOrEmpty(FURSLog.ErrorCode))
            {
                builder.OpenElement(8, "span");
                builder.AddContent(9, Loc.GetFURSLogErrorMessage());
                builder.AddContent(10, " (");
                builder.AddContent(11, FURSLog.ErrorCode);
                builder.AddContent(12, "):");
                builder.CloseElement();
                builder.AddMarkupContent(13, "\r\n    ");
                builder.OpenElement(14, "span");
                builder.AddContent(15, FURSLog.ErrorMessage);
                builder.CloseElement();
            }

            builder.AddMarkupContent(16, Styles);
        }
    }
}
