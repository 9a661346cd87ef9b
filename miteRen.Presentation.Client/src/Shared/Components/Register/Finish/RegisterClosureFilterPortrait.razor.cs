/*
 * Lets the user choose between two closure filters, an upper date bound or a single day, and
 * exposes the result through IComponentDataProvider. A radio group bound to DateType decides which
 * of two date pickers is rendered, and each picker writes to its own nullable property. When the
 * caller asks for data, GetComponentData normalises the active date, nulls the inactive one and
 * returns the component itself. The caller can therefore tell the mode by which property is set.
 */
using miteRen.Common.UI.Shared.Components.Controls;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Infrastructure.Client;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public class RegisterClosureFilterPortrait : ComponentBase, IComponentDataProvider
{
    private const int ToDateType = 1;
    private const int ForDateType = 2;

    private const string Styles =
        "<style>\r\n    .register-closure-filter-portrait {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 16px;\r\n        width: 100%;\r\n    }\r\n\r\n    .register-closure-filter-portrait .k-radio-list {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 12px;\r\n    }\r\n\r\n    .register-closure-filter-portrait .label-input,\r\n    .register-closure-filter-portrait .k-datepicker {\r\n        width: 100%;\r\n        max-width: none;\r\n    }\r\n</style>";

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    public DateTime? ToDate { get; set; } = DateTime.Today;

    public DateTime? ForDate { get; set; }

    private IReadOnlyList<IdTextModel> DateTypes { get; set; } = [];

    private int DateType { get; set; } = ToDateType;

    /// <summary>
    /// DateTypes is built here rather than in its initializer because the injected localizer is
    /// assigned after construction, before OnInitialized runs.
    /// </summary>
    protected override void OnInitialized()
    {
        DateTypes =
            [
                new IdTextModel(ToDateType, Loc.GetRegisterFinishToDate()),
                new IdTextModel(ForDateType, Loc.GetRegisterFinishForDate())
            ];
    }

    public Task<object> GetComponentData()
    {
        // Only one of ToDate and ForDate is kept. In ToDate mode the bound is stretched to the
        // last tick of its day, and in ForDate mode the day is cut back to midnight. A null pick
        // stays null through ?. Because the other field is cleared here, switching the radio group
        // afterwards shows an empty picker.
        if (DateType == ToDateType)
        {
            ToDate = ToDate?.Date.AddDays(1).AddTicks(-1);
            ForDate = null;
        }
        else
        {
            ForDate = ForDate?.Date;
            ToDate = null;
        }

        return Task.FromResult<object>(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-closure-filter-portrait");

        builder.OpenComponent<TelerikRadioGroup<IdTextModel, int>>(2);
        builder.AddComponentParameter(3, "Data", DateTypes);
        builder.AddComponentParameter(4, "ValueField", "Id");
        builder.AddComponentParameter(5, "TextField", "Text");
        builder.AddComponentParameter(6, "Value", DateType);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<int>(this, value => DateType = value));
        // Together with Value and ValueChanged, this completes the usual Blazor binding trio for
        // the radio group.
        builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<int>>)(() => DateType));
        builder.CloseComponent();

        if (DateType == ToDateType)
        {
            // The two pickers use different sequence numbers, so switching DateType replaces one
            // component with the other instead of reusing a single instance with new parameters.
            builder.OpenComponent<SLabelDatePicker<DateTime?>>(9);
            builder.AddComponentParameter(10, "Label", Loc.GetRegisterFinishToDate());
            builder.AddComponentParameter(11, "Value", ToDate);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ToDate = value));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SLabelDatePicker<DateTime?>>(13);
            builder.AddComponentParameter(14, "Label", Loc.GetRegisterFinishForDate());
            builder.AddComponentParameter(15, "Value", ForDate);
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ForDate = value));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.AddMarkupContent(17, "\r\n\r\n\r\n");
        builder.AddMarkupContent(18, Styles);
    }
}
