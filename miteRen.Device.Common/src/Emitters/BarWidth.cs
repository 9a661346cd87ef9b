/*
 * Bar widths as raw values 2 to 6; Default is 4.
 */
namespace miteRen.Device.Common.Emitters
{
    public enum BarWidth
    {
        Thinnest = 2,
        Thin = 3,
        Default = 4,
        Thick = 5,
        Thickest = 6
    }
}
