/*
 * Contract for measuring text and images for report layout using DevExpress types, and for
 * supplying the contactless image.
 */
using DevExpress.Drawing;
using DevExpress.XtraPrinting.Drawing;
using System.Drawing;

namespace miteRen.Device.Common.Interfaces
{
    public interface IPosReportProvider
    {
        float GetTextHeight(DXFont font);
        SizeF GetImageSize(ImageSource imageSource);
        (int width, int height) GetImageSizeInPx(byte[] data);
        ImageSource GetContactlessImage();
    }
}
