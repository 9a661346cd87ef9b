/*
 * Asks the user to confirm printing invoices and, when several A4 printers are set up, lets them
 * choose one. On initialization it loads all printers, keeps those whose settings JSON gives an A4
 * paper type, and preselects the first. The dropdown writes the user's choice back into the same
 * selected-printer field, which GetComponentData then returns to its caller.
 */
using miteRen.Common.UI.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Model;
using System.Linq.Expressions;
using System.Text.Json;

namespace miteRen.Presentation.Client.Shared.Components.Print
{
    public class PrintA4ConfirmDialogContent : ComponentBase, IComponentDataProvider
    {
        [Inject] IPosPrintService PrintService { get; set; }

        [Inject] GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

        List<PosHardwareDto> PrintersA4 { get; set; } = [];

        private string SelectedPrinter { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, Loc.GetInvoicesPrintQuestion());
            builder.CloseElement();

            // The selector appears only with two or more A4 printers; with exactly one, its Id is
            // already selected from initialization, and with none the selection stays null.
            if (PrintersA4.Count() > 1)
            {
                builder.OpenComponent<SDropDownList<PosHardwareDto, string>>(2);
                builder.AddAttribute(3, "Id", "PrinterSelector");
                builder.AddAttribute(4, "Data", PrintersA4);
                builder.AddAttribute(5, "ValueField", "Id");
                builder.AddAttribute(6, "TextField", "DeviceName");
                builder.AddAttribute(7, "Value", SelectedPrinter);
                builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedPrinter = value));
                builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => SelectedPrinter));
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            
            await base.OnInitializedAsync();
            var printers = await PrintService.GetPrinters();

            PrintersA4 = printers.Where(f =>
            {
                // A JSON "null" yields a null object, which is filtered out below; malformed JSON
                // or a null Settings string throws instead.
                var printerSettings = JsonSerializer.Deserialize<PosHardwarePrinterSettings>(f.Settings);
                if (printerSettings == null) return false;

                return printerSettings.PrintType == PaperType.A4;
            }).ToList();

            // Defaults to the first A4 printer, for example the only one, or null when none
            // matched.
            SelectedPrinter = PrintersA4.FirstOrDefault()?.Id;
        }

        public async Task<object> GetComponentData()
        {
            // Returns the selected printer's Id string, or null when no A4 printer exists.
            return await Task.FromResult(SelectedPrinter);
        }
    }
}
