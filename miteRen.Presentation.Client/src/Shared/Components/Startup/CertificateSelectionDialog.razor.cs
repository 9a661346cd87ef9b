/*
 * Shows the available certificates in a single-select grid and lets whatever hosts the dialog read
 * and validate the choice. The grid reports selection changes back into SelectedItems.
 * GetComponentData hands that selection out, and IsValid accepts only exactly one selected row.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Device.Common.Model.Certificate;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public partial class CertificateSelectionDialog : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject] private IToastService ToastService { get; set; } = null!;
    [Inject] private ICompanyInfoProvider infoProvider { get; set; } = null!;
    [Inject] private ClientLocalizer ClientLoc { get; set; } = null!;
    [Inject] private CommonLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Supplied by the host. Defaults to an empty list, so the grid renders with no rows rather
    /// than failing.
    /// </summary>
    [Parameter] public IEnumerable<PosCertificateItem> GridData { get; set; } = new List<PosCertificateItem>();
    /// <summary>
    /// Not a parameter: the selection lives in this component and starts empty.
    /// </summary>
    public IEnumerable<PosCertificateItem> SelectedItems { get; set; } = new List<PosCertificateItem>();
    [Parameter] public string Width { get; set; } = "max(80vw, 600px)";
    [Parameter] public string Height { get; set; } = "max(80vh, 600px)";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<PosCertificateItem>>(0);
        builder.AddComponentParameter(1, "Data", GridData);
        builder.AddComponentParameter(2, "SelectionMode", GridSelectionMode.Single);
        builder.AddComponentParameter(3, "FilterMode", GridFilterMode.None);
        // With virtual scrolling, rows are loaded in pages of 20 at a fixed height of 50 inside a
        // 70vh grid.
        builder.AddComponentParameter(4, "RowHeight", 50m);
        builder.AddComponentParameter(5, "PageSize", 20);
        builder.AddComponentParameter(6, "Height", "70vh");
        builder.AddComponentParameter(7, "ScrollMode", GridScrollMode.Virtual);
        builder.AddComponentParameter(8, "SelectedItems", SelectedItems);
        builder.AddComponentParameter(9, "SelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<PosCertificateItem>>(this, items => SelectedItems = items));
        builder.AddComponentParameter(10, "GridToolBarTemplate", (RenderFragment)(toolbarBuilder =>
        {
            toolbarBuilder.OpenComponent<GridSearchBox>(11);
            toolbarBuilder.AddComponentParameter(12, "Placeholder", Loc.GetCommonTextSearch2());
            toolbarBuilder.AddComponentParameter(13, "Width", "200px");
            // Searching waits 300 ms after the last keystroke before it filters.
            toolbarBuilder.AddComponentParameter(14, "DebounceDelay", 300);
            toolbarBuilder.CloseComponent();
        }));
        builder.AddComponentParameter(15, "GridColumns", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridCheckboxColumn>(16);
            columnsBuilder.AddComponentParameter(17, "SelectAll", false);
            // Rows are selected only through their checkbox, not by clicking the row. SelectAll is
            // false, so no header checkbox is shown.
            columnsBuilder.AddComponentParameter(18, "CheckBoxOnlySelection", true);
            columnsBuilder.CloseComponent();
            columnsBuilder.AddMarkupContent(19, "\r\n        ");
            columnsBuilder.OpenComponent<GridColumn>(20);
            columnsBuilder.AddComponentParameter(21, "Field", "Id");
            columnsBuilder.AddComponentParameter(22, "Title", Loc.GetCommonTextId());
            columnsBuilder.CloseComponent();
            columnsBuilder.AddMarkupContent(23, "\r\n        ");
            columnsBuilder.OpenComponent<GridColumn>(24);
            columnsBuilder.AddComponentParameter(25, "Field", "Name");
            columnsBuilder.AddComponentParameter(26, "Title", Loc.GetCommonTextName());
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public async Task<object> GetComponentData()
    {
        // Returns the selection as object. The caller must cast it back to
        // IEnumerable<PosCertificateItem>.
        return await Task.FromResult(SelectedItems);
    }

    public async Task<bool> IsValid()
    {
        // Earlier toasts are cleared first so repeated attempts don't stack errors.
        ToastService.Clear();
        
        // Both zero and several selected rows fail, with an error toast whose Duration is set to
        // zero.
        if (SelectedItems.Count() != 1)
        {
            ToastService.Error(ClientLoc.GetCertificateSelectOne(), options => { options.Duration = TimeSpan.Zero; });
            return await Task.FromResult(false);
        }

        return await Task.FromResult(true);
    }
}
