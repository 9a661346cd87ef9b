using AutoMapper;
using miteRen.CodeTableMigrations;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Enums;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

using EntryType = miteRen.Core.Domain.Client.Enums.RegisterEntryType;
using EntryBookingType = miteRen.Core.Domain.Client.Enums.RegisterEntryBookingType;

namespace miteRen.Infrastructure.Client.Services;

/// <summary>
/// Register service implementation
/// </summary>
public partial class RegisterService : IRegisterService
{
#if REPEAT_BUILT_FROM_RegisterService_Entries // other version of the register sync (TriggerSynchronization in RegisterService.Entries.cs), written against another model
    /// <summary>
    /// Initializes the post sync close receipt
    /// </summary>
    public async Task<(bool, List<string>)> InitializePostSyncCloseReceipt(CancellationToken cancellationToken)
    {
        var issues = new List<string>();
        var offline = await ContextFactory.HasFailedConnectionAsync(cancellationToken);
        var closeReceipt = false;

        using var posDbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        // Cash Expenses Registers not synced --> invalid
        var register = await posDbContext.Register
            .Where(f => !f.DailyReading && f.SplitByLegalPerson && !f.IsDeleted)
            .ToListAsync(cancellationToken);

        // Any open split-by-legal-person register that already carries a RegisterId blocks closing
        // with a not-synced issue.
        if (register.Any(r => r.RegisterId != null))
        {
            issues.Add(LocalizationService.Localize("RegisterClosure_Issue_NotSyncedCashExpenses"));
        }

        if (offline)
        {
            issues.Add(LocalizationService.Localize("RegisterClosure_Issue_Offline"));
        }

        // Closing runs only when no issue was found, so offline or unsynced state leaves registers
        // untouched and returns false with the reasons.
        if (issues.Count == 0)
        {
            // Always close receipt before!!!
            var trigger = new SynchronizationTriggerCommand();
            // The sync runs before the registers are closed, so a failed sync returns early with
            // nothing closed and nothing saved.
            var triggerResult = await TriggerSynchronization(trigger, cancellationToken);
            if (!triggerResult)
            {
                return (false, [LocalizationService.Localize("RegisterClosure_Issue_ServerSyncFailed")]);
            }
            // Closing is persisted between the two syncs so the post-trigger sync carries the
            // closed state.
            register.ForEach(r => r.CloseRegister());
            await posDbContext.SaveChangesAsync(cancellationToken);

            var triggerPost = new SynchronizationPostTriggerCommand();
            var triggerPostResult = await TriggerSynchronization(triggerPost, cancellationToken);
            // If the post sync fails, the registers are already closed and saved locally, yet
            // false is returned.
            if (!triggerPostResult)
            {
                return (false, [LocalizationService.Localize("RegisterClosure_Issue_ServerSyncFailed")]);
            }
            closeReceipt = true;
        }

        return (closeReceipt, issues);
    }
#endif

    /// <summary>
    /// Print x report
    /// </summary>
    public async Task<(bool, string)> BookRegisterEntry(List<GiftCardSaleDto> GiftCards, CancellationToken cancellationToken = default)
    {
        await using var posDbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);
        // RefreshRegister decides whether a current register exists. Without one, no entry is
        // booked and an empty number is returned.
        var register = await RefreshRegister(cancellationToken);

        // If User is not on received update
        if (register == null)
        {
            return (false, string.Empty);
        }

        var storedRegister = await posDbContext.Register.Where(f => f.Id.Equals(register.RegisterId)).FirstOrDefaultAsync(cancellationToken);
        var splitByLegalPerson = storedRegister?.SplitByLegalPerson;
        var parameters = new GetParameterQuery() { Name = "RegisterSettings" };
        RegisterSettingsModel? parameterDto = null;
        var parameterSetting = await Mediator.Send(parameters, cancellationToken);
        var registerSetting = parameterSetting?.Data;
        // The ledger account is taken only from a successful parameter lookup. Otherwise it falls
        // back to an empty string.
        if (parameterSetting != null && parameterSetting.Succeeded && registerSetting != null)
        {
            parameterDto = JsonSerializer.Deserialize<RegisterSettingsModel>(parameterSetting.Data.Value);
        }

