using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Localization;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Icon;
using Com = miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;

namespace miteRen.Presentation.Client.Shared.Components.Startup.DeviceList;

/// <summary>
/// Component that displays a list of registered POS devices grouped by company in a panel bar format
/// </summary>
/// <remarks>
/// This component uses RegisteredDeviceGroup to organize devices by company and RegisteredDeviceListItem to represent individual devices.
/// The grouped data structure supports leveled navigation through the panel bar component.
/// </remarks>
public class RegisteredDeviceList : BaseRegisteredDeviceList
{
    /// <summary>
    /// Scope attribute that ties the rendered elements to the component's isolated styles
    /// </summary>
    private const string CssScope = "b-4pdm38tqg0";

    /// <summary>
    /// Represents a group of registered devices associated with a specific company
    /// </summary>
    /// <remarks>
    /// This class is used to organize devices by company for hierarchical navigation in the panel bar.
    /// It is specifically designed to support the two-level navigation structure used in the device list component.
    /// </remarks>
    private class RegisteredDeviceGroup
    {
        /// <summary>
        /// Gets or sets the name of the company that owns these registered devices
        /// </summary>
        /// <value>
        /// A string containing the company name, defaults to an empty string if not specified
        /// </value>
        public string CompanyName { get; set; } = string.Empty;

        /// <summary>
        /// Collection of registered POS devices that belong to this company
        /// </summary>
        /// <remarks>
        /// Each item in this collection represents a specific POS device with its configuration and details.
        /// This property is essential for the hierarchical organization of registered devices in the panel bar navigation.
        /// </remarks>
        public List<RegisteredDeviceListItem> Items { get; set; } = [];

        /// <summary>
        /// Gets the navigation URL for the item. Always returns null as company groups are not navigable
        /// </summary>
        /// <remarks>
        /// This property is required for the PanelBarBinding but intentionally returns null since
        /// company groups in the device list are display-only and don't have navigation capabilities
        /// </remarks>
        public string? NavigationUrl => null;

        /// <summary>
        /// Gets a value indicating whether this company group contains any registered devices
        /// </summary>
        /// <remarks>
        /// Returns true if the group has one or more items, false if it's empty.
        /// This is used to decide whether the company header is rendered.
        /// </remarks>
        public bool HasChildren => Items.Count > 0;
    }

    /// <summary>
    /// Represents a registered device list item in the panel bar navigation
    /// </summary>
    /// <remarks>
    /// This class is used as the leaf node in the device list hierarchy, displaying individual POS device information with a select button.
    /// </remarks>
    private class RegisteredDeviceListItem
    {
        /// <summary>
        /// Gets the POS device configuration item associated with this registered device
        /// </summary>
        /// <value>
        /// The device configuration that contains the device details and settings
        /// </value>
        public Com.PosDeviceConfigurationItemDto Device { get; }

        /// <summary>
        /// Gets the display text for the device, returns the device ID
        /// </summary>
        /// <value>
        /// The device ID used as the display text in the panel bar
        /// </value>
        public string Text => Device.Id;

        /// <summary>
        /// Gets the navigation URL for the item. Always returns null as device items are not navigable
        /// </summary>
        /// <remarks>
        /// This property is required for the PanelBarBinding but intentionally returns null since
        /// device items in the device list are display-only and don't have navigation capabilities
        /// </remarks>
        public string? NavigationUrl => null;

        /// <summary>
        /// Initializes a new instance of the RegisteredDeviceListItem class
        /// </summary>
        /// <param name="device">The POS device configuration item to be associated with this list item</param>
        public RegisteredDeviceListItem(Com.PosDeviceConfigurationItemDto device)
        {
            Device = device;
        }
    }

    /// <summary>
    /// Reference to the rendered panel bar component
    /// </summary>
    private TelerikPanelBar gridRef = null!;

