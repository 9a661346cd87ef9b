/*
 * Hosts a register screen's item picker, which shows either a tile view or a table view of items
 * and passes search text, partner changes and price-segment changes to whichever of them is
 * present. Widths from the layout service are parsed into a number and mapped to a tile column
 * count, with a rerender only when ChangeNumberOfColumns returns true. Selecting an item clears
 * the item search and then adds the item to the view model as an ordinary item or as a voucher. A
 * layout choice is stored in the preset view settings and saved in the background.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemsContainer<T,TItem,H> : RegisterLayoutChangeAwareComponent where T : DocumentHeadDto where TItem : DocumentItemDto  where H : RegisterHeaderViewModel<T>
{
    [Inject] private RegisterLayoutService layoutService { get; set; }
    [Inject] private IMediator Mediator { get; set; }
    [Parameter] public LayoutButtonType CurrentLayout { get; set; }
    [CascadingParameter]
    public RegisterBaseItemViewModel<T,TItem,H> ViewModel { get; set; }

    [Parameter] public EventCallback OnNewInvoice { get; set; }

    [Parameter]
    public string PriceSegmentId { get; set; } = string.Empty;

    [Parameter] public bool DisallowAdvance { get; set; } = true;
    [Parameter] public bool DisallowVoucher { get; set; } = true;

    [Parameter] public LegalPersonDto LegalPerson { get; set; }
    private TileItems<T,TItem,H>? TileItems { get; set; }

    public TableItems<T,TItem,H>? TableItems { get; set; }

    /// <summary>
    /// Lets up to three OnItemSelected calls run at once; any further selection waits at WaitAsync
    /// until one of them releases.
    /// </summary>
    private SemaphoreSlim SemaphoreSlim { get; set; } = new SemaphoreSlim(3);

    private bool EnableDrafts { get; set; }

    private LayoutButtonType SelectedLayout { get; set; } 

     protected override string ContainerId => "items-root";

     protected override void OnInitialized()
     {
         base.OnInitialized();
         // Drafts are enabled when the cascaded view model's runtime type implements the draft
         // service interface for the same T and TItem; ViewModel must already be set here, or
         // GetType throws.
         EnableDrafts= ViewModel.GetType().GetInterfaces().Contains(typeof(IDraftDocumentService<T,TItem>));
         // SelectedLayout starts from the parameter and afterwards changes only in
         // OnLayoutButtonChanged.
         SelectedLayout = CurrentLayout;
     }


     protected override void OnLayoutParametersChanged(object sender, RegisterLayoutServiceParamsChangedArgs e)
     {
         if (sender is RegisterLayoutService service && !string.IsNullOrEmpty(service.ReadyToEditLeftSideWidth))
         {
             // The text is cut at its first period or comma before the units are stripped, so
             // "62.5%" gives 62 and "640px" gives 640; text that is still not numeric, such as
             // "auto", makes Convert.ToDecimal throw.
             decimal width = Convert.ToDecimal(ExtractTextUntilPeriodOrComma(service.ReadyToEditLeftSideWidth).Replace("%","").Replace("px",""));
             if (service.ReadyToEditLeftSideWidth.Contains("%"))
                 ResizeUI((double)width);
             else
                 ResizeUI((double)width);
         }
     
     }

     protected override void ResizeUI(double width)
     {
         if (TileItems == null) return;
         
         bool needsRerender = false;
         
         // For example, a width of 650 fails the 500 and 600 checks and passes the 700 check,
         // giving three columns; 800 or more gives five.
         if (width < 500)
             needsRerender= TileItems.ChangeNumberOfColumns(1);
         else if (width < 600)
             needsRerender= TileItems.ChangeNumberOfColumns(2);
         else if (width < 700)
             needsRerender= TileItems.ChangeNumberOfColumns(3);
         else if (width < 800)
             needsRerender= TileItems.ChangeNumberOfColumns(4);
         else
             needsRerender= TileItems.ChangeNumberOfColumns(5);
         // InvokeAsync runs StateHasChanged on the component's dispatcher, because this method is
         // reached from a layout service event.
         if(needsRerender)
            InvokeAsync(StateHasChanged);
     }

     protected async Task OnLayoutButtonChanged(LayoutButtonType btn)
     {
         // A click is ignored until preset settings are loaded, leaving the search layout,
         // SelectedLayout and the toolbar unchanged.
         if (layoutService.PresetViewSettingsState == null) return;
         if (btn == LayoutButtonType.btnTableList)
         {
             // Falling back to a completed task lets the await go on when no item search is
             // attached.
             await(ViewModel.ItemSearch?.SwitchLayoutAsync(ItemSearchItems.ItemTable)??Task.CompletedTask);
         }
         else
         {
             await(ViewModel.ItemSearch?.SwitchLayoutAsync(ItemSearchItems.ItemGrid)??Task.CompletedTask);
         }
         SelectedLayout = btn;
         if (btn == LayoutButtonType.btnTableList)
         {
             // LastItemsStateItemGrid is set true for the table button and false for every other
             // button.
             layoutService.PresetViewSettingsState.LastItemsStateItemGrid = true;
         }
         else
         {
             layoutService.PresetViewSettingsState.LastItemsStateItemGrid = false;
         }
         // The save is started and not awaited, so the toolbar updates at once and a failed save
         // never reaches this method.
         Task.Run(() => layoutService.SaveSettings());
         ViewModel.ItemsToolbarPanel?.SelectLayout(SelectedLayout);
     }

     protected void OnSearchTextChanged(string searchText)
     {
         // Search text goes only to the view that matches the selected layout; the details layout
         // takes none.
         switch (SelectedLayout)
         {
             case LayoutButtonType.btnTileList:
                 {
                     TileItems?.SetSearchQuery(searchText);
                     break;
                 }
             case LayoutButtonType.btnTableList:
                 {
                     TableItems?.SetSearchQuery(searchText);
                     break;
                 }
             case LayoutButtonType.btnDetails:
                 break;
         }
     }

     protected async Task OnItemSelected(ItemDto item)
     {
         await SemaphoreSlim.WaitAsync();
         try
         {
             // The search box is cleared before the item is added.
             await (ViewModel.ItemSearch?.SetValueAsync(string.Empty) ?? Task.CompletedTask);
             // The add runs on the thread pool and is awaited, so the semaphore slot is held until
             // it completes.
             await Task.Run(async () =>
             {
                 if (ViewModel == null) return;

                 // A voucher type of None marks an ordinary item; any other value is added as
                 // a voucher.
                 if (item.VoucherType == VoucherType.None)
                     await ViewModel.AddPickerSelectedItemRequest(item);
                 else
                     await ViewModel.AddSelectedVoucherRequest(item);

             });
         }
         finally
         {
             // Releasing in finally keeps a failed add from holding one of the three slots for
             // good.
             SemaphoreSlim.Release();
         }
     }

     public void OnLegalPersonChanged(LegalPersonDto selectedPartner)
     {
         // Only the view for the current layout reloads; the other keeps its data until it is
         // shown.
         switch (SelectedLayout)
         {
             case LayoutButtonType.btnTileList:
                 TileItems?.ReloadData();
                 break;
             case LayoutButtonType.btnTableList:
                 TableItems?.ReloadData();
                 break;
             case LayoutButtonType.btnDetails:
                 break;
         }
     }

     private Task OnNewDocumentClicked()
     {
         return OnNewInvoice.InvokeAsync();
     }
     
     
     private void OnInventoryFilterChanged()
     {
         // Only the table view reruns its search on a filter change; the tile view is not touched.
         TableItems?.SetSearchQuery();
     }

     public void UpdateLegalPerson(LegalPersonDto legalPerson)
     {
         LegalPerson = legalPerson;
         // Both views always get the current segment and partner together, whichever of the two
         // changed.
         if (TableItems != null) TableItems.UpdatePriceParameters(PriceSegmentId, LegalPerson);

         if (TileItems != null) TileItems.UpdatePriceParameters(PriceSegmentId, LegalPerson);
         InvokeAsync(StateHasChanged);
     }
     public void UpdatePriceSegmentId(string priceSegmentId)
     {
         PriceSegmentId = priceSegmentId;

         if (TableItems != null) TableItems.UpdatePriceParameters(PriceSegmentId, LegalPerson);

         if (TileItems != null) TileItems.UpdatePriceParameters(PriceSegmentId, LegalPerson);
         InvokeAsync(StateHasChanged);
     }

     public Task RefreshDrafts()
     {
         // Gives a completed task when there is no view model or no draft list.
         return ViewModel?.RegisterDraftDocuments?.Refresh()??Task.CompletedTask;
     }

     /// <summary>
     /// Returns the text before the earliest period or comma, or the whole string if it has
     /// neither; for example "1,5.2" gives "1" and ".5" gives an empty string.
     /// </summary>
     private string ExtractTextUntilPeriodOrComma(string inputString)
     {
         int periodIndex = inputString.IndexOf(".");
         int commaIndex = inputString.IndexOf(",");
         int endIndex = -1;

         if (periodIndex == -1 && commaIndex == -1)
             endIndex = inputString.Length;
         else if (periodIndex == -1)
             endIndex = commaIndex;
         else if (commaIndex == -1)
             endIndex = periodIndex;
         else
             endIndex = Math.Min(periodIndex, commaIndex);

         return inputString.Substring(0, endIndex);
     }
}
