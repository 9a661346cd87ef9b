/*
 * Renders a collection as a grid of tiles by cutting Items into rows of Columns items, optionally
 * showing the first row outside the virtualized list. Rows are built lazily: parameter changes,
 * Rebind and collection events only mark them dirty, and the FirstRow and VirtualizedRows getters
 * call EnsureRows to rebuild when needed. An observable Items collection is subscribed to, then
 * unsubscribed on swap and in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Layout.Tiles
{
    public partial class STiles<TItem> : ComponentBase, IDisposable
    {
        [Inject] IJSRuntime JS { get; set; }

        [Parameter]
        public ICollection<TItem> Items { get; set; }

        [Parameter]
        public RenderFragment<TItem> ItemTemplate { get; set; }

        [Parameter]
        public RenderFragment Placeholder { get; set; }

        /// <summary>
        /// Compared with Equals in EnsureRows, so passing an unequal token forces a rebuild even
        /// when Items is the same instance.
        /// </summary>
        [Parameter]
        public object? VersionToken { get; set; }

        [Parameter]
        public int Columns { get; set; } = 5;

        [Parameter]
        public float ItemSize { get; set; } = 176;

        [Parameter]
        public int OverscanCount { get; set; } = 5;

        [Parameter]
        public int MaxItemCount { get; set; } = 100;

        [Parameter]
        public bool RenderFirstRowEagerly { get; set; } = true;

        /// <summary>
        /// Pixels between the tiles of a row, and below each row.
        /// </summary>
        [Parameter]
        public int ColumnSpacing { get; set; }

        [Parameter]
        public int RowSpacing { get; set; }

        private string RowStyle => $"column-gap: {ColumnSpacing}px; margin-bottom: {RowSpacing}px";
        private bool _rowsDirty = true;
        private List<List<TItem>> _rows = new();
        private List<List<TItem>> _virtualizedRows = new();

        private ElementReference _container;
        private ElementReference _indicator;

        private string TileRowHeight => ItemSize.ToString(CultureInfo.InvariantCulture) + "px";

        /// <summary>
        /// Each virtualized row is measured as the tile height plus 16px and the row spacing, e.g.
        /// 176 with no spacing gives a RowSize of 192.
        /// </summary>
        private float RowSize => ItemSize + 16f + RowSpacing;

        /// <summary>
        /// Null when eager rendering is off or there are no rows; otherwise it is the same list
        /// object as _rows[0].
        /// </summary>
        private List<TItem> FirstRow
        {
            get
            {
                EnsureRows();
                if (!RenderFirstRowEagerly || _rows.Count <= 0)
                    return null;
                return _rows[0];
            }
        }

        private List<List<TItem>> VirtualizedRows
        {
            get
            {
                EnsureRows();
                return _virtualizedRows;
            }
        }

        protected override void OnParametersSet()
        {
            var items = Items;

            // This is a reference check, so a collection mutated in place is only noticed through
            // CollectionChanged or Rebind.
            if (!ReferenceEquals(_cachedItems, items))
            {
                if (_observableItems is not null)
                {
                    _observableItems.CollectionChanged -= OnItemsChanged;
                }

                _cachedItems = items;
                _observableItems = items as INotifyCollectionChanged;

                if (_observableItems is not null)
                {
                    _observableItems.CollectionChanged += OnItemsChanged;
                }

                _rowsDirty = true;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await JS.InvokeVoidAsync("tilesIndicator.init", _container, _indicator);
        }

        /// <summary>
        /// Forces a rebuild on the next getter access and requests a render, for data changes the
        /// checks in EnsureRows cannot see.
        /// </summary>
        public void Rebind()
        {
            _rowsDirty = true;
            StateHasChanged();
        }

        ICollection<TItem> _cachedItems;
        INotifyCollectionChanged _observableItems;
        int _cachedColumns;
        object? _cachedVersionToken;
        bool _cachedRenderFirstRowEagerly;

        /// <summary>
        /// Uses integer division of the index by Columns; for example, 12 items with Columns 5 give
        /// rows of 5, 5 and 2. Null Items or non-positive Columns yield no rows.
        /// </summary>
        private List<List<TItem>> BuildRows()
        {
            if (Items is null || Columns <= 0)
                return new List<List<TItem>>();

            return Items
                .Select((item, index) => new { item, index })
                .GroupBy(x => x.index / Columns)
                .Select(g => g.Select(x => x.item).ToList())
                .ToList();
        }

        private void EnsureRows()
        {
            // The rebuild is skipped only when nothing is flagged dirty and all three row-shaping
            // parameters still match their cached values.
            if (!_rowsDirty &&
                _cachedColumns == Columns &&
                Equals(_cachedVersionToken, VersionToken) &&
                _cachedRenderFirstRowEagerly == RenderFirstRowEagerly)
                return;

            _cachedColumns = Columns;
            _cachedVersionToken = VersionToken;
            _cachedRenderFirstRowEagerly = RenderFirstRowEagerly;
            _rows = BuildRows();
            // With eager rendering, the virtualized rows are a copy without row 0, so 12 items in
            // 5 columns leave 2 rows. Otherwise this is the same list as _rows.
            _virtualizedRows = RenderFirstRowEagerly && _rows.Count > 0
                ? _rows.Skip(1).ToList()
                : _rows;
            _rowsDirty = false;
        }

        /// <summary>
        /// This only flags the rows without requesting a render, so the rebuild waits for the next
        /// getter access.
        /// </summary>
        private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _rowsDirty = true;
        }

        public void Dispose()
        {
            if (_observableItems is not null)
            {
                _observableItems.CollectionChanged -= OnItemsChanged;
            }
        }
    }
}
