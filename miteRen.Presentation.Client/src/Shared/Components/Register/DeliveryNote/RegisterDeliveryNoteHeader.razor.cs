/*
 * Renders the delivery-note register header as a Telerik-based toolbar built by hand in
 * BuildRenderTree rather than in Razor markup. The toolbar holds the header text, an optional
 * split button for creating a new delivery note or invoice, an "open register" overflow action,
 * and a discard action whose handler and enabled state depend on the document's status. The
 * handlers work through the cascaded RegisterDeliveryNoteViewModel: they switch register states,
 * initialize fresh documents and ask for confirmation in a yes/no dialog before discarding.
 * Shortcut labels are looked up in PosActionRepository, and a global style block is emitted after
 * the toolbar on every render.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using miteRen.Common.UI.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Toolbar;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services.Actions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Presentation.Client.Services;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    /// <summary>
    /// Header component specialised for delivery notes; members such as ViewModel,
    /// RegisterStateViewModel, HeaderText, Mediator and OnDocumentTextClick are inherited from the
    /// generic RegisterHeader base and used here as given.
    /// </summary>
    public class RegisterDeliveryNoteHeader : RegisterHeader<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>
    {
        /// <summary>
        /// Emitted as raw markup after the toolbar on every render, so these selectors are not
        /// scoped to this component; rules such as .k-popup or .k-menu-link affect any matching
        /// Telerik element on the page while the header is rendered. The doubled quotes are
        /// verbatim-string escapes producing "Open Sans" in the CSS.
        /// </summary>
        private const string HeaderStyles = @"<style>
    .inv-text {
        text-align: left;
        font: normal normal 500 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
        /*max-width: calc(100% - 225px);*/
        overflow: hidden;
        background-color: transparent !important;
    }

    .telerik-blazor.k-button.inv-text.k-button-solid {
        text-align: left;
        font: normal normal 500 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
        padding: 0px;
        outline: none;
        border-width: 0px;
        border-style: none;
        box-shadow: none !important;
        background-image: none;
    }

    .cashier-text {
        margin-top: -20px;
        text-align: left;
        padding-left: 3px;
        font: normal normal 600 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #A4A6A7;
        opacity: 1;
    }

    .cashier-text-no-button {
        margin-top: -20px;
        text-align: left;
        padding-left: 3px;
        font: normal normal 600 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #A4A6A7;
        opacity: 1;
    }

    .cashier-text:hover {
        background-color: #f5f5f5;
        cursor: pointer;
    }

    .inv-btn-new-text .k-button-text {
        text-align: left !important;
        font: normal normal 600 14px/19px Open Sans !important;
        letter-spacing: 0px !important;
        color: #0072BC !important;
        opacity: 1 !important;
    }

    .inv-btn-new-document-text {
        text-align: left !important;
        font: normal normal 600 14px/19px Open Sans !important;
        letter-spacing: 0px !important;
        color: #0072BC !important;
        opacity: 1 !important;
    }

    .inv-btn-resize {
        height: 34px;
    }

    .inv-btn-resize span {
        transform: rotate(90deg);
    }

    .inv-toolbar {
        background-color: transparent !important;
        border: none;
    }

    .inv-toolbar .k-overflow-anchor {
        background-color: #fff !important;
        border-color: #fff !important;
        font-family: ""Open Sans"" !important;
        font-size: 14px !important;
        font-weight: 400 !important;
        color: #121212 !important;
        box-shadow: 0px 1px 3px #00000029 !important;
    }

    .k-popup {
        padding: 5px 20px 5px 20px;
    }

    .k-menu-item {
        text-align: left;
        font: normal normal 600 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
    }

    .k-menu-item .k-menu-link-text {
        padding-top: 10px;
        padding-bottom: 10px;
    }

    .k-menu-group .k-item:focus > .k-link,
    .k-menu-group .k-item.k-focus > .k-link,
    .k-menu.k-context-menu .k-item:focus > .k-link,
    .k-menu.k-context-menu .k-item.k-focus > .k-link {
        box-shadow: none !important;
    }

    .toolbar-spacer {
        margin-right: 30px;
    }

    .inv-toolbar > .k-toolbar-overflow-button {
        background-color: #fff !important;
        border-color: #fff !important;
        font-family: ""Open Sans"";
        font-size: 14px;
        font-weight: 400;
        color: #121212;
        border-color: #fff !important;
        border-style: solid;
        box-shadow: 0px 1px 3px rgba(0, 0, 0, .1607843137) !important;
        width: 34px;
    }

    .k-menu-link {
        text-align: left;
        font: normal normal 400 14px/19px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
    }

    .k-menu-link .k-menu-link-text {
        padding-top: 10px;
        padding-bottom: 10px;
    }
