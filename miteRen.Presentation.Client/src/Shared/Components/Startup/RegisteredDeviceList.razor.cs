/*
 * Loads the POS device configurations through MediatR when the component initializes and groups
 * them by company into a two-level panel bar. The user picks one device, which is reported through
 * OnDeviceSelected. BuildRenderTree shows the panel bar only when Data has entries, and otherwise
 * shows a localized alert. LoadData builds one top-level node per CompanyID, ordered by company
 * name, with the child nodes ordered by premise and then by device ID, and marks each top-level
 * node as expanded. RenderHeader draws the two levels differently: group nodes get bold uppercase
 * text, and leaf nodes get a select button plus the premise and device IDs.
 */
using MediatR;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Icon;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public class RegisteredDeviceList : ComponentBase
{
    [Inject]
    private global::GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }
    [Parameter]
    public EventCallback<PosDeviceConfigurationItemDto> OnDeviceSelected { get; set; }

    /// <summary>
    /// Starts empty, so the alert shows until a query succeeds. A failed or null result leaves it
    /// empty.
    /// </summary>
    private IEnumerable<PanelBarItem> Data { get; set; } = [];
    public IEnumerable<object> ExpandedItems { get; set; }

    private TelerikPanelBar gridRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "regDevListContainer");
        builder.OpenElement(2, "h3");
        builder.AddContent(3, Loc.GetRegisteredDevicesListSalesPointList());
        builder.CloseElement();
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "regDevList");
        if (Data.Any())
        {
            builder.OpenComponent<TelerikPanelBar>(6);
            builder.AddComponentParameter(7, "Data", Data);
            builder.AddComponentParameter(8, "OnItemRender", new Action<PanelBarItemRenderEventArgs>(OnItemRenderHandler));
            builder.AddComponentParameter(9, "ExpandedItems", ExpandedItems);
            // Stores the panel bar's new expanded set so the next render passes it back unchanged.
            // The EventCallback created with this also re-renders this component.
            builder.AddComponentParameter(10, "ExpandedItemsChanged", EventCallback.Factory.Create<IEnumerable<object>>(this, value => { ExpandedItems = value; }));
            // The binding maps the panel bar to PanelBarItem's Text and Children properties by
            // name.
            builder.AddComponentParameter(11, "PanelBarBindings", (RenderFragment)RenderBindings);
            builder.AddComponentReferenceCapture(12, reference => gridRef = (TelerikPanelBar)reference);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "alert alert-danger");
            builder.AddAttribute(15, "role", "alert");
            builder.AddContent(16, Loc.GetRegisteredDevicesListNoRegisters());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderBindings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PanelBarBinding>(0);
        builder.AddComponentParameter(1, "TextField", "Text");
        builder.AddComponentParameter(2, "ItemsField", "Children");
        builder.AddComponentParameter(3, "HeaderTemplate", (RenderFragment<object>)RenderHeader);
        builder.CloseComponent();
    }

    private RenderFragment RenderHeader(object context) => builder =>
    {
        // The cast holds because Data and every Children list contain only PanelBarItem instances.
        var item = (PanelBarItem)context;
        if (item.HasChildren)
        {
            builder.OpenElement(0, "strong");
            builder.AddContent(1, item.Text.ToUpper());
            builder.CloseElement();
            return;
        }

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "regDevListItem");
        builder.OpenComponent<SWhiteButton>(4);
        // item.Item is the configuration DTO of this leaf, which is handed to the parent
        // unchanged.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeviceSelected.InvokeAsync(item.Item)));
        builder.AddComponentParameter(6, "FillMode", "outline");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<TelerikIcon>(0);
            content.AddComponentParameter(1, "IconClass", "oi oi-monitor");
            content.CloseComponent();
            content.AddContent(2, Loc.GetRegisteredDevicesListSelect());
        }));
        builder.CloseComponent();
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "style", "padding-left:15px");
        builder.AddContent(10, Loc.GetRegisteredDevicesListRegisters());
        builder.AddContent(11, " ");
        builder.OpenElement(12, "strong");
        builder.AddContent(13, item.Item?.BusinessPremiseID);
        builder.CloseElement();
        builder.AddContent(14, " - ");
        builder.OpenElement(15, "strong");
        builder.AddContent(16, item.Item?.ElectronicDeviceID);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadData();
    }
    private void OnItemRenderHandler(PanelBarItemRenderEventArgs args)
    {
        // Only leaf nodes get the extra CSS class; group nodes keep the default styling.
        if (((PanelBarItem)args.Item).HasChildren == false)
        {
            args.Class = "regDevListRenderedItem";
        }
    }
    private async Task LoadData()
    {
        var registerConfigurationsQuery = new GetDeviceConfigListQuery();
        Result<IEnumerable<PosDeviceConfigurationItemDto>> registerConfigurationsResult = await Mediator.Send(registerConfigurationsQuery);
        if (registerConfigurationsResult != null && registerConfigurationsResult.Succeeded)
        {
            var treeViewItems = new List<PanelBarItem>();
            ExpandedItems = new List<object>();
            // A null Data list is treated as empty, which gives no groups. For example, two
            // configurations with CompanyID A and one with B give two group nodes, with 2 and 1
            // children.
            foreach (var registerGroup in (registerConfigurationsResult.Data ?? []).GroupBy(g => g.CompanyID).ToList())
            {
                var registerFirst = registerGroup.FirstOrDefault();
                // GroupBy never yields an empty group, so HasChildren is true here and
                // registerFirst is set. The localized fallback name is used only when CompanyName
                // is null.
                PanelBarItem item = new()
                {
                    Id = GuidHelper.GetUUID(),
                    HasChildren = registerGroup.Count() > 0,
                    Item = registerFirst,
                    Icon = "data",
                    Text = registerFirst?.CompanyName ?? Loc.GetRegisteredDevicesListNoCompanyName()
                };
                treeViewItems.Add(item);
                ((List<object>)ExpandedItems).Add(item);

                var items = new List<PanelBarItem>();
                foreach (var registerConfiguration in registerGroup.ToList())
                {
                    PanelBarItem subItem = new()
                    {
                        Id = GuidHelper.GetUUID(),
                        HasChildren = false,
                        Item = registerConfiguration,
                        Text = $"{Loc.GetRegisteredDevicesListBusinessPremise()} {registerConfiguration.BusinessPremiseID} {Loc.GetRegisteredDevicesListRegisters()} {registerConfiguration.ElectronicDeviceID}"
                    };

                    items.Add(subItem);
                }

                // Children are sorted by BusinessPremiseID and then by ElectronicDeviceID, so
                // devices in the same premise appear next to each other.
                item.Children = items.OrderBy(f => f.Item.BusinessPremiseID).ThenBy(f => f.Item.ElectronicDeviceID).ToList();
            }

            // OrderBy is deferred, so Data is a query over treeViewItems that sorts again on each
            // enumeration. Groups are ordered by their first item's CompanyName rather than by the
            // displayed text, so a group with a null name sorts first.
            this.Data = treeViewItems.OrderBy(f => f.Item.CompanyName);
        }

        // On the initial load gridRef is still null, because the panel bar has not been rendered,
        // and this call does nothing. On later loads it asks the existing panel bar to refresh its
        // data.
        gridRef?.Rebind();
    }
    /// <summary>
    /// A tree node for the panel bar. Group nodes carry their first configuration in Item, and leaf
    /// nodes carry their own configuration.
    /// </summary>
    protected class PanelBarItem
    {
        public string Id { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public bool HasChildren { get; set; }
        public string Icon { get; set; }
        public string IconClass { get; set; }
        public List<PanelBarItem> Children { get; set; } = [];
        public PosDeviceConfigurationItemDto Item { get; set; }

    }
}
