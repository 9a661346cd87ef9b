using System.IO.Compression;
using System.Text.Json;
using AutoMapper;
using DevExpress.XtraReports.UI;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.CodeTableMigrations;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Models.PosDeviceConfiguration;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService : IRegisterService
{
    public async Task<List<RegisterEntryDto>> GetRegisterEntries(GetRegisterEntriesListQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        await using var codeTableContext = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        // Checked after both contexts are opened; without a current device there is no warehouse
        // to look up, so null is returned and not an empty list.
        if (AppContext.CurrentPosDevice == null)
        {
            return null;
        }

        // Newest entries come first, and this order is kept in the returned list.
        var RegisteredEntries = await dbContext.RegisterEntry.Where(w => w.RegisterId == query.RegisterId).OrderByDescending(o => o.Date).ToListAsync(cancellationToken);
        var qEntries = RegisteredEntries.Select(s => Mapper.Map<RegisterEntryDto>(s)).ToList();

        // ispravi vrijednost za ExpenseName, da predstavlja NAZIV, ne brojcanu vrijednost
        var expenseTypes = codeTableContext.RegisterExpenseType.ToList();

        // dohvacam invioces kako bih pozvao "vidjet" je li cash rate originalno, ili naknadi move to offline
        string? registerName = await dbContext.Register.Where(w => w.Id == query.RegisterId).Select(s => s.Name).FirstOrDefaultAsync(cancellationToken) ?? "";
        var invoices = await dbContext.Invoices.Where(w => w.RegisterId == query.RegisterId).ToListAsync(cancellationToken);

        // moram manji, drugi naziv jer naziv koristim na rgroupfooter, daje mi error tako kako je "warehouseName"
        GetWarehouseQuery warehouseQuery = new()
        {
            BusinessPremiseId = AppContext.CurrentPosDevice.BusinessPremiseID,
            ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID
        };

        var warehouse = await Mediator.Send(warehouseQuery, cancellationToken);

        foreach (var entry in qEntries)
        {
            // "0" means no expense type; for other codes an unknown Id leaves ExpenseName empty.
            if (entry.ExpenseType != "0")
            {
                // naziv iz codetable, jer mogu ponuditi save kao expense name, jer pomaze lokalizaciji/opisu
                var tempExpenseType = expenseTypes.FirstOrDefault(w => w.Id == entry.ExpenseType);
                entry.ExpenseName = tempExpenseType?.Name ?? "";
            }

            // move to offline
            entry.IsOffline = invoices.Where(w => w.RegisterNumber == entry.Number && w.RegisterYear == entry.Year && w.RegisterId == entry.RegisterId).Sum(sm => sm.RegisterValue) == ((entry.Inflow ?? 0) + (entry.Expense ?? 0));
            entry.WarehouseName = warehouse?.Name ?? "";
            entry.RegisterName = registerName;
        }

        return qEntries;
    }

    public async Task<List<RegisterInvoiceDto>?> GetRegisterEntryInvoices(GetRegisterEntryInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        return await GetRegisterEntryInvoicesAsync(query, cancellationToken);
    }

    public async Task<List<RegisterExpenseTypeDto>?> GetRegisterExpenseTypes(GetRegisterExpenseTypesQuery query, CancellationToken cancellationToken = default)
    {
        await using var codeTableContext = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        var expenseTypes = await codeTableContext.RegisterExpenseType.Select(s => Mapper.Map<RegisterExpenseTypeDto>(s)).ToListAsync(cancellationToken);

        return expenseTypes;

    }

    public async Task<RegisterBalanceDto> GetRegisterBalance(GetRegisterBalanceQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        await using var codeTableContext = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        // ParametersLoader.Register is the cached copy; it is not refreshed from the server here,
        // unlike in the booking paths.
        var register = ParametersLoader.Register;

        if (register == null)
        {
            return null;  // Probably not synced
        }

        var entity = await codeTableContext.Register.Where(w => w.Id == register.RegisterId).FirstOrDefaultAsync(cancellationToken);
        if (entity == null)
        {
            return null;
        }

        RegisterBalanceDto balance = new()
        {
            RegisterId = register.RegisterId,
            RegisterName = await codeTableContext.Register.Where(w => w.Id == register.RegisterId).Select(s => s.Name).FirstOrDefaultAsync(cancellationToken) ?? ""
        };

        // A null ToDate asks for invoice data with no upper date limit.
        var invoices = await GetRegisterInvoiceData(new GetRegisterCashFlowDataQuery()
        {
            ToDate = null,
            RegisterId = register.RegisterId,
            RegisterCode = register.RegisterCode
        }, cancellationToken);

        if (invoices != null)
        {
            balance.UnBookedBalance = invoices.Sum(s => s.Cash) ?? 0;
        }

        var entries = await dbContext.RegisterEntry.Where(w => w.RegisterId == entity.Id).ToListAsync(cancellationToken);

        decimal registerStartingBalance = entity.StartingBalance ?? 0;

        // A starting balance of 0 on the register means the balance is kept per station. The
        // device key is "BusinessPremiseID-ElectronicDeviceID", checked against station codes 1 to
        // 6 in order, and the first match wins. A null station code before a match throws on
        // Equals, and when no station matches the start stays 0.
        if (AppContext.CurrentPosDevice != null && registerStartingBalance == 0m)
        {
            // OLD WAY, the starting balance is set to 0, meaning we are fetching the balance by station
            var device = AppContext.CurrentPosDevice;
            if (entity.Station1Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station1Balance ?? 0m;
            }
            else if (entity.Station2Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station2Balance ?? 0m;
            }
            else if (entity.Station3Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station3Balance ?? 0m;
            }
            else if (entity.Station4Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station4Balance ?? 0m;
            }
            else if (entity.Station5Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station5Balance ?? 0m;
            }
            else if (entity.Station6Code.Equals(device.BusinessPremiseID + "-" + device.ElectronicDeviceID))
            {
                registerStartingBalance = entity.Station6Balance ?? 0m;
            }
        }

        // Booked balance is the start plus all entry inflows minus all expenses. For example,
        // start 500 with inflows 300 and expenses 120 gives 680. Unbooked cash from invoices not
        // yet in an entry is added on top for the total.
        balance.BookedBalance = registerStartingBalance + (entries.Sum(s => s.Inflow) ?? 0m) - (entries.Sum(s => s.Expense) ?? 0m);
        balance.Balance = balance.BookedBalance + balance.UnBookedBalance;

        return balance;
    }

    // =====================================================================================
    // INTERNAL
    // =====================================================================================

    private async Task RegisterInvoiceSync(List<InvoiceDto> unsynchronizedInvoices, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        //Step: Undo update in my invoices table to allow another sync
        SetRegisterInvoicesCommand c = new()
        {
            Invoices = Mapper.Map<List<InvoiceUpdateRegisterDto>>(unsynchronizedInvoices)
        };

        // CLIENT --> SERVER | (gRPC Request)
        var result = await Mediator.Send(c, cancellationToken);

        // Flags are cleared only for invoices the server sends back, and only when the call
        // succeeded; invoices it omits keep their current flag.
        if (result.Data is IAsyncEnumerable<InvoiceUpdateRegisterDto> invoicesData && result.Succeeded)
        {
            await foreach (var item in invoicesData)
            {
                var invoice = await dbContext.Invoices.Where(f => f.Id.Equals(item.InvoiceId)).FirstOrDefaultAsync(cancellationToken);
                if (invoice != null)
                {
                    invoice.RegisterSyncRequired = false;
                }
            }

            await dbContext.SaveChangesAsync(cancellationToken);
        }

    }

    /// <summary>
    /// Returns the cached register when the server call fails, so callers get null only if nothing
    /// was ever loaded.
    /// </summary>
    private async Task<RegisterInfoDto> RefreshRegister(CancellationToken cancellationToken)
    {
        // Before we book and fetch register balance we must refresh the register data from the gRPC.
        // We can not use here data from the tablePrefix_Common_Parameters as it's persisted when the App starts
        GetRegisterInfoQuery query = new();
        var infoResult = await Mediator.Send(query, cancellationToken);
        if (infoResult.Succeeded && infoResult.Data != null)
        {
            // The fresh info is persisted and also placed in memory, so later reads of
            // ParametersLoader.Register and the next app start both see it.
            await PosParameterService.SaveParameter("RegisterInfoDto", JsonSerializer.Serialize(infoResult.Data));
            ParametersLoader.Register = infoResult.Data;
        }

        return ParametersLoader.Register;
    }

    // =====================================================================================
    // RPC
    // =====================================================================================

    public async Task<bool> InsertExpense(InsertRegisterEntryExpenseCommand command, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        var register = await RefreshRegister(cancellationToken);

        if (register == null)
        {
            return false; // Can not book data if register is not synced from the server!
        }

        // Missing legal person values default to "0" and an empty name, the same defaults used for
        // invoice bookings.
        command.Entry.LegalPersonId ??= "0";
        command.Entry.LegalPersonName ??= string.Empty;

        command.Entry.RegisterId = register.RegisterId;
        // Year and OriginalDate come from the local clock at insert time, not from the entry's own
        // Date.
        command.Entry.Year = DateTime.Today.Year;
        command.Entry.Type = RegisterEntryType.Expense;
        command.Entry.BookingType = RegisterEntryBookingType.Expense;
        command.Entry.OriginalDate = DateTime.Now;

        command.Entry.IsSynced = false;

        dbContext.RegisterEntry.Add(Mapper.Map<Core.Domain.Client.Entities.RegisterEntry>(command.Entry));

        // Synchronization is started only when a row was actually written; the method still
        // returns true otherwise.
        if (await dbContext.SaveChangesAsync(cancellationToken) > 0)
        {
            // Trigger the process that will sync the Register with the server
            // Not really needed here because sync process is triggered when user refreshes entries for the register.
            // However, to keep the upward process uninterrupted, we'll trigger the sync process from here.
            await TriggerSynchronization(new SynchronizationRegisterTriggerCommand(), cancellationToken);
        }

        return true;
    }

#if REPEAT_BUILT_FROM_RegisterService_InvoiceBooking // other version, written against another model (RegisterEntry.Description, Register.Inflow): the build books through SynchronizationRegister in RegisterService.InvoiceBooking.cs
    public async Task<(bool, List<string>)> BookRegisterEntry(List<RegisterInvoiceDto> Invoices, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);
        var logArray = new List<string>(); // Dto response

        // First, refresh data for the Register from the server
        var register = await RefreshRegister(cancellationToken);
        if (register == null)
        {
            return (false, logArray); // Can not book data if register is not synced from the server!
        }

        // Second, sync bookable invoices with the server
        List<InvoiceDto> unsynchronizedInvoices = [];

        // Each row is read back from the database, so the DTO sent to the server carries the
        // stored state and not the in-memory state of the caller's list. RegisterSyncRequired stays
        // set; RegisterInvoiceSync clears it only for the invoices the server confirms.
        foreach (var invoice in Invoices)
        {
            var unsyncInvoice = await dbContext.Invoices.Where(s => s.Id.Equals(invoice.Id)).Select(s => Mapper.Map<InvoiceDto>(s)).FirstOrDefaultAsync(cancellationToken); //once refreshed ,read for mapping
            if (unsyncInvoice != null)
            {
                unsynchronizedInvoices.Add(unsyncInvoice);
            }
        }

        // Runs before any local booking, so the server sees the invoices as they were before this
        // booking changes RegisterNumber and RegisterYear.
        await RegisterInvoiceSync(unsynchronizedInvoices, cancellationToken);

        // After we are refreshed and synced invoices, we can proceed with the booking process.
        // Now on the client-side we have to make copies of the invoice entry
        // =======================================

        var sqliteAdo = dbContext.Database.GetDbConnection() as Microsoft.Data.Sqlite.SqliteConnection;
        if (sqliteAdo != null)
        {
            await sqliteAdo.OpenAsync(cancellationToken);

            // Only invoices flagged for booking get an entry; the cast throws if BookingRequested
            // is null on any invoice, because the filter runs over the whole list.
            foreach (RegisterInvoiceDto invoice in Invoices.Where(inv => (bool)inv.BookingRequested))
            {
                logArray.Add($"{invoice.FullInvoiceNumber}-");

                // Loaded once per booked invoice, while the result is not used in this loop.
                var prms = await ParametersLoader.LoadSettings();

                var registerEntry = new
                {
                    RegisterId = register.RegisterId,
                    LegalPersonId = invoice.LegalPersonId ?? "0",
                    LegalPersonName = invoice.LegalPersonName ?? string.Empty,
                    invoice.Cash,
                    Date = invoice.Date ?? DateTime.MinValue,
                    Number = invoice.FURSNumberInt.ToString(),
                };

                // Raw SQL bypasses the change tracker, so nothing added to this context earlier is
                // flushed with it, and the new entry's Id is not read back. The values are passed
                // as parameters by the interpolated-string overload. The Number is the invoice's
                // number, which the invoice gets as its RegisterNumber below. Expense is not set
                // here, so it takes the column default.
                await dbContext.Database.ExecuteSqlAsync(
                    $@"insert into RegisterEntry (RegisterId, LegalPersonId, LegalPersonName, Year, Date, Number, Description, Inflow, BookingType)
                    values ({registerEntry.RegisterId}, {registerEntry.LegalPersonId}, {registerEntry.LegalPersonName}, {DateTime.Today.Year}, {registerEntry.Date}, {registerEntry.Number}, '', {registerEntry.Cash}, {(int)RegisterEntryBookingType.Invoice})", cancellationToken);

                // Keeps the running Inflow on the Register row in step with the entry just
                // inserted; coalesce treats a null total as 0, so the first booking of 150 yields
                // 150 and not null.
                await dbContext.Database.ExecuteSqlAsync(
                    $@"update Register set Inflow = coalesce(Inflow, 0) + {registerEntry.Cash} where Id = {registerEntry.RegisterId}", cancellationToken);

                // Used only as an existence check; the projected fields are not read afterwards.
                var rInvoice = await dbContext.Invoices
                            .Where(w => w.Id == invoice.Id)
                            .Select(s => new
                            {
                                s.Id,
                                s.RegisterId,
                                s.RegisterNumber,
                            })
                            .FirstOrDefaultAsync(cancellationToken);

                if (rInvoice != null)
                {
                    var register_Year = DateTime.Today.Year;

                    // The invoice's register link is first reset to 0/0 and then set, so the final
                    // state does not depend on whatever number or year the invoice held before.
                    await dbContext.Invoices
                        .Where(w => w.Id == invoice.Id)
                        .ExecuteUpdateAsync(u => u
                            .SetProperty(p => p.RegisterNumber, p => "0")
                            .SetProperty(p => p.RegisterYear, p => 0), cancellationToken);

                    // The register number reuses the invoice's own InvoiceNumber and the current
                    // year, so GetRegisterEntries can later match this invoice to its entry by
                    // Number and Year.
                    await dbContext.Invoices
                        .Where(w => w.Id == invoice.Id)
                        .ExecuteUpdateAsync(u => u
                            .SetProperty(p => p.RegisterNumber, p => p.InvoiceNumber.ToString())
                            .SetProperty(p => p.RegisterYear, p => register_Year), cancellationToken);
                }
            }

            // The connection is opened explicitly around the loop so that all raw statements for
            // this batch share one open SQLite connection; it is closed before the sync call,
            // which opens its own contexts.
            await sqliteAdo.CloseAsync();
        }

        // Trigger the process that will sync the Register with the server

        SynchronizationRegisterTriggerCommand command = new();

        // Runs even if no invoice was booked or the connection cast failed, and the method then
        // still returns true.
        await TriggerSynchronization(command, cancellationToken);

        return (true, logArray);

    }
#endif

#if REPEAT_BUILT_FROM_RegisterService_GiftCardBooking // repeat: the build takes this member from RegisterService.GiftCardBooking.cs
    public async Task<(bool, string)> BookRegisterEntry(List<GiftCardSaleDto> GiftCards, CancellationToken cancellationToken = default)
    {
        // First, refresh data for the Register from the server
        var register = await RefreshRegister(cancellationToken);
        if (register == null)
        {
            return (false, string.Empty);
        }

        // after we are refreshed and sycned, we can continue with pushing (localy insert)
        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        var sqliteAdo = dbContext.Database.GetDbConnection() as Microsoft.Data.Sqlite.SqliteConnection;
        if (sqliteAdo != null)
        {
            await sqliteAdo.OpenAsync(cancellationToken);

            // As with invoices, a null BookingRequested throws in the cast.
            foreach (GiftCardSaleDto giftCard in GiftCards.Where(inv => (bool)inv.BookingRequested))
            {
                var registerEntry = new Core.Domain.Client.Entities.RegisterEntry
                {
                    RegisterId = register.RegisterId,
                    LegalPersonId = "0",
                    LegalPersonName = string.Empty,
                    Inflow = giftCard.Value,
                    Date = giftCard.IssuedAt
                };

                // Each entry is saved on its own so that its generated Id exists before it is
                // written into the matching gift card rows below.
                await dbContext.RegisterEntry.AddAsync(registerEntry, cancellationToken);
                await dbContext.SaveChangesAsync(cancellationToken);

                // The gift card number is built from the first 7 characters of the sale Id;
                // Substring throws if the Id is shorter than 7, and two sales with the same prefix
                // in one warehouse update the same card rows.
                var giftNumber = $"G-{giftCard.Id.Substring(0, 7)}";

                await dbContext.GiftCards
                    .Where(gc => gc.IssuedWarehouseId == giftCard.WarehouseId && gc.GiftCardNumber == giftNumber)
                    .ExecuteUpdateAsync(u => u
                        .SetProperty(p => p.RegisterEntryId, p => registerEntry.Id),
                        cancellationToken);
            }

            await sqliteAdo.CloseAsync();
        }

        // Trigger the process that will sync the Register with the server
        SynchronizationRegisterTriggerCommand command = new();
        await TriggerSynchronization(command, cancellationToken);

        return (true, string.Empty);
    }
#endif

    public async Task<bool> TriggerSynchronization(SynchronizationRegisterTriggerCommand command, CancellationToken cancellationToken = default)
    {
        return await CallRegisters(cancellationToken);
    }

    /// <summary>
    /// Refreshes the device's register from the server, then sends the register entries not yet
    /// synced and marks those it sends back as synced, taking the number the server gave them; the
    /// invoices booked on those entries take the entry's number and are sent to the server, with
    /// those booked on an entry synced before whose send the server has not yet confirmed.
    /// </summary>
    private async Task<bool> CallRegisters(CancellationToken cancellationToken = default)
    {
        await RefreshRegister(cancellationToken);

        await using var dbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        var unsynced = await dbContext.RegisterEntry.Where(w => !w.IsSynced).ToListAsync(cancellationToken);
        var unconfirmed = dbContext.Invoices.Where(w => w.RegisterSyncRequired && dbContext.RegisterEntry.Any(e => e.IsSynced && e.Id == w.RegisterTempNumber));
        if (unsynced.Count == 0 && !await unconfirmed.AnyAsync(cancellationToken))
            return true;

        // CLIENT --> SERVER | (gRPC Request)
        var result = await Mediator.Send(new SetRegisterEntriesCommand { Entries = Mapper.Map<List<RegisterEntryDto>>(unsynced) }, cancellationToken);
        if (!result.Succeeded || result.Data == null)
            return false;

        await foreach (var item in result.Data.WithCancellation(cancellationToken))
        {
            var entry = unsynced.FirstOrDefault(f => f.Id == item.Id);
            if (entry != null)
            {
                entry.IsSynced = true;
                entry.Number = item.Number;
            }
        }

        var entryNumbers = unsynced.Where(w => w.IsSynced).ToDictionary(d => d.Id, d => d.Number);
        var booked = await dbContext.Invoices.Where(w => w.RegisterSyncRequired && entryNumbers.Keys.Contains(w.RegisterTempNumber)).Concat(unconfirmed).ToListAsync(cancellationToken);
        booked.ForEach(f => f.RegisterNumber = entryNumbers.GetValueOrDefault(f.RegisterTempNumber, f.RegisterNumber));

        await dbContext.SaveChangesAsync(cancellationToken);
        if (booked.Count > 0)
            await RegisterInvoiceSync(Mapper.Map<List<InvoiceDto>>(booked), cancellationToken);
        return true;
    }

    // =====================================================================================
    // REPORT PRINTS
    // =====================================================================================

#if REPEAT_BUILT_FROM_RegisterService_CashierReport // repeat: the build takes this member from RegisterService.CashierReport.cs
    public async Task<XtraReport> GetCashierReportPDF(GetCashierReportPDFQuery query, CancellationToken cancellationToken = default)
    {
        // Get Printouts Established
        List<string> printerLogs = new();

        PrintSettings ps = new();

        // Returning here skips loading the report data.
        if (ps.ReportsPath == null)
        {
            printerLogs.Add("No printouts defined!");
            return null; // process can't continue withd default values
        }

        XtraReport? report = ReportFactory.CashierReport();
        if (report == null)
        {
            printerLogs.Add("No valid printout found!");
            return null;
        }

        ConfigureXtraReportOnly configs = new();

        var docs = await GetCashierReportData(query, cancellationToken);

        return report;

    }
#endif

#if REPEAT_BUILT_FROM_RegisterService_EntryReport // repeat: the build takes this member from RegisterService.EntryReport.cs
    public async Task<XtraReport> GetEntryReportPDF(GetEntryReportPDFQuery query, CancellationToken cancellationToken = default)
    {

        // Get Printouts Established
        List<string> printerLogs = new();

        PrintSettings ps = new();

        XtraReport? report = ReportFactory.ExpenseReport();

        if (report == null)
        {
            printerLogs.Add("No valid printout found!");
            return null;
        }

        ConfigureXtraReportOnly configs = new();
        // Only the entry report is configured; the data loaded below is not bound to the report in
        // this method.
        configs.Configure(report);

        // Get actual data
        var docs = await GetEntryReportData(query, cancellationToken);

        return report;
    }
#endif
}
