using DevExpress.XtraReports.UI;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Comparers;
using miteRen.Common.DTOs.Register;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Reporting.Reports;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService : IRegisterService
{
    public async Task<DevExpress.XtraReports.UI.XtraReport?> GetCashierReportPDF(GetCashierReportPDFQuery query, CancellationToken cancellationToken)
    {
        await using var db = await ContextFactory.CreateDbContextAsync(cancellationToken);
        await using var codeTableDb = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        // With no register configured, an empty one is used and the lookup below finds no
        // register, leaving the opening balance null.
        var register = ParametersLoader.Register ?? new();

        var exportData = await db.RegisterEntry
            .GroupBy(g => g.Date)
            .Select(s => new { Date = s.Key, Entries = s.ToList() })
            .ToListAsync(cancellationToken);

        // The date filter runs in memory after every register entry has been loaded and grouped,
        // so the whole table is read regardless of the range.
        exportData = exportData.Where(w => w.Date >= query.FromDate && w.Date <= query.ToDate).ToList();

        var expenseTypes = await codeTableDb.RegisterExpenseType.ToListAsync(cancellationToken);

        // No entries in the range means no report, and the caller receives null.
        if (exportData.Count == 0)
            return null;

        var repData = new List<CashierReportData>();

        int number = 1;

        var reg = await codeTableDb.Register.Where(w => w.Id == register.RegisterId).FirstOrDefaultAsync(cancellationToken);

        // A null balance stays null through every day, since adding to null yields null.
        var balanceBefore = reg?.StartingBalance.GetValueOrDefault();
        foreach (var item in exportData.OrderBy(o => o.Date))
        {
            CashierReportData exportItem = new();
            CashierReportBaseData rep = new()
            {
                Number = number,
                Date = item.Date,
                BalanceBefore = balanceBefore
            };

            number += 1;
            int conNum = 1;

            // Entry numbers are strings, so a numeric comparer keeps "10" after "9".
            foreach (var entry in item.Entries.OrderBy(o => o.Number, new NumericStringComparer()))
            {
                var regEntry = Mapper.Map<RegisterEntryReportDto>(entry);

                // Expense type "0" and unknown type ids leave the note unchanged; known ones
                // prefix it with the type name in parentheses.
                if(regEntry.ExpenseType != "0" && expenseTypes.Where(w => w.Id == regEntry.ExpenseType).Any())
                {
                    regEntry.Note = $"({expenseTypes.Where(w => w.Id == regEntry.ExpenseType).Select(s => s.Name).FirstOrDefault()}) {regEntry.Note}";
                }

                // Consecutive numbering restarts at 1 for each day.
                regEntry.ConsecutiveNumber = conNum; 
                conNum += 1;

                exportItem.Entries.Add(regEntry);

                // Inflows holds the day's net: inflows minus expenses, with missing values counted
                // as zero.
                rep.Inflows += ((regEntry.Inflow ?? 0) - (regEntry.Expense ?? 0));
            }

            exportItem.RepData.Add(rep);
            repData.Add(exportItem);

            // The next day's opening balance is this day's opening plus its net, e.g. 100 opening
            // and net 40 gives 140.
            balanceBefore += rep.Inflows ?? 0;
        }

        XtraReport report = new CashierReport(PosReportProvider, LocalizerFactory, ParametersLoader.CommonParameters?.Country ?? default, repData);
        await report.CreateDocumentAsync(cancellationToken);

        return report;
    }

#if REPEAT_BUILT_FROM_RegisterService_EntryReport // repeat: the build takes this member from RegisterService.EntryReport.cs
    public async Task<DevExpress.XtraReports.UI.XtraReport?> GetEntryReportPDF(GetEntryReportPDFQuery query, CancellationToken cancellationToken)
    {
        await using var db = await ContextFactory.CreateDbContextAsync(cancellationToken);
        await using var codeTableDb = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        var exportData = await db.RegisterEntry
            .GroupBy(g => g.Date)
            .Select(s => new { Date = s.Key, Entries = s.ToList() })
            .ToListAsync(cancellationToken);

        exportData = exportData.Where(w => w.Date >= query.FromDate && w.Date <= query.ToDate).ToList();

        var expenseTypes = await codeTableDb.RegisterExpenseType.ToListAsync(cancellationToken);

        if (exportData.Count == 0)
            return null;

        EntryReportData repData = new();
        int number = 1;

        foreach (var item in exportData.OrderBy(o => o.Date))
        {
            foreach (var entry in item.Entries.OrderBy(o => o.Number, new NumericStringComparer()))
            {
                var regEntry = Mapper.Map<RegisterEntryReportDto>(entry);

                if (regEntry.ExpenseType != "0" && expenseTypes.Where(w => w.Id == regEntry.ExpenseType).Any())
                {
                    regEntry.Note = $"({expenseTypes.Where(w => w.Id == regEntry.ExpenseType).Select(s => s.Name).FirstOrDefault()}) {regEntry.Note}";
                }

                // Unlike the cashier report, numbering runs across all days without restarting.
                regEntry.ConsecutiveNumber = number;
                number += 1;

                repData.Entries.Add(regEntry);
            }
        }

        var invoices = await InvoiceService.GetAll(new() { Start = query.Filter.Start, End = query.Filter.End }, cancellationToken);
        // Invoices are added only when the query succeeded and returned at least one; otherwise
        // the report has none.
        if (invoices.Succeeded && invoices.Data?.Any() == true && invoices.Data.Any())
        {
            repData.RegisterInvoices.AddRange(invoices.Data);
        }

        var companyInfo = await GetCompanyInfo.Handle(new(), cancellationToken);

        XtraReport report = new EntryReport(PosReportProvider, LocalizerFactory, ParametersLoader.CommonParameters?.Country ?? default, repData, PrintersLoader.PosPrinters.Count, companyInfo);
        await report.CreateDocumentAsync(cancellationToken);

        return report;
    }
#endif
}
