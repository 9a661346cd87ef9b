/*
 * Lists printable reports in a single-select grid and prints the one the user picks. The render
 * tree nests a full-width layout, a three-row left panel with a menu button and title, and a grid
 * whose toolbar print button is enabled only while a row is selected. Selecting a row stores its
 * report id. Printing id 0 fetches inventory weights through the mediator, buffers them into a
 * list and passes them to the view model's print container, showing a message box if anything
 * throws.
 */
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Model.Reports;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MediatR;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterReportsState : ComponentBase
{
    /// <summary>
    /// Must be cascaded before printing, because PrintContainer dereferences it with the
    /// null-forgiving operator.
    /// </summary>
    [CascadingParameter] public RegisterViewModel? ViewModel { get; set; }
    [Parameter] public EventCallback OnNavigationClicked { get; set; }

    public Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout? LayoutRef { get; set; }
    private int? SelectedReport { get; set; }
    /// <summary>
    /// Reads through the view model on each access, so it sees whichever container the view model
    /// holds at print time.
    /// </summary>
    private Presentation.Client.Shared.Components.Print.PrintContainer? PrintContainer => ViewModel!.PrintContainer;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout>(0);
        // At 100 percent the left content takes the whole width, and no right content is passed.
        builder.AddComponentParameter(1, "LeftWidthPercent", 100m);
        builder.AddComponentParameter(2, "LeftContent", (RenderFragment)BuildLeftContent);
        // Stores the rendered layout instance in LayoutRef after each render so it can be used
        // from code.
        builder.AddComponentReferenceCapture(3, value => LayoutRef = (Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout)value);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<style>\r\n    .report-content {\r\n        padding: 10px;\r\n    }\r\n</style>");
    }

    private void BuildLeftContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterLayoutLeft>(0);
        builder.AddComponentParameter(1, "LayoutHeight", "calc(100vh / var(--zoom))");
        // The first row is given an empty fragment, so it renders nothing.
        builder.AddComponentParameter(2, "Row1", (RenderFragment)(_ => { }));
        builder.AddComponentParameter(3, "Row2", (RenderFragment)BuildNavigationRow);
        builder.AddComponentParameter(4, "Row3", (RenderFragment)BuildReportGrid);
        builder.CloseComponent();
    }

    private void BuildNavigationRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SFlatButton>(0);
        builder.AddComponentParameter(1, "Class", "btn-menu");
        // Clicking the burger button just forwards to the parent's OnNavigationClicked callback.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigationClicked));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(0, "<img src=\"_content/miteRen.Common.UI/ico/burger-menu.svg\" class=\"menu-button-icon\">")));
        builder.CloseComponent();

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "navigationTitle");
        builder.AddContent(6, Loc.GetReportsTitle());
        builder.CloseElement();
    }

    private void BuildReportGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<ReportTypeModel>>(0);
        // Binds to ReportList, which OnInitialized fills with the available reports.
        builder.AddComponentParameter(1, "Data", ReportList);
        builder.AddComponentParameter(2, "SelectionMode", GridSelectionMode.Single);
        // Using this component as the receiver makes it re-render after a selection, which
        // refreshes the print button's Enabled state.
        builder.AddComponentParameter(3, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<ReportTypeModel>>(this, OnSelectionChanged));
        builder.AddComponentParameter(4, "GridToolBarTemplate", (RenderFragment)BuildGridToolBar);
        builder.AddComponentParameter(5, "GridColumns", (RenderFragment)BuildGridColumns);
        builder.CloseComponent();
    }

    private void BuildGridToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SPrimaryButton>(0);
        // With no selected row, SelectedReport is null and the button stays disabled.
        builder.AddComponentParameter(1, "Enabled", SelectedReport.HasValue);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrintClicked));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, Loc.GetReportsPrint())));
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        // The field is matched by name against ReportTypeModel, so renaming that property breaks
        // this column.
        builder.AddComponentParameter(1, "Field", "ReportName");
        builder.AddComponentParameter(2, "Title", Loc.GetReportsName());
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Holds a single entry with id 0, which is the id OnPrintClicked maps to the inventory
        // report.
        ReportList =
        [
            new ReportTypeModel
            {
                ReportId = 0,
                ReportName = Loc.GetReportsInventoryTitle()
            }
        ];
    }

    private void OnSelectionChanged(IEnumerable<ReportTypeModel> selection)
    {
        // An emptied selection yields null and disables printing, while picking the inventory row
        // yields 0.
        SelectedReport = selection.FirstOrDefault()?.ReportId;
    }

    private async Task OnPrintClicked()
    {
        // Only id 0 is handled, so any other id, or null, makes the click do nothing.
        if (SelectedReport == 0)
        {
            await PrintInventoryReport();
        }
    }

    private async Task PrintInventoryReport()
    {
        try
        {
            var query = new GetInventoryWeightsQuery();
            // The result is an async stream, which is read to the end into a list before anything
            // is printed.
            var inventoryWeightsResult = await Mediator.Send(query);

            var inventoryWeights = new List<InventoryWeightDto>();
            await foreach (var item in inventoryWeightsResult)
            {
                inventoryWeights.Add(item);
            }

            // If no container is available, the data is still fetched but nothing is printed and
            // no message is shown.
            if (PrintContainer != null)
            {
                await PrintContainer.PrintAsPdfA4(inventoryWeights);
            }
        }
        catch (Exception ex)
        {
            // Any exception, from the query, the enumeration or printing, is shown to the user
            // with its message instead of propagating.
            await DialogService.ShowMessageBox(
                Loc.GetExceptionTitle(),
                ex.Message,
                "OK"
            );
        }
    }

    [Inject] private ISDialogService DialogService { get; set; } = default!;
    [Inject] private IMediator Mediator { get; set; } = default!;
    [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// Starts empty so the grid never receives null data before OnInitialized runs.
    /// </summary>
    private List<ReportTypeModel> ReportList { get; set; } = [];

}
