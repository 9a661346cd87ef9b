using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Presentation.Client.Services;

// Added for the build: CalculateDiscounts (PosPrintService.Calculations.cs) calls AddDiscount with the
// dictionary it collects discount lines in; CalculateDiscountVAT (PosPrintService.DefaultReport.cs) does the
// accumulation on a LocalData that holds that dictionary.
public partial class PosPrintService
{
    private void AddDiscount(decimal discountPercent, decimal discountBase, decimal discountBaseWithoutVAT,
        Dictionary<decimal, ReportDocumentDiscount> discountsByPercent)
    {
        var localData = new LocalData<ReportInvoiceData, ReportInvoiceItem> { discountsByPercent = discountsByPercent };
        CalculateDiscountVAT(discountPercent, discountBase, discountBaseWithoutVAT, ref localData);
    }

    private struct LocalData<T, TItem> where T : ReportBaseData<TItem> where TItem : ReportBaseItem
    {
        public Dictionary<decimal, ReportDocumentDiscount> discountsByPercent;
    }
}
