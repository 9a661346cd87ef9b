/*
 * Report setting enums: language, paper type (A4 or Thermo80mm) and report type; each starts at 0.
 */
namespace miteRen.Common.Enumerations.Report
{
    public enum Language
    {
        Slovenian,
        English,
        Croatian
    }

    public enum PaperType
    {
        A4,
        Thermo80mm
    }

    public enum ReportType
    {
        Invoice,
        DeliveryNote
    }
}
