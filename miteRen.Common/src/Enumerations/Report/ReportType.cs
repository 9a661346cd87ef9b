/*
 * Lists report kinds numbered from zero, so an unset value reads as Invoice.
 */
namespace miteRen.Common.Enumerations.Report;

public enum ReportType 
{
    Invoice = 0,
    DeliveryNote = 1,
    GiftCard = 2,
    RegisterFinish = 3,
    IssueNote = 4,
    Inventory = 5
}
