using miteRen.Common.Interfaces;
using miteRen.Device.Common.Model.Certificate;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Pages.Test;

public partial class CertificateSelectionDialog : ComponentBase, IComponentDataProvider
{
    /// <summary>
    /// Seznam certifikatov na grid
    /// </summary>
    [Parameter]
    public IEnumerable<PosCertificateItem> GridData { get; set; } = [];
    /// <summary>
    /// Izbrani elementi
    /// </summary>
    public IEnumerable<PosCertificateItem> SelectedItems { get; set; } = [];
    /// <summary>
    /// Parameter za nastavljanje širine dialoga
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "max(80vw, 600px)";

    /// <summary>
    /// Parameter za nastavljanje višine dialoga
    /// </summary>
    [Parameter]
    public string Height { get; set; } = "max(80vh, 600px)";

    /// <summary>
    /// Get izbranih elementov
    /// </summary>
    public async Task<object> GetComponentData()
    {
        // Returns the grid's selected rows; single selection mode gives at most one item, and none
        // gives an empty sequence.
        return await Task.FromResult(SelectedItems);
    }

}
