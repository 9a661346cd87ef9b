/*
 * A context menu that renders child content or view-model items and positions itself beside an
 * anchor element through a JavaScript module. After each render while Visible, the module is
 * imported once, kept in Module, and then asked to place MenuElement against AnchorElement using
 * Offset. An item click goes to the item's own callback first and then to OnItemClicked.
 * DisposeAsync releases the module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.UI.Model;

namespace miteRen.Common.UI.Shared.Components.ContextMenu
{
    public partial class SContextMenu : ComponentBase, IAsyncDisposable
    {
        [Parameter]
        public bool Visible { get; set; }

        [Parameter]
        public bool IsClosing { get; set; }

        [Parameter]
        public ElementReference AnchorElement { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public SContextMenuViewModel? ViewModel { get; set; }

        [Parameter]
        public EventCallback<SContextMenuItemViewModel> OnItemClicked { get; set; }

        [Parameter]
        public int Offset { get; set; } = 6;

        [Parameter]
        public string? Class { get; set; }

        [Parameter]
        public bool Bold { get; set; }

        private ElementReference MenuElement { get; set; }
        private IJSObjectReference? Module { get; set; }
        /// <summary>
        /// This is true when child content is given or the view model holds at least one item. A
        /// null ViewModel makes the comparison false.
        /// </summary>
        private bool HasMenuContent => ChildContent is not null || ViewModel?.Items.Count > 0;
        /// <summary>
        /// JoinClasses drops the null entries, so only the flags that are set and the classes that
        /// are given appear.
        /// </summary>
        private string MenuClass => JoinClasses("s-context-menu", IsClosing ? "s-context-menu-closing" : null, Bold ? "s-context-menu-bold" : null, ViewModel?.Class, Class);

        [Inject] private IJSRuntime JS { get; set; } = default!;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Nothing is imported or positioned while the menu is hidden. While it is visible,
            // positioning runs after every render, not just the first.
            if (!Visible)
            {
                return;
            }

            // The ??= keeps a single module import for the component's whole lifetime.
            Module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/miteRen.Common.UI/js/contextMenuInterop.js");
            await Module.InvokeVoidAsync("positionContextMenu", AnchorElement, MenuElement, Offset);
        }

        public async ValueTask DisposeAsync()
        {
            if (Module is not null)
            {
                await Module.DisposeAsync();
            }
        }

        private async Task OnMenuItemClicked(SContextMenuItemViewModel item)
        {
            // A disabled item raises neither its own callback nor OnItemClicked.
            if (!item.Enabled)
            {
                return;
            }

            if (item.OnClick.HasDelegate)
            {
                await item.OnClick.InvokeAsync(item);
            }

            await OnItemClicked.InvokeAsync(item);
        }

        private static string GetItemClass(SContextMenuItemViewModel item)
        {
            // IsDanger overrides Type and yields s-context-menu-item-danger. Otherwise the Type
            // enum name is lowercased into the class.
            var type = item.IsDanger ? SContextMenuItemType.Danger : item.Type;
            var typeClass = $"s-context-menu-item-{type.ToString().ToLowerInvariant()}";
            return JoinClasses("s-context-menu-item", typeClass, item.Class);
        }

        private static string JoinClasses(params string?[] classes)
        {
            // Null, empty and whitespace entries are skipped, so no double spaces appear. For
            // example, ("s-context-menu", null, "x") gives "s-context-menu x".
            return string.Join(" ", classes.Where(item => !string.IsNullOrWhiteSpace(item)));
        }
    }
}
