/*
 * Query for a list of ParameterDto, filtered by optional values.
 */
using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;

namespace miteRen.Core.Application.Client.Features.Parameter.Queries;

public class GetParametersQuery : IRequest<Result<List<ParameterDto>>>
{
    /// <summary>
    /// Every filter here is nullable and left null when the caller does not set it.
    /// </summary>
    public string? Name { get; set; }
    public string? UserId { get; set; }
    public string? BusinessPremiseId { get; set; }
    public string? ElectronicDeviceId { get; set; }
    public PresetViewMode? PresetViewMode { get; set; }

}
