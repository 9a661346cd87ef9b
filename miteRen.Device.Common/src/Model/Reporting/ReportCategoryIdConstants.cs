namespace miteRen.Device.Common.Model.Reporting;

/// <summary>
/// Category ids of the report field metadata, the same values the invoice data spells out.
/// </summary>
public static class ReportCategoryIdConstants
{
    public const string DOCUMENT_INFORMATION_CATEGORY_ID = "000";
    public const string ITEMS_CATEGORY_ID = "100";
    public const string DOCUMENT_DISCOUNTS_CATEGORY_ID = "300";
    public const string DOCUMENT_TAXES_CATEGORY_ID = "310";
    public const string ISSUER_INFORMATION_CATEGORY_ID = "320";
}
