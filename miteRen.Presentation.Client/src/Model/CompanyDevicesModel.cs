/*
 * Groups a company's POS device configuration items with the company's name and icon for display.
 */
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;

namespace miteRen.Presentation.Client.Model;

public class CompanyDevicesModel
{
    public string CompanyId { get; set; } = string.Empty;
    public string CompanyName { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public string IconClass { get; set; } = string.Empty;
    public List<PosDeviceConfigurationItemDto> Items { get; set; } = new();

    /// <summary>
    /// False when Items has been set to null or holds no items.
    /// </summary>
    public bool HasChildren
    {
        get { return Items != null && Items.Count > 0; }
    }
}
