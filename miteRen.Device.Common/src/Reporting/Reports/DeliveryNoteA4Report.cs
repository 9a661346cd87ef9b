/*
 * Builds an A4 delivery-note report for a single delivery note, entirely in the constructor. The
 * note's footer text is converted, the note is bound as the only row of a data source, and
 * sections are then added in order: header, item detail, optional discount, tax and reverse-tax
 * sections, a payment section, an empty detail, the A4 footer and a page footer.
 */
using System;
using System.Linq;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model.Reporting;
using miteRen.Device.Common.Utilities;

namespace miteRen.Device.Common.Reporting.Reports;

public class DeliveryNoteA4Report : BaseReport<ReportDeliveryNoteData, ReportDeliveryNoteItem, ReportDeliveryNoteData>
{
    protected override ReportDeliveryNoteData Data { get; set; }
    protected override int SummaryCharCount => 63;

    public DeliveryNoteA4Report(
        IPosReportProvider posReportProvider,
        IZenmerexStringLocalizerFactory localizerFactory,
        Country country,
        PosReportModel model,
        ReportDeliveryNoteData data)
        : base(posReportProvider, localizerFactory, model, country, model.Language,
               model.DashedLine, model.BoldText, model.DisplayFreeItemsSeparately)
    {
        // If the RTF-to-HTML conversion throws, the exception is swallowed and FooterDescription
        // keeps its original text.
        try
        {
            data.FooterDescription = RtfPipe.Rtf.ToHtml(data.FooterDescription, null);
        }
        catch (Exception) { }

        DashedLine = model.DashedLine;
        BoldText = model.BoldText;
        HeaderMode = model.DocumentHeadMode;
        Data = data;

        // The note is wrapped in a one-element collection so that DataMember "DeliveryNotes"
        // resolves to it; the item detail below binds "Items" beneath this source.
        DataSource = new ReportDeliveryNotesDataSource { DeliveryNotes = [data] };
        DataMember = "DeliveryNotes";

        var reportHeader = AddReportHeader();
        // The header spans the full character line, CharWidth times CharCount.
        reportHeader.HeaderDataWidth = CharWidth * CharCount;

        // A non-empty internal number selects a different title expression; null and empty both
        // take the second one.
        if (!string.IsNullOrEmpty(data.InternalDeliveryNoteNumber))
            reportHeader.DocumentTitle = Localizer.GetReportDeliveryNoteTitle("#010# + '.' + #017#");
        else
            reportHeader.DocumentTitle = Localizer.GetReportDeliveryNoteTitle("#013# + '.' + #017#");

        reportHeader.BuildHeader(model, data);

        var detail = new BaseReportDetail<ReportDeliveryNoteData, ReportDeliveryNoteItem>(
            this, "Items", DataSource, "Items", DataMember,
            Font, Padding, CharCount, CharWidth, CharHeight, LayoutWidth, data,
            DashedLine, BoldText, model.DisplayDiscountSection, true);
        detail.BuildItemsReportDetail(model, data, "DetailReport", "DetailReportDetail");

        // Discounts appear only when the note has them and the model enables the section.
        if (data.HasDiscounts && model.DisplayDiscountSection)
            BuildDiscounts(data.Customer.VATLiabilityBool);
        if (data.HasTaxes)
            BuildTaxes();
        if (data.HasReverseTaxes)
            BuildReverseTaxes();

        BuildForPayment();

        ReportHelper.AddEmptyDetail(this);

        var footer = AddReportFooterA4();
        // If the footer has no "LastPageFooter" control, nothing is resized.
        var additionalFooter = footer.Controls.OfType<XRControl>()
            .FirstOrDefault(c => c.Name == "LastPageFooter");
        if (additionalFooter != null)
            additionalFooter.WidthF = CharWidth * CharCount;

        BuildFooter(footer, model, data, true);

        ReportHelper.AddPageFooter(this);
    }
}
