/*
 * Lists the FURS log entries of the cascaded invoice view model in a tree list with columns for
 * time, error code, error message and request. When a different model instance arrives, the list
 * is cleared and reloaded from that model. A version counter discards the results of loads that a
 * newer load has overtaken. Clicking a request, or a non-empty error message, asks the model's
 * dialog service to open the log dialog for that entry. Selection changes go to the parent with
 * the entry count, and parents can force a reload through Refresh.
 */
using System.Collections.ObjectModel;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.TreeList;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class InvoiceFursLogPreview : ComponentBase, IDisposable
    {
        private const string Styles =
            "<style>\r\n" +
            "    .invoicePrintCopies {\r\n" +
            "        max-height: 100%;\r\n" +
            "        height: 100%;\r\n" +
            "        border-style: none;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .k-grid .k-alt, .k-grid-header {\r\n" +
            "        background-color: #FCFCFC;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .hCenter {\r\n" +
            "        text-align: center !important;\r\n" +
            "        vertical-align: middle;\r\n" +
            "        height: 100% !important;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .hRight {\r\n" +
            "        text-align: right !important;\r\n" +
            "        vertical-align: middle;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    table {\r\n" +
            "        font-family: \"Open Sans\";\r\n" +
            "        border-collapse: collapse;\r\n" +
            "        border: none;\r\n" +
            "        width: 100%;\r\n" +
            "        background-color: white;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .invoicePrintCopies th {\r\n" +
            "        background: #FCFCFC 0% 0% no-repeat padding-box;\r\n" +
            "        text-align: left !important;\r\n" +
            "        font: normal normal 600 14px/19px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "        opacity: 1;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .invoicePrintCopies td {\r\n" +
            "        background-color: white;\r\n" +
            "        font-size: 14px;\r\n" +
            "        font: normal normal normal 14px/19px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .tcolumn {\r\n" +
            "        flex: 33.33%;\r\n" +
            "        text-align: center;\r\n" +
            "        margin: 0px;\r\n" +
            "        align-self: center;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .tcontainer {\r\n" +
            "        display: flex;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconDeleteColor {\r\n" +
            "        color: red !important;\r\n" +
            "        padding: 0px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconDeleteColor .k-icon {\r\n" +
            "        font-size: 24px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconRedColor {\r\n" +
            "        color: red !important;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconBlueColor {\r\n" +
            "        color: #0072BC !important;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconRedColor .k-icon {\r\n" +
            "        font-size: 22px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .iconBlueColor .k-icon {\r\n" +
            "        font-size: 22px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .btnItemName {\r\n" +
            "        padding-left: 2px !important;\r\n" +
            "        padding-right: 2px !important;\r\n" +
            "        font: normal normal 500 14px/19px Open Sans !important;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    th.FursHeader:hover, th.FursHeader:active {\r\n" +
            "        border-right-color: unset;\r\n" +
            "        border-right-style: unset;\r\n" +
            "        border-right-width: unset;\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// Holds the model instance last loaded and is compared by reference, so a new instance
        /// reloads even if it equals the old one. It starts null, so a first parameters pass with a
        /// null model does not reload.
        /// </summary>
        private RegisterInvoiceViewModel LastInvoiceModel { get; set; }

        [CascadingParameter]
        public RegisterInvoiceViewModel InvoiceModel { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        [Parameter]
        public string LeftRightBorderWidth { get; set; } = "5px";

        /// <summary>
        /// The tuple carries the selected entry, which is null for an empty selection, and the
        /// number of entries currently loaded.
        /// </summary>
        [Parameter]
        public EventCallback<(FURSLogDto, int)> SelectedLogChanged { get; set; }

        /// <summary>
        /// Logs is never reassigned, only cleared and refilled, so the Data parameter given to the
        /// tree list refers to the same instance across reloads.
        /// </summary>
        private ObservableCollection<FURSLogDto> Logs { get; set; }
            = new ObservableCollection<FURSLogDto>();

        private FURSLogDto SelectedLog { get; set; }

        /// <summary>
        /// Only the first selected item is kept; an empty selection yields null, which is still
        /// forwarded.
        /// </summary>
        protected Task OnSelectedPrintCopyChanged(IEnumerable<FURSLogDto> selected)
        {
            SelectedLog = selected.FirstOrDefault();
            return SelectedLogChanged.InvokeAsync((SelectedLog, Logs.Count));
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // A null model that differs from the remembered one still triggers a reload, and that
            // reload only clears the list.
            if (!object.ReferenceEquals(LastInvoiceModel, InvoiceModel))
            {
                // Stored before awaiting the load, so a parameters pass arriving during the load
                // compares against the new instance and does not start a duplicate load.
                LastInvoiceModel = InvoiceModel;
                await RefreshInvoicePrintCopies();
            }
        }

        /// <summary>
        /// Incremented at the start of every load; a load whose captured value no longer matches
        /// after its await has been superseded and adds nothing.
        /// </summary>
        private int _loadVersion;

        protected async Task RefreshInvoicePrintCopies()
        {
            // For example, load A takes version 1 and awaits; load B then takes version 2 and
            // clears the list. When A's fetch returns, 1 differs from 2, so only B's entries
            // appear.
            var version = ++_loadVersion;
            // The list is cleared before the await so stale entries disappear at once, and it is
            // also cleared when the model is null.
            Logs.Clear();
            if (InvoiceModel == null)
            {
                return;
            }

            var logs = await InvoiceModel.GetFURSLogs();
            if (version != _loadVersion)
            {
                return;
            }

            // Null entries are skipped, so every item the column templates cast and read is
            // non-null.
            foreach (var log in logs)
            {
                if (log != null)
                {
                    Logs.Add(log);
                }
            }
        }

        private void RegisterInvoiceViewModel_OnInvoicePrintCopiesChanged(object sender,
            RegisterBaseViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> e)
        {
            RefreshInvoicePrintCopies().Wait();
        }

        void IDisposable.Dispose()
        {
            // do nothing
        }

        /// <summary>
        /// InvoiceModel is not checked here; rows exist only after a load from a non-null model,
        /// and a null model clears them.
        /// </summary>
        private Task ShowRequestJson(FURSLogDto log)
        {
            return InvoiceModel.PosDialogService.GetFursLogDialog(log);
        }

        /// <summary>
        /// This is the entry point for parents holding a component reference. It shares the version
        /// counter, so it supersedes any load still in flight.
        /// </summary>
        public Task Refresh()
        {
            return RefreshInvoicePrintCopies();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<STreeList<FURSLogDto>>(0);
            builder.AddComponentParameter(1, "Class", "invoicePrintCopies");
            builder.AddComponentParameter(2, "RowHeight", 50m);
            builder.AddComponentParameter(3, "Data", Logs);
            builder.AddComponentParameter(4, "SelectionMode", TreeListSelectionMode.None);
            // A new one-element list wraps SelectedLog on every render; its single element is null
            // until OnSelectedPrintCopyChanged sets it.
            builder.AddComponentParameter(5, "SelectedItems", new List<FURSLogDto> { SelectedLog });
            builder.AddComponentParameter(6, "SelectedItemsChanged",
                EventCallback.Factory.Create<IEnumerable<FURSLogDto>>(this, OnSelectedPrintCopyChanged));
            // ItemsField names the property on each entry that supplies its child rows in the tree
            // hierarchy.
            builder.AddComponentParameter(7, "ItemsField", "Logs");
            // The column definitions are supplied as a RenderFragment produced by BuildColumns.
            builder.AddAttribute(8, "TreeListColumns", (RenderFragment)BuildColumns);
            builder.CloseComponent();

            // Sequence numbers resume at 59, after the 9 to 58 used inside BuildColumns, so each
            // number belongs to one source location in this component.
            builder.AddMarkupContent(59, "\r\n\r\n\r\n\r\n");
            builder.AddMarkupContent(60, Styles);
        }

        /// <summary>
        /// Each column's template casts the row context to FURSLogDto and decides what the cell
        /// shows. Field only names the entry property the tree list associates with the column.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TreeListColumn>(9);
            builder.AddComponentParameter(10, "Width", "120px");
            builder.AddComponentParameter(11, "Field", "When");
            builder.AddComponentParameter(12, "Title", Loc.GetFURSLogWhen());
            builder.AddComponentParameter(13, "HeaderClass", "hRight FursHeader");
            builder.AddAttribute(14, "Template", (RenderFragment<object>)(context => cell =>
            {
                var log = (FURSLogDto)context;
                cell.OpenElement(15, "span");
                cell.AddAttribute(16, "class", "btnItemName");
                cell.AddContent(17, log.When);
                cell.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(18, "\r\n\r\n        ");

            builder.OpenComponent<TreeListColumn>(19);
            builder.AddComponentParameter(20, "Width", "120px");
            builder.AddComponentParameter(21, "Field", "ErrorCode");
            builder.AddComponentParameter(22, "Title", Loc.GetFURSLogErrorCode());
            builder.AddComponentParameter(23, "HeaderClass", "hRight FursHeader");
            builder.AddAttribute(24, "Template", (RenderFragment<object>)(context => cell =>
            {
                var log = (FURSLogDto)context;
                cell.OpenElement(25, "span");
                cell.AddAttribute(26, "class", "btnItemName");
                cell.AddContent(27, log.ErrorCode);
                cell.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(28, "\r\n\r\n        ");

            builder.OpenComponent<TreeListColumn>(29);
            builder.AddComponentParameter(30, "Width", "120px");
            builder.AddComponentParameter(31, "Field", "ErrorMessage");
            builder.AddComponentParameter(32, "Title", Loc.GetFURSLogErrorMessage());
            builder.AddComponentParameter(33, "HeaderClass", "hRight FursHeader");
            builder.AddAttribute(34, "Template", (RenderFragment<object>)(context => cell =>
            {
                var log = (FURSLogDto)context;
                // A null or empty message renders as plain text. A non-empty message becomes a
                // flat button that opens the log dialog, the same action as the request column.
                if (string.IsNullOrEmpty(log.ErrorMessage))
                {
                    cell.OpenElement(35, "span");
                    cell.AddAttribute(36, "class", "btnItemName");
                    cell.AddContent(37, log.ErrorMessage);
                    cell.CloseElement();
                    return;
                }

                cell.OpenComponent<SWhiteButton>(38);
                cell.AddComponentParameter(39, "Class", "btnItemName");
                cell.AddComponentParameter(40, "Shadow", false);
                cell.AddComponentParameter(41, "FillMode", "flat");
                cell.AddComponentParameter(42, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowRequestJson(log)));
                cell.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(44, log.ErrorMessage)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(45, "\r\n        ");

            builder.OpenComponent<TreeListColumn>(46);
            builder.AddComponentParameter(47, "Width", "120px");
            builder.AddComponentParameter(48, "Field", "RequestJson");
            builder.AddComponentParameter(49, "Title", Loc.GetFURSLogRequest());
            builder.AddComponentParameter(50, "HeaderClass", "hRight FursHeader");
            builder.AddAttribute(51, "Template", (RenderFragment<object>)(context => cell =>
            {
                var log = (FURSLogDto)context;
                cell.OpenComponent<SWhiteButton>(52);
                cell.AddComponentParameter(53, "Class", "btnItemName");
                cell.AddComponentParameter(54, "Shadow", false);
                cell.AddComponentParameter(55, "FillMode", "flat");
                cell.AddComponentParameter(56, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowRequestJson(log)));
                // The raw RequestJson serves as the button label; clicking it opens the dialog for
                // this entry.
                cell.AddAttribute(57, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(58, log.RequestJson)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
