/*
 * Moves the server's installation folder to a new location in steps that each return an empty
 * string on success or message text on failure. The steps share the static NewApplicationPath and
 * OldApplicationPath. ValidatePath screens the target, CreateApplicationFolder and
 * CheckAccessOfApplicationPath prepare and probe it, and CloseApplications stops the running
 * server. TransferFiles and VerifyTransferFiles copy and check the tree, and UpdateSettingFile
 * records both paths and a restart flag in the settings file. RollBack removes a half-built
 * target that CreateApplicationFolder made, and DeleteOldPath, run on a later start, deletes the
 * previous folder that the settings file names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace TA.TAES.Common
{
    /// <summary>
    /// Every step reads the static fields below, so all instances act on the same move; an
    /// instance only remembers whether its CreateApplicationFolder made the folder, for RollBack.
    /// </summary>
    public class ApplicationPathMethods
    {
        #region Constants, Enums

        public static string UserName;
        public static string Password;
        public static bool IsChangeApplicationPath = false;
        /// <summary>
        /// Set by the caller before the steps run; every public step except CreateApplicationFolder
        /// reads it instead of taking a parameter.
        /// </summary>
        public static string NewApplicationPath;
        /// <summary>
        /// Read once when the type is first used, so it keeps the path the server was running from
        /// even after UpdateSettingFile records a new current path.
        /// </summary>
        public static string OldApplicationPath = Routines.GetApplicationPath();

        bool _isApplicationFolderCreated;
        #endregion

        #region Public Methods

        /// <summary>
        /// Verifies the New Application Path.
        /// </summary>
        /// <returns></returns>
        public string ValidatePath()
        {
            // On a 32-bit platform the move is refused with the same message as a system-drive
            // target, before the entered path is looked at.
            if (TA.TAES.Common.Routines.GetPlatformBits().Equals(32))
                return AAESConstants.MsgSetNonSystemDriveX + Environment.NewLine + AAESConstants.MsgTryDeferentDrive;

            if (string.IsNullOrEmpty(NewApplicationPath))
                return AAESConstants.MsgEnterValidLocation;

            // Catches input made only of blanks, such as "   ", which passes IsNullOrEmpty.
            if (NewApplicationPath.Trim().Length.Equals(0))
                return AAESConstants.MsgEnterValidLocation;

            // Only the parent part is tested: for "E:\Server" GetDirectoryName gives "E:\", and if
            // that contains the drive-letter constant the location is refused. A drive root has no
            // parent, so the root itself is tested.
            if ((Path.GetDirectoryName(NewApplicationPath) ?? NewApplicationPath).Contains(AAESConstants.LOCAL_DRIVE_LETTER))
            {
                return AAESConstants.MsgSetNonSystemDriveX + Environment.NewLine + AAESConstants.MsgTryDeferentDrive;
            }

            // An existing folder is reported with a question appended, so a non-empty result here
            // does not always mean the path is unusable; the caller decides whether to go on.
            if (Directory.Exists(NewApplicationPath))
                return AAESConstants.MsgAlreadyExistsXTryAnotherLocation + Environment.NewLine + AAESConstants.MsgDoYouContinue;

            return string.Empty;
        }

        /// <summary>
        /// Creates the Application Folder at the specified location.
        /// </summary>
        /// <param name="applicationPath">The application path.</param>
        /// <returns></returns>
        public string CreateApplicationFolder(string applicationPath)
        {
            try
            {
                // An existing folder is left as it is, so calling this twice gives the same
                // result, and RollBack leaves it in place.
                _isApplicationFolderCreated = !Directory.Exists(applicationPath);
                if (_isApplicationFolderCreated)
                    Directory.CreateDirectory(applicationPath);
            }
            catch (UnauthorizedAccessException)
            {
                // The specific catches must stay ahead of the general one, or every failure would
                // map to the generic creation message.
                return AAESConstants.MsgAccessDenied;
            }
            catch (DirectoryNotFoundException)
            {
                return AAESConstants.MsgInvalidPath;
            }
            catch (Exception)
            {
                return AAESConstants.MsgErrorWhileCreating;
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates a File at the specified Application Path, to Verify Access to the Application Path.
        /// </summary>
        /// <returns></returns>
        public string CheckAccessOfApplicationPath()
        {
            try
            {
                // The probe needs the folder to exist already, so CreateApplicationFolder has to
                // run first; otherwise the formatted not-found message comes back.
                if (!Directory.Exists(NewApplicationPath))
                    return string.Format(AAESConstants.MsgApplicationDirectoryNotFound, NewApplicationPath);

                // A new GUID name keeps the probe from colliding with or overwriting a file
                // already in the folder.
                string _fileName = Path.Combine(NewApplicationPath, Guid.NewGuid() + AAESConstants.TEST_FILE_EXT);
                File.WriteAllText(_fileName, string.Empty);

                // Pauses half a second between writing and deleting the probe, so each call takes
                // at least that long.
                Thread.Sleep(500);

                File.Delete(_fileName);

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any failure in writing or deleting, such as an access error, is returned as the
                // exception's own text.
                return ex.Message;
            }
        }

        /// <summary>
        /// Closes the server application, which is running at the old application path.
        /// </summary>
        /// <returns></returns>
        public string CloseApplications()
        {
            try
            {
                // KillProcessByName always returns an empty string, so this step reports text only
                // when an exception is thrown, for example by Kill.
                KillProcessByName(AAESConstants.TAESERVER_EXE);

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Transfers the Files/Folders from Old Applications to New Application Path.
        /// </summary>
        /// <returns></returns>
        public string TransferFiles()
        {
            try
            {
                // File.Copy is called without overwrite, so the copy stops at the first file that
                // already exists at the target and that exception's message is returned.
                return CopyDirectory(OldApplicationPath, NewApplicationPath);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Verify the file count copied from old application path to new application path.
        /// </summary>
        /// <returns></returns>
        public string VerifyTransferFiles()
        {
            try
            {
                // Lists every file in the old tree, subfolders included.
                string[] _oldfiles = Directory.GetFiles(OldApplicationPath, AAESConstants.ALL_FILES, SearchOption.AllDirectories);

                for (int i = 0; i < _oldfiles.Length; i++)
                {
                    // The target path is built by swapping the old root for the new one in the
                    // path string: with old "C:\App\" and new "E:\App\", "C:\App\Logs\a.txt" maps
                    // to "E:\App\Logs\a.txt".
                    string newfile = _oldfiles[i].Replace(OldApplicationPath, NewApplicationPath);

                    // Only presence is checked, not size or content, and the first missing file
                    // ends the check.
                    if (!File.Exists(newfile))
                        return AAESConstants.MsgSomeFilesAreNotCopiedTryAgain;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        // To Update Changes to Setting File

        /// <summary>
        /// Updates the Setting File, Updates Application Path to New Application Path and Restart Server Status.
        /// </summary>
        /// <param name="isRestartForNewAppPath">
        /// if set to <c>true</c> [is restart for new application path].
        /// </param>
        /// <returns></returns>
        public string UpdateSettingFile(bool isRestartForNewAppPath)
        {
            // Passes the shared static paths to the private overload, which does the writing.
            return UpdateSettingFile(NewApplicationPath, OldApplicationPath, isRestartForNewAppPath);
        }

        /// <summary>
        /// Rollbacks this instance.
        /// </summary>
        /// <returns></returns>
        public string RollBack()
        {
            try
            {
                // When the current application path already equals the new one, the move has taken
                // effect, so the new folder is the live installation and is left in place.
                if (NewApplicationPath.Equals(Routines.GetApplicationPath()))
                    return string.Empty;

                //Delete All the Contents of new Application Path Folder, only when this move created it
                if (_isApplicationFolderCreated && Directory.Exists(NewApplicationPath))
                    Directory.Delete(NewApplicationPath, true);

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the files and directories from one location to another.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <returns></returns>
        string CopyDirectory(string sourcePath, string destinationPath)
        {
            #region Transfer All Files

            // Files at this level are copied before the subfolders are recursed into; an exception
            // here or in a subfolder stops the copy and its message is returned, leaving a partial
            // tree that RollBack can remove.
            try
            {
                //If Destination Folder is NOT Exists, then it Creates a New One.
                if (!Directory.Exists(destinationPath))
                    Directory.CreateDirectory(destinationPath);

                //Get All Files Present in the Source Folder
                string[] _files = Directory.GetFiles(sourcePath);

                //Loop Through All the Files and Transfer to Destination Folder
                foreach (string _file in _files)
                {
                    //Get Only File Name
                    string name = Path.GetFileName(_file);

                    //Build the Destination File Path
                    string destFile = Path.Combine(destinationPath, name);

                    //Copy the File from Source to Destination Folder
                    File.Copy(_file, destFile);
                }

                //Get All Directories, Present in the Source Folder
                string[] _folders = Directory.GetDirectories(sourcePath);

                //Loop Through All the Folders and Transfer to Destination Folder
                foreach (string _folder in _folders)
                {
                    //Get Only Folder Name
                    string name = Path.GetFileName(_folder);

                    //Build the Destination Folder Path
                    string destDir = Path.Combine(destinationPath, name);

                    //Copy the Folder from Source to Destination Folder; a failure in it ends the copy
                    string _result = CopyDirectory(_folder, destDir);
                    if (!string.IsNullOrEmpty(_result))
                        return _result;

                    // Pumps the Windows Forms message queue after each subfolder, so a window on
                    // the calling thread can repaint during a long copy.
                    System.Windows.Forms.Application.DoEvents();
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            #endregion
        }

        /// <summary>
        /// Kills the application by name.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <returns></returns>
        string KillProcessByName(string processName)
        {
            // Allows up to seven passes: the loop condition increments tryCount before comparing,
            // so it stops once tryCount reaches 7, after at most about 3.5 seconds of sleep.
            int _maxTry = 6;
            Process[] _processes;
            int tryCount = 0;

            // The loop also ends once a lookup finds no process; a pass that kills the last one
            // needs one more pass to see that.
            do
            {
                _processes = Process.GetProcessesByName(processName);

                // Only the first matching process is killed per pass; with two server processes,
                // the second is handled on the next pass.
                if (_processes.Length > 0)
                    _processes[0].Kill();

                // Gives the killed process time to exit before the next lookup.
                Thread.Sleep(500);
            }
            while (!_processes.Length.Equals(0) && ++tryCount <= _maxTry);

            return string.Empty;
        }

        /// <summary>
        /// Updates the config setting.
        /// </summary>
        /// <param name="newApplicationPath">The new application path.</param>
        /// <param name="oldApplicationPath">The old application path.</param>
        /// <param name="isRestartForNewAppPath">
        /// if set to <c>true</c> [is restart for new application path].
        /// </param>
        /// <returns></returns>
        string UpdateSettingFile(string newApplicationPath, string oldApplicationPath, bool isRestartForNewAppPath)
        {
            try
            {
                string _settingFilePath = Routines.GetSettingFilePath();

                ConfigurationSettings _appConfig = new ConfigurationSettings();
                // One ConfigSection is reused for all three writes; each SetConfigSetting call
                // gets the name and value set just before it.
                ConfigSection _settings = new ConfigSection();

                //Update New Application Path as Current Application Path
                _settings.Name = AAESConstants.ST_CURR_APP_PATH;
                _settings.Value = newApplicationPath;
                _appConfig.SetConfigSetting(_settingFilePath, _settings);

                //Update Old Application Path as Previous Application Path
                _settings.Name = AAESConstants.ST_PREV_APP_PATH;
                _settings.Value = oldApplicationPath;
                _appConfig.SetConfigSetting(_settingFilePath, _settings);

                //Update Restart Value as True Or False ; may be Same Application Path set as New, Then avoid Restart
                if (newApplicationPath.ToLower().Equals(oldApplicationPath.ToLower())) isRestartForNewAppPath = false;
                // By this point the restart flag has been cleared if the two paths match ignoring
                // case, e.g. "E:\App" and "e:\app"; the stored text is "True" or "False", which
                // DeleteOldPath compares ignoring case.
                _settings.Name = AAESConstants.ST_RESTATURING_APP_AGAIN;
                _settings.Value = isRestartForNewAppPath.ToString();
                _appConfig.SetConfigSetting(_settingFilePath, _settings);

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Delete Old Path if any.
        /// </summary>
        public static void DeleteOldPath()
        {
            // Does nothing on 32-bit platforms, matching ValidatePath, which never lets a move
            // start there.
            if (TA.TAES.Common.Routines.GetPlatformBits().Equals(32)) return;

            string _settingFilePath = Routines.GetSettingFilePath();

            ConfigurationSettings _configSetting = new ConfigurationSettings();
            String _restratAgain = _configSetting.GetConfigSetting(_settingFilePath, AAESConstants.ST_RESTATURING_APP_AGAIN);

            // Only a stored restart flag equal to "true" in any case triggers cleanup; a missing
            // setting gives null and is skipped.
            if (_restratAgain != null && _restratAgain.ToLower().Equals("true"))
            {
                if (!string.IsNullOrEmpty(_configSetting.GetConfigSetting( _settingFilePath, AAESConstants.ST_PREV_APP_PATH)))
                {
                    try
                    {
                        string _oldpath = _configSetting.GetConfigSetting( _settingFilePath, AAESConstants.ST_PREV_APP_PATH);
                        // Keeps the folder the server now runs from when the previous and current
                        // paths are the same.
                        if (!_oldpath.Equals(Routines.GetApplicationPath()))
                            Directory.Delete(_oldpath, true);

                        ConfigSection _settings = new ConfigSection();
                        _settings.Name = AAESConstants.ST_PREV_APP_PATH;
                        // Replacing the previous path with the not-available marker stops later
                        // starts from deleting again; this write is skipped when the delete
                        // throws, so the next start tries again.
                        _settings.Value = AAESConstants.VALUE_NA;
                        _configSetting.SetConfigSetting(_settingFilePath, _settings);
                    }
                    catch
                    {
                        //Do Nothing, If any Error While deleting Old Path, Skip Deletion
                    }
                }
            }
        }
        #endregion
    }
}
