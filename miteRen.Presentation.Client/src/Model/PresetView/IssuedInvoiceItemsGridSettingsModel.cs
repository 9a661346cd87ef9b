/*
 * Combines the shared GridColumnsModel base with the issued-invoice item columns, which start from
 * their defaults.
 */
namespace miteRen.Presentation.Client.Model.PresetView;

[Serializable]
public class IssuedInvoiceItemsGridSettingsModel:GridColumnsModel
{
    public IssuedInvoiceItemsGridColumnsModel Columns { get; set; } = new IssuedInvoiceItemsGridColumnsModel();
}
