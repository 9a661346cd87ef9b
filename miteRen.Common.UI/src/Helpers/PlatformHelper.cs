/*
 * Maps the current operating system to a Platform value; only Windows and Android are detected,
 * and any other system, iOS included, reports Browser.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.UI.Helpers
{
    public static class PlatformHelper
    {
        public static Platform Platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                    return Platform.Windows;

                if (OperatingSystem.IsAndroid())
                    return Platform.Android;

                return Platform.Browser;
            }
        }
    }
}
