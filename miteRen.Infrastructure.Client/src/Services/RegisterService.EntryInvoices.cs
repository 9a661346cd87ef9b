using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService : IRegisterService
{
#if REPEAT_BUILT_FROM_RegisterService_Entries // repeat: the build takes this member from RegisterService.Entries.cs (GetRegisterExpenseTypes)
    /// <summary>
    /// Reads every expense type variant from the code table database with no filter; the list is
    /// empty, not null, when the table has no rows.
    /// </summary>
    public async Task<List<RegisterExpenseTypeDto>?> GetExpenseTypesAsync(CancellationToken cancellationToken = default)
    {
        await using var codeTableContext = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

        return await codeTableContext.CashRegsterExpenseTypeVariants
            .Select(s => new RegisterExpenseTypeDto()
            {
                Code = s.Code,
                Description = s.Description,
                Code2 = s.Code2
            }).ToListAsync(cancellationToken);
    }
#endif

    /// <summary>
    /// Returns null only when the query carries no entry; otherwise returns a list, which may be
    /// empty.
    /// </summary>
    public async Task<List<RegisterInvoiceDto>?> GetRegisterEntryInvoicesAsync(GetRegisterEntryInvoicesQuery query, CancellationToken cancellationToken = default)
    {
        // The context is created before the null check, so it is opened and disposed even when no
        // entry is given.
        await using var context = await ContextFactory.CreateDbContextAsync(cancellationToken);

        if (query.Entry == null) return null;

        List<RegisterInvoiceDto> invoices = [];

        // Offline entries exist only in the local database, so their invoices are read locally;
        // all others come from the server.
        if (query.Entry.IsOffline)
        {
            invoices.AddRange(await context.Invoices
                .Where(w => w.RegisterNumber == query.Entry.Number
                            && w.RegisterYear == query.Entry.Year)
                .OrderByDescending(o => o.Year)
                .ThenByDescending(t => t.InvoiceNumber)
                .Select(s => new RegisterInvoiceDto()
                {
                    Date = s.IssueDateTime,
                    FURSNumber = $"{s.BusinessPremiseId}-{s.ElectronicDeviceId}-{s.InvoiceNumber}",
                    FURSNumberInt = s.InvoiceNumber,
                    Number = s.InternalInvoiceNumber,
                    Cash = s.RegisterValue,
                    Amount = s.RegisterValue,
                    Id = s.Id,
                    RegisterId = s.RegisterId,
                    WarehouseCode = s.WarehouseId,
                    Year = s.Year
                })
                .ToListAsync(cancellationToken));
        }
        else
        {
            var invoicesRequest = new GetRegisterEntryInvoicesRpcQuery()
            {
                EntryNumber = query.Entry.Number,
                EntryYear = query.Entry.Year ?? 0
            };

            var invoicesResult = await Mediator.Send(invoicesRequest, cancellationToken);

            // A null result or null stream leaves the list empty instead of failing.
            if (invoicesResult?.Data != null)
            {
                await foreach (var invoice in invoicesResult.Data)
                {
                    invoices.Add(invoice);
                }
            }
        }

        return invoices;
    }
}
