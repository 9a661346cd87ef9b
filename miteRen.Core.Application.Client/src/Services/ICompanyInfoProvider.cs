/*
 * Returns company info asynchronously and exposes a POS app context.
 */
using miteRen.Common.DTOs;

namespace miteRen.Core.Application.Client.Services;

public interface ICompanyInfoProvider
{
    Task<CompanyInfoDto> GetCompanyInfo();

    IPosAppContext AppContext { get; }
}
