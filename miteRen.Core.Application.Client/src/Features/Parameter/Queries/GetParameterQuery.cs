/*
 * Holds the filters for looking up a single parameter, answered as a Result<ParameterDto>.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.Parameter.Queries;
public class GetParameterQuery : IRequest<Result<ParameterDto>>
{
    /// <summary>
    /// Gets and set the parameter name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Unlike ParameterDto, these string filters have no initializer, so an unset filter is null
    /// rather than empty.
    /// </summary>
    public string UserId { get; set; }

    public string BusinessPremiseId { get; set; }

    public string ElectronicDeviceId { get; set; }

    public PresetViewMode? PresetViewMode { get; set; }
}
