/*
 * Renders an edit form for a group tile as a single 300px-wide Telerik grid layout with four rows
 * that alternate a caption and an editor. A text box is bound to ViewModel.Text and a color picker
 * to ViewModel.TileHeaderHtmlColor, so edits are written straight onto the view model object. The
 * text box reference is captured while rendering and then focused after rendering.
 * GetComponentData returns that same view model, carrying whatever the user has edited.
 */
using System.Linq.Expressions;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.Models.Tiles;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public class GroupTilesEditDialog : ComponentBase, IComponentDataProvider
{
    /// <summary>
    /// Defaults to an empty item, so the editors have an object to bind when the parent passes no
    /// value.
    /// </summary>
    [Parameter]
    public GroupTileItem? ViewModel { get; set; } = new();

    /// <summary>
    /// Assigned by the reference capture inside BuildRenderTree, so it stays null until the first
    /// render has built the text box.
    /// </summary>
    public TelerikTextBox? FocusedTextBox { get; set; }

    [Inject]
    private CommonLocalizer Loc { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Because the reference persists, focus is requested after every render, not only the
        // first.
        if (FocusedTextBox != null)
        {
            await Task.Delay(100);
            await FocusedTextBox.FocusAsync();
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
    }

    public async Task<object> GetComponentData()
    {
        // Returns the same reference the editors write to, not a snapshot of it.
        return await Task.FromResult(ViewModel);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Inserted as markup between sibling rows and between sibling items.
        const string Whitespace = "\r\n        ";

        builder.OpenComponent<TelerikGridLayout>(0);

        // Sequence numbers must stay fixed per call site, and each helper uses two of them
        // (sequence and sequence + 1). For example, AddRow(rows, 5, ...) takes 5 and 6, so the
        // next markup uses 7.
        builder.AddAttribute(1, "GridLayoutColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridLayoutColumn>(2);
            columns.AddComponentParameter(3, "Width", "300px");
            columns.CloseComponent();
        }));

        builder.AddAttribute(4, "GridLayoutRows", (RenderFragment)(rows =>
        {
            AddRow(rows, 5, "20px");
            rows.AddMarkupContent(7, Whitespace);
            AddRow(rows, 8, "40px");
            rows.AddMarkupContent(10, Whitespace);
            AddRow(rows, 11, "20px");
            rows.AddMarkupContent(13, Whitespace);
            AddRow(rows, 14, "40px");
        }));

        builder.AddAttribute(16, "GridLayoutItems", (RenderFragment)(items =>
        {
            AddItem(items, 17, content => content.AddContent(19, Loc.GetCommonTextText()));
            items.AddMarkupContent(20, Whitespace);

            AddItem(items, 21, content =>
            {
                content.OpenComponent<TelerikTextBox>(23);
                content.AddComponentParameter(24, "Title", Loc.GetCommonTextText());
                content.AddComponentParameter(25, "Value", ViewModel.Text);
                // Value, ValueChanged and ValueExpression together form a two-way binding: the
                // callback stores each new value on ViewModel, and the expression identifies the
                // bound property.
                content.AddComponentParameter(26, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => ViewModel.Text = value));
                content.AddComponentParameter(27, "ValueExpression",
                    (Expression<Func<string>>)(() => ViewModel.Text));
                content.AddComponentReferenceCapture(28, reference => FocusedTextBox = (TelerikTextBox)reference);
                content.CloseComponent();
            });
            items.AddMarkupContent(29, Whitespace);

            AddItem(items, 30, content => content.AddContent(32, Loc.GetCommonTextColor()));
            items.AddMarkupContent(33, Whitespace);

            AddItem(items, 34, content =>
            {
                content.OpenComponent<TelerikColorPicker>(36);
                content.AddComponentParameter(37, "Title", Loc.GetCommonTextColor());
                content.AddComponentParameter(38, "Value", ViewModel.TileHeaderHtmlColor);
                content.AddComponentParameter(39, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => ViewModel.TileHeaderHtmlColor = value));
                content.AddComponentParameter(40, "ValueExpression",
                    (Expression<Func<string>>)(() => ViewModel.TileHeaderHtmlColor));
                content.CloseComponent();
            });
        }));

        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence for the row and sequence + 1 for its Height.
    /// </summary>
    private static void AddRow(RenderTreeBuilder builder, int sequence, string height)
    {
        builder.OpenComponent<GridLayoutRow>(sequence);
        builder.AddComponentParameter(sequence + 1, "Height", height);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence for the item and sequence + 1 for its ChildContent fragment.
    /// </summary>
    private static void AddItem(RenderTreeBuilder builder, int sequence, RenderFragment childContent)
    {
        builder.OpenComponent<GridLayoutItem>(sequence);
        builder.AddAttribute(sequence + 1, "ChildContent", childContent);
        builder.CloseComponent();
    }
}
