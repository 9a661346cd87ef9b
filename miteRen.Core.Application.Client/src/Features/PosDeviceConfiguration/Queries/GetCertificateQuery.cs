/*
 * MediatR request holding three string identifiers, each empty by default, whose handler answers
 * with a Result wrapping a CertificateInfoDto.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetCertificateQuery : IRequest<Result<CertificateInfoDto>>
{
    public string CompanyID { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
}
