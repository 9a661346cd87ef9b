/*
 * Blazor dialog body, written as a hand-built render tree, that lets the user choose a roll-paper
 * report, an A4 report, optionally a printer and optionally a save-to-context flag. The incoming
 * parameters seed one PrintSettingsDto once at initialisation; every drop-down and the checkbox
 * then read and write that object through manual value/callback bindings. Choosing a printer
 * reloads the roll-paper report from that printer's default settings. The hosting code reads the
 * edited settings through GetComponentData and checks them with IsValid, which reports problems as
 * toasts.
 */
using Telerik.Blazor.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ClientLocalizer = GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer;
using miteRen.Presentation.Client.Model.Toast;
using miteRen.Presentation.Client.Services;
using miteRen.Common.Enumerations.Report;
using Telerik.Blazor;
using System.Linq.Expressions;

namespace miteRen.Presentation.Client.Shared.Components.Print
{

    public class PrintDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        /// <summary>
        /// Initial value only: it is copied into PrintSettings in OnInitializedAsync and later
        /// parameter changes are not picked up.
        /// </summary>
        [Parameter] public string SelectedPrinter { get; set; } = string.Empty;
        
        [Parameter]
        public string SelectedReport { get; set; } = string.Empty;
        [Parameter]
        public string SelectedReportA4 { get; set; } = string.Empty;

        /// <summary>
        /// Controls both the printer drop-down and whether a printer is required by IsValid.
        /// </summary>
        [Parameter]
        public bool showPrinterSelect { get; set; } = true;

        [Parameter]
        public bool showSaveToContext { get; set; } = true;
        
        [Inject] private IToastService ToastService { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }
        [Inject] private IPosPrintService printService { get; set; }
        private List<PosHardwareDto> Printers { get; set; } = new List<PosHardwareDto>();
        private List<PosReport> Reports { get; set; } = new List<PosReport>();

        private List<PosReport> ReportsA4 { get; set; } = new List<PosReport>();

        public bool saveToContext { get; set; } = true;
        
        /// <summary>
        /// The single object edited by every control and returned by GetComponentData.
        /// </summary>
        private PrintSettingsDto PrintSettings { get; set; } = new PrintSettingsDto();

