/*
 * Checks the typed name, then either creates a subfolder of _folderPath or renames _folderPath
 * inside its parent. After a rename it rewrites the client folder permissions through CMSBusiness
 * so they follow the new path. The window closes only when the folder was saved. On an error it
 * logs it, shows the message and stays open. ManageFolderClosed handlers can read
 * IsFolderSavedSuccessfully and IsNewFolder.
 */
using System;
using System.IO;
using System.Windows;
using TA.TAES.CMS.BL;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Asks for a folder name, then creates that folder inside folderPath (new folder) or renames folderPath to it.
    /// ManageFolderClosed is raised when the dialog closes, saved or not.
    /// </summary>
    public partial class ucntManageFolders : Window
    {
        private readonly string _folderPath;

        public event RoutedEventHandler ManageFolderClosed;

        public bool IsFolderSavedSuccessfully { get; private set; }

        public bool IsNewFolder { get; private set; }

        public ucntManageFolders(string caption, string folderPath, bool isNewFolder)
        {
            InitializeComponent();
            this.Title = caption;
            this._folderPath = folderPath;
            this.IsNewFolder = isNewFolder;
            if (!isNewFolder)
                txtFolderName.Text = Path.GetFileName(folderPath);
            this.Closed += (o, args) => ManageFolderClosed?.Invoke(this, new RoutedEventArgs());
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string _name = txtFolderName.Text.Trim();
            // For a rename the target sits beside the old folder: renaming Repo\A to B gives
            // Repo\B. For a new folder the target sits inside _folderPath.
            string _target = Path.Combine(IsNewFolder ? _folderPath : Path.GetDirectoryName(_folderPath), _name);
            // Directory.Exists on the target also rejects renaming a folder to its current name,
            // since that target is the folder itself.
            if (_name.Length == 0 || _name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Directory.Exists(_target))
            {
                MessageBox.Show("Please enter a valid folder name that is not used yet.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                if (IsNewFolder)
                    Directory.CreateDirectory(_target);
                else
                    Directory.Move(_folderPath, _target);
                // Set before the permission update, so the window still closes if that update
                // throws after the folder has already been moved.
                IsFolderSavedSuccessfully = true;
                // Client permissions name folders relative to AppPath, as ucntRepProcessServer.DeleteFolder passes them.
                if (!IsNewFolder)
                    new CMSBusiness().ReplaceDeleteFolderPermissions(_folderPath.Substring(AAESConstants.AppPath.Length + 1), _target.Substring(AAESConstants.AppPath.Length + 1), @"\");
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, "btnOk_Click", _target, ex);
                MessageBox.Show(ex.Message, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (IsFolderSavedSuccessfully)
                Close();
        }
    }
}
