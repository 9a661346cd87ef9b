/*
 * Renders an administrative service page for a POS device and runs maintenance actions from it.
 * The actions pull invoices from the server into the local database, re-send unfiscalized
 * invoices, void an issued invoice, change the server URL or warehouse, refresh, register or
 * remove the device registration, and repair EOR/ZOI data. BuildRenderTree turns each action into
 * a button whose callback is one of the private task methods, and most of those read the current
 * device from the cascaded AppContext and throw when there is none. The work is done by sending
 * MediatR queries and commands and by calling injected services, with results shown in dialogs.
 * The void path is the longest chain: a search dialog, supervisor authorization, a negated copy of
 * the invoice, voucher checks, a change reason, confirmation, fiscalization, EOR/ZOI storage and a
 * sync trigger, in that order.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Application.Client.Features.RPC.Warehouse.Commands;
using miteRen.Core.Application.Client.Features.Vouchers.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.ServiceModule;
using miteRen.Presentation.Client.Shared.Components.Startup.DeviceRegistration;
using System.Text.Json;
using GetInvoicesQuery = miteRen.Core.Application.Client.Features.RPC.Invoices.Queries.GetInvoicesQuery;

namespace miteRen.Presentation.Client.Pages
{
    /// <summary>
    /// The page is built in code by BuildRenderTree rather than in markup; the route string is the
    /// address used to navigate here and is matched exactly as written.
    /// </summary>
    [Route("/serviceModlue")]
    public class ServiceModule : AppContextBase
    {
        /// <summary>
        /// Cascaded from an ancestor component. Its Context.CurrentPosDevice supplies the business
        /// premise, electronic device, company and server IDs used by nearly every action below,
        /// and those actions throw when it is null.
        /// </summary>
        [CascadingParameter]
        public AppContextProvider AppContext { get; set; }

        [Inject]
        public ClientLocalizer Loc { get; set; }

        [Inject]
        public CommonLocalizer CommonLoc { get; set; }

        [Inject]
        public IMediator Mediator { get; set; }

        [Inject]
        public IMapper Mapper { get; set; }

        /// <summary>
        /// Each action that touches the database creates its own context from this factory and
        /// disposes it at the end of the method, so no context is kept between button clicks.
        /// </summary>
        [Inject]
        public IPosDbContextFactory DbFactory { get; set; }

        [Inject]
        public IRegisterLoginService LoginService { get; set; }

        [Inject]
        public IFiscalizationService FiscalizationService { get; set; }

        [Inject]
        public IPaymentMethodService PaymentMethod { get; set; }

        /// <summary>
        /// Supplies the compound-item mode and the common parameters, such as the wholesale advance
        /// item code, that decide how items are priced and negated when a void copy is built.
        /// </summary>
        [Inject]
        public ICommonParametersLoader ParameterLoader {  get; set; }

        [Inject]
        public IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; set; }

        [Inject]
        public IPosDialogService Dialogs { get; set; }

        [Inject]
        public IInvoiceService InvoiceService { get; set; }

        [Inject]
        public IPosDeviceConfigurationService PosDeviceConfigurationService { get; set; }

        /// <summary>
        /// PaymentMethodsDictionary turns a payment method code into the object attached to each
        /// copied payment. An unknown code leaves PaymentMethodObj null, because TryGetValue sets
        /// its out value to the default.
        /// </summary>
        [Inject]
        public ICodeTableCacheService CodeTableCacheService { get; set; }

        /// <summary>
        /// Pulls the server's invoices for this premise and device and inserts into the local
        /// Invoices table only those whose Id is not stored yet. The window runs from midnight one
        /// calendar month before today up to the current moment, and IgnoreCreatedBy asks for
        /// invoices of every cashier. Invoices already stored locally are never updated.
        /// </summary>
        private async Task DownloadMissingInvoices()
        {
            if (AppContext.Context.CurrentPosDevice == null)
            {
                throw new Exception("AppContext.Context.CurrentPosDevice does not exist!");
            }

            using var dbContext = await DbFactory.CreateDbContextAsync();
            var InvoicesDbSet = dbContext.Invoices;

            var query = new GetInvoicesQuery
            {
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID,
                DateTo = DateTime.Now,
                DateFrom = DateTime.Today.AddMonths(-1),
                IgnoreCreatedBy = true
            };

            var invoicesResult = await Mediator.Send(query);

            // Data is read as an async stream. When the result or its data is null, nothing is
            // inserted, but the save below still runs.
            if (invoicesResult?.Data != null)
            {
                // Get all existing invoice IDs from local database
                var existingInvoiceIds = (await InvoicesDbSet.Select(i => i.Id).ToListAsync())
                    .ToHashSet();

                // Guards against the server stream returning the same Id twice. EF Core refuses to
                // track two entities with one key in a context, so adding the second copy would
                // throw before the save is reached.
                var addedInvoiceIds = new HashSet<string>();

                // Process invoices one by one to avoid loading everything into memory
                await foreach (var invoiceDto in invoicesResult.Data)
                {
                    if (!existingInvoiceIds.Contains(invoiceDto.Id) && !addedInvoiceIds.Contains(invoiceDto.Id))
                    {
                        var invoice = Mapper.Map<Invoice>(invoiceDto);
                        InvoicesDbSet.Add(invoice);
                        addedInvoiceIds.Add(invoiceDto.Id);
                    }
                }
            }

            // Writes every insert from the loop in one save, so a failure here stores none of
            // them; with nothing added it saves nothing.
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Same steps as DownloadMissingInvoices except that DateFrom is DateTime.MinValue, so the
        /// server is asked for the device's entire history up to now. The local Id set is still
        /// loaded once, and duplicates within the stream are skipped the same way.
        /// </summary>
        private async Task DownloadMissingInvoicesAll()
        {
            if (AppContext.Context.CurrentPosDevice == null)
            {
                throw new Exception("AppContext.Context.CurrentPosDevice does not exist!");
            }

            using var dbContext = await DbFactory.CreateDbContextAsync();
            var InvoicesDbSet = dbContext.Invoices;

            var query = new GetInvoicesQuery
            {
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID,
                DateTo = DateTime.Now,
                DateFrom = DateTime.MinValue,
                IgnoreCreatedBy = true
            };

            var invoicesResult = await Mediator.Send(query);

            if (invoicesResult?.Data != null)
            {
                // Get all existing invoice IDs from local database
                var existingInvoiceIds = (await InvoicesDbSet.Select(i => i.Id).ToListAsync())
                    .ToHashSet();

                var addedInvoiceIds = new HashSet<string>();

                // Process invoices one by one to avoid loading everything into memory
                await foreach (var invoiceDto in invoicesResult.Data)
                {
                    if (!existingInvoiceIds.Contains(invoiceDto.Id) && !addedInvoiceIds.Contains(invoiceDto.Id))
                    {
                        var invoice = Mapper.Map<Invoice>(invoiceDto);
                        InvoicesDbSet.Add(invoice);
                        addedInvoiceIds.Add(invoiceDto.Id);
                    }
                }
            }

            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Re-sends for fiscalization each invoice that GetUnfiscalizedInvoicesQuery reports for
        /// this premise and device, filtered by the logged-in cashier's Id, which is null when no
        /// cashier is logged in. Invoices are handled one at a time, and one sync trigger follows
        /// the loop if any fiscalization data was stored.
        /// </summary>
        private async Task FiscalizeInvoices()
        {
            if (AppContext.Context.CurrentPosDevice == null)
            {
                throw new Exception("AppContext.Context.CurrentPosDevice does not exist!");
            }

            var query = new GetUnfiscalizedInvoicesQuery()
            {
                CashierId = LoginService?.CurrentCashier?.Id,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };

            var result = await Mediator.Send(query);

            // A failed query, a null result or an empty list ends the method with no fiscalization
            // attempts and no sync trigger.
            if (result != null && result.Succeeded && result.Data != null && result.Data.Any())
            {
                // Sized with the number of invoices returned. SuccessfullCount only grows for
                // responses whose IsOk is true.
                var fiskRes = new RefiscalizationResult(result.Data.Count());

                bool synchronizeFiscalizationData = false;

                foreach (var invoice in result.Data)
                {
                    // fiscalizeAll lets pending receipts be sent again even if they would
                    // fail the normal pre-sale checks.
                    var res = await FiscalizationService.FiscalizeInvoice(invoice, false, fiscalizeAll: true);

                    if (res != null)
                    {
                        // A response is stored when it is fully OK or when it carries at least a
                        // ZOI or an EOR. For example, a response with a ZOI but IsOk false is
                        // saved and marks the batch for sync, but it does not raise
                        // SuccessfullCount. Responses with none of the three leave the invoice
                        // untouched.
                        if (res.IsOk || !string.IsNullOrEmpty(res.ZOI) || !string.IsNullOrEmpty(res.EOR))
                        {
                            // requiresSync: true flags the updated invoice for the next
                            // synchronization. synchronizeFiscalizationData is set only when the
                            // local update reported success.
                            if (await UpdateEOR(invoice.Id, res.EOR, res.ZOI, requiresSync: true))
                            {
                                if (res.IsOk)
                                {
                                    fiskRes.SuccessfullCount++;
                                }

                                synchronizeFiscalizationData = true;
                            }
                        }
                        else
                        {
                            await Task.FromResult(fiskRes);
                        }
                    }
                }

                // One trigger after the loop covers every stored invoice, instead of one trigger
                // per invoice.
                if (synchronizeFiscalizationData)
                {
                    await SendInvoiceToServer();
                }
            }
        }

        /// <summary>
        /// Persists EOR and ZOI for one invoice through UpdateInvoiceEORCommand and reports whether
        /// that worked. It returns true only when the result exists, Succeeded is set and Data is
        /// true; every other outcome, a null result included, gives false. requiresSync defaults to
        /// false, which the void path relies on, while FiscalizeInvoices passes true.
        /// </summary>
        private async Task<bool> UpdateEOR(string invoiceId, string EOR, string ZOI = "", bool requiresSync = false)
        {
            var query = new UpdateInvoiceEORCommand()
            {
                Id = invoiceId,
                EOR = EOR,
                ZOI = ZOI,
                RequiresSync = requiresSync
            };

            var result = await Mediator.Send(query);

            if (result != null && result.Succeeded && result.Data)
            {
                return await Task.FromResult(result.Data);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Lets the user pick an invoice in the void search dialog, requires supervisor
        /// authorization, and then builds and issues the void while a loader is shown. A cancelled
        /// dialog, a dialog without data or a refused authorization ends the method with no
        /// changes.
        /// </summary>
        private async Task VoidInvoice()
        {
            SDialogResult res = await DialogService.Show<InvoiceVoidSearchDialogContent>(Loc.GetAdminPanelServiceModuleActionsVoidTitle(),
                o => { },
                o =>
                {
                    o.AddConfirmCancelButton();
                    o.Width = "500px";
                })
              .Result;

            // Data holds the chosen invoice, and nothing else happens unless the user clicked
            // Confirm and Data is not null.
            if (res != null && res.Data != null && res.BtnId != null && res.BtnId.ButtonId == SDialogButtonId.Confirm)
            {
                var isUserAuthorized = await Dialogs.AuthorizeSupervisorForVoid();

                if (!isUserAuthorized)
                {
                    return;
                }

                // The loader opens only after authorization has succeeded. The finally block
                // closes it even when ExecuteVoidInvoice throws, and the exception then continues
                // to the caller.
                var loaderDialog = DialogService.ShowLoader();

                try
                {
                    // The cast expects the search dialog to return an InvoiceDto. Any other type
                    // throws InvalidCastException here, inside the try, so the loader is still
                    // closed.
                    var invoiceToVoid = (InvoiceDto)res.Data;

                    await ExecuteVoidInvoice(invoiceToVoid);
                }
                finally
                {
                    loaderDialog.Close();
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds and issues a voiding invoice for invoiceToVoid. The DTO becomes a new draft with
        /// a new Id and the next number; its items are negated and linked back to the original; it
        /// is saved and given negated copies of the original payments. It is then checked for
        /// vouchers, assigned a change reason, confirmed, fiscalized and queued for sync. Failures
        /// before confirmation throw UserFriendlyException, and a null change reason stops the
        /// method after the draft has been saved.
        /// </summary>
        private async Task ExecuteVoidInvoice(InvoiceDto invoiceToVoid)
        {
            // Applied to every copied payment amount, so a payment of 25.00 on the original is
            // stored as -25.00 on the void.
            int multiplier = -1;

            if (AppContext.Context == null || AppContext.Context.CurrentPosDevice == null)
            {
                throw new UserFriendlyException("AppContext.Context.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());
            }

            // Makes a deep copy by a JSON round trip. It must be taken before
            // InitializeNewInvoiceHeader overwrites the Id, number, year, premise, device and
            // issue time on invoiceToVoid, because SetDtoInvoiceReference and the payment loop
            // read the original values from this copy. Moving this line below the header step
            // would link the void to its own new number.
            var originalInvoice = JsonSerializer.Deserialize<InvoiceDto>(JsonSerializer.SerializeToUtf8Bytes(invoiceToVoid));

            // initialize invoice header and obtain next invoice number
            await InitializeNewInvoiceHeader(invoiceToVoid);

            // voidingInvoice: true makes GetFromDto negate the items and leave Payments and
            // PrintCopies empty; the payments are added further down from the copy.
            var Invoice = await InitializeFromDto(invoiceToVoid, true);

            // Runs after the items are negated, so the advance items it marks are the ones whose
            // price has already turned negative.
            await SetDtoInvoiceReference(originalInvoice, Invoice);

            // Clear EOR/ZOI so the void is not immediately identified as already available in the doc visualization
            Invoice.EOR = string.Empty;
            Invoice.ZOI = string.Empty;

            // save the new invoice dto
            var command = new NewInvoiceCommand { Invoice = Invoice };
            // The draft void is stored before any payments are attached. A failed or false result
            // throws with the command's error lines.
            var resNewInvoice = await Mediator.Send(command);

            if (resNewInvoice == null || !resNewInvoice.Succeeded || !resNewInvoice.Data)
            {
                throw new UserFriendlyException(resNewInvoice?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
            }

            // Payments are copied only when the void has exactly as many items as the original;
            // otherwise the void continues without payments. Each copied payment gets a fresh
            // UUID, so its key differs from the original payment's key.
            if (Invoice != null && originalInvoice != null && Invoice.Items.Count == originalInvoice.Items.Count)
            {
                foreach (InvoicePaymentDto payment in originalInvoice.Payments)
                {
                    if (payment != null)
                    {
                        payment.Id = miteRen.Common.Utils.GuidHelper.GetUUID();

                        // convert invoice payment to register invoice payment and add to DTO
                        payment.Amount *= multiplier;
                        var registerInvoicePayment = Mapper.Map<RegisterInvoicePayment>(payment);
                        registerInvoicePayment.InvoiceId = Invoice.Id;

                        CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(registerInvoicePayment.PaymentMethod, out var paymentMethod);
                        registerInvoicePayment.PaymentMethodObj = paymentMethod;

                        Invoice.Payments.Add(registerInvoicePayment);
                    }
                }
            }

            // init model from dto
            if (Invoice != null)
            {
                // A false result has already shown an error dialog. The saved draft is left as it
                // is and nothing further runs. Because this invoice carries VoidStatus Voiding,
                // the voucher use branch inside the check is skipped.
                if (!await CheckVouchersBeforeSale(Invoice))
                {
                    return;
                }

                // The arguments "S" and true are passed to the reason dialog as they are. A null
                // return means no reason was given, and nothing after the draft save runs.
                var change = await Dialogs.GetChangeReasonDialog("S", true);
                    
                if (change != null)
                {
                    // update invoice payment states
                    await SaveInvoice(Invoice, change);

                    // Finishes the draft through FinishInvoiceCommand. The DTO it returns, not the
                    // local Invoice, is the one fiscalized and updated below.
                    var invoice = await ConfirmCurrentInvoice(Invoice);

                    if (invoice is null)
                        return;

                    // fiscalize
                    var fiscalRes = await FiscalizationService.FiscalizeInvoice(invoice, false);

                    // update eor
                    if (fiscalRes != null)
                    {
                        // The returned invoice receives EOR and ZOI only when the local update
                        // succeeded. A null fiscalization result skips both steps, and the sync is
                        // still triggered.
                        if (await UpdateEOR(invoice.Id, fiscalRes.EOR, fiscalRes.ZOI))
                        {
                            invoice.EOR = fiscalRes.EOR;
                            invoice.ZOI = fiscalRes.ZOI;
                        }
                    }

                    await SendInvoiceToServer();
                }
            }
        }

        /// <summary>
        /// Turns the DTO into a fresh draft header in place. It sets a new UUID, Draft and
        /// Synchronized statuses, the current time and year, the current premise and device, and
        /// the next invoice number. It clears InternalInvoiceNumber and PosTerminalSlip, and
        /// CashierId falls back to an empty string when no cashier is logged in. Items and payments
        /// are left untouched, so any caller that needs the old header values must copy them first.
        /// </summary>
        private async Task InitializeNewInvoiceHeader(InvoiceDto invoiceDto)
        {
            if (AppContext.Context == null || AppContext.Context.CurrentPosDevice == null)
            {
                throw new UserFriendlyException("AppContext.Context.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());
            }

            invoiceDto.Id = miteRen.Common.Utils.GuidHelper.GetUUID();
            invoiceDto.DocumentStatus = DocumentStatus.Draft;
            invoiceDto.SynchronizationStatus = SynchronizationStatus.Synchronized;

            // new invoice data
            invoiceDto.IssueDateTime = DateTime.Now;
            invoiceDto.Year = DateTime.Now.Year;
            invoiceDto.BusinessPremiseId = AppContext.Context.CurrentPosDevice.BusinessPremiseID;
            invoiceDto.ElectronicDeviceId = AppContext.Context.CurrentPosDevice.ElectronicDeviceID;
            // Passes IncludeDraft = true to the number query, unlike the method's own default of
            // false.
            invoiceDto.InvoiceNumber = await GetNextInvoiceNumber(includeDraft: true);
            invoiceDto.InternalInvoiceNumber = string.Empty;

            invoiceDto.CashierId = LoginService?.CurrentCashier?.Id ?? string.Empty;

            invoiceDto.PosTerminalSlip = string.Empty;
        }

        /// <summary>
        /// Asks GetInvoiceNumberQuery for the next number in the current year for this premise and
        /// device. A failed query, a null result and null data all return 1, so a failure looks the
        /// same as the first invoice of the year. The year comes from the local clock at the time
        /// of the call.
        /// </summary>
        public async Task<int> GetNextInvoiceNumber(bool includeDraft = false)
        {

            if (AppContext.Context == null || AppContext.Context.CurrentPosDevice == null)
            {
                throw new UserFriendlyException("AppContext.Context.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());
            }

            var query = new GetInvoiceNumberQuery
            {
                Year = DateTime.Now.Year,
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID,
                IncludeDraft = includeDraft
            };

            var result = await Mediator.Send(query);

            if (result != null && result.Succeeded && result.Data != null)
            {
                var number = result.Data;
                if (number != null)
                {
                    return number.NextInvoiceNumber;
                }
            }

            return 1;
        }

        /// <summary>
        /// Wraps GetFromDto and returns the RegisterInvoice it builds, typed as InvoiceDto. A null
        /// input gives null here, rather than the empty RegisterInvoice that GetFromDto would
        /// return.
        /// </summary>
        public async Task<InvoiceDto> InitializeFromDto(InvoiceDto invoice, bool voidingInvoice = false)
        {
            InvoiceDto invoiceDto = null;

            if (invoice != null)
                invoiceDto = await GetFromDto(invoice, voidingInvoice);

            return invoiceDto;
        }

        /// <summary>
        /// Maps an InvoiceDto into a new RegisterInvoice, then rebuilds the items one by one in
        /// ConsecutiveNr order instead of keeping the mapped collections. Compound items take their
        /// prices and values from their sub items when the compound mode is not Standard. With
        /// voidingInvoice set, every item gets a new Id and is negated and recalculated, and
        /// payments and print copies are not copied. Otherwise payments are remapped with their
        /// method objects and print copies are taken over.
        /// </summary>
        public async Task<RegisterInvoice> GetFromDto(InvoiceDto invoice, bool voidingInvoice = false)
        {
            RegisterInvoice registerInvoice = new RegisterInvoice();
            if (invoice != null)
            {
                registerInvoice = Mapper.Map<RegisterInvoice>(invoice);
                // The mapper fills these collections as well. They are cleared so that the loops
                // below are the only source of items, payments and print copies.
                registerInvoice.Items.Clear();
                registerInvoice.Payments.Clear();
                registerInvoice.PrintCopies.Clear();
                foreach (InvoiceItemDto item in invoice.Items.OrderBy(o => o.ConsecutiveNr))
                {
                    RegisterInvoiceItem newItem = Mapper.Map<RegisterInvoiceItem>(item);
                    newItem.InvoiceId = invoice.Id;


                    // Example: a compound item whose sub items are priced 2.00 and 3.50 gets Price
                    // 5.50. Every price and value field below is summed the same way and replaces
                    // the mapped parent value.
                    if (newItem.SubItems.Any() && ParameterLoader.CompoundItemMode != CompoundItemMode.Standard)
                    {
                        newItem.ItemPrice = newItem.SubItems.Sum(s => s.ItemPrice);
                        newItem.Price = newItem.SubItems.Sum(s => s.Price);
                        newItem.PriceWithoutVAT = newItem.SubItems.Sum(s => s.PriceWithoutVAT);

                        newItem.BasePrice = newItem.SubItems.Sum(s => s.BasePrice);
                        newItem.BasePriceWithoutVAT = newItem.SubItems.Sum(s => s.BasePriceWithoutVAT);

                        newItem.DefaultPrice = newItem.SubItems.Sum(s => s.DefaultPrice);

                        newItem.Value = newItem.SubItems.Sum(s => s.Value);
                        newItem.ValueWithoutVAT = newItem.SubItems.Sum(s => s.ValueWithoutVAT);

                        newItem.BaseValue = newItem.SubItems.Sum(s => s.BaseValue);
                        newItem.BaseValueWithoutVAT = newItem.SubItems.Sum(s => s.BaseValueWithoutVAT);
                    }

                    // Advance items, meaning type "V" or the wholesale advance item code, are
                    // voided by negating their prices while keeping the quantity. Every other item
                    // keeps its prices and negates the quantity, so a quantity of 2 becomes -2.
                    // When no wholesale advance code is configured, the comparison is against an
                    // empty string. Both paths recalculate the item from VAT-inclusive prices
                    // using the current compound mode.
                    if (voidingInvoice && (item.Type == "V" || item.ItemCode == (ParameterLoader.CommonParameters?.WholesaleAdvanceItemCode ?? string.Empty)))
                    {
                        newItem.Id = miteRen.Common.Utils.GuidHelper.GetUUID();

                        newItem.Price *= -1;
                        newItem.ItemPrice *= -1;
                        newItem.BasePrice *= -1;
                        newItem.BasePriceWithoutVAT *= -1;
                        newItem.PriceWithoutVAT *= -1;

                        InvoiceCalculationService.CalculateDocumentItem(newItem, calculateFromVAT: true, CompoundMode: ParameterLoader.CompoundItemMode);
                    }
                    else if(voidingInvoice)
                    {
                        newItem.Id = miteRen.Common.Utils.GuidHelper.GetUUID();
                        newItem.Quantity *= -1;
                        InvoiceCalculationService.CalculateDocumentItem(newItem, calculateFromVAT: true, CompoundMode: ParameterLoader.CompoundItemMode);
                    }                    

                    registerInvoice.Items.Add(newItem);
                }

                if (!voidingInvoice)
                {
                    foreach (InvoicePaymentDto payment in invoice.Payments)
                    {
                        // convert invoice payment to register invoice payment and add to DTO
                        RegisterInvoicePayment registerInvoicePayment = Mapper.Map<RegisterInvoicePayment>(payment);
                        registerInvoicePayment.InvoiceId = invoice.Id;

                        CodeTableCacheService.PaymentMethodsDictionary.TryGetValue(registerInvoicePayment.PaymentMethod, out var paymentMethod);
                        registerInvoicePayment.PaymentMethodObj = paymentMethod;

                        registerInvoice.Payments.Add(registerInvoicePayment);
                    }
                }

                if (!voidingInvoice)
                {
                    // Assigns the same collection reference as the source DTO instead of copying
                    // its entries.
                    registerInvoice.PrintCopies = invoice.PrintCopies;
                }
            }

            // Runs on both paths and also for the empty invoice. LegalPerson is mapped from the
            // invoice itself, and only when a customer Id is set.
            if (!string.IsNullOrEmpty(registerInvoice.CustomerId))
            {
                registerInvoice.LegalPerson = Mapper.Map<LegalPersonDto>(registerInvoice);
            }

            return await Task.FromResult(registerInvoice);
        }

        /// <summary>
        /// Writes onto destInvoice the reference to referenceInvoice: void status, storage
        /// location, year, number as text, optional book number, premise, device and issue time. A
        /// null InvoiceNumber becomes "0" through GetValueOrDefault.
        /// </summary>
        public async Task SetDtoInvoiceReference(InvoiceDto referenceInvoice, InvoiceDto destInvoice, InvoiceVoidStatus destVoidStatus = InvoiceVoidStatus.Voiding, RefInvoiceStorage storage = RefInvoiceStorage.Device, string? invoiceBookNumber = null)
        {
            // set destination invoice reference invoice 
            destInvoice.VoidStatus = destVoidStatus;
            destInvoice.RefInvoiceStorage = storage;
            destInvoice.RefInvoiceYear = referenceInvoice.Year;
            destInvoice.RefInvoiceNumber = referenceInvoice.InvoiceNumber.GetValueOrDefault().ToString();
            destInvoice.RefInvoiceBookNumber = invoiceBookNumber;
            destInvoice.RefInvoiceBusinessPremiseId = referenceInvoice.BusinessPremiseId;
            destInvoice.RefInvoiceElectroniceDeviceId = referenceInvoice.ElectronicDeviceId;
            destInvoice.RefInvoiceIssueDateTime = referenceInvoice.IssueDateTime;

            // set destination invoice reference advances
            foreach (InvoiceItemDto item in destInvoice.Items.Where(w => w.Type == "V" || w.ItemCode == (ParameterLoader.CommonParameters?.WholesaleAdvanceItemCode ?? string.Empty)).Where(w => w.Price < 0))
            {
                // Only advance items with a price below zero reach this point; in the void path
                // those are the advance items GetFromDto has just negated. Each gets the reference
                // invoice's internal number and year.
                item.AdvanceNumber = referenceInvoice.InternalInvoiceNumber;
                item.AdvanceYear = referenceInvoice.Year;
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Validates voucher items before an invoice is issued; a false return means an error
        /// dialog has already been shown. Only one branch runs, picked in this order: sale (a
        /// voucher item with positive price and positive quantity), refund (positive price,
        /// negative quantity), then use (negative price on an invoice that is NotVoided). For
        /// example, an invoice that both sells one voucher and uses another is only checked as a
        /// sale. Invoices without voucher items, and voucher combinations that match no branch,
        /// pass.
        /// </summary>
        public async Task<bool> CheckVouchersBeforeSale(InvoiceDto Invoice)
        {
            // check if invoice contains voucher
            if (!Invoice.Items.Any(w => w.VoucherType != VoucherType.None))
            {
                return await Task.FromResult(true);
            }

            // ### IZDAJA = Prodaja kuponov ###
            if (Invoice.Items.Any(w => w.VoucherType != VoucherType.None && w.Price > 0 && w.Quantity > 0))
            {
                // Issue-date and already-sold problems are only collected here and reported
                // together after the loop. The loop visits every voucher item, including
                // negative-price ones in a mixed invoice.
                List<string> listSerials = new List<string>();

                // check for every voucher item in the invoice if the vocuher is in valid state for sale
                foreach (var item in Invoice.Items.Where(w => w.VoucherType != VoucherType.None).ToList())
                {
                    // Voucher items without a serial number are skipped and never block the sale.
                    if (item.SerialNumber != null)
                    {
                        // get voucher by serial number
                        var query = new GetVoucherSerialQuery() { ItemCode = item.ItemCode, Serial = item.SerialNumber };
                        var res = await Mediator.Send(query);

                        // voucher is found
                        if (res != null && res.Succeeded && res.Data != null)
                        {
                            // voucher issue date must be before the current date
                            // ex: issue date = 22.10.2019 (needs to be 23.10 or later)
                            if (res.Data.IssueDateTime.GetValueOrDefault().Date > DateTime.Now.Date)
                            {
                                listSerials.Add($@"({item.SerialNumber}) {item.Name}");
                                continue;
                            }

                            // if voucher was previously sold, an error is shown
                            if (res.Data.SaleDateTime != null)
                            {
                                listSerials.Add($@"({item.SerialNumber}) {item.Name}");
                                continue;
                            }
                        }
                        // voucher not found, error is shown
                        else
                        {
                            // A voucher the query cannot find ends the whole check at once with
                            // its own dialog, and the serials collected so far are not shown.
                            await Dialogs.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherSaleErrorTitle(),
                                new MarkupString(Loc.GetDialogsAddVoucherSaleError("(" + item.SerialNumber + ") " + item.Name)));
                            return await Task.FromResult(false);
                        }
                    }
                }

                // if possible there are multiple different vouchers, they are all shown
                if (listSerials.Count > 0)
                {
                    // Each entry is prefixed with a line break tag, and the text is wrapped in
                    // MarkupString, so it is rendered as HTML rather than escaped.
                    string soldVouchers = string.Empty;
                    foreach (var item in listSerials)
                    {
                        soldVouchers += "<br/>" + item;
                    }

                    var serialErrorMessage = new MarkupString(Loc.GetDialogsAddVoucherSerialSoldMultiple() + " " + soldVouchers);
                    await Dialogs.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherSaleErrorTitle(), serialErrorMessage);
                    return await Task.FromResult(false);
                }

            }
            // ### REFUND = Vračilo kuponov ###
            else if (Invoice.Items.Any(w => w.VoucherType != VoucherType.None && w.Price > 0 && w.Quantity < 0))
            {
                // Same shape as the sale branch: a missing voucher stops the check at once, while
                // used or never-sold vouchers are gathered and listed together at the end.
                List<string> listSerials = new List<string>();

                // check for every voucher item in the invoice if the vocuher is in valid state for refund
                foreach (var item in Invoice.Items.Where(w => w.VoucherType != VoucherType.None).ToList())
                {
                    if (item.SerialNumber != null)
                    {
                        // get voucher by serial number
                        var query = new GetVoucherSerialQuery() { ItemCode = item.ItemCode, Serial = item.SerialNumber };
                        var res = await Mediator.Send(query);

                        // voucher is found
                        if (res != null && res.Succeeded && res.Data != null)
                        {
                            // if the execution date exists, the voucher has been used and a refund is not possible
                            if (res.Data.UsageDateTime != null)
                            {
                                listSerials.Add($@"{Loc.GetDialogsAddVoucherRefundUsedError()} ({item.SerialNumber}) {item.Name}");
                                continue;
                            }

                            // if the invoice date does not exist, the voucher had yet not been sold and a refund is not possible
                            if (res.Data.SaleDateTime == null)
                            {
                                listSerials.Add($@"{Loc.GetDialogsAddVoucherRefundNotSoldError()}({item.SerialNumber}) {item.Name}");
                                continue;
                            }
                        }
                        // voucher not found, error is shown
                        else
                        {
                            await Dialogs.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherRefundErrorTitle(),
                                new MarkupString(Loc.GetDialogsAddVoucherRefundError("(" + item.SerialNumber + ") " + item.Name)));
                            return await Task.FromResult(false);
                        }
                    }
                }

                // if possible there are multiple different vouchers, they are all shown
                if (listSerials.Count > 0)
                {
                    string refundSerialErrors = string.Empty;
                    foreach (var item in listSerials)
                    {
                        refundSerialErrors += "<br/>" + item;
                    }

                    var serialErrorMessage = new MarkupString(Loc.GetDialogsAddVoucherRefundErrorMultiple() + " " + refundSerialErrors);
                    await Dialogs.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherRefundErrorTitle(), serialErrorMessage);
                    return await Task.FromResult(false);
                }
            }

            // ### USE = Izkoriščanje kuponov ###
            // only if an invoice is sold, but not with the "void status is not none" option on at the moment
            else if (Invoice.Items.Any(w => w.VoucherType != VoucherType.None && w.Price < 0) && Invoice.VoidStatus == InvoiceVoidStatus.NotVoided)
            {
                // pridobimo vse kupone ki so varčeri iz računa in iterracija nad vsakim
                var vocuherItemsInInvoice = new List<InvoiceTaxDto>();
                // Totals are gathered per VAT rate across every item of the invoice, not only
                // voucher items. Any rate whose summed VAT amount is below zero blocks the sale.
                var listUsedTaxPercentages = new List<string>();
                foreach (var item in Invoice.Items)
                {
                    //in this case, we have to manually calculate the BaseValueWithoutVAT
                    if ((item.BaseValueWithoutVAT ?? 0) == 0)
                    {
                        // Writes back into the invoice item, so the caller's DTO keeps the
                        // computed value. For example, ValueWithoutVAT 4.10 with Quantity 3 stores
                        // 12.30.
                        item.BaseValueWithoutVAT = item.ValueWithoutVAT * item.Quantity;
                    }

                    // The code below creates one entry per VATRateId, so SingleOrDefault finds at
                    // most one.
                    var vocuherItem = vocuherItemsInInvoice.SingleOrDefault(x => x.RateId == item.VATRateId);
                    if (vocuherItem == null)
                    {
                        vocuherItem = new InvoiceTaxDto()
                        {
                            Rate = item.VATRate,
                            RateId = item.VATRateId,
                            Amount = 0,
                            Base = 0,
                            VATAmount = 0
                        };
                        vocuherItemsInInvoice.Add(vocuherItem);
                    }

                    vocuherItem.Base += item.VATBase;
                    vocuherItem.VATAmount += item.VATAmount;
                }

                // Iterates a sorted copy; removing each entry and re-adding it leaves the list
                // ordered by rate once the loop ends. Example: Base -10.00 and VATAmount -2.20
                // give Amount -12.20, and that rate is reported because its VAT is negative.
                foreach (InvoiceTaxDto tax in vocuherItemsInInvoice.OrderBy(o => o.Rate).ToList())
                {
                    vocuherItemsInInvoice.Remove(tax);
                    tax.Amount = tax.Base + tax.VATAmount;
                    vocuherItemsInInvoice.Add(tax);

                    // check if the vat (DDV) amount is negative
                    if (tax.VATAmount < 0)
                    {
                        listUsedTaxPercentages.Add($@"{tax.RateString} ({tax.Amount}€)");
                    }
                }

                if (listUsedTaxPercentages.Any())
                {
                    string usedVouchers = string.Empty;
                    foreach (var item in listUsedTaxPercentages)
                    {
                        usedVouchers += "<br/>" + item;
                    }

                    var serialErrorMessage = new MarkupString(Loc.GetDialogsAddVoucherUseVatError() + " " + usedVouchers);

                    // show dialog if needed
                    await Dialogs.GetVoucherSaleErrorMessage(Loc.GetDialogsAddVoucherUseErrorTitle(), serialErrorMessage);
                    return await Task.FromResult(false);
                }
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Chooses how the change reason is stored. A null change, or one tagged "O", updates the
        /// invoice payments; any other tag records a void change. The service call's result is
        /// returned unchanged.
        /// </summary>
        public async Task<bool> SaveInvoice(InvoiceDto Invoice, IssuedInvoiceChangeModel change)
        {
            if (change == null || change.Tag.Equals("O"))
            {
                return await InvoiceService.UpdateInvoicePayments(Invoice, change);
            }
            else
            {
                return await InvoiceService.InsertVoidChange(Invoice, change);
            }
        }

        /// <summary>
        /// Finishes the invoice with its current payments, leaves InvoiceNumber null, skips
        /// recalculation and returns the finished DTO. The catch also receives the
        /// UserFriendlyException thrown inside the try, so every failure reaches the caller
        /// rewrapped, with the inner message as its first argument.
        /// </summary>
        public async Task<InvoiceDto> ConfirmCurrentInvoice(InvoiceDto Invoice)
        {
            try
            {
                var query = new FinishInvoiceCommand
                {
                    Id = Invoice.Id,
                    InvoiceNumber = null,
                    Payments = Invoice.Payments,
                    CompoundMode = ParameterLoader.CompoundItemMode,
                    IgnoreRecalculations = true
                };

                var res = await Mediator.Send(query);

                if (res == null || !res.Succeeded || res.Data == null)
                {
                    throw new UserFriendlyException(
                        res?.ErrorLines ?? Loc.GetExceptionErrorSavingInvoice(),
                        res?.ErrorLines ?? string.Empty);
                }

                return await Task.FromResult(res.Data);
            }
            catch (Exception ex)
            {

                throw new UserFriendlyException(ex.Message, "Napaka pri potrditvi računa (temp)");
            }
        }

        /// <summary>
        /// Runs the sale or refund step before the use step; each step does nothing when the
        /// invoice has no matching voucher items.
        /// </summary>
        public async Task ProcessVouchers(InvoiceDto Invoice)
        {
            await SellVouchers(Invoice);
            await UseVouchers(Invoice);
        }

        /// <summary>
        /// On a NotVoided invoice, marks vouchers with positive price and quantity as sold. For any
        /// other void status, it refunds positive-price voucher items with negative quantity. Each
        /// command is sent without awaiting, so the loop does not wait for one command before
        /// sending the next.
        /// </summary>
        public async Task SellVouchers(InvoiceDto Invoice)
        {
            // check if invoice contains voucher
            if (!Invoice.Items.Any(w => w.VoucherType != VoucherType.None && w.Price > 0))
            {
                await Task.CompletedTask;
                return;
            }

            if (Invoice.VoidStatus == InvoiceVoidStatus.NotVoided)
            {
                // sell voucher positions
                foreach (var item in Invoice.Items.Where(w => w.VoucherType != VoucherType.None && w.Price > 0 && w.Quantity > 0).ToList())
                {
                    var query = new SetVoucherSoldCommand() { ItemCode = item.ItemCode, Serial = item.SerialNumber ?? string.Empty, InvoiceNumber = Invoice.InvoiceNumber, InvoiceYear = Invoice.Year, Value = item.Value };
                    _ = Mediator.Send(query);
                }
            }
            else
            {
                // voucher refund
                foreach (var item in Invoice.Items.Where(w => w.VoucherType != VoucherType.None && w.Price > 0 && w.Quantity < 0).ToList())
                {
                    var query = new VoucherRefundCommand() { ItemCode = item.ItemCode, Serial = item.SerialNumber ?? string.Empty };
                    _ = Mediator.Send(query);
                }
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Marks negative-price voucher items as used, and only on NotVoided invoices. As in
        /// SellVouchers, the commands are sent without awaiting them.
        /// </summary>
        public async Task UseVouchers(InvoiceDto Invoice)
        {
            if (!Invoice.Items.Any(w => w.VoucherType != VoucherType.None && w.Price < 0) || Invoice.VoidStatus != InvoiceVoidStatus.NotVoided)
            {
                await Task.CompletedTask;
                return;
            }

            // use voucher positions
            foreach (var item in Invoice.Items.Where(w => w.VoucherType != VoucherType.None && w.Price < 0).ToList())
            {
                var query = new SetVoucherUsedCommand() { ItemCode = item.ItemCode, Serial = item.SerialNumber ?? string.Empty, InvoiceNumber = Invoice.InvoiceNumber, InvoiceYear = Invoice.Year, Value = item.Value };
                _ = Mediator.Send(query);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Requests an invoice synchronization run through SynchronizationInvoiceTriggerCommand;
        /// the command's result is not inspected.
        /// </summary>
        public async Task SendInvoiceToServer()
        {
            var command = new SynchronizationInvoiceTriggerCommand();
            await Mediator.Send(command);
        }

        /// <summary>
        /// First asks the invoice service to prepare every unsynchronized invoice for a full sync,
        /// then triggers synchronization. A failed preparation shows its error lines and skips the
        /// trigger. Success is shown only when the trigger result exists, succeeded and returns
        /// true.
        /// </summary>
        private async Task ForceFullSyncUnsyncedInvoices()
        {
            var result = await InvoiceService.ForceFullSyncForUnsynchronizedInvoices();

            if (result == null || !result.Succeeded)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), result?.ErrorLines ?? Loc.GetAdminPanelServiceModuleActionsFailure());
                return;
            }

            var syncResult = await Mediator.Send(new SynchronizationInvoiceTriggerCommand());

            if (syncResult != null && syncResult.Succeeded && syncResult.Data)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextConfirmation(), Loc.GetAdminPanelServiceModuleActionsSuccess());
            }
            else
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), syncResult?.ErrorLines ?? Loc.GetAdminPanelServiceModuleActionsFailure());
            }
        }

        /// <summary>
        /// Shows the URL dialog and, on Confirm, sends SetUrlCommand with the entered text, or an
        /// empty string when the dialog returns no data. The loader opens after the dialog has
        /// closed, whether or not it was confirmed, and closes once the command has finished.
        /// </summary>
        private async Task ChangeUrl()
        {
            SDialogResult res = await DialogService.Show<ChangeServerUrlDialogContent>(Loc.GetAdminPanelServiceModuleActionsChangeUrlTitle(),
                opt =>
                {
                    opt.AddConfirmCancelButton();
                }).Result;

            var loaderDialog = DialogService.ShowLoader();

            if (res != null && res.BtnId != null && res.BtnId.ButtonId == SDialogButtonId.Confirm)
            {
                var url = res.Data?.ToString();
                var command = new SetUrlCommand() { URL = url ?? string.Empty };
                await Mediator.Send(command);
            }

            loaderDialog.Close();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Opens the invoice values dialog at 90% of the viewport width and height divided by the
        /// CSS --zoom variable, fixed in place by equal minimum, normal and maximum sizes. The
        /// dialog's result is ignored.
        /// </summary>
        private async Task CheckInvoiceValues()
        {
            await DialogService.Show<InvoiceValuesDialogContent>(Loc.GetAdminPanelServiceModuleDataInvoiceValuesTitle(),
                opt =>
                {
                    opt.MinWidth = "calc(90vw / var(--zoom))";
                    opt.Width = "calc(90vw / var(--zoom))";
                    opt.MaxWidth = "calc(90vw / var(--zoom))";
                    opt.MinHeight = "calc(90vh / var(--zoom))";
                    opt.Height = "calc(90vh / var(--zoom))";
                    opt.MaxHeight = "calc(90vh / var(--zoom))";

                    opt.AddConfirmCancelButton();
                }).Result;
        }

        private async Task SetMissingPrintCopies()
        {
            await InvoiceService.SetMissingPrintCopies();
        }

        /// <summary>
        /// Fetches the server's registration for this device, identified by premise, device,
        /// company, client and server IDs, and applies it through the configuration service. A
        /// failed or empty result changes nothing and shows nothing.
        /// </summary>
        private async Task RefreshRegistration()
        {
            if (AppContext.Context.CurrentPosDevice == null)
            {
                throw new Exception("AppContext.Context.CurrentPosDevice does not exist!");
            }

            var query = new GetRegisteredDeviceQuery();
            query.BusinessPremiseId = AppContext.Context.CurrentPosDevice.BusinessPremiseID;
            query.ElectronicDeviceId = AppContext.Context.CurrentPosDevice.ElectronicDeviceID;
            query.CompanyId = AppContext.Context.CurrentPosDevice.CompanyID;
            query.ClientID = await AppContext.Context.GetClientId();
            query.ServerID = AppContext.Context.CurrentPosDevice.ServerId;

            var res = await Mediator.Send(query);

            if (res != null && res.Succeeded && res.Data != null)
            {
                await PosDeviceConfigurationService.RefreshDeviceRegistration(res.Data);
            }
        }

        /// <summary>
        /// Lets the user pick a warehouse. A confirmed selection is sent as ChangeWarehouseCommand,
        /// and a true result is followed by RefreshRegistration. If Data is not a WarehouseDto, the
        /// as-cast yields null and an empty code and name are sent.
        /// </summary>
        private async Task ChangeWarehouse()
        {
            SDialogResult res = await DialogService.Show<ChangeWarehouseDialogContent>(Loc.GetAdminPanelServiceModuleActionsWarehouse(),
                opt =>
                {
                    opt.Width = "400px";
                    opt.AddConfirmCancelButton();
                }).Result;

            if (res.HasConfirmed && res.Data != null)
            {
                var selectedWarehouse = res.Data as WarehouseDto;

                var command = new ChangeWarehouseCommand()
                {
                    WarehouseCode = selectedWarehouse?.Code ?? string.Empty,
                    WarehouseName = selectedWarehouse?.Name ?? string.Empty,
                };
                var changeWarehouseRes = await Mediator.Send(command);
                if (changeWarehouseRes)
                {
                    await RefreshRegistration();
                }
            }
        }

        /// <summary>
        /// Reads the local voucher items and sends them to VoucherSyncCommand as SoldVouchers. A
        /// failed read stops before the sync, and the outcome is shown as a success or a generic
        /// failure.
        /// </summary>
        private async Task SynchronizeVouchers()
        {
            var query = new GetVoucherItemsQuery();
            var res = await Mediator.Send(query);

            if (res?.Data == null || !res.Succeeded) 
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetAdminPanelServiceModuleActionsFailure());
                return;
            }

            var command = new VoucherSyncCommand() { SoldVouchers = res.Data };

            var syncRes = await Mediator.Send(command);

            if (syncRes.Succeeded && syncRes.Data)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextConfirmation(), Loc.GetAdminPanelServiceModuleActionsSuccess());
            }
            else
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetAdminPanelServiceModuleActionsFailure());
            }
        }

        /// <summary>
        /// Opens the registration dialog and returns at once; the rest happens in the three
        /// callbacks. The lambdas capture the loaderDialog and registrationDialog variables
        /// themselves, so they close whatever those variables hold when they run, including the
        /// loader opened later by inProgress.
        /// </summary>
        private async Task RegisterNewDevice()
        {
            ISDialogReference? loaderDialog = null;
            ISDialogReference? registrationDialog = null;

            // On completion both the loader and the registration dialog close. On failure only the
            // loader closes, and the registration dialog stays open.
            EventCallback<RegisterDeviceDto> completed = EventCallback.Factory.Create<RegisterDeviceDto>(this,
                (RegisterDeviceDto device) =>
                {
                    loaderDialog?.Close();
                    registrationDialog?.Close();
                });

            EventCallback inProgress = EventCallback.Factory.Create(this, () =>
            {
                loaderDialog = DialogService.ShowLoader();
            });

            EventCallback failed = EventCallback.Factory.Create(this, () =>
            {
                loaderDialog?.Close();
            });

            registrationDialog = DialogService.Show<DeviceRegistration>(string.Empty,
                (p) =>
                {
                    p.Add("OnRegistrationCompleted", completed);
                    p.Add("OnRegistrationInProgress", inProgress);
                    p.Add("OnRegistrationFailed", failed);
                },
                (opt) =>
                {
                    opt.Width = "800px";
                    opt.Height = "800px";
                });
            await Task.CompletedTask;
        }

        /// <summary>
        /// Sends RemoveRegistrationCommand for the current premise, company and device. Its result
        /// is not checked, and nothing is shown to the user.
        /// </summary>
        private async Task RemoveDevice()
        {
            if (AppContext.Context.CurrentPosDevice == null)
            {
                throw new Exception("AppContext.Context.CurrentPosDevice does not exist!");
            }

            var command = new RemoveRegistrationCommand()
            {
                BusinessPremiseID = AppContext.Context.CurrentPosDevice.BusinessPremiseID,
                CompanyID = AppContext.Context.CurrentPosDevice.CompanyID,
                ElectronicDeviceID = AppContext.Context.CurrentPosDevice.ElectronicDeviceID
            };

            await Mediator.Send(command);
        }

        /// <summary>
        /// Runs the EOR/ZOI repair through the invoice service. When it returns data, the dialog
        /// title follows the data's Succeeded flag and the body lists the counts; otherwise the
        /// error lines, or a generic failure text, are shown.
        /// </summary>
        private async Task SyncEORZOI()
        {
            var result = await InvoiceService.SyncEORZOI();

            if (result.Data != null)
            {
                await DialogService.ShowMessageBox(result.Data.Succeeded ? CommonLoc.GetCommonTextConfirmation() : CommonLoc.GetCommonTextError(),  BuildSyncEorZoiMessage(result.Data));
                return;
            }

            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), result.ErrorLines ?? Loc.GetAdminPanelServiceModuleActionsFailure());
        }

        /// <summary>
        /// Builds a plain-text report: one status line, five count lines and, when present, the
        /// trimmed error message, joined by Environment.NewLine. The status line checks Succeeded
        /// first, so UnsupportedBackend only matters for a failed run; for example, Succeeded false
        /// with UnsupportedBackend true gives the "not supported" line.
        /// </summary>
        private static string BuildSyncEorZoiMessage(SyncEorZoiResultDto result)
        {
            var lines = new List<string>
            {
                result.Succeeded
                    ? "EOR/ZOI repair completed."
                    : result.UnsupportedBackend
                        ? "EOR/ZOI repair is not supported for this backend."
                        : "EOR/ZOI repair failed.",
                $"Checked: {result.CheckedCount}",
                $"Matched: {result.MatchedCount}",
                $"Repaired: {result.RepairedCount}",
                $"Skipped: {result.SkippedCount}",
                $"Failed: {result.FailedCount}"
            };

            if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
            {
                lines.Add(result.ErrorMessage.Trim());
            }

            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Environment.Exit ends the whole process with exit code 0, so the await that follows is
        /// never reached.
        /// </summary>
        public static async Task Close()
        {
            Environment.Exit(0);
            await Task.CompletedTask;
        }

        /// <summary>
        /// Builds the page by hand: a div with class ServiceModule holds a
        /// HeaderContentFooterLayout whose header shows the title, whose main part lists the action
        /// buttons and whose footer holds the close button. Sequence numbers are fixed per call
        /// site, as Blazor's diffing expects, and each child fragment restarts its own numbering
        /// from zero.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ServiceModule");
            builder.OpenComponent<HeaderContentFooterLayout>(2);

            builder.AddAttribute(3, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenElement(0, "h3");
                header.AddContent(1, Loc.GetAdminPanelServiceModuleTitle());
                header.CloseElement();
            }));

            builder.AddAttribute(4, "MainContent", (RenderFragment)(main =>
            {
                main.OpenElement(0, "h4");
                main.AddAttribute(1, "style", "margin-top: 50px;");
                main.AddContent(2, Loc.GetAdminPanelServiceModuleActionsTitle());
                main.CloseElement();

                main.OpenComponent<ActionLayout>(3);
                main.AddComponentParameter(4, "ButtonWidth", "30vw");
                main.AddAttribute(5, "ChildContent", (RenderFragment)(actions =>
                {
                    // Each button gets its own region in AddActionButton, so the number passed
                    // here only orders the buttons within this fragment.
                    AddActionButton(actions, 0, Loc.GetAdminPanelServiceModuleActionsDownloadMissingInvoices(), DownloadMissingInvoices);
                    AddActionButton(actions, 1, Loc.GetAdminPanelServiceModuleActionsDownloadMissingInvoicesAll(), DownloadMissingInvoicesAll);
                    AddActionButton(actions, 2, Loc.GetAdminPanelServiceModuleActionsForceFullSyncUnsyncedInvoices(), ForceFullSyncUnsyncedInvoices);
                    AddActionButton(actions, 3, Loc.GetAdminPanelServiceModuleActionsFiscalizeInvoices(), FiscalizeInvoices);
                    // VoidInvoice, ChangeUrl and CheckInvoiceValues pass showLoader: false because
                    // they open their own dialogs, and VoidInvoice opens its own loader. The other
                    // buttons leave ShowLoader to SActionButton's default.
                    AddActionButton(actions, 4, Loc.GetAdminPanelServiceModuleActionsVoidInvoice(), VoidInvoice, showLoader: false);
                    AddActionButton(actions, 5, Loc.GetAdminPanelServiceModuleActionsChangeUrlTitle(), ChangeUrl, showLoader: false);
                    AddActionButton(actions, 6, Loc.GetAdminPanelServiceModuleDataInvoiceValuesTitle(), CheckInvoiceValues, showLoader: false);
                    AddActionButton(actions, 7, Loc.GetAdminPanelServiceModuleActionsSetMissingPrintCopies(), SetMissingPrintCopies);
                    AddActionButton(actions, 8, Loc.GetAdminPanelServiceModuleActionsRefreshRegistration(), RefreshRegistration);
                    AddActionButton(actions, 9, Loc.GetAdminPanelServiceModuleActionsWarehouse(), ChangeWarehouse);
                    AddActionButton(actions, 10, Loc.GetAdminPanelServiceModuleActionsSynchronizeVouchers(), SynchronizeVouchers);
                    AddActionButton(actions, 11, Loc.GetAdminPanelServiceModuleActionsRegisterNewDevice(), RegisterNewDevice);
                    AddActionButton(actions, 12, Loc.GetAdminPanelServiceModuleActionsRemoveDevice(), RemoveDevice);
                    AddActionButton(actions, 13, Loc.GetAdminPanelServiceModuleActionsSyncEORZOI(), SyncEORZOI);
                }));
                main.CloseComponent();
            }));

            builder.AddAttribute(5, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenComponent<SPrimaryButton>(0);
                // The cast selects the Func<Task> overload, so the static Close runs as an async
                // click callback.
                footer.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
                footer.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(0, Loc.GetAdminPanelServiceModuleClose());
                }));
                footer.CloseComponent();
            }));

            builder.CloseComponent();
            builder.CloseElement();

            // Added after the outer div has closed, with sequence 6 continuing the outer
            // numbering, so the style block sits next to the div rather than inside it.
            builder.AddMarkupContent(6, "<style>\r\n    .ServiceModule {\r\n        padding: 50px;\r\n        height: 100vh;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Wraps one SActionButton in a region, so its inner sequence numbers 0 to 3 stay the same
        /// for every button. ShowLoader is only set when a value is given, which leaves the
        /// component's own default in place otherwise.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> action, bool? showLoader = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SActionButton>(0);
            builder.AddComponentParameter(1, "Text", text);
            builder.AddComponentParameter(2, "Action", EventCallback.Factory.Create(this, action));
            if (showLoader.HasValue)
            {
                builder.AddComponentParameter(3, "ShowLoader", showLoader.Value);
            }
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