        /// <summary>
        /// Sequence numbers are fixed literals per call site so the renderer can diff reliably;
        /// optional blocks keep their own numbers whether or not they render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGridLayout>(0);
            builder.AddComponentParameter(1, "RowSpacing", "10px");
            builder.AddComponentParameter(2, "ColumnSpacing", "10px");
            // One fixed 50px row plus one more for each optional section that is shown.
            builder.AddAttribute(3, "GridLayoutRows", (RenderFragment)(rows =>
            {
                rows.OpenComponent<GridLayoutRow>(4);
                rows.AddComponentParameter(5, "Height", "50px");
                rows.CloseComponent();
                if (showPrinterSelect)
                {
                    rows.OpenComponent<GridLayoutRow>(6);
                    rows.AddComponentParameter(7, "Height", "50px");
                    rows.CloseComponent();
                }
                if (showSaveToContext)
                {
                    rows.OpenComponent<GridLayoutRow>(8);
                    rows.AddComponentParameter(9, "Height", "50px");
                    rows.CloseComponent();
                }
            }));
            builder.AddAttribute(10, "GridLayoutColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridLayoutColumn>(11);
                columns.AddComponentParameter(12, "Width", "150px");
                columns.CloseComponent();
            }));
            builder.AddAttribute(13, "GridLayoutItems", (RenderFragment)(items =>
            {
                items.OpenComponent<GridLayoutItem>(14);
                items.AddComponentParameter(15, "Row", (int?)1);
                items.AddComponentParameter(16, "Column", (int?)1);
                items.AddComponentParameter(17, "ColumnSpan", (int?)1);
                items.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(19, Loc.GetPrintDialogReport());
                    content.AddMarkupContent(20, ": ");
                    // Passes the current value, a setter and a getter expression, which together
                    // do what @bind-Value would generate in markup.
                    AddDropDown(content, 21, Reports, "Name", PrintSettings.SelectedReport,
                        value => PrintSettings.SelectedReport = value,
                        () => PrintSettings.SelectedReport);
                }));
                items.CloseComponent();

                items.OpenComponent<GridLayoutItem>(32);
                items.AddComponentParameter(33, "Row", (int?)2);
                items.AddComponentParameter(34, "Column", (int?)1);
                items.AddComponentParameter(35, "ColumnSpan", (int?)1);
                items.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(37, Loc.GetPrintDialogReportA4());
                    content.AddMarkupContent(38, ": ");
                    AddDropDown(content, 39, ReportsA4, "Name", PrintSettings.SelectedA4Report,
                        value => PrintSettings.SelectedA4Report = value,
                        () => PrintSettings.SelectedA4Report);
                }));
                items.CloseComponent();

                if (showPrinterSelect)
                {
                    items.OpenComponent<GridLayoutItem>(49);
                    items.AddComponentParameter(50, "Row", (int?)3);
                    items.AddComponentParameter(51, "Column", (int?)1);
                    items.AddComponentParameter(52, "ColumnSpan", (int?)1);
                    items.AddAttribute(53, "ChildContent", (RenderFragment)(content =>
                    {
                        content.AddContent(54, Loc.GetPrintDialogPrinter());
                        content.AddMarkupContent(55, ": ");
                        // Only this drop-down gets an OnChange handler, so picking a printer
                        // triggers PrinterChanged while the report lists do not.
                        AddDropDown(content, 56, Printers, "DeviceName", PrintSettings.SelectedPrinter,
                            value => PrintSettings.SelectedPrinter = value,
                            () => PrintSettings.SelectedPrinter,
                            PrinterChanged);
                    }));
                    items.CloseComponent();
                }

                if (showSaveToContext)
                {
                    items.OpenComponent<GridLayoutItem>(67);
                    items.AddComponentParameter(68, "Row", (int?)4);
                    items.AddComponentParameter(69, "Column", (int?)1);
                    items.AddComponentParameter(70, "ColumnSpan", (int?)1);
                    items.AddAttribute(71, "ChildContent", (RenderFragment)(content =>
                    {
                        content.AddContent(72, Loc.GetPrintDialogSaveToContext());
                        content.AddMarkupContent(73, " ");
                        content.OpenComponent<TelerikCheckBox<bool>>(74);
                        content.AddComponentParameter(75, "Value", PrintSettings.SaveToContext);
                        // Writes straight into PrintSettings, so the flag reaches GetComponentData
                        // without any extra step.
                        content.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => PrintSettings.SaveToContext = value));
                        content.AddComponentParameter(77, "ValueExpression", (Expression<Func<bool>>)(() => PrintSettings.SaveToContext));
                        content.CloseComponent();
                    }));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Until the awaits below finish, the first render shows the drop-downs with empty lists;
        /// Blazor renders again once this method completes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            PrintSettings.SelectedPrinter = SelectedPrinter;
            PrintSettings.SelectedReport = SelectedReport;
            PrintSettings.SelectedA4Report = SelectedReportA4;
            Printers = await printService.GetPrinters();
            var basePrintReports= await printService.GetReportModels();
            // Reports are split by paper type; a report whose PaperType is neither ROLLPAPER nor
            // A4 appears in neither list.
            Reports = basePrintReports
                .Where(f => f.PaperType == PaperType.ROLLPAPER).ToList();
            ReportsA4 = basePrintReports
                .Where(f => f.PaperType == PaperType.A4).ToList();
        }

        /// <summary>
        /// Replaces only the roll-paper report with the printer's default; the A4 report and
        /// SaveToContext keep whatever the user chose.
        /// </summary>
        public async Task PrinterChanged()
        {
            var defaultSettings = await printService.GetDefaultSettings(PrintSettings.SelectedPrinter);
            PrintSettings.SelectedReport = defaultSettings.SelectedReport;
            // Forces a re-render so the report drop-down shows the new default.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Returns the live PrintSettings reference, so edits made after this call are visible to
        /// whoever holds the result.
        /// </summary>
        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(PrintSettings);
        }

        public Task<bool> IsValid()
        {
            // Clears earlier toasts first so repeated validation does not stack messages, and the
            // early returns mean at most one error is shown at a time.
            ToastService.Clear();
            // A printer is required only when its selector is visible; with showPrinterSelect
            // false an empty printer passes.
            if (showPrinterSelect && String.IsNullOrEmpty(PrintSettings.SelectedPrinter))
            {
                ToastService.Error(Loc.GetPrintDialogPrinterValidation(), options =>
                {
                    options.Duration = TimeSpan.Zero;
                });

                return Task.FromResult(false);
            }
            // Valid when at least one report is chosen: roll-paper only, A4 only, or both.
            if (String.IsNullOrEmpty(PrintSettings.SelectedReport) && String.IsNullOrEmpty(PrintSettings.SelectedA4Report))
            {
                ToastService.Error(Loc.GetPrintDialogReportValidation(), options =>
                {
                    options.Duration = TimeSpan.Zero;
                });
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Renders a Telerik drop-down whose value is the item's Id, shown by textField; for
        /// reports the stored selection is an Id, not the displayed name.
        /// </summary>
        private void AddDropDown<TItem>(RenderTreeBuilder builder, int sequence, List<TItem> data, string textField, string value,
            Action<string> setValue, Expression<Func<string>> valueExpression, Func<Task> onChange = null)
        {
            // The region scopes the inner sequence numbers 0 to 8, so they cannot clash with the
            // caller's numbering and each call can reuse them.
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikDropDownList<TItem, string>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "TextField", textField);
            builder.AddComponentParameter(3, "ValueField", "Id");
            if (onChange != null)
            {
                // The handler is bound to this component, so the component re-renders after
                // onChange completes.
                builder.AddComponentParameter(4, "OnChange", EventCallback.Factory.Create<object>(this, onChange));
            }
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.AddComponentParameter(8, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddComponentParameter(1, "Height", "auto");
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
