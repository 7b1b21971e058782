using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;
using TA.TAES.Common;
using System.Data;
using TA.Server.Classes;
using System.Windows.Input;
namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntRecProcessed.xaml
    /// </summary>
    public partial class ucntRecProcessed : UserControl
    {
        public int TotalRequest { get; set; }
        public Window ParentWindow { get; set; }
        public ucntRecProcessed()
        {
            InitializeComponent();
        }

   

        /// <summary>
        /// IsMenuItemAlreadyOpened is a shared guard so only one log window opens at a time; it is
        /// cleared in finally even when ShowDialog throws.
        /// </summary>
        private void ViewLogs_MouseDown(object sender, MouseButtonEventArgs e)
        { 
            if(!AAESConstants.IsMenuItemAlreadyOpened)
            {
                try
                {
                    Windows.WndServerLogs log = new Windows.WndServerLogs(TotalRequest); 
                    log.ShowInTaskbar = false;
                    log.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    log.Owner = this.ParentWindow;
                    AAESConstants.IsMenuItemAlreadyOpened = true;
                    log.ShowDialog();
                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
                    System.Windows.MessageBox.Show(ex.Message, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    
                    AAESConstants.IsMenuItemAlreadyOpened = false;
                }
            }
            
           
        }

        private void DGResult_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes DataContext is always set to a DataTable; a null or other type
            // throws here.
            if (((DataTable)e.NewValue).Rows.Count > 0)
            {
                TxbNone.Visibility = Visibility.Collapsed;
                DGResult.Visibility = Visibility.Visible;
            }
            else
            {
                TxbNone.Visibility = Visibility.Visible;
                DGResult.Visibility = Visibility.Collapsed;
            }
        }

        private void RefresRecentRec_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RefreshRecentActivities();
        }

        public void RefreshRecentActivities()
        {
            // A refresh is skipped while IsBusy is set.
            if (AAESConstants.IsBusy) return;
            try
            {
                ServerLogs xmlProcess = new ServerLogs();
                // An empty FromDate turns date filtering off, so every matching entry is read.
                xmlProcess.FilterOptions.FromDate = "";
                xmlProcess.FilterOptions.SelectedColumns = DGResult.Tag.ToString();
                xmlProcess.FilterOptions.UserName = "All";
                xmlProcess.FilterOptions.Status = "All";
                // Only entries whose PartyID is one of these values are listed; an empty
                // dictionary would list nothing.
                xmlProcess.FilterOptions.SharedRecList = new Dictionary<string, string>();
                xmlProcess.FilterOptions.SharedRecList.Add("CBP", "1000000086");
                xmlProcess.FilterOptions.SharedRecList.Add("SRB", "1000000083");
                xmlProcess.FilterOptions.SharedRecList.Add("ICV", "1000000082");
                xmlProcess.FilterOptions.SharedRecList.Add("AD3", "1000000081");

                string TransactionLogPath = Routines.GetApplicationPath() + "\\" + AAESConstants.RMSTransLogFileName;
                DataTable dt = null;

                dt = xmlProcess.LoadLogEntries(TransactionLogPath, dt);

                DataView dv = new DataView(dt);
                if (dt != null && dt.Rows.Count > 0)
                {
                    dv.Sort = "Time DESC";
                    // Shows the three newest entries by full timestamp, while TotalRequest counts
                    // every match and is passed to the full log window.
                    DGResult.DataContext = dv.ToTable().AsEnumerable().Take(AAESConstants.TOP_RECENT_THREE).CopyToDataTable();
                    TotalRequest = dt.Rows.Count;
                }
                else
                {
                    TotalRequest = 0;
                    TxbNone.Visibility = Visibility.Visible;
                    DGResult.Visibility = Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }
    }
}
