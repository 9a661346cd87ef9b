/*
 * GetCurrentVersion returns the current version synchronously as a VersionDto.
 */
using miteRen.Common.DTOs.Version;

namespace miteRen.Common.Interfaces;

public interface IVersionService
{
    VersionDto GetCurrentVersion();
}
