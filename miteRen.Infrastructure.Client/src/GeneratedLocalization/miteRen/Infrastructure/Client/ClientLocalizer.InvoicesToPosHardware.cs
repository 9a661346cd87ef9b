/*
 * Exposes one virtual string accessor for each localization key, covering keys from the Invoices
 * group through the PosHardware group, as members of the partial ClientLocalizer class. Each
 * accessor passes its own fixed dotted key and its params arguments, unchanged, to Get, so the
 * lookup and any use of the arguments happen there. The accessors hold no state, so they can be
 * called in any order and from any number of callers. An accessor's name is its key with the dots
 * removed and Get in front, and the members run in case-insensitive alphabetical order of their
 * keys.
 */
using System;
using System.Resources;
using miteRen.Common.Localization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace GeneratedLocalization.miteRen.Infrastructure.Client
{
    public partial class ClientLocalizer
    {
        /// <summary>
        /// The key Invoices.Print.CopyInvoiceTitle becomes GetInvoicesPrintCopyInvoiceTitle: the
        /// dots between Invoices, Print and CopyInvoiceTitle are dropped and nothing else changes.
        /// A call with no arguments still hands Get an empty array rather than null, because C#
        /// builds an empty params array when no arguments are given.
        /// </summary>
        public virtual string GetInvoicesPrintCopyInvoiceTitle(params object[] arguments) =>
            Get("Invoices.Print.CopyInvoiceTitle", arguments);

        /// <summary>
        /// Because this accessor is virtual, like the rest, a derived class can override it to
        /// return other text for this one key. Calls made through a ClientLocalizer reference then
        /// reach the override, while every other key still goes through Get.
        /// </summary>
        public virtual string GetInvoicesPrintCopyPrompt(params object[] arguments) =>
            Get("Invoices.Print.CopyPrompt", arguments);

        /// <summary>
        /// An explicit null argument, as in GetInvoicesPrintCopyToPdf(null), binds to the array
        /// parameter itself, so Get receives a null array rather than a one-element array holding
        /// null. Writing (object)null instead gives the one-element form.
        /// </summary>
        public virtual string GetInvoicesPrintCopyToPdf(params object[] arguments) =>
            Get("Invoices.Print.CopyToPdf", arguments);

        /// <summary>
        /// Passing an existing object[], or a string[] through array covariance, uses that array
        /// itself as arguments, so Get receives its elements rather than the array as a single
        /// value. To pass the array as one element, cast it to object first.
        /// </summary>
        public virtual string GetInvoicesPrintEmailError(params object[] arguments) =>
            Get("Invoices.Print.EmailError", arguments);

        public virtual string GetInvoicesPrintError(params object[] arguments) =>
            Get("Invoices.Print.Error", arguments);

        /// <summary>
        /// Invoices.Print.Error and Invoices.Print.ErrorMessage are separate keys, so the two
        /// accessors can return different text. Neither result is built from the other.
        /// </summary>
        public virtual string GetInvoicesPrintErrorMessage(params object[] arguments) =>
            Get("Invoices.Print.ErrorMessage", arguments);

        public virtual string GetInvoicesPrintIssueNote(params object[] arguments) =>
            Get("Invoices.Print.IssueNote", arguments);

        public virtual string GetInvoicesPrintNoIssueNoteItems(params object[] arguments) =>
            Get("Invoices.Print.NoIssueNoteItems", arguments);

        public virtual string GetInvoicesPrintOutputSelectionTitle(params object[] arguments) =>
            Get("Invoices.Print.OutputSelectionTitle", arguments);

        public virtual string GetInvoicesPrintPreview(params object[] arguments) =>
            Get("Invoices.Print.Preview", arguments);

        public virtual string GetInvoicesPrintQuestion(params object[] arguments) =>
            Get("Invoices.Print.Question", arguments);

        /// <summary>
        /// Invoices.Print.QuestionIssueNote sorts straight after Invoices.Print.Question because
        /// the shorter key is a prefix of the longer one.
        /// </summary>
        public virtual string GetInvoicesPrintQuestionIssueNote(params object[] arguments) =>
            Get("Invoices.Print.QuestionIssueNote", arguments);

        public virtual string GetInvoicesPrintReason(params object[] arguments) =>
            Get("Invoices.Print.Reason", arguments);

        public virtual string GetInvoicesPrintReasonMandatory(params object[] arguments) =>
            Get("Invoices.Print.ReasonMandatory", arguments);

        public virtual string GetInvoicesPrintSameCashier(params object[] arguments) =>
            Get("Invoices.Print.SameCashier", arguments);

        public virtual string GetInvoicesPrintSendEmail(params object[] arguments) =>
            Get("Invoices.Print.SendEmail", arguments);

        public virtual string GetInvoicesPrintSendEmailA4(params object[] arguments) =>
            Get("Invoices.Print.SendEmailA4", arguments);

        public virtual string GetInvoicesPrintSendInvoiceEmail(params object[] arguments) =>
            Get("Invoices.Print.SendInvoiceEmail", arguments);

        public virtual string GetInvoicesPrintTitle(params object[] arguments) =>
            Get("Invoices.Print.Title", arguments);

        /// <summary>
        /// Invoices.Print.Title comes before Invoices.PrintCopies because a dot sorts before any
        /// letter. Dropping dots would also turn a key Invoices.Print.Copies into this same name,
        /// GetInvoicesPrintCopies, and two members with one name and signature cannot coexist in a
        /// class. Keys that differ only in where a dot falls therefore need different accessor
        /// names.
        /// </summary>
        public virtual string GetInvoicesPrintCopies(params object[] arguments) =>
            Get("Invoices.PrintCopies", arguments);

        public virtual string GetInvoicesPrintInvoice(params object[] arguments) =>
            Get("Invoices.PrintInvoice", arguments);

        public virtual string GetInvoicesQuantity(params object[] arguments) =>
            Get("Invoices.Quantity", arguments);

        public virtual string GetInvoicesReasonInvoiceChange(params object[] arguments) =>
            Get("Invoices.ReasonInvoiceChange", arguments);

        /// <summary>
        /// The accessor name copies the key letter for letter. Editing only the key string changes
        /// which entry Get looks up, while callers keep calling the same method name.
        /// </summary>
        public virtual string GetInvoicesReasonyMandatoryInvoiceChange(params object[] arguments) =>
            Get("Invoices.ReasonyMandatoryInvoiceChange", arguments);

        public virtual string GetInvoicesRemainder(params object[] arguments) =>
            Get("Invoices.Remainder", arguments);

        public virtual string GetInvoicesRemainderLabel(params object[] arguments) =>
            Get("Invoices.RemainderLabel", arguments);

        public virtual string GetInvoicesRemainingPayment(params object[] arguments) =>
            Get("Invoices.RemainingPayment", arguments);

        /// <summary>
        /// The Invoices.Remote keys form a three-segment subgroup like Invoices.Print, and by the
        /// same ordering they sit between Invoices.RemainingPayment and Invoices.SaveDraft.
        /// </summary>
        public virtual string GetInvoicesRemoteDialogTitle(params object[] arguments) =>
            Get("Invoices.Remote.DialogTitle", arguments);

        public virtual string GetInvoicesRemoteOpenInvoice(params object[] arguments) =>
            Get("Invoices.Remote.OpenInvoice", arguments);

        public virtual string GetInvoicesSaveDraft(params object[] arguments) =>
            Get("Invoices.SaveDraft", arguments);

        public virtual string GetInvoicesSelectPriceSegment(params object[] arguments) =>
            Get("Invoices.SelectPriceSegment", arguments);

        public virtual string GetInvoicesSmallAdjustment(params object[] arguments) =>
            Get("Invoices.SmallAdjustment", arguments);

        public virtual string GetInvoicesSupervisorAuthorizationTitle(params object[] arguments) =>
            Get("Invoices.SupervisorAuthorizationTitle", arguments);

        public virtual string GetInvoicesSupervisorPinIncorrect(params object[] arguments) =>
            Get("Invoices.SupervisorPinIncorrect", arguments);

        public virtual string GetInvoicesSupervisorPinPrompt(params object[] arguments) =>
            Get("Invoices.SupervisorPinPrompt", arguments);

        public virtual string GetInvoicesTotal(params object[] arguments) =>
            Get("Invoices.Total", arguments);

        public virtual string GetInvoicesValue(params object[] arguments) =>
            Get("Invoices.Value", arguments);

        /// <summary>
        /// Invoices.Value and Invoices.Value0 are two distinct keys, and the trailing 0 is part of
        /// the key. Value0 sorts after Value because it shares the whole shorter key as a prefix.
        /// </summary>
        public virtual string GetInvoicesValue0(params object[] arguments) =>
            Get("Invoices.Value0", arguments);

        public virtual string GetInvoicesVATLiabilityCashMessage(params object[] arguments) =>
            Get("Invoices.VATLiabilityCashMessage", arguments);

        public virtual string GetInvoicesVoidFailed(params object[] arguments) =>
            Get("Invoices.VoidFailed", arguments);

        public virtual string GetInvoicesVoidForbidden(params object[] arguments) =>
            Get("Invoices.VoidForbidden", arguments);

        public virtual string GetInvoicesVoidFromOtherRegister(params object[] arguments) =>
            Get("Invoices.VoidFromOtherRegister", arguments);

        public virtual string GetInvoicesVoidInvoice(params object[] arguments) =>
            Get("Invoices.VoidInvoice", arguments);

        public virtual string GetInvoicesVoidPosTerminal(params object[] arguments) =>
            Get("Invoices.VoidPosTerminal", arguments);

        public virtual string GetInvoicesWorkOrder(params object[] arguments) =>
            Get("Invoices.WorkOrder", arguments);

        public virtual string GetInvoicesWorkOrderNoNumber(params object[] arguments) =>
            Get("Invoices.WorkOrderNoNumber", arguments);

        /// <summary>
        /// Items.Barcode and Items.BarcodeOrID are separate keys even though one is a prefix of the
        /// other. Get receives the full string each time, so the shorter key never stands in for
        /// the longer.
        /// </summary>
        public virtual string GetItemsBarcode(params object[] arguments) =>
            Get("Items.Barcode", arguments);

        public virtual string GetItemsBarcodeOrID(params object[] arguments) =>
            Get("Items.BarcodeOrID", arguments);

        public virtual string GetItemsBatchNumber(params object[] arguments) =>
            Get("Items.BatchNumber", arguments);

        public virtual string GetItemsCardAddItem(params object[] arguments) =>
            Get("Items.CardAddItem", arguments);

        public virtual string GetItemsCardEmpty(params object[] arguments) =>
            Get("Items.CardEmpty", arguments);

        public virtual string GetItemsCardPartialVoid(params object[] arguments) =>
            Get("Items.CardPartialVoid", arguments);

        public virtual string GetItemsCardReturnItems(params object[] arguments) =>
            Get("Items.CardReturnItems", arguments);

        public virtual string GetItemsCardTitle(params object[] arguments) =>
            Get("Items.CardTitle", arguments);

        public virtual string GetItemsComparisonCode(params object[] arguments) =>
            Get("Items.ComparisonCode", arguments);

        /// <summary>
        /// The Items.ComponentItems keys carry a third segment, so GetItemsComponentItemsName reads
        /// Items.ComponentItems.Name and not Items.Name, which has its own accessor, GetItemsName,
        /// further down.
        /// </summary>
        public virtual string GetItemsComponentItemsAmount(params object[] arguments) =>
            Get("Items.ComponentItems.Amount", arguments);

        public virtual string GetItemsComponentItemsId(params object[] arguments) =>
            Get("Items.ComponentItems.Id", arguments);

        public virtual string GetItemsComponentItemsItemNotFound(params object[] arguments) =>
            Get("Items.ComponentItems.ItemNotFound", arguments);

        public virtual string GetItemsComponentItemsName(params object[] arguments) =>
            Get("Items.ComponentItems.Name", arguments);

        public virtual string GetItemsComponentItemsTitle(params object[] arguments) =>
            Get("Items.ComponentItems.Title", arguments);

        public virtual string GetItemsConsignator(params object[] arguments) =>
            Get("Items.Consignator", arguments);

        public virtual string GetItemsCopiedCardTitle(params object[] arguments) =>
            Get("Items.CopiedCardTitle", arguments);

        public virtual string GetItemsCustomerOrderQuantity(params object[] arguments) =>
            Get("Items.CustomerOrderQuantity", arguments);

        public virtual string GetItemsDateChanged(params object[] arguments) =>
            Get("Items.DateChanged", arguments);

        public virtual string GetItemsDescription(params object[] arguments) =>
            Get("Items.Description", arguments);

        public virtual string GetItemsDiscount(params object[] arguments) =>
            Get("Items.Discount", arguments);

        /// <summary>
        /// Items.Discount, Items.Discount2 and Items.Discount3 are three separate keys with the
        /// digit as part of the key. Nothing passed to Get ties them together, so overriding one
        /// leaves the other two unchanged.
        /// </summary>
        public virtual string GetItemsDiscount2(params object[] arguments) =>
            Get("Items.Discount2", arguments);

        public virtual string GetItemsDiscount3(params object[] arguments) =>
            Get("Items.Discount3", arguments);

        public virtual string GetItemsDiscountCalculation(params object[] arguments) =>
            Get("Items.DiscountCalculation", arguments);

        public virtual string GetItemsDiscountManualCalculation(params object[] arguments) =>
            Get("Items.DiscountManualCalculation", arguments);

        public virtual string GetItemsExchangeForSameItemQuestion(params object[] arguments) =>
            Get("Items.ExchangeForSameItemQuestion", arguments);

        public virtual string GetItemsFinalValue(params object[] arguments) =>
            Get("Items.FinalValue", arguments);

        public virtual string GetItemsGroupName(params object[] arguments) =>
            Get("Items.GroupName", arguments);

        public virtual string GetItemsInactiveQuantity(params object[] arguments) =>
            Get("Items.InactiveQuantity", arguments);

        public virtual string GetItemsInventory(params object[] arguments) =>
            Get("Items.Inventory", arguments);

        public virtual string GetItemsInventoryByWarehouse(params object[] arguments) =>
            Get("Items.InventoryByWarehouse", arguments);

        public virtual string GetItemsInventoryWarehouse(params object[] arguments) =>
            Get("Items.InventoryWarehouse", arguments);

        public virtual string GetItemsInventoryWarehouseCode(params object[] arguments) =>
            Get("Items.InventoryWarehouseCode", arguments);

        public virtual string GetItemsItem(params object[] arguments) =>
            Get("Items.Item", arguments);

        public virtual string GetItemsItemCode(params object[] arguments) =>
            Get("Items.ItemCode", arguments);

        public virtual string GetItemsManualCalculation(params object[] arguments) =>
            Get("Items.ManualCalculation", arguments);

        public virtual string GetItemsManualCalculationWithDetail(params object[] arguments) =>
            Get("Items.ManualCalculationWithDetail", arguments);

        public virtual string GetItemsManualDiscountCalculationWithDetail(params object[] arguments) =>
            Get("Items.ManualDiscountCalculationWithDetail", arguments);

        public virtual string GetItemsMargin(params object[] arguments) =>
            Get("Items.Margin", arguments);

        /// <summary>
        /// The three Items.MarginError keys are read one by one. Whatever arguments a caller gives
        /// go only to the key of the accessor it calls.
        /// </summary>
        public virtual string GetItemsMarginErrorItem(params object[] arguments) =>
            Get("Items.MarginError.Item", arguments);

        public virtual string GetItemsMarginErrorMinimumRequired(params object[] arguments) =>
            Get("Items.MarginError.MinimumRequired", arguments);

        public virtual string GetItemsMarginErrorTitle(params object[] arguments) =>
            Get("Items.MarginError.Title", arguments);

        public virtual string GetItemsName(params object[] arguments) =>
            Get("Items.Name", arguments);

        /// <summary>
        /// Items.Name2 sorts after Items.Name by the prefix rule, and the two are looked up
        /// independently.
        /// </summary>
        public virtual string GetItemsName2(params object[] arguments) =>
            Get("Items.Name2", arguments);

        public virtual string GetItemsPrice(params object[] arguments) =>
            Get("Items.Price", arguments);

        public virtual string GetItemsPriceCalculation(params object[] arguments) =>
            Get("Items.PriceCalculation", arguments);

        public virtual string GetItemsPriceComponentItems(params object[] arguments) =>
            Get("Items.PriceComponentItems", arguments);

        public virtual string GetItemsPriceLegalPerson(params object[] arguments) =>
            Get("Items.PriceLegalPerson", arguments);

        public virtual string GetItemsPriceManualEntry(params object[] arguments) =>
            Get("Items.PriceManualEntry", arguments);

        public virtual string GetItemsPriceSmallAdjustment(params object[] arguments) =>
            Get("Items.PriceSmallAdjustment", arguments);

        public virtual string GetItemsPriceWithoutVAT(params object[] arguments) =>
            Get("Items.PriceWithoutVAT", arguments);

        public virtual string GetItemsPurchasePrice(params object[] arguments) =>
            Get("Items.PurchasePrice", arguments);

        public virtual string GetItemsQuantity(params object[] arguments) =>
            Get("Items.Quantity", arguments);

        public virtual string GetItemsReset(params object[] arguments) =>
            Get("Items.Reset", arguments);

        public virtual string GetItemsSearchAll(params object[] arguments) =>
            Get("Items.SearchAll", arguments);

        public virtual string GetItemsSearchAllTooltip(params object[] arguments) =>
            Get("Items.SearchAllTooltip", arguments);

        public virtual string GetItemsSelectedPrice(params object[] arguments) =>
            Get("Items.SelectedPrice", arguments);

        public virtual string GetItemsSerialNumber(params object[] arguments) =>
            Get("Items.SerialNumber", arguments);

        public virtual string GetItemsService(params object[] arguments) =>
            Get("Items.Service", arguments);

        public virtual string GetItemsStock(params object[] arguments) =>
            Get("Items.Stock", arguments);

        public virtual string GetItemsSupplier(params object[] arguments) =>
            Get("Items.Supplier", arguments);

        public virtual string GetItemsSupplierOrderQuantity(params object[] arguments) =>
            Get("Items.SupplierOrderQuantity", arguments);

        public virtual string GetItemsType(params object[] arguments) =>
            Get("Items.Type", arguments);

        /// <summary>
        /// Items.Type and the five Items.Types keys differ by one letter and one segment.
        /// GetItemsType reads the single key Items.Type, while GetItemsTypesAdvance and the four
        /// accessors after it each read their own three-segment key.
        /// </summary>
        public virtual string GetItemsTypesAdvance(params object[] arguments) =>
            Get("Items.Types.Advance", arguments);

        public virtual string GetItemsTypesCompound(params object[] arguments) =>
            Get("Items.Types.Compound", arguments);

        /// <summary>
        /// Items.Types.Item is distinct from Items.Item, which GetItemsItem reads. Both names end
        /// in Item, but only the segment between the dots tells them apart.
        /// </summary>
        public virtual string GetItemsTypesItem(params object[] arguments) =>
            Get("Items.Types.Item", arguments);

        public virtual string GetItemsTypesService(params object[] arguments) =>
            Get("Items.Types.Service", arguments);

        public virtual string GetItemsTypesVoucher(params object[] arguments) =>
            Get("Items.Types.Voucher", arguments);

        public virtual string GetItemsUnit(params object[] arguments) =>
            Get("Items.Unit", arguments);

        public virtual string GetItemsValue(params object[] arguments) =>
            Get("Items.Value", arguments);

        public virtual string GetItemsValueWithoutVAT(params object[] arguments) =>
            Get("Items.ValueWithoutVAT", arguments);

        /// <summary>
        /// Items.VAT sorts after Items.ValueWithoutVAT because case is ignored: comparing "vat"
        /// with "value", 't' comes after 'l'.
        /// </summary>
        public virtual string GetItemsVAT(params object[] arguments) =>
            Get("Items.VAT", arguments);

        public virtual string GetItemsVATRate(params object[] arguments) =>
            Get("Items.VATRate", arguments);

        public virtual string GetLegalPersonsAdd(params object[] arguments) =>
            Get("LegalPersons.Add", arguments);

        public virtual string GetLegalPersonsAddress(params object[] arguments) =>
            Get("LegalPersons.Address", arguments);

        public virtual string GetLegalPersonsAddressError(params object[] arguments) =>
            Get("LegalPersons.AddressError", arguments);

        public virtual string GetLegalPersonsAddressLengthError(params object[] arguments) =>
            Get("LegalPersons.AddressLengthError", arguments);

        /// <summary>
        /// The LegalPersons.Advances subgroup holds twenty-one keys, from Available through Year,
        /// and eight of them sit one level deeper under Warnings.
        /// </summary>
        public virtual string GetLegalPersonsAdvancesAvailable(params object[] arguments) =>
            Get("LegalPersons.Advances.Available", arguments);

        public virtual string GetLegalPersonsAdvancesDate(params object[] arguments) =>
            Get("LegalPersons.Advances.Date", arguments);

        public virtual string GetLegalPersonsAdvancesIsWholesale(params object[] arguments) =>
            Get("LegalPersons.Advances.IsWholesale", arguments);

        public virtual string GetLegalPersonsAdvancesItem(params object[] arguments) =>
            Get("LegalPersons.Advances.Item", arguments);

        public virtual string GetLegalPersonsAdvancesNumber(params object[] arguments) =>
            Get("LegalPersons.Advances.Number", arguments);

        public virtual string GetLegalPersonsAdvancesPrompt(params object[] arguments) =>
            Get("LegalPersons.Advances.Prompt", arguments);

        public virtual string GetLegalPersonsAdvancesRecieved(params object[] arguments) =>
            Get("LegalPersons.Advances.Recieved", arguments);

        public virtual string GetLegalPersonsAdvancesRetail(params object[] arguments) =>
            Get("LegalPersons.Advances.Retail", arguments);

        public virtual string GetLegalPersonsAdvancesTitle(params object[] arguments) =>
            Get("LegalPersons.Advances.Title", arguments);

        public virtual string GetLegalPersonsAdvancesUsed(params object[] arguments) =>
            Get("LegalPersons.Advances.Used", arguments);

        public virtual string GetLegalPersonsAdvancesValueTitle(params object[] arguments) =>
            Get("LegalPersons.Advances.ValueTitle", arguments);

        /// <summary>
        /// The LegalPersons.Advances.Warnings keys have four segments, the deepest among these
        /// accessors. The name still just drops every dot, giving
        /// GetLegalPersonsAdvancesWarningsAdvanceError. They sit between ValueTitle and Wholesale
        /// because "warnings" sorts before "wholesale".
        /// </summary>
        public virtual string GetLegalPersonsAdvancesWarningsAdvanceError(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.AdvanceError", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsExceedPrice(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.ExceedPrice", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsExists(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.Exists", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsLegalPerson(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.LegalPerson", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsNoConnection(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.NoConnection", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsSale(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.Sale", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsUsedAdvances(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.UsedAdvances", arguments);

        public virtual string GetLegalPersonsAdvancesWarningsWholesaleItem(params object[] arguments) =>
            Get("LegalPersons.Advances.Warnings.WholesaleItem", arguments);

        /// <summary>
        /// LegalPersons.Advances.Wholesale follows the whole Warnings block and stays a
        /// three-segment key, separate from LegalPersons.Advances.IsWholesale and
        /// LegalPersons.Advances.Warnings.WholesaleItem.
        /// </summary>
        public virtual string GetLegalPersonsAdvancesWholesale(params object[] arguments) =>
            Get("LegalPersons.Advances.Wholesale", arguments);

        public virtual string GetLegalPersonsAdvancesYear(params object[] arguments) =>
            Get("LegalPersons.Advances.Year", arguments);

        public virtual string GetLegalPersonsApplyDiscountHead(params object[] arguments) =>
            Get("LegalPersons.ApplyDiscountHead", arguments);

        public virtual string GetLegalPersonsApplyDiscountItems(params object[] arguments) =>
            Get("LegalPersons.ApplyDiscountItems", arguments);

        public virtual string GetLegalPersonsBusinessData(params object[] arguments) =>
            Get("LegalPersons.BusinessData", arguments);

        public virtual string GetLegalPersonsCity(params object[] arguments) =>
            Get("LegalPersons.City", arguments);

        public virtual string GetLegalPersonsCityLengthError(params object[] arguments) =>
            Get("LegalPersons.CityLengthError", arguments);

        public virtual string GetLegalPersonsClose(params object[] arguments) =>
            Get("LegalPersons.Close", arguments);

        public virtual string GetLegalPersonsCode(params object[] arguments) =>
            Get("LegalPersons.Code", arguments);

        public virtual string GetLegalPersonsContactInfo(params object[] arguments) =>
            Get("LegalPersons.ContactInfo", arguments);

        public virtual string GetLegalPersonsCountry(params object[] arguments) =>
            Get("LegalPersons.Country", arguments);

        public virtual string GetLegalPersonsCustomer(params object[] arguments) =>
            Get("LegalPersons.Customer", arguments);

        public virtual string GetLegalPersonsDataIsNotEqual(params object[] arguments) =>
            Get("LegalPersons.DataIsNotEqual", arguments);

        public virtual string GetLegalPersonsDiscount(params object[] arguments) =>
            Get("LegalPersons.Discount", arguments);

        public virtual string GetLegalPersonsEditPartner(params object[] arguments) =>
            Get("LegalPersons.EditPartner", arguments);

        public virtual string GetLegalPersonsEmail(params object[] arguments) =>
            Get("LegalPersons.Email", arguments);

        public virtual string GetLegalPersonsEmailLengthError(params object[] arguments) =>
            Get("LegalPersons.EmailLengthError", arguments);

        public virtual string GetLegalPersonsFoundData(params object[] arguments) =>
            Get("LegalPersons.FoundData", arguments);

        public virtual string GetLegalPersonsGSM(params object[] arguments) =>
            Get("LegalPersons.GSM", arguments);

        public virtual string GetLegalPersonsId(params object[] arguments) =>
            Get("LegalPersons.Id", arguments);

        public virtual string GetLegalPersonsInvoice(params object[] arguments) =>
            Get("LegalPersons.Invoice", arguments);

        public virtual string GetLegalPersonsLegend(params object[] arguments) =>
            Get("LegalPersons.Legend", arguments);

        public virtual string GetLegalPersonsLoading(params object[] arguments) =>
            Get("LegalPersons.Loading", arguments);

        public virtual string GetLegalPersonsName(params object[] arguments) =>
            Get("LegalPersons.Name", arguments);

        public virtual string GetLegalPersonsNameError(params object[] arguments) =>
            Get("LegalPersons.NameError", arguments);

        public virtual string GetLegalPersonsNameLengthError(params object[] arguments) =>
            Get("LegalPersons.NameLengthError", arguments);

        public virtual string GetLegalPersonsNewPartner(params object[] arguments) =>
            Get("LegalPersons.NewPartner", arguments);

        /// <summary>
        /// LegalPersons.No and LegalPersons.Yes are ordinary keys like the rest. Nothing here links
        /// them, so each answer text is looked up on its own.
        /// </summary>
        public virtual string GetLegalPersonsNo(params object[] arguments) =>
            Get("LegalPersons.No", arguments);

        public virtual string GetLegalPersonsNotExistVPI(params object[] arguments) =>
            Get("LegalPersons.NotExistVPI", arguments);

        public virtual string GetLegalPersonsPartner(params object[] arguments) =>
            Get("LegalPersons.Partner", arguments);

        public virtual string GetLegalPersonsPartnerDiscount(params object[] arguments) =>
            Get("LegalPersons.PartnerDiscount", arguments);

        public virtual string GetLegalPersonsPhoneLengthError(params object[] arguments) =>
            Get("LegalPersons.PhoneLengthError", arguments);

        public virtual string GetLegalPersonsPhoneNumber(params object[] arguments) =>
            Get("LegalPersons.PhoneNumber", arguments);

        public virtual string GetLegalPersonsPostalCode(params object[] arguments) =>
            Get("LegalPersons.PostalCode", arguments);

        public virtual string GetLegalPersonsRegistrationNumber(params object[] arguments) =>
            Get("LegalPersons.RegistrationNumber", arguments);

        public virtual string GetLegalPersonsRegistrationNumberError(params object[] arguments) =>
            Get("LegalPersons.RegistrationNumberError", arguments);

        public virtual string GetLegalPersonsRemoveDiscount(params object[] arguments) =>
            Get("LegalPersons.RemoveDiscount", arguments);

        public virtual string GetLegalPersonsSaveToCodeTable(params object[] arguments) =>
            Get("LegalPersons.SaveToCodeTable", arguments);

        public virtual string GetLegalPersonsSaveWithoutCodeTable(params object[] arguments) =>
            Get("LegalPersons.SaveWithoutCodeTable", arguments);

        public virtual string GetLegalPersonsSearchPlaceholder(params object[] arguments) =>
            Get("LegalPersons.SearchPlaceholder", arguments);

        public virtual string GetLegalPersonsSelect(params object[] arguments) =>
            Get("LegalPersons.Select", arguments);

        public virtual string GetLegalPersonsSelectedPartner(params object[] arguments) =>
            Get("LegalPersons.SelectedPartner", arguments);

        public virtual string GetLegalPersonsStreetNumber(params object[] arguments) =>
            Get("LegalPersons.StreetNumber", arguments);

        public virtual string GetLegalPersonsType(params object[] arguments) =>
            Get("LegalPersons.Type", arguments);

        public virtual string GetLegalPersonsVatLiable(params object[] arguments) =>
            Get("LegalPersons.VatLiable", arguments);

        /// <summary>
        /// LegalPersons.VatLiable precedes LegalPersons.VATNumber because case is ignored when
        /// ordering: "vatl" sorts before "vatn".
        /// </summary>
        public virtual string GetLegalPersonsVATNumber(params object[] arguments) =>
            Get("LegalPersons.VATNumber", arguments);

        public virtual string GetLegalPersonsVATNumberError(params object[] arguments) =>
            Get("LegalPersons.VATNumberError", arguments);

        public virtual string GetLegalPersonsVPIPartner(params object[] arguments) =>
            Get("LegalPersons.VPIPartner", arguments);

        public virtual string GetLegalPersonsYes(params object[] arguments) =>
            Get("LegalPersons.Yes", arguments);

        /// <summary>
        /// The OrderBook keys have two segments and follow the LegalPersons group in the same
        /// alphabetical order.
        /// </summary>
        public virtual string GetOrderBookCode(params object[] arguments) =>
            Get("OrderBook.Code", arguments);

        public virtual string GetOrderBookName(params object[] arguments) =>
            Get("OrderBook.Name", arguments);

        /// <summary>
        /// PaperType.A4 and PaperType.RollPaper are two independent keys. Get receives just the key
        /// string and the arguments.
        /// </summary>
        public virtual string GetPaperTypeA4(params object[] arguments) =>
            Get("PaperType.A4", arguments);

        public virtual string GetPaperTypeRollPaper(params object[] arguments) =>
            Get("PaperType.RollPaper", arguments);

        public virtual string GetPaymentMethodTypeId(params object[] arguments) =>
            Get("PaymentMethodType.Id", arguments);

        public virtual string GetPaymentMethodTypeName(params object[] arguments) =>
            Get("PaymentMethodType.Name", arguments);

        /// <summary>
        /// The name GetPaymentMethodTypeType repeats Type because the key PaymentMethodType.Type
        /// has Type inside its group name and again as its last segment.
        /// </summary>
        public virtual string GetPaymentMethodTypeType(params object[] arguments) =>
            Get("PaymentMethodType.Type", arguments);

        /// <summary>
        /// The PortraitToolbar keys sort between PaymentMethodType and PosHardware because "por"
        /// comes after "pay" and "pos" comes after "por".
        /// </summary>
        public virtual string GetPortraitToolbarDeliveryNotes(params object[] arguments) =>
            Get("PortraitToolbar.DeliveryNotes", arguments);

        public virtual string GetPortraitToolbarDrafts(params object[] arguments) =>
            Get("PortraitToolbar.Drafts", arguments);

        public virtual string GetPortraitToolbarGiftCards(params object[] arguments) =>
            Get("PortraitToolbar.GiftCards", arguments);

        public virtual string GetPortraitToolbarSales(params object[] arguments) =>
            Get("PortraitToolbar.Sales", arguments);

        /// <summary>
        /// The PosHardware group, the last one here, starts with PosHardware.Add. Its longer
        /// neighbours, PosHardware.AddDevice and PosHardware.AddPrinter, follow by the prefix rule.
        /// </summary>
        public virtual string GetPosHardwareAdd(params object[] arguments) =>
            Get("PosHardware.Add", arguments);

        public virtual string GetPosHardwareAddDevice(params object[] arguments) =>
            Get("PosHardware.AddDevice", arguments);

        public virtual string GetPosHardwareAddPrinter(params object[] arguments) =>
            Get("PosHardware.AddPrinter", arguments);

        public virtual string GetPosHardwareAsDefaultPrinter(params object[] arguments) =>
            Get("PosHardware.AsDefaultPrinter", arguments);

        public virtual string GetPosHardwareBarcodeReader(params object[] arguments) =>
            Get("PosHardware.BarcodeReader", arguments);

        public virtual string GetPosHardwareBarcodeReaders(params object[] arguments) =>
            Get("PosHardware.BarcodeReaders", arguments);

        public virtual string GetPosHardwareBluetoothPermission(params object[] arguments) =>
            Get("PosHardware.BluetoothPermission", arguments);

        public virtual string GetPosHardwareBluetoothPrompt(params object[] arguments) =>
            Get("PosHardware.BluetoothPrompt", arguments);

        public virtual string GetPosHardwareCancel(params object[] arguments) =>
            Get("PosHardware.Cancel", arguments);

        public virtual string GetPosHardwareCashDrawerSupport(params object[] arguments) =>
            Get("PosHardware.CashDrawerSupport", arguments);

        /// <summary>
        /// PosHardware.CashDrawerSupport comes before PosHardware.CHSerial because ordering ignores
        /// case: "cash" sorts before "chse". The CH keys then run Serial, Type, Windows, and
        /// ComType follows since 'h' sorts before 'o'.
        /// </summary>
        public virtual string GetPosHardwareCHSerial(params object[] arguments) =>
            Get("PosHardware.CHSerial", arguments);

        public virtual string GetPosHardwareCHType(params object[] arguments) =>
            Get("PosHardware.CHType", arguments);

        public virtual string GetPosHardwareCHWindows(params object[] arguments) =>
            Get("PosHardware.CHWindows", arguments);

        public virtual string GetPosHardwareComType(params object[] arguments) =>
            Get("PosHardware.ComType", arguments);

        /// <summary>
        /// PosHardware.Default and the three keys that start with it, DefaultDeviceSet,
        /// DefaultFooter and DefaultPrinterSet, are looked up separately, so each needs its own
        /// text.
        /// </summary>
        public virtual string GetPosHardwareDefault(params object[] arguments) =>
            Get("PosHardware.Default", arguments);

        public virtual string GetPosHardwareDefaultDeviceSet(params object[] arguments) =>
            Get("PosHardware.DefaultDeviceSet", arguments);

        public virtual string GetPosHardwareDefaultFooter(params object[] arguments) =>
            Get("PosHardware.DefaultFooter", arguments);

        public virtual string GetPosHardwareDefaultPrinterSet(params object[] arguments) =>
            Get("PosHardware.DefaultPrinterSet", arguments);

        public virtual string GetPosHardwareDeleteDeviceCommand(params object[] arguments) =>
            Get("PosHardware.DeleteDeviceCommand", arguments);

        public virtual string GetPosHardwareDeleteDevicePrompt(params object[] arguments) =>
            Get("PosHardware.DeleteDevicePrompt", arguments);

        public virtual string GetPosHardwareDevices(params object[] arguments) =>
            Get("PosHardware.Devices", arguments);

        public virtual string GetPosHardwareDeviceSettings(params object[] arguments) =>
            Get("PosHardware.DeviceSettings", arguments);

        public virtual string GetPosHardwareDriver(params object[] arguments) =>
            Get("PosHardware.Driver", arguments);

        public virtual string GetPosHardwareDriverValidation(params object[] arguments) =>
            Get("PosHardware.DriverValidation", arguments);

        public virtual string GetPosHardwareEditDevice(params object[] arguments) =>
            Get("PosHardware.EditDevice", arguments);

        public virtual string GetPosHardwareEditDeviceCommand(params object[] arguments) =>
            Get("PosHardware.EditDeviceCommand", arguments);

        public virtual string GetPosHardwareEnableDiacritics(params object[] arguments) =>
            Get("PosHardware.EnableDiacritics", arguments);

        /// <summary>
        /// PosHardware.ESCPOS sorts before PosHardware.ESCStandard because 'p' comes before 's'.
        /// PosHardware.EnableDiacritics precedes both because "en" sorts before "es".
        /// </summary>
        public virtual string GetPosHardwareESCPOS(params object[] arguments) =>
            Get("PosHardware.ESCPOS", arguments);

        public virtual string GetPosHardwareESCStandard(params object[] arguments) =>
            Get("PosHardware.ESCStandard", arguments);

        /// <summary>
        /// PosHardware.ESCStandardDrawer, the last key here, follows PosHardware.ESCStandard by the
        /// prefix rule. Its accessor works like every other one and hands its key and arguments to
        /// Get unchanged.
        /// </summary>
        public virtual string GetPosHardwareESCStandardDrawer(params object[] arguments) =>
            Get("PosHardware.ESCStandardDrawer", arguments);
    }
}
