/*
 * Handles the last stages of a register invoice: editing and discounting items through dialogs,
 * deciding when a void connection dialog is needed, and finishing the invoice by confirming,
 * fiscalizing, syncing and then e-mailing or printing it. FinishInvoiceAndPrint runs in a fixed
 * order: it confirms the invoice, processes vouchers, fiscalizes, stores the EOR and ZOI codes,
 * sends the invoice to the server, produces the output, and then starts a new document. Two flags
 * keep overlapping runs out: SyncRunning guards the finish flow and IsPrinting guards reprinting
 * the last invoice. Document.IsFiscalInvoice may be changed for one finish run and is put back in
 * its finally block.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Helpers;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Email;
using miteRen.Presentation.Client.Shared.Components.Item;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.DataSource.Extensions;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Networking;
using miteRen.Common.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Helpers;


using System.Runtime.CompilerServices;
using System.Text;
using static miteRen.Presentation.Client.Shared.Components.Register.IssueInvoiceButton;
using miteRen.Common.Models.PosDeviceConfiguration;
using Microsoft.JSInterop;
using miteRen.Common.Localization;

using Toolbelt.Blazor.HotKeys2;

using Toolbelt.Blazor.HotKeys2;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// With no item given, the last entry of Document.Items is used, and an empty document does
    /// nothing. The dialog starts at the current percent, or 0 when none is set. A null result
    /// means the dialog was dismissed, and the item is left unchanged. The value is always applied
    /// to "DiscountPercent", whatever FieldName holds.
    /// </summary>
    public override async Task ShowItemDiscountDialog(RegisterInvoiceItem item = null, string? FieldName = "DiscountPercent")
    {
        item ??= (RegisterInvoiceItem)Document.Items.LastOrDefault();
        if (item != null)
        {
            decimal? result = await PosDialogService.GetDiscountDialog(item.DiscountPercent ?? 0);
            if (result.HasValue)
            {
                await SetDiscount(item, result.Value, "DiscountPercent");
            }
        }
    }

    /// <summary>
    /// Edits a mapped copy of the item, so the original changes only through UpdateItem after the
    /// dialog is confirmed. After that the customer display is refreshed and the invoice is
    /// recalculated.
    /// </summary>
    private async Task ShowPortraitItemEditDialog(RegisterInvoiceItem item, bool isPriceEditable)
    {
        await CheckItemInventory(item);
        
        // AutoMapper's Map<T>(source) builds a new object, so edits made and then cancelled in the
        // dialog never reach the document's item.
        RegisterInvoiceItem itemToEdit = Mapper.Map<RegisterInvoiceItem>(item);

        // Identity callback passed as OnPriceSegmentChanged: it returns the item it is given,
        // unchanged.
        Func<RegisterInvoiceItem, RegisterInvoiceItem> keepEditedItem = (changedItem) =>
        {
            return changedItem;
        };

        // Reset needs an editable price and price selection turned on. The item must not come from
        // a storno, and a work-order item also needs PreventEditingWorkOrders off. Example: a
        // WorkOrder item with PreventEditingWorkOrders true gives false, so the reset button is
        // disabled.
        bool canResetPrice = isPriceEditable && CommonParameters.AllowItemPriceSelection
            && item.ConnectedDocumentType != ItemCopyDocumentType.Stornirano
            && (item.ConnectedDocumentType != ItemCopyDocumentType.WorkOrder || !CommonParameters.PreventEditingWorkOrders);


        SDialogResult result = await FlexibleDialogService.Show<ItemEditDialogContent>(parameters =>
        {
            parameters.Add("Item", itemToEdit);
            parameters.Add("MaxQuantity", MaxQuantity);
            parameters.Add("IsPriceEditable", isPriceEditable);
            parameters.Add("ItemCheck", (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded);
            parameters.Add("PreventEditingWorkOrders", CommonParameters.PreventEditingWorkOrders);
            parameters.Add("PriceSegments", CodeTableCacheService.PriceSegments);
            parameters.Add("DefaultPriceSegment", CurrentPosDevice.DefaultPriceSegment);
            parameters.Add("AllowItemPriceSelection", CommonParameters.AllowItemPriceSelection);
            parameters.Add("OnPriceSegmentChanged", keepEditedItem);
            parameters.Add("ParameterLoader", ParameterLoader);
            parameters.Add("Currency", Currency);
            parameters.Add("DisableDiscountEditing", ParameterLoader.Permissions?.ForbidDiscountOnInvoiceItem ?? false);
            // Items copied from a storno (Stornirano) open read-only.
            parameters.Add("IsReadOnly", item.ConnectedDocumentType == ItemCopyDocumentType.Stornirano);
            parameters.Add("AmountNumberOfDecimals", SummaryNumberOfDecimals);
            parameters.Add("QuantityNumberOfDecimals", ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
            parameters.Add("DiscountNumberOfDecimals", ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);

            // LegalPerson is passed only when the document has one, so the dialog receives no such
            // parameter otherwise.
            if (Document.LegalPerson != null)
            {
                parameters.Add("LegalPerson", Document.LegalPerson);
            }
        }, options =>
        {
            options.Title = GetItemEditDialogTitle(item);
            options.FinalClass = "item-edit-dialog-flexible-content";
            options.HideDefaultFooterButtons = true;
            options.BackgroundColor = "#F5F5F5";
            // PreventClose and PreventSubmit keep the dialog open after a reset. The action runs
            // ResetToDefaultPrice on the live dialog component, and when no ItemEditDialogContent
            // instance is found it does nothing.
            options.AddWhiteFooterButton(button =>
            {
                button.ButtonId =  SDialogButtonId.Custom;
                button.Text = Loc.GetItemsReset();
                button.Class = "item-edit-dialog-footer-button";
                button.Enabled = canResetPrice;
                button.PreventClose = true; 
                button.PreventSubmit = true;
                button.CustomAction = () =>
                {
                    ItemEditDialogContent? content = FlexibleDialogService.DialogContext?.ComponentInstance as ItemEditDialogContent;
                    if (content is null)
                    {
                        return Task.CompletedTask;
                    }

                    return content.ResetToDefaultPrice();
                };
            });
            options.AddConfirmButton(button =>
            {
                button.Text = CommonLoc.GetButtonsbtnConfirm();
                button.Class = "item-edit-dialog-footer-button";
            });
        });

        // Stops on cancel, on a null result, or when the returned data is not a
        // RegisterInvoiceItem.
        if (result?.HasConfirmed != true || result.Data is not RegisterInvoiceItem itemToEditAfterConfirm)
        {
            return;
        }

        await UpdateItem(itemToEditAfterConfirm, item);

        // The customer display shows the item with the highest ConsecutiveNr, together with the
        // current summary. An empty item list skips the display, because Last() would throw on it.
        if (Document.Items.Count != 0)
        {
            await DisplayService.DisplayItem(
                Document.Items.OrderBy(documentItem => documentItem.ConsecutiveNr).ToList().Last(),
                GetInvoiceSummary());
        }

        // The original item is recalculated from VAT first, and then every invoice item is
        // recalculated.
        InvoiceCalculationService.CalculateDocumentItem(item, calculateFromVAT: true,
            ParameterLoader.CompoundItemMode);
        RecalculateAllInvoiceItems();
    }

    /// <summary>
    /// Builds the title from the item name plus the first EAN code found for its ItemCode, if there
    /// is one. Example: name "Milk" with EAN "123" gives "Milk - 123" before localization. Without
    /// an EAN only the name is used.
    /// </summary>
    private string GetItemEditDialogTitle(RegisterInvoiceItem item)
    {
        EANCodeDto? eanCodeModel = CodeTableCacheService.EANCodesLookup[item.ItemCode].FirstOrDefault();
        string? eanCode = eanCodeModel?.EANCode;
        var titleBuilder = new StringBuilder(item.Name);
        if (!string.IsNullOrEmpty(eanCode))
        {
            titleBuilder.Append($" - {eanCode}");
        }

        return Loc.GetInvoicesItemName(item.ItemCode, titleBuilder);
    }

    /// <summary>
    /// Switches to the issued-invoices compound state and passes the item under the key "Item",
    /// which is what nameof(Item) yields.
    /// </summary>
    public Task GoToIssuedCompoundState(RegisterInvoiceItem Item)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { nameof(Item), Item }
        };

        return GoToState(miteRen.Core.Application.Client.Common.RegisterInvoiceState.IssuedInvoicesCompound, true, parameters);
    }

    /// <summary>
    /// Stores the item as CompoundItem before the refreshes, so the payment info, the header and
    /// the menu all see it. The register header is refreshed only if it exists.
    /// </summary>
    public async Task RefreshRegisterState(RegisterInvoiceItem Item)
    {
        CompoundItem = Item;
        await RefreshPaymentInfoAndInvoiceHeader();

        HeaderViewModel.SetMenuItemsEnabled();
        if (RegisterHeader != null)
        {
            await RegisterHeader.Refresh();
        }
        IssueInvoiceButton?.RefreshButtonText();
        GetDocumentItems();
    }

    /// <summary>
    /// Returns false in only one case: negative quantity control is off, the document is voided,
    /// and IsFullVoidOverride is false. A null Document gives true, because VoidStatus then
    /// compares as null.
    /// </summary>
    public bool CanShowConnectionDialog()
    {
        if (!ParameterLoader.NegativeQuantityControl && Document?.VoidStatus == InvoiceVoidStatus.Voided && Document.IsFullVoidOverride == false)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// True only when some item has a negative quantity and a Type other than "V", a connection
    /// type other than None is set, and neither reference invoice number is filled in. The final
    /// answer then comes from CanShowConnectionDialog. A null Document gives false.
    /// </summary>
    public bool ShouldShowConnectionDialogForNegativeQuantity()
    {
        if (Document?.Items.Any(f => f.Quantity < 0 && f.Type != "V") == true)
        {
            if (Document.VoidConnectionType != VoidConnectionType.None && string.IsNullOrEmpty(Document.RefInvoiceNumber) && string.IsNullOrEmpty(Document.RefSalesBookInvoiceNumber))
            {
                return CanShowConnectionDialog();
            }
        }

        return false;
    }

    public async Task<bool> FinishInvoiceAndPrint(Dictionary<PaymentMethodDto, InvoicePaymentDto> payments, string selectedPrinter = "", Func<Task>? stateChanged = null)
    {
        await using AsyncServiceScope serviceScope = ServiceScopeFactory.CreateAsyncScope();
        IFileManagerService fileManagerService = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<IFileManagerService>(serviceScope.ServiceProvider);
        IBluetoothPermissionsService bluetoothPermissionsService = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<IBluetoothPermissionsService>(serviceScope.ServiceProvider);


        // Returns false at once while another finish run holds SyncRunning.
        if (SyncRunning)
        {
            return false;
        }

        SyncRunning = true;
        // The fiscal flag may be overwritten below for this run only. The finally block restores
        // this saved value.
        bool previousOption = Document.IsFiscalInvoice;
        // When invoice type selection is allowed and a customer VAT number is present, the user is
        // asked, and dismissing the box counts as "no". Otherwise a VAT number with VAT liability
        // Yes forces a fiscal invoice. In every other case the flag is left as it is.
        if ((ParameterLoader.CommonParameters?.AllowInvoiceTypeSelection ?? false)
            && !string.IsNullOrEmpty(Document.CustomerVAT))
        {
            // The question text depends on the country: Slovenia gets its own wording, and every
            // other country gets the Croatian one.
            string question = Country == Country.Slovenia
                ? Loc.GetInvoicesInvoiceIssueFiscalSlovenia()
                : Loc.GetInvoicesInvoiceIssueFiscalCroatia();
            Document.IsFiscalInvoice = await DialogService.ShowYesNoMessageBox(CommonLoc.GetActionCaptionConfirm(), question) ?? false;
        }
        else if (!string.IsNullOrEmpty(Document.CustomerVAT) && Document.CustomerVATLiability == VATLiability.Yes)
        {
            Document.IsFiscalInvoice = true;
        }

        // The issuing work runs through Task.Run. The result is true only after output and the new
        // document are done, and false if confirmation returns no invoice.
        return await Task.Run(async () =>
        {
            try
            {
                SyncRunning = true;

                // The invoice is issued with the payment rows (ConfirmCurrentInvoice), then
                // fiscalized and queued for sync, as the void flow does. An invoice that was not
                // confirmed is neither fiscalized nor printed.
                InvoiceDto? invoice = await ConfirmCurrentInvoice();
                if (invoice == null)
                {
                    return false;
                }

                await ProcessVouchers();
                // The EOR and ZOI codes are copied onto the invoice only when UpdateEOR reports
                // success. The e-mailed or printed invoice carries fiscal codes only when they
                // were stored.
                var fiscalResult = await FiscalService.FiscalizeInvoice(invoice, FailFiscalization);
                if (fiscalResult != null && await UpdateEOR(invoice.Id, fiscalResult.EOR, fiscalResult.ZOI))
                {
                    invoice.EOR = fiscalResult.EOR;
                    invoice.ZOI = fiscalResult.ZOI;
                }

                SendInvoiceToServer();
                // The optional callback runs after the invoice is sent, and a null callback is
                // replaced by a completed task.
                await (stateChanged?.Invoke() ?? Task.CompletedTask);

                // SyncRunning is cleared before the output step and cleared again in the finally
                // block.
                SyncRunning = false;

                // E-mail replaces printing when the register's output type is Email. Any other
                // case goes to the print branch.
                bool shouldSendEmailAutomatically = DefaultInvoiceOutput == InvoiceOutputType.Email;
                
                if (shouldSendEmailAutomatically)
                {
                    // When the e-mail is not sent, an error box is shown, but the flow still goes
                    // on to sync and to a new document.
                    var emailSent = await TrySendIssuedInvoiceByEmail(invoice);
                    
                    if (!emailSent)
                    {
                        await DialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetEmailErrorSending());
                    }
                }
                else
                {
                    // Printing needs a print container; without one, nothing is printed.
                    if (PrintContainer != null)
                    {
                        // Printing is logged with the output type. The print call passes no
                        // completion or failure callbacks.
                        Logger.AddToLog("Print", $"Printing invoice - OutputType: {DefaultInvoiceOutput}");
                        await PrintContainer.Print(invoice, null, null, selectedPrinter);
                    }
                }

                // Invoices are synced after output, whether the output was an e-mail or a print.
                SyncInvoices();

                // The finished invoice is shown as the last one, and a new document starts. The
                // invoice is issued, so its connected documents are not offered for discarding.
                SetLastPrintedInvoice(invoice, payments);
                // The finished invoice becomes the last printed one, with its payments, before a
                // new document is initialized.
                await InitializeNewDocument(true, checkConnectedDocuments: false);

                return true;
            }
            finally
            {
                // The cleanup restores the fiscal flag, clears SyncRunning, and waits 100 ms
                // before refreshing the issue button text. Any exception here is swallowed, so
                // cleanup never replaces the method's own result or exception.
                try
                {
                    Document.IsFiscalInvoice = previousOption;
                    this.SyncRunning = false;
                    await Task.Delay(100);
                    if (IssueInvoiceButton is IssueInvoiceButton issueButton)
                    {
                        issueButton.RefreshButtonText();
                    }

                }
                catch
                {
                }
            }
        });
    }
    
    /// <summary>
    /// The default output is returned directly unless it is Ask. In that case a selection dialog
    /// opens, with e-mail offered only when an e-mail account is set. A cancelled dialog, or data
    /// that is not an InvoiceOutputType, yields None.
    /// </summary>
    private async Task<InvoiceOutputType> SelectInvoiceOutput()
    {
        if (DefaultInvoiceOutput != InvoiceOutputType.Ask)
        {
            return DefaultInvoiceOutput;
        }

        SDialogResult? result = await DialogProxyService.Show<InvoiceOutputSelectionDialogContent>(
            Loc.GetInvoicesPrintOutputSelectionTitle(),
            parameters =>
            {
                parameters.Add("EmailAvailable", EmailService.HasEmailSet());
            },
            options =>
            {
                options.HideDefaultFooterButtons = true;
                options.MinWidth = "480px";
                options.MaxWidth = "520px";
            });

        return result is { HasConfirmed: true, Data: InvoiceOutputType selectedOutput }
            ? selectedOutput
            : InvoiceOutputType.None;
    }

    /// <summary>
    /// Returns false when no e-mail account is set, when the dialog is cancelled, or when it
    /// returns no EmailModel. Portrait and landscape layouts use different dialog components but
    /// receive the same three parameters.
    /// </summary>
    private async Task<bool> TrySendIssuedInvoiceByEmail(InvoiceDto invoice)
    {
        if (!EmailService.HasEmailSet())
        {
            return false;
        }

        try
        {
            SDialogResult? result;
            if (ScreenLayoutService.Mode == ScreenMode.Portrait)
            {
                result = await DialogProxyService.Show<EmailDialogContentPortrait>(Loc.GetEmailSendEmail(), parameters =>
                {
                    parameters.Add("Invoice", invoice);
                    parameters.Add("A4", false);
                    parameters.Add("Country", Country);
                }, options =>
                {
                    options.FinalClass = "email-dialog-portrait-content";
                    options.AddConfirmCancelButton(confirm =>
                    {
                        confirm.Class = "email-dialog-portrait-button";
                    }, cancel =>
                    {
                        cancel.Class = "email-dialog-portrait-button";
                    });
                });
            }
            else
            {
                result = await DialogProxyService.Show<EmailDialogContent>(Loc.GetEmailSendEmail(), parameters =>
                {
                    parameters.Add("Invoice", invoice);
                    parameters.Add("A4", false);
                    parameters.Add("Country", Country);
                }, options =>
                {
                    options.AddConfirmCancelButton();
                    options.MinWidth = "750px";
                    options.MaxWidth = "750px";
                    options.MinHeight = "565px";
                });
            }

            if (result?.HasConfirmed != true || result.Data is not EmailModel emailModel)
            {
                return false;
            }

            // The EmailService is resolved from a new async scope, and that scope is disposed once
            // sending completes.
            await using (AsyncServiceScope serviceScope = ServiceScopeFactory.CreateAsyncScope())
            {

                miteRen.Presentation.Client.Services.EmailService? emailService = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<miteRen.Presentation.Client.Services.EmailService>(serviceScope.ServiceProvider);
           
                // The callback asks the user to continue after OAuth authentication. A dismissed
                // box counts as false.
                return await emailService.SendEmail(emailModel, async () =>
                {
                    return await DialogProxyService.ShowMessageBox(
                        Loc.GetEmailAuthentication(),
                        Loc.GetEmailAfterOAuth(),
                        CommonLoc.GetButtonsbtnContinue(),
                        null,
                        CommonLoc.GetButtonsbtnCancel()) ?? false;
                });
            }
        }
        catch (Exception ex)
        {
            // Any exception from the dialogs or from sending is logged, and the method reports
            // false.
            Logger.AddToLog("Email", ex.Message, LogType.Error);
            return false;
        }
    }
      /// <summary>
      /// Does nothing when there is no last finished invoice, no print container, or a copy already
      /// printing. IsPrinting is set before any await, which blocks a second call until the finally
      /// block clears it.
      /// </summary>
      public async Task PrintLastFinishedInvoiceCopy()
        {
            RegisterInvoice? invoice = LastFinishedDocument;
            if (invoice is null || PrintContainer is null || IsPrinting)
            {
                return;
            }

            IsPrinting = true;
            try
            {
                string printingReason = string.Empty;
                // When a copy reason is required, a cancelled dialog or an empty reason ends the
                // method without printing. Otherwise the reason stays an empty string.
                if (ParameterLoader.AskPrintCopyReason)
                {
                    SDialogResult result = await DialogProxyService.Show<DocumentCopy>(
                        Loc.GetInvoicesPrintTitle(),
                        options =>
                        {
                            options.AddCancelButton();
                            
                            string confirmText = Loc.GetInvoicesPrintCopy();
                            // The F9 shortcut hint is added to the button text only outside
                            // mobile.
                            if(!MobileHelper.IsMobile)
                                confirmText += " (F9)";
                            
                            options.AddConfirmButton(button =>
                            {
                                button.Text = confirmText;
                            });
                            options.MinWidth = "650px";
                            options.EnterConfirms = true;
                        });
            
                    if (result?.HasConfirmed != true || result.Data is not string reason || string.IsNullOrEmpty(reason))
                    {
                        return;
                    }

                    printingReason = reason;
                }

                // Invoices are synced after a successful print, and a failed print shows an error
                // box.
                await PrintContainer.Print(invoice,
                    onPrintingFinished: () => { SyncInvoices(); return Task.CompletedTask; },
                    onPrintingFailed: () => DialogProxyService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage()),
                    printReason: printingReason
                    );
            }
            catch (Exception e)
            {
                // Exceptions are logged and shown to the user, and IsPrinting is still reset in
                // finally.
                this.Logger.AddToLog("Print", e.Message, LogType.Error);
                await DialogProxyService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage());
            }
            finally
            {
                IsPrinting = false;
            }
        }
        /// <summary>
        /// Shows a loader while invoice recalculation finishes. The loader is closed in finally,
        /// even if the wait throws.
        /// </summary>
        public async Task WaitForRecalculationBeforePaymentState()
        {
            // Early return if no calculation is running - avoids unnecessary dialog
            if (!InvoiceRecalculationService.IsRunning)
            {
                return;
            }

                ISDialogReference dialog = DialogService.ShowLoader();

                try
                {
                    await InvoiceRecalculationService.WaitForIdleAsync();
                }
                finally
                {
                    dialog.Close();
                }
            }

        /// <summary>
        /// forceShow bypasses the CanShowConnectionDialog check. Dismissing the type selection
        /// returns false. Each connection type goes to its own dialog, whose result is returned,
        /// and any other value gives false.
        /// </summary>
        public async Task<bool> ShowConnectionDialog(bool forceShow = false, bool showNoneOption = true)
        {
            // Check if we should show the dialog
            if (!CanShowConnectionDialog() && !forceShow)
            {
                return false;
            }

            var selectedConnectionType = await ShowDialogForVoidPosItemSelect(showNoneOption);
            
            if (!selectedConnectionType.HasValue)
            {
                return false;
            }

            switch (selectedConnectionType.Value)
            {
                case VoidConnectionType.Backend:
                    return await ShowBackendConnectionDialog();
                
                case VoidConnectionType.SalesBook:
                    return await ShowSalesBookConnectionDialog();
                
                case VoidConnectionType.None:
                    return await ShowNoConnectionDialog();
            }

            return false;
        }
}
