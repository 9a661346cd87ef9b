/*
 * Drives the navigation shell of the portrait register screen. The app bar title, back-button
 * target, content CSS class and bottom action button are all derived from the static
 * RegisterStateViewModel.RegisterPortraitState, and clicks are routed to the invoice view model or
 * to child portrait components held in private properties. On initialization it builds the toolbar
 * and menu, registers itself on the cascaded RegisterViewModel, and subscribes to the
 * fiscalization and synchronization caption streams, which Dispose releases. It also opens a
 * refiscalize or resynchronize alert dialog. Batched item edits from the select-items screen are
 * applied to the current document by replaying removals, quantity decreases and additions through
 * the invoice view model in a fixed order.
 */
using miteRen.Common.DTOs.Document.Invoice;
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Model;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.Print;
using System.Globalization;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Presentation.Client.Shared.Components.Email;
namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterPortraitNavigationContainer // razor code behind file
{
   /// <summary>
   /// Counts status operations that are still running, so overlapping operations can share one
   /// indicator. SetInvoiceStatusLoading adds one for true and subtracts one for false, and
   /// InvoiceStatusLoading stays true while the count is above zero. Every true call must be paired
   /// with a false call, as RefiscalizeInvoices does in its finally block, or the indicator never
   /// clears.
   /// </summary>
   private int InvoiceStatusOperationsInProgress;

   [Inject]
   public RegisterMenuService MenuService { get; set; } = null!;

   [Inject]
   public ICommonParametersLoader ParametersLoader { get; set; } = null!;

   /// <summary>
   /// Cascaded from a parent. OnInitialized stores this component back on it as
   /// RegisterPortraitNavigationContainer, so code holding the view model can reach OnStateChanged
   /// and ShowPdfPreview.
   /// </summary>
   [CascadingParameter]
   public RegisterViewModel ViewModel { get; set; } = null!;

   /// <summary>
   /// Raised before any navigation in OnMenuItemClicked. A handler that sets Canceled on the
   /// arguments stops the state change and the re-render that would follow.
   /// </summary>
   [Parameter]
   public EventCallback<EventArgsWithCancel<RegisterMenuItem>> OnMenuItemCallback { get; set; }

   /// <summary>
   /// Raised with the same changes object after ApplySelectItemsChanges has replayed it onto the
   /// document, so the parent sees the edits only once they are applied.
   /// </summary>
   [Parameter]
   public EventCallback<SelectItemsPortraitChanges> OnSelectItemsConfirmed { get; set; }

   /// <summary>
   /// Raised after the culture switch and menu rebuild, but before AppContext.RefreshPage.
   /// </summary>
   [Parameter]
   public EventCallback OnLanguageChanged { get; set; }

   [CascadingParameter]
   public AppContextProvider AppContext { get; set; } = null!;

   /// <summary>
   /// Used only for issue-note printing. When it is null, OnIssuedInvoicePrintIssueNoteClicked
   /// shows the printing-failed message and does not print.
   /// </summary>
   public PrintContainer? PrintCont { get; set; }

   /// <summary>
   /// References to child portrait components. Each one is null until assigned, and every handler
   /// that uses them falls back to a completed task or a disabled button when it is null.
   /// </summary>
   private SelectItemsPortrait? SelectItemsPortrait { get; set; }

   private PaymentMethod.IssuedInvoicePaymentChangePortrait? PaymentChangePortrait { get; set; }

   private InvoicePartialVoidPortrait? PartialVoidPortrait { get; set; }

   private SettingsParametersPortrait? SettingsParametersPortraitComponent { get; set; }

   private RegisterCashManagementPortrait? RegisterCashManagementPortraitComponent { get; set; }

   private RegisterCashEntriesPortrait? RegisterCashEntriesPortraitComponent { get; set; }

   private RegisterFinishPortrait? RegisterFinishPortraitComponent { get; set; }

   private RegisterDraftDocumentsPortrait? RegisterDraftDocumentsPortraitComponent { get; set; }

   /// <summary>
   /// Set by ShowPdfPreview and ShowCashierReportPdfPreview. It supplies the Report title and the
   /// download, email and print actions; without it those actions do nothing.
   /// </summary>
   private PdfPreviewRequest? ActivePdfPreview { get; set; }

   /// <summary>
   /// Holds the portrait state that was current when ShowPdfPreview ran, and serves as the
   /// back-button target while in Report. The cashier-report path never sets it, because its back
   /// target is fixed to CashManagement.
   /// </summary>
   private RegisterPortraitState? PdfPreviewReturnState { get; set; }

   /// <summary>
   /// Blocks a second void request while one is running. It also disables the red button in
   /// PartialVoidBottomContent.
   /// </summary>
   private bool IsPartialVoidInProgress { get; set; }

   /// <summary>
   /// Re-entry guard for booking invoices from cash management. It also disables that bottom button
   /// while booking runs.
   /// </summary>
   private bool IsRegisterClosureInProgress { get; set; }

   /// <summary>
   /// True while local operations are counted or the invoice view model reports a synchronization
   /// running. Null-conditional comparisons with true make a missing view model count as not
   /// loading.
   /// </summary>
   private bool InvoiceStatusLoading                               => InvoiceStatusOperationsInProgress > 0
                                                                      || ViewModel?.InvoiceViewModel?.SynchronizationWrapper.IsRunning == true
                                                                      || ViewModel?.InvoiceViewModel?.SyncRunning == true;

   /// <summary>
   /// Incremented just before the alert dialog navigates to the filtered issued-invoices list, so
   /// each such navigation carries a new value.
   /// </summary>
   private int IssuedInvoicesListVersion { get; set; }

   /// <summary>
   /// The order matters. The toolbar reads ParametersLoader, and the menu must be filled before
   /// GetMenuTitle is used. The back-reference is set before subscribing. Subscriptions are made
   /// only if the invoice view model already exists at this point, and nothing here retries later.
   /// </summary>
   protected override void OnInitialized()
   {
      base.OnInitialized();
      toolbarModel = CreateToolbarModel();
      InitializeMenu();
      ViewModel.RegisterPortraitNavigationContainer = this;
      SubscribeToInvoiceAlerts();
   }

   /// <summary>
   /// Disposes every caption subscription and then clears the list, so a second call disposes
   /// nothing twice.
   /// </summary>
   public void Dispose()
   {
      foreach (IDisposable subscription in InvoiceAlertSubscriptions)
         subscription.Dispose();

      InvoiceAlertSubscriptions.Clear();
   }

   /// <summary>
   /// Marshals StateHasChanged through InvokeAsync, so observers, dialogs and view-model callbacks
   /// can request a re-render from outside the renderer's context.
   /// </summary>
   public Task OnStateChanged()                                    => InvokeAsync(StateHasChanged);

   /// <summary>
   /// Adjusts the operation counter and re-renders inside InvokeAsync. For example, two true calls
   /// followed by one false leave the count at 1, so the indicator stays visible.
   /// </summary>
   public Task SetInvoiceStatusLoading(bool loading)               => InvokeAsync(() =>
                                                                      {
                                                                         InvoiceStatusOperationsInProgress += loading ? 1 : -1;
                                                                         StateHasChanged();
                                                                      });

   /// <summary>
   /// Clears before refilling so repeated calls, such as after a language switch, do not duplicate
   /// entries. Items come from the menu service each time.
   /// </summary>
   public void InitializeMenu()
   {
      MenuItems.Clear();
      foreach (RegisterMenuItem menuItem in MenuService.GetPortraitMenuItems())
         MenuItems.Add(menuItem);
   }

   /// <summary>
   /// A null or empty tag is ignored. Otherwise the culture is switched first, and an unrecognized
   /// tag makes the lookup throw before anything changes. The menu is then rebuilt, the component
   /// re-rendered, the parent notified, and the whole page refreshed last.
   /// </summary>
   private async Task OnLanguageSelected(string selectedLanguage)
   {
      if (string.IsNullOrEmpty(selectedLanguage))
         return;

      AppContext.CultureManager.SwitchCultureInfoTo(CultureInfo.GetCultureInfoByIetfLanguageTag(selectedLanguage));
      InitializeMenu();
      await OnStateChanged();
      await OnLanguageChanged.InvokeAsync();
      await AppContext.RefreshPage();
   }

   /// <summary>
   /// The parent callback gets the first chance to cancel. Navigation happens only when the item
   /// carries a PortraitState and an invoice view model exists. The re-render at the end runs in
   /// every non-cancelled case, including items that only trigger a parent action.
   /// </summary>
   private async Task OnMenuItemClicked(RegisterMenuItem menuItem)
   {
      EventArgsWithCancel<RegisterMenuItem> args = new(menuItem);
      await OnMenuItemCallback.InvokeAsync(args);
      if (args.Canceled)
         return;

      if (menuItem.PortraitState.HasValue && ViewModel.InvoiceViewModel != null)
      {
         // The synchronization screen gets a full synchronization prepared before the state
         // change, so it opens with that work set up.
         if (menuItem.PortraitState == RegisterPortraitState.Synchronization)
            ViewModel.InvoiceViewModel.PrepareFullSynchronization();

         await ViewModel.InvoiceViewModel.GoToState(menuItem.PortraitState.Value, false);
      }

      await OnStateChanged();
   }

   /// <summary>
   /// Maps the current portrait state to the app bar text. InvoiceSummary uses the header text,
   /// PaymentChange and PartialVoid show the issued invoice number, CashManagement and Finish reuse
   /// the text of the menu item with that id (empty if the menu lacks it), and Report prefers the
   /// active preview's title. Unlisted states get an empty title.
   /// </summary>
   private string AppBarTitle                                      => RegisterStateViewModel.RegisterPortraitState switch
                                                                      {
                                                                         RegisterPortraitState.StartScreen                         => Loc.GetRegisterNavigationSaleOfGoods(),
                                                                         RegisterPortraitState.SelectItems                         => Loc.GetRegisterNavigationNewInvoice(),
                                                                         RegisterPortraitState.InvoiceSummary                      => ViewModel?.InvoiceViewModel?.HeaderViewModel.HeaderText ?? string.Empty,
                                                                         RegisterPortraitState.PaymentSelection or RegisterPortraitState.PaymentEntry => Loc.GetRegisterNavigationPaymentOptions(),
                                                                         RegisterPortraitState.PaymentFinished                     => Loc.GetRegisterNavigationInvoiceFinish(),
                                                                         RegisterPortraitState.IssuedInvoicesList or RegisterPortraitState.IssuedInvoice => Loc.GetRegisterNavigationIssuedInvoices(),
                                                                         RegisterPortraitState.IssuedDeliveryNote                  => Loc.GetRegisterNavigationIssuedDeliveryNotes(),
                                                                         RegisterPortraitState.PaymentChange or RegisterPortraitState.PartialVoid => Loc.GetRegisterNavigationInvoiceWithNumber(IssuedInvoiceFursNumber),
                                                                         RegisterPortraitState.Drafts                              => Loc.GetInvoicesDrafts(),
                                                                         RegisterPortraitState.Synchronization                     => Loc.GetSynchronizationTitle(),
                                                                         RegisterPortraitState.CashManagement                      => GetMenuTitle("miRegisterCashManagement"),
                                                                         RegisterPortraitState.CashEntries                         => Loc.GetRegisterFinishEntryView(),
                                                                         RegisterPortraitState.Finish                              => GetMenuTitle("miRegisterFinish"),
                                                                         RegisterPortraitState.Report                              => ActivePdfPreview?.Title ?? Loc.GetPrintDialogReportDialog(),
                                                                         RegisterPortraitState.CashierReport                       => Loc.GetRegisterFinishCashierReport(),
                                                                         RegisterPortraitState.Settings                            => Loc.GetSettingsTitle(),
                                                                         RegisterPortraitState.SettingsTaxOffice                   => Loc.GetSettingsTaxOffice(),
                                                                         RegisterPortraitState.SettingsPrintersAndScanners         => Loc.GetSettingsPrintersAndScanners(),
                                                                         RegisterPortraitState.SettingsParameters                  => Loc.GetSettingsParameters(),
                                                                         RegisterPortraitState.SettingsLanguages                   => Loc.GetButtonsLanguages(),
                                                                         RegisterPortraitState.SettingsUpgrade                     => Loc.GetSettingsUpgradeUpgrade(),
                                                                         RegisterPortraitState.Vouchers                            => Loc.GetInvoicesInvoiceVoucherCardTitle(),
                                                                         _                                                         => string.Empty
                                                                      };

   /// <summary>
   /// Empty when there is no view model, login service or logged-in cashier.
   /// </summary>
   private string CashierName                                      => ViewModel?.LoginService?.CurrentCashier?.Name ?? string.Empty;

   /// <summary>
   /// Joins the caption of each pending alert with " | ". With both unfiscalized and unsynchronized
   /// invoices it yields "fiscal caption | sync caption"; with one kind only that caption; with
   /// neither, or without a view model, an empty string.
   /// </summary>
   private string InvoiceAlertTitle
   {
      get
      {
         RegisterInvoiceViewModel? invoiceViewModel = ViewModel?.InvoiceViewModel;
         if (invoiceViewModel == null)
            return string.Empty;

         List<string> titles = new();
         if (invoiceViewModel.UnfiscalizedInvoices > 0)
            titles.Add(invoiceViewModel.FiskalCaption);
         if (invoiceViewModel.UnsynchronizedInvoices > 0)
            titles.Add(invoiceViewModel.SynchronizationCaption);

         return string.Join(" | ", titles);
      }
   }

   /// <summary>
   /// Does nothing when the invoice view model is missing. Both caption streams share one handler
   /// that ignores the caption value and only re-renders through InvokeAsync, because the title is
   /// recomputed from the view model on render. Each subscription is kept so Dispose can release
   /// it.
   /// </summary>
   private void SubscribeToInvoiceAlerts()
   {
      RegisterInvoiceViewModel? invoiceViewModel = ViewModel?.InvoiceViewModel;
      if (invoiceViewModel == null)
         return;

      void OnCaptionChanged(string _) => InvokeAsync(StateHasChanged);

      InvoiceAlertSubscriptions.Add(invoiceViewModel.FiskalCaptionObservable.Subscribe(OnCaptionChanged));
      InvoiceAlertSubscriptions.Add(invoiceViewModel.SynchronizationCaptionObservable.Subscribe(OnCaptionChanged));
   }

   /// <summary>
   /// Reads both counts once, up front. The dialog steps and the later decision use these snapshot
   /// values, not the live ones. With no view model, or with both counts zero, no dialog opens.
   /// </summary>
   private async Task OnInvoiceAlertClicked()
   {
      RegisterInvoiceViewModel? invoiceViewModel = ViewModel?.InvoiceViewModel;
      int unfiscalizedCount = invoiceViewModel?.UnfiscalizedInvoices ?? 0;
      int unsynchronizedCount = invoiceViewModel?.UnsynchronizedInvoices ?? 0;
      if (invoiceViewModel == null || (unfiscalizedCount == 0 && unsynchronizedCount == 0))
         return;

      // Builds one step per pending alert, refiscalization first. The first step gets a Next
      // button only when an unsynchronized step follows it.
      var dialogState = new SDialogUIState(CommonLoc);
      if (unfiscalizedCount > 0)
         AddInvoiceAlertStep(dialogState, Loc.GetDialogsRefiscalizeTitle(), Loc.GetDialogsRefiscalizeShow(), unsynchronizedCount > 0);
      if (unsynchronizedCount > 0)
         AddInvoiceAlertStep(dialogState, Loc.GetDialogsResynchronizeTitle(), Loc.GetDialogsResynchronizeShow(), false);

      // dialogState is passed both as the dialog state and as the ViewModel parameter. The content
      // component and the code below therefore read the same Step value.
      SDialogResult result = await FlexibleDialogService.Show<InvoiceAlertDialogContent, SDialogUIState>(dialogState,
                                                                                                           parameters =>
                                                                                                           {
                                                                                                              parameters.Add("ViewModel", dialogState);
                                                                                                              parameters.Add("UnfiscalizedCount", unfiscalizedCount);
                                                                                                              parameters.Add("UnsynchronizedCount", unsynchronizedCount);
                                                                                                           });
      // Returns when the result is null (Cancelled compared with false is then true), when it was
      // cancelled, or when no button id came back.
      if (result?.Cancelled != false || result.BtnId == null)
         return;

      // Decides which alert the pressed button belongs to. With 3 unfiscalized and 2
      // unsynchronized, step 0 means refiscalization and step 1, reached through Next, means
      // synchronization. With 3 unfiscalized and 0 unsynchronized it is always refiscalization.
      // With 0 unfiscalized it is always synchronization.
      bool handlesRefiscalization = unfiscalizedCount > 0 && (unsynchronizedCount == 0 || dialogState.Step == 0);
      // OK runs the action for the current alert. The Action button instead filters the
      // issued-invoices query to the affected invoices and navigates to that list.
      if (result.BtnId.ButtonId == SDialogButtonId.OK)
      {
         if (handlesRefiscalization)
            await RefiscalizeInvoices(invoiceViewModel);
         else
            invoiceViewModel.SendInvoiceToServer();
      }
      else if (result.BtnId.ButtonId == SDialogButtonId.Action)
      {
         if (handlesRefiscalization)
            invoiceViewModel.SetUnfiscalizedInvoiceToQuery();
         else
            invoiceViewModel.SetUnsynchronizedInvoiceToQuery();

         // Bumped before navigating, so the list state reached through this path carries a new
         // version.
         IssuedInvoicesListVersion++;
         await invoiceViewModel.GoToState(RegisterPortraitState.IssuedInvoicesList);
      }

      await OnStateChanged();
   }

   /// <summary>
   /// Each step hides the default footer and adds three kinds of buttons: a confirm button, a white
   /// button tagged SDialogButtonId.Action that shows the affected invoices, and optionally a Next
   /// button. The Next button has no ButtonId set here; its CustomAction only advances dialogState,
   /// which moves handlesRefiscalization to the second alert.
   /// </summary>
   private void AddInvoiceAlertStep(SDialogUIState dialogState, string title, string showInvoicesText, bool hasNextStep)
   {
      dialogState.AddStep(options =>
                          {
                             options.Title = title;
                             options.HideDefaultFooterButtons = true;
                             options.FinalClass = "invoice-alert-dialog-content";
                             options.FontWeight = 400;

                             options.AddConfirmButton(button => button.Class = "invoice-alert-dialog-button");
                             options.AddWhiteFooterButton(button =>
                                                          {
                                                             button.Text = showInvoicesText;
                                                             button.ButtonId = SDialogButtonId.Action;
                                                             button.Class = "invoice-alert-dialog-button";
                                                          });
                             if (hasNextStep)
                             {
                                options.AddWhiteFooterButton(button =>
                                                             {
                                                                button.Text = CommonLoc.GetButtonsbtnNext();
                                                                button.Class = "invoice-alert-dialog-button";
                                                                button.CustomAction = () =>
                                                                                      {
                                                                                         dialogState.Next();
                                                                                         return Task.CompletedTask;
                                                                                      };
                                                             });
                             }
                          });
   }

   /// <summary>
   /// Wraps the work in the shared loading counter and decrements it in finally, even if
   /// refiscalization throws. The count is read again because it may have dropped to zero since the
   /// dialog opened; in that case only the list is refreshed. Synchronization is started only when
   /// at least one invoice was refiscalized successfully.
   /// </summary>
   private async Task RefiscalizeInvoices(RegisterInvoiceViewModel invoiceViewModel)
   {
      await SetInvoiceStatusLoading(true);
      try
      {
         if (await invoiceViewModel.GetUnfiscalizedInvoiceCount() == 0)
         {
            await invoiceViewModel.RefreshUnfiscalizedInvoicesAsync();
            return;
         }

         RefiscalizationResult response = await invoiceViewModel.RefiscalizeInvoices();
         if (response.SuccessfullCount > 0)
            invoiceViewModel.SyncInvoices();
      }
      finally
      {
         await SetInvoiceStatusLoading(false);
      }
   }

   /// <summary>
   /// Takes the first menu item whose Id matches. Returns an empty string if the menu has no such
   /// item, for example before InitializeMenu has run.
   /// </summary>
   private string GetMenuTitle(string menuItemId) => MenuItems.FirstOrDefault(item => item.Id == menuItemId)?.Text ?? string.Empty;

   /// <summary>
   /// Returns the default EventCallback, which has no delegate, when the current state has no back
   /// target. The app bar can then tell that no back action exists.
   /// </summary>
   private EventCallback AppBarBackButtonCallback                  => BackButtonTargetState != null ? EventCallback.Factory.Create(this, OnBackButtonClicked) : default;

   /// <summary>
   /// Fixed parent state for each child screen. Report returns the state captured by
   /// ShowPdfPreview, which is null if none was captured, and then there is no back button.
   /// Top-level states map to null.
   /// </summary>
   private RegisterPortraitState? BackButtonTargetState            => RegisterStateViewModel.RegisterPortraitState switch
                                                                      {
                                                                         RegisterPortraitState.SelectItems                         => RegisterPortraitState.StartScreen,
                                                                         RegisterPortraitState.InvoiceSummary                      => RegisterPortraitState.SelectItems,
                                                                         RegisterPortraitState.PaymentSelection                    => RegisterPortraitState.InvoiceSummary,
                                                                         RegisterPortraitState.PaymentEntry                        => RegisterPortraitState.PaymentSelection,
                                                                         RegisterPortraitState.IssuedInvoice                       => RegisterPortraitState.IssuedInvoicesList,
                                                                         RegisterPortraitState.PaymentChange or RegisterPortraitState.PartialVoid => RegisterPortraitState.IssuedInvoice,
                                                                         RegisterPortraitState.CashEntries or RegisterPortraitState.CashierReport => RegisterPortraitState.CashManagement,
                                                                         RegisterPortraitState.Report                              => PdfPreviewReturnState,
                                                                         RegisterPortraitState.SettingsTaxOffice or RegisterPortraitState.SettingsPrintersAndScanners or RegisterPortraitState.SettingsParameters or RegisterPortraitState.SettingsLanguages or RegisterPortraitState.SettingsUpgrade => RegisterPortraitState.Settings,
                                                                         _                                                         => null
                                                                      };

   /// <summary>
   /// Static because it reads only the static portrait state.
   /// </summary>
   private static bool IsInvoiceSummaryPortraitState               => RegisterStateViewModel.RegisterPortraitState == RegisterPortraitState.InvoiceSummary;

   /// <summary>
   /// Hides the document indicator on list, synchronization, cash-management, finish and report
   /// screens, and shows it on every other state.
   /// </summary>
   private static bool ShowDocumentIndicator                       => RegisterStateViewModel.RegisterPortraitState is not (RegisterPortraitState.IssuedInvoicesList or RegisterPortraitState.IssuedDeliveryNote or RegisterPortraitState.Drafts or RegisterPortraitState.Synchronization or RegisterPortraitState.CashManagement or RegisterPortraitState.CashEntries or RegisterPortraitState.Finish or RegisterPortraitState.Report or RegisterPortraitState.CashierReport);

   /// <summary>
   /// The toolbar stays hidden on the invoice summary even when the view model marks it visible.
   /// </summary>
   private bool IsToolbarVisible                                   => ViewModel.IsToolbarVisible && !IsInvoiceSummaryPortraitState;

   /// <summary>
   /// The menu is disabled only while on the synchronization screen and a sync is in progress. A
   /// missing view model leaves it enabled.
   /// </summary>
   private bool IsMenuButtonEnabled                                => RegisterStateViewModel.RegisterPortraitState != RegisterPortraitState.Synchronization || ViewModel.InvoiceViewModel?.Syncing != true;

   /// <summary>
   /// Returns an empty list instead of null, so the markup can enumerate it without a check.
   /// </summary>
   private List<SFabModel> VisibleFabModels                        => fabModels ?? new List<SFabModel>();

   /// <summary>
   /// CSS class for the content area per state. The full-bleed variants go to the void,
   /// payment-change and report screens, horizontal full bleed to the item-selection and
   /// issued-invoice lists, and an empty string to every other state.
   /// </summary>
   private static string PortraitContentClass                      => RegisterStateViewModel.RegisterPortraitState switch
                                                                      {
                                                                         RegisterPortraitState.PartialVoid or RegisterPortraitState.PaymentChange or RegisterPortraitState.Report or RegisterPortraitState.CashierReport => "portrait-content-full-bleed",
                                                                         RegisterPortraitState.SelectItems or RegisterPortraitState.IssuedInvoicesList => "portrait-content-horizontal-full-bleed",
                                                                         RegisterPortraitState.Drafts => "draft-documents-content",
                                                                         RegisterPortraitState.Synchronization => "synchronization-content",
                                                                         RegisterPortraitState.CashManagement => "register-cash-management-content",
                                                                         _ => string.Empty
                                                                      };

   /// <summary>
   /// Bottom action bar per state; null means no bottom bar. Drafts shows its bar only when the
   /// drafts component exists and reports draft documents.
   /// </summary>
   private RenderFragment? PortraitBottomContent                   => RegisterStateViewModel.RegisterPortraitState switch
                                                                      {
                                                                         RegisterPortraitState.SelectItems      => SelectItemsBottomContent,
                                                                         RegisterPortraitState.InvoiceSummary     => InvoiceSummaryBottomContent,
                                                                         RegisterPortraitState.PaymentEntry       => PaymentEntryBottomContent,
                                                                         RegisterPortraitState.PaymentFinished    => PaymentFinishedBottomContent,
                                                                         RegisterPortraitState.IssuedInvoice      => IssuedInvoiceBottomContent,
                                                                         RegisterPortraitState.PaymentChange      => PaymentChangeBottomContent,
                                                                         RegisterPortraitState.PartialVoid        => PartialVoidBottomContent,
                                                                         RegisterPortraitState.Drafts when RegisterDraftDocumentsPortraitComponent?.HasDraftDocuments == true => DraftDocumentsBottomContent,
                                                                         RegisterPortraitState.CashManagement     => RegisterCashManagementBottomContent,
                                                                         RegisterPortraitState.CashEntries        => RegisterCashEntriesBottomContent,
                                                                         RegisterPortraitState.Finish             => RegisterFinishBottomContent,
                                                                         RegisterPortraitState.SettingsParameters => SettingsParametersBottomContent,
                                                                         _                                        => null
                                                                      };

   /// <summary>
   /// Falls back to the enum's default value when there is no invoice view model.
   /// </summary>
   private miteRen.Common.Enumerations.PaymentMethod SelectedPortraitPaymentMethod => ViewModel?.InvoiceViewModel?.SelectedPaymentMethod ?? default;

   /// <summary>
   /// Sequence numbers passed to the builder are fixed constants, as Blazor's render-tree diffing
   /// expects for each call site.
   /// </summary>
   private RenderFragment SelectItemsBottomContent                  => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectItemsConfirmClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)SelectItemsButtonContent);
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// The total prefers the staged total from the select-items component, which includes
   /// unconfirmed edits. It then falls back to the invoice summary, and finally to 0. N2 uses the
   /// current culture, so 12.5 in EUR renders as the Next text followed by "(12.50 EUR)" with
   /// culture-specific separators.
   /// </summary>
   private void SelectItemsButtonContent(RenderTreeBuilder buttonBuilder)
   {
      decimal total = SelectItemsPortrait?.StagedTotal ?? ViewModel.InvoiceViewModel?.GetInvoiceSummary() ?? 0;
      string currency = ViewModel.InvoiceViewModel?.Currency ?? string.Empty;
      buttonBuilder.AddContent(0, $"{CommonLoc.GetButtonsbtnNext()} ({total:N2} {currency})");
   }

   /// <summary>
   /// Confirm carries a context menu. That menu model is rebuilt by its property on every render.
   /// </summary>
   private RenderFragment InvoiceSummaryBottomContent               => builder =>
                                                                      {
                                                                         builder.OpenComponent<SContextButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnInvoiceSummaryConfirmClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, CommonLoc.GetButtonsbtnConfirm())));
                                                                         builder.AddAttribute(3, "ContextMenuViewModel", InvoiceSummaryContextMenuViewModel);
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Enabled only when the payment summary reports the invoice as paid and no sync is running.
   /// With no invoice view model, IsPaid compared with true is false, so the button is disabled.
   /// </summary>
   private RenderFragment PaymentEntryBottomContent                 => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1,
                                                                                              "Enabled",
                                                                                              ViewModel.InvoiceViewModel?.PaymentSummaryModel.IsPaid == true &&
                                                                                              ViewModel.InvoiceViewModel?.SyncRunning != true);
                                                                         builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPortraitFinishClicked));
                                                                         builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, Loc.GetInvoicesInvoiceFinishPaymentAndPrint())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// OK returns to the start screen.
   /// </summary>
   private RenderFragment PaymentFinishedBottomContent              => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPaymentFinishedClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, CommonLoc.GetButtonsbtnOk())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// The primary action is normally the red void button, with any extra actions in a context menu.
   /// When voiding is locked and email is configured, sending email becomes the primary action and
   /// is left out of the menu. For example, an already voided invoice with email configured shows
   /// the email button. Plain buttons use sequences 0 to 2 and context buttons 3 to 6, so the two
   /// shapes are distinct in the render tree.
   /// </summary>
   private RenderFragment IssuedInvoiceBottomContent               => builder =>
                                                                      {
                                                                         bool emailConfigured = EmailService.HasEmailSet();
                                                                         bool fullVoidLocked = IsIssuedInvoiceFullVoidLocked && emailConfigured;
                                                                         SContextMenuViewModel contextMenuViewModel = CreateIssuedInvoiceContextMenuViewModel(!fullVoidLocked, emailConfigured);
                                                                         if (fullVoidLocked)
                                                                         {
                                                                            RenderFragment emailChildContent = buttonBuilder => buttonBuilder.AddContent(0, Loc.GetInvoicesPrintSendEmail());
                                                                            // An empty menu means a plain primary button,
                                                                            // because a context button would open an empty menu.
                                                                            if (contextMenuViewModel.Items.Count == 0)
                                                                            {
                                                                               builder.OpenComponent<SPrimaryButton>(0);
                                                                               builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnIssuedInvoiceEmailButtonClicked));
                                                                               builder.AddAttribute(2, "ChildContent", emailChildContent);
                                                                               builder.CloseComponent();
                                                                            }
                                                                            else
                                                                            {
                                                                               builder.OpenComponent<SContextButton>(3);
                                                                               builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnIssuedInvoiceEmailButtonClicked));
                                                                               builder.AddAttribute(5, "ChildContent", emailChildContent);
                                                                               builder.AddAttribute(6, "ContextMenuViewModel", contextMenuViewModel);
                                                                               builder.CloseComponent();
                                                                            }
                                                                            return;
                                                                         }

                                                                         // Reached when voiding is not locked, or when email
                                                                         // is not configured. The button label is the void
                                                                         // text and its click calls FullVoidInvoice.
                                                                         RenderFragment voidChildContent = buttonBuilder => buttonBuilder.AddContent(0, Loc.GetInvoicesVoidInvoice());
                                                                         if (contextMenuViewModel.Items.Count == 0)
                                                                         {
                                                                            builder.OpenComponent<SRedButton>(0);
                                                                            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFullVoidClicked));
                                                                            builder.AddAttribute(2, "ChildContent", voidChildContent);
                                                                            builder.CloseComponent();
                                                                         }
                                                                         else
                                                                         {
                                                                            builder.OpenComponent<SRedContextButton>(3);
                                                                            builder.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFullVoidClicked));
                                                                            builder.AddAttribute(5, "ChildContent", voidChildContent);
                                                                            builder.AddAttribute(6, "ContextMenuViewModel", contextMenuViewModel);
                                                                            builder.CloseComponent();
                                                                         }
                                                                      };

   /// <summary>
   /// Save stays disabled until the payment-change component reports CanSave. A missing component
   /// also keeps it disabled.
   /// </summary>
   private RenderFragment PaymentChangeBottomContent               => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "Enabled", PaymentChangePortrait?.CanSave == true);
                                                                         builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPaymentChangeSaveClicked));
                                                                         builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, CommonLoc.GetButtonsbtnSave())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Disabled while a void is running. The label switches to full void when IsFullVoidSelection is
   /// true.
   /// </summary>
   private RenderFragment PartialVoidBottomContent                 => builder =>
                                                                      {
                                                                         builder.OpenComponent<SRedButton>(0);
                                                                         builder.AddAttribute(1, "Enabled", !IsPartialVoidInProgress);
                                                                         builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectedItemsVoidClicked));
                                                                         builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, IsFullVoidSelection ? Loc.GetInvoicesVoidInvoice() : Loc.GetItemsCardPartialVoid())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Discard-all enabling is delegated to the drafts component.
   /// </summary>
   private RenderFragment DraftDocumentsBottomContent              => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "Class", "draft-discard-all-button");
                                                                         builder.AddAttribute(2, "Enabled", RegisterDraftDocumentsPortraitComponent?.CanDiscardAll == true);
                                                                         builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDraftDocumentsDiscardAllClicked));
                                                                         builder.AddAttribute(4, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, Loc.GetDraftDiscard())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Saves through the settings-parameters component; a no-op when it is missing.
   /// </summary>
   private RenderFragment SettingsParametersBottomContent          => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSettingsParametersSaveClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, Loc.GetSettingsDeviceSave())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Confirm delegates to the finish component's GetData.
   /// </summary>
   private RenderFragment RegisterFinishBottomContent              => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRegisterFinishConfirmClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, CommonLoc.GetButtonsbtnConfirm())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Disabled while booking runs, matching the re-entry guard in
   /// OnRegisterCashManagementFinishClicked.
   /// </summary>
   private RenderFragment RegisterCashManagementBottomContent      => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "Enabled", !IsRegisterClosureInProgress);
                                                                         builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRegisterCashManagementFinishClicked));
                                                                         builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, Loc.GetRegisterFinishBookInvoices())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Enters an expense through the cash-entries component.
   /// </summary>
   private RenderFragment RegisterCashEntriesBottomContent         => builder =>
                                                                      {
                                                                         builder.OpenComponent<SPrimaryButton>(0);
                                                                         builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRegisterCashEntriesEnterExpenseClicked));
                                                                         builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder =>
                                                                                                                          buttonBuilder.AddContent(0, Loc.GetRegisterFinishEnterExpense())));
                                                                         builder.CloseComponent();
                                                                      };

   /// <summary>
   /// Each of these handlers returns a completed task when its target component or preview is
   /// missing, so clicks never await null.
   /// </summary>
   private Task OnRegisterCashEntriesEnterExpenseClicked()           => RegisterCashEntriesPortraitComponent?.EnterExpense() ?? Task.CompletedTask;

   private Task OnDraftDocumentsDiscardAllClicked()                => RegisterDraftDocumentsPortraitComponent?.DiscardAll() ?? Task.CompletedTask;

   /// <summary>
   /// Ignores the click if the component is missing or booking is already running. The flag is set
   /// and rendered before the await, so the button disables at once, and it is cleared in finally
   /// even if booking throws.
   /// </summary>
   private async Task OnRegisterCashManagementFinishClicked()
   {
      if (RegisterCashManagementPortraitComponent == null || IsRegisterClosureInProgress)
         return;

      IsRegisterClosureInProgress = true;
      await OnStateChanged();

      try
      {
         await RegisterCashManagementPortraitComponent.BookInvoicesPortrait();
      }
      finally
      {
         IsRegisterClosureInProgress = false;
         await OnStateChanged();
      }
   }

   private Task OnRegisterFinishConfirmClicked()                  => RegisterFinishPortraitComponent?.GetData() ?? Task.CompletedTask;

   /// <summary>
   /// Captures the current state before navigating; after GoToState the current state would already
   /// be Report. Without an invoice view model the preview is still stored, but no navigation
   /// happens.
   /// </summary>
   public async Task ShowPdfPreview(PdfPreviewRequest request)
   {
      PdfPreviewReturnState = RegisterStateViewModel.RegisterPortraitState;
      ActivePdfPreview      = request;
      if (ViewModel.InvoiceViewModel != null)
         await ViewModel.InvoiceViewModel.GoToState(RegisterPortraitState.Report);
   }

   /// <summary>
   /// Does not touch PdfPreviewReturnState, because back from CashierReport always goes to
   /// CashManagement.
   /// </summary>
   private async Task ShowCashierReportPdfPreview(PdfPreviewRequest request)
   {
      ActivePdfPreview = request;
      if (ViewModel.InvoiceViewModel != null)
         await ViewModel.InvoiceViewModel.GoToState(RegisterPortraitState.CashierReport);
   }

   private Task OnPdfPreviewDownloadClicked()                      => ActivePdfPreview?.DownloadAsync() ?? Task.CompletedTask;

   private Task OnPdfPreviewEmailClicked()                         => ActivePdfPreview?.SendEmailAsync() ?? Task.CompletedTask;

   private Task OnPdfPreviewPrintClicked()                         => ActivePdfPreview?.PrintAsync() ?? Task.CompletedTask;

   private Task OnSettingsParametersSaveClicked()                  => SettingsParametersPortraitComponent?.SaveParameters() ?? Task.CompletedTask;

   /// <summary>
   /// OK on the finished-payment screen returns to the start screen.
   /// </summary>
   private Task OnPaymentFinishedClicked()                         => ViewModel.InvoiceViewModel?.GoToState(RegisterPortraitState.StartScreen) ?? Task.CompletedTask;

   /// <summary>
   /// Does nothing when there is no back target or view model. Going back to IssuedInvoice passes
   /// the stored InvoiceStateParameters again, so the same invoice under its "Invoice" key is
   /// reopened; every other target gets null parameters.
   /// </summary>
   private Task OnBackButtonClicked()
   {
      RegisterPortraitState? targetState = BackButtonTargetState;
      RegisterInvoiceViewModel? invoiceViewModel = ViewModel.InvoiceViewModel;
      if (targetState == null || invoiceViewModel == null)
         return Task.CompletedTask;

      Dictionary<string, object>? parameters = targetState == RegisterPortraitState.IssuedInvoice ? invoiceViewModel.InvoiceStateParameters : null;
      return invoiceViewModel.GoToState(targetState.Value, true, parameters);
   }

   /// <summary>
   /// Full void from the issued-invoice screen goes straight to the view model, with no extra
   /// checks here.
   /// </summary>
   private Task OnFullVoidClicked()                                 => ViewModel.InvoiceViewModel?.FullVoidInvoice() ?? Task.CompletedTask;

   /// <summary>
   /// Change notifications from child components only re-render, so enabled states such as CanSave
   /// and the void label are recomputed.
   /// </summary>
   private Task OnPaymentChangeChanged()                           => OnStateChanged();

   private Task OnPaymentChangeSaveClicked()                       => PaymentChangePortrait?.SaveChangesAsync() ?? Task.CompletedTask;

   private Task OnPartialVoidSelectionChanged()                    => OnStateChanged();

   /// <summary>
   /// True when an invoice is loaded and either nothing or every item is selected. With 4 items, 0
   /// or 4 selected means a full void and 2 selected means a partial void. With no invoice it is
   /// false.
   /// </summary>
   private bool IsFullVoidSelection
   {
      get
      {
         InvoiceDto? invoice = IssuedInvoice;
         int selectedCount = PartialVoidPortrait?.SelectedItemsToVoid.Count ?? 0;
         return invoice != null && (selectedCount == 0 || selectedCount == invoice.Items.Count);
      }
   }

   /// <summary>
   /// Selected items are read before the guard and default to an empty list when the component is
   /// missing. The in-progress flag and a missing view model or invoice both stop the handler
   /// without any message.
   /// </summary>
   private async Task OnSelectedItemsVoidClicked()
   {
      RegisterInvoiceViewModel? invoiceViewModel = ViewModel.InvoiceViewModel;
      InvoiceDto? invoice = IssuedInvoice;
      IReadOnlyList<InvoiceItemDto> selectedItems = PartialVoidPortrait?.SelectedItemsToVoid ?? Array.Empty<InvoiceItemDto>();
      if (IsPartialVoidInProgress || invoiceViewModel == null || invoice == null)
         return;

      // A full selection goes straight to a full void under the in-progress guard. The permission
      // and loyalty checks below apply only to the partial path.
      if (IsFullVoidSelection)
      {
         IsPartialVoidInProgress = true;
         await OnStateChanged();
         try
         {
            await invoiceViewModel.FullVoidInvoice(invoice, null);
         }
         finally
         {
            IsPartialVoidInProgress = false;
            await OnStateChanged();
         }
         return;
      }

      // A partial void also requires that the view model would allow voiding this invoice;
      // otherwise an error message is shown.
      if (!invoiceViewModel.CanFullVoidInvoice(invoice))
      {
         await FlexibleDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                                                    Loc.GetInvoicesVoidForbidden(),
                                                    "OK");
         return;
      }

      // Any selected loyalty-benefit line rejects the whole partial void with an error.
      if (selectedItems.Any(item => item.IsLoyalityBenefit))
      {
         await FlexibleDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                                                    Loc.GetInvoicesInvoiceLoyalityCardsVoidError(),
                                                    "OK");
         return;
      }

      IsPartialVoidInProgress = true;
      await OnStateChanged();
      try
      {
         // Local invoices are initialized by id and remote ones with the full DTO. Only on success
         // are the header menu items enabled and the header refreshed; either way the flag is
         // cleared in finally.
         List<string> itemIds = selectedItems.Select(item => item.Id).ToList();
         bool initialized = invoice.InvoiceSource == InvoiceSource.Local
                               ? await invoiceViewModel.InitializeVoidInvoice(invoice.Id, itemIds, null)
                               : await invoiceViewModel.InitializeRemoteVoidInvoice(invoice, itemIds, null);
         if (initialized)
         {
            invoiceViewModel.HeaderViewModel.SetMenuItemsEnabled();
            await (invoiceViewModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);
         }
      }
      finally
      {
         IsPartialVoidInProgress = false;
         await OnStateChanged();
      }
   }

   /// <summary>
   /// Finishes with the payments built from the summary model, passing OnStateChanged as the
   /// re-render callback. It then moves to PaymentFinished once the finish call returns.
   /// </summary>
   private async Task OnPortraitFinishClicked()
   {
      if (ViewModel.InvoiceViewModel == null) return;

      await ViewModel.InvoiceViewModel.FinishInvoiceAndPrint(ViewModel.InvoiceViewModel.PaymentSummaryModel.CreatePaymentsDictionary(),
                                                             string.Empty,
                                                             OnStateChanged);
      await ViewModel.InvoiceViewModel.GoToState(RegisterPortraitState.PaymentFinished);
   }

   private Task OnPortraitPaymentChanged()                  => OnStateChanged();

   /// <summary>
   /// Built anew on each read, so the handlers see the current document. It holds save-draft,
   /// copy-items and a destructive discard entry.
   /// </summary>
   private SContextMenuViewModel InvoiceSummaryContextMenuViewModel => new()
                                                                       {
                                                                          Items = new List<SContextMenuItemViewModel>
                                                                                  {
                                                                                     new()
                                                                                     {
                                                                                        Id = "save-draft",
                                                                                        Text = Loc.GetInvoicesSaveDraft(),
                                                                                        IconClass = "raldarex-img-save",
                                                                                        Type = SContextMenuItemType.Highlighted,
                                                                                        OnClick = EventCallback.Factory.Create<SContextMenuItemViewModel>(this, async btn =>
                                                                                            {
                                                                                               if (ViewModel.InvoiceViewModel != null)
                                                                                               {
                                                                                                  // The first argument is true when the document has
                                                                                                  // no items. The new document is initialized, the
                                                                                                  // header's document number refreshed, and the view
                                                                                                  // returns to the start screen, in that order.
                                                                                                  await ViewModel.InvoiceViewModel.InitializeNewDocument(ViewModel.InvoiceViewModel.Document.Items.Count == 0, "", true, false, true);
                                                                                                  await ViewModel.InvoiceViewModel.HeaderViewModel.RefreshDocumentNumber();
                                                                                                  await ViewModel.InvoiceViewModel.GoToState(RegisterPortraitState.StartScreen);
                                                                                               }
                                                                                             })
                                                                                     },
                                                                                     new()
                                                                                     {
                                                                                        Id = "item-copy",
                                                                                        Text = Loc.GetInvoicesInvoiceCopyItems(),
                                                                                        IconClass = "item-copy-context-menu-icon",
                                                                                        Type = SContextMenuItemType.Highlighted,
                                                                                        OnClick = EventCallback.Factory.Create<SContextMenuItemViewModel>(this, _ => ViewModel.InvoiceViewModel?.CopyItemsRequest() ?? Task.CompletedTask)
                                                                                     },
                                                                                     new()
                                                                                     {
                                                                                        Id = "discard-invoice",
                                                                                        Text = Loc.GetInvoicesDiscard(),
                                                                                        IconClass = "raldarex-img-trash",
                                                                                        Type = SContextMenuItemType.Destructive,
                                                                                        OnClick = EventCallback.Factory.Create<SContextMenuItemViewModel>(this, async btn =>
                                                                                            {
                                                                                               // Asks for confirmation with the draft's name. Only
                                                                                               // an explicit true discards the draft by id and
                                                                                               // returns to the start screen; a cancel or null
                                                                                               // result keeps it.
                                                                                               if (ViewModel.InvoiceViewModel != null)
                                                                                               {
                                                                                                  string title = string.Empty;
                                                                                                  MarkupString question = default;
                                                                                                  title = Loc.GetInvoicesDiscard();
                                                                                                  question = new MarkupString(Loc.GetInvoicesInvoiceDiscardInvoiceQuestion(ViewModel.InvoiceViewModel.Document.DraftName));
                                                                                                  if ((await FlexibleDialogService.ShowConfirmCancelMessageBox(title, question, confirm => {
                                                                                                     confirm.Text = Loc.GetInvoicesDiscard();
                                                                                                     confirm.ButtonType = SDialogButtonType.Destroy;
                                                                                                  }))
 == true)
                                                                                                  {
                                                                                                     await ViewModel.InvoiceViewModel.DiscardDraftDocument(ViewModel.InvoiceViewModel.Document.Id, true, true);
                                                                                                     await ViewModel.InvoiceViewModel.GoToState(RegisterPortraitState.StartScreen);
                                                                                                   }
                                                                                                }
                                                                                             })
                                                                                     }
                                                                                  }
                                                                       };

   /// <summary>
   /// The email entry requires both flags. The print-issue-note entry appears when any item of the
   /// issued invoice has PrintOnIssueNote set. The list can be empty, which callers check to choose
   /// a plain button.
   /// </summary>
   private SContextMenuViewModel CreateIssuedInvoiceContextMenuViewModel(bool includeEmail, bool emailConfigured)
   {
      List<SContextMenuItemViewModel> menuItems = new();
      if (includeEmail && emailConfigured)
         menuItems.Add(new SContextMenuItemViewModel
                       {
                          Id = "send-email",
                          Text = Loc.GetInvoicesPrintSendEmail(),
                          IconClass = "raldarex-img-envelope",
                          Type = SContextMenuItemType.Highlighted,
                          OnClick = EventCallback.Factory.Create<SContextMenuItemViewModel>(this, OnIssuedInvoiceSendEmailClicked)
                       });

      if (IssuedInvoice?.Items.Any(item => item.PrintOnIssueNote) == true)
         menuItems.Add(new SContextMenuItemViewModel
                       {
                          Id = "print-issue-note",
                          Text = Loc.GetInvoicesPrintIssueNote(),
                          IconClass = "raldarex-img-print",
                          Type = SContextMenuItemType.Highlighted,
                          OnClick = EventCallback.Factory.Create<SContextMenuItemViewModel>(this, OnIssuedInvoicePrintIssueNoteClicked)
                       });

      return new SContextMenuViewModel { Items = menuItems };
   }

   /// <summary>
   /// Reads the "Invoice" entry of the current state parameters. A missing key, missing parameters
   /// or a value of another type all yield null.
   /// </summary>
   private InvoiceDto? IssuedInvoice                               => ViewModel.InvoiceViewModel?.InvoiceStateParameters?.TryGetValue("Invoice", out object? parameterValue) == true
                                                                         ? parameterValue as InvoiceDto
                                                                         : null;

   /// <summary>
   /// Locked when there is no invoice, when it is in any void status other than NotVoided, or when
   /// the view model is missing or refuses a full void.
   /// </summary>
   private bool IsIssuedInvoiceFullVoidLocked                      => IssuedInvoice == null
                                                                      || IssuedInvoice.VoidStatus != InvoiceVoidStatus.NotVoided
                                                                      || ViewModel.InvoiceViewModel?.CanFullVoidInvoice(IssuedInvoice) != true;

   /// <summary>
   /// Formats the number with the view model's Country. Empty when either the invoice or the view
   /// model is missing.
   /// </summary>
   private string IssuedInvoiceFursNumber
   {
      get
      {
         InvoiceDto? invoice = IssuedInvoice;
         RegisterInvoiceViewModel? invoiceViewModel = ViewModel.InvoiceViewModel;
         return invoice != null && invoiceViewModel != null ? invoice.GetFURSNumber(invoiceViewModel.Country) : string.Empty;
      }
   }

   private Task OnIssuedInvoiceEmailButtonClicked()               => ShowIssuedInvoiceEmailDialog();

   private Task OnIssuedInvoiceSendEmailClicked(SContextMenuItemViewModel _)
                                                                 => ShowIssuedInvoiceEmailDialog();

   /// <summary>
   /// Does nothing without an issued invoice. Opens the portrait email dialog for that invoice with
   /// A4 false, sending handled inside the dialog, and the view model's country (or the default
   /// when missing).
   /// </summary>
   private Task ShowIssuedInvoiceEmailDialog()
   {
      InvoiceDto? invoice = IssuedInvoice;
      if (invoice == null)
         return Task.CompletedTask;

      return FlexibleDialogService.Show<EmailDialogContentPortrait>(parameters =>
                                                                    {
                                                                       parameters.Add(nameof(EmailDialogContentPortrait.Invoice), invoice);
                                                                       parameters.Add(nameof(EmailDialogContentPortrait.A4), false);
                                                                       parameters.Add(nameof(EmailDialogContentPortrait.SendInDialog), true);
                                                                       parameters.Add(nameof(EmailDialogContentPortrait.Country), ViewModel.InvoiceViewModel?.Country ?? default);
                                                                    },
                                                                    options =>
                                                                    {
                                                                       options.Title = Loc.GetEmailSendEmail();
                                                                       options.FinalClass = "email-dialog-portrait-content";
                                                                       options.AddConfirmCancelButton(confirm => confirm.Class = "email-dialog-portrait-button", cancel => cancel.Class = "email-dialog-portrait-button", false);
                                                                    });
   }

   /// <summary>
   /// The menu entry appears when an item has PrintOnIssueNote, but here HasIssueNoteItems decides.
   /// If that is false, a warning is shown instead. After a yes/no confirmation, a missing print
   /// container or any exception shows the failure message. A successful print triggers invoice
   /// synchronization.
   /// </summary>
   private async Task OnIssuedInvoicePrintIssueNoteClicked(SContextMenuItemViewModel _)
   {
      InvoiceDto? invoice = IssuedInvoice;
      if (invoice == null) return;

      if (!invoice.HasIssueNoteItems)
      {
         await FlexibleDialogService.ShowMessageBox(CommonLoc.GetCommonTextWarning(), Loc.GetInvoicesPrintNoIssueNoteItems(), "OK");
         return;
      }

      bool confirm = (await FlexibleDialogService.ShowYesNoMessageBox(Loc.GetInvoicesPrintIssueNote(), Loc.GetInvoicesPrintQuestionIssueNote())) == true;
      if (!confirm) return;

      if (PrintCont == null)
      {
         await ShowIssueNotePrintingFailed();
         return;
      }

      try
      {
         // Default print settings are requested with an empty string argument, and their selected
         // printer is passed to PrintIssueNote.
         PrintSettingsDto settings = await PrintService.GetDefaultSettings("");
         await PrintCont.PrintIssueNote(invoice, () =>
                                               {
                                                  ViewModel.InvoiceViewModel?.SyncInvoices();
                                                  return Task.CompletedTask;
                                               }, ShowIssueNotePrintingFailed, settings.SelectedPrinter, "", false, true);
      }
      catch
      {
         await ShowIssueNotePrintingFailed();
      }
   }

   private Task ShowIssueNotePrintingFailed() => FlexibleDialogService.ShowMessageBox(Loc.GetInvoicesPrintError(), Loc.GetInvoicesPrintErrorMessage(), "OK");

   /// <summary>
   /// Pays only when the document has items. With no invoice view model, Count is null, null
   /// differs from 0, and the inner null-coalescing then yields a completed task.
   /// </summary>
   private Task OnInvoiceSummaryConfirmClicked()                 => ViewModel.InvoiceViewModel?.Document.Items.Count != 0 ? ViewModel.InvoiceViewModel?.Pay() ?? Task.CompletedTask : Task.CompletedTask;

   /// <summary>
   /// With the select-items component present, its ConfirmChangesAsync is awaited. Otherwise an
   /// empty changes object goes through the same apply-and-notify path. Either way the view then
   /// moves to the invoice summary.
   /// </summary>
   private async Task OnSelectItemsConfirmClicked()
   {
      if (SelectItemsPortrait != null)
         await SelectItemsPortrait.ConfirmChangesAsync();
      else
         await OnSelectItemsChangesConfirmed(new SelectItemsPortraitChanges());

      await (ViewModel.InvoiceViewModel?.GoToState(RegisterPortraitState.InvoiceSummary) ?? Task.CompletedTask);
   }

   /// <summary>
   /// Stores the changes first, so LastSelectItemsPortraitChanges is current while they are applied
   /// and when the parent is notified.
   /// </summary>
   private async Task OnSelectItemsChangesConfirmed(SelectItemsPortraitChanges changes)
   {
      LastSelectItemsPortraitChanges = changes;
      await ApplySelectItemsChanges(changes);
      await OnSelectItemsConfirmed.InvokeAsync(changes);
   }

   /// <summary>
   /// Replays the edits in a fixed order: deletions, full line replacements, quantity decreases,
   /// quantity increases, additions, then exchange items. Deletions go first so later lookups by
   /// item code, which take the first matching line, do not land on a line that is about to be
   /// removed. Nothing runs when there are no changes or no invoice view model.
   /// </summary>
   private async Task ApplySelectItemsChanges(SelectItemsPortraitChanges changes)
   {
      if (changes?.HasChanges != true || ViewModel?.InvoiceViewModel == null)
         return;

      foreach (RegisterInvoiceItem item in changes.DeletedItems)
         await RemoveInvoiceItem(item);

      // Edits where either quantity is zero or negative (for example 2 changed to -1) cannot be
      // expressed as a delta. Their original lines are removed and the edited item is added as a
      // new line.
      foreach (SelectItemsPortraitEditedItem item in changes.EditedItems.Where(item => item.OriginalQuantity <= 0 || item.Quantity <= 0))
      {
         foreach (RegisterInvoiceItem originalItem in item.OriginalItems)
            await RemoveInvoiceItem(originalItem);

         await AddInvoiceItem(item.EditedItem, true);
      }

      // Positive-to-positive decreases, for example 5 to 3, give a delta of -2 and remove 2 units.
      foreach (SelectItemsPortraitEditedItem item in changes.EditedItems.Where(item => item.OriginalQuantity > 0 && item.Quantity > 0 && item.QuantityDelta < 0))
         await DecreaseInvoiceItemQuantity(item.ItemCode, Math.Abs(item.QuantityDelta));

      // Positive-to-positive increases, for example 3 to 5, add 2 units through repeated adds.
      foreach (SelectItemsPortraitEditedItem item in changes.EditedItems.Where(item => item.OriginalQuantity > 0 && item.Quantity > 0 && item.QuantityDelta > 0))
         await AddInvoiceItemQuantity(item.ItemCode, item.QuantityDelta, item.EditedItem);

      foreach (RegisterInvoiceItem item in changes.AddedItems)
      {
         // A negative quantity is added as its own line. Otherwise the quantity is added by
         // repeated adds, and a null quantity becomes 0, which adds nothing.
         if (item.Quantity < 0)
            await AddInvoiceItem(item, true);
         else
            await AddInvoiceItemQuantity(item.ItemCode, item.Quantity ?? 0, item);
      }

      foreach (RegisterInvoiceItem item in changes.ExchangeItems)
         await AddInvoiceItem(item, true);
   }

   /// <summary>
   /// Adds the source item repeatedly and measures how much the summed document quantity for the
   /// code grew. Requesting 3 where each add merges 1 unit takes three passes, while one add of a
   /// 3-unit line takes one pass. If an add changes nothing, the loop stops instead of spinning.
   /// </summary>
   private async Task AddInvoiceItemQuantity(string itemCode, decimal quantity, RegisterInvoiceItem sourceItem)
   {
      while (quantity > 0)
      {
         decimal previousQuantity = GetCurrentDocumentQuantity(itemCode);
         await AddInvoiceItem(sourceItem);
         decimal addedQuantity = GetCurrentDocumentQuantity(itemCode) - previousQuantity;
         if (addedQuantity <= 0)
            return;

         quantity -= Math.Min(quantity, addedQuantity);
      }
   }

   /// <summary>
   /// Items missing from the code-table cache are skipped without notice. The view model's
   /// IncreaseSameItemQuantity flag is switched off temporarily for forced new lines, serial or
   /// batch lines, items whose price or discount source equals calculatedSource, and quantities
   /// other than one. It is restored in finally even if the add throws.
   /// </summary>
   private async Task AddInvoiceItem(RegisterInvoiceItem sourceItem, bool forceNewLine = false)
   {
      const int increment = 1;
      const int calculatedSource = 1;
      if (!TryGetCodeTableItem(sourceItem.ItemCode, out ItemDto? item) || item == null)
         return;

      RegisterInvoiceViewModel? invoiceViewModel = ViewModel.InvoiceViewModel;
      if (invoiceViewModel != null)
      {
         bool previousIncreaseSameItemQuantity = invoiceViewModel.IncreaseSameItemQuantity;
         if (forceNewLine || MustUseSingleQuantityLine(item, sourceItem) || sourceItem.ItemPriceSource == calculatedSource || sourceItem.ItemDiscountSource == calculatedSource || sourceItem.Quantity != increment)
            invoiceViewModel.IncreaseSameItemQuantity = false;

         try
         {
            // Items with no voucher type are added as configured items from the source line; any
            // other voucher type goes through the voucher request, which is given only the
            // code-table item.
            if (item.VoucherType == VoucherType.None)
               await invoiceViewModel.AddConfiguredItemRequest(item, sourceItem);
            else
               await invoiceViewModel.AddSelectedVoucherRequest(item);
         }
         finally
         {
            invoiceViewModel.IncreaseSameItemQuantity = previousIncreaseSameItemQuantity;
         }
      }
   }

   /// <summary>
   /// Works through lines with the code, always the first one found. A line is removed whole when
   /// it must stay single-quantity, holds one unit or less, or is not larger than what remains to
   /// remove; otherwise its quantity is reduced and the loop ends. With lines of 2 and 3 and 4 to
   /// remove, the 2-line goes, then the 3-line drops to 1.
   /// </summary>
   private async Task DecreaseInvoiceItemQuantity(string itemCode, decimal quantity)
   {
      while (quantity > 0)
      {
         RegisterInvoiceItem? item = GetCurrentInvoiceItem(itemCode);
         if (item == null)
            return;

         decimal itemQuantity = item.Quantity ?? 0;
         if (ViewModel.InvoiceViewModel != null)
         {
            if (MustUseSingleQuantityLine(item) || itemQuantity <= 1 || quantity >= itemQuantity)
            {
               await ViewModel.InvoiceViewModel.RemoveItem(item);
               // A line with zero or negative quantity still counts as 1, so the remaining amount
               // always shrinks and the loop ends.
               quantity -= Math.Min(quantity, itemQuantity <= 0 ? 1 : itemQuantity);
            }
            else
            {
               await ViewModel.InvoiceViewModel.ChangeQuantity(item, -quantity);
               quantity = 0;
            }
         }
      }
   }

   /// <summary>
   /// Matches by line Id first and falls back to the first line with the same item code. Does
   /// nothing if neither is found.
   /// </summary>
   private async Task RemoveInvoiceItem(RegisterInvoiceItem item)
   {
      RegisterInvoiceItem? currentItem = GetCurrentInvoiceItem(item.Id, item.ItemCode);
      if (currentItem != null && ViewModel.InvoiceViewModel != null)
         await ViewModel.InvoiceViewModel.RemoveItem(currentItem);
   }

   /// <summary>
   /// Considers only RegisterInvoiceItem lines and returns the first one whose code matches.
   /// </summary>
   private RegisterInvoiceItem? GetCurrentInvoiceItem(string itemCode) => ViewModel?.InvoiceViewModel?.Document?.Items.OfType<RegisterInvoiceItem>().FirstOrDefault(item => item.ItemCode == itemCode);

   private RegisterInvoiceItem? GetCurrentInvoiceItem(string id, string itemCode) =>
   ViewModel?.InvoiceViewModel?.Document?.Items.OfType<RegisterInvoiceItem>().FirstOrDefault(item => item.Id == id) ??
    GetCurrentInvoiceItem(itemCode);

   /// <summary>
   /// Sums the quantity of every document line with the code, counting a null quantity as 0.
   /// Returns 0 when there is no document.
   /// </summary>
   private decimal GetCurrentDocumentQuantity(string itemCode) =>
      ViewModel?.InvoiceViewModel?.Document?.Items.Where(item => item.ItemCode == itemCode).Sum(item => item.Quantity ?? 0) ?? 0;

   /// <summary>
   /// Returns false when the view model, the cache service or the code is missing. item is reset to
   /// null first, so callers never see a stale value.
   /// </summary>
   private bool TryGetCodeTableItem(string itemCode, out ItemDto? item)
   {
      item = null;
      return ViewModel?.InvoiceViewModel?.CodeTableCacheService?.ItemsMap.TryGetValue(itemCode, out item) == true;
   }

   /// <summary>
   /// True when the line itself needs single quantity, or when the serial-numbers module is on and
   /// the item's definition has a serial mode above Optional.
   /// </summary>
   private bool MustUseSingleQuantityLine(ItemDto item, RegisterInvoiceItem sourceItem)
   {
      if (MustUseSingleQuantityLine(sourceItem))
         return true;

      return (ViewModel.InvoiceViewModel?.ParameterLoader.CommonParameters?.SerialNumbersModule ?? false)
             && item.SerialNumberMode > SerialNumberMode.Optional;
   }

   /// <summary>
   /// Any serial or batch number on the line forces single quantity. Otherwise the line's own
   /// serial mode decides, but only while the serial-numbers module parameter is enabled.
   /// </summary>
   private bool MustUseSingleQuantityLine(RegisterInvoiceItem item)
   {
      if (!string.IsNullOrWhiteSpace(item.SerialNumber) || !string.IsNullOrWhiteSpace(item.BatchNumber))
         return true;

      return (ViewModel.InvoiceViewModel?.ParameterLoader.CommonParameters?.SerialNumbersModule ?? false)
             && item.SerialNumberMode > SerialNumberMode.Optional;
   }

   /// <summary>
   /// Replaced on every confirm, including the empty object used when the select-items component is
   /// missing. It starts empty.
   /// </summary>
   public SelectItemsPortraitChanges LastSelectItemsPortraitChanges { get; private set; } = new();

   /// <summary>
   /// Rebuilt by InitializeMenu. It also serves GetMenuTitle lookups for app bar titles.
   /// </summary>
   public ObservableCollection<RegisterMenuItem> MenuItems { get; set; } = new();

   /// <summary>
   /// Text and UsePrimaryColor are lambdas, so labels follow the current culture and highlighting
   /// follows the current state at render time. Sale, vouchers and drafts are always present.
   /// Delivery notes are added only when the parameter allows them and the app is not running on
   /// mobile.
   /// </summary>
   private ToolbarModel CreateToolbarModel()
   {
      ToolbarModel model = new();

      ToolbarButtonModel saleButton = new()
      {
         IconPath = "_content/miteRen.Common.UI/ico/shopping-cart.svg",
         Text = () => Loc.GetPortraitToolbarSales(),
         OnClick = EventCallback.Factory.Create(this, OnInvoiceSaleClicked),
         UsePrimaryColor = () => RegisterStateViewModel.RegisterPortraitState == RegisterPortraitState.StartScreen
      };

      model.ButtonModels.Add(saleButton);      

      // A missing parameter set counts as not allowed.
      if ((ParametersLoader.CommonParameters?.AllowDeliveryNotes ?? false) && !MobileHelper.IsMobile)
      {
         ToolbarButtonModel deliveryNoteSaleButton = new()
         {
            IconPath = "_content/miteRen.Common.UI/ico/truck.svg",
            Text = () => Loc.GetPortraitToolbarDeliveryNotes(),
            OnClick = EventCallback.Factory.Create(this, OnDeliveryNoteSaleClicked)
         };

         model.ButtonModels.Add(deliveryNoteSaleButton);
      }

      ToolbarButtonModel vouchersButton = new()
      {
         IconPath = "_content/miteRen.Common.UI/ico/gift-card.svg",
         Text = () => Loc.GetPortraitToolbarGiftCards(),
         OnClick = EventCallback.Factory.Create(this, OnVoucherClicked),
         UsePrimaryColor = () => RegisterStateViewModel.RegisterPortraitState == RegisterPortraitState.Vouchers
      };

      model.ButtonModels.Add(vouchersButton);

      ToolbarButtonModel draftsButton = new()
      {
         IconPath = "_content/miteRen.Common.UI/ico/document.svg",
         Text = () => Loc.GetPortraitToolbarDrafts(),
         OnClick = EventCallback.Factory.Create(this, OnDraftClicked),
         UsePrimaryColor = () => RegisterStateViewModel.RegisterPortraitState == RegisterPortraitState.Drafts
      };

      model.ButtonModels.Add(draftsButton);

      return model;
   }

   /// <summary>
   /// Caption subscriptions created in SubscribeToInvoiceAlerts, released by Dispose.
   /// </summary>
   private readonly List<IDisposable> InvoiceAlertSubscriptions = new();
   /// <summary>
   /// Replaced by CreateToolbarModel during OnInitialized.
   /// </summary>
   private ToolbarModel toolbarModel = new();
   private List<SFabModel> fabModels = new();

   /// <summary>
   /// Toolbar shortcuts navigate directly through the invoice view model, and do nothing when it is
   /// missing.
   /// </summary>
   private Task OnInvoiceSaleClicked()                          => ViewModel.InvoiceViewModel?.GoToState(RegisterPortraitState.StartScreen) ?? Task.CompletedTask;

   private static Task OnDeliveryNoteSaleClicked()              => Task.CompletedTask;

   private Task OnVoucherClicked()                               => ViewModel.InvoiceViewModel?.GoToState(RegisterPortraitState.Vouchers) ?? Task.CompletedTask;

   private Task OnDraftClicked()                                => ViewModel.InvoiceViewModel?.GoToState(RegisterPortraitState.Drafts) ?? Task.CompletedTask;
}
