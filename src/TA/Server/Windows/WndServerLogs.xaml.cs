using System;
using System.Windows;
using TA.Server.Classes;
using TA.TAES.Common;
namespace TA.Server.Windows
{
    /// <summary>
    /// Every entry of a transaction log through ServerLogs, filtered by user name, status and dates.
    /// </summary>
    public partial class WndServerLogs : Window
    {
        String LogPath;

        /// <summary>
        /// AAESConstants.CMSTransLog opens the user-activity log; any other value is the request count
        /// of the repository log.
        /// </summary>
        public WndServerLogs(int totalRequest)
        {
            InitializeComponent();
            if (totalRequest == AAESConstants.CMSTransLog)
                LogPath = Routines.GetApplicationPath() + @"\Logs\" + AAESConstants.CMSTransLogFileName;
            else
            {
                LogPath = Routines.GetApplicationPath() + "\\" + AAESConstants.RMSTransLogFileName;
                TxbTotal.Text = "Total requests: " + totalRequest;
            }
            LoadLogs();
        }

        private void LoadLogs()
        {
            ServerLogs xmlProcess = new ServerLogs();
            // ServerLogs has set the thread's short date pattern, which it parses the dates with.
            xmlProcess.FilterOptions.UserName = String.IsNullOrWhiteSpace(TxtUserName.Text) ? "All" : TxtUserName.Text.Trim();
            xmlProcess.FilterOptions.Status = String.IsNullOrWhiteSpace(CmbStatus.Text) ? "All" : CmbStatus.Text.Trim();
            xmlProcess.FilterOptions.FromDate = DpFromDate.SelectedDate.HasValue ? DpFromDate.SelectedDate.Value.ToShortDateString() : "";
            xmlProcess.FilterOptions.ToDate = DpToDate.SelectedDate.HasValue ? DpToDate.SelectedDate.Value.ToShortDateString() : "";
            DGLogs.DataContext = xmlProcess.LoadLogEntries(LogPath, null);
        }

        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            LoadLogs();
        }
    }
}
