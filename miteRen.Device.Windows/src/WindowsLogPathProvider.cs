/*
 * Returns the path of the logging database, miteRenLog.db in miteRen\Logs\Client under common
 * application data, creating that folder first so callers can open the file at once.
 */
using miteRen.Common.Interfaces.Logger;
using System.IO;

namespace miteRen.Device.Windows
{
    public class WindowsLogPathProvider : ILogPathProvider
    {
        public string GetDbFilePath()
        {
            var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            var folder = Path.Combine(programData, "miteRen", "Logs", "Client");

            var info = Directory.CreateDirectory(folder);

            return Path.Combine(info.FullName, "miteRenLog.db");
        }
    }
}
