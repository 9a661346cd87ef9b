/*
 * Provides the dialog body for editing a PosHardwareDisplaySettings model, building a Telerik grid
 * layout directly in code rather than in markup. BuildRenderTree hands BuildRows, BuildColumns and
 * BuildItems to the grid as render fragments. BuildItems places one labelled editor per grid row,
 * and each editor writes its changes straight into Model. The hosting dialog then reads the edited
 * model through GetComponentData and checks IsValid, which accepts any state.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Device.Common.Model;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Pages;

public partial class PosDisplayCommandsDialogContent : ComponentBase, IComponentDataValidator, IComponentDataProvider
{
    /// <summary>
    /// Each entry becomes one GridLayoutRow height, applied in array order.
    /// </summary>
    private static readonly string[] RowHeights = { "25px", "25px", "25px", "25px", "50" };
    /// <summary>
    /// Two equal columns; every item spans both, so they only set the overall width.
    /// </summary>
    private static readonly string[] ColumnWidths = { "150px", "150px" };

    [Parameter] 
    public PosHardwareDisplaySettings Model { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// Returns the same Model instance the editors mutate, so the caller sees every edit made so
    /// far.
    /// </summary>
    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult(Model);
    }
    /// <summary>
    /// Performs no checks and reports the content as valid in every state.
    /// </summary>
    public Task<bool> IsValid()
    {
        return Task.FromResult(true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The grid's rows, columns and items are passed as method-group render fragments rather
        // than child markup.
        builder.OpenComponent<TelerikGridLayout>(0);
        builder.AddComponentParameter(1, "RowSpacing", "10px");
        builder.AddComponentParameter(2, "ColumnSpacing", "10px");
        builder.AddAttribute(3, "GridLayoutRows", (RenderFragment)BuildRows);
        builder.AddAttribute(4, "GridLayoutColumns", (RenderFragment)BuildColumns);
        builder.AddAttribute(5, "GridLayoutItems", (RenderFragment)BuildItems);
        builder.CloseComponent();
    }

    private static void BuildRows(RenderTreeBuilder builder)
    {
        foreach (var height in RowHeights)
        {
            builder.OpenComponent<GridLayoutRow>(0);
            builder.AddComponentParameter(1, "Height", height);
            builder.CloseComponent();
        }
    }

    private static void BuildColumns(RenderTreeBuilder builder)
    {
        foreach (var width in ColumnWidths)
        {
            builder.OpenComponent<GridLayoutColumn>(0);
            builder.AddComponentParameter(1, "Width", width);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The row argument serves as both the grid row and the region key; row 4 gets a checkbox
    /// instead of a text box.
    /// </summary>
    private void BuildItems(RenderTreeBuilder builder)
    {
        AddItem(builder, 1, Loc.GetPosHardwarePOSDisplayCommandsInitialize(),
            TextBoxEditor(Model.InitializeCommand, value => Model.InitializeCommand = value, () => Model.InitializeCommand));
        AddItem(builder, 2, Loc.GetPosHardwarePOSDisplayCommandsEnableCursor(),
            TextBoxEditor(Model.EnableCursorCommand, value => Model.EnableCursorCommand = value, () => Model.EnableCursorCommand));
        AddItem(builder, 3, Loc.GetPosHardwarePOSDisplayCommandsDisableCursor(),
            TextBoxEditor(Model.DisableCursorCommand, value => Model.DisableCursorCommand = value, () => Model.DisableCursorCommand));
        AddItem(builder, 4, Loc.GetPosHardwarePOSDisplayCommandsCursor(), CursorEditor());
        AddItem(builder, 5, Loc.GetPosHardwarePOSDisplayCommandsSetTime(),
            TextBoxEditor(Model.SetTimeCommand, value => Model.SetTimeCommand = value, () => Model.SetTimeCommand));
        AddItem(builder, 6, Loc.GetPosHardwarePOSDisplayCommandsCodepage(),
            TextBoxEditor(Model.CodepageCommand, value => Model.CodepageCommand = value, () => Model.CodepageCommand));
        AddItem(builder, 7, Loc.GetPosHardwarePOSDisplayCommandsCharset(),
            TextBoxEditor(Model.CharSetCommand, value => Model.CharSetCommand = value, () => Model.CharSetCommand));
        AddItem(builder, 8, Loc.GetPosHardwarePOSDisplayCommandsClear(),
            TextBoxEditor(Model.ClearDisplayCommand, value => Model.ClearDisplayCommand = value, () => Model.ClearDisplayCommand));
    }

    /// <summary>
    /// Wraps each item in a region keyed by row, so the fixed inner sequence numbers 0–4 don't
    /// clash across the eight calls. For example, row 3 places the item at grid row 3, column 1,
    /// spanning 2 columns, with the label, a space and then the editor.
    /// </summary>
    private static void AddItem(RenderTreeBuilder builder, int row, string label, RenderFragment editor)
    {
        builder.OpenRegion(row);
        builder.OpenComponent<GridLayoutItem>(0);
        builder.AddComponentParameter(1, "Row", (int?)row);
        builder.AddComponentParameter(2, "Column", (int?)1);
        builder.AddComponentParameter(3, "ColumnSpan", (int?)2);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(0, label);
            content.AddMarkupContent(1, " ");
            content.AddContent(2, editor);
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Value is captured when BuildItems runs. Because the callback is created with this as
    /// receiver, each change also re-renders the component, which rebuilds the fragment with the
    /// new value. The expression lets the text box identify the bound model field.
    /// </summary>
    private RenderFragment TextBoxEditor(string? value, Action<string?> setValue, Expression<Func<string?>> valueExpression) => builder =>
    {
        builder.OpenComponent<TelerikTextBox>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string?>(this, setValue));
        builder.AddComponentParameter(3, "ValueExpression", valueExpression);
        builder.CloseComponent();
    };

    /// <summary>
    /// Unlike TextBoxEditor, this reads Model.Cursor when the fragment renders, not when it is
    /// created.
    /// </summary>
    private RenderFragment CursorEditor() => builder =>
    {
        builder.OpenComponent<TelerikCheckBox<bool>>(0);
        builder.AddComponentParameter(1, "Value", Model.Cursor);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.Cursor = value));
        builder.AddComponentParameter(3, "ValueExpression", (Expression<Func<bool>>)(() => Model.Cursor));
        builder.CloseComponent();
    };
}
