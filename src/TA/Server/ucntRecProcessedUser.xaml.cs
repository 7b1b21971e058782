/*
 * Shows the newest successful transactions still pending a geo status, at most TOP_RECENT_THREE of
 * them, read from the transaction log and sorted newest first by PhotoTimestampInUtc.
 * RefreshRecentUserActivities loads and trims the rows and assigns them as the grid's DataContext.
 * That fires DGResult_DataContextChanged, which switches between the grid and the "None" text. The
 * View All link opens the full log window as a modal dialog over ParentWindow, guarded by a shared
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TA.Server.Classes;
using TA.Server.Windows;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntRecProcessedUser.xaml
    /// </summary>
    public partial class ucntRecProcessedUser : UserControl
    {
        /// <summary>
        /// Used as owner of the log window, so the dialog centers over it.
        /// </summary>
        Window _parentWindow;
        public Window ParentWindow
        {
            get { return _parentWindow; }
            set { _parentWindow = value; }
        }

        public ucntRecProcessedUser()
        {
            InitializeComponent();
        }

        private void TxbViewAll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Refuses to open while the shared flag says a menu window is already open.
            if (AAESConstants.IsMenuItemAlreadyOpened) return;

            try
            {
                TA.Server.Windows.WndServerLogs _wndLogs = new WndServerLogs(AAESConstants.CMSTransLog);
                _wndLogs.ShowInTaskbar = false;
                _wndLogs.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _wndLogs.Owner = _parentWindow;
                // Set just before ShowDialog, which blocks until the window closes; the finally
                // clears it after a close or an error.
                TA.TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = true;
                _wndLogs.ShowDialog();
            }
            catch (Exception ex)
            {
                // Logs the exception under the current method's name, read from the stack frame,
                // then tells the user the log could not be opened.
                ApplicationLog.Write(ApplicationLog.LogTypes.exception,ApplicationLog.Modules.ta_server,new StackFrame(0).GetMethod().Name, string.Empty, ex);
                MessageBox.Show(AAESConstants.MsgTryAccessLog, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally 
            {
                TA.TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false; 
            }
        }

        private void DGResult_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Expects the new DataContext to be a DataTable; RefreshRecentUserActivities always
            // assigns one.
            if (((DataTable)e.NewValue).Rows.Count > 0)
            {
                TxbNone.Visibility = System.Windows.Visibility.Collapsed;
                DGResult.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                TxbNone.Visibility = System.Windows.Visibility.Visible;
                DGResult.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void txtRefresh_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RefreshRecentUserActivities();
        }

        /// <summary>
        /// Refreshes the Recent user activities.
        /// </summary>
        public void RefreshRecentUserActivities()
        {
            // Does nothing when logs are not available, leaving whatever is already shown.
            if (TA.TAES.Common.AAESConstants.IsLogsAvailable)
            {
                try
                {
                    ServerLogs objServerLog = new ServerLogs();

                    objServerLog.FilterOptions.StoreId = "";
                    // The date range code comes from the grid's Tag, which the markup sets to "1".
                    objServerLog.FilterOptions.DateRangeCode = DGResult.Tag.ToString();
                    objServerLog.FilterOptions.HourRangeCode = "0";
                    objServerLog.FilterOptions.MinuteRangeCode = "0";

                    objServerLog.FilterOptions.FilterAttributes = new Dictionary<String, String>
                    {
                        {AAES_Constant_Strings.TRANS_RESULT_TAG, AAES_Constant_Strings.SUCCESS},
                        {AAES_Constant_Strings.GEO_STATUS_TAG, AAES_Constant_Strings.PENDING}
                    };

                    //Get the Transactions List which can be viewed as grid
                    string _filePath = Routines.GetApplicationPath() + @"\Logs\" + AAESConstants.CMSTransLogFileName;
                    DataTable _dt = null;
                    // Starts from a null table, so the result of LoadLogEntries is the only source
                    // of rows.
                    _dt = objServerLog.LoadLogEntries(_filePath, _dt);

                    DataView dv = new DataView(_dt);
                    if (_dt != null && _dt.Rows.Count > 0)
                    {
                        // Sorting newest first lets Take keep the latest entries; with ten rows,
                        // the first TOP_RECENT_THREE after sorting are the ones with the greatest
                        // PhotoTimestampInUtc.
                        dv.Sort = "PhotoTimestampInUtc DESC";
                        DGResult.DataContext = dv.ToTable().AsEnumerable().Take(AAESConstants.TOP_RECENT_THREE).CopyToDataTable<DataRow>();
                    }
                    else
                    {
                        // With no rows the DataContext is not changed, so the visibility handler
                        // does not fire and the views are switched here directly.
                        TxbNone.Visibility = System.Windows.Visibility.Visible;
                        DGResult.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged; the display keeps its previous state.
                    ApplicationLog.Write(ApplicationLog.LogTypes.exception, ApplicationLog.Modules.ta_server, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                }
            }
        }



    }
}
