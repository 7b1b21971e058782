using System.Windows;

namespace TA.Server
{
    /// <summary>
    /// The repository's folder tree and the files of the selected folder. ucntRepProcessServer fills both and handles
    /// the events below; each is raised with this window as sender.
    /// </summary>
    public partial class wndTaskManager : Window
    {
        public event RoutedEventHandler DeleteSelectedFiles;
        public event RoutedEventHandler FolderContextNewFolderClick;
        public event RoutedEventHandler FolderContextRenameFolderClick;
        public event RoutedEventHandler FolderContextDeleteFolderClick;

        public wndTaskManager()
        {
            InitializeComponent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedFiles?.Invoke(this, e);
        }

        private void mnuNewFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderContextNewFolderClick?.Invoke(this, e);
        }

        private void mnuRenameFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderContextRenameFolderClick?.Invoke(this, e);
        }

        private void mnuDeleteFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderContextDeleteFolderClick?.Invoke(this, e);
        }
    }
}
