/*
 * Carries header and footer texts, both empty by default, and a read-only flag that starts false.
 */
namespace miteRen.Presentation.Client.Model.Invoice;

public class InvoiceAdditionalDataModel
{
    public bool IsReadOnly { get; set; } = false;
    public string HeaderDescription { get; set; } = string.Empty;
    public string FooterDescription { get; set; } = string.Empty;
}
