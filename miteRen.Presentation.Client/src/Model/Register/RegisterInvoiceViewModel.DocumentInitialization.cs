/*
 * Manages which invoice document the register is working on, either by reopening a stored draft or
 * by building a new one. OnInitializeDocument picks the path and hands off to
 * InitializeFromDraftDocument or InitializeNewDocument. Both paths refresh payment info and the
 * header, may move the register state through ExecuteInvoiceInitialized, reload POS parameters and
 * reset or restore the small-adjustment flags. ReloadParameters and LoadPosParameters read
 * settings scoped to the business premise and electronic device IDs of CurrentPosDevice, and
 * InitializeNewDocument refuses to run without those IDs. GetSubItems expands compound items into
 * calculated component lines.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Enums;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Core.Application.Client.Common;
using MediatR;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Localization;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;


namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel :
        RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        #region Draft Methods

        /// <summary>
        /// Handles the initialization of a document.
        /// </summary>
        /// <param name="emptyDraft">A boolean indicating whether the document is an empty draft. Defaults to <see langword="false"/>.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public override async Task OnInitializeDocument(bool emptyDraft = false)
        {
            // With emptyDraft, a blocked current document is left in place. Without it, a current
            // document that is already empty is kept. In both cases the method returns without
            // loading or creating anything.
            if (emptyDraft)
            {
                if (Document is not null && Document.DocumentStatus is DocumentStatus.Blocked)
                    return;
            }
            else if (Document?.IsEmpty == true)
                return;
            // If any drafts exist they are reused before anything new is created. A brand-new
            // document is made only when the list is empty or, in emptyDraft mode, when no draft
            // could be chosen.
            var drafts = await GetDraftDocuments().ConfigureAwait(false);
            if (drafts.Count > 0)
            {
                if (emptyDraft)
                {
                    // Prefers a draft with no items and no customer, and otherwise falls back to
                    // the first draft in the list.
                    var emptyInvoice = drafts.FirstOrDefault(f => f.Items.Count == 0 && string.IsNullOrEmpty(f.CustomerId))
                        ?? drafts.FirstOrDefault();
                    // The draft is opened with lastDraft false and changeState true.
                    if (emptyInvoice is not null)
                        await InitializeFromDraftDocument(emptyInvoice.Id, false, true).ConfigureAwait(false);
                    else
                    {
                        // On mobile a new document is created only while the draft count is below
                        // MaxDrafts; on other platforms one is always created.
                        if (!MobileHelper.IsMobile || drafts.Count < MaxDrafts)
                            await InitializeNewDocument(true).ConfigureAwait(false);
                    }
                }
                else
                    await InitializeFromDraftDocument(drafts.First().Id).ConfigureAwait(false);
            }
            else
            {
                // With no stored drafts, a new document is created and the current draft is
                // deleted if it has no items.
                await InitializeNewDocument(true).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Reloads the list of parameters for the register invoice.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public override async Task ReloadParameters()
        {
            // General parameters load before POS parameters. Each of the four lookups that follow
            // is scoped to the current device's business premise and electronic device IDs, so
            // CurrentPosDevice must be set before this runs.
            await LoadParameters();
            await LoadPosParameters();

            var logoutAfterIssuingParam = await ParameterService.GetParameterAsync(new GetParameterQuery
            {
                Name = ParameterName.LogoutAfterIssuing,
                BusinessPremiseId = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID
            });
            LogoutAfterIssuingParameter = logoutAfterIssuingParam;

            var defaultInvoiceOutputParam = await ParameterService.GetParameterAsync(new GetParameterQuery
            {
                Name = ParameterName.DefaultInvoiceOutput,
                BusinessPremiseId = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID
            });
            DefaultInvoiceOutputParameter = defaultInvoiceOutputParam;

            ParameterDto? promptForItemSelectionDetailsParam = await ParameterService.GetParameterAsync(new GetParameterQuery
            {
                Name = ParameterName.PromptForItemSelectionDetails,
                BusinessPremiseId = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID
            });
            // This is true only when the parameter exists and its Value parses as the boolean
            // true; bool.TryParse ignores case. A missing parameter, an unparsable value or
            // "false" all give false.
            PromptForItemSelectionDetails = promptForItemSelectionDetailsParam is not null &&
                bool.TryParse(promptForItemSelectionDetailsParam.Value, out bool promptForItemSelectionDetails) && promptForItemSelectionDetails;

            var loginFocusModeParam = await ParameterService.GetParameterAsync(new GetParameterQuery()
            {
                Name = ParameterName.LoginFocusMode,
                BusinessPremiseId = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID
            });
            LoginFocusModeParameter = loginFocusModeParam;
        }

        /// <summary>
        /// Returns null when the item is not in ItemsInventoryMap, so callers can tell an unknown
        /// item apart from a stored amount of zero.
        /// </summary>
        public decimal? GetItemInventory(string itemId)
        {
            if (ItemsInventoryMap.TryGetValue(itemId, out var amount))
                return amount;
            return null;
        }
        public async Task LoadPosParameters()
        {
            // The setting is read as text and cast to the enum only when it parses as an integer.
            // Otherwise SmallAdjustmentMode keeps its previous value. The cast does not check that
            // the number is a defined enum member.
            if (int.TryParse(await PosParameterService.GetParameter("InvoiceSmallAdjustmentSetting").ConfigureAwait(false), out int smallAdjSetting))
                SmallAdjustmentMode = (InvoiceSmallAdjustmentMode)smallAdjSetting;
            var posHardwareQuery = new GetHardwareListQuery { DeviceType = PosDeviceType.POSDisplay };
            // Only hardware of type POSDisplay is requested.
            var posHardwares = await Mediator.Send(posHardwareQuery).ConfigureAwait(false);
            // The first returned device initializes DisplayService, and only when the service is
            // not yet initialized, so repeated calls leave an existing display alone.
            if (posHardwares.Succeeded && posHardwares.Data is not null && posHardwares.Data.Any())
            {
                var cashDrawer = posHardwares.Data.FirstOrDefault();
                if (cashDrawer is not null && !DisplayService.IsInitialized)
                    DisplayService.InitializeDisplay(cashDrawer);
            }
        }
        /// <summary>
        /// Retrieves the list of sub-items associated with the specified item.
        /// </summary>
        /// <param name="item">The item for which to retrieve sub-items.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains a list of sub-items.
        /// </returns>
        public async Task<List<InvoiceItemDto>> GetSubItems(RegisterInvoiceItem item)
        {
            var resultSubItems = new List<InvoiceItemDto>();
            // Sub-items are fetched only for items of type "N"; any other type returns an empty
            // list.
            if (item.Type.Equals("N"))
            {
                try
                {
                    var result = await Mediator.Send(new GetInvoiceComponentItemsQuery() { Item = item });
                    if (result != null && result.Data is not null)
                    {
                        // Components are numbered from 1 in the order the stream yields them; for
                        // example, three components get ConsecutiveNr 1, 2 and 3.
                        int consecutiveNumber = 1;
                        await foreach (var subItem in result.Data)
                        {
                            // Each component is calculated from VAT under the current compound
                            // item mode before it is numbered.
                            InvoiceCalculationService.CalculateDocumentItem(subItem, calculateFromVAT: true, ParameterLoader.CompoundItemMode);
                            subItem.ConsecutiveNr = consecutiveNumber++;
                            // In Standard mode every price, value and VAT field is zeroed after
                            // calculation, so the returned components carry no amounts.
                            if (ParameterLoader.CompoundItemMode == CompoundItemMode.Standard)
                            {
                                subItem.BasePrice = 0;
                                subItem.BasePriceWithoutVAT = 0;
                                subItem.BaseValue = 0;
                                subItem.BaseValueWithoutVAT = 0;
                                subItem.ItemPrice = 0;
                                subItem.Price = 0;
                                subItem.PriceWithoutVAT = 0;
                                subItem.VATAmount = 0;
                                subItem.VATBase = 0;
                                subItem.Value = 0;
                                subItem.ValueWithoutVAT = 0;
                            }
                            resultSubItems.Add(subItem);
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // On an InvalidOperationException the error is shown and the components
                    // collected so far are still returned, so the list may be partial.
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), ex.Message, "OK");
                }
            }

            return resultSubItems;
        }

        /// <summary>
        /// GoToState is called only when the register is not in EMPTY, INVOICE_COMPLETE or
        /// LOGGING_OUT. For example, a call with INVOICE_COMPLETE while the register is EMPTY
        /// changes nothing. The items-changed event is raised in every case.
        /// </summary>
        private async Task ExecuteInvoiceInitialized(RegisterInvoiceState State = RegisterInvoiceState.EMPTY, bool changeState = true)
        {
            if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.EMPTY &&
                RegisterStateViewModel.RegisterState != RegisterInvoiceState.INVOICE_COMPLETE &&
                RegisterStateViewModel.RegisterState != RegisterInvoiceState.LOGGING_OUT)
                await GoToState(State).ConfigureAwait(false);
            RaiseOnDocumentItemsChangedEvent();
        }
        public override async Task<bool> InitializeNewDocument(bool deleteExistingDraft = true, string? draftName = null, bool changeState = true, bool afterDelete = false, bool checkConnectedDocuments = true)
        {
            // On mobile, creation stops with an error and returns false when the draft count
            // exceeds MaxDrafts; a null draft list counts as zero. For example, with MaxDrafts 5,
            // six drafts block creation and five do not.
            if (MobileHelper.IsMobile && (RegisterDraftDocuments?.GetDraftCount() ?? 0) > MaxDrafts)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                    Loc.GetInvoicesMaxDrafts(MaxDrafts),
                    "OK");
                return false;
            }

            // When the current, uncompleted document has connected documents, the user must
            // confirm. Yes discards that draft and continues. Any other answer abandons the new
            // document, shows the menu in portrait mode and returns false.
            if (checkConnectedDocuments && Document.ConnectedDocuments.Count != 0 && Document.DocumentStatus != DocumentStatus.Completed && Document.DocumentStatus is not DocumentStatus.Completed)
            {
                bool? res = await DialogProxyService.ShowYesNoMessageBox(Loc.GetInvoicesConnectedDocumentNewInvoice(), new MarkupString(Loc.GetInvoicesConnectedDocumentNewInvoiceMessage(Document.GetFURSNumber(Country))));
                if (res == true)
                {
                    await DiscardDraftDocument(Document.Id).ConfigureAwait(false);
                }
                else
                {
                    if (ScreenLayoutService.Mode == ScreenMode.Portrait)
                        await GoToState(RegisterPortraitState.MENU, true);
                    return false;
                }

            }

            // Both device IDs are checked before any draft is deleted or created, so a missing ID
            // throws with nothing changed.
            if (string.IsNullOrEmpty(CurrentPosDevice.BusinessPremiseID) || string.IsNullOrEmpty(CurrentPosDevice.ElectronicDeviceID))
            {
                throw new UserFriendlyException("Business premise or electronic device ID not found!", "Business premise or electronic device ID not found!");
            }

            // When afterDelete is true, the step that deletes or renames the current draft is
            // skipped.
            if (!afterDelete)
            {
                try
                {
                    // DeleteExistingDraftInvoice returns true only when it discarded an item-less
                    // draft. A kept draft that already has a name gets its name replaced with
                    // draftName, which may be null.
                    var res = await DeleteExistingDraftInvoice(deleteExistingDraft).ConfigureAwait(false);
                    if (!res && !string.IsNullOrEmpty(Document.DraftName))
                    {
                        UpdateInvoiceDraftNameCommand updateDraft = new()
                        {
                            Id = Document.Id,
                            DraftName = draftName
                        };
                        await Mediator.Send(updateDraft).ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                    //draft invoice ne obstaja in vrze error -> ignore it, it might have been fiscalized in the meantime
                }
            }

            var getEmptyDraftInvoicesQuery = new GetEmptyDraftInvoicesQuery()
            {
                BusinessPremiseID = CurrentPosDevice.BusinessPremiseID,
                ElectronicDeviceID = CurrentPosDevice.ElectronicDeviceID
            };

            // An existing empty draft for this premise and device is reused by mapping the first
            // one returned. Only when none exists is a new invoice built with a fresh ID and its
            // header initialized.
            var emptyInvoices = await Mediator.Send(getEmptyDraftInvoicesQuery).ConfigureAwait(false);
            if (emptyInvoices.Count > 0)
            {
                Document = Mapper.Map<RegisterInvoice>(emptyInvoices.FirstOrDefault());
            }
            else
            {
                // If no warehouse is found, WarehouseId becomes an empty string. RegisterCode
                // joins the two IDs, so premise "P1" and device "D2" give "P1-D2".
                var warehouseQuery = new GetWarehouseQuery()
                {
                    BusinessPremiseId = CurrentPosDevice.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceID = CurrentPosDevice.ElectronicDeviceID ?? string.Empty
                };
                var warehouse = await Mediator.Send(warehouseQuery);
                var regInvoice = new RegisterInvoice()
                {
                    Id = GuidHelper.GetUUID(),
                    SynchronizationStatus = SynchronizationStatus.FullSync,
                    WarehouseId = warehouse?.Code ?? string.Empty,
                    BusinessPremiseId = CurrentPosDevice.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceId = CurrentPosDevice.ElectronicDeviceID ?? string.Empty,
                    RegisterCode = $"{CurrentPosDevice.BusinessPremiseID}-{CurrentPosDevice.ElectronicDeviceID}"
                };
                Document = regInvoice;

                await InitializeNewInvoiceHeader(Document);
            }
            //ukaz nove prazne fakture
            PendingReturnItemsChange = null;
            // The new-invoice command is started here but awaited only at the end. The event,
            // header refresh, state change and display reset all run while it is still in flight.
            var command = new NewInvoiceCommand
            {
                Invoice = Document
            };
            var newInvoiceTask = Mediator.Send(command);

            // Subscribers are notified before the command has finished, so the document may not be
            // stored yet when they run.
            OnNewDocumentInitialized?.Invoke(this, new EventArgs());

            InvoicePaymentLocked = false;
            await RefreshPaymentInfoAndInvoiceHeader();
            // The new header's menu flags (the New button among them) are set as RefreshRegisterState
            // sets them after its header refresh.
            HeaderViewModel.SetMenuItemsEnabled();
            // LogoutAfterIssuing picks LOGGING_OUT as the target and otherwise INVOICE_COMPLETE.
            // ExecuteInvoiceInitialized may still ignore the target depending on the current
            // state.
            if (changeState)
            {
                if (LogoutAfterIssuing)
                {
                    await ExecuteInvoiceInitialized(RegisterInvoiceState.LOGGING_OUT, true);
                }
                else
                {
                    await ExecuteInvoiceInitialized(RegisterInvoiceState.INVOICE_COMPLETE, true);
                }
            }

            // POS parameters are reloaded and all three small-adjustment flags are cleared for the
            // new document.
            await LoadPosParameters();
            SmallAdjustmentApplied = false;
            SmallAdjustmentPrompted = false;
            SmallAdjustmentViable = false;
            if (RegisterHeader != null)
                RegisterHeader?.Refresh();
            await DisplayService.ShowDefaultView();

            // A null or failed command result throws only after the UI has already switched to the
            // new document. When Data is true, the document is written back through
            // UpdateExistingDraftDocument.
            var result = await newInvoiceTask;
            if (result is null || !result.Succeeded)
                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotCreateInvoice());
            else if (result.Data)
            {
                await UpdateExistingDraftDocument(Document).ConfigureAwait(false);
            }
            return true;
        }

        /// <summary>
        /// The current draft is discarded only when deletion is requested, a document exists and it
        /// has no items. The drafts list in ItemsContainer is then refreshed if there is one, and
        /// only this path returns true.
        /// </summary>
        private async Task<bool> DeleteExistingDraftInvoice(bool deleteExistingDraft, bool changeState = true)
        {
            if (deleteExistingDraft && Document is not null && !Document.Items.Any())
            {
                await DiscardDraftDocument(Document.Id, changeState);
                if (ItemsContainer != null)
                    await ItemsContainer.RefreshDrafts();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The stored item is mapped to the register item type; with no items, LastOrDefault or
        /// FirstOrDefault passes null to the mapper.
        /// </summary>
        public override RegisterInvoiceItem GetLastDocumentItem() => Mapper.Map<RegisterInvoiceItem>(Document.Items.LastOrDefault());
        public override RegisterInvoiceItem GetFirstDocumentItem() => Mapper.Map<RegisterInvoiceItem>(Document.Items.FirstOrDefault());
        /// <summary>
        /// A null result, a failed result and missing data all return null, so callers see every
        /// case as no draft found.
        /// </summary>
        public async Task<RegisterInvoice?> GetDraftDocument(string? invoiceId, bool lastDraft = false, bool emptyDraft = false)
        {
            GetDraftInvoiceQuery query = new()
            {
                Id = invoiceId,
                LastDraft = lastDraft,
                EmptyDraft = emptyDraft
            };
            var result = await Mediator.Send(query);
            if (result is null || !result.Succeeded || result.Data is null)
                return null;
            return Mapper.Map<RegisterInvoice>(result.Data);
        }
        /// <summary>
        /// Initializes the register from a draft invoice document.
        /// </summary>
        /// <param name="invoiceId">The ID of the draft invoice document. Defaults to an empty string.</param>
        /// <param name="lastDraft">Indicates whether the draft invoice document is the last one in the sequence. Defaults to false.</param>
        /// <param name="changeState">Indicates whether the state of the register should be changed. Defaults to true.</param>
        /// <param name="clearLastIssued">Indicates whether to clear the last printed invoice after initializing the register. Defaults to false.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a boolean value indicating whether the initialization was successful.</returns>
        public override async Task<bool> InitializeFromDraftDocument(string invoiceId = "", bool lastDraft = false, bool changeState = true, bool clearLastIssued = false, bool emptyDraft = false)
        {
            // The draft query starts first, and RefreshUnfiscalizedInvoicesAsync is called without
            // being awaited so both can proceed together.
            var invoiceTask = GetDraftDocument(invoiceId, lastDraft, emptyDraft);
            RefreshUnfiscalizedInvoicesAsync();
            var invoice = await invoiceTask;
            if (invoice is not null)
            {
                // The document has to be in place before the payment info and header are refreshed
                // from it and the register moves to the EMPTY state.
                InitializeFromDto(invoice, false);
                await RefreshPaymentInfoAndInvoiceHeader();
                await ExecuteInvoiceInitialized(RegisterInvoiceState.EMPTY, changeState);
                if (clearLastIssued)
                {
                    await ClearLastPrintedInvoice();
                }
                // When present, the partner search is set to the restored document's legal person.
                if (LegalPersonSearch is not null)
                    LegalPersonSearch.SetPartner(Mapper.Map<LegalPersonSearchDto>(Document.LegalPerson), false, false);
                await LoadPosParameters();
                // If small adjustment is enabled and any item already has a
                // SmallAdjustmentVATRateId, the draft is treated as adjusted and the adjustment is
                // refreshed. SmallAdjustmentNew is set when an item of type "A" or "S" with VAT
                // rate "S" still lacks that rate.
                if (SmallAdjustmentMode != InvoiceSmallAdjustmentMode.Disabled &&
                    Document.Items.Any(w => !String.IsNullOrEmpty(w.SmallAdjustmentVATRateId)))
                {
                    SmallAdjustmentApplied = true;
                    SmallAdjustmentPrompted = true;
                    await RefreshSmallAdjustment(Document, SmallAdjustmentMode);
                    if (Document.Items.Any(w => String.IsNullOrEmpty(w.SmallAdjustmentVATRateId) && (w.Type == "A" || w.Type == "S") && w.VATRateId == "S"))
                        SmallAdjustmentNew = true;
                    else
                        SmallAdjustmentNew = false;
                }
                else
                {
                    SmallAdjustmentApplied = false;
                    SmallAdjustmentPrompted = false;
                    SmallAdjustmentNew = false;
                }

                // All items are recalculated last, so totals reflect the restored adjustment
                // state. When no draft is found the method returns false and leaves Document
                // untouched.
                HeaderViewModel.IsAdvanceDocument = IsAdvanceInvoice;
                InvoicePaymentLocked = false;
                RecalculateAllInvoiceItems();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Any menu item other than Logout clears the last printed invoice while its panel is
        /// shown. A null item does nothing.
        /// </summary>
        public async Task ProcessAfterMenuClicked(RegisterMenuItem menuItem)
        {
            if (menuItem is not null &&
                menuItem.Id != miteRen.Presentation.Client.Services.RegisterMenuService.Logout &&
                ShowLastFinishedDocumentPanel) //ce klicemo drug gumb (ce je prikazan zadnji racun je ta po default treh strankah) pocisti zadnji rcun
                await ClearLastPrintedInvoice();
        }

        #endregion

    }
}
