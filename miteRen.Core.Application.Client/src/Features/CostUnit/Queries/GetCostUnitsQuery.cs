/*
 * Parameterless MediatR request answered with a Result holding a list of CostUnitDto.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using System.Collections.Generic;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CostUnit.Queries;

public class GetCostUnitsQuery : IRequest<Result<List<CostUnitDto>>>;
