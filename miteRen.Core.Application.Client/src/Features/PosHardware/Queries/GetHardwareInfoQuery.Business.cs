/*
 * Parameterless query whose result wraps a PosHardwareInfoDto; its handler is declared with the
 * count query.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries;

public class GetHardwareInfoQuery : IRequest<Result<PosHardwareInfoDto>>;
