using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Enumerations;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// ViewModel for Sales invoices. Can be both draft invoice and registered invoice
/// </summary>
public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    #region Methods

#if INVOICE_VM_OTHER_MODEL // written against another model (RegisterNavigationContainer.PosDialogService.Confirm, CultureResources, VoidItem, customer-display live entry, BaseDocumentId): none stands in this program; callers use RemoveItem(item) / RemoveItem(item, onRemovalConfirmed) (.BaseOverrides)
    /// <summary>
    /// Removes an item from the invoice with optional confirmation and additional processing
    /// </summary>
    /// <param name="item">The item to be removed</param>
    /// <param name="onRemovalConfirmed">Optional callback function to be invoked after confirmation OR without confirmation</param>
    /// <param name="ignoreConfirm">Ignore confirmation from user</param>
    public async Task RemoveItem(RegisterInvoiceItem item, Func<Task>? onRemovalConfirmed = null, bool ignoreConfirm = false)
    {
        // Step 1: Check if user confirmation is required
        if (!ignoreConfirm)
        {
            // Show confirmation dialog to user before proceeding with removal
            var result = await RegisterNavigationContainer.PosDialogService
                .Confirm("", CultureResources.ConfirmDeleteItemMessage);

            // Exit early if user cancels the removal
            if (result != true) return;
        }

        // Step 2: Always attempt to void the item regardless of the path taken
        var cnt = VoidItem(item);

        // Step 3: Handle the removal flow based on user confirmation status
        if (ignoreConfirm)
        {
            // Path 3a: No confirmation needed - proceed with immediate removal
            if (cnt is not 0)
            {
                // With no confirmation and at least one voided line, the callback runs without any
                // connectivity check.
                if (onRemovalConfirmed != null)
                    await onRemovalConfirmed.Invoke();

                //  Update global panel with a live entry containing a description - Dual Display
                SetCrDisplayLiveEntryItemDescription(item.ItemDescription);
                //  Update global panel with the updated item count - Dual Display
                await SetCrDisplayTotalItemCount(CrDisplayLiveEntryValues.ItemCountForEntry);
            }
        }
        else
        {
            // Path 3b: User has confirmed removal through dialog
            if (cnt is not 0)
            {
                // Check if connectivity dialog should be displayed for negative quantity
                if (!ShouldShowConnectionDialogForNegativeQuantity())
                {
                    // A voided line taken from a base document with positive quantity needs the
                    // connectivity check here whenever the negative-quantity check has not already
                    // asked for it. Declining the dialog returns before the callback and the
                    // display update.
                    if (item.BaseDocumentId is not null && item.Quantity > 0)
                    {
                        if (!await ShowConnectionDialog(false, true))
                        {
                            return;
                        }                      
                    }
                }

                // The callback and the display update run only when VoidItem returned a non-zero
                // count.
                if (onRemovalConfirmed != null)
                    await onRemovalConfirmed.Invoke();

                //  Update global panel with a live entry containing a description - Dual Display
                SetCrDisplayLiveEntryItemDescription(item.ItemDescription);
                //  Update global panel with the updated item count - Dual Display
                await SetCrDisplayTotalItemCount(CrDisplayLiveEntryValues.ItemCountForEntry);
            }
        }

        // Step 4: Reset the rerender state
        ResetRerender();
    }
