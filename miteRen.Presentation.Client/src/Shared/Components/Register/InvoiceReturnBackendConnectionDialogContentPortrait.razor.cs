/*
 * Lets the user type an invoice number of three dash-separated segments, with an optional numeric
 * year as a fourth, and looks up matching invoices through a mediator query. The hosting dialog
 * drives it through IsValid and GetComponentData. The first IsValid call in Entry state runs the
 * lookup and returns false, keeping the dialog open. Later calls check the date and, when invoices
 * were found, apply the caller's manual-void rule. FindInvoices and OnInvoiceSelected write the
 * selection fields that GetComponentData reads back.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceReturnBackendConnectionDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Receives the invoice chosen after a lookup. A false result shows its message in a
    /// confirm/cancel box, and the user's answer then decides validity.
    /// </summary>
    [Parameter, EditorRequired]
    public Func<InvoiceDto, (bool IsValid, string? Message)> IsManualVoidValid { get; set; } = null!;
    [Parameter]
    public Country Country { get; set; }

    [Inject]
    private FlexibleDialogService FlexibleDialogService { get; set; } = null!;
    [Inject]
    private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;
    [Inject]
    private IMediator Mediator { get; set; } = null!;

    private bool NumberError { get; set; }
    private bool DateError { get; set; }
    private bool IsLoading { get; set; }
    private BackendLookupState LookupState { get; set; }
    private string? SelectedInvoiceId { get; set; }
    private int? SelectedYear { get; set; }
    private DateTime? SelectedDateTime { get; set; }
    private string Number { get; set; } = string.Empty;
    private List<InvoiceDto> Invoices { get; } = new();
    private List<IdTextModel<string>> InvoiceOptions { get; set; } = new();
    /// <summary>
    /// Three alphanumeric segments plus an optional all-digit fourth, so "P1-D2-15-2023" and
    /// "P1-D2-15" match while "P1-D2" and "P1-D2-15-x" do not.
    /// </summary>
    private static readonly Regex FursNumberRegex = new(@"^[A-Za-z0-9]+-[A-Za-z0-9]+-[A-Za-z0-9]+(?:-[0-9]+)?$", RegexOptions.Compiled);

    /// <summary>
    /// Returns null when the number does not parse. Otherwise the date falls back to
    /// default(DateTime), and the year falls back to the date's year, then to 0.
    /// </summary>
    public Task<object?> GetComponentData() => Task.FromResult<object?>(
        TryGetConnectionData(out var businessPremise, out var electronicDevice, out var invoiceNumber)
            ? new InvoiceVoidConnectionModel
            {
                BusinessPremise = businessPremise,
                ElectronicDevice = electronicDevice,
                Number = invoiceNumber,
                SelectedDate = SelectedDateTime ?? default,
                SelectedYear = SelectedYear ?? SelectedDateTime?.Year ?? 0
            }
            : null);

    public async Task<bool> IsValid()
    {
        // In Entry state the validation call is used to trigger the lookup. It returns false so
        // the dialog stays open for the user to see the results.
        if (LookupState == BackendLookupState.Entry)
        {
            await FindInvoices();
            return false;
        }

        // DateTime.MinValue counts as unset, the same as null.
        DateError = !SelectedDateTime.HasValue || SelectedDateTime.Value == DateTime.MinValue;
        if (DateError)
        {
            await InvokeAsync(StateHasChanged);
            return false;
        }

        if (LookupState == BackendLookupState.Found)
        {
            var selectedInvoice = Invoices.FirstOrDefault(invoice => invoice.Id == SelectedInvoiceId);
            // A selection id with no matching loaded invoice fails without any message.
            if (selectedInvoice is null)
                return false;

            var (isValid, message) = IsManualVoidValid(selectedInvoice);
            // A dismissed message box gives null, which is treated as cancel.
            return isValid || (await FlexibleDialogService.ShowConfirmCancelMessageBox(
                CommonLoc.GetCommonTextError(),
                message,
                null,
                null,
                null,
                null) ?? false);
        }

        // NotFound state with a date set ends here and is accepted without the manual-void check.
        return true;
    }

    private async Task FindInvoices()
    {
        // A malformed number is flagged and redrawn before any query is sent.
        NumberError = !TryGetConnectionData(out var businessPremise, out var electronicDevice, out var invoiceNumber);
        if (NumberError)
        {
            await InvokeAsync(StateHasChanged);
            return;
        }

        IsLoading = true;
        await InvokeAsync(StateHasChanged);

        try
        {
            // Earlier results and selection are cleared first, so a query that throws leaves none
            // of them behind. The finally block still clears the loading flag.
            Invoices.Clear();
            SelectedInvoiceId = null;
            SelectedDateTime = null;
            SelectedYear = GetYearFromNumber();

            // With "P1-D2-15-2023" the range is 1 Jan to 31 Dec 2023. Without a year segment it
            // spans DateTime.MinValue to DateTime.MaxValue.
            var request = new GetInvoicesQuery
            {
                BusinessPremiseID = businessPremise,
                ElectronicDeviceID = electronicDevice,
                FURSNumber = invoiceNumber,
                DateFrom = SelectedYear.HasValue ? new DateTime(SelectedYear.Value, 1, 1) : DateTime.MinValue,
                DateTo = SelectedYear.HasValue ? new DateTime(SelectedYear.Value, 12, 31) : DateTime.MaxValue
            };

            var result = await Mediator.Send(request);
            if (result.Data is not null)
            {
                await foreach (var item in result.Data)
                    Invoices.Add(item);
            }

            if (Invoices.Count == 0)
            {
                LookupState = BackendLookupState.NotFound;
                return;
            }

            // Options run newest year first, and each option's text is the invoice's number with
            // its year appended, such as "...-2023".
            InvoiceOptions = Invoices.OrderByDescending(invoice => invoice.Year)
                .Select(invoice => new IdTextModel<string>(invoice.Id, $"{invoice.GetFURSNumber(Country)}-{invoice.Year}"))
                .ToList();

            // The newest-year invoice is preselected. Its year and issue date replace the year
            // parsed from the number.
            var fursNumberInvoice = Invoices.OrderByDescending(invoice => invoice.Year).First();
            SelectedInvoiceId = fursNumberInvoice.Id;
            SelectedYear = fursNumberInvoice.Year;
            SelectedDateTime = fursNumberInvoice.IssueDateTime;
            LookupState = BackendLookupState.Found;
        }
        finally
        {
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    private Task OnInvoiceSelected(string invoiceId)
    {
        SelectedInvoiceId = invoiceId;
        // An unknown id is still stored, but the previous year, date and date error are kept.
        var selectedInvoice = Invoices.FirstOrDefault(candidate => candidate.Id == invoiceId);
        if (selectedInvoice is not null)
        {
            SelectedYear = selectedInvoice.Year;
            SelectedDateTime = selectedInvoice.IssueDateTime;
            DateError = false;
        }

        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// On failure all three outputs stay empty. The regex match guarantees at least three segments,
    /// so indexes 0 to 2 exist, and any fourth segment is ignored here.
    /// </summary>
    private bool TryGetConnectionData(out string businessPremise, out string electronicDevice, out string invoiceNumber)
    {
        businessPremise = string.Empty;
        electronicDevice = string.Empty;
        invoiceNumber = string.Empty;

        if (!FursNumberRegex.IsMatch(Number))
            return false;

        var parts = Number.Split('-');
        businessPremise = parts[0];
        electronicDevice = parts[1];
        invoiceNumber = parts[2];
        return true;
    }

    private int? GetYearFromNumber()
    {
        // Called from FindInvoices only after TryGetConnectionData has accepted Number.
        var parts = Number.Split('-');
        // A non-numeric, absent or out-of-range fourth segment yields null, meaning no year filter.
        return parts.Length >= 4 && int.TryParse(parts[3], out var year) && year >= DateTime.MinValue.Year && year <= DateTime.MaxValue.Year ? year : null;
    }

    /// <summary>
    /// Slovenia and Italy show the order the number is read in, which is the order GetFURSNumber
    /// builds for them; other countries get no format hint.
    /// </summary>
    private string GetFormat() => Country switch
    {
        Country.Slovenia or Country.Italy => $"{Loc.GetInvoicesInvoiceVoidBusinessPremise()}-{Loc.GetInvoicesInvoiceVoidElectronicDevice()}-{Loc.GetInvoicesInvoiceVoidInvoiceNumber()}",
        _ => string.Empty
    };

    /// <summary>
    /// Entry holds until the first lookup. NotFound is set when the query yields no invoices, and
    /// Found when it yields at least one.
    /// </summary>
    private enum BackendLookupState
    {
        Entry,
        NotFound,
        Found
    }
}
