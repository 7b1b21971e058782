/*
 * Appends entries to the log file under the application path's Logs folder; never throws.
 */
using System;
using System.IO;

namespace TA.TAES.Common
{
    public static class ApplicationLog
    {
        // Differently spelt members are aliases of one entry kind.
        public enum LogTypes { Error, ERROR = Error, Exception = Error, exception = Error }

        public enum Modules { Server, WPFServer = Server, TAServer = Server, ta_server = Server, CMS, Connectivity, UIDesigner }

        public static void Write(LogTypes type, Modules module, string method, string message, Exception ex)
        {
            try
            {
                string _folder = Path.Combine(Routines.GetApplicationPath(), "Logs");
                Directory.CreateDirectory(_folder);
                File.AppendAllText(Path.Combine(_folder, "ServerManager.log"),
                    string.Join(" | ", DateTime.Now.ToString("s"), type, module, method, message, ex) + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
