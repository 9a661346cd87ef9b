/*
 * Loads POS device configurations through the mediator when the component initializes and groups
 * them into one model per company for display. LoadData replaces Data with a fresh list, sends
 * GetDeviceConfigListQuery, and, if the result succeeded and carries data, builds one
 * CompanyDevicesModel per company with that company's items. If the query fails or returns null
 * data, Data stays empty. A chosen item is passed up through OnDeviceSelected.
 */
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Presentation.Client.Model;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceList;

public class BaseRegisteredDeviceList : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }
    [Parameter]
    public EventCallback<PosDeviceConfigurationItemDto> OnDeviceSelected { get; set; }

    [Inject]
    private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Inject]
    private IMediator Mediator { get; set; }

    protected List<CompanyDevicesModel> Data { get; set; } = new();


    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadData();
    }

    /// <summary>
    /// Returns the same list it assigns to Data.
    /// </summary>
    protected virtual async Task<List<CompanyDevicesModel>> LoadData()
    {
        // Data is reset before the query, so a reload never adds to old groups, and a failed query
        // leaves an empty list instead of stale data.
        Data = new List<CompanyDevicesModel>();

        var posDevRequest = new GetDeviceConfigListQuery();
        var posDevices = await Mediator.Send(posDevRequest);
        if (posDevices is { Succeeded: true, Data: not null })
        {
            // Groups keep the order in which their keys first appear, so sorting by name first
            // puts the companies in name order. For example, rows for B, A, A give group A with
            // two items, then group B. The key uses both id and name, so one id seen under two
            // names makes two groups.
            var companyGroups = posDevices.Data
                .OrderBy(f => f.CompanyName)
                .GroupBy(f => new { f.CompanyID, f.CompanyName });

            foreach (var company in companyGroups)
            {
                var vmComp = new CompanyDevicesModel
                {
                    CompanyId = company.Key.CompanyID,
                    CompanyName = company.Key.CompanyName,
                    Icon = "data",
                    Items = company.OrderBy(f => f.BusinessPremiseID)
                        .ThenBy(f => f.ElectronicDeviceID).ToList()
                };
                Data.Add(vmComp);
            }
        }

        return Data;
    }
}
