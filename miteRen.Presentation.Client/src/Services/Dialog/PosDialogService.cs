/*
 * Opens the point-of-sale modal dialogs and turns what each one returns into a typed value for its
 * caller. Each public method fills the component's parameters, sets its buttons and sizes in an
 * options callback, awaits the result, and reads the confirm flag, the button id or the cast
 * `Data` into its return value. Cancelled or empty results fall back to null, false, an empty
 * string or the value passed in. Common parameters, the input mode, the screen layout and the
 * logged-in cashier choose between the keypad, mouse, portrait and supervisor variants. The
 * voucher dialogs call themselves again after each confirmation until `Close` is set, and the
 * transaction-slip path chains report generation, a PDF viewer and printer selection.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.CodeTableSearch;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.GiftCard;
using miteRen.Presentation.Client.Shared.Components.Register.LoyalityCard;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using Telerik.SvgIcons;
using static miteRen.Common.UI.Services.Dialog.Model.SDialogOptions;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;
using DevExpress.XtraReports.UI;

namespace miteRen.Presentation.Client.Services.Dialog
{
    /// <summary>
    /// Holds no per-dialog state in fields. Each call keeps its dialog reference and flags in
    /// locals that the component callbacks capture, so calls that run at the same time do not share
    /// state through the service.
    /// </summary>
    public class PosDialogService : IPosDialogService
    {
        /// <summary>
        /// Two dialog entry points are used. `DialogService.Show` returns a reference whose
        /// `Result` task is awaited, or which can be left open without waiting.
        /// `DialogProxyService.Show` is awaited directly and yields a result with `HasConfirmed`
        /// and `Data`.
        /// </summary>
        private readonly ISDialogService DialogService;
        private readonly IDialogProxyService DialogProxyService;
        private readonly FlexibleDialogService FlexibleDialogService;
        private readonly LayoutService LayoutService;
        private readonly IPosPrintService PrintService;
        private readonly MediatR.IMediator Mediator;
        private readonly AutoMapper.IMapper Mapper;
        private readonly ICommonParametersLoader ParameterLoader;
        private readonly IPosInputModeService InputService;
        private readonly GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc;
        private readonly GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc;
        private readonly IRegisterLoginService LoginService;

        /// <summary>
        /// Only stores the injected collaborators. Nothing is validated here, so the null checks on
        /// `DialogService` further down are the only guards against a missing dependency.
        /// </summary>
        public PosDialogService(
            ISDialogService dialogService,
            IDialogProxyService dialogProxyService,
            FlexibleDialogService flexibleDialogService,
            LayoutService layoutService,
            GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer loc,
            GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer commonLoc,
            IPosPrintService printService,
            MediatR.IMediator mediator,
            AutoMapper.IMapper mapper,
            ICommonParametersLoader parameterLoader,
            IPosInputModeService inputService,
            IRegisterLoginService loginService)
        {
            DialogService = dialogService;
            DialogProxyService = dialogProxyService;
            FlexibleDialogService = flexibleDialogService;
            LayoutService = layoutService;
            Loc = loc;
            CommonLoc = commonLoc;
            PrintService = printService;
            Mediator = mediator;
            Mapper = mapper;
            ParameterLoader = parameterLoader;
            InputService = inputService;
            LoginService = loginService;
        }

        /// <summary>
        /// Returns the entered price paired with the item id, or `(null, null)` when the dialog is
        /// dismissed. A null `ItemId` in the result therefore marks a cancelled entry, even if the
        /// caller passed a real id.
        /// </summary>
        public async Task<(string ItemId, decimal? Value)> GetItemPriceDialog(string ItemId, string ItemName, decimal? value = null, decimal? minValue = null, decimal? maxValue = null, int numberOfDecimals = 2)
        {
            var result = await DialogProxyService.Show<ItemPriceDialogContent>(Loc.GetDialogsItemPriceTitle(), parameters =>
            {
                parameters.Add(nameof(ItemPriceDialogContent.ItemId), ItemId);
                parameters.Add(nameof(ItemPriceDialogContent.ItemName), ItemName);

                // The optional bounds and the starting value are added only when they have a
                // value. When a parameter is not supplied, the component keeps its own default
                // instead of receiving an explicit null.
                if (value.HasValue)
                {
                    parameters.Add(nameof(ItemPriceDialogContent.Value), value);
                }
                if (minValue.HasValue)
                {
                    parameters.Add(nameof(ItemPriceDialogContent.MinValue), minValue);
                }
                if (maxValue.HasValue)
                {
                    parameters.Add(nameof(ItemPriceDialogContent.MaxValue), maxValue);
                }

                parameters.Add(nameof(ItemPriceDialogContent.NumberOfDecimals), numberOfDecimals);
                
            }, delegate (SDialogOptions o)
            {
                o.MinWidth = "320px";
                o.AddConfirmCancelButton();
            });

            // `Data` is cast with `as decimal?`, so a confirmed result that carries a non-decimal
            // payload still returns the item id with a null price.
            if (result != null && result.HasConfirmed)
            {
                return (ItemId, result.Data as decimal?);
            }
            return (null, null);
        }

        /// <summary>
        /// Always returns the item id, whatever the user does. The serial number is the dialog's
        /// `Data` as a string, or an empty string when nothing came back, so a cancelled dialog
        /// looks the same as an empty entry.
        /// </summary>
        public async Task<(string ItemId, string SerialNumber)> GetItemSerialNumberDialog(string ItemId, string ItemName)
        {
            var result = await DialogService.Show<ItemSerialNumberDialogContent>(Loc.GetDialogsSerialNumberTitle(ItemName), parameters =>
            {
                parameters.Add(nameof(ItemSerialNumberDialogContent.ItemId), ItemId);
                // When common parameters are not loaded, the length limit falls back to 0 and the
                // component receives that value as is.
                parameters.Add(nameof(ItemSerialNumberDialogContent.MaxLength), ParameterLoader.CommonParameters?.MaxSerialNumberLength ?? 0);
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
            })?.Result;

            // Only null `Data` is tested here. Any non-null payload is converted with
            // `ToString()`, whichever button closed the dialog.
            if (result != null && result.Data != null)
            {
                return (ItemId, result.Data.ToString() ?? string.Empty);
            }
            else
            {
                return (ItemId, string.Empty);
            }
        }

        /// <summary>
        /// Asks whether the invoice is for a VAT-liable taxpayer. The result is true only when the
        /// primary button (mapped to `Yes`) closes the dialog.
        /// </summary>
        public async Task<bool> GetInvoiceTaxpayerDialog(string legalPersonName)
        {
            var result = await DialogService.Show<InvoiceTaxpayerDialogContent>(Loc.GetDialogsTaxpayerTitle(legalPersonName), parameters =>
            {
                parameters.Add(nameof(InvoiceTaxpayerDialogContent.LegalPersonName), legalPersonName);
            }, delegate (SDialogOptions o)
            {
                // The white button carries the simplified-invoice choice as `No` and the primary
                // button carries the VAT-liable choice as `Yes`. The return check depends on this
                // id mapping, not on the button texts.
                o.AddWhiteFooterButton(delegate (SDialogButton btn)
                {
                    btn.Text = Loc.GetDialogsTaxpayerSimplifiedInvoice();
                    btn.ButtonId = SDialogButtonId.No;
                });
                o.AddPrimaryFooterButton(delegate (SDialogButton btn)
                {
                    btn.Text = Loc.GetDialogsTaxpayerVATLiableInvoice();
                    btn.ButtonId = SDialogButtonId.Yes;
                });
            })?.Result;

            // A null result, a missing button id, the `No` button or any other close all give
            // false, so the simplified invoice is the default outcome.
            return result != null && result.BtnId != null && result.BtnId.ButtonId == SDialogButtonId.Yes;
        }

        /// <summary>
        /// Shows the numeric keypad for a new quantity. `customInput` and `firstInput` are passed
        /// through to the keypad, which seeds its display from them.
        /// </summary>
        public async Task<(bool confirmed, decimal? value)> GetQuantityDialog(string itemName, decimal quantity, int numberOfDecimals, string customInput = "", bool firstInput = true)
        {
            // With no dialog service available the method reports "not confirmed" instead of
            // throwing.
            if (DialogService == null)
                return (false, null);

            // The keypad parameters are set by string name, so they must match the keypad
            // component's parameter names exactly.
            var result = await DialogService.ShowKeyPad(Loc.GetInvoicesChangeQuantity(), quantity, numberOfDecimals, parametersSetup: p =>
            {
                p.Add("KeyboardEnabled", true);
                p.Add("CustomValue", customInput);
                p.Add("FirstInput", firstInput);
            });

            // A null keypad result means the user backed out. Any other result counts as
            // confirmed, even when `ValueAsDecimal` itself is null.
            return result != null
                ? (true, result.ValueAsDecimal)
                : (false, null);
        }

        /// <summary>
        /// Returns the edited connection model only when a submit button closed the dialog with
        /// data. Every other outcome yields null.
        /// </summary>
        public async Task<InvoiceConnectViewModel?> GetInvoiceConnectDialog(InvoiceConnectViewModel ViewModel)
        {
            var result = await DialogService.Show<InvoiceConnectDialogContent>(Loc.GetDialogsInvoiceConnectTitle(), parameters =>
            {
                parameters.Add(nameof(InvoiceConnectDialogContent.ViewModel), ViewModel);
            }, delegate (SDialogOptions o)
            {
                // A read-only model gets only a Cancel button, so the submit check below can never
                // pass and the method always returns null in that case.
                if (ViewModel.IsReadOnly)
                {
                    o.AddCancelButton();
                }
                else
                {
                    o.AddConfirmCancelButton();
                }
                o.MaxWidth = "750px";
            })?.Result;

            // All four conditions must hold. A null result, a cancel, a non-submit button or empty
            // `Data` each give null, and only then is `Data` cast directly to the model type.
            if (result != null && !result.Cancelled && result.BtnId != null && result.BtnId.IsSubmitButton() && result.Data != null)
            {
                return (InvoiceConnectViewModel)result.Data;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Works like the connect dialog but starts with no parameters. The component builds its
        /// own model, which comes back in `Data` on submit.
        /// </summary>
        public async Task<InvoiceVoidConnectionModel?> GetInvoiceVoidConnectDialog()
        {
            var result = await DialogService.Show<InvoiceVoidConnectDialogContent>(Loc.GetDialogsInvoiceConnectTitle(), parameters =>
            {
                
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
                o.MaxWidth = "750px";
            })?.Result;

            // The direct cast expects the component to return an `InvoiceVoidConnectionModel`
            // whenever a submit button closes it with data.
            if (result != null && !result.Cancelled && result.BtnId != null && result.BtnId.IsSubmitButton() && result.Data != null)
            {
                return (InvoiceVoidConnectionModel)result.Data;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Decides whether the current user may void a document. The dialog appears only when the
        /// common parameters require a supervisor and the logged-in cashier is not one.
        /// </summary>
        public async Task<bool> AuthorizeSupervisorForVoid()
        {
            // Missing common parameters count as "supervisor not required", because only an
            // explicit true enables the check.
            var usesSupervisor = ParameterLoader.CommonParameters?.RequireSupervisor == true;

            // Supervisor cashiers are allowed to void invoices/delivery notes.
            if (!usesSupervisor || (LoginService.CurrentCashier?.Supervisor ?? false))
            {
                return true;
            }

            // The keypad layout is used only for touch input outside portrait mode. Example: touch
            // input in landscape gives true, while touch input in portrait or mouse input gives
            // false.
            var useKeypad = InputService.InputMode == PosInputMode.Touch && LayoutService.Mode != ScreenMode.Portrait;

            var result = await DialogProxyService.Show<SupervisorAuthorizationDialogContent>(
                Loc.GetInvoicesSupervisorAuthorizationTitle(),
                parameters =>
                {
                    parameters.Add(nameof(SupervisorAuthorizationDialogContent.InputMode), InputService.InputMode);
                },
                options =>
                {
                    // The keypad layout shows only Cancel, so any confirmation has to come from
                    // the dialog content itself. The other layout adds the usual Confirm and
                    // Cancel pair.
                    if (useKeypad)
                    {
                        options.AddCancelButton();
                    }
                    else
                    {
                        options.AddConfirmCancelButton();
                    }
                    // Enter does not confirm here, so pressing Enter while typing credentials does
                    // not submit the dialog through the footer.
                    options.EnterConfirms = false;
                    options.Width = useKeypad ? "350px" : "320px";
                    options.MinWidth = "320px";
                });

            // Only an explicit confirmation authorises the void. A null result or any other close
            // returns false.
            return result?.HasConfirmed == true;
        }

        /// <summary>
        /// Returns the edited additional-data model on submit. Every other outcome returns null, so
        /// the caller keeps its own copy unchanged.
        /// </summary>
        public async Task<InvoiceAdditionalDataModel?> GetAdditionalDataDialog(InvoiceAdditionalDataModel ViewModel)
        {
            var result = await DialogService.Show<InvoiceAdditionalDataDialogContent>(Loc.GetDialogsAdditionalDataTitle(), parameters =>
            {
                parameters.Add(nameof(InvoiceAdditionalDataDialogContent.ViewModel), ViewModel);
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
                o.MinWidth = "480px";
                o.MaxWidth = "750px";
            })?.Result;

            // `Data` is cast directly, so the component has to put an `InvoiceAdditionalDataModel`
            // there whenever it submits.
            if (result != null && !result.Cancelled && result.BtnId != null && result.BtnId.IsSubmitButton() && result.Data != null)
            {
                return (InvoiceAdditionalDataModel)result.Data;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// `UsageMode` on the view model picks the flow. True opens the redeem-voucher dialog for
        /// the model's item and items, and false opens the sell-voucher dialog with the whole
        /// model.
        /// </summary>
        public Task GetAddVoucherDialog<TItem>(DocumentVoucherAddModel<TItem> ViewModel, bool Close, EventCallback<List<ItemDto>> OnVoucherSelected, bool manualEntry = false) where TItem : DocumentItemDto
        {
            return ViewModel.UsageMode
                 ? GetVoucherUsageDialog(ViewModel.Item, ViewModel.Items, Close, OnVoucherSelected, manualEntry)
                 : GetVoucherSaleDialog(ViewModel, Close, OnVoucherSelected, manualEntry);

        }
        /// <summary>
        /// Sells vouchers in a loop. Each confirmed batch is passed to `OnVoucherSelected`, and
        /// unless `Close` is set, the dialog reopens by calling this method again. Cancelling or
        /// closing without data ends the chain.
        /// </summary>
        private async Task GetVoucherSaleDialog<TItem>(DocumentVoucherAddModel<TItem> ViewModel, bool Close, EventCallback<List<ItemDto>> OnVoucherSelected, bool manualEntry = false) where TItem : DocumentItemDto
        {
            // Filled in by the `ConfirmVoucher` callback with the manual-entry mode the user
            // chose, then handed to the next iteration. It stays null if the dialog closes through
            // a footer button without that callback running.
            bool? usedManualEntry = null;

            // Declared before the `Show` call so the callback closure can reach the dialog
            // reference that `Show` returns. The reference is set by the time the component can
            // raise the callback.
            ISDialogReference? dialog = null;
            dialog = DialogService?.Show<DocumentVoucherDialogContent<TItem>>(Loc.GetDialogsAddVoucherTitle(), parameters =>
            {
                parameters.Add(nameof(DocumentVoucherDialogContent<TItem>.ViewModel), ViewModel);
                // When the component confirms a voucher, the callback records the entry mode and
                // then triggers the dialog's own submit button. Both paths therefore share the
                // same submit result handling.
                parameters.Add(nameof(DocumentVoucherDialogContent<TItem>.ConfirmVoucher), EventCallback.Factory.Create<DocumentVoucherAddModel<TItem>>(this, Voucher =>
                {
                    usedManualEntry = Voucher.ManualEntry;
                    return dialog?.DialogInstance?.ExecuteSubmitButton() ?? Task.CompletedTask;
                }));
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
                o.MinWidth = "480px";
                o.Width = "750px";
                o.MaxWidth = "750px";
                o.MaxHeight = "640px";
                o.Height = "640px";
                // Enter does not close the dialog, so a scanner or keyboard Enter inside the
                // voucher field is left to the component.
                o.EnterConfirms = false;
            });

            // The null-forgiving operator assumes `DialogService` is present. Unlike
            // `GetQuantityDialog`, this method has no early exit for a missing service.
            var result = await dialog!.Result;

            if (result != null && result.HasConfirmed && result.Data != null)
            {

                // On confirmation, `Data` is expected to be a `List<ItemDto>`. A different type
                // makes this cast throw.
                var vouchers = (List<ItemDto>)result.Data;
                await OnVoucherSelected.InvokeAsync(vouchers);

                // `ViewModel.ManualEntry` is set from this call's `manualEntry` argument. The mode
                // chosen in the dialog that just closed goes to the next call as its `manualEntry`
                // argument, and false is used when no mode was recorded.
                if (!Close)
                {
                    ViewModel.ManualEntry = manualEntry;
                    await GetVoucherSaleDialog(ViewModel, Close, OnVoucherSelected, usedManualEntry ?? false);
                }
            }
        }

        /// <summary>
        /// Redeems vouchers against an item in the same repeat-until-`Close` loop as the sale flow.
        /// Here the manual-entry flag is also passed into the dialog so it opens in the mode used
        /// last time.
        /// </summary>
        private async Task GetVoucherUsageDialog<TItem>(ItemDto item, List<TItem> items, bool Close, EventCallback<List<ItemDto>> OnVoucherSelected, bool manualEntry = false) where TItem : DocumentItemDto
        {
            bool usedManualEntry = manualEntry;
            // Set by the Cancel button before the result is produced. A `ConfirmVoucher` callback
            // that fires after the user cancels then does not trigger a submit.
            bool hasCancelled = false;

            ISDialogReference? dialog = null;
            dialog = DialogService?.Show<DocumentVoucherUsageDialogContent<TItem>>(Loc.GetDialogsAddVoucherUseTitle(), parameters =>
            {
                parameters.Add(nameof(DocumentVoucherUsageDialogContent<TItem>.ManualEntry), usedManualEntry);
                parameters.Add(nameof(DocumentVoucherUsageDialogContent<TItem>.Item), item);
                parameters.Add(nameof(DocumentVoucherUsageDialogContent<TItem>.Items), items);
                parameters.Add(nameof(DocumentVoucherUsageDialogContent<TItem>.ConfirmVoucher), EventCallback.Factory.Create<DocumentVoucherAddModel<TItem>>(this, Voucher =>
                {
                    // Once cancelled, a late voucher confirmation is ignored and the dialog keeps
                    // its cancelled result.
                    if (hasCancelled)
                    {
                        return Task.CompletedTask;
                    }

                    usedManualEntry = Voucher.ManualEntry ?? false;
                    return dialog?.DialogInstance?.ExecuteSubmitButton() ?? Task.CompletedTask;
                }));
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmButton();
                // `BeforeResultCustomAction` runs before the dialog settles its result, so the
                // flag is raised before any competing submit can be processed.
                o.AddCancelButton(f => f.BeforeResultCustomAction = () =>
                {
                    hasCancelled = true;
                    return Task.CompletedTask;
                });
                o.MinWidth = "480px";
                o.Width = "750px";
                o.MaxWidth = "750px";
                o.EnterConfirms = false;
            });

            var result = await dialog!.Result;

            if (result != null && result.HasConfirmed && result.Data != null)
            {
                var vouchers = (List<ItemDto>)result.Data;
                await OnVoucherSelected.InvokeAsync(vouchers);

                // Before reopening, the item is copied into a fresh `ItemDto` with
                // `CopyPropertiesFrom`, so the next dialog does not receive the same instance the
                // previous dialog worked on.
                if (!Close)
                {
                    ItemDto newItem = new ItemDto();
                    newItem.CopyPropertiesFrom(item);

                    // A 50 ms pause separates closing this dialog from opening the next one in the
                    // chain.
                    await Task.Delay(50);
                    await GetVoucherUsageDialog(newItem, items, Close, OnVoucherSelected, usedManualEntry);
                }
            }
        }

        /// <summary>
        /// Thin message-box wrappers with a single OK button. The voucher error and the string
        /// warning go through the proxy service, while the markup warning uses the regular dialog
        /// service.
        /// </summary>
        public Task GetVoucherSaleErrorMessage(string Title, MarkupString Message)
        {
            return DialogProxyService.ShowMessageBox(Title, Message, "OK");
        }

        public Task GetSaleWarningMessage(MarkupString Message)
        {
            return DialogService.ShowMessageBox(CommonLoc.GetCommonTextWarning(), Message, "OK");
        }

        public Task GetSaleWarningMessage(string Message)
        {
            return DialogProxyService.ShowMessageBox(CommonLoc.GetCommonTextWarning(), Message, "OK");
        }

        /// <summary>
        /// Tells the user how to use vouchers. Whatever the message box returns is passed on as is.
        /// </summary>
        public Task<bool?> GetVoucherUsePrompt()
        {
            return DialogService?.ShowMessageBox(Loc.GetDialogsAddVoucherPromptUseTitle(), (MarkupString)Loc.GetDialogsAddVoucherPromptUseMessage(), "OK");
        }

        public Task<bool?> GetVoucherUseAddPrompt()
        {
            return DialogService?.ShowMessageBox(Loc.GetDialogsAddVoucherPromptAddTitle(), (MarkupString)Loc.GetDialogsAddVoucherPromptAddMessage(), "OK");
        }

        /// <summary>
        /// Asks a yes/no question about a small adjustment. The nullable result lets the caller
        /// tell yes, no and dismissal apart.
        /// </summary>
        public Task<bool?> GetSmallAdjustmentPrompt()
        {
            return DialogService?.ShowYesNoMessageBox(
            Loc.GetDialogsSmallAdjustmentPromptTitle(),
            (MarkupString)Loc.GetDialogsSmallAdjustmentPromptMessage()
            );
        }

        /// <summary>
        /// Returns the entered draft name on submit, or null otherwise. A null argument is shown as
        /// an empty field.
        /// </summary>
        public async Task<string?> GetDraftNameDialog(string? draftName = null)
        {
            var result = await DialogService.Show<InvoiceDraftNameDialogContent>(Loc.GetDialogsAdditionalDataTitle(), parameters =>
            {
                parameters.Add(nameof(InvoiceDraftNameDialogContent.DraftName), draftName ?? string.Empty);
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
                o.MinWidth = "480px";
                o.MaxWidth = "750px";
            })?.Result;

            if (result != null && !result.Cancelled && result.BtnId != null && result.BtnId.IsSubmitButton() && result.Data != null)
            {
                return (string)result.Data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Offers three outcomes for the unfiscalised invoices: Confirm, a "show" button tagged
        /// with the `FileUpload` id, and Cancel. The caller branches on the returned id and gets
        /// null when the dialog returns no result.
        /// </summary>
        public async Task<SDialogButtonId?> GetRefiscalizationPromptDialog(int invoiceCount)
        {
            var result = (await DialogService!.Show<RefiscalizeDialogContent>(Loc.GetDialogsRefiscalizeTitle(), parameters =>
            {
                parameters.Add(nameof(RefiscalizeDialogContent.UnfiscalizedCount), invoiceCount);
            }, options =>
            {
                options.AddConfirmButton();
                options.AddWhiteFooterButton(btn =>
                {
                    btn.Text = Loc.GetDialogsRefiscalizeShow();
                    // `FileUpload` is only the id that marks the "show" button here. Callers must
                    // compare against that id, not against the button text.
                    btn.ButtonId = SDialogButtonId.FileUpload;
                });
                options.AddCancelButton();
            })!.Result);

            // Returns null when the result or its button id is missing, which callers should treat
            // separately from Cancel.
            return result?.BtnId?.ButtonId;
        }

        /// <summary>
        /// Works like the refiscalisation prompt but covers unsynchronised documents and their
        /// error text. The title and the "show" button text depend on whether the document is an
        /// invoice.
        /// </summary>
        public async Task<SDialogButtonId?> GetResynchronizePromptDialog(DocumentType document, int documentCount, string errors)
        {
            // Any document type other than `Invoice` gets the delivery-note texts.
            string btnText = document == DocumentType.Invoice
                ? Loc.GetDialogsResynchronizeTitle()
                : Loc.GetDialogsResynchronizeDeliveryNoteTitle();

            var result = (await DialogService!.Show<ResynchronizeDialogContent>(btnText, parameters =>
            {
                parameters.Add(nameof(ResynchronizeDialogContent.UnsynchronizedCount), documentCount);
                parameters.Add(nameof(ResynchronizeDialogContent.UnsyncError), errors);
                parameters.Add(nameof(ResynchronizeDialogContent.DocumentType), document);
            }, options =>
            {
                options.AddConfirmButton();
                options.AddWhiteFooterButton(btn =>
                {
                    var showText = document == DocumentType.Invoice
                        ? Loc.GetDialogsResynchronizeShow()
                        : Loc.GetDialogsResynchronizeDeliveryNoteShow();

                    btn.Text = showText;
                    btn.ButtonId = SDialogButtonId.FileUpload;
                });
                options.AddCancelButton();
            })!.Result);

            return result?.BtnId?.ButtonId;
        }
        /// <summary>
        /// Confirms discarding the current invoice or delivery note, named by its draft name. A
        /// null answer counts as "do not discard".
        /// </summary>
        public async Task<bool> GetDiscardCurrentDocumentPromptDialog(DocumentType documentType, string draftName)
        {
            var title = string.Empty;
            var question = (MarkupString)(string.Empty);

            // Only invoices and delivery notes get a title and a question. Any other document type
            // shows a box with both left empty.
            if (documentType == DocumentType.Invoice)
            {
                title = Loc.GetInvoicesDiscard();
                question = (MarkupString)Loc.GetInvoicesInvoiceDiscardInvoiceQuestion(draftName);
            }
            else if (documentType == DocumentType.DeliveryNote)
            {
                title = Loc.GetDeliveryNotesDiscard();
                question = (MarkupString)Loc.GetDeliveryNotesDeliveryNoteDiscardQuestion(draftName);
            }


            // Enter is set to confirm, so pressing Enter answers yes and discards the document.
            return (await DialogService.ShowYesNoMessageBox(title, question, null, null, null, (SDialogOptions dialog) =>
           {
               dialog.Width = "300px";
               dialog.EnterConfirms = true;
           })) ?? false;

        }

        /// <summary>
        /// Asks whether to open a customer's open advances. A null customer name is passed to the
        /// prompt text as an empty string.
        /// </summary>
        public Task<bool?> GetLegalPersonOpenAdvancesPrompt(string? customer)
        {
            return DialogService.ShowYesNoMessageBox(
                Loc.GetLegalPersonsAdvancesTitle(),
                (Loc.GetLegalPersonsAdvancesPrompt(customer ?? string.Empty)),
                btnYes =>
                {
                    // The button types are swapped on purpose: the "Open" button is styled as
                    // Cancel and the OK button as Confirm. OK gets the primary styling, while the
                    // true/false answer still follows the yes/no buttons.
                    btnYes.ButtonType = SDialogButtonType.Cancel;
                    btnYes.Text = CommonLoc.GetCommonTextOpen();
                },
                btnNo =>
                {
                    btnNo.ButtonType = SDialogButtonType.Confirm;
                    btnNo.Text = CommonLoc.GetButtonsbtnOk();
                },
                messageBoxOptions: null,
                dialog =>
                {
                    dialog.Width = "300px";
                });
        }

        /// <summary>
        /// Shows the log entry without waiting for the dialog to close. The returned task is
        /// already complete with true when the dialog appears, whatever the user then does.
        /// </summary>
        public Task<bool> GetFursLogDialog(FURSLogDto log)
        {
            DialogService.Show<FURSLogDialogContent>(Loc.GetDialogsFURSLogTitle(log.When), parameters =>
            {
                parameters.Add(nameof(FURSLogDialogContent.FURSLog), log);
            }, options =>
            {
                options.Height = "750px";
                options.Width = "750px";
            });

            return Task.FromResult(true);
        }

        /// <summary>
        /// Builds the payment-terminal slip report, renders it to a PDF for the viewer, and lets
        /// the user print it. Any failure while building or showing it ends in a message box with
        /// the exception text.
        /// </summary>
        public async Task GetTransactionSlipsDialog(PosTerminalLogDto log)
        {
            XtraReport? report = null;

            try
            {
                // The slip is built from the terminal log entry. A null report is turned into an
                // exception below, so it reaches the same error box as other failures.
                report = await PrintService.GetPosSlip(log, true);

                if (report != null)
                {
                    await report.CreateDocumentAsync();
                    // The document must be created before the PDF export. The exported bytes in
                    // the memory stream are what the viewer displays.
                    var ms = new MemoryStream();
                    await report.ExportToPdfAsync(ms);

                    _ = await DialogService.Show<ReportPdfViewer>(Loc.GetPosHardwarePosTerminalSlipTitle(), o =>
                   {
                       o.Add("PdfData", ms.ToArray());
                       o.Add("PrintEnabled", true);

                       // The viewer's print button calls the local `Print` function, which prints
                       // the `report` captured from the enclosing method.
                       o.Add("PrintCallback", EventCallback.Factory.Create(this, async () =>
                       {
                           await Print(ms.ToArray());
                       }));

                   }, o => { o.AddConfirmCancelButton(); }
                       ).Result;
                }
                else
                {
                    // Raised only so the catch block shows a generic failure message when no
                    // report comes back.
                    throw new Exception("Report generation failed.");
                }
            }
            catch (Exception ex)
            {
                // The error box has an empty title and shows the exception's message directly.
                _ = await DialogService.ShowMessageBox("", ex.Message, "OK");
            }

            // Prints the captured report. With exactly one printer it prints at once, and
            // otherwise it lets the user choose a printer first. Any exception, from listing
            // printers or from printing, shows the same connection-error message.
            async Task Print(byte[] data)
            {
                try
                {
                    var printers = await PrintService.GetPrinters();
                    var printersList = printers.ToList();

                    // Example: if `GetPrinters` returns one entry, the report goes straight to
                    // that printer's id without a selection dialog. Zero or several printers open
                    // the selector.
                    if (printersList.Count == 1)
                    {
                        await PrintService.PrintXtraReport(report, printersList.First().Id);
                        return;
                    }

                    // The selector gets the materialised printer list. It returns the chosen
                    // printer's id as `Data`, which is turned into a string below.
                    var dialog = DialogService.Show<PrinterSelectorDialogContent>(
                        Loc.GetReportsSelectPrinter(),
                        parameters =>
                        {
                            parameters.Add(nameof(PrinterSelectorDialogContent.Printers), printersList);
                        },
                        opt =>
                        {
                            opt.AddConfirmCancelButton();
                        });

                    var result = await dialog.Result;

                    // When nothing was selected, the id falls back to an empty string and is still
                    // passed to `PrintXtraReport`.
                    if (result.HasConfirmed)
                    {
                        await PrintService.PrintXtraReport(report, result.Data?.ToString() ?? string.Empty);

                    }
                    // The selector is closed explicitly after printing or cancelling.
                    dialog?.Close();
                }

                catch
                {
                    // Covers every failure in printing, so print errors never propagate back into
                    // the PDF viewer's callback.
                    _ = await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetExceptionAdminConnectionErrror(), "OK");
                }

            }
        }

        /// <summary>
        /// Returns the dialog's `Data` as an `ItemQuantityModel` for any close that is not a
        /// cancel. It is null when the dialog is cancelled or the payload has another type.
        /// </summary>
        public async Task<ItemQuantityModel?> GetItemQuantityDialog(decimal quantity, int numberOfDecimals)
        {
            var result = await DialogService.Show<ItemQuantityDialogContent>(Loc.GetDialogsItemQuantityQuantity(), parameters =>
            {
                parameters.Add(nameof(ItemQuantityDialogContent.Quantity), quantity);
                parameters.Add(nameof(ItemQuantityDialogContent.NumberOfDecimals), numberOfDecimals);
            }, delegate (SDialogOptions o)
            {
                o.AddConfirmCancelButton();
            })?.Result;

            // Only `Cancelled` is checked here, not which button closed the dialog.
            if (result != null && !result.Cancelled)
            {
                return result.Data as ItemQuantityModel;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Edits a discount percentage. Touch input uses the keypad limited to 0–100 and mouse
        /// input uses a percent dialog. Every path that is not confirmed, including any other input
        /// mode, returns the original discount unchanged.
        /// </summary>
        public async Task<decimal?> GetDiscountDialog(decimal? discount)
        {
            if (InputService.InputMode == PosInputMode.Touch)
            {
                // With no dialog service, the current discount is kept instead of failing.
                if (DialogService == null)
                    return discount;

                // A zero discount is passed as null, and the "Value" parameter is set to an empty
                // string. Example: a discount of 0 opens an empty display rather than showing "0",
                // and a discount of 15 opens showing 15.
                var result = await DialogService.ShowKeyPad(
                   Loc.GetInvoicesChangeDiscount(),
                   discount == 0 ? null : discount,
                   ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2,
                   0,
                   100,
                   parametersSetup: p =>
                   {
                       p.Add("KeyboardEnabled", true);
                       if ((discount ?? 0) == 0) p.Add("Value", string.Empty);
                   });

                // A null keypad result means the user backed out, so the original discount is
                // kept.
                return result != null ? result.ValueAsDecimal : discount;
            }
            else if (InputService.InputMode == PosInputMode.Mouse)
            {
                // Declared before `Show` so the Enter callback can reach the dialog reference and
                // trigger its submit button.
                ISDialogReference? dialog = null;
                dialog = DialogService?.Show<DiscountPercentDialogContent>(Loc.GetDialogsInvoiceDiscountTitle(), parameters =>
                {
                    if (discount != null)
                        parameters.Add(nameof(DiscountPercentDialogContent.Discount), discount);

                    parameters.Add(nameof(DiscountPercentDialogContent.IsTouchMode), InputService.InputMode == PosInputMode.Touch);
                    parameters.Add(nameof(DiscountPercentDialogContent.NumberOfDecimals), ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
                    // Pressing Enter in the component submits the dialog through its own Confirm
                    // button, so the result is handled the same as a mouse click.
                    parameters.Add(nameof(DiscountPercentDialogContent.OnEnterPress), EventCallback.Factory.Create(this, async (decimal Discount) =>
                    {
                        if (dialog?.DialogInstance != null)
                        {
                            await dialog.DialogInstance.ExecuteSubmitButton();
                        }
                    }));
                }, options =>
                {
                    options.AddConfirmCancelButton();
                    options.EnterConfirms = true;
                    options.Width = "350px";
                });

                var result = await dialog!.Result;

                // Only the Confirm button with a non-null payload changes the discount. The
                // payload is then unboxed directly as `decimal`.
                if (result != null
                    && !result.Cancelled
                    && result.BtnId is { ButtonId: SDialogButtonId.Confirm }
                    && result.Data != null)
                {
                    return (decimal)result.Data;
                }

                return discount;
            }

            // Input modes other than touch and mouse leave the discount unchanged without showing
            // a dialog.
            return discount;
        }

        /// <summary>
        /// Shows a PDF in the report viewer and waits until it closes. `ToArray()` hands the viewer
        /// its own copy of the bytes, and only a Cancel button is offered to close it.
        /// </summary>
        public Task GetPrintPDFDialog(byte[] pdfData)
        {
            return DialogService.Show<ReportPdfViewer>(Loc.GetPrintDialogReportDialog(), p =>
            {
                p.Add("PdfData", pdfData.ToArray());
            }, d =>
            {
                d.AddCancelButton();
                d.Height = "90vh";
            }).Result;
        }

        /// <summary>
        /// Lets the user pick a report and a printer, starting from the given names, and returns
        /// the chosen settings only on Confirm.
        /// </summary>
        public async Task<PrintSettingsDto?> GetPrintDialogContent(string report = "", string printer = "")
        {
            var result = await DialogService.Show<PrintDialogContent>(Loc.GetPrintDialogReportDialog(), p =>
            {
                p.Add("SelectedPrinter", printer);
                p.Add("SelectedReport", report);
            }, d =>
            {
                d.MinWidth = "400px";
                d.AddConfirmCancelButton();
            })!.Result;

            // `Data` is cast directly to `PrintSettingsDto`, so the component must return that
            // type whenever it confirms.
            if (result != null && result.Data != null && !result.Cancelled && result.BtnId is { ButtonId: SDialogButtonId.Confirm })
            {
                return (PrintSettingsDto)result.Data;
            }

            return null;
        }

        /// <summary>
        /// Adds or edits a business partner. It returns whether the partner was confirmed, the
        /// partner itself, and a third flag that tells which result branch produced the answer. The
        /// buttons offered depend on a parameter that allows saving partners outside the code
        /// table.
        /// </summary>
        public async Task<(bool confirmed, LegalPersonInfoDto? partner, bool saveToCodeTable)> GetLegalPersonAddDialog(LegalPersonInfoDto? LegalPerson = null)
        {
            // Stays false unless the parameter exists and parses as a boolean. A missing
            // parameter, a null value or text such as "yes" all leave it false.
            var AllowSavingPartnersWithoutCodeTable = false;

            var ParameterQuery = new GetParameterQuery()
            {
                Name = "AllowSavingPartnersWithoutCodeTable"
            };

            var ParameterResult = await Mediator.Send(ParameterQuery);

            if (ParameterResult != null)
            {
                // Example: a stored value of "True" or "true" sets the flag to true. Without a
                // value the fallback "False" is parsed, and a failed parse also leaves false in
                // the out variable.
                _ = bool.TryParse(ParameterResult.Data?.Value ?? "False", out AllowSavingPartnersWithoutCodeTable);
            }

            // An existing partner switches the title to editing and is handed to the dialog as an
            // AutoMapper copy. Edits in the dialog therefore do not change the caller's object
            // until the result is returned.
            var title = LegalPerson != null ? Loc.GetLegalPersonsEditPartner() : Loc.GetLegalPersonsNewPartner();

            var result = await DialogService.Show<LegalPersonAdd>(title, param =>
            {
                if (LegalPerson != null)
                {
                    param.Add(nameof(LegalPersonAdd.Partner), Mapper.Map<LegalPersonInfoDto>(LegalPerson));
                }
            }, o =>
            {
                // The primary button always carries the `Help` id, but its label depends on the
                // parameter: "save to code table" when saving without it is allowed, plain Save
                // otherwise. Outside mobile the label adds an F9 hint.
                if (AllowSavingPartnersWithoutCodeTable)
                {
                    o.AddPrimaryFooterButton(btn =>
                    {

                        btn.ButtonId = SDialogButtonId.Help;
                        if (MobileHelper.IsMobile)
                        {
                            btn.Text = Loc.GetLegalPersonsSaveToCodeTable() ?? "";
                        }
                        else
                        {
                            btn.Text = Loc.GetLegalPersonsSaveToCodeTable() + " (F9)";
                        }
                    });
                }
                else
                {
                    o.AddPrimaryFooterButton(btn =>
                    {

                        btn.ButtonId = SDialogButtonId.Help;
                        if (MobileHelper.IsMobile)
                        {
                            btn.Text = CommonLoc.GetButtonsbtnSave() ?? "";
                        }
                        else
                        {
                            btn.Text = CommonLoc.GetButtonsbtnSave() + " (F9)";
                        }
                    });
                }

                // A second button, tagged `FileUpload`, for saving without the code table is added
                // only when the parameter allows it.
                if (AllowSavingPartnersWithoutCodeTable)
                {
                    o.AddWhiteFooterButton(btn =>
                    {

                        btn.ButtonId = SDialogButtonId.FileUpload;
                        btn.Text = Loc.GetLegalPersonsSaveWithoutCodeTable();

                    });
                }
                o.AddCancelButton();
                o.EnterConfirms = false;
                o.MinWidth = "556px";
            })!.Result;

            // The condition is true unless the button id is `Cancel`. So a close that is not
            // cancelled and not from the Cancel button takes this branch, and it always returns
            // false as the third value.
            if (!result.Cancelled && ((result.BtnId != null && result.BtnId.ButtonId == SDialogButtonId.Cancel) == false))
            {
                // Out parameter not possible, so check for tuple values
                if (result.Data is ITuple tuple && tuple.Length == 2 && tuple[0] is bool && tuple[1] is LegalPersonInfoDto)
                {
                    // The payload is a `(bool, LegalPersonInfoDto)` value tuple. It was already
                    // checked element by element through `ITuple`, so this cast cannot fail.
                    var (confirmed, partner) = ((bool, LegalPersonInfoDto))result.Data;


                    // A partner without a name is treated as not entered, and the confirmation
                    // flag is dropped.
                    if (!string.IsNullOrEmpty(partner.Name))
                    {
                        return (confirmed, partner, false);
                    }
                    else
                    {
                        return (false, null, false);
                    }
                }
                else
                {
                    return (false, null, false); // default return values, if Data is not a ValueTuple or null
                }
            }
            else
            {
                // Reached when the result reports `Cancelled`. A payload from a button other than
                // Cancel is still accepted, and the third value is true on every return in this
                // branch.
                if (result != null && result.Data != null && ((result.BtnId != null && result.BtnId.ButtonId == SDialogButtonId.Cancel) == false))
                {
                    if (result.Data is ITuple tuple && tuple.Length == 2 && tuple[0] is bool && tuple[1] is LegalPersonInfoDto)
                    {
                        var (confirmed, partner) = ((bool, LegalPersonInfoDto))result.Data;

                        // The save-to-code-table flag is true only when the `Help`-tagged primary
                        // button produced the result. The `FileUpload` save-without-code-table
                        // button and any other button set it to false.
                        partner.SaveToCodeTable = result.BtnId?.ButtonId == SDialogButtonId.Help ? true : false;

                        return (confirmed, partner, true);
                    }
                    else
                    {
                        return (false, null, true); // default return values, if Data is not a ValueTuple or null
                    }
                }
                else
                {
                    return (false, null, true);
                }
            }
        }

        /// <summary>
        /// Picks or enters a serial number for an item. It returns the value only when it fits the
        /// configured maximum length, and shows an error box and reports not confirmed otherwise.
        /// </summary>
        public async Task<(bool confirmed, string result)> GetSerialNumberDialog(ItemDto Item, bool SerialNumberControl, string? suggestSerial = null)
        {
            var result = await DialogService.Show<SerialNumberDialogContent>(Loc.GetSerialNumberTitle(), p =>
            {
                p.Add("Item", Item);
                p.Add("SerialNumberControl", SerialNumberControl);
                if (suggestSerial != null)
                {
                    p.Add("SelectedSerialNumber", suggestSerial);
                }
                // The same maximum length sent to the dialog is checked again below when the
                // result comes back.
                p.Add("MaxLength", ParameterLoader.CommonParameters?.MaxSerialNumberLength ?? 0);
            }, d =>
            {
                d.MinWidth = "900px";
                d.MaxWidth = "900px";
                d.AddConfirmButton();
                d.EnterConfirms = true;
            })!.Result;

            // Only the Confirm button is offered, so any close that is not a cancel counts as a
            // selection.
            if (!result.Cancelled)
            {
                var resData = result.Data as string;
                if (resData != null)
                {
                    // Example: with a maximum of 20, a 25-character serial shows the length error
                    // and returns `(false, "")`. When the parameters are not loaded the limit is
                    // 0, so any non-empty serial is rejected.
                    if (resData.Length > (ParameterLoader.CommonParameters?.MaxSerialNumberLength ?? 0))
                    {
                        await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDialogsSerialNumberLengthError(ParameterLoader.CommonParameters?.MaxSerialNumberLength ?? 0), "OK");
                        return (false, string.Empty);
                    }
                }
                // A payload that is not a string leaves `resData` null, and the method returns
                // `(true, null)`.
                return (true, resData);
            }

            return (false, string.Empty);
        }

        /// <summary>
        /// Picks or enters a batch number. Any close that is not a cancel is returned as confirmed,
        /// with the payload as a string, or null when the payload is not a string.
        /// </summary>
        public async Task<(bool confirmed, string result)> GetBatchNumberDialog(ItemDto Item, BatchNumberMode BatchNumberMode, string? suggestBatch = null)
        {
            var result = await DialogService.Show<BatchNumberDialogContent>(Loc.GetBatchNumberTitle(), p =>
            {
                p.Add("Item", Item);
                p.Add("BatchNumberMode", BatchNumberMode);
                if (suggestBatch != null)
                {
                    p.Add("SelectedBatchNumber", suggestBatch);
                }
            }, d =>
            {
                d.MinWidth = "900px";
                d.MaxWidth = "900px";
                // Only the `EnterEditChoose` mode can be cancelled from the footer. The other
                // modes offer Confirm alone, which forces a choice.
                if (BatchNumberMode == BatchNumberMode.EnterEditChoose)
                {
                    d.AddConfirmCancelButton();
                }
                else
                {
                    d.AddConfirmButton();

                }
                d.EnterConfirms = true;
            })!.Result;

            // Unlike the serial-number dialog, no length check is applied to the returned batch
            // number.
            if (!result.Cancelled)
            {
                var resData = result.Data as string;
                return (true, resData);
            }

            return (false, string.Empty);
        }

        /// <summary>
        /// Shows the gift-card entry dialog. In sale mode it then opens the sale dialog for the
        /// confirmed card before returning it. The card is returned whether or not that sale dialog
        /// completes.
        /// </summary>
        public async Task<GiftCardSaleDto?> GetGiftCardDialog(string Currency, Func<decimal, bool, Task<bool>> canAcceptCash, bool Sale = true, decimal PurchaseAmount = 0)
        {
            var result = await DialogService.Show<GiftCardDialogContent>(Loc.GetGiftCardsTitle(), p =>
            {
                p.Add("Currency", Currency);
                p.Add("Sale", Sale);
                p.Add("PurchaseAmount", PurchaseAmount);
            }, d =>
            {
                d.MinWidth = "600px";
                d.MaxWidth = "600px";
                d.AddConfirmCancelButton();
                d.EnterConfirms = true;
            })!.Result;

            // Only the Confirm button counts. Cancel or any other close returns null, and the sale
            // dialog is not opened.
            if (result != null && result.BtnId is { ButtonId: SDialogButtonId.Confirm })
            {
                var giftCard = result.Data as GiftCardSaleDto;

                // The confirmed card may be null if `Data` is not a `GiftCardSaleDto`. The sale
                // dialog then works on a new empty DTO.
                if (Sale)
                {
                    await GetGiftCardSaleDialog(giftCard, Currency, canAcceptCash);
                }

                return giftCard;
            }

            return null;
        }

        /// <summary>
        /// Shows the gift-card sale screen with the card, the currency and the `canAcceptCash`
        /// callback, and completes when it closes. Its result is not inspected.
        /// </summary>
        public Task GetGiftCardSaleDialog(GiftCardSaleDto GiftCard, string Currency, Func<decimal, bool, Task<bool>> canAcceptCash)
        {
            return DialogService.Show<GiftCardSaleDialogContent>(Loc.GetGiftCardsSaleDialogTitle(), p =>
            {
                p.Add("GiftCard", GiftCard ?? new GiftCardSaleDto());
                p.Add("Currency", Currency);
                p.Add("CanAcceptCash", canAcceptCash);
            }, d =>
            {
                // Width and height are 90% of the viewport, divided by the page's `--zoom` CSS
                // variable so the dialog keeps that share of the screen when the page is scaled.
                d.MinWidth = "calc(90vw / var(--zoom))";
                d.MaxWidth = "calc(90vw / var(--zoom))";
                d.MinHeight = "calc(90vh / var(--zoom))";
                d.MaxHeight = "calc(90vh / var(--zoom))";
                // The only footer button is a Cancel button relabelled as Close, so leaving the
                // screen never reports a confirmation.
                d.AddCancelButton(btn => btn.Text = CommonLoc.GetCommonTextClose());
                d.EnterConfirms = true;
            })!.Result;
        }

        /// <summary>
        /// Lets the user choose one of the given gift cards. It returns the confirmed card, or null
        /// for any other close or a payload of another type.
        /// </summary>
        public async Task<GiftCardDto?> GetGiftCardSelectorDialog(List<GiftCardDto> GiftCards)
        {
            var result = await DialogService.Show<GiftCardSelectorDialogContent>(Loc.GetGiftCardsSelectTitle(), p =>
            {
                p.Add("GiftCards", GiftCards);
            }, d =>
            {
                d.MinWidth = "calc(90vw / var(--zoom))";
                d.Width = "calc(90vw / var(--zoom))";
                d.MaxWidth = "calc(90vw / var(--zoom))";
                d.MinHeight = "calc(90vh / var(--zoom))";
                d.Height = "calc(90vh / var(--zoom))";
                d.MaxHeight = "calc(90vh / var(--zoom))";
                d.AddConfirmCancelButton();
                d.EnterConfirms = true;
            })!.Result;


            // Only the Confirm button selects a card.
            if (result != null && result.BtnId is { ButtonId: SDialogButtonId.Confirm })
            {
                return result.Data as GiftCardDto;
            }

            return null;
        }

        /// <summary>
        /// Generic code-table search: a `TEntity` search with `TDto` rows, optionally seeded with a
        /// key, a key field, a preset list, a filter and a sort order. Parameters are passed by
        /// string name, so they must match the component's parameter names.
        /// </summary>
        public async Task<(bool confirmed, TDto? result)> GetCodeTableDialog<TEntity, TDto>(string? Key = null, string? KeyField = null, List<TDto>? DtoList = null, Func<TEntity, bool>? EntityFilter = null, string? OrderField = null, bool OrderDesc = false) where TEntity : class where TDto : class
        {
            SDialogResult? result = await DialogService.Show<CodeTableDialogContent<TEntity, TDto>>(Loc.GetCodeTableSearchTitle(), p =>
            {
                if (KeyField != null)
                {
                    p.Add("KeyField", KeyField);
                }
                if (Key != null)
                {
                    p.Add("SearchQuery", Key);
                }

                // A missing list is replaced by an empty one, so the component always receives a
                // non-null `DtoList`.
                p.Add("DtoList", DtoList ?? new List<TDto>());

                if (EntityFilter != null)
                {
                    p.Add("EntityFilter", EntityFilter);
                }

                if (OrderField != null)
                {
                    p.Add("OrderField", OrderField);
                }
                p.Add("OrderDesc", OrderDesc);

            }, d =>
            {
                d.MinWidth = "calc(90vw / var(--zoom))";
                d.Width = "calc(90vw / var(--zoom))";
                d.MaxWidth = "calc(90vw / var(--zoom))";
                d.MinHeight = "calc(90vh / var(--zoom))";
                d.Height = "calc(90vh / var(--zoom))";
                d.MaxHeight = "calc(90vh / var(--zoom))";
                d.AddConfirmCancelButton();
                d.EnterConfirms = true;
            })!.Result;


            // On Confirm the flag is true even if `Data` is not a `TDto`. In that case the DTO
            // comes back null alongside a true flag.
            if (result != null && result.BtnId is { ButtonId: SDialogButtonId.Confirm })
            {
                TDto? resultDto = result.Data as TDto;
                return (true, resultDto);
            }

            return (false, null);
        }
        /// <summary>
        /// Shows a loyalty card. In view-only mode it offers Close, returns null at once without
        /// waiting, and leaves the dialog open. Otherwise it waits and returns the confirmed amount
        /// as a nullable decimal.
        /// </summary>
        public async Task<decimal?> GetLoyalityPointsDialog(LoyalityCardDto? loyalityCard = null, bool viewOnly = true, decimal? totalPayment = null)
        {
            var dialog = DialogService.Show<LoyalityCardDialogContent>(Loc.GetInvoicesInvoiceLoyalityCardsTitle(), p =>
            {
                if (loyalityCard != null)
                {
                    p.Add("LoyalityCard", loyalityCard);
                }

                if (totalPayment != null)
                {
                    p.Add("TotalPayment", totalPayment);
                }

                p.Add("ViewOnlyMode", viewOnly);
            }, d =>
            {
                d.MinWidth = "500px";
                d.Width = "500px";
                d.MaxWidth = "500px";

                // The `return` leaves only the options callback, so view-only dialogs get just the
                // Close button and no Confirm or Cancel.
                if (viewOnly)
                {
                    d.AddCloseButton();
                    return;
                }
                d.AddConfirmCancelButton();
            });

            // Only editable dialogs are awaited. A non-confirmed close, or a payload that is not a
            // decimal, returns null.
            if (!viewOnly)
            {
                var result = await dialog!.Result;

                if (result.HasConfirmed)
                {
                    return result.Data as decimal?;
                }
            }

            return null;
        }
        /// <summary>
        /// Asks for the reason an issued invoice is changed. Portrait layouts build a stacked
        /// flexible dialog, and other layouts show a single dialog. The model is returned on
        /// confirmation, and null in every other case.
        /// </summary>
        public async Task<IssuedInvoiceChangeModel> GetChangeReasonDialog(string tag, bool enterLegalPerson = true, string? reasonText = null)
        {
            //Portrait menu version
            if (LayoutService.Mode == ScreenMode.Portrait)
            {
                // The flexible dialog puts its contents in order: the cashier section first, when
                // a legal person is to be entered, then the portrait reason section.
                var menuResult = await FlexibleDialogService.Show(contents =>
                {

                    if (enterLegalPerson)
                    {
                        contents.Add<IssuedInvoiceChangeReasonCashierDialogContent>(parameters: null);
                    }

                    // The tag and any prefilled reason text go to the reason section only. The
                    // cashier section is added with no parameters.
                    contents.Add<IssuedInvoiceChangeReasonDialogContentPortrait>(parameters: parameters =>
                    {
                        parameters.Add(nameof(IssuedInvoiceChangeReasonDialogContentPortrait.Tag), tag);

                        //Used for transfering reason text from InvoiceConnectDialogContent to IssuedInvoiceChangeReasonDialogContent
                        if (reasonText != null)
                            parameters.Add(nameof(IssuedInvoiceChangeReasonDialogContentPortrait.ReasonText), reasonText);

                    });

                }, options =>
                {
                    options.Title = Loc.GetInvoicesReasonInvoiceChange();
                    options.AddConfirmCancelButton();

                });

                // Only a confirmed result is used, and its `Data` is cast with `as`, so a payload
                // of another type also gives null.
                return menuResult?.HasConfirmed == true ? menuResult.Data as IssuedInvoiceChangeModel : null;
            }

            //Mobile dialog/Dekstop dialog version
            var result = await DialogService.Show<IssuedInvoiceChangeReasonDialogContent>(Loc.GetInvoicesReasonInvoiceChange(), parameters =>
            {
                parameters.Add("Tag", tag);
                parameters.Add(nameof(IssuedInvoiceChangeReasonDialogContent.IsChangingPersonVisible), enterLegalPerson);

                //Used for transfering reason text from InvoiceConnectDialogContent to IssuedInvoiceChangeReasonDialogContent
                if (reasonText != null)
                    parameters.Add(nameof(IssuedInvoiceChangeReasonDialogContent.ReasonText), reasonText);

            }, options =>
            {
                // Enter confirms the reason dialog. Fixed minimum sizes leave room for the
                // optional person section controlled by `IsChangingPersonVisible`.
                options.AddConfirmCancelButton();
                options.EnterConfirms = true;
                options.Width = "650px";
                options.MinWidth = "500px";
                options.Height = "380px";
                options.MinHeight = "380px";


            })!.Result;

            // Confirmation alone is not enough: a payload that is not an
            // `IssuedInvoiceChangeModel` falls through to null.
            if (result.HasConfirmed)
            {
                var model = result.Data as IssuedInvoiceChangeModel;
                if (model != null)
                {
                    return model;
                }
            }

            return null;
        }
        /// <summary>
        /// Connects a sales book. There are three outcomes: the edited DTO on Confirm, an empty new
        /// DTO when the Cancel button closes it, and null for any other close.
        /// </summary>
        public async Task<SalesBookDto?> GetSalesBookConnectDialog(SalesBookDto? salesBook = null)
        {
            var result = await DialogService.Show<SalesBookDialogContent>(Loc.GetInvoicesInvoiceSalesBookConnect(), opt =>
            {
                // A null argument opens the dialog on a new empty sales book, so the component
                // always receives an instance.
                opt.Add(nameof(SalesBookDialogContent.SalesBook), salesBook ?? new SalesBookDto());
            }, p =>
            {
                p.Width = "350px";
                p.AddConfirmButton();
                p.AddWhiteFooterButton(btn =>
                {
                    btn.Text = CommonLoc.GetCommonTextDelete();
                });
                p.AddCancelButton();
            })!.Result;

            // Confirmation needs a payload. A confirmed result without data falls through to the
            // checks below.
            if (result?.HasConfirmed == true && result.Data != null)
            {
                return result.Data as SalesBookDto;
            }
            else
            {
                // The Cancel button returns an empty `SalesBookDto` rather than null, so callers
                // can tell it apart from other closes, which return null.
                if (result?.BtnId?.ButtonId == SDialogButtonId.Cancel)
                {
                    return new SalesBookDto();
                }
            }

            return null;
        }

    }
}
