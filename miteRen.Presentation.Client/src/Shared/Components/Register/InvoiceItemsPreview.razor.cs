/*
 * Shows the items of the cascading invoice view model in a Telerik grid and keeps them current by
 * reloading whenever the model raises its item-changed or state-changed events. Row clicks and
 * checkboxes toggle a selection that is rebuilt as a new list each time and reported through
 * OnSelectedItemChanged. On non-mobile devices the grid layout is restored and saved through
 * RegisterLayoutService under one fixed key. Before each load or save, the compound-button column
 * at index 0 is added, kept or removed, so that column indexes in the stored layout stay in line
 * with what the grid renders.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;
using System.Linq;
using System.Collections.Generic;
using miteRen.Common.UI.Helpers;
using System;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Services;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Common;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class InvoiceItemsPreview : ItemsPreview<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>
    {
        /// <summary>
        /// Id that marks the compound-button column in a stored grid layout;
        /// NormalizeCompoundButtonColumnState looks columns up by it.
        /// </summary>
        private const string CompoundButtonColumnId = "CompoundButton";
        /// <summary>
        /// Width forced onto the compound-button column state each time a layout is normalized.
        /// </summary>
        private const string CommandColumnWidth = "40px";
        private const int CommandColumnWidthValue = 40;

        [Inject]
        private RegisterLayoutService RegisterLayoutService { get; set; }
        [Inject]
        private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// The view model the handlers are attached to, so OnParametersSet can tell when the
        /// cascading value has been replaced and detach from the old one.
        /// </summary>
        private RegisterInvoiceViewModel LastInvoiceModel { get; set; }
        /// <summary>
        /// Last compound column state found in a layout, kept so it can be written back when a save
        /// happens while the column is hidden.
        /// </summary>
        private GridColumnState CompoundButtonColumnState { get; set; }

        /// <summary>
        /// The column is shown only when compound items exist and the invoice is not yet Issued.
        /// </summary>
        private bool ShowCompoundButtonColumn => HasCompoundItems
                                                 && RegisterStateViewModel.RegisterState != RegisterInvoiceState.Issued;

        [CascadingParameter]
        public RegisterInvoiceViewModel InvoiceModel { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            if (InvoiceModel != null)
            {
                InvoiceModel.OnDocumentItemChanged += RegisterInvoiceViewModel_OnInvoiceItemsChanged;
            }
        }
        
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Runs only when the cascading model reference changes, so re-renders with the same
            // model don't reload items.
            if (LastInvoiceModel != InvoiceModel)
            {
                if (LastInvoiceModel != null)
                {
                    LastInvoiceModel.OnDocumentItemChanged -= RegisterInvoiceViewModel_OnInvoiceItemsChanged;
                    LastInvoiceModel.StateChangedAction -= RegisterInvoiceViewModel_InvoiceStateChangedAction;
                }

                LastInvoiceModel = InvoiceModel;

                if (InvoiceModel != null)
                {
                    // Removing before adding keeps the handler attached once, even though
                    // OnInitialized has already attached it to the same model.
                    InvoiceModel.OnDocumentItemChanged -= RegisterInvoiceViewModel_OnInvoiceItemsChanged;
                    InvoiceModel.OnDocumentItemChanged += RegisterInvoiceViewModel_OnInvoiceItemsChanged;
                    RefreshDocumentItems();
                }
            }
        }

        protected override void RefreshDocumentItems()
        {
            InvoiceModel.GetDocumentItems();
        }
        private void OnStateInitHandler(GridStateEventArgs<RegisterInvoiceItem> args)
        {
            if (!MobileHelper.IsMobile)
            {
                try
                {
                    // Saved layout is normalized before it is handed to the grid, so column
                    // indexes match the current compound-column visibility.
                    var savedGridState = RegisterLayoutService.LoadGrid<RegisterInvoiceItem>("IssuedInvoiceItemsGridSettingsModel");

                    if (savedGridState != null)
                    {
                        NormalizeCompoundButtonColumnState(savedGridState);
                        args.GridState = savedGridState;
                    }
                }
                catch (Exception ex)
                {
                    // A failed restore is only logged, and the grid keeps its default layout.
                    Console.WriteLine($"[GridStateInit] Failed to restore grid state: {ex.Message}");
                }
            }
        }

        private Task OnStateChangedHandler(GridStateEventArgs<RegisterInvoiceItem> args)
        {
            if (MobileHelper.IsMobile)
                return Task.CompletedTask;

            // Saving keeps a slot for a hidden compound column so the stored layout still holds it
            // the next time it is shown.
            NormalizeCompoundButtonColumnState(args.GridState, persistMissingCompoundColumn: true);
            return RegisterLayoutService.SaveGrid(args.GridState, "IssuedInvoiceItemsGridSettingsModel");
        }

        private void NormalizeCompoundButtonColumnState(GridState<RegisterInvoiceItem> gridState, bool persistMissingCompoundColumn = false)
        {
            if (gridState?.ColumnStates == null)
                return;

            // A column at index 0 with no Id and no Field is also treated as the compound column
            // when no column carries the Id.
            var compoundColumn = gridState.ColumnStates.FirstOrDefault(c => c?.Id == CompoundButtonColumnId);
            var unnamedColumnState = gridState.ColumnStates
                .FirstOrDefault(c => c.Index == 0 && string.IsNullOrEmpty(c.Id) && string.IsNullOrEmpty(c.Field));

            if (compoundColumn != null)
            {
                CompoundButtonColumnState = compoundColumn;
            }
            else if (unnamedColumnState != null)
            {
                CompoundButtonColumnState = unnamedColumnState;
            }

            if (ShowCompoundButtonColumn)
            {
                var targetCompoundColumn = compoundColumn ?? unnamedColumnState;

                if (targetCompoundColumn == null)
                {
                    // Inserting at index 0 moves every placed column one slot right, e.g. A 0, B 1
                    // becomes A 1, B 2 with the new column at 0.
                    foreach (var shiftedColumn in gridState.ColumnStates.Where(c => c.Index >= 0))
                    {
                        shiftedColumn.Index += 1;
                    }

                    targetCompoundColumn = new GridColumnState(0, CommandColumnWidth, true);
                    gridState.ColumnStates.Add(targetCompoundColumn);
                }

                targetCompoundColumn.Width = CommandColumnWidth;
                targetCompoundColumn.Locked = false;
            }
            else
            {
                if (!ShowCompoundButtonColumn && persistMissingCompoundColumn)
                {
                    // When saving a layout that lacks the hidden column, the remembered state is
                    // put back at index 0 and the other columns are shifted right.
                    if (compoundColumn == null && unnamedColumnState == null && CompoundButtonColumnState != null)
                    {
                        foreach (var shiftedColumn in gridState.ColumnStates.Where(c => c.Index >= 0))
                        {
                            shiftedColumn.Index += 1;
                        }

                        CompoundButtonColumnState.Index = 0;
                        gridState.ColumnStates.Add(CompoundButtonColumnState);
                    }

                    if (CompoundButtonColumnState != null)
                    {
                        CompoundButtonColumnState.Width = CommandColumnWidth;
                        CompoundButtonColumnState.Locked = false;
                    }
                }
                else
                {
                    // On load with the column hidden, its state is dropped and later columns close
                    // the gap.
                    RemoveColumnStateAndShift(gridState, compoundColumn ?? unnamedColumnState);
                }
            }
        }

        /// <summary>
        /// Removes a column state and moves later columns one slot left, e.g. removing index 0 from
        /// A 0, B 1, C 2 leaves B 0, C 1; a negative index only removes.
        /// </summary>
        private static void RemoveColumnStateAndShift(GridState<RegisterInvoiceItem> gridState, GridColumnState columnState)
        {
            if (gridState?.ColumnStates == null || columnState == null)
                return;

            var removedIndex = columnState.Index;
            gridState.ColumnStates.Remove(columnState);

            if (removedIndex < 0)
                return;

            foreach (var remainingColumn in gridState.ColumnStates.Where(c => c.Index > removedIndex))
            {
                remainingColumn.Index -= 1;
            }
        }

        private void RegisterInvoiceViewModel_OnInvoiceItemsChanged(object sender, RegisterBaseViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> e)
        {
            RefreshDocumentItems();
        }

        /// <summary>
        /// Uses the "Item" entry of the event parameters to refresh that item's register state;
        /// with no parameters or no item it only reloads the items.
        /// </summary>
        private async Task RegisterInvoiceViewModel_InvoiceStateChangedAction(RegisterStateChanged state)
        {
            if (state.Params != null)
            {
                state.Params.TryGetValue("Item", out object item);
                var invoiceItem = (RegisterInvoiceItem)item;

                if (invoiceItem != null)
                {
                    await InvoiceModel.RefreshRegisterState(invoiceItem);
                }
            }

            RefreshDocumentItems();
        }
        private async Task GoToCompoundState(RegisterInvoiceItem item)
        {
            // Attached before the transition so the state change it causes reaches this component;
            // OnParametersSet and Dispose detach it.
            InvoiceModel.StateChangedAction += RegisterInvoiceViewModel_InvoiceStateChangedAction;
            await InvoiceModel.GoToIssuedCompoundState(item);
            await OnCompoundSelected.InvokeAsync();
        }

        protected override async Task<bool> HasRegisterCompoundItems()
        {
            // Without a model there can be no compound items, so the answer is false without
            // calling the model.
            return InvoiceModel != null && await InvoiceModel.HasCompoundItems();
        }

        private async Task OnRowClickHandler(GridRowClickEventArgs args)
        {
            try
            {
                // The flag stays set while the selection is rebuilt, and the finally block clears
                // it even on the early return for a non-invoice row.
                SupressSelectedItems = true;

                var registerInvoiceItem = args.Item as RegisterInvoiceItem;
                var newSelectedItems = SelectedItems?.ToList() ?? new List<RegisterInvoiceItem>();

                if (registerInvoiceItem == null)
                {
                    return;
                }

                // A click toggles the row: selected rows are removed, others are added.
                if (newSelectedItems.Contains(registerInvoiceItem))
                    newSelectedItems.Remove(registerInvoiceItem);
                else
                    newSelectedItems.Add(registerInvoiceItem);

                SelectedItems = newSelectedItems;
                await OnSelectedItemChanged(SelectedItems);
            }
            finally
            {
                SupressSelectedItems = false;
            }
        }

        private void OnCheckboxChanged(RegisterInvoiceItem item, bool isChecked)
        {
            if (item == null)
                return;

            var updated = SelectedItems.ToList(); // Copy for immutability
            if (isChecked)
            {
                // Checking an already selected item leaves the list unchanged, so no duplicates
                // are added.
                if (!updated.Contains(item))
                    updated.Add(item);
            }
            else
            {
                updated.Remove(item);
            }
            SelectedItems = updated;
            OnSelectedItemChanged(SelectedItems);
        }

        private void OnSelectionChanged()
        {
            OnSelectedItemChanged(SelectedItems);
        }

        public async Task SelectAllItems()
        {
            // Items are reloaded first so the reported selection holds every item currently
            // displayed.
            RefreshDocumentItems(); 
            await OnSelectedItemChanged(InvoiceModel.DisplayedDocumentItems);


            // Re-render is dispatched through InvokeAsync so it runs on the renderer's context
            // even when this is called from outside the component.
            await InvokeAsync(StateHasChanged);
        }

        private bool IsSelected(RegisterInvoiceItem item)
        {
            if (item == null) return false;
            return SelectedItems.Contains(item);
        }
        
        /// <summary>
        /// Selected rows get extra CSS classes so their highlight follows this component's own
        /// selection list.
        /// </summary>
        private void OnRowRenderHandler(GridRowRenderEventArgs args)
        {
            var item = (RegisterInvoiceItem)args.Item;

            if (SelectedItems.Contains(item))
            {
                args.Class = "row-selected k-selected";
            }
        }
        

        public override void Dispose()
        {
            // Detaches both handlers from the current model so it holds no reference to a disposed
            // component.
            if (InvoiceModel != null)
            {
                InvoiceModel.OnDocumentItemChanged -= RegisterInvoiceViewModel_OnInvoiceItemsChanged;
                InvoiceModel.StateChangedAction -= RegisterInvoiceViewModel_InvoiceStateChangedAction;
            }
        }
    }
}