#endif

    /// <summary>
    /// Create a new invoice from existing invoice
    /// </summary>
    /// <returns></returns>
    public async Task NewInvoice()
    {
        // The customer display is told first, before any state change.
        CustomerDisplayNewInvoiceRequested?.Invoke();

        if (RegisterNavigationContainer != null)
        {
            RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
        }

        // The last printed invoice is cleared before moving to Readonly.
        await ClearLastPrintedInvoice();

        await GoToState(RegisterInvoiceState.Readonly);
        // Menu items are enabled again only after the state change has finished.
        HeaderViewModel.SetMenuItemsEnabled();

        // The header refresh is skipped when RegisterHeader is null.
        await (RegisterHeader?.Refresh() ?? Task.CompletedTask);
    }

    /// <summary>
    /// Check if draft is saved and create a new registration from draft
    /// </summary>
    /// <returns>Task</returns>
    public async Task Pay(PaymentMethod? paymentMethod = null)
    {
        // Recalculation must finish before the price is read from GetInvoiceSummary below.
        await WaitForRecalculationBeforePaymentState();

        // Both checks start together, and payment goes ahead only when both return true.
        var tasks = new[] { CheckVouchersBeforeSale(), CheckAdvances() };
        await Task.WhenAll(tasks);

        // Both tasks have already finished, so awaiting them here only reads their results.
        var voucherCheck = await tasks[0];
        var advanceCheck = await tasks[1];

        if (voucherCheck && advanceCheck)
        {
            // A supervisor must authorize an OCLocked invoice before payment. A refusal ends Pay
            // with no state change.
            if (Document.VoidStatus == InvoiceVoidStatus.OCLocked && !await PosDialogService.AuthorizeSupervisorForVoid())
                return;
        }
        else
        {
            return;
        }

        var showConnectionDialog = ShouldShowConnectionDialogForNegativeQuantity();
        if (showConnectionDialog)
        {
            if (!await ShowConnectionDialog(false, true))
                return;
        }

        // Both payment models get the same invoice total.
        PaymentMethodsModel.Price = GetInvoiceSummary();
        PaymentSummaryModel.Price = PaymentMethodsModel.Price;

        // This is read before ToLegalPersonDto replaces LegalPerson, because the replacement would
        // lose the flag. The flag is copied back only when no connection dialog was shown.
        var hasDisplayedAdvances = Document?.LegalPerson?.HasDisplayedAdvances ?? false;
        Document.LegalPerson = Document.ToLegalPersonDto();
        if (!showConnectionDialog && Document.LegalPerson != null)
            Document.LegalPerson.HasDisplayedAdvances = hasDisplayedAdvances;

        Dictionary<string, object> data = new Dictionary<string, object> 
        {
            { "paymentMethod", paymentMethod.GetValueOrDefault() }
        };

        // Existing payments are passed on only when no connection dialog was shown for negative
        // quantities.
        if (!showConnectionDialog)
            data.Add("payments", Document.Payments);

        if (ScreenLayoutService.Mode == ScreenMode.Portrait)
        {
            await GoToState(RegisterPortraitState.Payment, parameters: data);
        }
        else
        {
            // From ReadyToEdit, landscape mode goes through ReadonlyPassthrough instead of
            // straight to Payment.
            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.ReadyToEdit) 
                // Temporary sate where we display "Start new sale" option
                await GoToState(RegisterInvoiceState.ReadonlyPassthrough, parameters: data);
            else
                await GoToState(RegisterInvoiceState.Payment, parameters: data);
        }
    }

    /// <summary>
    /// Check if customer has any open (unpaid) advances. While at it get advances
    /// </summary>
    /// <returns>Task</returns>
    public async Task CheckCustomerForOpenAdvances(bool showDialog)
    {
        if (Document?.LegalPerson == null)
            return;

        // Customers with temp id 1 or 3 are never checked for advances.
        if (Document?.CustomerTempId == 1 || Document?.CustomerTempId == 3)
            return;

        try
        {
            // The query sends both the VAT number and the id of the current legal person.
            var advanceQuery = new GetLegalPersonAdvancesBackendQuery()
            {                
                VAT = Document.LegalPerson.VatNumber,
                Id = Document.LegalPerson.Id
            };

            var result = await Mediator.Send(advanceQuery);

            // The advances already stored are replaced only by a successful, non-empty result. An
            // empty or failed query leaves them as they were.
            if(result != null && result.Succeeded == true && result.Data is not null && result.Data.Any())
            {
                // LegalPerson is checked again because it may have changed during the await.
                if (Document.LegalPerson != null)
                    Document.LegalPerson.Advances = result.Data;
            }

            if (showDialog)
            {
                if(Document?.LegalPerson?.HasOpenAdvances == true)
                {
                    if (RegisterNavigationContainer != null)
                    {
                        // The ReadyToEdit screen is flagged for rerender before the prompt opens.
                        RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
                    }

                    // Ids that parse as a Guid are shown as the name alone. Any other id is put in
                    // front of the name as "(id) name".
                    bool? result1 = await PosDialogService.GetLegalPersonOpenAdvancesPrompt(Guid.TryParse(Document?.LegalPerson?.Id, out _) ? (Document?.LegalPerson?.Name ?? "") : $"({Document?.LegalPerson?.Id}) {Document?.LegalPerson?.Name}");

                    // Only an explicit true opens the advances view. False or null does nothing
                    // more.
                    if (result1 == true)
                    {
                        if (LegalPersonSearch is not null)
                        {
                            await LegalPersonSearch.ShowAdvances();
                        }
                    }
                }
            }
        }
        catch (NoInternetAccessException) { }
    }
    #endregion
}
