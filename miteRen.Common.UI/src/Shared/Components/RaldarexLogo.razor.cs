/*
 * Supplies the source, alt text and inline styles for a logo image. The container style positions
 * it through text alignment and four paddings, and the image style fixes its width and height.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class RaldarexLogo : ComponentBase
{
    #region Parameters

    [Parameter] public string ImageSource { get; set; }
    /// <summary>
    /// An explicit ImageSource always wins; only when it is null or empty does IsWhite choose
    /// between the two bundled SVG files.
    /// </summary>
    public string Src
    {
        get
        {
            if (!string.IsNullOrEmpty(ImageSource))
            {
                return ImageSource;
            }

            return IsWhite
                ? "_content/miteRen.Common.UI/images/sollaren_logo_white.svg"
                : "_content/miteRen.Common.UI/images/sollaren_logo.svg";
        }
    }
    [Parameter] public string Alt { get; set; } = "Logo";
    [Parameter] public bool IsWhite { get; set; }

    [Parameter] public string Align { get; set; } = "right";

    [Parameter] public string Width { get; set; } = "100px";
    [Parameter] public string Height { get; set; } = "29px";

    [Parameter] public string PaddingTop { get; set; } = "30px";
    [Parameter] public string PaddingBottom { get; set; } = "0px";
    [Parameter] public string PaddingRight { get; set; } = "30px";
    [Parameter] public string PaddingLeft { get; set; } = "0px";

    #endregion

    #region Private Members

    /// <summary>
    /// Parameter values are inserted verbatim into the CSS, so each must already be a valid CSS
    /// value such as "30px"; with the defaults this yields text-align:right, padding-top:30px and
    /// padding-right:30px.
    /// </summary>
    private string ContainerStyle => $"width:100%;text-align:{Align};padding-top:{PaddingTop};padding-bottom:{PaddingBottom};padding-right:{PaddingRight};padding-left:{PaddingLeft};";
    private string ImageStyle => $"width:{Width};height:{Height};";

    #endregion
}
