/*
 * Loads the component items of the given item once, when the component initializes, by sending a
 * query through the mediator and streaming the results into Items.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using MediatR;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class CompoundItemDialogContent : ComponentBase
{
    [Inject]
    ClientLocalizer Loc { get; set; } = null!;
    [Inject]
    IMediator Mediator { get; set; } = null!;
    [Parameter]
    public ItemDto? Item { get; set; }
    private TelerikGrid<ComponentItemDto> Grid { get; set; } = null!;
    private List<ComponentItemDto> Items = new List<ComponentItemDto>();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The query is sent even when Item is null.
        GetComponentItemsQuery query = new GetComponentItemsQuery { Item = Item };
        var data = await Mediator.Send(query);
        // A null result or null Data leaves Items empty; items are appended as the async stream
        // yields them, and the list is never cleared.
        if (data != null && data.Data != null)
        {
            await foreach (var item in data.Data)
            {
                Items.Add(item);
            }
        }
    }
}
