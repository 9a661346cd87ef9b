/*
 * Shows the tiles held in a GroupTilesViewModel and turns tile and button clicks into selection
 * changes, model edits and callbacks to the parent. OnParametersSetAsync decides which view model
 * the component works on. Selection from tabs, tile clicks, new items and SelectFirst all goes
 * through SelectItem, which sets SelectedItem and raises OnSelectionChanged only when the
 * selection really changes. OnNewItem, Desno and Levo change the model and then raise ValueChanged
 * with the same view model, so a two-way binding sees the update. The add and edit buttons only
 * forward to parent callbacks and leave the model alone.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models;
using miteRen.Common.Models.Tiles;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Model;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.FontIcons;


namespace miteRen.Common.UI.Shared.Components;

public partial class GroupTiles : ComponentBase
{
    [Inject]
    public CommonLocalizer LocCommon { get; set; }
    [Inject]
    private ISDialogService DialogService { get; set; }

    [Parameter]
    public GroupTilesViewModel Value { get; set; } 

    [Parameter]
    public EventCallback<GroupTilesViewModel> ValueChanged { get; set; }

    [Parameter]
    public GroupTilesViewModel ViewModel { get; set; } = null;
    /// <summary>
    /// Holds a position in ViewModel.Items, because SetActiveTabIndex uses it to look up the item
    /// to select.
    /// </summary>
    public int ActiveTabIndex { get; set; } = 0;
    /// <summary>
    /// Stores the index and then selects the item at that position. An index outside Items throws
    /// before any selection happens.
    /// </summary>
    public void SetActiveTabIndex(int value)
    {
        this.ActiveTabIndex = value;
        _ = this.SelectItem(ViewModel.Items[value]);
    }

    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }


    [Parameter]
    public EventCallback<GroupTileItem> OnSelectionChanged { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnGroupTileItemClicked { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnDeleteItem { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnNewEditItemClick { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnNewEditItemManualClick { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnNewEditItemAutoClick { get; set; }

    [Parameter]
    public EventCallback<GroupTileItem> OnEditClick { get; set; }


    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();


        // A bound Value takes precedence over a directly passed ViewModel, and a later Value
        // change replaces ViewModel too.
        if (Value != null)
        {
            ViewModel = Value;
        }
    }



    /// <summary>
    /// Ignores the item passed in and sends the whole view model through ValueChanged.
    /// </summary>
    public void OnItemChanged(GroupTileItem item)
    {
        ValueChanged.InvokeAsync(ViewModel);
    }

    /// <summary>
    /// Passes null to OnNewEditItemClick so the parent can tell a new item from an edit; Edit sends
    /// the existing item through the same callback.
    /// </summary>
    public async Task AddNewItem(MouseEventArgs args)
    {
        await this.OnNewEditItemClick.InvokeAsync(null);
        await Task.CompletedTask;
    }

    public async Task AddNewItemManual(MouseEventArgs args)
    {
        // Sends the selected item of the bound Value, which is null when no Value is bound.
        await this.OnNewEditItemManualClick.InvokeAsync(this.Value?.SelectedItem);
        await Task.CompletedTask;
    }

    public async Task AddNewItemAuto(MouseEventArgs args)
    {
        await this.OnNewEditItemAutoClick.InvokeAsync(null);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Adds the item and makes it the selection, which raises OnSelectionChanged if it differs from
    /// the current one. ValueChanged then reports the new item and the new selection together.
    /// </summary>
    public async Task OnNewItem(GroupTileItem item)
    {



        ViewModel.AddItem(item);
        await this.SelectItem(item);
        await ValueChanged.InvokeAsync(ViewModel);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Lets ViewModel.Right act on the item and then emits ValueChanged. Levo does the same with
    /// Left.
    /// </summary>
    public async Task Desno(MouseEventArgs args, GroupTileItem item)
    {
        await ViewModel.Right(args, item);
        await ValueChanged.InvokeAsync(ViewModel);
    }

    public async Task Levo(MouseEventArgs args, GroupTileItem item)
    {
        await ViewModel.Left(args, item);
        await ValueChanged.InvokeAsync(ViewModel);
    }

    public async Task Edit(string title, GroupTileItem item)
    {
        await this.OnNewEditItemClick.InvokeAsync(item);
        await Task.CompletedTask;
    }


    public async Task New(string title)
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Does nothing when no dialog service is injected. A No answer or a null result leaves the
    /// model untouched. The item is removed from the model before OnDeleteItem fires, and
    /// ValueChanged is not raised here.
    /// </summary>
    public async Task Brisi(GroupTileItem item)
    {

        if (this.DialogService != null)
        {

            bool? res = await this.DialogService.ShowYesNoMessageBox(LocCommon?.GetCommonTextConfirmation() ?? "",
                                                                     (MarkupString)(LocCommon?.GetButtonsDeleteGroupConfirmation() ?? ""),
                                                                     (btnYes) =>
                                                                     {
                                                                         // Shows the Yes button in red.
                                                                         btnYes.ButtonType = SDialogButtonType.btnRed;

                                                                     });
            if (res == true)
            {
                ViewModel.DeleteItem(item);

                await this.OnDeleteItem.InvokeAsync(item);
            }
        }



        await Task.CompletedTask;
    }


    public async Task OnTileButtonClicked(MouseEventArgs args, GroupTileItem item)
    {
        // Awaiting lets the selection and its OnSelectionChanged callback finish first, so
        // OnGroupTileItemClicked always sees the new SelectedItem.
        await SelectItem(item);
        await this.OnGroupTileItemClicked.InvokeAsync(item);
    }


    /// <summary>
    /// A null item is ignored. Selecting the current item again raises no callback. For example,
    /// clicking the same tile twice raises OnSelectionChanged once but OnGroupTileItemClicked
    /// twice.
    /// </summary>
    public async Task SelectItem(GroupTileItem item)
    {
        if (item == null)
        {
            await Task.CompletedTask;
            return;
        }

        if (this.ViewModel.SelectedItem != item)
        {
            this.ViewModel.SelectedItem = item;
            await this.OnSelectionChanged.InvokeAsync(item);
        }

        await Task.CompletedTask;
    }

    
    /// <summary>
    /// Selects the first item if there is one. An empty list leaves the selection unchanged.
    /// </summary>
    public async Task SelectFirst()
    {
        if (this.ViewModel.Items.Any())
        {
            await this.SelectItem(this.ViewModel.Items.FirstOrDefault());
        }
        await Task.CompletedTask;
    }
}
