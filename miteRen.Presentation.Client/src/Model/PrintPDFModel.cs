namespace miteRen.Presentation.Client.Model
{
    /// <summary>
    /// The PDF to print as the register screens pass it on: the common model plus the report it
    /// was exported from.
    /// </summary>
    public class PrintPDFModel : miteRen.Common.Models.PrintPDFModel
    {
        public DevExpress.XtraReports.UI.XtraReport? Report { get; set; }
    }
}
