/*
 * Backs a dialog where the user types an invoice reference made of dash-separated segments and
 * picks a matching invoice. Each change is checked against the pattern, split into premise,
 * device, number and optional year, and sent as a query through the mediator. Matches fill the
 * dropdown, and the one with the highest year is preselected. IsValid and GetComponentData expose
 * the format check and the chosen invoice through the two interfaces.
 */
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Localization;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using Telerik.Blazor.Components;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.ServiceModule;

public partial class InvoiceVoidSearchDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject] private IMediator Mediator { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Three alphanumeric segments plus an optional all-digit fourth, for example "A1-B2-15" or
    /// "A1-B2-15-2024".
    /// </summary>
    private Regex Regex = new (@"^[A-Za-z0-9]+-[A-Za-z0-9]+-[A-Za-z0-9]+(?:-[0-9]+)?$");
    private string Number { get; set; } = string.Empty;
    private List<InvoiceDto> Invoices = [];
    private SDropDownList<InvoiceDto, string>? DropDownList { get; set; }
    private int? SelectedYear { get; set; }
    private DateTime? SelectedDateTime { get; set; }
    private string SelectedDropDownInvoice { get; set; }
    private bool Error = false;
    private bool SelectInvoice = false;

    async Task OnValueChanged(string Value)
    {
        Number = Value;
        Error = !Regex.IsMatch(Number);
        if (!Error)
        {
            // Earlier results, year and date are cleared only once the new text matches the
            // pattern.
            Invoices.Clear();
            SelectedYear = null;
            SelectedDateTime = null;
            var values = Value.Split('-');
            string businessPremiseId = values[0];
            string electronicDeviceId = values[1];

            // The third segment may contain letters; if it is not an integer, no query is sent.
            if (int.TryParse(values[2], out int invoiceNumber))
            {
                if (values.Length >= 4)
                {
                    // The regex guarantees digits, but a value too large for int fails to parse
                    // and leaves year at 0.
                    int.TryParse(values[3], out int year);
                    SelectedYear = year;
                }

                GetInvoicesQuery Command = new()
                {
                    BusinessPremiseID = businessPremiseId,
                    ElectronicDeviceID = electronicDeviceId,
                    InvoiceNumber = invoiceNumber,
                    Year = SelectedYear
                };

                var Result = await Mediator.Send(Command);
                if (Result.Data is not null)
                {
                    foreach (var invoice in Result.Data)
                    {
                        Invoices.Add(invoice);
                    }
                }

                SelectInvoice = Invoices.Any();
                if (SelectInvoice)
                {
                    DropDownList?.Rebind();
                    // Picks the invoice with the highest Year, falling back to an empty id when
                    // none has one.
                    SelectedDropDownInvoice = Invoices.OrderByDescending(o => o.Year)?.FirstOrDefault()?.Id ?? string.Empty;
                    var SelectedItem = Invoices.FirstOrDefault(f => f.Id.Equals(SelectedDropDownInvoice));
                    if (SelectedItem is not null)
                    {
                        SelectedDateTime = SelectedItem.IssueDateTime;
                        SelectedYear = SelectedItem.Year;
                    }
                    DropDownList?.Rebind();
                }
            }
        }
        else
        {
            SelectInvoice = false;
        }
    }

    /// <summary>
    /// Checks only the format, not whether a query found an invoice, and marks the selection
    /// visible whenever the format passes.
    /// </summary>
    public async Task<bool> IsValid()
    {
        Error = !Regex.IsMatch(Number);
        SelectInvoice = !Error;
        await InvokeAsync(StateHasChanged);
        return !Error;
    }

    /// <summary>
    /// Returns null when no loaded invoice has the selected id.
    /// </summary>
    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult(Invoices.FirstOrDefault(f => f.Id.Equals(SelectedDropDownInvoice)));
    }
}
