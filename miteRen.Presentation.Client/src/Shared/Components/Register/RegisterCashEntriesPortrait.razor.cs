/*
 * Blazor component code that lists the current register's cash entries grouped by calendar day,
 * newest first, and lets the user record an expense. LoadEntries runs on initialization and again
 * after each successful expense insert; it fetches entries through the mediator and rebuilds
 * DateGroups, with IsLoading set for the duration of the fetch. EnterExpense opens a dialog, sends
 * the confirmed entry as an insert command, then reloads the list and shows a success toast. The
 * static helpers turn entry fields into display strings.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Register.Finish;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterCashEntriesPortrait : ComponentBase
{
    #region Injected Services

    [Inject] private IToastService ToastService { get; set; } = default!;
    [Inject] private ISDialogService DialogService { get; set; } = default!;
    [Inject] private ICommonParametersLoader ParametersLoader { get; set; } = default!;
    [Inject] private IMediator Mediator { get; set; } = default!;

    [Inject] private ClientLocalizer Loc { get; set; } = default!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = default!;

    #endregion

    #region Properties

    private bool IsLoading { get; set; }
    private IReadOnlyList<RegisterEntryDateGroup> DateGroups { get; set; } = [];

    /// <summary>
    /// Holds one day's entries, and Date is null for the group of entries that have no date.
    /// </summary>
    private sealed class RegisterEntryDateGroup
    {
        public DateTime? Date { get; init; }
        public IReadOnlyList<RegisterEntryDto> Entries { get; init; } = [];
    }

    #endregion

    #region Lifecycle

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadEntries();
    }

    #endregion

    #region Event Handlers

    public async Task EnterExpense()
    {
        // Removes any earlier toasts before the dialog opens.
        ToastService.Clear();

        var result = await DialogService.Show<RegisterFinishEnterExpenseDialogContent>(
            Loc.GetRegisterFinishEnterExpense(),
            parameters =>
            {
            },
            settings =>
            {
                settings.AddConfirmCancelButton();
                settings.MinWidth = "300px";
            }).Result;

        var expense = result?.Data as RegisterEntryDto;
        // Stops when the dialog returns no entry or was closed with a button other than Confirm,
        // so nothing is inserted.
        if (expense == null || result!.BtnId?.ButtonId != SDialogButtonId.Confirm)
        {
            return;
        }

        var created = await Mediator.Send(new InsertRegisterEntryExpenseCommand
        {
            Entry = expense
        });

        // The list is reloaded and the toast shown only when the insert reports success; otherwise
        // the method ends silently.
        if (created.Data)
        {
            await LoadEntries();

            ToastService.Success(Loc.GetRegisterFinishExpenseEntered());
        }
    }

    #endregion

    #region Methods

    private async Task LoadEntries()
    {
        var register = ParametersLoader.Register;
        // With no register loaded, DateGroups keeps its previous value and IsLoading is never set.
        if (register == null)
        {
            return;
        }

        IsLoading = true;
        try
        {
            var result = await Mediator.Send(new GetRegisterEntriesListQuery
            {
                RegisterCode = register.RegisterCode,
                RegisterId = register.RegisterId
            });

            // Grouping uses only the date part, so entries from the same day at different times
            // share one group. Undated entries form a null-keyed group that sorts last because its
            // key becomes DateTime.MinValue. Inside a day, entries sort by full timestamp, then by
            // Number, both descending. A null Data yields an empty list.
            DateGroups = result.Data?
                .GroupBy(entry => entry.Date?.Date)
                .OrderByDescending(group => group.Key ?? DateTime.MinValue)
                .Select(group => new RegisterEntryDateGroup
                {
                    Date = group.Key,
                    Entries = group
                        .OrderByDescending(entry => entry.Date)
                        .ThenByDescending(entry => entry.Number)
                        .ToList()
                })
                .ToList() ?? [];
        }
        finally
        {
            // Resets the flag even when the query throws.
            IsLoading = false;
        }
    }

    private static string GetRegisterText(RegisterEntryDto entry)
    {
        return FormatCodeAndName(entry.RegisterId, entry.RegisterName);
    }

    private static string GetWarehouseText(RegisterEntryDto entry)
    {
        return FormatCodeAndName(entry.WarehouseCode, entry.WarehouseName);
    }

    private static string FormatCodeAndName(string? code, string? name)
    {
        // With code "01" and name "Main" this returns "(01) Main". A blank code returns the name
        // unchanged, which may be null, and a blank name returns the code alone.
        if (string.IsNullOrWhiteSpace(code))
        {
            return name;
        }

        return !string.IsNullOrWhiteSpace(name)
            ? $"({code}) {name}"
            : code;
    }

    private static string? GetNoteText(RegisterEntryDto entry)
    {
        // Follows the same pattern: ExpenseName "Fuel" with Note "Trip" gives "(Fuel) Trip".
        if (string.IsNullOrWhiteSpace(entry.ExpenseName))
        {
            return entry.Note;
        }

        return !string.IsNullOrWhiteSpace(entry.Note)
            ? $"({entry.ExpenseName}) {entry.Note}"
            : entry.ExpenseName;
    }

    private static string FormatDate(DateTime? date)
    {
        // A null date shows "-", and other dates use the current culture's short date format.
        return date?.ToShortDateString() ?? "-";
    }

    private static string FormatAmount(decimal? amount)
    {
        // A null amount shows as zero, and n2 applies the current culture's two-decimal grouped
        // format, so 1234.5 under en-US becomes "1,234.50 €".
        return $"{amount ?? 0:n2} €";
    }

    #endregion
}