        var registerEntry = new RegisterEntryDto()
        {
            RegisterId = register.RegisterId,
            Year = DateTime.Today.Year,
            Date = DateTime.Today.Date,
            Inflow = GiftCards.Select(s => s.PurchaseAmount).Sum(),
            Type = miteRen.Common.Enumerations.RegisterEntryType.Inflow,
            BookingType = miteRen.Common.Enumerations.RegisterEntryBookingType.GiftCard,
            OriginalDate = DateTime.Now,
            IsSynced = false,
            LegalPersonId = "0",
            LegalPersonName = string.Empty,
            LedgerAccount = parameterDto?.LedgerAccount ?? string.Empty
        };

        // The entity is mapped from the DTO, so any key generated on save lands on the entity, not
        // on registerEntry.
        posDbContext.RegisterEntry.Add(Mapper.Map<miteRen.Core.Domain.Client.Entities.RegisterEntry>(registerEntry));
        await posDbContext.SaveChangesAsync(cancellationToken);

        // The sync result is ignored. The entry stays saved locally with IsSynced false even when
        // the sync fails.
        await TriggerSynchronization(new SynchronizationRegisterTriggerCommand(), cancellationToken);
        // The number is read after the sync, formatted as Number-Year, for example 17-2025. If no
        // row matches the DTO Id, an empty string is returned while success is still reported.
        var number = await posDbContext.RegisterEntry.Where(f => f.Id.Equals(registerEntry.Id)).Select(s => $"{s.Number}-{s.Year}").FirstOrDefaultAsync(cancellationToken);
        return (true, number ?? string.Empty);
    }

