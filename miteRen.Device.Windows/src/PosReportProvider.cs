/*
 * Supplies image and size data for DevExpress-based POS report layouts. The contactless image
 * comes from a PNG resource embedded in the miteRen.Device.Common assembly. Sizes are converted
 * from points into tenths of a millimetre or into pixels.
 */
using System.Runtime.Versioning;
using System.Drawing;using DevExpress.Drawing;
using System.Reflection;
using DevExpress.XtraPrinting.Drawing;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

[SupportedOSPlatform("windows6.1")]
public class PosReportProvider : IPosReportProvider
{
    public ImageSource GetContactlessImage()
    {
        Assembly assembly = Assembly.Load("miteRen.Device.Common");

        List<string> names = new List<string>();
        // The first resource whose name contains "png" is used. If there is none, First() below
        // throws.
        names.AddRange(assembly.GetManifestResourceNames().Where(w => w.Contains("png")));
        var resourceNames = names.ToArray(); 
        
        Image image = default!;

        if (assembly != null)
        {
            using Stream? stream = assembly.GetManifestResourceStream(resourceNames.First());
            if (stream != null)
            {
                using StreamReader reader = new StreamReader(stream);
                using Image loaded = Image.FromStream(stream);
                // Image.FromStream needs its stream kept open for as long as the image is used.
                // Copying into a new Bitmap lets the image outlive the stream and the loaded
                // image, which are disposed here.
                image = new Bitmap(loaded);
            }
        }

        return new ImageSource(image);
    }

    public SizeF GetImageSize(ImageSource imageSource)
    {
        var size = imageSource.GetImageSize(true, false);

        // Points are converted to millimetres and multiplied by 10, giving tenths of a millimetre.
        // Example: 72 pt = 25.4 mm, which gives 254.
        return new SizeF(DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(size.Width, GraphicsUnit.Point, GraphicsUnit.Millimeter) * 10f,
            DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(size.Height, GraphicsUnit.Point, GraphicsUnit.Millimeter) * 10f);

    }
    
    public (int width, int height) GetImageSizeInPx(byte[] data)
    {
        ImageSource imageSource = new ImageSource(false, data);

        // The point size is converted to pixels and truncated to int.
        return ((int)DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(imageSource.GetImageSize(true, false).Width, GraphicsUnit.Point,
                GraphicsUnit.Pixel) ,
            (int)DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(imageSource.GetImageSize(true, false).Height, GraphicsUnit.Point, 
                GraphicsUnit.Pixel) );
    }

    public float GetTextHeight(DevExpress.Drawing.DXFont font)
    {
        // The font size is converted the same way. Example: 10 pt is about 3.53 mm, which gives
        // about 35.3.
        return DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(font.Size, GraphicsUnit.Point, GraphicsUnit.Millimeter) * 10f;
    }
}
