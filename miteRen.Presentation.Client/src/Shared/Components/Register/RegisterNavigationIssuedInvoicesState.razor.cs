using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.UI.Shared.Layout.TopBottomLayout;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services.PosTerminal;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor.Components;
using InvoicePaymentDto = miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto;
using MediatR;
using AutoMapper;
using Microsoft.AspNetCore.Components.Forms;
using miteRen.Core.Domain.Client.Entities;
using Country = miteRen.Common.Enumerations.Country;
using miteRen.Common.UI.Shared.Layout;


namespace miteRen.Presentation.Client.Shared.Components.Register;
public partial class RegisterNavigationIssuedInvoicesState : ComponentBase
{
    public const string SelectAllItemsStateParameter = "SelectAllInvoiceItems";

    #region Properties
    [Inject] private ILogger Logger { get; set; }
    [Inject] private IMediator Mediator { get; set; }
    [Inject] private IImportBackendDataService BackendDataService { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private ICommonParametersLoader ParameterLoader { get; set; }
    [Inject] private IPageService PageService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private ISDialogService DialogService { get; set; }
    [Inject] private IPosInputModeService InputService { get; set; }
    [Inject] private IPosDialogService PosDialogService { get; set; }
    [Inject] private IPosTerminalService TerminalService { get; set; }
    [Inject] private IFURSNumberStatusProvider FURSNumberStatusProvider { get; set; }
    [Inject] private IPosDisplayService DisplayService { get; set; }
    [Inject] private RegisterLayoutService layoutService { get; set; }
    [Inject] private IPosParameterService PosParameterService { get; set; }
    [Inject] private IParameterService ParameterService { get; set; }
    [Inject] private IPricelistService PricelistService { get; set; }
    [Inject] private IPosPrintService PrintService { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    [Parameter] public EventCallback OnNavigationClicked { get; set; }


    public string CashierName { get; private set; } = string.Empty;

    [Parameter] public string Title { get; set; } = string.Empty;
    public InvoiceDto? SelectedInvoice { get; private set; }
    /// <summary>
    /// The preview document takes priority; the selected list row is used only while there is no
    /// preview.
    /// </summary>
    public InvoiceDto? InvoiceToCorrect => PreviewInvoiceModel?.Document ?? SelectedInvoice;
    public LeftRightLayout? LayoutRef { get; set; }
    public RegisterInvoiceHeader RegisterInvoiceHeaderRef { get; set; }

    private InvoiceContainer InvoiceContainer { get; set; } = null!;
    private
        DocumentPrintCopiesPreview<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>?
        InvoicePrintCopiesPreview { get; set; }

    private bool PaymentsChanged { get; set; } = false;
    private bool SavePayment { get; set; } = false;
    private bool NeedsBackButton => InvoiceContainer?.HasRemoteInvoices ?? false;
    private bool VoidingInvoice { get; set; } = false;
    private bool VoidingInvoiceUsingPOS { get; set; } = false;
    private bool VoidInvoiceInProgress { get; set; } = false;
    private bool SelectAllItemsAfterInvoiceLoad { get; set; } = false;

    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceModel { get; set; } = null!;
    private RegisterInvoiceViewModel? PreviewInvoiceModel { get; set; }
    private List<RegisterInvoiceItem> PartialSelectedItems { get; set; }
    private LegalPersonSearchDto? SelectedPartner { get; set; }

    #endregion Properties

    private InvoiceItemsPreview InvoiceItemsPreview { get; set; }
    private InvoicePaymentsPreview InvoicePaymentsPreview { get; set; }
    private InvoiceFursLogPreview InvoiceFursLogPreview { get; set; }
    private InvoicePosTerminalLogPreview InvoicePosTerminalLogPreview { get; set; }

    private RenderFragment InvoicePrintCopiesPreviewContent => builder =>
    {
        builder.OpenComponent<DocumentPrintCopiesPreview<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>>(0);
        // The component is generic and built in code, so its reference is captured here to allow
        // RefreshGrid after selection changes and printing.
        builder.AddComponentReferenceCapture(1, value => InvoicePrintCopiesPreview =
            (DocumentPrintCopiesPreview<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>)value);
        builder.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The flag is removed from the shared state dictionary, so it applies to one load of this
        // screen only and is not picked up again on a later visit.
        if (InvoiceModel.InvoiceStateParameters?.Remove(SelectAllItemsStateParameter, out object? selectAllItems) ?? false)
        {
            // Only a boxed true turns selection on; a missing value, a non-bool or false leaves it
            // off.
            SelectAllItemsAfterInvoiceLoad = selectAllItems is bool selectAll && selectAll;
        }

        try
        {
            PreviewInvoiceModel = InvoiceModel.GetPreviewViewModel();
        }
        catch (Exception ex)
        {
            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), ex.Message);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Items can only be selected once the items grid has rendered and its reference is
        // captured, which needs a selected invoice in the ready-to-edit state, so this check
        // repeats on each render until then.
        if (!SelectAllItemsAfterInvoiceLoad || InvoiceItemsPreview is null)
        {
            return;
        }

        // The flag is cleared before the await so that a render triggered while selecting does not
        // select all items a second time.
        SelectAllItemsAfterInvoiceLoad = false;
        await InvoiceItemsPreview.SelectAllItems();
    }
    
    protected async Task OnLayoutSplitterResized(LeftRightSplitterResizeEventArgs args)
    {
        if (InvoiceModel is not null)
        {
            // The new width is saved at once, so the splitter position persists for the next
            // visit.
            InvoiceModel.LayoutService.IssuedInvoicesLeftSideWidth = args.LeftSizeInPercent;
            await InvoiceModel.LayoutService.SaveSettings();
        }
        
    }

    protected void OnSelectPartner(LegalPersonInfoDto? selectedPartner)
    {
        SelectedPartner = selectedPartner;
    }

    protected void SelectedItemsChanged(List<RegisterInvoiceItem> selectedItems, int allCount)
    {
        // Partial voiding applies only to a proper subset: no selection or every item selected
        // leaves the full-void button shown instead. For example, 2 of 5 items enables it and 5 of
        // 5 does not.
        PartialVoidingButtonEnabled = selectedItems.Count > 0 && PreviewInvoiceModel != null &&
                                      selectedItems.Count != PreviewInvoiceModel.Document.Items.Count;
        // A copy is kept so later changes to the grid's own list do not change what is voided.
        PartialSelectedItems = selectedItems.ToList();
    }

    private Task OnCompoundSelected()
    {
        return InvokeAsync(StateHasChanged);
    }

    private async Task CloseCompound()
    {
        if (PreviewInvoiceModel is not null)
        {
            await PreviewInvoiceModel.GoToState(RegisterInvoiceState.ReadyToEditInvoice, true);
            await PreviewInvoiceModel.RefreshRegisterState(null);
        }
    }

    public bool PartialVoidingButtonEnabled { get; set; } = false;
    protected async Task OnPartialInvoiceVoidingClicked()
    {
        if (InvoiceModel is null || PreviewInvoiceModel is null || PreviewInvoiceModel.Document is null)
        {
            return;
        }

        if (!CanVoidInvoice())
        {
            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                Loc.GetInvoicesVoidForbidden());
            return;
        }

        // Loyalty benefit items block the whole partial void, not just their own lines.
        if (PartialSelectedItems.Any(f => f.IsLoyalityBenefit))
        {
            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                Loc.GetInvoicesInvoiceLoyalityCardsVoidError());
            return;
        }