#if REPEAT_BUILT_FROM_RegisterService_CashierReport // repeat: the build takes this member from RegisterService.CashierReport.cs (GetCashierReportPDF)
    /// <summary>
    /// Get cashier report
    /// </summary>
    public async Task<DevExpress.XtraReports.UI.XtraReport> GetCashierReport(GetCashierReportPDFQuery query, CancellationToken cancellationToken)
    {
        await using var posDbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);
        await using var codeTableDbContext = await CodeTableContextFactory.CreateDbContextAsync(cancellationToken);
        // Cash entries, including RegisterOpen entries, are grouped by their creation day.
        var transactions = await posDbContext.RegisterEntry
            .Where(x => x.Type == EntryType.Cash)
            .Where(x => x.Creation != null && x.Creation.Value.Date >= query.FromDate.Date && x.Creation.Value.Date <= query.ToDate.Date)
            .GroupBy(x => x.Creation.Value.Date)
            .Select(x => new KeyValueItem<DateTime?, List<RegisterEntry>>(x.Key, x.ToList()))
            .ToListAsync(cancellationToken);
        try
        {
            // cashier does get: register without legal person (only open and close and z) / register with legal person (cash, cash in, cash out, cash ex, cash ex dir, voucher sales, total revenue)

            var expenseTypes = await posDbContext.RegisterExpenseType.ToListAsync(cancellationToken);

            var data = new List<CashierReportData>();
            var register = await RefreshRegister(cancellationToken);

            // If User is not on received update
            if (register == null)
            {
                // With no current register an empty report is returned, the same shape as the
                // failure path.
                return new CashierAll(query.FromDate, query.ToDate, new List<CashierReportData>());
            }

            var storedRegister = await posDbContext.Register.Where(f => f.Id == register.RegisterId).FirstOrDefaultAsync(cancellationToken);
            var splitByLegalPerson = storedRegister?.SplitByLegalPerson;

            // Individual reports produce no rows here, so only the summarised mode fills data.
            if (query.Indivdual == false)
            {
                foreach (var transaction in transactions)
                {
                    // Each group holds the entries sharing one Creation day. Only groups
                    // containing a RegisterOpen entry produce a report row, and the first such
                    // entry anchors the session.
                    var indexWhereRestart = transaction.Value.FindIndex(entry => entry.BookingType == EntryBookingType.RegisterOpen);

                    if (indexWhereRestart != -1)
                    {
                        var openEntry = transaction.Value[indexWhereRestart];

                        var signatureToCheck = openEntry.Signature;
                        // Session membership is by equal Signature within the group, so entries
                        // with a matching signature in other day groups are not included.
                        var sameGroupEntries = transaction.Value.Where(f => f.Signature == openEntry.Signature).ToList();

                        var cashierReport = new CashierReportData();
                        decimal resultVouchersSale = 0;
                        decimal resultCashInTransit = 0;
                        decimal resultCashInTransitDirect = 0;
                        decimal resultCashInTransaction = 0;
                        decimal resultCashOutTransaction = 0;
                        decimal resultCashIn = 0;
                        decimal resultCashOut = 0;
                        decimal resultCashToDrawer = 0;
                        decimal resultSalesExpensesObject = 0;
                        decimal? resultCash = 0;
                        decimal resultSalesExpensesAdministraiton = 0;

                        DateTime? openDate = null;
                        if (openEntry != null)
                        {
                            openDate = openEntry.Creation;
                        }

                        DateTime? closeDate = null;
                        if (sameGroupEntries != null)
                        {
                            // The closing date is the latest Creation of the same-signature
                            // entries within the day group.
                            closeDate = sameGroupEntries.Max(e => e.Creation);
                        }

                        cashierReport.OpeningDate = openDate;
                        cashierReport.ClosingDate = closeDate;

                        var valuesToAdd = sameGroupEntries.ToList();
                        List<decimal> resultToAdd = new List<decimal>();
                        foreach (var value in valuesToAdd)
                        {
                            // The casts from nullable Inflow/Outflow throw on null. The
                            // surrounding catch then turns the whole report into an empty one.
                            var bookingType = (EntryBookingType)value.BookingType;

                            if (bookingType == EntryBookingType.VoucherSale && value.NotOnRegister == false)
                            {
                                resultVouchersSale += (decimal)value.Inflow;
                                resultToAdd.Add((decimal)(value.Inflow + value.Outflow));
                            }
                            else if (bookingType == EntryBookingType.ZwischenlagerbestandZuweisung)
                            {
                                resultCashInTransit += (decimal)value.Inflow;
                            }
                            else if (bookingType == EntryBookingType.ZwischenlagerbestandDirektzuweisung)
                            {
                                resultCashInTransitDirect += (decimal)value.Inflow;
                            }
                            else if (bookingType == EntryBookingType.TransactionCashIn)
                            {
                                resultCashInTransaction += (decimal)value.Inflow;
                                resultToAdd.Add((decimal)(value.Inflow + value.Outflow));
                            }
                            else if (bookingType == EntryBookingType.TransactionCashOut)
                            {
                                resultCashOutTransaction += (decimal)value.Outflow;
                                resultToAdd.Add((decimal)(value.Inflow + value.Outflow));
                            }
                            else if (bookingType == EntryBookingType.CashIn)
                            {
                                resultCashIn += (decimal)value.Inflow;
                                resultToAdd.Add((decimal)(value.Inflow + value.Outflow));
                            }
                            else if (bookingType == EntryBookingType.CashOut)
                            {
                                resultCashOut += (decimal)value.Outflow;
                                resultToAdd.Add((decimal)(value.Inflow + value.Outflow));
                            }
                            else if (bookingType == EntryBookingType.ZwischenlagerbestandSchublade)
                            {
                                resultCashToDrawer += (decimal)value.Outflow;
                            }
                            else if (bookingType == EntryBookingType.Expense)
                            {
                                // Expense matching compares the expense type with the default
                                // string comparison and the administration flag ordinally. An
                                // entry whose type matches but whose flag differs counts as
                                // administration, a full match counts as object, and with no flag
                                // filter every expense counts as administration.
                                if (query.ExpenseType != null && string.Equals(query.ExpenseType, value.ExpenseType) && (query.IsAdministration != null && !string.Equals(query.IsAdministration, value.IsAdministration, StringComparison.Ordinal)))
                                {
                                    resultSalesExpensesAdministraiton += (decimal)value.Outflow;

                                } else if (query.ExpenseType != null && string.Equals(query.ExpenseType, value.ExpenseType) && (query.IsAdministration != null && string.Equals(query.IsAdministration, value.IsAdministration, StringComparison.Ordinal)))
                                {
                                    resultSalesExpensesObject += (decimal)value.Outflow;
                                }
                                else if (query.IsAdministration == null)
                                {
                                    resultSalesExpensesAdministraiton += (decimal)value.Outflow;
                                }

                                // An expense whose type is not among the RegisterExpenseType names
                                // also counts toward the cash total, whichever expense bucket it
                                // landed in above.
                                if (!expenseTypes.Select(s => s.Name).Contains(value.ExpenseType))
                                {
                                    resultCash += value.Outflow;
                                }
                            }

                        }

                        // The inflow plus outflow sums of voucher sales and cash movements are
                        // added to cash only when neither filter is set. With a filter, cash holds
                        // only the unknown-type expenses.
                        if(query.ExpenseType == null && query.IsAdministration == null)
                        {
                            resultCash += resultToAdd.Sum();
                        }

                        // A session row is emitted only when no administration filter is set or
                        // the filter equals the opening entry's flag.
                        if (query.IsAdministration == null || string.Equals(query.IsAdministration, openEntry.IsAdministration, StringComparison.Ordinal))
                        {
                            // Amounts are rounded to two decimals with the default midpoint rule
                            // and the suffix is fixed. For example 12.345 is shown as "12.34 EUR".
                            cashierReport.Cash = LocalizationService.Localize("Cash") + " " + Math.Round(resultCash ?? 0.0M, 2) + " EUR";
                            cashierReport.VouchersSale = LocalizationService.Localize("Summary_Vouchers_Purchase") + " " + Math.Round(resultVouchersSale, 2) + " EUR";
                            cashierReport.CashInTransit = LocalizationService.Localize("Summary_Cash_In_Transit") + " " + Math.Round(resultCashInTransit, 2) + " EUR";
                            cashierReport.CashInTransitDirect = LocalizationService.Localize("TransitCashDirect") + " " + Math.Round(resultCashInTransitDirect, 2) + " EUR";
                            cashierReport.CashInTransaction = LocalizationService.Localize("Cash_In_Transaction") + " " + Math.Round(resultCashInTransaction, 2) + " EUR";
                            cashierReport.CashOutTransaction = LocalizationService.Localize("Cash_Out_Transaction") + " " + Math.Round(resultCashOutTransaction, 2) + " EUR";
                            cashierReport.CashIn = LocalizationService.Localize("Cash_In") + " " + Math.Round(resultCashIn, 2) + " EUR";
                            cashierReport.CashOut = LocalizationService.Localize("Cash_Out") + " " + Math.Round(resultCashOut, 2) + " EUR";
                            cashierReport.CashToDrawer = LocalizationService.Localize("TransitToDrawers") + " " + Math.Round(resultCashToDrawer, 2) + " EUR";
                            cashierReport.ExpensesObject = LocalizationService.Localize("Expenses_Object") + " " + Math.Round(resultSalesExpensesObject, 2) + " EUR";
                            cashierReport.ExpensesAdministration = LocalizationService.Localize("Expenses_Administration") + " " + Math.Round(resultSalesExpensesAdministraiton, 2) + " EUR";
                            cashierReport.Country = LocalizationService.Localize("Country");
                            cashierReport.Postcode = LocalizationService.Localize("Postcode");
                            cashierReport.Street = LocalizationService.Localize("Street");
                            cashierReport.Housenumber = LocalizationService.Localize("Housenumber");
                            cashierReport.Signature = signatureToCheck;
                            data.Add(cashierReport);
                        }
                    }
                }
            }

            return new CashierAll(query.FromDate, query.ToDate, data);
        }
        catch (Exception)
        {
            return new CashierAll(query.FromDate, query.ToDate, new List<CashierReportData>());
        }
    }
#endif

}
