/*
 * Declares the POS dialogs the register flow awaits, each opening one prompt and completing with
 * the user's answer. Answers come back in a few shapes. A nullable value or model is returned
 * where the dialog can end without a result. A tuple is returned whose first element says whether
 * the user confirmed. A bare Task is returned where the dialog only informs or reports through a
 * callback.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Services.Dialog
{
    public interface IPosDialogService
    {
        /// <summary>
        /// The tuple returns ItemId unchanged beside the entered price. The bounds are optional and
        /// numberOfDecimals defaults to 2.
        /// </summary>
        Task<(string ItemId, decimal? Value)> GetItemPriceDialog(string ItemId, string ItemName, decimal? value = null, decimal? minValue = null, decimal? maxValue = null, int numberOfDecimals = 2);
        Task<(string ItemId, string SerialNumber)> GetItemSerialNumberDialog(string ItemId, string ItemName);
        Task<bool> GetInvoiceTaxpayerDialog(string legalPersonName);
        /// <summary>
        /// confirmed and value come back separately, so a confirmed dialog can still carry a null
        /// value.
        /// </summary>
        Task<(bool confirmed, decimal? value)> GetQuantityDialog(string itemName, decimal quantity, int numberOfDecimals, string customInput = "", bool firstInput = true);
        Task<InvoiceConnectViewModel?> GetInvoiceConnectDialog(InvoiceConnectViewModel ViewModel);
        Task<InvoiceVoidConnectionModel?> GetInvoiceVoidConnectDialog();
        Task<bool> AuthorizeSupervisorForVoid();
        Task<InvoiceAdditionalDataModel?> GetAdditionalDataDialog(InvoiceAdditionalDataModel ViewModel);
        /// <summary>
        /// The chosen vouchers are delivered through OnVoucherSelected rather than through the
        /// returned Task.
        /// </summary>
        Task GetAddVoucherDialog<TItem>(DocumentVoucherAddModel<TItem> ViewModel, bool Close, EventCallback<List<ItemDto>> OnVoucherSelected, bool manualEntry = false) where TItem : DocumentItemDto;
        Task GetVoucherSaleErrorMessage(string Title, MarkupString Message);
        Task GetSaleWarningMessage(MarkupString Message);
        Task GetSaleWarningMessage(string Message);
        Task<bool?> GetVoucherUsePrompt();
        Task<bool?> GetVoucherUseAddPrompt();
        Task<bool?> GetSmallAdjustmentPrompt();
        Task<string?> GetDraftNameDialog(string? draftName = null);
        /// <summary>
        /// The answer is the id of the pressed button, or null.
        /// </summary>
        Task<SDialogButtonId?> GetRefiscalizationPromptDialog(int invoiceCount);
        Task<SDialogButtonId?> GetResynchronizePromptDialog(DocumentType document, int documentCount, string errors);
        Task<bool> GetDiscardCurrentDocumentPromptDialog(DocumentType documentType, string draftName);
        Task<bool?> GetLegalPersonOpenAdvancesPrompt(string? customer);
        Task<bool> GetFursLogDialog(FURSLogDto log);
        Task GetTransactionSlipsDialog(PosTerminalLogDto log);
        Task<ItemQuantityModel?> GetItemQuantityDialog(decimal quantity, int numberOfDecimals);
        Task<decimal?> GetDiscountDialog(decimal? discount);
        Task GetPrintPDFDialog(byte[] pdfData);
        Task<PrintSettingsDto?> GetPrintDialogContent(string report = "", string printer = "");
        /// <summary>
        /// Besides the confirmation and the partner, saveToCodeTable reports a separate choice made
        /// in the same dialog.
        /// </summary>
        Task<(bool confirmed, LegalPersonInfoDto? partner, bool saveToCodeTable)> GetLegalPersonAddDialog(LegalPersonInfoDto? LegalPerson = null);
        Task<(bool confirmed, string result)> GetSerialNumberDialog(ItemDto Item, bool SerialNumberControl, string? suggestSerial = null);
        Task<(bool confirmed, string result)> GetBatchNumberDialog(ItemDto Item, BatchNumberMode BatchNumberMode, string? suggestBatch = null);
        /// <summary>
        /// canAcceptCash is awaited with an amount and a flag, which lets the dialog ask the caller
        /// before accepting cash.
        /// </summary>
        Task<GiftCardSaleDto?> GetGiftCardDialog(string Currency, Func<decimal, bool, Task<bool>> canAcceptCash, bool Sale = true, decimal PurchaseAmount = 0);
        Task GetGiftCardSaleDialog(GiftCardSaleDto GiftCard, string Currency, Func<decimal, bool, Task<bool>> canAcceptCash);
        Task<GiftCardDto?> GetGiftCardSelectorDialog(List<GiftCardDto> GiftCards);
        /// <summary>
        /// EntityFilter applies to TEntity rows while DtoList and the result are TDto. Both must be
        /// reference types, so a missing result is null.
        /// </summary>
        Task<(bool confirmed, TDto? result)> GetCodeTableDialog<TEntity, TDto>(string? Key = null, string? KeyField = null, List<TDto>? DtoList = null, Func<TEntity, bool>? EntityFilter = null, string? OrderField = null, bool OrderDesc = false) where TEntity : class where TDto : class;
        Task<decimal?> GetLoyalityPointsDialog(LoyalityCardDto? loyalityCard = null, bool viewOnly = true, decimal? totalPayment = null);
        /// <summary>
        /// Unlike most methods here, the result is not nullable, so a model is always returned.
        /// </summary>
        Task<IssuedInvoiceChangeModel> GetChangeReasonDialog(string tag, bool enterLegalPerson = true, string? reasonText = null);
        Task<SalesBookDto?> GetSalesBookConnectDialog(SalesBookDto? salesBook = null);
    }
}
