/*
 * Identifies the running platform as Windows to code that depends on IPlatformInfo.
 */
using miteRen.Common.Enumerations;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Platforms.Windows.Services
{
    public class PlatformInfoWindows : IPlatformInfo
    {
        public PlatformId Id => PlatformId.Windows;
    }
}
