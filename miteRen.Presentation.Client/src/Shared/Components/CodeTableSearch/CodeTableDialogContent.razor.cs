using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Attributes.CodeTableSearch;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RtfPipe;
using System.Reflection;
using Telerik.Blazor.Components;
using GridColumnAttribute = miteRen.Common.Attributes.CodeTableSearch.GridColumn;
using GridSelectionMode = Telerik.Blazor.GridSelectionMode;

namespace miteRen.Presentation.Client.Shared.Components.CodeTableSearch;

/// <summary>
/// A dialog content component that displays a searchable grid of code table items of type <typeparamref name="TDto"/>.
/// </summary>
/// <typeparam name="TEntity">The entity type representing the code table.</typeparam>
/// <typeparam name="TDto">The DTO type used to display grid data.</typeparam>
public class CodeTableDialogContent<TEntity, TDto> : ComponentBase, IComponentDataProvider where TEntity : class where TDto : class
{
    #region Dependency Injection

    /// <summary>
    /// Localization service for resolving user-facing strings.
    /// </summary>
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Service used to fetch code table data.
    /// </summary>
    [Inject] private ICodeTableSearchService CodeTableSearchService { get; set; }

    #endregion

    #region Parameters

    // Not used and ignored
    [Parameter]
    public string? SearchQuery { get; set; }

    /// <summary>
    /// Optional filter expression applied to entity data before displaying the results.
    /// </summary>
    [Parameter] public Func<TEntity, bool> EntityFilter { get; set; } = _ => true;

    /// <summary>
    /// Items shown in the grid; loaded from the code table when empty.
    /// </summary>
    [Parameter] public List<TDto> DtoList { get; set; } = new();

    /// <summary>
    /// Grid selection mode (single or multiple).
    /// </summary>
    [Parameter] public GridSelectionMode GridSelectionMode { get; set; } = GridSelectionMode.Single;

    /// <summary>
    /// Declared as a parameter but not read anywhere in this component.
    /// </summary>
    [Parameter] public string? KeyField { get; set; }

    /// <summary>
    /// Optional property name of DTO to order the grid by.
    /// </summary>
    [Parameter] public string? OrderField { get; set; }

    /// <summary>
    /// Whether to order the grid in descending order.
    /// </summary>
    [Parameter] public bool OrderDesc { get; set; } = false;

    #endregion

    #region Component Accessors

    /// <summary>
    /// Reference to the Telerik data grid component.
    /// </summary>
    private TelerikGrid<TDto> SGrid { get; set; }

    #endregion

    #region Rendering

