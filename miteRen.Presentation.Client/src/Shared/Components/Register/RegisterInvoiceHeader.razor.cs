/*
 * Drives the header bar of the register's invoice screen and turns its button clicks into work on
 * the cascaded RegisterInvoiceViewModel. On initialization it reads the keyboard shortcut labels
 * from the action repository, the gift card setting and the header text, so Model must already be
 * cascaded by then. Most handlers branch on the current register state from the base class and
 * then call Model methods, send MediatR commands or queries, or open dialogs. Several handlers end
 * with the JS "removeFocus" call so that focus leaves the clicked button.
 */
#nullable disable
#pragma warning disable CS0108

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Services.Actions;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Core.Application.Client.Common;
using System.Collections.Generic;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.LoyalityCards.Queries;
using miteRen.Common.UI.Shared.Components;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.JSInterop;

using Telerik.Blazor.Components;
using Telerik.FontIcons;
using miteRen.Common;
using miteRen.Core.Domain.Client.Exceptions;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterInvoiceHeader : RegisterHeader<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDisposable
{
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }
    [Inject] private PosActionRepository PosActionRepository { get; set; }
    [Inject] private IPosDialogService PosDialogService { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }

    /// <summary>
    /// Ancestor components must supply this value before OnInitialized runs, because that method
    /// dereferences it without a null check.
    /// </summary>
    [CascadingParameter] public RegisterInvoiceViewModel Model { get; set; }
    [Parameter] public EventCallback<PresetViewMode> OnResizeClicked { get; set; }
    /// <summary>
    /// When a handler is bound, OnNewInvoiceClickedInternal calls it instead of creating the new
    /// document through Model.
    /// </summary>
    [Parameter] public EventCallback<bool> OnNewInvoiceClicked { get; set; }
    [Parameter] public EventCallback OnSelectGiftCard { get; set; }

    /// <summary>
    /// Each shortcut stays null when the repository lookup returns no action for its id.
    /// </summary>
    private string SellVoucherShortcut;
    private string UseVoucherShortcut;
    private string OpenRegisterShortcut;
    private string CopyItemsShortcut;
    private string DiscardInvoiceShortcut;
    private string NewInvoiceShortcut;
    private string ChangeDocumentShortcut;
    private IDisposable Subscription { get; set; }
    private TelerikButton LabelText;
    bool GiftCardsEnabled;

    string NewInvoiceTitle;
    string NewDeliveryNoteTitle;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        SellVoucherShortcut = PosActionRepository.GetActionById(PosActionId.SellVoucher)?.ShortcutKeyValue;
        UseVoucherShortcut = PosActionRepository.GetActionById(PosActionId.UseVoucher)?.ShortcutKeyValue;
        OpenRegisterShortcut = PosActionRepository.GetActionById(PosActionId.OpenRegister)?.ShortcutKeyValue;
        CopyItemsShortcut = PosActionRepository.GetActionById(PosActionId.CopyItems)?.ShortcutKeyValue;
        DiscardInvoiceShortcut =
            PosActionRepository.GetActionById(PosActionId.DiscardInvoice)?.ShortcutKeyValue;
        NewInvoiceShortcut = PosActionRepository.GetActionById(PosActionId.NewInvoice)?.ShortcutKeyValue;
        ChangeDocumentShortcut =
            PosActionRepository.GetActionById(PosActionId.ChangeDocument)?.ShortcutKeyValue;
        // If CommonParameters is missing, gift cards are treated as disabled.
        GiftCardsEnabled = Model.ParameterLoader.CommonParameters?.GiftCardsEnabled ?? false;

        // String concatenation turns a null shortcut into an empty string. For example, with the
        // shortcut "F5" the title ends in " (F5)", and with no shortcut it ends in " ()".
        NewInvoiceTitle = Loc.GetInvoicesInvoiceNew() + " " + "(" + NewInvoiceShortcut + ")";
        NewDeliveryNoteTitle = Loc.GetDeliveryNotesNew() + " " + "(" + ChangeDocumentShortcut + ")";
        HeaderText = Model.HeaderViewModel.HeaderText;
        // The enabled state of the menu items is computed only here, at initialization.
        CheckMenuItemsActions();
    }

    /// <summary>
    /// The isExpanded flag is not read. The method only schedules a re-render on the renderer's
    /// context.
    /// </summary>
    public override Task SetResizeButtonState(bool isExpanded)
    {
        return InvokeAsync(() => { StateHasChanged(); });
    }

    /// <summary>
    /// The command takes its Id from ViewModel.Document and does not read the document argument.
    /// The Result returned by Mediator is passed straight back to the caller.
    /// </summary>
    public override async Task<Result<bool>> UpdateDocumentDraftName(RegisterInvoice document, string draftName)
    {
        var command = new UpdateInvoiceDraftNameCommand()
        {
            Id = ViewModel.Document.Id,
            DraftName = draftName
        };

        return await Mediator.Send(command);
    }

    protected void CheckMenuItemsActions()
    {
        Model.HeaderViewModel.SetMenuItemsEnabled();
    }

    /// <summary>
    /// Every mode other than Simple shows the enter-fullscreen icon, and Simple shows the exit
    /// icon.
    /// </summary>
    string GetBtnResizeIconClass()
    {
        if (Model.LayoutService.PresetViewMode != PresetViewMode.Simple)
        {
            return "oi oi-fullscreen-enter";
        }

        return "oi oi-fullscreen-exit";
    }

    /// <summary>
    /// Outside the Invoice and DeliveryNote states, the navigation's ready-to-edit view is flagged
    /// to re-render before the layout changes. The parent is then notified with the new mode, which
    /// is read after ChangeLayout has finished.
    /// </summary>
    protected async Task OnBtnResizeClicked()
    {
        switch (RegisterStateViewModel.RegisterState)
        {
            case RegisterInvoiceState.Invoice:
            case RegisterInvoiceState.DeliveryNote:
                break;
            default:
                if (Model.RegisterNavigationContainer is not null)
                {
                    Model.RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
                }

                break;
        }

        await Model.LayoutService.ChangeLayout();
        await OnResizeClicked.InvokeAsync(Model.LayoutService.PresetViewMode);
        await JS.InvokeVoidAsync("removeFocus");
    }

    /// <summary>
    /// The state switch comes first, so the work that follows runs in the Invoice state.
    /// </summary>
    protected async Task OnNewInvoiceClickedInternal()
    {
        if (!RegisterStateViewModel.IsInvoiceState)
        {
            await Model.GoToState(RegisterInvoiceState.Invoice, true);
        }

        var notes = Model.Document.DraftName;

        if (Model != null)
        {
            if (OnNewInvoiceClicked.HasDelegate == false)
            {
                // The first flag is true only when a document exists and has no items.
                await Model.InitializeNewDocument(Model.Document != null && !Model.Document.Items.Any(), notes, true, false, true);
            }
            else
            {
                await OnNewInvoiceClicked.InvokeAsync();
            }
        }

        if (Model != null)
        {
            // The document number is refreshed and the last printed invoice is cleared on both
            // paths, after the new document exists.
            await Model.HeaderViewModel.RefreshDocumentNumber();
            await Model.ClearLastPrintedInvoice();
        }

        // The focus removal is started but not awaited.
        _ = JS.InvokeVoidAsync("removeFocus");
    }

    /// <summary>
    /// Entering the delivery-note state passes LoadEmptyDraft = true. If that state is already
    /// active, only the focus is removed.
    /// </summary>
    protected async Task OnNewDeliveryNoteClickedInternal()
    {
        if (!RegisterStateViewModel.IsDeliveryNoteState)
        {
            await Model.GoToState(RegisterInvoiceState.DeliveryNote, true, new Dictionary<string, object>()
            {
                { "LoadEmptyDraft", true }
            });
        }

        var notes = Model.Document.DraftName;

        _ = JS.InvokeVoidAsync("removeFocus");
    }

    protected async Task OnDiscardCurrentInvoiceClicked()
    {
        if (Model?.Document == null || PosDialogService == null)
        {
            return;
        }

        var document = Model.Document;
        var title = document.DraftName;
        
        // A draft without a name is shown in the prompt by its FURS number for Model.Country.
        if (string.IsNullOrEmpty(title))
        {
            title = document.GetFURSNumber(Model.Country);
        }
        
        var result = await PosDialogService.GetDiscardCurrentDocumentPromptDialog(DocumentType.Invoice, title);

        // A false answer means the user declined, so nothing is discarded.
        if (result == false)
        {
            return;
        }

        try
        {
            // Item insertion is blocked while the discard runs. The finally block restores it on
            // every exit, including the early return after a failed delete and any exception.
            Model.AllowItemInsert = false;

            var deleteResult = await Model.DiscardDraftDocument(document.Id);

            if (deleteResult == false)
            {
                return;
            }

            // Once the delete succeeds, the legal-person discount table, the legal-person search,
            // the draft list and the navigation view are reset before a new document is
            // initialized.
            Model.InvoiceLegalPersonDiscountTable?.Refresh();
            Model.LegalPersonSearch?.Clear();

            Model.RegisterDraftDocuments?.DeleteDraft(document);

            Model.RegisterNavigationContainer?.RegisterNavigationReadyToEditState.ShouldRerender = true;

            await Model.InitializeNewDocument(true);

            await InvokeAsync(StateHasChanged);
        }
        finally
        {
            Model.AllowItemInsert = true;
        }
    }

    /// <summary>
    /// The dialog opens prefilled with the current header and footer descriptions. A null return
    /// means it was cancelled and nothing is saved.
    /// </summary>
    protected async Task OnAddDescriptionClicked()
    {
        if (Model != null)
        {
            var model = await PosDialogs.GetAdditionalDataDialog(new InvoiceAdditionalDataModel()
            {
                HeaderDescription = Model.Document.HeaderDescription,
                FooterDescription = Model.Document.FooterDescription,
            });

            if (model != null)
            {
                await Model.UpdateInvoiceHeaderFooterDescription(model);
            }
        }
    }

    /// <summary>
    /// These handlers forward to Model. Where ?. is used, a null Model yields an already completed
    /// task.
    /// </summary>
    protected Task OnAddVoucherClicked()
    {
        return Model?.AddSelectedVoucherRequest(null) ?? Task.CompletedTask;
    }

    protected Task OnOpenRegisterClicked()
    {
        return Model.OpenRegisterRequest() ?? Task.CompletedTask;
    }

    protected Task OnUseVoucherClicked()
    {
        return Model?.UseVoucherRequest(null) ?? Task.CompletedTask;
    }

    protected Task OnCopyItemsClicked()
    {
        return Model?.CopyItemsRequest() ?? Task.CompletedTask;
    }

    protected Task OnConnectedInvoiceClicked()
    {
        return Model?.ShowConnectionDialog() ?? Task.CompletedTask;
    }

    /// <summary>
    /// In the payments state, the customer's loyalty card is queried, and the conversion dialog
    /// opens only when the available amount is positive. A chosen value is added as loyalty point
    /// items. A NoInternetAccessException is caught and ends the handler without any message.
    /// </summary>
    private async Task OnLoyalityCardsClicked()
    {
        if (RegisterStateViewModel.IsPayments)
        {
            try
            {
                var query = new GetLoyalityCardQuery
                {
                    CustomerId = Model.Document.CustomerId
                };

                var result = await Mediator.Send(query);

                if (result != null && result.Succeeded && result.Data != null)
                {
                    var dto = result.Data;

                    if (dto.AvailableAmount > 0)
                    {
                        var convertValue = await PosDialogs.GetLoyalityPointsDialog(dto, false, Model.Document.TotalPayment);
                        if (convertValue.HasValue)
                        {
                            await Model.AddLoyalityPointItems(convertValue.Value);
                        }
                    }
                }
            }
            catch (NoInternetAccessException)
            {
            }
        }
        else
        {
            // Outside the payments state, the dialog opens with no card data and no payment total,
            // and its result is ignored.
            await PosDialogs.GetLoyalityPointsDialog(null, true, null);
        }
    }

    /// <summary>
    /// Opens the item copy dialog in view-only mode to list the document's connected documents. Its
    /// only footer button is a custom Close button, and its width is kept between 750px and 1000px.
    /// </summary>
    private void DisplayConnectedDocuments()
    {
        var title = Loc.GetInvoicesInvoiceItemCopyDocumentViewOnlyTitle();

        DialogService.Show<ItemCopyDialogContent>(title,
            parameters =>
            {
                parameters.Add(nameof(ItemCopyDialogContent.ViewOnlyMode), true);
                parameters.Add(nameof(ItemCopyDialogContent.Invoice), Model.Document);
                parameters.Add(nameof(ItemCopyDialogContent.UsedDocuments), Model.Document.ConnectedDocuments);
            },
            options =>
            {
                options.AddCustomFooterButton((btn) => { btn.Text = CommonLoc.GetCommonTextClose(); });

                options.MinWidth = "750px";
                options.MaxWidth = "1000px";
            });
    }

    /// <summary>
    /// Outside the payments state, this finds the "miLogout" menu item and passes it to the
    /// navigation container's menu callback in cancellable args, exactly as if the item had been
    /// picked from the menu. Nothing happens if that item is absent.
    /// </summary>
    async Task OnCashierClick()
    {
        if (Model?.RegisterNavigationContainer?.MenuItems != null)
        {
            if (RegisterStateViewModel.IsPayments == false)
            {
                var registerMenuItem = Model.RegisterNavigationContainer.MenuItems.FirstOrDefault(f => f.Id.Equals("miLogout"));

                if (registerMenuItem != null)
                {
                    var args = new EventArgsWithCancel<RegisterMenuItem>(registerMenuItem);

                    await Model.RegisterNavigationContainer.OnMenuItemCallback.InvokeAsync(args);
                }
            }
        }
    }

    /// <summary>
    /// Opens the gift card dialog with the register currency, the cash acceptance setting, true and
    /// a zero amount.
    /// </summary>
    Task<GiftCardSaleDto> OpenGiftCards()
    {
        return PosDialogs.GetGiftCardDialog(Model.Currency,
            Model.CanAcceptCash,
            true,
            0.0m);
    }

    Task SelectGiftCard()
    {
        // Only the payment options hand a handler in (a gift card as payment); on the sale screen,
        // where the button shows, it sells one.
        return OnSelectGiftCard.HasDelegate ? OnSelectGiftCard.InvokeAsync() : OpenGiftCards();
    }

    async Task ConnectFromSalesBook()
    {
        SalesBookDto result;

        SalesBookDto existingConnection = null;
        // A connection already exists only when the document has a sales book invoice number. A
        // missing date becomes default(DateTime), and a missing serial number becomes an empty
        // string.
        if (!string.IsNullOrEmpty(Model.Document.SalesBookInvoiceNumber))
        {
            existingConnection = new SalesBookDto()
            {
                InvoiceNumber = Model.Document.SalesBookInvoiceNumber,
                IssueDateTime = Model.Document.SalesBookInvoiceDate ?? default,
                SerialNumber = Model.Document.SalesBookSerialNumber ?? string.Empty,
            };
        }

        result = await PosDialogs.GetSalesBookConnectDialog(existingConnection);

        if (result != null)
        {
            var operation = await Model.UpdateSalesBookConnection(result);

            // A null operation gives !null, which is null, and ?? false turns that into false. So
            // only an explicit Succeeded == false shows the error box, and a null result falls
            // through to the else branch.
            if (!operation?.Succeeded ?? false)
            {
                await DialogService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetExceptionErrorSavingInvoice(),
                    yesText: "OK");
            }
            else
            {
                // The sales book values are copied onto the document, and its issue date is set to
                // the sales book issue date.
                Model.Document.SalesBookSerialNumber = result?.SerialNumber ?? string.Empty;
                Model.Document.SalesBookInvoiceDate = result?.IssueDateTime ?? default;
                Model.Document.IssueDateTime = result?.IssueDateTime ?? DateTime.Now;
                Model.Document.SalesBookInvoiceNumber = result?.InvoiceNumber ?? string.Empty;
            }

            // The header is refreshed whether the save succeeded or failed, provided
            // Model.RegisterHeader is set.
            await (Model.RegisterHeader?.Refresh() ?? Task.CompletedTask);
        }
    }

    /// <summary>
    /// The subscription is released before the base class disposes.
    /// </summary>
    public override void Dispose()
    {
        GC.SuppressFinalize(this);
        Subscription?.Dispose();
        base.Dispose();
    }
}
