/*
 * Renders a key text box, a display text box and a search icon that together pick one TDto from a
 * code table. Typing a key runs ICodeTableSearchService.SearchCodeTable on EntityKeyField. When
 * SearchByDisplay is on, typing display text runs SearchCodeTableContains on DisplayField and
 * opens a picker dialog if several rows match. The icon opens the dialog with no list. Every path
 * ends in SetValue, which reads KeyField and DisplayField from the chosen DTO by reflection to
 * refresh both boxes. The typing and dialog paths then raise ValueChanged, while SetValue and
 * SetValueByKey set the value from code.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Services;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Presentation.Client.Services.Dialog;

namespace miteRen.Presentation.Client.Shared.Components.CodeTableSearch;

public class SCodeTableSearch<TEntity, TDto> : ComponentBase where TEntity : class where TDto : class
{
    /// <summary>
    /// Emitted as raw markup after the component's div on every render; the search icon is
    /// absolutely positioned over the text boxes.
    /// </summary>
    private const string ComponentStyle = @"<style>
    .k-codetable-input-suffix {
        z-index: 1;
        position: absolute;
        right: 20px; 
        padding: 4px;
        vertical-align: middle;
    }

    .k-codetable-input-suffix:hover {
        background-color: #ececec;
    }

    .k-toolbar .k-input, .k-toolbar .k-picker {
        width: inherit;
        background-color: transparent;
    }

    .k-input-md .k-input-inner, .k-picker-md .k-input-inner {
        padding-block: 4px;
        padding-inline: 4px;
    }

    .codetable-searchbox {
        width: 50%;
        float: left;
    }

    .codetable-display {
        width: 50%;
        float: right;
    }

</style>";

    [Parameter] public TDto? Value { get; set; }
    [Parameter] public EventCallback<TDto?> ValueChanged { get; set; }
    [Parameter] public bool SearchByDisplay { get; set; } = false;
    [Parameter] public bool ReadOnly { get; set; } = false;

    private string? KeyValue { get; set; }
    private string? KeyValueString
    {
        // A null KeyValue is shown as empty text in the key box.
        get { return KeyValue?.ToString() ?? string.Empty; }
    }
    private string? DisplayValue { get; set; }

    [Inject] IPosDialogService DialogService { get; set; } = default!;
    [Inject] ICodeTableSearchService CodeTableSearchService { get; set; } = default!;
    [Inject] CommonLocalizer Loc { get; set; } = default!;

    [Parameter] public string PlaceHolder { get; set; } = string.Empty;

    [Parameter] public string KeyField { get; set; } = string.Empty;
    [Parameter] public string EntityKeyField { get; set; } = string.Empty;

    [Parameter] public string DisplayField { get; set; } = string.Empty;

    /// <summary>
    /// Splits the width between the boxes, e.g. 30 gives the key box "30%" and the display box
    /// "70%".
    /// </summary>
    [Parameter] public int WidthRatio { get; set; } = 50;//50% of the width will be the search input, 50% will be the display label

    [Parameter] public string KeyText { get; set; } = string.Empty; //if empty -> localized key placeholder
    [Parameter] public string ValueText { get; set; } = string.Empty; //if empty -> localized value placeholder

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers must stay fixed per source position so the renderer can diff
        // consecutive renders.
        builder.OpenElement(0, "div");

        builder.OpenComponent<STextBox>(1);
        builder.AddComponentParameter(2, "PlaceHolder", !string.IsNullOrEmpty(KeyText) ? KeyText : Loc.GetCodeTableSearchKey());
        builder.AddComponentParameter(3, "Value", KeyValueString);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, OnKeyChanged));
        builder.AddComponentParameter(5, "Class", "codetable-searchbox");
        // The key box uses a debounce of 250 and the display box one of 1000.
        builder.AddComponentParameter(6, "DebounceDelay", 250);
        builder.AddComponentParameter(7, "Width", $"{WidthRatio}%");
        builder.AddComponentParameter(8, "ReadOnly", ReadOnly);
        builder.CloseComponent();

        builder.OpenComponent<STextBox>(10);
        builder.AddComponentParameter(11, "PlaceHolder", !string.IsNullOrEmpty(ValueText) ? ValueText : Loc.GetCodeTableSearchValue());
        builder.AddComponentParameter(12, "Value", DisplayValue);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, OnDisplayValueChanged));
        builder.AddComponentParameter(14, "Class", "codetable-display");
        builder.AddComponentParameter(15, "DebounceDelay", 1000);
        // The display box is editable only when SearchByDisplay is true and ReadOnly is false.
        builder.AddComponentParameter(16, "ReadOnly", !SearchByDisplay || ReadOnly);
        builder.AddComponentParameter(17, "Width", $"{100 - WidthRatio}%");
        builder.CloseComponent();

        // No icon is rendered when read-only, and SearchCodeTable checks ReadOnly again before
        // opening the dialog.
        if (!ReadOnly)
        {
            builder.OpenElement(18, "span");
            builder.AddAttribute(19, "class", "k-codetable-input-suffix");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchCodeTable));
            builder.AddMarkupContent(21, "<img src=\"_content/miteRen.Common.UI/ico/raldarex-img-search.svg\">");
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.AddMarkupContent(23, ComponentStyle);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Only the display text is filled from an initial Value; KeyValue stays null, so the key
        // box starts empty until SetValue or a search sets it. If DisplayField names no public
        // property of TDto, the display text is empty.
        if (Value != null)
        {
            var prop = typeof(TDto).GetProperty(DisplayField);
            DisplayValue = prop?.GetValue(Value)?.ToString() ?? string.Empty;

        }
    }

    /// <summary>
    /// Sets the value of the TDto
    /// </summary>
    /// <remarks>
    /// The set method never makes calls to the code table search service, instead this should be used to directly set TDtos
    /// </remarks>
    /// <param name="val"></param>
    public void SetValue(TDto? val)
    {
        // Raises no ValueChanged and requests no re-render; event paths get a re-render from their
        // EventCallback, and SetValueByKey requests one itself.
        Value = val;

        var keyProp = typeof(TDto).GetProperty(KeyField);
        var displayProp = typeof(TDto).GetProperty(DisplayField);

        KeyValue = Value == null ? null : keyProp?.GetValue(Value)?.ToString();
        DisplayValue = Value == null ? null : displayProp?.GetValue(Value)?.ToString();
    }

    /// <summary>
    /// Sets the value of the TDto by searching for the entity
    /// </summary>
    /// <param name="key"></param>
    public async Task SetValueByKey(string key)
    {
        // The typed key is kept even when the search finds nothing or several matches, and in
        // those cases Value is left unchanged. ValueChanged is not raised. Without an EntityKeyField
        // the key is searched on KeyField, which then names the entity property as well.
        KeyValue = key;
        var foundDtos = new List<TDto>();
        await foreach (var dto in CodeTableSearchService.SearchCodeTable<TEntity, TDto>(key, !string.IsNullOrEmpty(EntityKeyField) ? EntityKeyField : KeyField))
        {
            foundDtos.Add(dto);
        }

        if (foundDtos.Count() == 1)
        {
            SetValue(foundDtos.First());
        }

        // Goes through InvokeAsync because this public method may be called outside the renderer's
        // synchronization context.
        await InvokeAsync(StateHasChanged);
    }
    /// <summary>
    /// Every typed key runs a search; only the first result is used. With one match, KeyValue is
    /// replaced by that DTO's KeyField value.
    /// </summary>
    private async Task OnKeyChanged(string key)
    {
        var foundDtos = new List<TDto>();
        KeyValue = key;
        await foreach (var dto in CodeTableSearchService.SearchCodeTable<TEntity, TDto>(key, EntityKeyField))
        {
            foundDtos.Add(dto);
        }

        // With no match, SetValue(null) also clears KeyValue, so the typed key is dropped and
        // ValueChanged receives null.
        SetValue(foundDtos.FirstOrDefault());
        await ValueChanged.InvokeAsync(foundDtos.FirstOrDefault());
    }
    private async Task OnDisplayValueChanged(string displayValue)
    {
        var foundDtos = new List<TDto>();
        DisplayValue = displayValue;
        if (!string.IsNullOrEmpty(displayValue))
        {
            // Matches rows whose DisplayField contains the typed text, unlike the key search.
            await foreach (var dto in CodeTableSearchService.SearchCodeTableContains<TEntity, TDto>(displayValue, DisplayField))
            {
                foundDtos.Add(dto);
            }

            // Several matches open the dialog with those rows so the user chooses one.
            if (foundDtos.Count > 1)
            {
                var result = await DialogService.GetCodeTableDialog<TEntity, TDto>(DtoList: foundDtos);

                if (result.confirmed)
                {
                    SetValue(result.result);
                    await ValueChanged.InvokeAsync(result.result);
                }
                else
                {
                    // Cancelling clears only the display text; Value and KeyValue keep their
                    // previous contents and ValueChanged is not raised.
                    DisplayValue = string.Empty;
                }
            }
            else
            {
                // Zero matches clear the value and one match selects it; ValueChanged is raised in
                // both cases.
                SetValue(foundDtos.FirstOrDefault());
                await ValueChanged.InvokeAsync(foundDtos.FirstOrDefault());
            }
        }
        else
        {
            // Emptying the display text clears Value and both boxes without raising ValueChanged.
            SetValue(default);
        }
    }

    private async Task SearchCodeTable()
    {
        if (ReadOnly)
        {
            return;
        }

        // Opened without a list, unlike the display search; a cancelled dialog leaves everything
        // unchanged.
        var result = await DialogService.GetCodeTableDialog<TEntity, TDto>();
        if (result.confirmed)
        {
            SetValue(result.result);
            await ValueChanged.InvokeAsync(result.result);
        }
    }
}
