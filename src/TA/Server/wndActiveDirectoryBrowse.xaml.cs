/*
 * A WPF dialog that shows a list of directory users in a data grid and reports the user's choice
 * to its owner. The caller fills the grid through LoadData and listens for AddADUserClosed, which
 * both the OK and Close buttons raise. Afterwards the caller reads SelectedADUser. It holds the
 * row taken at the last OK press, so a session closed without OK leaves it null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for wndActiveDirectoryBrowse.xaml
    /// </summary>
    public partial class wndActiveDirectoryBrowse : Window
    {
        /// <summary>
        /// Both buttons raise this one event, so handlers tell OK from Close by checking
        /// SelectedADUser.
        /// </summary>
        public static readonly RoutedEvent AddADUserClosedEvent =
            EventManager.RegisterRoutedEvent("AddADUserClosed", RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler), typeof(wndActiveDirectoryBrowse));

        public wndActiveDirectoryBrowse()
        {
            InitializeComponent();
            // Starts as null so that closing before any OK press reports no choice.
            SelectedADUser = null;
            SetIcon();
        }

        public event RoutedEventHandler AddADUserClosed
        {
            add { AddHandler(AddADUserClosedEvent, value); }
            remove { RemoveHandler(AddADUserClosedEvent, value); }
        }

        public object SelectedADUser { get; set; }


        public void LoadData<T>(List<T> itemsource, string title)
        {
            // The grid takes the list through its DataContext, so any row type can be shown.
            dgAdUsers.DataContext = itemsource;
        }

        #region Private methods

        private void SetIcon()
        {
            try
            {
                // Only the first frame of the embedded icon is used; a failure is logged and
                // rethrown, so the constructor fails with it.
                IconBitmapDecoder ibdDecoder = new IconBitmapDecoder(new Uri("pack://application:,,,/MISServer;Component/Images/Form_Server.ico", UriKind.RelativeOrAbsolute),
                                                                        BitmapCreateOptions.None, BitmapCacheOption.Default);
                Icon = ibdDecoder.Frames[0];

            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Connectivity, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SelectedADUser = dgAdUsers.SelectedItem;
            // With no row selected the user gets a prompt and the event is not raised.
            if (SelectedADUser == null)
            {
                MessageBox.Show("Please select user from list to Create user manager or Create security role access", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else RaiseEvent(new RoutedEventArgs(AddADUserClosedEvent));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(AddADUserClosedEvent));
        }

        #endregion

        private void ImgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AAESConstants.ShowHelp(1050, "ADSearch");
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.F1)AAESConstants.ShowHelp(1050, "ADSearch");
        }

    }
}
