/*
 * Handles register actions on an invoice draft held in Document: selling gift vouchers, redeeming
 * vouchers as negative-price lines, copying items from other documents, and linking a return to an
 * earlier invoice. Each request opens a dialog through PosDialogService, FlexibleDialogService or
 * DialogService, then applies the confirmed result to Document. The voucher and copy requests save
 * the draft with UpdateDraftDocument. The return request instead goes through UpdateVoidRef and
 * then either records a return reason or calls FinishInvoice. PendingReturnItemsChange carries a
 * cashier change from the dialog into the steps that follow, and it is reset whenever one of those
 * steps fails.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// Opens the voucher sale dialog and builds a fresh ItemDto from the fields of the given item,
    /// so the caller's object is not handed to the dialog. Items excludes the line with the item's
    /// Id. When item is null, item?.Id is null, so lines whose Id is null are left out instead.
    /// </summary>
    public override async Task AddSelectedVoucherRequest(ItemDto item)
    {
        var dialogViewModel = new DocumentVoucherAddModel<InvoiceItemDto>
        {
            Item = item is null
                ? new ItemDto()
                : new ItemDto
                {
                    Id = item.Id,
                    VoucherType = item.VoucherType,
                    Group = item.Group,
                    Price = item.Price,
                    Name = item.Name,
                    Name2 = item.Name2,
                    MeasurementUnit = item.MeasurementUnit,
                    VATRateId = item.VATRateId
                },
            Items = Document.Items.Where(w => w.Id != item?.Id).ToList()
        };

        // The callback adds the selected vouchers to the document. The draft is saved after the
        // dialog call returns.
        await PosDialogService.GetAddVoucherDialog<InvoiceItemDto>(dialogViewModel,  false, EventCallback.Factory.Create<List<ItemDto>>(this, async vouchers =>
        {
            // Holds the number of vouchers selected. It is applied to every voucher's price: with
            // 3 vouchers at 20, each added line gets price 60.
            var userData = vouchers.Count;

            foreach (var voucher in vouchers)
            {
                // A voucher counts as already used when a line has the same item code and an equal
                // serial number. A line with a null serial number never matches.
                if (Document.Items.Any(f => f.ItemCode.Equals(voucher.Id) && (f.SerialNumber?.Equals(voucher.SerialNumber) ?? false)))
                {
                    await DialogService.ShowMessageBox(Loc.GetDialogsAddVoucherUseErrorTitle(), Loc.GetDialogsAddVoucherSerialUsed(), "OK", null, null, null, null, null, null, (opt) => opt.EnterConfirms = true);
                    // Leaves the whole callback, so vouchers earlier in the list stay added and
                    // later ones are skipped.
                    return;
                }
                // INFO currently voucher device doesnt handle multiple vouchers properly so we multiply price by amount so we would have right price
                    voucher.Price = voucher.Price * userData;

                await AddInvoiceItem(voucher);
            }
        }), false);
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }

    /// <summary>
    /// Lets the user pick a source document and copies its items into the invoice. Portrait mode
    /// uses a three-step flexible dialog; other modes use a single dialog that also accepts a
    /// double-click.
    /// </summary>
    public async Task CopyItemsRequest()
    {
        // Moves portrait navigation to ConfirmPrintPaymentState before the dialog opens, unless it
        // is already there.
        if (ScreenLayoutService.Mode == ScreenMode.Portrait && RegisterStateViewModel.RegisterPortraitState != RegisterPortraitState.ConfirmPrintPaymentState)
        {
            await GoToState(RegisterPortraitState.ConfirmPrintPaymentState);
        }

        if (ScreenLayoutService.Mode == ScreenMode.Portrait)
        {
            // A null dictionary becomes empty, so the list below ends up empty and the method
            // returns early.
            var localizedDocumentTypes = EnumLoc.GetLocalizedEnum<ItemCopyDocumentType>()
                ?? new Dictionary<ItemCopyDocumentType, string>();

            // Keeps only the source types enabled by their CommonParameters flag. Any other enum
            // value is dropped by the default arm. The rest are ordered by enum value.
            var documentTypes = localizedDocumentTypes
                .Where(item => item.Key switch
                {
                    ItemCopyDocumentType.ProformaInvoice => CommonParameters.CopyFromProformaInvoice,
                    ItemCopyDocumentType.CustomerOrder => CommonParameters.CopyFromCustomerOrder,
                    ItemCopyDocumentType.DeliveryNote => CommonParameters.CopyFromDeliveryNote,
                    ItemCopyDocumentType.WorkOrder => CommonParameters.CopyFromWorkOrder,
                    ItemCopyDocumentType.ConsignmentNote => CommonParameters.CopyFromConsigmentNote,
                    _ => false
                })
                .OrderBy(item => item.Key)
                .Select(item => new ItemCopyDocumentTypeDto
                {
                    DocumentType = item.Key,
                    Name = item.Value
                })
                .ToList();

            // Returns before any dialog. This also skips the draft save and the portrait refresh
            // at the end of the method.
            if (documentTypes.Count == 0)
            {
                return;
            }

            // Steps are added in order and all share the same title. Only the third step gets a
            // confirm button; the first two hide the default footer buttons.
            var dialogState = new SDialogUIState(CommonLoc);
            dialogState.AddStep(options =>
            {
                options.Title = Loc.GetInvoicesInvoiceItemCopyDocumentTitle();
                options.HideDefaultFooterButtons = true;
                options.FinalClass = "flexible-dialog-content-sections s-value-selection-dialog-content";
                options.FontWeight = 400;
            });
            dialogState.AddStep(options =>
            {
                options.Title = Loc.GetInvoicesInvoiceItemCopyDocumentTitle();
                options.FinalClass = "flexible-dialog-content-sections item-copy-dialog-portrait-content";
                options.FontWeight = 400;
                options.HideDefaultFooterButtons = true;
            });
            dialogState.AddStep(options =>
            {
                options.Title = Loc.GetInvoicesInvoiceItemCopyDocumentTitle();
                options.FinalClass = "flexible-dialog-content-sections item-copy-dialog-portrait-content";
                options.FontWeight = 400;
                options.BackgroundColor = "#F5F5F5";
                options.HideDefaultFooterButtons = true;
                options.AddConfirmButton(button =>
                {
                    button.Text = Loc.GetInvoicesInvoiceItemCopyDocumentTransferItemsToNewInvoice();
                    button.Class = "item-copy-dialog-submit-button";
                });
            });

            // LegalPerson is passed only when the document has one. UsedDocuments hands over the
            // documents already connected to this invoice.
            var result = await FlexibleDialogService.Show<ItemCopyDialogContentPortrait, SDialogUIState>(dialogState, parameters =>
            {
                parameters.Add("ViewModel", dialogState);
                parameters.Add("DocumentTypes", documentTypes);

                if (Document.LegalPerson is not null)
                {
                    parameters.Add("LegalPerson", Document.LegalPerson);
                }

                parameters.Add("Invoice", Document);
                parameters.Add("UsedDocuments", Document.ConnectedDocuments);
                parameters.Add("Currency", Currency);
            });

            // Copies only when the dialog was not cancelled, a submit button closed it and the
            // data is an ItemCopyDocumentDto. A null result fails the first check.
            if (result?.Cancelled == false &&
                result.BtnId?.IsSubmitButton() == true &&
                result.Data is ItemCopyDocumentDto selectedDocument)
            {
                await CopyDocumentItems(selectedDocument);
            }
        }
        else
        {
            // Declared before the callback so the double-click closure can close the dialog. It is
            // assigned from Show below.
            ISDialogReference dialog = null;

            var onDocumentDoubleClick = EventCallback.Factory.Create<ItemCopyDocumentDto>(
                this,
                async document =>
                {
                    // A double-click closes the dialog and copies the chosen document at once,
                    // without a confirm button.
                    dialog?.Close();
                    await CopyDocumentItems(document);
                });

            dialog = DialogService.Show<ItemCopyDialogContent>(Loc.GetInvoicesInvoiceItemCopyDocumentTitle(), o =>
            {
                if (Document.LegalPerson is not null)
                {
                    o.Add("LegalPerson", Document.LegalPerson);
                }

                o.Add("Invoice", Document);
                o.Add("UsedDocuments", Document.ConnectedDocuments);
                o.Add("OnDocumentDoubleClick", onDocumentDoubleClick);
            }, o =>
            {
                // Adds confirm and cancel buttons and limits the dialog width to between 750px and
                // 1000px.
                o.AddConfirmCancelButton(null, null, false);
                o.MinWidth = "750px";
                o.MaxWidth = "1000px";
            });

            var result = await dialog.Result;

            // Each condition guards the cast below. A missing button id or missing data means
            // nothing is copied.
            if (result is not null &&
                !result.Cancelled &&
                result.BtnId is not null &&
                result.BtnId.IsSubmitButton() &&
                result.Data is not null)
            {
                var selectedDocument = (ItemCopyDocumentDto)result.Data;
                await CopyDocumentItems(selectedDocument);
            }
        }

        // Runs after either branch, even when the user copied nothing.
        await UpdateDraftDocument(Document).ConfigureAwait(false);

        if (ScreenLayoutService.Mode == ScreenMode.Portrait)
        {
            // The navigation container may be null; in that case a completed task is awaited
            // instead.
            await (RegisterPortraitNavigationContainer?.OnStateChanged() ?? Task.CompletedTask);
        }
    }


    /// <summary>
    /// Links the invoice to the invoice it returns or changes, using one of three connection types,
    /// then stores the link and either records a return reason or finishes the invoice.
    /// </summary>
    public async Task ReturnItemsRequest()
    {
        // Builds the choices for the dialog from the localized connection types. A null dictionary
        // gives an empty list, and the method returns without showing anything.
        var connectionTypes = (EnumLoc.GetLocalizedEnum<VoidConnectionType>() ?? new Dictionary<VoidConnectionType, string>())
            .Select(connectionType => new IdTextModel<VoidConnectionType>(connectionType.Key, connectionType.Value))
            .ToList();

        if (connectionTypes.Count == 0)
        {
            return;
        }

        // Starts as Backend and is updated by the OnConnectionTypeChanged callback. The step
        // lambdas capture the variable, so they read whatever value it holds when they run.
        var selectedConnectionType = VoidConnectionType.Backend;
        var dialogState = new SDialogUIState(CommonLoc);
        dialogState.AddStep(options =>
        {
            options.Title = Loc.GetDialogsInvoiceConnectTitle();
            options.HideDefaultFooterButtons = true;
            options.FinalClass = "s-value-selection-dialog-content";
            options.FontWeight = 400;
        });
        dialogState.AddStep(options =>
        {
            options.Title = selectedConnectionType == VoidConnectionType.Cashier
                ? Loc.GetInvoicesReasonInvoiceChange()
                : Loc.GetDialogsInvoiceConnectTitle();
            options.HideDefaultFooterButtons = true;
            options.FinalClass = selectedConnectionType == VoidConnectionType.Cashier
                ? "flexible-dialog-content-sections invoice-return-items-dialog-content"
                : "invoice-return-items-dialog-content";
            options.FontWeight = 400;
            options.EnterConfirms = true;
            options.AddConfirmCancelButton(null, null, false);
        });

        var result = await FlexibleDialogService.Show<InvoiceReturnItemsDialogContentPortrait, SDialogUIState>(dialogState, parameters =>
        {
            parameters.Add("ViewModel", dialogState);
            parameters.Add("ConnectionTypes", connectionTypes);
            parameters.Add("OnConnectionTypeChanged", new Action<VoidConnectionType>(connectionType => selectedConnectionType = connectionType));
            parameters.Add("Country", Country);
            // Passes ValidateConnectedInvoiceForVoid so the dialog can check a manually entered
            // invoice and show an error message.
            parameters.Add("IsManualVoidValid", (Func<InvoiceDto, (bool IsValid, string ErrorMessage)>)ValidateConnectedInvoiceForVoid);
        });

        // Also covers a null result.
        if (result?.HasConfirmed != true)
        {
            return;
        }

        // Each case needs result data of its own model type; otherwise the method returns before
        // Document is changed. ClearReturnItemsConnection runs first so fields left by an earlier
        // connection do not mix with the new ones.
        switch (selectedConnectionType)
        {
            case VoidConnectionType.Backend:
                if (result.Data is InvoiceVoidConnectionModel manualConnection)
                {
                    ClearReturnItemsConnection();
                    Document.VoidConnectionType = VoidConnectionType.Backend;
                    // A backend link is stored as Device storage, with number, year, premise,
                    // device and issue date taken from the manual entry.
                    Document.RefInvoiceStorage = RefInvoiceStorage.Device;
                    Document.RefInvoiceNumber = manualConnection.Number;
                    Document.RefInvoiceYear = manualConnection.SelectedYear;
                    Document.RefInvoiceBusinessPremiseId = manualConnection.BusinessPremise;
                    Document.RefInvoiceElectroniceDeviceId = manualConnection.ElectronicDevice;
                    Document.RefInvoiceIssueDateTime = manualConnection.SelectedDate;
                }
                else
                {
                    return;
                }
                break;

            case VoidConnectionType.SalesBook:
                if (result.Data is InvoiceVoidSalesBookConnectionModel salesBookConnection)
                {
                    ClearReturnItemsConnection();
                    Document.VoidConnectionType = VoidConnectionType.SalesBook;
                    // A sales-book link uses InvoiceBook storage and fills only the RefSalesBook
                    // fields.
                    Document.RefInvoiceStorage = RefInvoiceStorage.InvoiceBook;
                    Document.RefSalesBookInvoiceNumber = salesBookConnection.InvoiceNumber;
                    Document.RefSalesBookSetNumber = salesBookConnection.SetNumber;
                    Document.RefSalesBookSerialNumber = salesBookConnection.SerialNumber;
                    Document.RefSalesBookInvoiceDate = salesBookConnection.InvoiceDate;
                }
                else
                {
                    return;
                }
                break;

            case VoidConnectionType.Cashier:
                if (result.Data is IssuedInvoiceChangeModel issuedInvoiceChange)
                {
                    ClearReturnItemsConnection();
                    Document.VoidConnectionType = VoidConnectionType.Cashier;
                    // A cashier change sets no reference fields. It keeps the change model paired
                    // with the document Id for the steps that follow.
                    PendingReturnItemsChange = (Document.Id, issuedInvoiceChange);
                }
                else
                {
                    return;
                }
                break;

            default:
                return;
        }

        // Marks the document as voiding before UpdateVoidRef. If that call fails, only the pending
        // change is cleared.
        Document.VoidStatus = InvoiceVoidStatus.Voiding;
        if (!await UpdateVoidRef(Document))
        {
            PendingReturnItemsChange = null;
            return;
        }

        // A cashier change ends here without FinishInvoice. The pending change is kept only if
        // SetItemReturnReason succeeds.
        if (selectedConnectionType == VoidConnectionType.Cashier)
        {
            if (PendingReturnItemsChange is { } issuedInvoiceChange &&
                !await InvoiceService.SetItemReturnReason(Document, issuedInvoiceChange.ChangeModel.Reason))
            {
                PendingReturnItemsChange = null;
            }

            return;
        }

        // Backend and sales-book links need no pending change, so it is cleared before the invoice
        // is finished.
        PendingReturnItemsChange = null;
        await FinishInvoice(null);
    }

    /// <summary>
    /// Resets both the device reference fields and the sales-book reference fields, so only one
    /// kind of link remains set. RefInvoiceNumber gets an empty string; the others get null.
    /// </summary>
    private void ClearReturnItemsConnection()
    {
        Document.RefInvoiceStorage = null;
        Document.RefInvoiceInternalNumber = null;
        Document.RefInvoiceBusinessPremiseId = null;
        Document.RefInvoiceElectroniceDeviceId = null;
        Document.RefInvoiceYear = null;
        Document.RefInvoiceNumber = string.Empty;
        Document.RefInvoiceBookNumber = null;
        Document.RefInvoiceIssueDateTime = null;

        Document.RefSalesBookInvoiceNumber = null;
        Document.RefSalesBookSetNumber = null;
        Document.RefSalesBookSerialNumber = null;
        Document.RefSalesBookInvoiceDate = null;
    }

    /// <summary>
    /// Redeems vouchers only when the document has no voucher line with a positive price. Otherwise
    /// it shows the voucher-use prompt.
    /// </summary>
    public override async Task UseVoucherRequest(ItemDto item)
    {
        if (!Document.Items.Any(w => w.VoucherType != VoucherType.None && w.Price > 0m))
        {
            // With a null item, Items leaves out lines whose Id is the empty string. UsageMode
            // switches the dialog to redeeming vouchers.
            await PosDialogService.GetAddVoucherDialog<InvoiceItemDto>(
                ViewModel: new DocumentVoucherAddModel<InvoiceItemDto>
                {
                    Item = item ?? new ItemDto(),
                    Items = Document.Items
                        .Where(w => w.Id != (item?.Id ?? string.Empty))
                        .ToList(),
                    UsageMode = true
                },
                Close: false,
                OnVoucherSelected: EventCallback.Factory.Create<List<ItemDto>>(
                    this,
                    async vouchers =>
                    {
                        // Every redeemed voucher is added with its price negated: a voucher of 25
                        // becomes a line of -25.
                        var priceSign = -1;

                        foreach (var voucher in vouchers)
                        {
                            // Uses the same check as the sale path: matching item code and a
                            // non-null equal serial number. A match stops the loop, and vouchers
                            // already added stay on the document.
                            if (Document.Items.Any(f =>
                                    f.ItemCode.Equals(voucher.Id) &&
                                    (f.SerialNumber?.Equals(voucher.SerialNumber) ?? false)))
                            {
                                await DialogService.ShowMessageBox(
                                    Loc.GetDialogsAddVoucherUseErrorTitle(),
                                    Loc.GetDialogsAddVoucherSerialUsed(),
                                    "OK",
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    null,
                                    opt => opt.EnterConfirms = true);
                                return;
                            }

                            voucher.Price *= priceSign;
                            await AddInvoiceItem(
                                voucher,
                                null,
                                null,
                                null,
                                false);
                        }
                    }),
                manualEntry: false);
        }
        else
        {
            await PosDialogService.GetVoucherUsePrompt();
        }
        // Saves the draft on both paths, including after the prompt.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
}
