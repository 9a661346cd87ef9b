namespace miteRen.Core.Application.Client.Features.PosParameter.Service;

/// <summary>
/// Names of the device's common parameters, used through nameof as the stored parameter name.
/// </summary>
public enum PosParameterName
{
    /// <summary>How many times the user has skipped the offered client update.</summary>
    UpdateSkip
}
