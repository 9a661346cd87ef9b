/*
 * Builds the register invoice header: its title text, the next fiscal document number, and which
 * buttons and menu items are enabled. RefreshDocumentNumber combines the number provider's status,
 * the last local number, the common parameters and the current POS device. It publishes the result
 * through a BehaviorSubject, which FURSNumber reads and FURSNumberObservable streams. HeaderText
 * and SetMenuItemsEnabled both branch on RegisterStateViewModel.RegisterState, so they must be
 * read or called again after the state changes. The country is fixed at construction and decides
 * the number layout.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Model.Register
{
    public class RegisterInvoiceHeaderViewModel : RegisterHeaderViewModel<RegisterInvoice>
    {
        /// <summary>
        /// Starts empty, so FURSNumber is an empty string until the first successful refresh; a
        /// failed refresh keeps the last published value.
        /// </summary>
        private readonly BehaviorSubject<string> _fursNumberSubject = new(string.Empty);
        public string FURSNumber => _fursNumberSubject.Value;
        public IObservable<string> FURSNumberObservable => _fursNumberSubject.AsObservable();
        private readonly IFURSNumberStatusProvider FURSNumberStatusProvider;
        private readonly IPosAppContext PosAppContext;
        private readonly ICommonParametersLoader ParameterLoaderService;
        /// <summary>
        /// Set only by the void constructor; null or false makes VoidHeaderText use the
        /// partial-void title.
        /// </summary>
        private bool? IsFullVoid { get; set; }
        private readonly ClientLocalizer Loc;
        /// <summary>
        /// Captured once in the constructor, so the number layout and GetFURSNumber calls ignore
        /// later parameter changes, while the HeaderText suffix re-reads the country on every get.
        /// </summary>
        private readonly Country Country;
        public string CashierName { get; set; }
        public string IssuedFURSNumber { get; set; }
        public bool IsBtnNewInvoiceEnabled { get; set; }
        public bool IsBtnResizingEnabled { get; set; }
        public bool IsMenuItemAddDescriptionEnabled { get; set; }
        public bool IsMenuItemEditConnectedInvoiceEnabled { get; set; }
        public bool IsMenuItemCopyItemsEnabled { get; set; }
        
        /// <summary>
        /// Indicates whether the 'Copy Items' menu item should be visible based on enabled copy source types in common parameters.
        /// </summary>
        public bool IsMenuItemCopyItemsVisible
        {
            get
            {
                // When parameters are not loaded yet, a freshly constructed CommonParamModel is
                // checked instead. The item is visible if at least one copy source is enabled.
                var parameters = ParameterLoaderService.CommonParameters ?? new miteRen.Common.Models.CommonParamModel();
                return parameters.CopyFromProformaInvoice || 
                       parameters.CopyFromDeliveryNote || 
                       parameters.CopyFromCustomerOrder || 
                       parameters.CopyFromWorkOrder || 
                       parameters.CopyFromConsigmentNote;
            }
        }
        
        /// <summary>
        /// The compound item whose name titles the header while a compound item is being created or
        /// edited.
        /// </summary>
        private RegisterInvoiceItem InvoiceItem { get; set; }
        public override RegisterInvoice Document { get; set; }

        public RegisterInvoiceHeaderViewModel(ClientLocalizer Loc, RegisterInvoice invoice, RegisterInvoiceItem CompoundItem,
            IFURSNumberStatusProvider fURSNumberStatusProvider, IPosAppContext posContext, ICommonParametersLoader parameterLoader)
        {
            this.Loc = Loc;
            Document = invoice;
            InvoiceItem = CompoundItem;
            FURSNumberStatusProvider = fURSNumberStatusProvider;
            PosAppContext = posContext;
            ParameterLoaderService = parameterLoader;
            // A null loader or null parameters fall back to Slovenia.
            Country = parameterLoader?.CommonParameters?.Country ?? Country.Slovenia;
        }

        /// <summary>
        /// For a void or copy: the full-void flag decided by the caller drives the void header text.
        /// </summary>
        public RegisterInvoiceHeaderViewModel(ClientLocalizer Loc, RegisterInvoice invoice, bool? overrideIsFullVoid, RegisterInvoiceItem compoundItem,
            IFURSNumberStatusProvider fursNumberStatus, IPosAppContext posContext, ICommonParametersLoader parameterLoader)
            : this(Loc, invoice, compoundItem, fursNumberStatus, posContext, parameterLoader)
        {
            IsFullVoid = overrideIsFullVoid;
        }
        
        public async override Task RefreshDocumentNumber()
        {
            try
            {
                // Both lookups start before the await so they run concurrently; reading Result
                // afterwards does not block, because WhenAll has already completed them.
                var fursStatusTask = FURSNumberStatusProvider.GetFURSNumberStatus();
                var localFURSNumberTask = FURSNumberStatusProvider.GetLastLocalFURSNumber();

                await Task.WhenAll(fursStatusTask, localFURSNumberTask);

                var fursStatus = fursStatusTask.Result;
                var lastLocalNumber = localFURSNumberTask.Result;

                // Uses the local clock's year, so the year checks below, and with them the
                // sequence, reset at local new year.
                int currentYear = DateTime.Today.Year;
                int fursStart = 0;
                
                int configStartYear = ParameterLoaderService.CommonParameters?.FURSNumberStartYear ?? 0;
                
                // Check if FURS config is valid for current year
                if (fursStatus != null && (fursStatus.FURSNumberStartYear == currentYear || fursStatus.FURSNumberStartYear == 0)) 
                {
                    fursStart = fursStatus.FURSNumberStart;
                }
                // Fallback to local config if FURS is 0/outdated but local is valid
                else if (configStartYear == currentYear || configStartYear == 0)
                {
                    fursStart = ParameterLoaderService.CommonParameters?.FURSNumberStart ?? 0;
                }

                // The provider's last number counts only if it was issued this year, and a null
                // number counts as 0.
                int lastFursNumber = (fursStatus?.LastInvoiceYear == currentYear) 
                    ? (fursStatus.LastInvoiceNumber ?? 0) 
                    : 0;
                
                // The next number is one past the higher of the provider's and the local last
                // number, but never below the start. Example: provider 41, local 43, start 10
                // gives 44; provider 0, local 0, start 100 gives 100.
                int nextNumber = Math.Max(Math.Max(lastFursNumber, lastLocalNumber) + 1, fursStart);

                // The exception is caught below, so nothing is published when there is no current
                // device.
                var device = PosAppContext.CurrentPosDevice ?? throw new InvalidOperationException("CurrentPosDevice is null. Cannot generate FURS number without device information.");

                string newFursNumber;

                // Croatia puts the sequence number first, otherwise it goes last. With premise
                // "P1", device "2" and number 44, this gives "44-P1-2" versus "P1-2-44". In both
                // cases the number is kept at 1 or more.
                if (Country == Country.Croatia)
                {
                    newFursNumber = $"{Math.Max(nextNumber, 1)}-{device.BusinessPremiseID}-{device.ElectronicDeviceID}";
                }
                else
                {
                    newFursNumber = $"{device.BusinessPremiseID}-{device.ElectronicDeviceID}-{Math.Max(nextNumber, 1)}";
                }
                
                // Updates FURSNumber and notifies every subscriber of FURSNumberObservable.
                _fursNumberSubject.OnNext(newFursNumber);
            }
            catch (Exception ex)
            {
                // Errors from the provider, the parameters or the device check are written to the
                // console and swallowed, so callers see a completed task and the previous number.
                Console.WriteLine($"Error refreshing FURS number: {ex}");
            }
        }

        public override string HeaderText
        {
            get
            {
                // The sales-book suffix is added only when the document has a sales book invoice
                // number: "UK" for Croatia, "VK" for Slovenia, and none for other countries.
                string AdvanceSuffix = string.Empty;

                if (!string.IsNullOrEmpty(Document?.SalesBookInvoiceNumber))
                {
                    var country = ParameterLoaderService.CommonParameters?.Country ?? Country.Slovenia;
                    if (country == Country.Croatia)
                    {
                        AdvanceSuffix = "UK";
                    }
                    else if (country == Country.Slovenia)
                    {
                        AdvanceSuffix = "VK";
                    }
                }

                // The three compound-item states show the compound item's name, cut to its first
                // 22 characters when it is longer.
                if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.CreatingNewCompoundItem
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.EditCompoundItem
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.ReadyForNewCompoundItem)
                {
                    return Loc.GetInvoicesInvoiceCompound(InvoiceItem?.Name.Length > 22 ? InvoiceItem?.Name[0..22] : InvoiceItem?.Name).Trim();
                }
                else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.InvoiceDone)
                {
                    if (Document != null)
                    {
                        if (ShouldUseVoidHeaderText) { return VoidHeaderText(FURSNumber, AdvanceSuffix); }
                        return (Loc.GetInvoicesInvoiceWithNumber((!string.IsNullOrEmpty(Document?.DraftName) ? Document?.DraftName : IssuedFURSNumber)) + " " + AdvanceSuffix).Trim();
                    }
                    return (Loc.GetInvoicesInvoiceWithNumber(IssuedFURSNumber) + " " + AdvanceSuffix).Trim();
                }
                else if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.EditPaidInvoice 
                    || RegisterStateViewModel.RegisterState == RegisterInvoiceState.FullReturnInvoice)
                {
                    if (ShouldUseVoidHeaderText) 
                    { 
                        return VoidHeaderText(Document?.GetFURSNumber(Country) ?? string.Empty, AdvanceSuffix);
                    }
                    return (Loc.GetInvoicesInvoiceWithNumber(!string.IsNullOrEmpty(Document?.DraftName) ? Document?.DraftName : Document?.GetFURSNumber(Country)) + " " + AdvanceSuffix).Trim();
                }
                else if (ShouldUseVoidHeaderText) { return VoidHeaderText(FURSNumber, AdvanceSuffix); }
                else
                {
                    // In any other state, the title shows the draft name if set, otherwise the
                    // last refreshed number; advance documents use the advance title.
                    if(IsAdvanceDocument)
                        return (Loc.GetInvoicesInvoiceAdvanceWithNumber(!string.IsNullOrEmpty(Document?.DraftName) ? Document?.DraftName : FURSNumber) + " " + AdvanceSuffix).Trim();
                    return (Loc.GetInvoicesInvoiceWithNumber(!string.IsNullOrEmpty(Document?.DraftName) ? Document?.DraftName : FURSNumber) + " " + AdvanceSuffix).Trim();
                }
            }
        }

        /// <summary>
        /// The void title applies when the document is being voided, or when negative quantity
        /// control is on and an item of a type other than "V" has a negative quantity. A null
        /// document or a null item list counts as having no such item.
        /// </summary>
        private bool ShouldUseVoidHeaderText =>
            Document?.VoidStatus == InvoiceVoidStatus.Voiding
            || (ParameterLoaderService.NegativeQuantityControl && (Document?.Items?.Any(f => f.Quantity < 0 && f.Type != "V") ?? false));

        private string VoidHeaderText(string documentNumber, string saleBookPrefix)
        {
            // A draft name replaces the passed number in the void title.
            var resolvedDocumentNumber = !string.IsNullOrEmpty(Document?.DraftName) ? Document?.DraftName : documentNumber;

            return IsFullVoid == true
                ? (Loc.GetInvoicesInvoiceFullVoid(resolvedDocumentNumber) + " " + saleBookPrefix).Trim()
                : (Loc.GetInvoicesInvoicePartialVoid(resolvedDocumentNumber) + " " + saleBookPrefix).Trim();
        }

        /// <summary>
        /// Selling a voucher is allowed only when its menu flag is on and no item already carries a
        /// voucher type.
        /// </summary>
        public bool AllowSellVoucher => IsMenuItemSellVoucherEnabled && !(Document?.Items?.Any(w => w.VoucherType != VoucherType.None) ?? false);

        /// <summary>
        /// The third parameter sets the base class's discard flag.
        /// </summary>
        public void EnableMenuItems(bool isMenuItemAddDescriptionEnabled,
                         bool isMenuItemEditConnectedInvoiceEnabled,
                         bool isMenuItemDiscardInvoiceEnabled,
                         bool isMenuItemSellVoucherEnabled,
                         bool isMenuItemUseVoucherEnabled,
                         bool isMenuItemCopyItemsEnabled)
        {
            IsMenuItemAddDescriptionEnabled = isMenuItemAddDescriptionEnabled;
            IsMenuItemEditConnectedInvoiceEnabled = isMenuItemEditConnectedInvoiceEnabled;
            IsMenuItemDiscardDocumentEnabled = isMenuItemDiscardInvoiceEnabled;
            IsMenuItemSellVoucherEnabled = isMenuItemSellVoucherEnabled;
            IsMenuItemUseVoucherEnabled = isMenuItemUseVoucherEnabled;
            IsMenuItemCopyItemsEnabled = isMenuItemCopyItemsEnabled;
        }

        public void SetMenuItemsEnabled()
        {
            // New starts a document in the states where its action may (NewInvoiceAction); the
            // header adds the payment lock.
            IsBtnNewInvoiceEnabled = RegisterStateViewModel.RegisterState != RegisterInvoiceState.NEWRECEIPT
                && !RegisterStateViewModel.IsTechnicalCorrection;

            // States in the last group, and any state not named, leave all six menu flags as they
            // were; only IsBtnNewInvoiceEnabled is recomputed on every call.
            switch (RegisterStateViewModel.RegisterState)
            {
                case RegisterInvoiceState.InvoiceInProgress:
                    {
                        EnableMenuItems(true, true, true, true, true, true);
                        break;
                    }
                case RegisterInvoiceState.CopyItemInProgress:
                case RegisterInvoiceState.EditItem:
                    {
                        // While an item is being copied or edited, only the voucher and copy
                        // actions stay enabled.
                        EnableMenuItems(false, false, false, true, true, true);
                        break;
                    }
                case RegisterInvoiceState.InvoiceFromTable:
                case RegisterInvoiceState.FullReturnInvoice:
                    {
                        // Table and full-return invoices allow the description, connected-invoice
                        // and discard actions, but no voucher or copy actions.
                        EnableMenuItems(true, true, true, false, false, false);
                        break;
                    }
                case RegisterInvoiceState.InvoiceDone:
                case RegisterInvoiceState.CreatingNewCompoundItem:
                case RegisterInvoiceState.EditCompoundItem:
                case RegisterInvoiceState.ReadyForNewCompoundItem:
                    {
                        EnableMenuItems(false, false, false, false, false, false);
                        break;
                    }
                case RegisterInvoiceState.LoadingInvoice:
                case RegisterInvoiceState.NoInvoiceItems:
                case RegisterInvoiceState.SelectPaymentType:
                case RegisterInvoiceState.PrintFiscalRecepit:
                case RegisterInvoiceState.DocumentationPrinted:
                case RegisterInvoiceState.PrintNonFiscalRecepit:
                    {
                        break;
                    }
            }
        }
    }
}
