/*
 * Shared helpers: the setting file beside the executable, the application path recorded there, and small string checks.
 */
using System;
using System.IO;

namespace TA.TAES.Common
{
    public static class Routines
    {
        public const string TEXT_MSG_ERROR_SERVER_UPGRADE = "The application path could not be changed.";
        public const string TEXT_MSG_SERVER_ROLLBACK = "The changes will be rolled back. Cause: ";
        public const string TEXT_MSG_SERVER_CLOSING_MSG = "The server closes in ";
        public const string TEXT_MSG_SERVER_CLOSING_MSG_1 = " seconds.";
        public const string TEXT_MSG_ERROR_UPDATING_CATALOG = "The repository catalog could not be updated.";
        public const string TEXT_MSG_SERVER_CLOSING = "The server is closing.";
        public const string TEXT_MSG_NONEXISTENT_SERVER = "The server service is not installed.";

        public static string GetSettingFilePath()
        {
            // BaseDirectory is the executable's folder, so the setting file stays put when the
            // application path changes.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TAServerSettings.config");
        }

        /// <summary>
        /// The current application path from the setting file, else TAOP_DB beside the executable's folder; no trailing separator.
        /// </summary>
        public static string GetApplicationPath()
        {
            // Read anew on each call, so a path saved with SetConfigSetting takes effect at once.
            // A missing file or key gives null and the default: an executable in D:\App\bin\ gives
            // D:\App\TAOP_DB.
            string _path = new ConfigurationSettings().GetConfigSetting(GetSettingFilePath(), AAESConstants.ST_CURR_APP_PATH);
            if (string.IsNullOrEmpty(_path))
                _path = Path.Combine(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/')).FullName, "TAOP_DB");
            // Trimming lets callers append @"\Logs\" and similar parts without doubling the
            // separator: "X\Data\" becomes "X\Data".
            return _path.TrimEnd('\\', '/');
        }

        public static string GetExtension(string fileName)
        {
            return Path.GetExtension(fileName);
        }

        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, giving 32 or 64 for the
        /// process, not for the operating system.
        /// </summary>
        public static int GetPlatformBits()
        {
            return IntPtr.Size * 8;
        }

        public static string GetProductTitle()
        {
            return AAESConstants.TAServer;
        }

        public static bool HasWhiteSpace(string text)
        {
            // Checks only space, tab, CR and LF; other Unicode spaces do not count here, unlike in
            // IsNullOrWhiteSpace.
            return text != null && text.IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) >= 0;
        }

        public static bool IsNullOrWhiteSpace(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