    private const string GridStyle = """
        <style>
            .codetable-grid {
                display: flex;
                flex-direction: column;
                width: 100%;
                height: 100%;
            }

        </style>
        """;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "codetable-grid");
        builder.OpenComponent<TelerikGrid<TDto>>(2);
        builder.AddComponentParameter(3, "Data", DtoList);
        builder.AddComponentParameter(4, "Height", "100%");
        builder.AddComponentParameter(5, "Sortable", true);
        builder.AddComponentParameter(6, "RowHeight", 25m);
        builder.AddComponentParameter(7, "PageSize", 25);
        builder.AddComponentParameter(8, "Pageable", true);
        builder.AddComponentParameter(9, "SelectionMode", GridSelectionMode);
        builder.AddComponentParameter(10, "GridColumns", (RenderFragment)BuildGridColumns);
        // Captured so GetComponentData can read the grid's selection. The field stays null until
        // the first render completes.
        builder.AddComponentReferenceCapture(11, grid => SGrid = (TelerikGrid<TDto>)grid);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(12, GridStyle);
    }

    /// <summary>
    /// Adds a grid column for every DTO property marked with the grid column attribute.
    /// </summary>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        // Columns follow the order GetProperties returns. Properties without the attribute are
        // never shown.
        foreach (var property in typeof(TDto).GetProperties())
        {
            var columnAttributes = property.CustomAttributes.Where(a => a.AttributeType == typeof(GridColumnAttribute));
            if (!columnAttributes.Any())
                continue;

            var title = string.Empty;
            var format = Format.PlainText;

            // Only the first attribute instance is used. Arguments are read as named arguments, so
            // values passed positionally through a constructor are not seen here, and the title
            // stays empty and the format None.
            var namedArguments = columnAttributes.FirstOrDefault()?.NamedArguments.ToList()
                                 ?? new List<CustomAttributeNamedArgument>();
            if (namedArguments.Any())
            {
                var nameArgument = namedArguments.FirstOrDefault(a => a.MemberName.Equals("Name"));
                // A missing Name yields a default argument with a null value, which gives an empty
                // title that is then passed to Loc.Get.
                title = nameArgument.TypedValue.Value?.ToString() ?? string.Empty;

                var formatArgument = namedArguments.FirstOrDefault(a => a.MemberName.Equals("Format"));
                // The boxed enum value from attribute metadata is unboxed back to Format. A
                // missing argument falls back to PlainText.
                format = (Format)(formatArgument.TypedValue.Value ?? Format.PlainText);
            }

            if (format == Format.PlainText)
            {
                // Each format branch uses its own sequence range (0-2, 3-6, 7-10). Sequence
                // numbers repeat across loop iterations, which is normal for a builder loop.
                builder.OpenComponent<Telerik.Blazor.Components.GridColumn>(0);
                builder.AddComponentParameter(1, "Title", Loc.Get(title));
                builder.AddComponentParameter(2, "Field", property.Name);
                builder.CloseComponent();
            }
            else if (format == Format.HTML)
            {
                builder.OpenComponent<Telerik.Blazor.Components.GridColumn>(3);
                builder.AddComponentParameter(4, "Title", Loc.Get(title));
                builder.AddComponentParameter(5, "Field", property.Name);
                builder.AddComponentParameter(6, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var item = (TDto)context;
                    // The property text is rendered as raw markup without encoding.
                    cell.AddContent(0, new MarkupString(GetPropertyText(item, property.Name)));
                }));
                builder.CloseComponent();
            }
            else if (format == Format.RTF)
            {
                builder.OpenComponent<Telerik.Blazor.Components.GridColumn>(7);
                builder.AddComponentParameter(8, "Title", Loc.Get(title));
                builder.AddComponentParameter(9, "Field", property.Name);
                builder.AddComponentParameter(10, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var item = (TDto)context;
                    MarkupString markup;
                    try
                    {
                        // Text that RtfPipe can't parse, such as plain text stored in an RTF
                        // column, falls back to showing the raw string as markup.
                        markup = new MarkupString(Rtf.ToHtml(GetPropertyText(item, property.Name)));
                    }
                    catch
                    {
                        markup = new MarkupString(GetPropertyText(item, property.Name));
                    }
                    cell.AddContent(0, markup);
                }));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Uses a reflection lookup on every cell render. A null property value gives an empty string.
    /// </summary>
    private static string GetPropertyText(TDto item, string propertyName)
    {
        return typeof(TDto).GetProperty(propertyName)?.GetValue(item)?.ToString() ?? string.Empty;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the component by loading and projecting code table data into DTOs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // A caller-supplied list is shown as-is, with no loading, no EntityFilter and no
        // OrderField sorting. Only an empty list triggers a load from the code table.
        if (DtoList.Count == 0)
        {
            await foreach (var c in CodeTableSearchService.SearchCodeTable<TEntity, TDto>(EntityFilter))
            {
                DtoList.Add(c);
            }
            if (!string.IsNullOrEmpty(OrderField))
            {
                // Reassigns DtoList to a new list, replacing the parameter instance the caller may
                // hold.
                DtoList = OrderByProperty(DtoList, OrderField, OrderDesc).ToList();
            }
        }
    }

    /// <summary>
    /// Sorts by a property's boxed value through the default comparer. An unknown name leaves the
    /// order unchanged. Values that aren't mutually comparable throw when enumerated.
    /// </summary>
    public static IEnumerable<T> OrderByProperty<T>(IEnumerable<T> source, string propertyName, bool desc)
    {
        PropertyInfo prop = typeof(T).GetProperty(propertyName);
        if (prop == null)
            return source; // Property not found, return unsorted

        return desc
            ? source.OrderByDescending(x => prop.GetValue(x, null))
            : source.OrderBy(x => prop.GetValue(x, null));
    }

    /// <summary>
    /// Provides the DTO selected in the data grid for use by the parent dialog.
    /// </summary>
    /// <returns>The selected DTO or null if none is selected.</returns>
    public async Task<object?> GetComponentData()
    {
        // Single mode returns one TDto or null. Multiple mode returns the SelectedItems collection
        // itself. Any other mode returns null.
        if (GridSelectionMode == GridSelectionMode.Single)
        { 
            return await Task.FromResult(SGrid?.SelectedItems.FirstOrDefault());
        }
        else if (GridSelectionMode == GridSelectionMode.Multiple)
        {
            return await Task.FromResult(SGrid?.SelectedItems);
        }
        else
        {
            return await Task.FromResult<object?>(null);
        }
    }

    #endregion
}
