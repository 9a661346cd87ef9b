/*
 * Label positions for a barcode; Both equals Above plus Below (1 + 2).
 */
namespace miteRen.Device.Common.Emitters
{
    public enum BarLabelPrintPosition
    {
        None = 0,
        Above = 1,
        Below = 2,
        Both = 3
    }
}
