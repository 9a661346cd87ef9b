/*
 * Dialog content for picking a finish-filter date range. At initialization it builds a date-type
 * option list and preselects the first option. Through IComponentDataProvider it returns the
 * component itself as the filter data, after widening ToDate to cover its whole day.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.Models;
using miteRen.Common.Interfaces;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public partial class RegisterFinishFilterDialogContent : ComponentBase, IComponentDataProvider
{
    [Parameter]
    public bool IsForDate { get; set; } = true;

    [Parameter]
    public DateTime FromDate { get; set; } = DateTime.Today;

    [Parameter]
    public DateTime ToDate { get; set; } = DateTime.Today;

    [Parameter]
    public DateTime? ForDate { get; set; }

    private List<IdTextModel> DateTypes { get; set; } = [];

    private int DateType { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Option ids 1 and 2 carry localized labels, so Loc must already be injected before this
        // runs.
        DateTypes = [
              new(1, Loc.GetRegisterFinishToDate()),
              new(2, Loc.GetRegisterFinishForDate())
        ];

        DateType = DateTypes.First().Id;
    }

    public async Task<object?> GetComponentData()
    {
        // Makes ToDate an inclusive end-of-day bound: midnight of day D becomes 23:59:59 of day D.
        // The shift is applied again on every call.
        ToDate = ToDate.AddDays(1).AddSeconds(-1);
        // The caller gets this instance and reads the date parameters straight from it.
        return await Task.FromResult(this);
    }
}
