/*
 * Renders a from/to pair of date pickers for a cashier report filter and hands the chosen range to
 * a caller through IComponentDataProvider. Each picker writes straight into FromDate or ToDate
 * through its ValueChanged callback. GetComponentData then widens ToDate to the last tick of its
 * day and returns the component itself as the data object.
 */
using miteRen.Common.UI.Shared.Components.Controls;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public class RegisterCashierReportFilterPortrait : ComponentBase, IComponentDataProvider
{
    /// <summary>
    /// This is written as raw markup after the wrapper div. Every selector starts with the
    /// wrapper's class, which limits the rules to elements inside it.
    /// </summary>
    private const string Styles =
        "<style>\r\n    .register-cashier-report-filter-portrait {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 16px;\r\n        width: 100%;\r\n    }\r\n\r\n    .register-cashier-report-filter-portrait .label-input,\r\n    .register-cashier-report-filter-portrait .k-datepicker {\r\n        width: 100%;\r\n        max-width: none;\r\n    }\r\n</style>";

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    public DateTime FromDate { get; set; } = DateTime.Today;

    public DateTime ToDate { get; set; } = DateTime.Today;

    public Task<object> GetComponentData()
    {
        // Makes the upper bound cover the whole chosen day, so a value at midnight becomes
        // 23:59:59.9999999 of that same day. Taking .Date first means repeated calls do not push
        // it into the next day. FromDate is left as picked.
        ToDate = ToDate.Date.AddDays(1).AddTicks(-1);
        return Task.FromResult<object>(this);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "register-cashier-report-filter-portrait");

        builder.OpenComponent<SLabelDatePicker<DateTime>>(2);
        builder.AddComponentParameter(3, "Label", Loc.GetRegisterFinishFromDate());
        builder.AddComponentParameter(4, "Value", FromDate);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => FromDate = value));
        builder.CloseComponent();

        builder.AddMarkupContent(6, "\r\n\r\n    ");

        builder.OpenComponent<SLabelDatePicker<DateTime>>(7);
        builder.AddComponentParameter(8, "Label", Loc.GetRegisterFinishToDate());
        builder.AddComponentParameter(9, "Value", ToDate);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => ToDate = value));
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(11, "\r\n\r\n\r\n");
        builder.AddMarkupContent(12, Styles);
    }
}
