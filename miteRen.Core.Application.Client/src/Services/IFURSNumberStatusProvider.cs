/*
 * Reports the FURS number status and returns the last local FURS number as an int.
 */
using miteRen.Common.DTOs;

namespace miteRen.Core.Application.Client.Services;
public interface IFURSNumberStatusProvider
{
    Task<FURSNumberStatusDto> GetFURSNumberStatus();

    Task<int> GetLastLocalFURSNumber();
}
