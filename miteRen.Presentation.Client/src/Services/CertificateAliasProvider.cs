/*
 * Reads FURS certificate settings from the current POS device in the app context. Every member
 * falls back when there is no context or no device: an empty alias, false, or a completed task
 * holding null. GetServerCertificate asks the certificate provider only when the device uses a
 * server certificate.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Services;

public class CertificateAliasProvider(IPosAppContext appContext, ICertificateProvider certificateProvider) : ICertificateAliasProvider
{
    public string GetFURSCertificateAlias()
    {
        if
        (
            appContext.HasContext &&
            appContext.CurrentPosDevice is not null 
        )
        {
            return appContext.CurrentPosDevice.CertificateAliasID;
        }

        return "";
    }
    public bool UsingServerCertificate()
    {
        return
        (
            appContext.HasContext &&
            appContext.CurrentPosDevice is not null &&
            appContext.CurrentPosDevice.UsesServerCertificate
        );
    }

    public Task<FURSCertificateDto> GetServerCertificate()
    {
        if
        (
            appContext.HasContext &&
            appContext.CurrentPosDevice is not null &&
            appContext.CurrentPosDevice.UsesServerCertificate
        )
        {
            return certificateProvider.GetCertFromParams();
        }

        return Task.FromResult<FURSCertificateDto>(null!);
    }
}
