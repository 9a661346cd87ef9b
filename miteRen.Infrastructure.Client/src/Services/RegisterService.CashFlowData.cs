/*
 * Builds the cash-flow list for a register. It loads invoice payments whose invoice has the given
 * register code and no register id, optionally limited to one day or to everything up to an end
 * day. It groups those payments per invoice and splits each invoice's total into cash and non-cash
 * sums. Cash is decided by the ids of payment cards flagged IsCash, and the warehouse code comes
 * from a mediator query keyed by the current POS device's premise and device ids.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.CodeTableMigrations;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services
{
    public partial class RegisterService : IRegisterService
    {
        public async Task<List<RegisterInvoiceDto>> GetRegisterInvoiceData(GetRegisterCashFlowDataQuery query, CancellationToken cancellationToken = default)
        {
            await using var appContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

            await using var context = await CodeTableDbContextFactory.CreateDbContextAsync(cancellationToken);

            // Validate required parameters
            if (string.IsNullOrEmpty(query.RegisterId) || string.IsNullOrEmpty(query.RegisterCode) || AppContext.CurrentPosDevice == null)
            {
                // Callers get null, not an empty list, when the register id, the register code or
                // the current POS device is missing.
                return null;
            }

            // Ids of cash payment cards: payments whose PaymentMethod is in this list count as
            // Cash, and all others count as Cards.
            var cashPO = await (from s in appContext.PaymentCards
                                where s.IsCash
                                select s.Id).ToListAsync(cancellationToken);


            // The query is only composed here and runs at ToListAsync, so the date filters below
            // add to the same database query.
            var invoicePayment = appContext.InvoicePayments.Include(i => i.Invoice)
                   .Where(w => w.Invoice != null && w.Invoice.RegisterCode == query.RegisterCode && string.IsNullOrEmpty(w.Invoice.RegisterId));

            if (query.ForDate == null && query.ToDate != null)
            {
                // With only ToDate, everything up to 23:59:59 of that day is kept: ToDate plus one
                // day minus one second.
                invoicePayment = invoicePayment.Where(w => w.Invoice != null && w.Invoice.IssueDateTime <= query.ToDate.GetValueOrDefault().AddDays(1).AddSeconds(-1));
            }
            else if (query.ForDate != null)
            {
                // ForDate takes precedence over ToDate; a ForDate at 00:00 gives a window from
                // 00:00 to 23:59:59 of that day.
                var forDateEnd = query.ForDate.GetValueOrDefault().AddDays(1).AddSeconds(-1);
                invoicePayment = invoicePayment.Where(w => w.Invoice != null && w.Invoice.IssueDateTime >= query.ForDate && w.Invoice.IssueDateTime <= forDateEnd);
            }

            var queryData = new GetWarehouseQuery()
            {
                BusinessPremiseId = AppContext.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.CurrentPosDevice.ElectronicDeviceID,
            };

            // If this returns null, each row gets an empty WarehouseCode.
            var warehouseResult = await Mediator.Send(queryData, cancellationToken);

            // Grouping by invoice gives one row per invoice, with Amount as the sum of all its
            // payments. Rows with zero Cash are dropped, so an invoice paid fully by card is left
            // out, and the rest are sorted by FURS invoice number descending.
            var result = await invoicePayment.GroupBy(g => g.Invoice)
            .Select(s => new RegisterInvoiceDto
            {
                Date = s.Key != null ? s.Key.IssueDateTime : null,
                FURSNumber = s.Key != null ? string.Format("{0}-{1}-{2}", s.Key.BusinessPremiseId, s.Key.ElectronicDeviceId, s.Key.InvoiceNumber) : "",
                FURSNumberInt = s.Key != null ? s.Key.InvoiceNumber : null,
                Number = s.Key != null ? s.Key.InternalInvoiceNumber : "",
                Cash = s.Where(w => cashPO.Contains(w.PaymentMethod)).Sum(sm => sm.Amount),
                Cards = s.Where(w => !cashPO.Contains(w.PaymentMethod)).Sum(sm => sm.Amount),
                Amount = s.Sum(sm => sm.Amount),
                Id = s.Key != null ? s.Key.Id : "",
                RegisterId = query.RegisterId,
                WarehouseCode = warehouseResult != null ? warehouseResult.Code : string.Empty,
                Year = DateTime.Now.Year,
                LegalPersonId = s.Key != null ? s.Key.CustomerId : string.Empty,
                LegalPersonName = s.Key != null ? s.Key.CustomerName : string.Empty,
                LegalPersonTaxNumber = s.Key != null ? s.Key.CustomerVAT : string.Empty,
                BusinessPremiseId = s.Key != null ? s.Key.BusinessPremiseId : string.Empty,
                ElectronicDeviceId = s.Key != null ? s.Key.ElectronicDeviceId : string.Empty,
            }).Where(w => w.Cash > 0 || w.Cash < 0).OrderByDescending(o => o.Year).ThenByDescending(t => t.FURSNumberInt)
            .ToListAsync(cancellationToken);

            return result;
        }
    }
}
