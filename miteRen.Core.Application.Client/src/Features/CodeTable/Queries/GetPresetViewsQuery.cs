/*
 * Request for the preset views, answered with a Result wrapping a list of PresetViewDto.
 */
using System.Collections.Generic;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetPresetViewsQuery: IRequest<Result<List<PresetViewDto>>>
    {
    }
}
