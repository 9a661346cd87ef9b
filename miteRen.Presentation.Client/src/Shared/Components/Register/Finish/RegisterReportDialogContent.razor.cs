/*
 * Builds a report-filter form in a Blazor component by writing its render tree by hand: a
 * two-column grid with a "from" date, a "to" date, a cashier drop-down that spans both columns,
 * and a button. Each input writes straight into the shared `Data` object, a `RegisterReportDto`. A
 * parent can read `Data` through `IComponentDataProvider.GetComponentData`. When the component
 * starts, it loads cashiers through MediatR into `Cashiers`, which the drop-down is bound to. The
 * button sends a register-report query with `Data` as its filter and then asks for a re-render.
 */
using System.Linq.Expressions;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor.Components;
using Telerik.DataSource.Extensions;
using CashierDto = miteRen.Common.DTOs.Cashier.CashierDto;
using Microsoft.AspNetCore.Components.Web;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public class RegisterReportDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject] private IPosAppContext AppContext { get; set; }
    [Inject] private IMediator Mediator { get; set; }

    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// `LoadCashiers` clears and refills this same list instance, so the reference passed to the
    /// drop-down does not change.
    /// </summary>
    private List<CashierDto> Cashiers { get; set; } = [];
    
    /// <summary>
    /// `Data` is the one object written by all three inputs, sent as the query filter, and returned
    /// to callers; it starts as a new instance.
    /// </summary>
    private RegisterReportDto Data { get; set; } = new();

    /// <summary>
    /// The reference capture in the render tree sets this field, so it stays null until the
    /// drop-down has rendered once.
    /// </summary>
    private SDropDownList<CashierDto, string> CashierList;

    /// <summary>
    /// Sequence numbers must be unique literals that keep their order, because the renderer diffs
    /// by them. Adding or moving a frame means renumbering the frames after it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGridLayout>(0);
        builder.AddComponentParameter(1, "RowSpacing", "5px");
        builder.AddComponentParameter(2, "ColumnSpacing", "5px");
        // Two columns and two rows, each with no settings, give a plain 2×2 grid.
        builder.AddAttribute(3, "GridLayoutColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridLayoutColumn>(4);
            columns.CloseComponent();
            columns.AddMarkupContent(5, "\r\n        ");
            columns.OpenComponent<GridLayoutColumn>(6);
            columns.CloseComponent();
        }));
        builder.AddAttribute(7, "GridLayoutRows", (RenderFragment)(rows =>
        {
            rows.OpenComponent<GridLayoutRow>(8);
            rows.CloseComponent();
            rows.AddMarkupContent(9, "\r\n        ");
            rows.OpenComponent<GridLayoutRow>(10);
            rows.CloseComponent();
        }));
        builder.AddAttribute(11, "GridLayoutItems", (RenderFragment)(items =>
        {
            items.OpenComponent<GridLayoutItem>(12);
            items.AddComponentParameter(13, "Row", (int?)1);
            items.AddComponentParameter(14, "Column", (int?)1);
            items.AddAttribute(15, "ChildContent", (RenderFragment)(dateFromContent =>
            {
                dateFromContent.AddContent(16, Loc.GetRegisterReportDateFrom());
                dateFromContent.AddMarkupContent(17, "\r\n            ");
                dateFromContent.OpenComponent<TelerikDatePicker<DateTime?>>(18);
                dateFromContent.AddComponentParameter(19, "Value", Data.DateFrom);
                // Passing `Value`, `ValueChanged` and `ValueExpression` together is the
                // hand-written form of a two-way binding. `ValueExpression` tells validation which
                // field is bound.
                dateFromContent.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Data.DateFrom = value));
                dateFromContent.AddComponentParameter(21, "ValueExpression", (Expression<Func<DateTime?>>)(() => Data.DateFrom));
                dateFromContent.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(22, "\r\n        ");

            items.OpenComponent<GridLayoutItem>(23);
            items.AddComponentParameter(24, "Row", (int?)1);
            items.AddComponentParameter(25, "Column", (int?)2);
            items.AddAttribute(26, "ChildContent", (RenderFragment)(dateToContent =>
            {
                dateToContent.AddContent(27, Loc.GetRegisterReportDateTo());
                dateToContent.AddMarkupContent(28, "\r\n            ");
                dateToContent.OpenComponent<TelerikDatePicker<DateTime?>>(29);
                dateToContent.AddComponentParameter(30, "Value", Data.DateTo);
                // This works the same way as the "from" picker, but writes to `Data.DateTo`. The
                // code does not check that the two dates are in order.
                dateToContent.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Data.DateTo = value));
                dateToContent.AddComponentParameter(32, "ValueExpression", (Expression<Func<DateTime?>>)(() => Data.DateTo));
                dateToContent.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(33, "\r\n        ");

            items.OpenComponent<GridLayoutItem>(34);
            items.AddComponentParameter(35, "Row", (int?)2);
            items.AddComponentParameter(36, "Column", (int?)1);
            // `ColumnSpan` 2 makes the cashier picker fill the whole second row.
            items.AddComponentParameter(37, "ColumnSpan", (int?)2);
            items.AddAttribute(38, "ChildContent", (RenderFragment)(cashierContent =>
            {
                cashierContent.AddContent(39, Loc.GetRegisterReportCashier());
                cashierContent.AddMarkupContent(40, "\r\n            ");
                cashierContent.OpenComponent<SDropDownList<CashierDto, string>>(41);
                cashierContent.AddComponentParameter(42, "Data", Cashiers);
                // The drop-down looks up these property names on `CashierDto`. The chosen
                // cashier's `Id` string becomes `Data.CashierId`.
                cashierContent.AddComponentParameter(43, "ValueField", "Id");
                cashierContent.AddComponentParameter(44, "TextField", "Name");
                cashierContent.AddComponentParameter(45, "Value", Data.CashierId);
                cashierContent.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Data.CashierId = value));
                cashierContent.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => Data.CashierId));
                cashierContent.AddComponentParameter(48, "DropDownListSettings", (RenderFragment)(settings =>
                {
                    settings.OpenComponent<DropDownListPopupSettings>(49);
                    // An `auto` height lets the popup grow to fit the list instead of scrolling
                    // inside a fixed box.
                    settings.AddComponentParameter(50, "Height", "auto");
                    settings.CloseComponent();
                }));
                cashierContent.AddComponentReferenceCapture(51, component => CashierList = (SDropDownList<CashierDto, string>)component);
                cashierContent.CloseComponent();
            }));
            items.CloseComponent();
            items.AddMarkupContent(52, "\r\n        ");

            // This item has no `Row` or `Column`, so the grid layout decides where the button
            // goes.
            items.OpenComponent<GridLayoutItem>(53);
            items.AddAttribute(54, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.OpenComponent<SPrimaryButton>(55);
                buttonContent.AddComponentParameter(56, "Title", "Test");
                // Each click runs `GetData` with whatever values `Data` holds at that moment.
                buttonContent.AddComponentParameter(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetData));
                buttonContent.CloseComponent();
            }));
            items.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(58, "\r\n\r\n\r\n\r\n\r\n");
        builder.AddMarkupContent(59, "<style>\r\n    .priceItemName {\r\n        font-weight: 500;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// Blazor renders once when this method first awaits, and again when it finishes. Until the
    /// cashiers arrive, the drop-down shows an empty list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadCashiers();
    }

    private async Task LoadCashiers()
    {
        var response = await Mediator.Send(new GetCashiersQuery());

        // The list is replaced only when the response succeeded and has at least one cashier. A
        // failed, null or empty response leaves the current list unchanged, which on the first
        // load means empty.
        if (response != null && response.Data != null && response.Succeeded && response.Data.Any())
        {
            Cashiers.Clear();
            Cashiers.AddRange(response.Data);
        }
    }

    /// <summary>
    /// This returns the live `Data` object, not a snapshot, so the caller sees every later edit
    /// made in the pickers. `Task.FromResult` only wraps a value that is already available.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(Data);
    }

    private async Task GetData()
    {
        GetRegisterReportDataQuery query = new GetRegisterReportDataQuery()
        {
            Filter = Data,
        };

        var response = await Mediator.Send(query);

        // `InvokeAsync` queues `StateHasChanged` on the renderer's dispatcher, so the re-render
        // happens on the correct context after the awaited query finishes.
        await InvokeAsync(StateHasChanged);
    }
}
