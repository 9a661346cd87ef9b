/*
 * Reports whether the current process runs under a Windows identity that belongs to the built-in
 * Administrators role.
 */
using System.Security.Principal;

namespace miteRen.Device.Windows.Helpers;

public static class ElevationHelper
{
    public static bool IsRunningAsAdministrator()
    {
        using WindowsIdentity identity = WindowsIdentity.GetCurrent();
        WindowsPrincipal principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }
}
