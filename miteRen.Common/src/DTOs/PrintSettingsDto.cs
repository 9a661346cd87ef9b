/*
 * Chosen printer, report and A4 report names, with SaveToContext on by default.
 */
namespace miteRen.Common.DTOs
{
    public class PrintSettingsDto
    {
        public string SelectedPrinter { get; set; } = string.Empty;
        public string SelectedReport { get; set; } = string.Empty;
        public string SelectedA4Report { get; set; } = string.Empty;
        public bool SaveToContext { get; set; } = true;
    }
}
