/*
 * Exposes a single read-only PlatformId value.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Services;

public interface IPlatformInfo
{
    PlatformId Id { get; }
}