    /// <summary>
    /// Localization service for retrieving localized text strings for the device list component
    /// </summary>
    /// <remarks>
    /// This injected service provides access to all localized UI text used throughout the device list,
    /// including panel headers, button labels, and informational messages.
    /// </remarks>
    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// MediatR mediator service injected into the component
    /// </summary>
    [Inject]
    private IMediator Mediator { get; set; } = null!;

    /// <summary>
    /// Gets or sets the collection of registered device groups used by the panel bar component
    /// </summary>
    /// <value>
    /// A list of RegisteredDeviceGroup objects representing the hierarchical structure of companies and their devices
    /// </value>
    private List<RegisteredDeviceGroup> PanelBarData { get; set; } = [];

    /// <summary>
    /// Gets or sets the collection of expanded items in the panel bar menu
    /// </summary>
    /// <value>
    /// An enumerable collection of expanded items, defaults to an empty array
    /// </value>
    public IEnumerable<object> ExpandedItems { get; set; } = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "regDevListContainer");
        // Each element written here carries the isolation scope attribute. Without it, the
        // component's scoped CSS rules do not match these elements.
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "h3");
        builder.AddAttribute(4, "class", "device-list-title");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, Loc.GetRegisteredDevicesListSalesPointList());
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "regDevList");
        builder.AddAttribute(9, CssScope);

        // The check is made on Data rather than on PanelBarData. A company whose device list is
        // empty still counts, so the panel bar is shown even if it has no selectable devices.
        if (Data.Any())
        {
            builder.OpenComponent<TelerikPanelBar>(10);
            // The cast passes the list as IEnumerable<object>, the type used for ExpandedItems.
            // Expanded state is matched against these same group instances.
            builder.AddComponentParameter(11, "Data", (IEnumerable<object>)PanelBarData);
            builder.AddComponentParameter(12, "OnItemRender", new Action<PanelBarItemRenderEventArgs>(OnItemRenderHandler));
            builder.AddComponentParameter(13, "ExpandedItems", ExpandedItems);
            builder.AddComponentParameter(14, "ExpandedItemsChanged",
                EventCallback.Factory.Create<IEnumerable<object>>(this, (IEnumerable<object> value) => { ExpandedItems = value; }));
            builder.AddAttribute(15, "PanelBarBindings", (RenderFragment)RenderPanelBarBindings);
            // The reference is assigned only when the panel bar is rendered. While the no-devices
            // alert is shown, gridRef keeps its initial value.
            builder.AddComponentReferenceCapture(16, value => gridRef = (TelerikPanelBar)value);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "alert alert-danger");
            builder.AddAttribute(19, "role", "alert");
            builder.AddAttribute(20, CssScope);
            builder.AddContent(21, Loc.GetRegisteredDevicesListNoRegisters());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the panel bar bindings for the company level and the device level
    /// </summary>
    private void RenderPanelBarBindings(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PanelBarBinding>(0);
        // Level 0 binds the company groups and pulls their children from Items. Level 1 has no
        // ItemsField, so device rows are leaves and the tree stays at two levels.
        builder.AddComponentParameter(1, "Level", (int?)0);
        builder.AddComponentParameter(2, "TextField", "CompanyName");
        builder.AddComponentParameter(3, "ItemsField", "Items");
        // NavigationUrl is always null on both item types. This keeps rows from acting as links,
        // so selection happens only through the button.
        builder.AddComponentParameter(4, "UrlField", "NavigationUrl");
        builder.AddAttribute(5, "HeaderTemplate", (RenderFragment<object>)RenderCompanyHeader);
        builder.CloseComponent();

        builder.OpenComponent<PanelBarBinding>(6);
        builder.AddComponentParameter(7, "Level", (int?)1);
        // Device rows display Device.Id through Text. The custom header template replaces that
        // text with the premise and device identifiers.
        builder.AddComponentParameter(8, "TextField", "Text");
        builder.AddComponentParameter(9, "UrlField", "NavigationUrl");
        builder.AddAttribute(10, "HeaderTemplate", (RenderFragment<object>)RenderDeviceHeader);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the header of a company group in upper case when the group has devices
    /// </summary>
    private RenderFragment RenderCompanyHeader(object context) => builder =>
    {
        // Headers of groups without devices render nothing. An empty company therefore appears as
        // a blank panel item instead of a labelled one.
        if (context is RegisteredDeviceGroup group && group.HasChildren)
        {
            builder.OpenElement(0, "strong");
            builder.AddAttribute(1, CssScope);
            // ToUpper uses the current culture, so the casing of company names can differ between
            // locales.
            builder.AddContent(2, group.CompanyName.ToUpper());
            builder.CloseElement();
        }
    };

    /// <summary>
    /// Renders a device row with a select button and the premise and device identifiers
    /// </summary>
    private RenderFragment RenderDeviceHeader(object context) => builder =>
    {
        // The panel bar passes items as object. Anything other than a device item renders an empty
        // header instead of throwing.
        if (context is not RegisteredDeviceListItem item)
        {
            return;
        }

        var posDeviceModel = item.Device;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "regDevListItem");
        builder.AddAttribute(2, CssScope);

        builder.OpenComponent<SWhiteButton>(3);
        // The device is captured per row, so each button reports its own configuration item
        // through OnDeviceSelected. The lambda awaits the callback, which keeps exceptions from
        // the parent handler flowing back through the event.
        builder.AddComponentParameter(4, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnDeviceSelected.InvokeAsync(posDeviceModel)));
        builder.AddComponentParameter(5, "FillMode", "outline");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<TelerikIcon>(0);
            content.AddComponentParameter(1, "IconClass", "oi oi-monitor");
            content.CloseComponent();
            content.AddContent(2, Loc.GetRegisteredDevicesListSelect());
        }));
        builder.CloseComponent();

        // Raw markup spacing keeps a gap between the button and the identifier text.
        builder.AddMarkupContent(7, " ");

        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "style", "padding-left:15px");
        builder.AddAttribute(10, CssScope);
        builder.AddContent(11, Loc.GetRegisteredDevicesListRegisters());
        builder.AddContent(12, " ");
        builder.OpenElement(13, "strong");
        builder.AddAttribute(14, CssScope);
        builder.AddContent(15, posDeviceModel.BusinessPremiseID);
        builder.CloseElement();
        builder.AddContent(16, " - ");
        builder.OpenElement(17, "strong");
        builder.AddAttribute(18, CssScope);
        builder.AddContent(19, posDeviceModel.ElectronicDeviceID);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Data is mapped into wrapper groups once, after the base initialization has run. Later
        // changes to Data are not reflected in PanelBarData, while the empty check in
        // BuildRenderTree still reads Data directly.
        PanelBarData = Data
            .Select(company => new RegisteredDeviceGroup()
            {
                CompanyName = company.CompanyName,
                Items = company.Items
                    .Select(device => new RegisteredDeviceListItem(device))
                    .ToList()
            })
            .ToList();
        // Every group is expanded on first render, so all devices are visible without clicking a
        // company. The panel bar's ExpandedItemsChanged callback replaces this value afterwards,
        // and the assignment must follow the one to PanelBarData so the references match the bound
        // data.
        ExpandedItems = PanelBarData;
    }

    /// <summary>
    /// Event handler for panel bar item rendering customization
    /// </summary>
    /// <param name="args">The event arguments containing the item to be rendered and customization properties</param>
    /// <remarks>
    /// This method applies custom CSS styling to panel bar items during rendering for specific styling requirements.
    /// </remarks>
    private void OnItemRenderHandler(PanelBarItemRenderEventArgs args)
    {
        // Every item, at both levels, gets the same class. Styling that differs between companies
        // and devices has to come from the nested markup.
        args.Class = $"regDevListRenderedItem";
    }
}
