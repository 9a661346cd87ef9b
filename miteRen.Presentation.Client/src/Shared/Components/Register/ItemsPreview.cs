/*
 * Abstract Blazor base for a grid preview of a register document's items, generic over the
 * document head, item and header view model types. During initialization it asks the subclass once
 * whether compound items exist and keeps the answer in HasCompoundItems. The grid allows selection
 * only when AllowItemSelection is set. Each selection change replaces SelectedItems and reports it
 * to the parent together with the current item count. Refresh hands reloading to the subclass,
 * which also owns disposal.
 */
using System.Collections.ObjectModel;
using miteRen.Common.Utils;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using MediatR;
using System;
using miteRen.Common.Enumerations;
using System.Threading.Tasks;
using System.Linq;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using System.Collections.Generic;
using miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public abstract class ItemsPreview<T, TItem, H> : ComponentBase, IDisposable
        where T : DocumentHeadDto
        where TItem : DocumentItemDto
        where H : RegisterHeaderViewModel<T>
    {
        #region fields


        [Parameter]
        public string LeftRightBorderWidth { get; set; } = "5px";

        /// <summary>
        /// These are RegisterInvoiceItem rather than TItem, and their count is what the parent
        /// receives as ItemCount, not the size of the selection.
        /// </summary>
        protected ObservableCollection<RegisterInvoiceItem> Items { get; set; } =
            new();

        protected List<TItem> SelectedItems { get; set; } = new();

        #endregion

        #region Properties

        [Parameter]
        public bool AllowItemSelection { get; set; }

        [Parameter]
        public EventCallback<(List<TItem> SelectedItems, int ItemCount)> SelectedItemsChanged { get; set; }

        [Parameter]
        public EventCallback OnCompoundSelected { get; set; }

        protected bool HasCompoundItems { get; set; }

        protected bool SupressSelectedItems { get; set; }

        #endregion

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Awaited once per component instance; Refresh does not recompute it.
            HasCompoundItems = await HasRegisterCompoundItems();
        }

        protected Task OnSelectedItemChanged(IEnumerable<TItem> selected)
        {
            // Copying into a new list keeps the stored selection apart from the grid's enumerable.
            // For example, 2 selected rows out of 5 items reach the parent as (a list of 2, 5).
            SelectedItems = selected.ToList();
            return SelectedItemsChanged.InvokeAsync((SelectedItems, Items.Count));
        }

        protected GridSelectionMode GetSelectionMode()
        {
            // Multiple selection only when the parent allows it; otherwise the grid offers no row
            // selection.
            if (AllowItemSelection) return GridSelectionMode.Multiple;
            return GridSelectionMode.None;
        }

        public void Refresh()
        {
            RefreshDocumentItems();
        }

        protected abstract void RefreshDocumentItems();

        protected abstract Task<bool> HasRegisterCompoundItems();

        public abstract void Dispose();
    }
}
