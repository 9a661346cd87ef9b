/*
 * Shows Value as a QR code: the SVG is generated once at initialization, encoded as base64, and
 * rendered as a 300-pixel data-URI image.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Helpers;

namespace miteRen.Common.UI.Shared.Components.Dialog
{
    public class SQRDialog : ComponentBase
    {
        [Parameter]
        public string Value { get; set; } = string.Empty;

        private string QR { get; set; } = string.Empty;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Generated only in OnInitialized, so a Value passed in after the first initialization
            // does not change the rendered code.
            QR = miteRen.Common.Helpers.QRHelper.GenerateQrCodeBase64Svg(Value);
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "img");
            __builder.AddAttribute(1, "src", "data:image/svg+xml;base64," + QR);
            __builder.AddAttribute(2, "style", "width:300px;height:300px;");
            __builder.CloseElement();
        }
    }
}
