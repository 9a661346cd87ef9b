using miteRen.Common.Enumerations;

namespace miteRen.Core.Application.Client.Features.Parameter.DTOs;
/// <summary>
/// Holds one parameter row: its name and value, plus the company, premise, device and user it
/// belongs to.
/// </summary>
public class ParameterDto
{
    /// <summary>
    /// The identifier element: “Id”.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// The business data element: “ParameterName”.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// The business data element: “ParameterValue”.
    /// </summary>
    public string Value { get; set; } = string.Empty;
    /// <summary>
    /// The relationship element “BackendCompanyId”.
    /// </summary>
    public string BackendCompanyId { get; set; } = string.Empty;
    /// <summary>
    /// The relationship element “ElectronicDeviceId”.
    /// </summary>
    public string ElectronicDeviceId { get; set; } = string.Empty;
    /// <summary>
    /// The relationship element “BuisnessPremiseId”.
    /// </summary>
    public string BuisnessPremiseId { get; set; } = string.Empty;
    /// <summary>
    /// The relationship element “UserId”.
    /// </summary>
    public string UserId { get; set; } = string.Empty;


    /// <summary>
    /// Nullable, so a parameter that is not tied to a view mode carries no mode at all.
    /// </summary>
    public  PresetViewMode? ViewMode { get; set; }
}