</style>";

        /// <summary>
        /// Hides the base class's Model with a cascaded RegisterDeliveryNoteViewModel; every
        /// handler in this class reads this property, so it must be supplied by an ancestor
        /// CascadingValue of this exact type.
        /// </summary>
        [CascadingParameter]
        public new RegisterDeliveryNoteViewModel Model { get; set; }
        /// <summary>
        /// Raised after LayoutService.ChangeLayout completes, carrying the preset mode that is now
        /// active.
        /// </summary>
        [Parameter]
        public EventCallback<PresetViewMode> OnResizeClicked { get; set; }
        /// <summary>
        /// When a parent binds this callback, it replaces the default InitializeNewDocument call in
        /// OnNewDeliveryNoteClickedInternal, so the parent becomes responsible for creating the new
        /// document.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnNewDeliveryNoteClicked { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; }
        [Inject]
        private RegisterLayoutService LayoutService { get; set; }
        [Inject]
        private PosActionRepository PosActionRepository { get; set; }
        [Inject]
        private CommonLocalizer CommonLoc { get; set; }
        [Inject]
        private ClientLocalizer Loc { get; set; }
        [Inject]
        private IJSRuntime JS { get; set; }

        /// <summary>
        /// HeaderText is copied once from the header view model here; a null Model or
        /// HeaderViewModel at this point throws, and later changes to the view model's text are not
        /// picked up unless HeaderText is reassigned.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            HeaderText = Model.HeaderViewModel.HeaderText;
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position, as Blazor's diffing requires;
        /// they are unique across this method and the nested fragments, and reusing or computing
        /// them at runtime would break the diff.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SToolbar>(0);
            builder.AddComponentParameter(1, "Class", "inv-toolbar");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildToolbarContent);
            builder.CloseComponent();

            // Sequence 64 sits above every number used inside the toolbar fragments, keeping the
            // style block's position distinct.
            builder.AddMarkupContent(64, HeaderStyles);
        }

        /// <summary>
        /// Item order matters: the header text comes first, the ToolBarSpacer pushes everything
        /// after it to the right, and the buttons marked Overflow end up in the toolbar's overflow
        /// menu.
        /// </summary>
        private void BuildToolbarContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ToolBarTemplateItem>(3);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildHeaderText);
            builder.CloseComponent();

            builder.OpenComponent<ToolBarSpacer>(16);
            builder.CloseComponent();

            // The new-document button is hidden during compound edit, technical correction and
            // document viewing, because each of these states would be left by starting a new
            // document.
            if (!RegisterStateViewModel.IsCompoundEdit &&
                !RegisterStateViewModel.IsTechnicalCorrection &&
                RegisterStateViewModel.RegisterState != RegisterInvoiceState.ViewDocument)
            {
                // The NewInvoice action's shortcut is read once per render and passed into the
                // fragment closure, where it labels the main part of the split button.
                var shortcutKey = GetShortcut(PosActionId.NewInvoice);

                builder.OpenComponent<ToolBarTemplateItem>(17);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(itemBuilder => BuildNewDocumentButton(itemBuilder, shortcutKey)));
                builder.CloseComponent();
            }

            // Open register is rendered in every state and always sits in the overflow menu.
            builder.OpenComponent<SWhiteToolBarButton>(40);
            builder.AddComponentParameter(41, "ActionId", (PosActionId?)PosActionId.OpenRegister);
            builder.AddComponentParameter(42, "ShortcutString", GetShortcut(PosActionId.OpenRegister));
            builder.AddComponentParameter(43, "Overflow", (SToolbarButtonBase.SToolBarItemOverflow?)SToolbarButtonBase.SToolBarItemOverflow.Overflow);
            builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenRegisterClicked));
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(46, Loc.GetPosHardwareOpenRegister());
            }));
            builder.CloseComponent();

            // Only one discard button is ever rendered. A draft document gets "discard" (whole
            // draft), while any other status gets "discard changes". Nothing is shown without a
            // document, in compound edit or when only viewing.
            if (ViewModel.Document != null)
            {
                if (!RegisterStateViewModel.IsCompoundEdit &&
                    RegisterStateViewModel.RegisterState != RegisterInvoiceState.ViewDocument &&
                    ViewModel.Document.DocumentStatus == DocumentStatus.Draft)
                {
                    builder.OpenComponent<SWhiteToolBarButton>(47);
                    builder.AddComponentParameter(48, "ActionId", (PosActionId?)PosActionId.DiscardInvoice);
                    builder.AddComponentParameter(49, "ShortcutString", GetShortcut(PosActionId.DiscardInvoice));
                    builder.AddComponentParameter(50, "Overflow", (SToolbarButtonBase.SToolBarItemOverflow?)SToolbarButtonBase.SToolBarItemOverflow.Overflow);
                    builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDiscardCurrentDeliveryNoteClicked));
                    // This branch already requires Draft status, so Enabled is true here whenever
                    // Model.Document matches ViewModel.Document.
                    builder.AddComponentParameter(52, "Enabled", Model.Document.DocumentStatus == DocumentStatus.Draft);
                    builder.AddAttribute(53, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(54, Loc.GetDeliveryNotesDiscard());
                    }));
                    builder.CloseComponent();
                }
                else if (!RegisterStateViewModel.IsCompoundEdit &&
                         RegisterStateViewModel.RegisterState != RegisterInvoiceState.ViewDocument)
                {
                    builder.OpenComponent<SWhiteToolBarButton>(55);
                    builder.AddComponentParameter(56, "ActionId", (PosActionId?)PosActionId.DiscardInvoice);
                    builder.AddComponentParameter(57, "ShortcutString", GetShortcut(PosActionId.DiscardInvoice));
                    builder.AddComponentParameter(58, "Overflow", (SToolbarButtonBase.SToolBarItemOverflow?)SToolbarButtonBase.SToolBarItemOverflow.Overflow);
                    builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDiscardChangesClicked));
                    // For non-draft documents the button renders but is enabled only when the
                    // status is Completed; any other status shows it disabled.
                    builder.AddComponentParameter(60, "Enabled", Model.Document.DocumentStatus == DocumentStatus.Completed);
                    builder.AddAttribute(61, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.AddContent(62, Loc.GetDeliveryNotesDiscardChanges());
                    }));
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// The header text is a clickable button that triggers the base class's
        /// OnDocumentTextClick, except in Payment, compound edit or view-document states, where it
        /// is a plain span with the same styling.
        /// </summary>
        private void BuildHeaderText(RenderTreeBuilder builder)
        {
            if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.Payment &&
                !RegisterStateViewModel.IsCompoundEdit &&
                RegisterStateViewModel.RegisterState != RegisterInvoiceState.ViewDocument)
            {
                builder.OpenComponent<TelerikButton>(5);
                builder.AddComponentParameter(6, "Class", "inv-text");
                builder.AddComponentParameter(7, "Title", HeaderText);
                builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDocumentTextClick));
                builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddContent(10, HeaderText);
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(11, "div");
                builder.OpenElement(12, "span");
                builder.AddAttribute(13, "class", "inv-text");
                builder.AddContent(14, HeaderText);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// The main part of the split button creates a delivery note; its single dropdown item
        /// creates an invoice instead.
        /// </summary>
        private void BuildNewDocumentButton(RenderTreeBuilder builder, string shortcutKey)
        {
            builder.OpenComponent<SSplitButton>(19);
            builder.AddComponentParameter(20, "Class", "inv-btn-new-text");
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewDeliveryNoteClickedInternal));
            // The tooltip always appends the parentheses, so with a shortcut "F2" it reads "<new>
            // (F2)", and with a null shortcut it ends in " ()". The visible label below adds the
            // parenthesised part only for a non-empty shortcut.
            builder.AddComponentParameter(22, "Title", Loc.GetDeliveryNotesNew() + " (" + shortcutKey + ")");
            builder.AddAttribute(23, "SplitButtonContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.AddContent(24, Loc.GetDeliveryNotesNew());
                if (!string.IsNullOrEmpty(shortcutKey))
                {
                    contentBuilder.OpenElement(25, "span");
                    contentBuilder.AddContent(26, "(");
                    contentBuilder.AddContent(27, shortcutKey);
                    contentBuilder.AddContent(28, ")");
                    contentBuilder.CloseElement();
                }
            }));
            builder.AddAttribute(29, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenComponent<SplitButtonItem>(30);
                itemsBuilder.AddComponentParameter(31, "Class", "inv-btn-new-document-text");
                itemsBuilder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewInvoiceClickedInternal));
                itemsBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenElement(34, "span");
                    itemBuilder.AddAttribute(35, "class", "inv-btn-new-document-text");
                    itemBuilder.AddContent(36, Loc.GetInvoicesInvoiceNew());
                    itemBuilder.AddContent(37, " (");
                    // The invoice item always shows parentheses, even when GetShortcut returns
                    // null.
                    itemBuilder.AddContent(38, GetShortcut(PosActionId.NewInvoice));
                    itemBuilder.AddContent(39, ")");
                    itemBuilder.CloseElement();
                }));
                itemsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns null when the repository has no action for the id, or when the action is not an
        /// IPosActionBase; callers must tolerate a null label.
        /// </summary>
        private string GetShortcut(PosActionId actionId)
        {
            return (PosActionRepository.GetActionById(actionId) as IPosActionBase)?.ShortcutKeyValue;
        }

        /// <summary>
        /// The view model switches to EditInvoice with the LoadEmptyDraft flag only when the
        /// register is not already in an invoice state. The navigation container is then
        /// re-rendered when one exists, so the new state's view appears.
        /// </summary>
        protected async Task OnNewInvoiceClickedInternal()
        {
            if (!RegisterStateViewModel.IsInvoiceState)
            {
                await Model.GoToState(RegisterInvoiceState.EditInvoice, true, new Dictionary<string, object>
                {
                    { "LoadEmptyDraft", true }
                });
                await (Model.RegisterNavigationContainer?.Rerender() ?? Task.CompletedTask);
            }

            var draftName = Model.Document.DraftName;

            // Fire-and-forget call to a page-level "removeFocus" JS function; the task is
            // discarded, so JS errors are not observed here and the handler does not wait for
            // focus to clear.
            _ = JS.InvokeVoidAsync("removeFocus");

        }
        /// <summary>
        /// Enters the delivery-note edit state if needed, then creates the new note either through
        /// the parent callback or directly, and finally clears the last finished delivery note in
        /// both cases.
        /// </summary>
        protected async Task OnNewDeliveryNoteClickedInternal()
        {
            if (!RegisterStateViewModel.IsDeliveryNoteState)
            {
                await Model.GoToState(RegisterInvoiceState.EditDeliveryNote, true);
                await (Model.RegisterNavigationContainer?.Rerender() ?? Task.CompletedTask);
            }

            var draftName = Model?.Document?.DraftName;

            if (Model != null)
            {
                if (!OnNewDeliveryNoteClicked.HasDelegate)
                {
                    // The first argument is true only when a document exists and has no items,
                    // e.g. an untouched empty draft, letting the view model treat it differently
                    // from a document with lines; the draft name read above is passed along.
                    await Model.InitializeNewDocument(
                        Model.Document != null && !Model.Document.Items.Any(), 
                        draftName, 
                        true, 
                        false, 
                        true);
                }
                else
                {
                    await OnNewDeliveryNoteClicked.InvokeAsync();
                }

                await (Model?.ClearLastFinishedDeliveryNote() ?? Task.CompletedTask);
            }

            _ = JS.InvokeVoidAsync("removeFocus");
        }

        /// <summary>
        /// Picks the Open Iconic class: "enter" for every preset mode other than Extended, "exit"
        /// when already Extended.
        /// </summary>
        private string GetBtnResizeIconClass()
        {
            if (LayoutService.PresetViewMode != PresetViewMode.Extended)
            {
                return "oi oi-fullscreen-enter";
            }
            else
            {
                return "oi oi-fullscreen-exit";
            }
        }
        protected async Task OnBtnResizeClicked()
        {
            // Outside CreateQuote and Search, the ready-to-edit navigation state is flagged to
            // re-render before the layout changes, so it redraws for the new size.
            if (RegisterStateViewModel.RegisterState != RegisterInvoiceState.CreateQuote &&
                RegisterStateViewModel.RegisterState != RegisterInvoiceState.Search)
            {
                if (Model.RegisterNavigationContainer != null)
                {
                    Model.RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
                }
            }

            await LayoutService.ChangeLayout();

            // Invoked after ChangeLayout so the parent receives the updated PresetViewMode, not
            // the previous one.
            await OnResizeClicked.InvokeAsync(LayoutService.PresetViewMode);

            _ = JS.InvokeVoidAsync("removeFocus");
        }

        /// <summary>
        /// Silently does nothing when no Model is cascaded; the same null-coalescing pattern is
        /// used by the voucher handlers below.
        /// </summary>
        protected async Task OnOpenRegisterClicked()
        {
            await (Model?.OpenRegisterRequest() ?? Task.CompletedTask);
        }

        protected async Task OnAddVoucherClicked()
        {
            // The voucher request is sent with a null argument, leaving its selection to the view
            // model.
            await (Model?.AddSelectedVoucherRequest(null) ?? Task.CompletedTask);
        }

        protected async Task OnUseVoucherClicked()
        {
            await (Model?.UseVoucherRequest(null) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Discards the whole draft after confirmation. The label prefers DraftName and falls back
        /// to DocumentNumber when that is null or empty.
        /// </summary>
        protected async Task OnDiscardCurrentDeliveryNoteClicked()
        {
            if (Model != null && DialogService != null)
            {
                var documentNumber = Model.Document.DraftName;

                if (string.IsNullOrEmpty(documentNumber))
                {
                    documentNumber = Model.Document.DocumentNumber;
                }

                var result = await DialogService.ShowYesNoMessageBox(
                    CommonLoc.GetCommonTextConfirmation(),
                    (MarkupString)Loc.GetDeliveryNotesDeliveryNoteDiscardQuestion(WebUtility.HtmlEncode(documentNumber ?? string.Empty)),
                    btnYes => { btnYes.ButtonType = SDialogButtonType.Warning; },
                    null,
                    null,
                    (dialog) =>
                    {
                        dialog.Width = "300px";
                        dialog.EnterConfirms = true;
                    });

                // The comparison with true treats both false and null from the dialog as "no
                // action".
                if (result == true)
                {
                    // Only when the view model reports success are the ready-to-edit delivery-note
                    // view flagged to re-render and a fresh document with no draft name
                    // initialized; a failed discard leaves everything as it was.
                    bool fromDiscardCurrentDeliveryNoteClicked = await Model.DiscardDraftDocument(Model.Document.Id, true, true);
                    if (fromDiscardCurrentDeliveryNoteClicked)
                    {
                        if(Model.RegisterNavigationContainer != null)
                        {
                            Model.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
                        }
                        await Model.InitializeNewDocument(true,null,true,false,true);
                        // Routed through InvokeAsync so the re-render is dispatched on the
                        // renderer's synchronization context after the awaited calls.
                        await InvokeAsync(StateHasChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Same confirmation flow as discarding a draft, but it calls DiscardChanges, which reverts
        /// edits to a non-draft document, and uses the "discard changes" question.
        /// </summary>
        protected async Task OnDiscardChangesClicked()
        {
            if (Model != null && DialogService != null)
            {
                var documentNumber = Model.Document.DraftName;

                if (string.IsNullOrEmpty(documentNumber))
                {
                    documentNumber = Model.Document.DocumentNumber;
                }

                var result = await DialogService.ShowYesNoMessageBox(
                    CommonLoc.GetCommonTextConfirmation(),
                    (MarkupString) Loc.GetDeliveryNotesDeliveryNoteDiscardChangesQuestion(WebUtility.HtmlEncode(documentNumber ?? string.Empty)),
                    btnYes => { btnYes.ButtonType = SDialogButtonType.Warning; },
                    null,
                    null,
                    (dialog) =>
                    {
                        dialog.Width = "300px";
                        dialog.EnterConfirms = true;
                    });

                if (result == true)
                {
                    // On success the header resets exactly as after a draft discard: the view is
                    // flagged to re-render, a new document is initialized and the component
                    // re-renders.
                    bool fromDiscardCurrentInvoiceClicked = await Model.DiscardChanges(Model.Document.Id);
                    if (fromDiscardCurrentInvoiceClicked)
                    {
                        if (Model.RegisterNavigationContainer != null)
                        {
                            Model.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
                        }
                        await Model.InitializeNewDocument(true, null, true, false, true);
                        await InvokeAsync(StateHasChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The isExpanded argument is ignored; re-rendering is enough because the layout state is
        /// read from LayoutService while rendering.
        /// </summary>
        public override async Task SetResizeButtonState(bool isExpanded)
        {
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The id comes from ViewModel.Document rather than from the document argument, and the
        /// null-forgiving operator only silences the compiler, so a missing document throws at
        /// runtime. The command's Result is returned unchanged to the caller.
        /// </summary>
        public override async Task<Result<bool>> UpdateDocumentDraftName(RegisterDeliveryNote document, string draftName)
        {
            return await Mediator.Send(new UpdateDeliveryNoteDraftNameCommand()
            {
                Id = ViewModel.Document!.Id,
                DraftName = draftName
            });
        }
    }
}
