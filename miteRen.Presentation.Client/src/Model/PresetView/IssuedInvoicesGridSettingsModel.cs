/*
 * Combines the shared GridColumnsModel base with the issued-invoice columns, which start from
 * their defaults.
 */
namespace miteRen.Presentation.Client.Model.PresetView;

[Serializable]
public class IssuedInvoicesGridSettingsModel:GridColumnsModel
{
    public IssuedInvoicesGridColumnsModel Columns { get; set; } = new IssuedInvoicesGridColumnsModel();
}
