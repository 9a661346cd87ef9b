/*
 * Books cash from a batch of invoices as register inflow entries and links each invoice to its
 * register. Invoices are ordered by date and grouped by invoice date, a flag for having a
 * legal-person tax number, legal person, invoice numbers and premise/device. For each group with a
 * non-zero cash total, one inflow entry is saved and the group's stored invoices are flagged for
 * register sync. Zero-cash groups only get their register fields set. The returned list holds the
 * "Number-Year" of each booked entry, and a register synchronization is triggered at the end.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Text.Json;
using System.Threading.Channels;

namespace miteRen.Infrastructure.Client.Services;

public partial class RegisterService : IRegisterService
{
    /// <summary>
    /// Same behaviour and result as SynchronizationRegister; it only forwards both arguments.
    /// </summary>
    public Task<(bool, List<string>)> BookRegisterEntry(List<RegisterInvoiceDto> Invoices, CancellationToken cancellationToken = default)
        => SynchronizationRegister(Invoices, cancellationToken);

    /// <summary>
    /// Returns false only when no register is available. Otherwise it returns true, even if no
    /// group was booked.
    /// </summary>
    public async Task<(bool, List<string>)> SynchronizationRegister(List<RegisterInvoiceDto> Invoices, CancellationToken cancellationToken = default)
    {
        // Gets one item per non-zero-cash group. The list stays empty on the early return.
        List<string>? numbers = [];

        await using PosDbContext? posDbContext = await ContextFactory.CreateDbContextAsync(cancellationToken);

        RegisterInfoDto? register = await RefreshRegister(cancellationToken);
        if (register == null) return (false, numbers);

        // If no register row matches the refreshed register, splitByLegalPerson falls back to
        // false.
        Core.Domain.Client.Entities.Register? reg = await posDbContext.Register!.Where(f => f.Id == register.RegisterId).FirstOrDefaultAsync(cancellationToken);
        bool splitByLegalPerson = reg?.SplitByLegalPerson ?? false;

        // The settings are optional. When the query fails or has no data, registerSettings stays
        // null, and the legal-person fallback and LedgerAccount are skipped or left empty.
        var parameterResults = await Mediator.Send<Result<ParameterDto?>>(new GetParameterQuery { Name = "RegisterSettings" }, cancellationToken);
        RegisterSettingsModel? registerSettings = null;
        if (parameterResults != null && parameterResults.Succeeded && parameterResults.Data != null)
        {
            registerSettings = JsonSerializer.Deserialize<RegisterSettingsModel>(parameterResults.Data.Value);
        }

        // Key items: 1 invoice date, 2 has tax number, 3 legal person id, 4 legal person name, 5
        // FURS number, 6 internal number, 7 invoice year, 8 premise and device. Later code reads
        // them by these positions.
        IEnumerable<IGrouping<(DateOnly?, bool, string, string, int?, string, int?, (string BusinessPremiseId, string ElectronicDeviceId)), RegisterInvoiceDto>> groupedInvoices = Array.Empty<IGrouping<(DateOnly?, bool, string, string, int?, string, int?, (string BusinessPremiseId, string ElectronicDeviceId)), RegisterInvoiceDto>>();
        if (splitByLegalPerson)
        {
            var orderInvoices = Invoices.OrderBy(f => f.Date);

            // Invoices with a tax number carry their own numbers in the key, so each usually forms
            // its own group. Invoices without one are pooled per invoice date and legal person.
            // GroupBy keeps the date order of each group's first invoice.
            groupedInvoices = orderInvoices.GroupBy(f =>
            {
                if (!String.IsNullOrEmpty(f.LegalPersonTaxNumber))
                {
                    return ((DateOnly?)f.InvoiceDate, true, f.LegalPersonId, f.LegalPersonName, f.FURSNumberInt, f.Number, f.Year, (f.BusinessPremiseId, f.ElectronicDeviceId));
                }
                return ((DateOnly?)f.InvoiceDate, false, f.LegalPersonId, f.LegalPersonName, null, null, null, (null, null));
            });
        }
        else
        {
            var orderInvoices = Invoices.OrderBy(f => f.Date);

            groupedInvoices = orderInvoices.GroupBy(f =>
            {
                if(!String.IsNullOrEmpty(f.LegalPersonTaxNumber))
                {
                    return ((DateOnly?)f.InvoiceDate, true, f.LegalPersonId, f.LegalPersonName, f.FURSNumberInt, f.Number, f.Year, (f.BusinessPremiseId, f.ElectronicDeviceId));
                }
                // Without splitting, invoices lacking a tax number are pooled by invoice date
                // alone. For example, two such invoices on the same day with cash 10 and 5 give
                // one group totalling 15.
                return ((DateOnly?)f.InvoiceDate, false, null, null, null, null, null, (null, null));
            });
        }

        // The warehouse is looked up once for the current device and shared by every entry. A
        // missing device sends empty identifiers.
        var warehouse = await Mediator.Send<WarehouseDto>(new GetWarehouseQuery
        {
            BusinessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
            ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
        }, cancellationToken);

        foreach (var group in groupedInvoices)
        {
            DateOnly? date = group.Key.Item1;

            String? legalPersonId = null;
            String? legalPersonName = null;
            // A legal person is recorded only when splitting is on or the group has a tax number.
            // When the id is empty, the settings supply it, with a null id becoming "0".
            if (splitByLegalPerson || group.Key.Item2)
            {
                legalPersonId = group.Key.Item3;
                legalPersonName = group.Key.Item4;
                
                if(String.IsNullOrEmpty(legalPersonId) && registerSettings != null)
                {
                    legalPersonId = (registerSettings.LegalPersonId ?? 0).ToString();
                    legalPersonName = registerSettings.LegalPersonName;
                }
            }

            var registerCash = group.Sum(s => s.Cash);
            // Groups whose cash sums to zero create no entry and add nothing to numbers.
            if (registerCash != 0)
            {
                // Year and Date come from the group's invoice date, with the time set to midnight.
                // Invoice number fields stay null for groups without a tax number.
                var registerEntry = new RegisterEntryDto()
                {
                    Number = GuidHelper.GetUUID(),
                    RegisterId = register.RegisterId,

                    Year = date?.Year ?? null,
 
                    Date = date?.ToDateTime(TimeOnly.MinValue),
                    Inflow = group.Sum(s => s.Cash),
                    Type = RegisterEntryType.Inflow,
                    BookingType = RegisterEntryBookingType.Invoice,
                    OriginalDate = DateTime.Now,
                    WarehouseCode = warehouse?.Code ?? string.Empty,
                    IsSynced = false,

                    LegalPersonId = legalPersonId ?? String.Empty,
                    LegalPersonName = legalPersonName ?? String.Empty,
                    LedgerAccount = registerSettings?.LedgerAccount ?? String.Empty,
                    InternalInvoiceNumber = group.Key.Item6,
                    InvoiceYear = group.Key.Item7,
                    InvoiceNumber = group.Key.Item5,
                    BusinessPremiseId = group.Key.Item8.BusinessPremiseId ?? String.Empty,
                    ElectronicDeviceId = group.Key.Item8.ElectronicDeviceId ?? String.Empty
                };

                posDbContext.RegisterEntry!.Add(Mapper.Map<Core.Domain.Client.Entities.RegisterEntry>(registerEntry));
                // Invoice links are written only if saving the entry changed at least one row.
                int state = await posDbContext.SaveChangesAsync(cancellationToken);
                if (state > 0)
                {
                    // Loads the group's invoices in one query. Ids not found in the database are
                    // skipped.
                    var oDictInvoice = await posDbContext.Invoices!.Where(w => group.Select(s => s.Id).Contains(w.Id)).ToDictionaryAsync(f => f.Id, cancellationToken);
                    foreach (var invoice in group)
                    {
                        if (oDictInvoice.TryGetValue(invoice.Id, out Core.Domain.Client.Entities.Invoice.Invoice? oWorkInvoice) && oWorkInvoice != null)
                        {
                            oWorkInvoice.RegisterId = registerEntry.RegisterId;
                            oWorkInvoice.RegisterTempNumber = registerEntry.Id;
                            oWorkInvoice.RegisterSynced = registerEntry.Date;
                            // Marks each invoice for a later sync and stores its own cash as
                            // RegisterValue, not the group total.
                            oWorkInvoice.RegisterSyncRequired = true;
                            oWorkInvoice.RegisterValue = invoice.Cash;
                            oWorkInvoice.RegisterYear = registerEntry.Year;
                        }
                    }
                    await posDbContext.SaveChangesAsync(cancellationToken);
                }

                // Reads the saved entry back by the DTO's Id. If nothing matches, an empty string
                // is added so the list still has one item per booked group.
                var registerEntryResult = await posDbContext.RegisterEntry!.Where(f => f.Id == registerEntry.Id).Select(s => $"{s.Number}-{s.Year}").FirstOrDefaultAsync(cancellationToken);
                numbers.Add(registerEntryResult ?? string.Empty);
            }
            else
            {
                var oDictInvoice = await posDbContext.Invoices!.Where(w => group.Select(s => s.Id).Contains(w.Id)).ToDictionaryAsync(f => f.Id, cancellationToken);
                foreach (var invoice in group)
                {
                    if (oDictInvoice.TryGetValue(invoice.Id, out Core.Domain.Client.Entities.Invoice.Invoice? dbInvoice) && dbInvoice != null)
                    {
                        dbInvoice.RegisterId = register.RegisterId;
                        dbInvoice.RegisterTempNumber = String.Empty;
                        // Zero-cash invoices count as already synced: there is no temporary
                        // number, and the date is the invoice's own date at midnight, or the
                        // default date if none.
                        dbInvoice.RegisterSynced = invoice.Date.GetValueOrDefault().Date;
                        dbInvoice.RegisterSyncRequired = false;
                        dbInvoice.RegisterValue = invoice.Cash;
                        dbInvoice.RegisterYear = invoice.Year;
                    }
                    // Runs once per invoice in the group, not once per group.
                    await posDbContext.SaveChangesAsync(cancellationToken);
                }
            }
        }

        // Runs after all groups are processed.
        await TriggerSynchronization(new SynchronizationRegisterTriggerCommand(), cancellationToken);


        return (true, numbers);
    }

}
