/*
 * Finds which processes hold a given file open, using the Windows Restart Manager, and can stop
 * such a process. FindLockingProcesses opens a session, registers the one path, queries the
 * affected processes in two calls, maps their ids to Process objects and always ends the session.
 * TryGracefulStop then asks a process to close its main window and kills it if that does not work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;

namespace miteRen.Common.Helpers;

/*
 * Helper for processes. Helps with killing process that currently blocks file deletion.
 */
public static class ProcessHelper
{
    /// <summary>
    /// P/Invoke declarations for the Restart Manager; the code treats a return of 0 as success and
    /// any other value as an error code.
    /// </summary>
    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
    private static extern int RmRegisterResources(uint pSessionHandle,
        uint nFiles,
        string[] rgsFilenames,
        uint nApplications,
        IntPtr rgApplications,
        uint nServices,
        string[] rgsServiceNames);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmGetList(uint dwSessionHandle,
        out uint pnProcInfoNeeded,
        ref uint pnProcInfo,
        [In][Out] RM_PROCESS_INFO[] rgAffectedApps,
        ref uint lpdwRebootReasons);

    [DllImport("rstrtmgr.dll")]
    private static extern int RmEndSession(uint pSessionHandle);

    public static List<System.Diagnostics.Process> FindLockingProcesses(string path)
    {
        // The Restart Manager exists only on Windows, so other platforms get an empty list without
        // any native call.
        if (!OperatingSystem.IsWindows()) return [];

        // A new GUID is the session key, so concurrent calls get separate sessions.
        var key = Guid.NewGuid().ToString();
        var result = RmStartSession(out var session, 0, key);
        if (result != 0)
            throw new Exception("Could not start Restart Manager session. Error code: " + result);

        try
        {
            string[] resources = [path];
            result = RmRegisterResources(session, (uint)resources.Length, resources, 0, IntPtr.Zero, 0, []);
            if (result != 0)
                throw new Exception("Could not register resource. Error code: " + result);

            uint pnProcInfo = 0, lpdwRebootReasons = 0;
            // The first call passes an empty array to learn how many entries are needed; a result
            // of 0 here means no process holds the file, and the method falls through to the empty
            // list.
            result = RmGetList(session, out var pnProcInfoNeeded2, ref pnProcInfo, [], ref lpdwRebootReasons);

            // On code 234 the method sizes the array to pnProcInfoNeeded2 and queries again; any
            // other result, including a failure on the second call, yields an empty list.
            if (result == 234)
            {
                var processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded2];
                pnProcInfo = pnProcInfoNeeded2;
                result = RmGetList(session, out var pnProcInfoNeeded3, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
                if (result == 0)
                {
                    var processes = new List<System.Diagnostics.Process>();
                    foreach (var t in processInfo)
                    {
                        var info = t;
                        // A process can exit between the query and this lookup; GetProcessById
                        // then throws ArgumentException and the entry is skipped.
                        try
                        {
                            var process = System.Diagnostics.Process.GetProcessById(info.Process.dwProcessId);
                            processes.Add(process);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }

                    return processes;
                }
            }

            return [];
        }
        finally
        {
            // Runs even when registration throws, so no session stays open.
            RmEndSession(session);
        }
    }

    /// <summary>
    /// Returns true when the process is null, already exited, closed within waitMilliseconds, or
    /// killed; any exception while closing or killing gives false.
    /// </summary>
    public static async Task<bool> TryGracefulStop(System.Diagnostics.Process proc, int waitMilliseconds = 5000)
    {
        if (proc == null || proc.HasExited) return true;

        try
        {
            // CloseMainWindow returns false for a process without a main window, which then goes
            // straight to Kill; the wait after Kill has no timeout.
            if (proc.CloseMainWindow() && proc.WaitForExit(waitMilliseconds)) return true; // neka app a ne tok cist server

            proc.Kill();
            await proc.WaitForExitAsync();
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Sequential layout, fixed 256- and 64-character Unicode strings and a 4-byte BOOL match the
    /// native entry, so arrays of this struct marshal directly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct RM_PROCESS_INFO
    {
        public RM_UNIQUE_PROCESS Process;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strAppName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strServiceShortName;

        public uint ApplicationType;
        public uint AppStatus;
        public uint TSSessionId;

        [MarshalAs(UnmanagedType.Bool)] public bool bRestartable;
    }

    /// <summary>
    /// The process id plus the start time identify one process instance; only the id is read here.
    /// </summary>
    private struct RM_UNIQUE_PROCESS
    {
        public int dwProcessId;
        public FILETIME ProcessStartTime;
    }
}
