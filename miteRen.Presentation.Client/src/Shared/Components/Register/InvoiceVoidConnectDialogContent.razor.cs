/*
 * Dialog body that links a void to an existing invoice, identified by a typed number of three
 * hyphen-separated parts with an optional year part. Each edit of the number checks it against the
 * pattern and, on a match, runs a mediator search for matching invoices, cancelling any search
 * still running. It then preselects the found invoice with the latest year and copies that
 * invoice's issue date and year. The host calls IsValid to set the error flags, then
 * GetComponentData to read the split number, date and year.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Presentation.Client.Model.Register;
using System.Text.RegularExpressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceVoidConnectDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private ISDialogService DialogService { get; set; }

    [Inject]
    private CommonLocalizer CommonLoc { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    /// <summary>
    /// Caller-supplied check of a chosen invoice that returns whether it may be voided manually and
    /// the message to show if not; IsValid lets the user override a failure through a confirm
    /// dialog.
    /// </summary>
    [Parameter, EditorRequired]
    public Func<InvoiceDto, (bool, string)> IsManualVoidValid { get; set; }

    [Parameter]
    public Country Country { get; set; } = default!;

    /// <summary>
    /// Three alphanumeric segments joined by hyphens, with an optional fourth all-digit segment
    /// read as a year: "P1-D2-15" and "P1-D2-15-2023" match, "P1-D2" does not.
    /// </summary>
    private Regex Regex = new Regex(@"^[A-Za-z0-9]+-[A-Za-z0-9]+-[A-Za-z0-9]+(?:-[0-9]+)?$");

    private string Number { get; set; } = string.Empty;

    private bool Error = false;

    /// <summary>
    /// Set by IsValid when the number matches but no usable date is chosen; a null date and
    /// DateTime.MinValue both count as missing.
    /// </summary>
    private bool DateError = false;

    /// <summary>
    /// Edits set this only when a search found invoices, but IsValid sets it to true for any
    /// matching number so that the date check runs.
    /// </summary>
    private bool SelectInvoice = false;

    private SDropDownList<InvoiceDto, string> DropDownList { get; set; } = default!;

    private int? SelectedYear { get; set; } = default;

    private DateTime? SelectedDateTime { get; set; } = default;

    private string? SelectedDropDownInvoice { get; set; } = default;

    /// <summary>
    /// Results of the latest search, cleared at the start of each search on a matching number and
    /// looked up by id for the dropdown selection.
    /// </summary>
    private List<InvoiceDto> Invoices = new List<InvoiceDto>();

    private bool IsLoading { get; set; } = false;

    /// <summary>
    /// Each new edit cancels the previous search through this source before it starts its own.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();


    /// <summary>
    /// Builds the model from the first three hyphen parts of Number, while the date and year come
    /// from the selection state rather than the fourth part; "P1-D2-15-2023" gives premise P1,
    /// device D2 and number 15. A number that does not match yields an empty string instead of a
    /// model.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        if (Regex.IsMatch(Number))
        {
            var numberSplit = Number.Split('-');

            var result = new InvoiceVoidConnectionModel()
            {
                BusinessPremise = numberSplit[0],
                ElectronicDevice = numberSplit[1],
                Number = numberSplit[2],
                SelectedDate = SelectedDateTime.GetValueOrDefault(),
                SelectedYear = SelectedYear.GetValueOrDefault()
            };

            return await Task.FromResult(result);
        }

        return await Task.FromResult(string.Empty);
    }

    public async Task<bool> IsValid()
    {
        Error = !(Regex.IsMatch(Number));

        SelectInvoice = !Error;

        bool? isManualVoidValid = null;

        string voidErrorMessage = string.Empty;

        if (SelectInvoice)
        {
            DateError = !SelectedDateTime.HasValue || SelectedDateTime.GetValueOrDefault().Equals(DateTime.MinValue);

            isManualVoidValid = true;

            // A date typed by hand clears the selection, so no invoice is found here and the
            // manual-void check is skipped with the result left true.
            var currentInvoice = Invoices.FirstOrDefault(f => f.Id == SelectedDropDownInvoice);

            if (currentInvoice != null)
            {
                (isManualVoidValid, voidErrorMessage) = IsManualVoidValid(currentInvoice);

                if (!isManualVoidValid.GetValueOrDefault())
                {
                    // A failed check is not final: the dialog's answer replaces the result, so
                    // confirming lets validation pass.
                    isManualVoidValid = await DialogService.ShowConfirmCancelMessageBox(CommonLoc.GetCommonTextError(), voidErrorMessage);
                }
            }
        }

        await InvokeAsync(StateHasChanged);

        // When the number does not match, isManualVoidValid stays null and reads as false.
        return !Error && !DateError && isManualVoidValid.GetValueOrDefault();
    }

    private async Task OnValueChanged(string Value)
    {
        if (CancellationTokenSource is not null && !CancellationTokenSource.IsCancellationRequested)
        {
            await CancellationTokenSource.CancelAsync();
            
            // A source that has already been cancelled cannot be reset, so it is disposed and
            // replaced to give the new search a live token.
            if (!CancellationTokenSource.TryReset())
            {
                CancellationTokenSource.Dispose();
                CancellationTokenSource = new CancellationTokenSource();
            }
        }

        if (CancellationTokenSource is null)
        {
            CancellationTokenSource = new CancellationTokenSource();
        }

        IsLoading = true;

        try
        {
            Number = Value;

            Error = !(Regex.IsMatch(Number));

            if (Error is false)
            {
                Invoices.Clear();

                string[] parts = Value.Split('-');

                string businessPremise = parts[0];

                string electronicDevice = parts[1];

                string furs = parts[2];
                
                // Year and date are cleared first so that a number without a year part does not
                // keep the year from an earlier number.
                SelectedYear = null;

                SelectedDateTime = null;

                if (parts.Length >= 4)
                {
                    // A year segment that does not parse or lies outside the DateTime range leaves
                    // SelectedYear unset, so the search is not narrowed by year.
                    if (int.TryParse(parts[3], out int year) && year >= DateTime.MinValue.Year && year <= DateTime.MaxValue.Year)
                    {
                        SelectedYear = year;
                    }
                }

                var query = new GetInvoicesQuery()
                {
                    BusinessPremiseID = businessPremise,
                    ElectronicDeviceID = electronicDevice,
                    FURSNumber = furs
                };

                // Year 2023 gives DateFrom 1 Jan 2023 and DateTo 31 Dec 2023 at midnight; without
                // a year, the full DateTime range is searched.
                if (SelectedYear.HasValue)
                {
                    query.DateFrom = new DateTime(SelectedYear.GetValueOrDefault(), 1, 1);
                    query.DateTo = new DateTime(SelectedYear.GetValueOrDefault(), 12, 31);
                }
                else
                {
                    query.DateFrom = DateTime.MinValue;
                    query.DateTo = DateTime.MaxValue;
                }

                var getInvoicesQueryResult = await Mediator.Send(query, CancellationTokenSource.Token);

                if (getInvoicesQueryResult.Data is not null)
                {
                    await foreach (var invoice in getInvoicesQueryResult.Data)
                    {
                        Invoices.Add(invoice);
                    }
                }

                SelectInvoice = Invoices.Any();

                if (SelectInvoice)
                {
                    if (DropDownList is not null)
                    {
                        // The list is rebound both before and after the default is chosen, so the
                        // dropdown shows the new items and then the new selection.
                        DropDownList.Rebind();
                    }

                    // Picks the invoice with the highest Year, taking the first one returned when
                    // several share it. Its date and year then replace the year typed in the
                    // number.
                    SelectedDropDownInvoice = Invoices.OrderByDescending(o => o.Year).FirstOrDefault()?.Id ?? string.Empty;

                    var selectedInvoice = Invoices.FirstOrDefault(f => f.Id.Equals(SelectedDropDownInvoice));

                    if (selectedInvoice is not null)
                    {
                        SelectedDateTime = selectedInvoice.IssueDateTime;

                        SelectedYear = selectedInvoice.Year;
                    }

                    if (DropDownList is not null)
                    {
                        DropDownList.Rebind();
                    }
                }
            }
            else
            {
                SelectInvoice = false;
            }
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Copies the chosen invoice's year and issue date into the state that GetComponentData reads;
    /// an id that is not in the list changes nothing.
    /// </summary>
    private async Task OnDropDownChanged(string id)
    {
        var invoice = Invoices.FirstOrDefault(f => f.Id.Equals(id));

        if (invoice is not null)
        {
            SelectedDropDownInvoice = invoice.Id;

            SelectedYear = invoice.Year;

            SelectedDateTime = invoice.IssueDateTime;

            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// The hint shows the order the number is read in, which is the order GetFURSNumber builds
    /// for these countries; any other country gets an empty format hint.
    /// </summary>
    private string GetFormat()
    {
        if (Country == Country.Slovenia || Country == Country.BosniaHerzegovina)
        {
            return $"{Loc.GetInvoicesInvoiceVoidBusinessPremise()} - {Loc.GetInvoicesInvoiceVoidElectronicDevice()} - {Loc.GetInvoicesInvoiceVoidInvoiceNumber()}";
        }

        return string.Empty;
    }

    /// <summary>
    /// A typed date drops the invoice selection, so IsValid skips the manual-void check. The year
    /// follows the date, or becomes null when the date is cleared.
    /// </summary>
    private void OnManualDateEntry(DateTime? val)
    {
        SelectedDropDownInvoice = null;

        DropDownList?.Rebind();

        SelectedDateTime = val;

        SelectedYear = SelectedDateTime?.Year;
    }
}