        if (PartialSelectedItems is {Count: > 0})
        {
            bool isSuccess;
            // Invoices issued on this register are voided by id; invoices from other sources pass
            // the whole document to the remote void.
            if (PreviewInvoiceModel.Document.InvoiceSource == InvoiceSource.Local)
            {
                isSuccess = await InvoiceModel.InitializeVoidInvoice(PreviewInvoiceModel.Document.Id, 
                    PartialSelectedItems.Select(s=>s.Id).ToList(), SelectedPartner);
            }
            else
            {
                isSuccess = await InvoiceModel.InitializeRemoteVoidInvoice(
                              PreviewInvoiceModel.Document,
                              PartialSelectedItems.Select(s=>s.Id).ToList(),
                              SelectedPartner);

                
            }
            

            if (!isSuccess)
            {
                return;
            }
            // Menu items and the header are refreshed only after a successful start of the void,
            // so a failed start leaves the header as it was.
            this.InvoiceModel.HeaderViewModel.SetMenuItemsEnabled();
            await (InvoiceModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
        }
    }

    protected async Task OnVoidInvoice()
    {
        // The in-progress flag stops a second click from starting another full void while one is
        // running.
        if (VoidInvoiceInProgress || PreviewInvoiceModel?.Document == null)
        {
            return;
        }

        VoidInvoiceInProgress = true;
        await InvokeAsync(StateHasChanged);

        try
        {
            InvoiceSource invoiceSource = PreviewInvoiceModel.Document.InvoiceSource;

            // The first callback picks the overlay: a register invoice shows the extra line asking
            // to confirm on the card terminal, any other source shows only the spinner.
            if (await InvoiceModel.FullVoidInvoice(PreviewInvoiceModel.Document, SelectedPartner,
                    () => {
                        if (invoiceSource == InvoiceSource.Local)
                        {
                            VoidingInvoiceUsingPOS = true;
                        }
                        else
                        {
                            VoidingInvoice = true;
                        }
                        // Callbacks run outside the awaited flow, so the re-render is queued
                        // instead of awaited.
                        _ = InvokeAsync(StateHasChanged);
                    },
                    onVoidOnPOS: () => {
                        VoidingInvoice = true;
                        _ = InvokeAsync(StateHasChanged);
                    },
                    onVoidCancelled: () => {
                        VoidingInvoice = false;
                        _ = InvokeAsync(StateHasChanged);
                    }))
            {
                // The list is reloaded so it shows the new void status of the invoice.
                InvoiceContainer?.ReloadData();

                // After voiding an invoice from another source the screen returns to the list
                // instead of staying on the preview.
                if (invoiceSource != InvoiceSource.Local)
                {
                    await OnBackClicked();
                }
            }
        }
        finally
        {
            // All overlay flags are reset in finally, so a failed or thrown void never leaves the
            // screen locked behind the loader.
            VoidInvoiceInProgress = false;
            VoidingInvoice = false;
            VoidingInvoiceUsingPOS = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    protected async Task OnInvoiceSelected(InvoiceDto dto)
    {
        // Switching invoices discards unsaved payment edits, so the cashier is asked first.
        if (PaymentsChanged)
        {
            var res = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeInvoiceChange());
            if (res != true)
            {
                // When the cashier declines, the list selection is put back on the invoice still
                // being edited, keeping list and preview in agreement.
                InvoiceContainer?.SetInvoiceSelected(SelectedInvoice);
                return;
            }
        }

        PaymentsChanged = false;
        SelectedInvoice = dto;
        SavePayment = false;
        if (dto == null)
        {
            // With no invoice selected the preview gets an empty document; the right pane still
            // shows the placeholder because SelectedInvoice is null.
            PreviewInvoiceModel!.Document = new RegisterInvoice();
            return;
        }

        if (PreviewInvoiceModel != null)
        {
            await PreviewInvoiceModel.ChangeInvoice(dto);

            if (PreviewInvoiceModel.Document is not null)
            {
                if (PreviewInvoiceModel.CodeTableCacheService.CashiersMap.TryGetValue(PreviewInvoiceModel.Document.CashierId, out var cashier))
                {
                    this.CashierName = cashier.Name;
                }
                else
                {
                    // When the cashier is not in the cached map, the raw cashier id is shown
                    // instead of a name.
                    this.CashierName = PreviewInvoiceModel.Document.CashierId;
                }
            }

            SelectedPartner = PreviewInvoiceModel.Document.ToLegalPersonDto();

            PreviewInvoiceModel.LegalPersonSearch?.SetPartner(SelectedPartner);

            // Issued invoices are read-only here, so every header menu action is hidden for the
            // preview.
            PreviewInvoiceModel.HeaderViewModel.EnableMenuItems(false, false,
                false, false, false, false
            );
        }

        // Each tab component is refreshed because its data comes from the preview model, not from
        // parameters.
        InvoiceItemsPreview?.Refresh();
        InvoicePaymentsPreview?.Refresh();
        InvoicePrintCopiesPreview?.RefreshGrid();
        if (InvoiceFursLogPreview is not null)
        {
            await InvoiceFursLogPreview.Refresh();
        }
        InvoicePosTerminalLogPreview?.Refresh();
        await InvokeAsync(StateHasChanged);
    }

    protected Task OnNewInvoiceClicked()
    {
        // if no invoice is selected then we don't want to ask the user
        var askOverrideWhenNoItems = InvoiceModel?.Document != null && !InvoiceModel.Document.Items.Any();
        return InvoiceModel?.InitializeNewDocument(askOverrideWhenNoItems) ?? Task.CompletedTask;
    }

    protected Task OnResized(bool isExpanded)
    {
        return InvoiceModel?.RegisterHeader?.SetResizeButtonState(isExpanded) ?? Task.CompletedTask;
    }

    protected async Task OnResizeClicked(PresetViewMode viewMode)
    {
        if (LayoutRef is not null)
        {
            if (viewMode == PresetViewMode.Extended)
            {
                await LayoutRef.ExpandRightContent();
            }
            else
            {
                await LayoutRef.StretchRightContent();
            }
        }
    }

    //Payments

    private async Task OnPaymentChanged()
    {
        if (PreviewInvoiceModel is not null)
        {
            // For Slovenian registers, payments may be changed only on the day the invoice was
            // issued; any other day shows an error and leaves payments untouched.
            if (PreviewInvoiceModel.Country == Country.Slovenia)
            {
                if (PreviewInvoiceModel.Document.IssueDateTime?.Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError());
                    return;
                }
            }

            PaymentsChanged = true;
            // Save is enabled only when payments cover the total exactly, with missing amounts
            // counted as zero. For example, a total of 25.00 with payments of 20.00 and 5.00
            // leaves 0.00 and enables save; with only 20.00 paid, 5.00 remains and save stays
            // disabled.
            SavePayment = PreviewInvoiceModel.Document.TotalPayment.GetValueOrDefault() - PreviewInvoiceModel.Document.Payments.Sum(s => s.Amount.GetValueOrDefault()) == 0.00m;
        }
    }
    private async Task OnPaymentDeleted(RegisterInvoicePayment Payment)
    {
        if (PreviewInvoiceModel is not null)
        {
            if (PreviewInvoiceModel.Country == Country.Slovenia)
            {
                if (PreviewInvoiceModel.Document.IssueDateTime?.Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError());
                    return;
                }
            }

            PaymentsChanged = true;
            // The removal happens after the date check, so a rejected change never alters the
            // list.
            PreviewInvoiceModel.Document.Payments.Remove(Payment);
            SavePayment = PreviewInvoiceModel.Document.TotalPayment.GetValueOrDefault() - PreviewInvoiceModel.Document.Payments.Sum(s => s.Amount.GetValueOrDefault()) == 0.00m;
        }
    }
    private async Task OnPaymentAdded(RegisterInvoicePayment Payment)
    {
        if (PreviewInvoiceModel is not null)
        {
            if (PreviewInvoiceModel.Country == Country.Slovenia)
            {
                if (PreviewInvoiceModel.Document.IssueDateTime?.Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError());
                    return;
                }
            }

            PaymentsChanged = true;
            PreviewInvoiceModel.Document.Payments.Add(Payment);
            SavePayment = PreviewInvoiceModel.Document.TotalPayment.GetValueOrDefault() - PreviewInvoiceModel.Document.Payments.Sum(s => s.Amount.GetValueOrDefault()) == 0.00m;
        }
    }
    private async Task OnSavePaymentsClicked()
    {
        if (PreviewInvoiceModel is not null)
        {
            if (PreviewInvoiceModel.Country == Country.Slovenia)
            {
                if (PreviewInvoiceModel.Document.IssueDateTime?.Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError());
                    return;
                }
            }

            // When a change reason is required and the dialog is cancelled, nothing is applied,
            // yet the changed flag is still cleared below.
            if (ParameterLoader.CommonParameters?.AskPaymentChangeReason ?? false)
            {
                var changeReason = await PosDialogService.GetChangeReasonDialog("O", true);
                if (changeReason is not null)
                {
                    await ApplyPaymentChanges(changeReason);
                }
            }
            else
            {
                await ApplyPaymentChanges();
            }

            // After this the cashier can switch invoices without the unsaved-payments prompt.
            PaymentsChanged = false;
        }
    }

    private async Task ApplyPaymentChanges(IssuedInvoiceChangeModel? change = null)
    {
        // A null result means the payment change was not stored, and no fiscalization or invoice
        // dialog follows.
        var invoice = await PreviewInvoiceModel!.ApplyPaymentChanges(change);

        if (invoice != null)
        {
#if ISSUED_INVOICE_PAYMENT_CHANGE_OTHER_MODEL // written against another model (CountryCode/CountryId, IsFiscalized, IssuedInvoiceChangeReportConfiguration, FiscalizeRequest/InvoiceDataQueryParameter, ShowFiscalizationResult, ReloadFursStatus, ShowInvoice dialogs): none of it exists in the build
            var fiscalization = false;
            // Re-fiscalization is offered only for a Slovenian invoice that is already fiscalized
            // and only when the change-report configuration allows it.
            if (PreviewInvoiceModel.Document != null
                && (CountryCode)PreviewInvoiceModel.Document.CountryId == CountryCode.SI
                && (PreviewInvoiceModel.Document.IsFiscalized ?? false)
                && ParameterService.IssuedInvoiceChangeReportConfiguration.FiscalizeChange)
            {
                fiscalization = await DialogService.ShowYesNoMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetInvoiceIssuanceIsFiscalizationDesiredOnIssuedInvoicePaymentChange()
                ) ?? false;
            }

            if (fiscalization)
            {
                // The request always goes directly, never through the card terminal, and gives no
                // offline reason.
                FiscalizationResult? fursResponse = (await PrintService.FiscalizeRequest(
                    new Common.Models.InvoiceDataQueryParameter(
                        PreviewInvoiceModel.Document.Id, 
                        FursParameterReasonForNoInternet.None, 
                        fiscalizeOnPosTerminal: false
                    )
                )).Data;
                await PreviewInvoiceModel.ShowFiscalizationResult(fursResponse, "D");
                // The status is reloaded so the fiscal number indicator reflects the new request.
                await FURSNumberStatusProvider.ReloadFursStatus();
            }

            PosDialogService.ShowInvoice(invoice);
            await PosDialogService.ShowInvoiceSubjectOfPaymentChangeManualDialog();
#endif
        }
    }
    /// <summary>
    /// Full-void permission decides both full and partial voiding, and the void buttons' enabled
    /// state.
    /// </summary>
    private bool CanVoidInvoice()
    {
        return InvoiceModel.CanFullVoidInvoice(PreviewInvoiceModel?.Document);
    }

    /// <summary>
    /// Callback for when invoice print copies are changed.
    /// </summary>
    /// <param name="printedInvoice">Invoice with new printCopies values</param>
    private async Task OnInvoicePrinted(InvoiceDto printedInvoice)
    {
        // The list is synced first, so it updates even when the printed invoice is not the one in
        // the preview.
        InvoiceModel.SyncInvoices();

        // The id is checked before the query and again after it, because the cashier may select
        // another invoice while the query is awaited.
        if (PreviewInvoiceModel?.Document?.Id != printedInvoice.Id)
        {
            return;
        }

        var request = new GetInvoiceQuery { Id = printedInvoice.Id };
        var response = await Mediator.Send(request);

        if (!response.Succeeded || response.Data is null)
            return;

        if (PreviewInvoiceModel?.Document?.Id != printedInvoice.Id)
        {
            return;
        }

        // Only the print copies are taken from the response, so unsaved payment edits in the
        // preview are kept.
        PreviewInvoiceModel.Document.PrintCopies = response.Data.PrintCopies;

        // The list row object is updated too, so reselecting it shows the same copy count.
        if (SelectedInvoice?.Id == printedInvoice.Id)
        {
            SelectedInvoice.PrintCopies = response.Data.PrintCopies;
        }

        InvoicePrintCopiesPreview?.RefreshGrid();
    }

    private async Task OnBackClicked()
    {
        InvoiceContainer?.ReloadData();

        await OnInvoiceSelected(null);
        // A short delay of 20 ms lets the cleared selection render before the final refresh.
        await Task.Delay(20);
        await InvokeAsync(StateHasChanged);
    }

    public Task Refresh()
    {
        return InvokeAsync(StateHasChanged);
    }
}
