/*
 * Constants, shared flags and counts of the server manager, and the help and folder-filter helpers.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TA.TAES.Common
{
    public static class AAESConstants
    {
        /// <summary>
        /// TAServer and PRODUCT_NAME hold the same text; the windows shown here use TAServer for
        /// titles and messages.
        /// </summary>
        public const string TAServer = "TA Server";
        public const string PRODUCT_NAME = "TA Server";
        public const string ACTIVEDIR = "Active Directory";
        public const string TASServiceName = "TASServer";
        public const string PRODUCT_REPOSITORY_DIR = "Repository";
        public const string PRODUCT_SUBDIR = "Product";
        public const string LicenseFileName = "TAServerLicense.xml";
        public const string COMMANDLINEARGNAME = "/adduser";
        public const string CLIENTAPPPATH = "TAClient.exe";
        public const string SERVERADMIN = "ServerAdmin";
        public const string RMSTransLogFileName = "RMSTransLog.xml";
        public const string CMSTransLogFileName = "CMSTransLog.xml";
        /// <summary>
        /// WndServerLogs compares its argument to -1 to open the user-activity log. Any other
        /// value, 0 included, opens the repository log and shows that total.
        /// </summary>
        public const int CMSTransLog = -1;
        public const int TOP_RECENT_THREE = 3;
        /// <summary>
        /// Leading and trailing spaces let a number be joined on each side: 3 + this + 10 reads "3
        /// licences used out of 10".
        /// </summary>
        public const string TotalLicencesUsedAre = " licences used out of ";
        public const string TotalLicensesLeftAre = "No licences left";
        public const string OutOfClientsAllowedAre = " clients used out of allowed ";
        public const string MenuClientManager = "Client Manager";
        public const string MenuSettings = "Settings";
        public const string MenuInstallLicense = "Install License";
        public const string MenuServerHelp = "Help";
        public const string MenuAboutServer = "About";
        public const string MenuFeedbkFrm = "Feedback";
        /// <summary>
        /// Like MsgApplicationDirectoryNotFound, this has one {0} slot that string.Format fills.
        /// </summary>
        public const string MsgADDetailsNotProvided = "These Active Directory details are missing: {0}";
        public const string MsgTryAccessLog = "The log could not be read. Please try again.";
        public const string MsgSetNonSystemDriveX = "The application folder cannot be moved to the system drive or on a 32-bit system.";
        public const string MsgTryDeferentDrive = "Please choose a folder on another drive.";
        public const string MsgEnterValidLocation = "Please enter a valid location.";
        public const string MsgAlreadyExistsXTryAnotherLocation = "The folder already exists.";
        public const string MsgDoYouContinue = "Do you want to continue?";
        public const string MsgAccessDenied = "Access to the location was denied.";
        public const string MsgInvalidPath = "The path is not valid.";
        public const string MsgErrorWhileCreating = "The application folder could not be created.";
        public const string MsgApplicationDirectoryNotFound = "The application folder {0} was not found.";
        public const string MsgSomeFilesAreNotCopiedTryAgain = "Some files were not copied. Please try again.";
        /// <summary>
        /// Read once, when the class is first used, hence static readonly rather than const; it
        /// falls back to "C:" when SystemDrive is unset.
        /// </summary>
        public static readonly string LOCAL_DRIVE_LETTER = Environment.GetEnvironmentVariable("SystemDrive") ?? "C:";
        public const string TEST_FILE_EXT = ".tst";
        public const string TAESERVER_EXE = "TA.TAES.Server";
        public const string ALL_FILES = "*.*";
        /// <summary>
        /// Keys of the setting file beside the executable; Routines.GetApplicationPath reads
        /// ST_CURR_APP_PATH from it.
        /// </summary>
        public const string ST_CURR_APP_PATH = "CurrentApplicationPath";
        public const string ST_PREV_APP_PATH = "PreviousApplicationPath";
        public const string ST_RESTATURING_APP_AGAIN = "RestartingApplicationAgain";
        // Empty, so DeleteOldPath's IsNullOrEmpty check skips a previous path already cleaned up.
        public const string VALUE_NA = "";

        /// <summary>
        /// ucntManageFolders strips AppPath.Length + 1 characters from folder paths, so AppPath
        /// must be set, must prefix those paths and must end without a separator.
        /// </summary>
        public static string AppPath { get; set; }
        public static bool IsMenuItemAlreadyOpened { get; set; }
        public static bool IsBusy { get; set; }
        /// <summary>
        /// Checks the disk on each read; the path matches the one WndServerLogs opens for
        /// CMSTransLog.
        /// </summary>
        public static bool IsLogsAvailable { get { return File.Exists(Routines.GetApplicationPath() + @"\Logs\" + CMSTransLogFileName); } }
        /// <summary>
        /// CMSBusiness sets this on every load and save to the count of all stored clients, active
        /// or not.
        /// </summary>
        public static int TotalLicenseUsed { get; set; }
        public static int DevLicenseUsed { get; set; }

        /// <summary>
        /// Opens Help\index.html beside the executable at the topic (the part after any '#') in the default browser.
        /// </summary>
        public static void ShowHelp(int helpId, string topic)
        {
            // Only the log message uses helpId. A null topic throws inside the try and is logged,
            // not raised to the caller.
            try
            {
                string _page = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help"), "index.html");
                // IndexOf gives -1 when there is no '#', so Substring(0) keeps the whole topic:
                // "a.html#intro" and "intro" both give #intro. UseShellExecute hands the file URI
                // to the default browser.
                Process.Start(new ProcessStartInfo(new Uri(_page).AbsoluteUri + "#" + topic.Substring(topic.IndexOf('#') + 1)) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.WPFServer, "ShowHelp", "Help " + helpId + " could not be opened.", ex);
            }
        }

        /// <summary>
        /// False for hidden or system folders.
        /// </summary>
        public static bool IsValidDirectory(string name, string parentPath)
        {
            // If either Hidden or System is set, the mask test fails. A folder with neither flag
            // gives 0 and counts as valid.
            return (new DirectoryInfo(Path.Combine(parentPath, name)).Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0;
        }
    }
}
