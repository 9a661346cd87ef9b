using DevExpress.XtraReports.UI;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Reporting.Reports;
using miteRen.Device.Common.Utilities;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService : IRegisterService
{
    /// <summary>
    /// Builds the entry report; returns null when no company info is available, so callers must
    /// handle a missing report.
    /// </summary>
    public async Task<XtraReport?> GetEntryReportPDF(GetEntryReportPDFQuery query, CancellationToken cancellationToken = default)
    {
        await using PosDbContext context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        await using CodeTableDbContext codeTableDb = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        RegisterInfoDto register = ParametersLoader.Register ?? new();
        var registerEntries = await context.RegisterEntry.GroupBy(g => g.Date)
            .Select(s => new { Date = s.Key, Entries = s.ToList() })
            .ToListAsync(cancellationToken);
        var registerExpenseTypes = await codeTableDb.RegisterExpenseType.ToListAsync(cancellationToken);

        EntryReportDataSource dataSource = new();

        EntryReportData entryReport = new();

        // Expense type "0" marks a sale-revenue entry, whose report lists its related invoices
        // instead of the entry itself. A null entry falls to the else branch and adds nothing.
        if (query.RegisterEntry?.ExpenseType == "0")
        {
            GetRegisterEntryInvoicesQuery invoicesQuery = new()
            {
                Entry = query.RegisterEntry
            };

            // The invoices come through the mediator; a null response, null data or empty list
            // leaves the invoice list empty, and the report is still built.
            Result<List<RegisterInvoiceDto>>? response = await Mediator.Send(invoicesQuery, cancellationToken);
            if (response is not null && response.Data is not null && response.Data.Any())
                entryReport.Invoices.AddRange(response.Data);
        }
        else
        {
            if (query.RegisterEntry is not null)
                entryReport.Entries.Add(query.RegisterEntry);
        }

        // The report data source always holds exactly one report item.
        dataSource.Reports = new List<EntryReportData> { entryReport };

        CompanyInfoDto? companyInfo = await CompanyInfoProvider.GetCompanyInfo();
        if (companyInfo is not null)
        {
            EntryReport? report = new(PosReportProvider,
                LocalizerFactory,
                ParametersLoader.CommonParameters?.Country ?? default,
                dataSource,
                companyInfo,
                query.RegisterEntry);
            // The document is generated before returning, so the caller receives a report ready to
            // print.
            await report.CreateDocumentAsync(cancellationToken);
            return report;
        }

        return null;
    }

#if REPEAT_BUILT_FROM_RegisterService_EntryInvoices // repeat: the build takes this member from RegisterService.EntryInvoices.cs
    public async Task<List<RegisterInvoiceDto>> GetRegisterEntryInvoicesAsync(GetRegisterEntryInvoicesQuery query, CancellationToken cancellationToken)
    {
        await using PosDbContext context = await ContextFactory.CreateDbContextAsync(cancellationToken);
        List<RegisterInvoiceDto> invoices = new();

        return invoices;
    }
#endif
}
