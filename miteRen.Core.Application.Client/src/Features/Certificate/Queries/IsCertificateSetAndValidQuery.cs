/*
 * Parameterless MediatR request whose handler answers with a CertificateValidityResponseModel.
 */
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Certificate.Queries;

public class IsCertificateSetAndValidQuery : IRequest<CertificateValidityResponseModel>
{
}
