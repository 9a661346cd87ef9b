/*
 * Platform starts with Undefined, so PlatformId.Windows is 0 while Platform.Windows is 1.
 */
namespace miteRen.Common.Enumerations
{
    public enum Platform
    {
        Undefined,
        Windows,
        Android,
        Browser
    }

    public enum PlatformId
    {
        Windows,
        Android
    }
}
