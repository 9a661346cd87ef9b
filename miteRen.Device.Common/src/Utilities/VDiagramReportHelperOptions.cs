/*
 * Settable options; a new instance starts with DPI 254, ConversionFactor 100 and
 * DefaultElementPadding 5.
 */
namespace miteRen.Device.Common.Utilities {
    public class VDiagramReportHelperOptions {
        public float DPI { get; set; } = 254;
        public decimal ConversionFactor { get; set; } = 100;
        public int DefaultElementPadding { get; set; } = 5;
    }
}
