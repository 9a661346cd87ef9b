/*
 * Code-behind for a Blazor register view that browses issued delivery notes. When a note is chosen
 * in the list, it loads the full note through the mediator and loads it into a preview view model
 * taken from the cascading main view model. It then refreshes the child panels: head, items,
 * advances, texts, print copies and partner search. Shop selection, edit, new and close actions
 * work on the main view model's document. Tab switches are stored as a parameter.
 * OnInitializedAsync must run before the selection handlers, because they rely on the preview view
 * model it creates.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document.DeliveryNote;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Common.Utils;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MediatR;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
    public partial class RegisterNavigationIssuedDeliveryNotesState : ComponentBase
    {
        [Inject]
        private ICommonParametersLoader ParameterLoader { get; set; } = default!;

        [Inject]
        private IRegisterLoginService LoginService { get; set; } = default!;

        [Inject]
        private IPosDialogService PosDialogs { get; set; }

        [Inject]
        private IDialogProxyService PrintDialogService { get; set; }

        [Inject]
        private ISDialogService DialogService { get; set; } = default!;

        [Inject]
        private IMediator Mediator { get; set; }

        [Inject]
        private IMapper Mapper { get; set; }

        [Inject]
        private CommonLocalizer CommonLoc { get; set; }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        [Inject] 
        RegisterLayoutService LayoutService { get; set; } = default!;

        /// <summary>
        /// Shared main view model. It owns the editable document, the shop autocomplete, the
        /// partner search and the tab parameter. The shop handlers read its Document without null
        /// checks.
        /// </summary>
        [CascadingParameter]
        public RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; set; } = default!;

        [Parameter]
        public EventCallback OnNavigationClicked { get; set; }

        [Parameter]
        public string Title { get; set; } = default!;

        public string CashierName { get; private set; } = string.Empty;

        /// <summary>
        /// The note shown in preview. It is the full note returned by GetDeliveryNoteQuery, or the
        /// list row itself when the query returned no data. It is null after the selection is
        /// cleared.
        /// </summary>
        public DeliveryNoteDto? SelectedDeliveryNote { get; private set; }

        /// <summary>
        /// A separate view model obtained from the main one, so previewing a list selection works
        /// on its own Document and not on the main document.
        /// </summary>
        private RegisterDeliveryNoteViewModel PreviewDeliveryNoteViewModel { get; set; } = default!;

        private LegalPersonSearchDto? SelectedPartner { get; set; } = default!;

        /// <summary>
        /// The child component properties are null until assigned, so OnDeliveryNoteSelected and
        /// OnDeliveryNotePrinted null-check them before refreshing.
        /// </summary>
        private DeliveryNoteHead DeliveryNoteHead { get; set; } = default!;

        private DeliveryNoteItemsPreview DeliveryNoteItemsPreview { get; set; } = default!;

        private DeliveryNoteAdvances DeliveryNoteAdvances { get; set; } = default!;

        private DeliveryNoteTexts DeliveryNoteTexts { get; set; } = default!;

        /// <summary>
        /// The print container comes from the main view model, not from the preview view model.
        /// </summary>
        public PrintContainer PrintCont => DeliveryNoteViewModel.PrintContainer;

        private DocumentPrintCopiesPreview<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel> PrintCopiesPreview { get; set; } = default!;

        private DeliveryNoteContainer DeliveryNoteContainer { get; set; } = default!;

        private LegalPersonSearch LegalPersonSearch { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // The preview starts with an empty document, so it has a non-null Document before any
            // note is selected.
            PreviewDeliveryNoteViewModel = DeliveryNoteViewModel.GetPreviewViewModel();
            PreviewDeliveryNoteViewModel.Document = new RegisterDeliveryNote();
        }

        protected Task OnLayoutSplitterResized(LeftRightSplitterResizeEventArgs args)
        {
            // Stores the left pane width in percent, then persists the layout settings; the
            // returned task completes when saving finishes.
            LayoutService.IssuedDeliveryNoteLeftSideWidth = args.LeftSizeInPercent;

            return LayoutService.SaveSettings();
        }

        protected async Task OnDeliveryNoteSelected(DeliveryNoteDto dto)
        {
            try
            {
                // A null dto means the selection was cleared. The preview gets an empty document
                // rather than null, and SelectedDeliveryNote is cleared.
                if (dto == null)
                {
                    if (PreviewDeliveryNoteViewModel is not null)
                        PreviewDeliveryNoteViewModel.Document = new RegisterDeliveryNote();
                    SelectedDeliveryNote = null;
                    return;
                }

                // The full note is requested by backend number and year, with the main view
                // model's accounting book group, or an empty string when there is none.
                GetDeliveryNoteQuery query = new GetDeliveryNoteQuery()
                {
                    DocumentNumber = dto.DeliveryNoteBackendNumber,
                    DocumentYear = dto.Year,
                    AccountingBookGroup = DeliveryNoteViewModel?.SelectedAccountingBookGroup ?? string.Empty
                };

                var result = await Mediator.Send(query);

                if (result != null && result.Succeeded && result.Data != null)
                {
                    SelectedDeliveryNote = result.Data;
                    DeliveryNoteContainer?.SetDeliveryNote(result.Data);
                }
                else
                {
                    // Falls back to the list row only when no data came back. A non-null result
                    // that failed but carried data leaves SelectedDeliveryNote at its previous
                    // value.
                    if (result?.Data == null)
                    {
                        SelectedDeliveryNote = dto;
                        DeliveryNoteContainer?.SetDeliveryNote(dto);
                    }
                }

                if (PreviewDeliveryNoteViewModel != null)
                {
                    // The preview view model loads the chosen note. A render is requested, and a
                    // 25 ms delay follows before the preview's Document is read.
                    await PreviewDeliveryNoteViewModel.ChangeDeliveryNote(SelectedDeliveryNote);

                    await InvokeAsync(StateHasChanged);
                    await Task.Delay(25);

                    if (PreviewDeliveryNoteViewModel.Document is not null)
                    {
                        // The cashier name is resolved from the cached code table map. If the id
                        // is missing, the raw id is shown: for CashierId "12" with no entry,
                        // CashierName becomes "12".
                        if (PreviewDeliveryNoteViewModel.CodeTableCacheService.CashiersMap.TryGetValue(PreviewDeliveryNoteViewModel.Document.CashierId, out CashierDto? cachedCashier))
                            CashierName = cachedCashier.Name;
                        else
                            CashierName = PreviewDeliveryNoteViewModel.Document.CashierId;
                    }

                    // The partner is built from the preview document and is null when there is
                    // none. It is passed to the partner search with the flags false and true.
                    SelectedPartner = PreviewDeliveryNoteViewModel.Document?.ToLegalPersonDto();

                    if (LegalPersonSearch is not null)
                    {
                       await (LegalPersonSearch?.SetPartner(SelectedPartner, false, true) ?? Task.CompletedTask);
                    }
                }

                // Each panel is refreshed after the preview has changed, skipping any that are
                // null. The items and print copies refreshes are called without awaiting.
                if (DeliveryNoteHead != null)
                    await DeliveryNoteHead.Refresh();

                DeliveryNoteItemsPreview?.Refresh();
                PrintCopiesPreview?.RefreshGrid();
                if (DeliveryNoteAdvances != null)
                    await DeliveryNoteAdvances.Refresh();
                if (DeliveryNoteTexts != null)
                    await DeliveryNoteTexts.Refresh();

                if (DeliveryNoteViewModel?.ShopAutoComplete != null)
                {
                    // The main view model's shop autocomplete is set to the selected note's shop,
                    // or null when there is no note or no shop.
                    await DeliveryNoteViewModel.ShopAutoComplete.SetByObject(SelectedDeliveryNote?.Shop);
                }

                await InvokeAsync(StateHasChanged);
            }
            catch (NoInternetAccessException exc)
            {
                // Only NoInternetAccessException is caught and shown in a message box; any other
                // exception propagates to the caller.
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), exc.Message, "OK");
            }
        }

        public async Task OnEditDeliveryNote()
        {
            // Editing needs both view models and a previewed document; otherwise nothing happens.
            if (DeliveryNoteViewModel == null || PreviewDeliveryNoteViewModel == null || PreviewDeliveryNoteViewModel.Document == null)
                return;

            // The preview document is handed to the main view model for editing. The view
            // re-renders only when that initialization returns true.
            if (await DeliveryNoteViewModel.InitializeDeliveryNoteEdit(PreviewDeliveryNoteViewModel.Document, true))
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task OnDeliveryNotePrinted(DeliveryNoteDto printedDeliveryNote)
        {
            // Print notifications for any note other than the one in preview are ignored.
            if (PreviewDeliveryNoteViewModel?.Document?.Id != printedDeliveryNote.Id)
                return;

            // The note is reread from the local store by its id to get the updated print copies.
            // The id is checked again after the await, because the selection can change while the
            // query runs.
            var refreshResult = await Mediator.Send(new GetLocalDeliveryNoteQuery { Guid = printedDeliveryNote.Id });

            if (!refreshResult.Succeeded || refreshResult.Data == null ||
                PreviewDeliveryNoteViewModel?.Document?.Id != printedDeliveryNote.Id)
            {
                return;
            }

            // Only PrintCopies is copied. The rest of the preview document and
            // SelectedDeliveryNote keep their values.
            PreviewDeliveryNoteViewModel.Document.PrintCopies = refreshResult.Data.PrintCopies;

            if (SelectedDeliveryNote?.Id == printedDeliveryNote.Id)
                SelectedDeliveryNote.PrintCopies = refreshResult.Data.PrintCopies;

            PrintCopiesPreview?.RefreshGrid();
        }

        private async Task SelectedShopChanged(ShopDto shop)
        {
            if (shop != null)
            {
                // The partner is looked up from the shop's legal person only when the main
                // document has no partner with an id, so an existing partner is never replaced
                // here.
                if (DeliveryNoteViewModel.Document.LegalPerson == null || String.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
                {
                    GetLegalPersonByIdQuery getPartnerByIdQuery = new GetLegalPersonByIdQuery
                    {
                        Id = shop.LegalPersonId
                    };

                    var getPartnerByIdQueryResult = await Mediator.Send(getPartnerByIdQuery);
                    if (getPartnerByIdQueryResult != null && getPartnerByIdQueryResult.Succeeded && getPartnerByIdQueryResult.Data != null && DeliveryNoteViewModel.LegalPersonSearch != null)
                        await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(getPartnerByIdQueryResult.Data, false, true);
                }

            }

            // The recipient fields are overwritten from the shop. A null shop clears the shop and
            // sets the recipient fields to empty strings.
            DeliveryNoteViewModel.Document.Shop = shop;

            DeliveryNoteViewModel.Document.RecipientName = shop?.Name1 ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientName2 = shop?.Name2 ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientAddress = shop?.Address ?? string.Empty;
            DeliveryNoteViewModel.Document.RecipientPost = shop?.PostNumber ?? string.Empty;

            // The change is sent as an update only when the document already has an Id; otherwise
            // it stays in memory. The command's result is not checked.
            if (!String.IsNullOrEmpty(DeliveryNoteViewModel.Document.Id))
            {

                UpdateDeliveryNoteCommand update = new UpdateDeliveryNoteCommand
                {
                    DeliveryNote = DeliveryNoteViewModel.Document
                };

                await Mediator.Send(update);
            }
        }

        private string ShopDisplayText(ShopDto shop)
        {
            return shop.IdName;
        }

        private bool ShopFilter(ShopDto shop)
        {
            // When the document has a partner with an id, only shops of that partner pass;
            // otherwise every shop passes.
            if (DeliveryNoteViewModel.Document.LegalPerson != null && !String.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
                return DeliveryNoteViewModel.Document.LegalPerson != null && shop.LegalPersonId.Equals(DeliveryNoteViewModel.Document.LegalPerson.Id);
            else
                return true;
        }

        private async Task OnShopSearchClicked()
        {
            // Opens the code table dialog with the same partner filter as ShopFilter.
            var (found, shop) = await PosDialogs.GetCodeTableDialog<Shop, ShopDto>(EntityFilter: shop => DeliveryNoteViewModel.Document.LegalPerson != null && !String.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id) ? DeliveryNoteViewModel.Document.LegalPerson != null && shop.LegalPersonId.Equals(DeliveryNoteViewModel.Document.LegalPerson.Id) : true);
            if (found)
            {
                // The picked shop is set on the document, but here the recipient fields are not
                // filled and no update command is sent.
                DeliveryNoteViewModel.Document.Shop = shop;

                // The partner lookup runs only when the shop names a legal person and the document
                // has none with an id.
                if (shop?.LegalPersonId is not null)
                {
                    if (DeliveryNoteViewModel.Document.LegalPerson == null || String.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
                    {
                        GetLegalPersonByIdQuery getPartnerByIdQuery = new GetLegalPersonByIdQuery
                        {
                            Id = shop.LegalPersonId
                        };

                        var getPartnerByIdQueryResult = await Mediator.Send(getPartnerByIdQuery);
                        if (getPartnerByIdQueryResult != null && getPartnerByIdQueryResult.Succeeded && getPartnerByIdQueryResult.Data != null && DeliveryNoteViewModel.LegalPersonSearch != null)
                            await (DeliveryNoteViewModel.LegalPersonSearch?.SetPartner(getPartnerByIdQueryResult.Data, false, true) ?? Task.CompletedTask);
                    }
                }

                // Syncs the autocomplete to the shop picked in the dialog.
                await (DeliveryNoteViewModel.ShopAutoComplete?.SetByObject(shop) ?? Task.CompletedTask);
            }
        }

        protected void OnSelectPartner(LegalPersonInfoDto selectedPartner)
        {
            // Only updates the local partner; nothing is saved.
            SelectedPartner = selectedPartner;
        }

        private async Task CloseCompound()
        {
            if (PreviewDeliveryNoteViewModel != null)
            {
                // Returns the preview view model to the Start state, then refreshes the register
                // state with null.
                await PreviewDeliveryNoteViewModel.GoToState(RegisterInvoiceState.Start, true);

                await PreviewDeliveryNoteViewModel.RefreshRegisterState(null);
            }
        }

        protected Task OnNewDeliveryNoteClicked()
        {
            // With no main view model nothing happens.
            return DeliveryNoteViewModel?.InitializeNewDocument() ?? Task.CompletedTask;
        }

        private void OnTabChanged(int tabIndex)
        {
            // The tab index is kept on the main view model. An existing tab parameter is updated
            // in place with the same value as a string.
            DeliveryNoteViewModel.IssuedDeliveryNoteTab = tabIndex;
            if (DeliveryNoteViewModel.IssueDeliveryNoteTabParameter is not null)
                DeliveryNoteViewModel.IssueDeliveryNoteTabParameter.Value = tabIndex.ToString();

            // Saving needs a current POS device and a logged-in cashier; without them the index is
            // kept in memory only.
            if (DeliveryNoteViewModel.PosContext.CurrentPosDevice == null || LoginService.CurrentCashier == null)
                return;

            // When no parameter exists, a new one named IssuedDeliveryNoteTabIndex is built for
            // the current company, premise, device and cashier, and saved remotely.
            var saveCommand = new SaveParameterCommand()
            {
                Parameter = DeliveryNoteViewModel.IssueDeliveryNoteTabParameter ?? new()
                {
                    Id = GuidHelper.GetUUID(),
                    Name= "IssuedDeliveryNoteTabIndex",
                    Value = tabIndex.ToString(),
                    BackendCompanyId = DeliveryNoteViewModel.PosContext.CurrentPosDevice.CompanyID,
                    BuisnessPremiseId = DeliveryNoteViewModel.PosContext.CurrentPosDevice.BusinessPremiseID,
                    ElectronicDeviceId = DeliveryNoteViewModel.PosContext.CurrentPosDevice.ElectronicDeviceID,
                    UserId = LoginService.CurrentCashier.Id
                },
                SaveRemotely = true
            };
            // The send is not awaited, so the tab switch returns without waiting for the save.
            Mediator.Send(saveCommand);
        }

        public Task Refresh()
        {
            // Lets other components request a re-render through the component's dispatcher.
            return InvokeAsync(StateHasChanged);
        }
    }
}
