/*
 * Declares a MediatR request with no fields whose response is a Result holding a list of
 * RegisterExpenseTypeDto, so sending it passes no parameters.
 */
using System.Collections.Generic;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetRegisterExpenseTypesQuery : IRequest<Result<List<RegisterExpenseTypeDto>>>
    {
    }
}
