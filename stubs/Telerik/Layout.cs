// Stand-in for Telerik UI for Blazor layout components (not served): CSS grid / flex divs, tabs, cards,
// drawer, panel bar, list view, loader, stepper, wizard, form and PDF viewer in plain HTML.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components.Drawer
{
    /// <summary>
    /// Renders Telerik's layout, navigation and form components as plain HTML divs, lists, buttons
    /// and iframes with inline CSS. Containers such as the grid layout, tab strip, panel bar,
    /// stepper, wizard and PDF viewer pass themselves down as cascading values, so child parts can
    /// register with them or read them. Many parameters are accepted but never read, so these
    /// components do less than the Telerik ones. The drawer has no Mode parameter, so DrawerMode
    /// has no effect.
    /// </summary>
    public enum DrawerMode { Overlay, Push }
}

namespace Telerik.Blazor.Components
{
    /// <summary>A div with a class and child content: the shape of most layout pieces.</summary>
    public abstract class TelerikDivBase : TelerikComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected abstract string Css { get; }
        protected virtual string? Style => null;
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, Css, Style);
            b.AddContent(5, ChildContent);
            b.CloseElement();
        }
    }

    public class TelerikGridLayout : TelerikComponentBase
    {
        [Parameter] public RenderFragment? GridLayoutColumns { get; set; }
        [Parameter] public RenderFragment? GridLayoutRows { get; set; }
        [Parameter] public RenderFragment? GridLayoutItems { get; set; }
        [Parameter] public string? RowSpacing { get; set; }
        [Parameter] public string? ColumnSpacing { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        internal readonly List<string?> Columns = new(), Rows = new();
        private int _count;

        internal void Changed() { if (Columns.Count + Rows.Count != _count) InvokeAsync(StateHasChanged); }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            _count = Columns.Count + Rows.Count;
            var style = "display:grid;" + StyleOf("width", Width) + StyleOf("height", Height) + StyleOf("row-gap", RowSpacing) + StyleOf("column-gap", ColumnSpacing)
                        + (Columns.Count > 0 ? $"grid-template-columns:{string.Join(' ', Columns.Select(c => c ?? "1fr"))};" : "")
                        + (Rows.Count > 0 ? $"grid-template-rows:{string.Join(' ', Rows.Select(r => r ?? "auto"))};" : "");
            b.OpenElement(0, "div");
            Attrs(b, "k-grid-layout", style);
            b.OpenComponent<CascadingValue<TelerikGridLayout>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)(c =>
            {
                c.AddContent(0, GridLayoutColumns);
                c.AddContent(1, GridLayoutRows);
                c.AddContent(2, GridLayoutItems);
            }));
            b.CloseComponent();
            b.CloseElement();
        }
    }

    public class GridLayoutColumn : ComponentBase, IDisposable
    {
        [CascadingParameter] public TelerikGridLayout? Layout { get; set; }
        [Parameter] public string? Width { get; set; }
        protected override void OnInitialized() { Layout?.Columns.Add(Width); Layout?.Changed(); }
        public void Dispose() { Layout?.Columns.Remove(Width); }
    }

    public class GridLayoutRow : ComponentBase, IDisposable
    {
        [CascadingParameter] public TelerikGridLayout? Layout { get; set; }
        [Parameter] public string? Height { get; set; }
        protected override void OnInitialized() { Layout?.Rows.Add(Height); Layout?.Changed(); }
        public void Dispose() { Layout?.Rows.Remove(Height); }
    }

    public class GridLayoutItem : TelerikDivBase
    {
        [Parameter] public int? Row { get; set; }
        [Parameter] public int? Column { get; set; }
        [Parameter] public int? RowSpan { get; set; }
        [Parameter] public int? ColumnSpan { get; set; }
        protected override string Css => "k-grid-layout-item";
        protected override string? Style => (Row != null ? $"grid-row:{Row} / span {RowSpan ?? 1};" : "") + (Column != null ? $"grid-column:{Column} / span {ColumnSpan ?? 1};" : "");
    }

    public class TelerikStackLayout : TelerikDivBase
    {
        [Parameter] public StackLayoutOrientation Orientation { get; set; }
        [Parameter] public StackLayoutVerticalAlign VerticalAlign { get; set; }
        [Parameter] public StackLayoutHorizontalAlign HorizontalAlign { get; set; }
        [Parameter] public string? Spacing { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        protected override string Css => "k-stack-layout k-" + Orientation.ToString().ToLowerInvariant() + "-stack";
        protected override string? Style => $"display:flex;flex-direction:{(Orientation == StackLayoutOrientation.Vertical ? "column" : "row")};" + StyleOf("gap", Spacing) + StyleOf("width", Width) + StyleOf("height", Height);
    }

    public class SplitterResizeEventArgs
    {
        public int Index { get; set; }
        public string? Size { get; set; }
    }

    public class TelerikSplitter : TelerikComponentBase
    {
        [Parameter] public RenderFragment? SplitterPanes { get; set; }
        [Parameter] public SplitterOrientation Orientation { get; set; }
        [Parameter] public EventCallback<SplitterResizeEventArgs> OnResize { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }

        /// <summary>
        /// Panes are only laid out in a flex row or column. This stub draws no split bars, so panes
        /// cannot be dragged and OnResize is never raised, unlike Telerik, where users can resize
        /// panes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-splitter k-splitter-flex", $"display:flex;flex-direction:{(Orientation == SplitterOrientation.Horizontal ? "row" : "column")};" + StyleOf("width", Width) + StyleOf("height", Height));
            b.AddContent(5, SplitterPanes);
            b.CloseElement();
        }
    }

    public class SplitterPane : TelerikDivBase
    {
        [Parameter] public string? Size { get; set; }
        [Parameter] public EventCallback<string> SizeChanged { get; set; }
        [Parameter] public string? Min { get; set; }
        [Parameter] public string? Max { get; set; }
        [Parameter] public bool Collapsible { get; set; }
        [Parameter] public bool Collapsed { get; set; }
        [Parameter] public bool Resizable { get; set; } = true;
        protected override string Css => "k-pane";
        /// <summary>
        /// Collapsed, Collapsible, Resizable and Max are ignored in this stub, so a collapsed pane
        /// still shows, unlike Telerik, which hides it.
        /// </summary>
        protected override string? Style => (Size != null ? $"flex:0 0 {Size};" : "flex:1 1 auto;") + StyleOf("min-width", Min) + "overflow:auto;";
    }

    public class TelerikTabStrip : TelerikComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public int ActiveTabIndex { get; set; }
        [Parameter] public EventCallback<int> ActiveTabIndexChanged { get; set; }
        [Parameter] public bool PersistTabContent { get; set; }
        [Parameter] public bool Scrollable { get; set; }
        internal readonly List<TabStripTab> Tabs = new();

        internal void Add(TabStripTab tab) { Tabs.Add(tab); InvokeAsync(StateHasChanged); }
        internal void Remove(TabStripTab tab) { Tabs.Remove(tab); InvokeAsync(StateHasChanged); }

        private async Task Select(int index)
        {
            ActiveTabIndex = index;
            await ActiveTabIndexChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-tabstrip");
            b.OpenElement(5, "ul");
            b.AddAttribute(6, "class", "k-tabstrip-items k-reset");
            // Scrollable is ignored, so every tab header is rendered in one plain list, unlike
            // Telerik, which adds scroll buttons when that flag is set.
            for (var i = 0; i < Tabs.Count; i++)
            {
                var index = i;
                b.OpenElement(7, "li");
                b.AddAttribute(8, "class", "k-item" + (i == ActiveTabIndex ? " k-active" : ""));
                if (!Tabs[i].Disabled) b.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => Select(index)));
                b.AddContent(10, Tabs[i].Title);
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenComponent<CascadingValue<TelerikTabStrip>>(11);
            b.AddComponentParameter(12, "Value", this);
            b.AddComponentParameter(13, "IsFixed", true);
            b.AddComponentParameter(14, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }

    /// <summary>Shows its content only while it is the strip's active tab.</summary>
    public class TabStripTab : TelerikComponentBase, IDisposable
    {
        [CascadingParameter] public TelerikTabStrip? Strip { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void OnInitialized() => Strip?.Add(this);
        public void Dispose() => Strip?.Remove(this);
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // Inactive tabs render nothing even when the strip's PersistTabContent is set, unlike
            // Telerik, which keeps their content in the page when that flag is on.
            if (Strip == null || Strip.Tabs.IndexOf(this) != Strip.ActiveTabIndex) return;
            b.OpenElement(0, "div");
            Attrs(b, "k-content k-active");
            b.AddContent(5, ChildContent);
            b.CloseElement();
        }
    }

    public class TelerikCard : TelerikDivBase
    {
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public CardOrientation Orientation { get; set; }
        protected override string Css => "k-card";
        protected override string? Style => StyleOf("width", Width) + StyleOf("height", Height);
    }
    public class CardHeader : TelerikDivBase { protected override string Css => "k-card-header"; }
    public class CardBody : TelerikDivBase { protected override string Css => "k-card-body"; }
    public class CardFooter : TelerikDivBase { protected override string Css => "k-card-footer"; }
    public class CardTitle : TelerikDivBase { protected override string Css => "k-card-title"; }
    public class CardActions : TelerikDivBase
    {
        [Parameter] public CardActionsLayout Layout { get; set; }
        protected override string Css => "k-card-actions k-actions-" + Layout.ToString().ToLowerInvariant();
    }
    public class CardSeparator : TelerikComponentBase
    {
        [Parameter] public CardOrientation Orientation { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "hr");
            Attrs(b, "k-card-separator");
            b.CloseElement();
        }
    }

    public class TelerikDrawer<TItem> : TelerikComponentBase
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public bool Expanded { get; set; }
        [Parameter] public EventCallback<bool> ExpandedChanged { get; set; }
        [Parameter] public RenderFragment? DrawerContent { get; set; }
        [Parameter] public RenderFragment<IEnumerable<TItem>>? Template { get; set; }
        [Parameter] public RenderFragment<IEnumerable<TItem>>? DrawerTemplate { get; set; }

        public async Task ToggleAsync()
        {
            Expanded = !Expanded;
            await ExpandedChanged.InvokeAsync(Expanded);
            StateHasChanged();
        }

        public Task ExpandAsync() => Expanded ? Task.CompletedTask : ToggleAsync();
        public Task CollapseAsync() => Expanded ? ToggleAsync() : Task.CompletedTask;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-drawer-container", "position:relative;");
            if (Expanded)
            {
                WindowMarkup.Overlay(b, 5, 10000, EventCallback.Factory.Create(this, ToggleAsync));
                b.OpenElement(8, "div");
                b.AddAttribute(9, "class", "k-drawer telerik-blazor k-drawer-start");
                b.AddAttribute(10, "style", "position:fixed;top:0;bottom:0;left:0;z-index:10001;" + StyleOf("width", Width));
                b.OpenElement(11, "div");
                b.AddAttribute(12, "class", "k-drawer-wrapper");
                // Without a Template or DrawerTemplate the drawer panel is empty in this stub,
                // unlike Telerik, which renders the Data items as a list by default. The panel
                // always overlays the page, with no push mode.
                var template = Template ?? DrawerTemplate;
                if (template != null) b.AddContent(13, template(Data ?? Enumerable.Empty<TItem>()));
                b.CloseElement();
                b.CloseElement();
            }
            b.OpenElement(14, "div");
            b.AddAttribute(15, "class", "k-drawer-content");
            b.AddContent(16, DrawerContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class PanelBarItemRenderEventArgs
    {
        public object? Item { get; set; }
        public string? Class { get; set; }
    }

    public class TelerikPanelBar : TelerikComponentBase
    {
        [Parameter] public IEnumerable<object>? Data { get; set; }
        [Parameter] public IEnumerable<object>? ExpandedItems { get; set; }
        [Parameter] public EventCallback<IEnumerable<object>> ExpandedItemsChanged { get; set; }
        [Parameter] public Action<PanelBarItemRenderEventArgs>? OnItemRender { get; set; }
        [Parameter] public RenderFragment? PanelBarBindings { get; set; }
        internal readonly List<PanelBarBinding> Bindings = new();

        internal void Add(PanelBarBinding binding) { Bindings.Add(binding); InvokeAsync(StateHasChanged); }

        private async Task Toggle(object item)
        {
            var list = ExpandedItems?.ToList() ?? new List<object>();
            if (!list.Remove(item)) list.Add(item);
            ExpandedItems = list;
            await ExpandedItemsChanged.InvokeAsync(list);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ul");
            Attrs(b, "k-panelbar");
            b.OpenComponent<CascadingValue<TelerikPanelBar>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", PanelBarBindings);
            b.CloseComponent();
            Items(b, Data, 0);
            b.CloseElement();
        }

        private void Items(RenderTreeBuilder b, IEnumerable<object>? items, int level)
        {
            var binding = Bindings.FirstOrDefault(x => x.Level == level) ?? Bindings.FirstOrDefault(x => x.Level == null);
            foreach (var item in items ?? Enumerable.Empty<object>())
            {
                var args = new PanelBarItemRenderEventArgs { Item = item };
                OnItemRender?.Invoke(args);
                var children = (Conv.Field(item, binding?.ItemsField ?? "Items") as IEnumerable)?.Cast<object>().ToList();
                var expanded = ExpandedItems?.Contains(item) == true;
                b.OpenElement(10, "li");
                b.AddAttribute(11, "class", $"k-panelbar-item {(expanded ? "k-expanded" : "")} {args.Class}");
                b.OpenElement(12, "span");
                b.AddAttribute(13, "class", "k-link");
                b.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => Toggle(item)));
                // ItemTemplate and UrlField on the binding are ignored in this stub. Headers are
                // plain text or the HeaderTemplate and never become links, unlike Telerik, which
                // can navigate to an item's URL.
                if (binding?.HeaderTemplate != null) b.AddContent(15, binding.HeaderTemplate(item));
                else b.AddContent(16, Conv.Text(Conv.Field(item, binding?.TextField ?? "Text")));
                b.CloseElement();
                if (expanded && children?.Count > 0)
                {
                    b.OpenElement(17, "ul");
                    b.AddAttribute(18, "class", "k-panelbar-group");
                    Items(b, children, level + 1);
                    b.CloseElement();
                }
                b.CloseElement();
            }
        }
    }

    public class PanelBarBinding : ComponentBase
    {
        [CascadingParameter] public TelerikPanelBar? PanelBar { get; set; }
        [Parameter] public int? Level { get; set; }
        [Parameter] public string? TextField { get; set; }
        [Parameter] public string? ItemsField { get; set; }
        [Parameter] public string? UrlField { get; set; }
        [Parameter] public RenderFragment<object>? HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<object>? ItemTemplate { get; set; }
        protected override void OnInitialized() => PanelBar?.Add(this);
    }

    public class TelerikListView<TItem> : TelerikComponentBase
    {
        [Parameter] public IEnumerable<TItem>? Data { get; set; }
        [Parameter] public RenderFragment<TItem>? Template { get; set; }
        [Parameter] public RenderFragment? HeaderTemplate { get; set; }
        [Parameter] public RenderFragment? FooterTemplate { get; set; }
        [Parameter] public bool Pageable { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        private int _page = 1;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var all = Data?.ToList() ?? new List<TItem>();
            var pages = Math.Max(1, (all.Count + PageSize - 1) / PageSize);
            b.OpenElement(0, "div");
            Attrs(b, "k-listview", StyleOf("width", Width) + StyleOf("height", Height) + "overflow:auto;");
            b.AddContent(5, HeaderTemplate);
            foreach (var item in Pageable ? all.Skip((_page - 1) * PageSize).Take(PageSize) : all)
                if (Template != null) b.AddContent(6, Template(item));
            b.AddContent(7, FooterTemplate);
            if (Pageable && pages > 1)
                for (var p = 1; p <= pages; p++)
                {
                    var page = p;
                    b.OpenElement(8, "button");
                    b.AddAttribute(9, "class", "k-button" + (p == _page ? " k-selected" : ""));
                    b.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => _page = page));
                    b.AddContent(11, p);
                    b.CloseElement();
                }
            b.CloseElement();
        }
    }

    public enum LoaderType { Pulsing, InfiniteSpinner, ConvergingSpinner }

    public class TelerikLoader : TelerikComponentBase
    {
        [Parameter] public LoaderType Type { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public string? ThemeColor { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            Attrs(b, $"k-loader k-loader-{Type.ToString().ToLowerInvariant()} k-loader-{Size ?? "md"}");
            b.AddAttribute(5, "role", "status");
            b.AddContent(6, "…");
            b.CloseElement();
        }
    }

    public class TelerikLoaderContainer : TelerikComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string? Text { get; set; }
        [Parameter] public LoaderType LoaderType { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public string? OverlayThemeColor { get; set; }
        [Parameter] public RenderFragment? Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            Attrs(b, "k-loader-container k-loader-container-" + (OverlayThemeColor ?? "dark"));
            if (Template != null) b.AddContent(5, Template);
            else
            {
                b.OpenComponent<TelerikLoader>(6);
                b.AddComponentParameter(7, "Type", LoaderType);
                b.AddComponentParameter(8, "Size", Size);
                b.CloseComponent();
                b.AddContent(9, Text);
            }
            b.CloseElement();
        }
    }

    public class TelerikStepper : TelerikComponentBase
    {
        [Parameter] public RenderFragment? StepperSteps { get; set; }
        [Parameter] public int Value { get; set; }
        [Parameter] public EventCallback<int> ValueChanged { get; set; }
        [Parameter] public StepperStepType StepType { get; set; }

        /// <summary>
        /// Value, ValueChanged and StepType are never used, so no step is marked as current and
        /// steps cannot be clicked. This differs from Telerik, where the current step is
        /// highlighted and clicking a step changes Value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ol");
            Attrs(b, "k-stepper", "display:flex;list-style:none;");
            b.OpenComponent<CascadingValue<TelerikStepper>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", StepperSteps);
            b.CloseComponent();
            b.CloseElement();
        }
    }

    public class StepperStep : TelerikComponentBase
    {
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public object? Icon { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "li");
            Attrs(b, "k-step" + (Disabled ? " k-disabled" : ""));
            b.AddContent(5, Label ?? Text);
            b.CloseElement();
        }
    }

    /// <summary>Steps register with the wizard; only the one at Value is shown, with back / next buttons.</summary>
    public class TelerikWizard : TelerikComponentBase
    {
        [Parameter] public RenderFragment? WizardSteps { get; set; }
        [Parameter] public int Value { get; set; }
        [Parameter] public EventCallback<int> ValueChanged { get; set; }
        [Parameter] public bool ShowPager { get; set; } = true;
        [Parameter] public EventCallback OnFinish { get; set; }
        [Parameter] public RenderFragment<int>? WizardButtons { get; set; }
        internal readonly List<WizardStep> Steps = new();

        internal void Add(WizardStep step) { Steps.Add(step); InvokeAsync(StateHasChanged); }

        private async Task Go(int index)
        {
            Value = index;
            await ValueChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-wizard");
            b.OpenComponent<CascadingValue<TelerikWizard>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", WizardSteps);
            b.CloseComponent();
            if (WizardButtons != null) b.AddContent(19, WizardButtons(Value));
            else if (ShowPager)
            {
                b.OpenElement(9, "div");
                b.AddAttribute(10, "class", "k-wizard-buttons");
                if (Value > 0)
                {
                    b.OpenElement(11, "button");
                    b.AddAttribute(12, "class", "k-button");
                    b.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, () => Go(Value - 1)));
                    b.AddContent(14, "‹");
                    b.CloseElement();
                }
                b.OpenElement(15, "button");
                b.AddAttribute(16, "class", "k-button k-button-solid-primary");
                b.AddAttribute(17, "onclick", EventCallback.Factory.Create(this, () => Value < Steps.Count - 1 ? Go(Value + 1) : OnFinish.InvokeAsync()));
                b.AddContent(18, Value < Steps.Count - 1 ? "›" : "✓");
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class WizardStep : TelerikComponentBase
    {
        [CascadingParameter] public TelerikWizard? Wizard { get; set; }
        [Parameter] public string? Label { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public RenderFragment? Content { get; set; }
        protected override void OnInitialized() => Wizard?.Add(this);
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Wizard == null || Wizard.Steps.IndexOf(this) != Wizard.Value) return;
            b.OpenElement(0, "div");
            Attrs(b, "k-wizard-step");
            b.AddContent(5, Content);
            b.CloseElement();
        }
    }

    /// <summary>EditForm with data-annotation validation, the given items and buttons.</summary>
    public class TelerikForm : TelerikComponentBase
    {
        [Parameter] public object? Model { get; set; }
        [Parameter] public EditContext? EditContext { get; set; }
        [Parameter] public EventCallback<EditContext> OnValidSubmit { get; set; }
        [Parameter] public EventCallback<EditContext> OnInvalidSubmit { get; set; }
        [Parameter] public EventCallback<EditContext> OnSubmit { get; set; }
        [Parameter] public RenderFragment? FormValidation { get; set; }
        [Parameter] public RenderFragment? FormItems { get; set; }
        [Parameter] public RenderFragment? FormButtons { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// No editors are generated from Model here. Without FormItems or ChildContent the form
        /// shows no fields, and without FormButtons it shows no submit button. Telerik creates
        /// editors for the model's properties and a default submit button.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<EditForm>(0);
            if (EditContext != null) b.AddComponentParameter(1, "EditContext", EditContext); else b.AddComponentParameter(2, "Model", Model);
            if (OnSubmit.HasDelegate) b.AddComponentParameter(3, "OnSubmit", OnSubmit);
            else
            {
                b.AddComponentParameter(4, "OnValidSubmit", OnValidSubmit);
                b.AddComponentParameter(5, "OnInvalidSubmit", OnInvalidSubmit);
            }
            b.AddComponentParameter(6, "class", "k-form " + Class);
            b.AddComponentParameter(7, "ChildContent", (RenderFragment<EditContext>)(ctx => c =>
            {
                c.AddContent(0, FormValidation);
                c.AddContent(1, FormItems);
                c.AddContent(2, ChildContent);
                c.OpenElement(3, "div");
                c.AddAttribute(4, "class", "k-form-buttons");
                c.AddContent(5, FormButtons);
                c.CloseElement();
            }));
            b.CloseComponent();
        }
    }

    public class FormItem : TelerikComponentBase
    {
        [Parameter] public string? Field { get; set; }
        [Parameter] public string? LabelText { get; set; }
        [Parameter] public RenderFragment? Template { get; set; }
        /// <summary>
        /// Field and LabelText are ignored and only Template is rendered, so a FormItem without a
        /// template is an empty div. Telerik builds a label and an editor for the field instead.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-form-field");
            b.AddContent(5, Template);
            b.CloseElement();
        }
    }

    public class PdfViewerDownloadEventArgs
    {
        public string? FileName { get; set; }
        public bool IsCancelled { get; set; }
        public byte[]? Stream { get; set; }
    }

    /// <summary>Shows the PDF in the browser's own viewer (a data: URL in an iframe); its zoom and pages are the browser's.</summary>
    public class TelerikPdfViewer : TelerikComponentBase
    {
        [Parameter] public byte[]? Data { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        /// <summary>
        /// Zoom is never read in this stub, unlike Telerik, where it sets the document's zoom
        /// level.
        /// </summary>
        [Parameter] public decimal Zoom { get; set; } = 1.25m;
        [Parameter] public EventCallback<PdfViewerDownloadEventArgs> OnDownload { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private bool _offerFile;

        private string Url => "data:application/pdf;base64," + Convert.ToBase64String(Data ?? Array.Empty<byte>());

        /// <summary>Raises OnDownload; unless the handler cancels, the file is offered as a link.</summary>
        internal async Task Download()
        {
            var args = new PdfViewerDownloadEventArgs { FileName = "Document.pdf", Stream = Data };
            await OnDownload.InvokeAsync(args);
            _offerFile = !args.IsCancelled;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            Attrs(b, "k-pdf-viewer", StyleOf("width", Width) + StyleOf("height", Height) + "display:flex;flex-direction:column;");
            b.OpenComponent<CascadingValue<TelerikPdfViewer>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", ChildContent);
            b.CloseComponent();
            if (_offerFile && Data != null)
            {
                b.OpenElement(9, "a");
                b.AddAttribute(10, "href", Url);
                b.AddAttribute(11, "download", "Document.pdf");
                b.AddContent(12, "Document.pdf");
                b.CloseElement();
            }
            if (Data != null)
            {
                b.OpenElement(13, "iframe");
                b.AddAttribute(14, "src", Url);
                b.AddAttribute(15, "style", "flex:1;border:0;width:100%;min-height:400px;");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class PdfViewerToolBar : TelerikDivBase { protected override string Css => "k-toolbar"; }
    public class PdfViewerToolBarCustomTool : TelerikDivBase { protected override string Css => "k-toolbar-item"; }
    /// <summary>
    /// The zoom and pager tools render nothing in this stub, unlike Telerik's PDF toolbar, where
    /// they give zoom and page navigation controls.
    /// </summary>
    public class PdfViewerToolBarZoomTool : ComponentBase { }
    public class PdfViewerToolBarPagerTool : ComponentBase { }
    public class PdfViewerToolBarDownloadTool : ComponentBase
    {
        [CascadingParameter] public TelerikPdfViewer? Viewer { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "k-button k-button-flat");
            b.AddAttribute(3, "title", "Download");
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => Viewer?.Download() ?? Task.CompletedTask));
            b.AddContent(5, "⤓");
            b.CloseElement();
        }
    }
}
