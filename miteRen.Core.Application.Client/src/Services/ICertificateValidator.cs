/*
 * Contract that checks an X.509 certificate asynchronously and returns its validity, optional
 * expiration date and a message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;


using System.Security.Cryptography.X509Certificates;

namespace miteRen.Core.Application.Client.Services;

public interface ICertificateValidator
{
    Task<CertificateValidityDto> ValidateCertificate(X509Certificate2 certificate);
}
