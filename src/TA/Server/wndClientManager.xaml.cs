/*
 * Drives a WPF window that lists the clients returned by CMSBusiness in a data grid, shows licence
 * totals, and lets the user add, edit or delete a client. A new client is entered either manually
 * (name and password) or from Active Directory, where a worker thread looks up the current domain
 * and a browse dialog picks the user. The grid, the add/edit panel GrdUAC and the fields
 * clientsInfo, _IsNew and selectedIndex are shared across handlers. Add and Edit clear the form,
 * set _IsNew and open the panel, which also attaches a guard that blocks grid selection changes.
 * Save and Cancel detach that guard and return to the list, with LoadInitialData refreshing counts
 * and rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using TA.TAES.Common;
using TA.TAES.CMS.BL;
using TA.TAES.CMS.BL.DataContract;
using ProcessMemory;

using PermissionsDC = TA.TAES.CMS.BL.DataContract.Permissions;
using System.Threading;
using System.Windows.Media;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for wndClientManager.xaml
    /// </summary>
    public partial class wndClientManager : Window
    {
        #region private members
        /// <summary>
        /// Source of the total and developer licence counts shown by InitUsedLicense; the total
        /// also caps how many clients Add allows.
        /// </summary>
        AAESLicense license;
        /// <summary>
        /// Filled by InitClientDetails from GetAllClients; its Value is bound to the grid and its
        /// count drives the add limit and the edit/delete icons. Value can be null, which every
        /// reader checks before counting.
        /// </summary>
        Result<List<ClientInfo>> clientsInfo;
        CMSBusiness cmsBusiness;

        /// <summary>
        /// Set by the Add and Edit handlers and read by ValidateFields and btnSave_Click to choose
        /// the checks, the lookup name and AddClient versus UpdateClient.
        /// </summary>
        bool _IsNew = false;
        /// <summary>
        /// Grid row captured when editing starts; the selection guard puts the grid back on this
        /// row. It starts at 0 and Add does not change it.
        /// </summary>
        int selectedIndex = 0;
        /// <summary>
        /// Kept in a field so AddADUserClosed, raised by the dialog, can close it and read the
        /// chosen user.
        /// </summary>
        wndActiveDirectoryBrowse wndAdBrowse = null;
        /// <summary>
        /// Help topic passed by the UAC help image; ShowPopup switches it to 1050 or 1003 depending
        /// on the panel layout.
        /// </summary>
        int iHelpFileID = 1005;
        #endregion

        #region public methods
        public wndClientManager()
        {
            // Must run first, because every call below reads or sets named controls from the XAML.
            InitializeComponent();
            try
            {
                SetDefaultTabs();
                SetTitle();
                // license and cmsBusiness are created before LoadInitialData, which reads license
                // for the counts and skips the client query when cmsBusiness is null. Any
                // exception here reaches the code that creates the window.
                license = new AAESLicense();
                cmsBusiness = new CMSBusiness();
                LoadInitialData();
            }
            catch (Exception ex) { throw ex; }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Handles click event of add button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Blocks a new client when the listed client count equals the licensed total. For
            // example, with a total of 5 and 5 clients the message is shown and no panel opens.
            // The total is parsed back from the text box that InitUsedLicense filled.
            if (clientsInfo.Value != null && clientsInfo.Value.Count == Convert.ToInt16(txtTotalLicences.Text))
            {
                MessageBox.Show(ProcessMemoryAccess.LoadConfigString(17950), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {
                // Resets inputs and permission checkboxes to their defaults before the mode is
                // set, so nothing from a previous add or edit remains.
                ClearFields();
                _IsNew = true;
                // Checked does not fire when manual is still checked from before, yet an edit of
                // a directory client may have switched the panels, so they are set here then.
                if (rdoManual.IsChecked == true)
                    rdo_Checked(rdoManual, e);
                else
                    rdoManual.IsChecked = true;
                // Opens the panel for a new client and attaches the selection guard.
                ShowPopup(ProcessMemoryAccess.LoadConfigString(18010));
            }
        }

        /// <summary>
        /// Handles click event of edit button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected there is nothing to edit.
            if (dgClientDetails.SelectedIndex < 0) return;
            // Stored so the selection guard can restore this row if the user clicks another one
            // while the panel is open.
            selectedIndex = dgClientDetails.SelectedIndex;
            ClearFields();
            _IsNew = false;
            // Reloads the selected client from the business layer and fills the panel, before
            // ShowPopup hides the fields that do not apply when editing.
            SetEditableFields();
            ShowPopup(ProcessMemoryAccess.LoadConfigString(18020));
        }

        /// <summary>
        /// Cancel button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The guard is detached before the panel is hidden so the list can be used again.
            // SetDefaultTabs resets all footer icons, and SetButtonStates then overrides the edit
            // and delete icons according to the row count, so this order matters.
            SetClientCheckEvents(false);
            SetDefaultTabs();
            SetButtonStates();
        }

        /// <summary>
        /// Save button click event hanlder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ValidateFields has already shown its message and focused the field when it
                // returns false.
                if (!ValidateFields())
                    return;
                
                ClientInfo thisclient;
                Result<ClientInfo> result;
                if (_IsNew)
                {
                    // Duplicate check for a new client. It looks up the selected directory user's
                    // name when AD is chosen, otherwise the typed name; a non-null Value means the
                    // name is taken and the save stops.
                    thisclient = cmsBusiness.GetSpecificClient(rdoAd.IsChecked == true ? txtSelectUser.Text : TxtUserName.Text).Value;
                    if (thisclient != null)
                    {
                        MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18032), thisclient.UserName), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    else
                    {
                        // A fresh client records how it was added. A manual client carries a
                        // password, while a directory client carries its domain and server
                        // instead.
                        thisclient = new ClientInfo();
                        if (rdoManual.IsChecked == true)
                        {
                            thisclient.ClientAddType = ClientAddType.manual;
                            thisclient.UserName = TxtUserName.Text;
                            thisclient.Password = TxtPassword.Password;
                        }
                        else if (rdoAd.IsChecked == true)
                        {
                            thisclient.ClientAddType = ClientAddType.activedirectory;
                            thisclient.UserName = txtSelectUser.Text;
                            thisclient.DomainPath = txtDomain.Text;
                            thisclient.Server = txtServer.Text;
                        }
                    }
                }
                else
                {
                    // Editing re-reads the client by the name that SetEditableFields placed in
                    // TxtEditedUser. If that client no longer exists, an error is shown and
                    // nothing is saved.
                    thisclient = cmsBusiness.GetSpecificClient(TxtEditedUser.Text).Value;

                    if (thisclient == null)
                    {
                        MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18096), TxtEditedUser.Text), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The password is replaced only when the reset box is ticked; otherwise the
                    // stored password stays as loaded.
                    if (ChkResetPassword.IsChecked.Value)
                    {
                        thisclient.UserName = TxtEditedUser.Text;
                        thisclient.Password = TxtPassword.Password;
                    }
                }
                // The wait cursor is cleared on each failure path below. On success it is cleared
                // by the finally block in InitClientDetails.
                Mouse.OverrideCursor = Cursors.Wait;

                // Overwrites the active flag and all permissions from the checkboxes, for both new
                // and edited clients, and returns the same object.
                thisclient = PrepareClient(ref thisclient);

                if (_IsNew)
                {
                    // A null result is reported with its own message, separate from a result whose
                    // IsSuccess is false.
                    result = cmsBusiness.AddClient(thisclient);
                    if (result == null)
                    {
                        Mouse.OverrideCursor = null;
                        MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18190), thisclient.UserName), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    
                    }
                }
                else
                {
                    result = cmsBusiness.UpdateClient(thisclient);
                    if (result == null)
                    {
                        Mouse.OverrideCursor = null;
                        MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18248), thisclient.UserName), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;

                    }
                }

                if (result.IsSuccess)
                {
                    // The guard is detached before LoadInitialData because that call sets
                    // SelectedIndex while the panel is still visible. Otherwise the guard would
                    // show its warning and snap the grid back.
                    SetClientCheckEvents(false);
                    LoadInitialData();
                    SetDefaultTabs();
                }
                else
                {
                    // On a reported failure the panel stays open with the entered values, so the
                    // user can correct them and save again.
                    Mouse.OverrideCursor = null;
                    MessageBox.Show(result.ResultMessage, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // Any exception here is logged and shown, and the wait cursor set above is reset;
                // the window stays open.
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                Mouse.OverrideCursor = null;
                MessageBox.Show(ex.Message, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles window's SizeChanged event and set the window position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recenters on the primary screen after every size change; for example, a screen 1920
            // wide and a window 800 wide give Left = 560.
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }

        /// <summary>
        /// handles the window's closing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Asks for confirmation only while the panel is open and Save is enabled. Yes lets the
            // window close; No, the default button, cancels the close.
            if (GrdUAC.Visibility == Visibility.Visible && btnSave.IsEnabled == true)
            {
                MessageBoxResult result = MessageBox.Show(ProcessMemoryAccess.LoadConfigString(18342), AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes) return;
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through Window_Closing, so an open edit still prompts.
            this.Close();
        }

        /// <summary>
        /// Handles the delete button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection nothing is deleted.
            if (dgClientDetails.SelectedIndex < 0) return;
            try
            {
                // Confirmation names the first selected client, and No is the default. Every later
                // step acts on that same first selected item.
                MessageBoxResult result = MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18456), (dgClientDetails.SelectedItems[0] as ClientInfo).UserName), AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.No) return;

                // A null result gets its own error message. On success the list and licence counts
                // are reloaded; on failure the business layer's message is shown. Exceptions are
                // logged and rethrown to the caller.
                Result output = cmsBusiness.DeleteClient(dgClientDetails.SelectedItems[0] as ClientInfo);
                if (output == null)
                {
                    MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18550), (dgClientDetails.SelectedItems[0] as ClientInfo).UserName), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (output.IsSuccess)
                {
                    LoadInitialData();
                }
                else
                {
                    MessageBox.Show(output.ResultMessage, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Handles the reset password checkbox checked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChkResetPassword_Checked(object sender, RoutedEventArgs e)
        {
            // Branches on the current state, so the same handler serves ticking and unticking.
            // Ticking enables the password boxes and Save; unticking disables the boxes but leaves
            // Save as it was.
            if (ChkResetPassword.IsChecked.Value)
            {
                TxtPassword.IsEnabled = true;
                TxtRePassword.IsEnabled = true;
                btnSave.IsEnabled = true;
            }
            else
            {
                TxtPassword.IsEnabled = false;
                TxtRePassword.IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the client list selection changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgClientDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guard that is active only while the panel is visible. A change that removed no item,
            // such as a first selection, is let through.
            if (GrdUAC.Visibility != Visibility.Collapsed)
            {
                if (e.RemovedItems.Count == 0) return;
                // The handler detaches itself so that restoring SelectedIndex inside the deferred
                // call does not trigger it again. The call runs at ContextIdle, after the current
                // input is processed, shows the warning and puts back the row saved in
                // selectedIndex; Completed then reattaches the handler.
                dgClientDetails.SelectionChanged -= new SelectionChangedEventHandler(dgClientDetails_SelectionChanged);
                dgClientDetails.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(20640), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        dgClientDetails.SelectedIndex = selectedIndex;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle).Completed += delegate
                    {
                        dgClientDetails.SelectionChanged += new SelectionChangedEventHandler(dgClientDetails_SelectionChanged);
                    };
            }
        }

        /// <summary>
        /// Handles the checked event of checkboxes in the UAC panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Check_Changed(object sender, RoutedEventArgs e)
        {
            // Shared by the permission checkboxes; in edit mode Save starts disabled, and any
            // change enables it.
            btnSave.IsEnabled = true;
        }

        /// <summary>
        /// Handles client tab help image click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgClientHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Client-list help always uses topic 1002.
            AAESConstants.ShowHelp(1002, ProcessMemoryAccess.LoadConfigString(18614));
        }

        /// <summary>
        /// Handles UAC tab help image click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImgUACHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Uses whichever topic ShowPopup last set for add or edit.
            AAESConstants.ShowHelp(iHelpFileID, ProcessMemoryAccess.LoadConfigString(18682));
        }

        /// <summary>
        /// Handles this window's key up event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 opens the same topic as the client-list help image.
            if (e.Key == Key.F1)
                AAESConstants.ShowHelp(1002, ProcessMemoryAccess.LoadConfigString(18750));
       }

        #region Active Directory
        /// <summary>
        /// Serves both radio buttons and tells them apart by the checked button's Content string.
        /// ClearAdFields first wipes both the AD and the manual inputs, so values never carry over
        /// between modes.
        /// </summary>
        private void rdo_Checked(object sender, RoutedEventArgs e)
        {
            ClearAdFields();

            // The AD branch shows the AD panel and opens the connecting popup. It then disables
            // mouse hit testing on the window until the worker's UI callback turns it back on, in
            // the success and the failure case alike.
            if (((RadioButton)sender).Content.ToString().Equals(AAESConstants.ACTIVEDIR))
            {
                grdAD.Visibility = Visibility.Visible;
                grdManual.Visibility = Visibility.Collapsed;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    System.Threading.Thread.Sleep(10); //this will only sleep for 10 milliseconds but will unblock the popup so that it can then open
                }));

                popupConnect.IsOpen = true;
                this.IsHitTestVisible = false;
                // The domain lookup runs on a thread pool thread so the popup stays responsive;
                // every control update is sent back through the Dispatcher.
                ThreadPool.QueueUserWorkItem(new WaitCallback((object state) =>
                {
                    Thread.SpinWait(100000000);
                    try
                    {
                        // GetCurrentDomain throws when no domain can be reached, which leads to
                        // the catch below.
                        var domain = Domain.GetCurrentDomain(); //take network domain
                        string domainName = domain.ToString();
                        // The server name comes back fully qualified, so it is split on '.'
                        // and only the first label is shown; a name without dots is used
                        // whole. It is read here from the same domain, off the UI thread, and
                        // the domain and its entry are released.
                        string[] servername;
                        using (domain)
                        using (System.DirectoryServices.DirectoryEntry entry = domain.GetDirectoryEntry())
                            servername = entry.Options.GetCurrentServerName().ToString().Split(new char[] { '.' });
                        // Runs on the UI thread through Dispatcher.Invoke, which blocks the worker
                        // until it finishes. It fills domain, server and the current Windows user
                        // name, then closes the popup and re-enables input.
                        Action action = () =>
                        {
                            txtDomain.Text = domainName;
                            txtServer.Text = servername[0].Trim();
                            txtADUsername.Text = Environment.UserName;
                            popupConnect.IsOpen = false;
                            this.IsHitTestVisible = true;
                        };
                        Dispatcher.Invoke(DispatcherPriority.Send, action);
                    }
                    catch (Exception ex)
                    {
                        // On failure the popup is closed, the error is logged and shown, the AD
                        // fields are emptied, and input is re-enabled.
                        Action action = () =>
                        {
                            popupConnect.IsOpen = false;
                            ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, ProcessMemoryAccess.LoadConfigString(24382), ex);
                            MessageBox.Show(ProcessMemoryAccess.LoadConfigString(24462), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                            txtDomain.Text = string.Empty;
                            txtServer.Text = string.Empty;
                            txtSelectUser.Text = string.Empty;
                            this.IsHitTestVisible = true;
                        };
                        Dispatcher.Invoke(DispatcherPriority.Send, action);
                    }
                }));
            }
            else if (((RadioButton)sender).Content.ToString().Equals(ClientAddType.manual.ToString()))
            {
                // Re-enables the manual grid, which an earlier edit of a directory client may have
                // disabled.
                grdManual.Visibility = Visibility.Visible;
                grdManual.IsEnabled = true;
                grdAD.Visibility = Visibility.Collapsed;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                {
                    System.Threading.Thread.Sleep(10); //this will only sleep for 10 milliseconds but will unblock the popup so that it can then open
                }));
            }

        }
        private void btnADBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the validation and the directory query; the finally block
            // clears it, including on the early return.
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                // GetADErrorDetails returns an empty string when server, domain, user and password
                // are all filled. Otherwise it returns the first missing field's message and
                // focuses that field.
                string errorDetails = GetADErrorDetails();

                if (!string.IsNullOrWhiteSpace(GetADErrorDetails()))
                {
                    MessageBox.Show(String.Format(AAESConstants.MsgADDetailsNotProvided, errorDetails), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                wndAdBrowse = new wndActiveDirectoryBrowse();
                // Subscribed before the dialog is shown, so the dialog's close event reaches
                // AddADUserClosed.
                wndAdBrowse.AddADUserClosed += new RoutedEventHandler(AddADUserClosed);
                // Queries the directory with the credentials typed in this window and hands the
                // result to the dialog before showing it.
                wndAdBrowse.LoadData(cmsBusiness.GetActiveDirectoryinformation(txtServer.Text, txtDomain.Text, txtADUsername.Text, txtADPassword.Password, AdType.UserDetails), ProcessMemoryAccess.LoadConfigString(18818));

                // Cleared before the modal dialog so it does not open under a wait cursor.
                Mouse.OverrideCursor = null;
                wndAdBrowse.ShowDialog();
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                // A failure in the query or the dialog is logged and reported with the domain that
                // was tried.
                MessageBox.Show(String.Format(ProcessMemoryAccess.LoadConfigString(18866), txtDomain.Text), AAESConstants.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void AddADUserClosed(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, then copies the chosen user's name into txtSelectUser; Save uses
            // that name for the duplicate check and as the new client's name.
            wndAdBrowse.Close();
            if (wndAdBrowse.SelectedADUser != null)
                txtSelectUser.Text = (wndAdBrowse.SelectedADUser as ActiveDirectoryinfo).UserName;
        }
        #endregion Active Directory

        #endregion

        #region private methods

        private void SetTitle()
        {
            try
            {

               
                // The window icon is the first frame of an icon resource in this assembly, loaded
                // through a pack URI.
                IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("pack://application:,,,/Resources/ClientMgrIcon.ico",

        UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default);



                this.Icon = ibd.Frames[0];

                // Exceptions here are logged and rethrown, which makes the constructor fail.
                this.Title = AAESConstants.TAServer + ProcessMemoryAccess.LoadConfigString(19064);
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the initial data
        /// </summary>
        private void LoadInitialData()
        {

            // Counts first, then the client query, then binding. Selecting row 0 and choosing the
            // icon states both depend on the freshly loaded clientsInfo.
            InitUsedLicense();

            InitClientDetails();

            // A null Value leaves the grid empty.
            dgClientDetails.DataContext = clientsInfo.Value;
            dgClientDetails.SelectedIndex = 0;

            SetButtonStates();
        }

        private void SetButtonStates()
        {
            // records count is 0 and enable the add button
            if (clientsInfo.Value != null && clientsInfo.Value.Count == 0)
            {
                // An empty list gets one pair of icon states and any other list gets the other
                // pair; a null Value takes the else branch.
                ImgDelete(ProcessMemoryAccess.LoadConfigString(19102));
                ImgEdit(ProcessMemoryAccess.LoadConfigString(19108));
            }
            else
            {
                ImgDelete(ProcessMemoryAccess.LoadConfigString(19114));
                ImgEdit(ProcessMemoryAccess.LoadConfigString(19120));
            }
        }

        private void InitClientDetails()
        {
            try
            {
                // Called on the UI thread, so Dispatcher.Invoke runs the query at once. If
                // cmsBusiness is null, clientsInfo keeps its previous value.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (cmsBusiness != null)
                    {
                        clientsInfo = cmsBusiness.GetAllClients();
                    }
                }));
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
            finally
            {
                // Clears the cursor whether or not the query threw; this is also what ends the
                // wait cursor after a successful save.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Shows the client list and hides the UAC panel
        /// </summary>
        private void SetDefaultTabs()
        {
            // Hiding the panel also switches off the selection guard, which only acts while the
            // panel is visible.
            stpButtonContainer.IsEnabled = true;
            GrdUAC.Visibility = Visibility.Collapsed;
            ImgFooter(ProcessMemoryAccess.LoadConfigString(20082));
        }

        /// <summary>
        /// Shows the UAC panel for adding or editing a client
        /// </summary>
        /// <param name="mode"></param>
        private void ShowPopup(string mode)
        {
            // Disabling the button strip keeps Add, Edit and Delete from being used while the
            // panel is open.
            GrdUAC.Visibility = Visibility.Visible;
            stpButtonContainer.IsEnabled = false;
            ImgFooter(ProcessMemoryAccess.LoadConfigString(19126));

            // The mode text is compared with loaded strings. The first branch lays out a
            // new-client form with both radio buttons, the name box and editable AD fields. The
            // second hides the radios and the AD credential and user-picker fields, shows the
            // edited user, and disables the password boxes and Save until the reset box or a
            // permission changes. A mode matching neither string leaves only the panel, strip and
            // footer changes.
            if (mode == ProcessMemoryAccess.LoadConfigString(19132))
            {
                rdoAd.Visibility = Visibility.Visible;
                rdoManual.Visibility = Visibility.Visible;
                rdoManual.IsChecked = true;
                grdEditAD.Visibility = Visibility.Collapsed;
                imgEdit1.Visibility = Visibility.Visible;
                SetClientCheckEvents(true);
                PnlEditUser.Visibility = Visibility.Collapsed;
                LblUserName.Visibility = Visibility.Visible;
                TxtUserName.Visibility = Visibility.Visible;
                TxtPassword.IsEnabled = true;
                TxtRePassword.IsEnabled = true;
                btnSave.IsEnabled = true;
                txtServer.IsEnabled = true;
                txtADUsername.IsEnabled = true;
                txtDomain.IsEnabled = true;
                TxtUserName.Focus();
                iHelpFileID = 1050;
            }
            else if (mode == ProcessMemoryAccess.LoadConfigString(19142))
            {
                rdoAd.Visibility = Visibility.Collapsed;
                rdoManual.Visibility = Visibility.Collapsed;
                lblADPassword.Visibility = Visibility.Collapsed;
                txtADPassword.Visibility = Visibility.Collapsed;
                lblSelectUser.Visibility = Visibility.Collapsed;
                selectUser.Visibility = Visibility.Collapsed;
                SetClientCheckEvents(true);
                PnlEditUser.Visibility = Visibility.Visible;
                LblUserName.Visibility = Visibility.Collapsed;
                TxtUserName.Visibility = Visibility.Collapsed;
                TxtPassword.IsEnabled = false;
                TxtRePassword.IsEnabled = false;
                btnSave.IsEnabled = false;
                iHelpFileID = 1003;
            }
        }

        /// <summary>
        /// C# events allow one handler to be attached more than once, while removing a handler that
        /// is not attached does nothing. Attach and detach calls must therefore stay paired, or the
        /// guard would run twice.
        /// </summary>
        private void SetClientCheckEvents(bool add)
        {
            if (add)
                dgClientDetails.SelectionChanged += new SelectionChangedEventHandler(dgClientDetails_SelectionChanged);
            else
                dgClientDetails.SelectionChanged -= new SelectionChangedEventHandler(dgClientDetails_SelectionChanged);
        }

        /// <summary>
        /// Prepares the client for saving
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private ClientInfo PrepareClient(ref ClientInfo client)
        {
            FolderInfo dirInfo;
            PermissionsDC permissions;

            // Builds a new permission set with one folder at PRODUCT_SUBDIR and replaces whatever
            // the client had. SetEditableFields later reads that folder back as Directories[0].
            // The client passed in is changed and also returned.
            permissions = new PermissionsDC();
            dirInfo = new FolderInfo();
            dirInfo.FolderPath = AAESConstants.PRODUCT_SUBDIR;
            client.IsActive = ChkActive.IsChecked.Value;
            dirInfo.FolderPermissions.IsUploadPermitted = ChkUpload.IsChecked.Value;
            dirInfo.FolderPermissions.IsDownloadPermitted = ChkDownload.IsChecked.Value;
         
            
            dirInfo.FolderPermissions.IsDeletePermitted = ChkDelete.IsChecked.Value;
            permissions.IsCreatePermitted = ChkCreate.IsChecked.Value;
            permissions.Directories.Add(dirInfo);
            client.PermissionsGranted = permissions;
            return client;
        }

        /// <summary>
        /// Validates form fields
        /// </summary>
        /// <returns></returns>
        private bool ValidateFields()
        {
            // Checks stop at the first failure, which shows a message, focuses the field and
            // returns false. For a manual client the order is: name present, password present,
            // passwords equal, no whitespace in the name, no whitespace in the password.
            if (_IsNew)
            {
                if (rdoManual.IsChecked == true)
                {
                    if (string.IsNullOrEmpty(TxtUserName.Text))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19154), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtUserName.Focus();
                        return false;
                    }

                    if (string.IsNullOrEmpty(TxtPassword.Password))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19212), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtPassword.Focus();
                        return false;
                    }

                    if (TxtPassword.Password != TxtRePassword.Password)
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19276), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtRePassword.Focus();
                        return false;
                    }
                    if (Routines.HasWhiteSpace(TxtUserName.Text))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19360), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtUserName.Focus();
                        return false;
                    }
                    if (Routines.HasWhiteSpace(TxtPassword.Password))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19470), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtPassword.Focus();
                        return false;
                    }
                }
                else if (rdoAd.IsChecked == true)
                {
                    // For a directory client only the picked user is required. Server and domain
                    // are checked earlier, when browsing.
                    if (Routines.IsNullOrWhiteSpace(txtSelectUser.Text.Trim()))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19578), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        btnADBrowse.Focus();
                        return false;
                    }

                }

            }
            else
            {
                // An edit without a password reset passes straight through, so permission-only
                // changes need no checks.
                if (ChkResetPassword.IsChecked.Value)
                {
                    if (string.IsNullOrEmpty(TxtPassword.Password))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19636), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtPassword.Focus();
                        return false;
                    }
                    if (TxtPassword.Password != TxtRePassword.Password)
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19700), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtRePassword.Focus();
                        return false;
                    }
                    if (Routines.HasWhiteSpace(TxtPassword.Password))
                    {
                        MessageBox.Show(ProcessMemoryAccess.LoadConfigString(19784), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        TxtPassword.Focus();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Set the given client details to the form
        /// </summary>
        private void SetEditableFields()
        {
            try
            {
                
                // Reloads the selected client by name from the business layer instead of using the
                // grid row, so the panel shows stored values. If the result is null or
                // unsuccessful, nothing is filled and the ClearFields defaults remain.
                Result<ClientInfo> result = cmsBusiness.GetSpecificClient((dgClientDetails.SelectedItems[0] as ClientInfo).UserName);
                if (result != null && result.IsSuccess)
                {
                    ClientInfo thisclient = result.Value;
                    // A directory client opens with the manual grid disabled and server, domain
                    // and user shown read-only. A manual client re-enables the manual grid and
                    // puts its name in TxtEditedUser with a tooltip.
                    if (thisclient.ClientAddType == ClientAddType.activedirectory)
                    {
                        grdManual.IsEnabled = false;
                        grdEditAD.Visibility = Visibility.Visible;
                        TxtEditedUser.Text = thisclient.UserName;
                        imgEdit1.Visibility = Visibility.Collapsed;
                        PnlEditUser.IsEnabled = false;
                        txtDomain.Text = thisclient.DomainPath;
                        txtServer.Text = thisclient.Server;
                        txtADUsername.Text = thisclient.UserName;
                        grdManual.Visibility = Visibility.Collapsed;
                        grdAD.Visibility = Visibility.Visible;
                        txtServer.IsEnabled = false;
                        txtADUsername.IsEnabled = false;
                        txtDomain.IsEnabled = false;
                        txtFooterNote.Text = ProcessMemoryAccess.LoadConfigString(19892);
                    }
                    else
                    {
                        imgEdit1.Visibility = Visibility.Visible;
                        PnlEditUser.IsEnabled = true;
                        grdEditAD.Visibility = Visibility.Collapsed;
                        grdAD.Visibility = Visibility.Collapsed;
                        grdManual.Visibility = Visibility.Visible;
                        grdManual.IsEnabled = true;
                        TxtEditedUser.Text = thisclient.UserName;
                        TxtEditedUser.ToolTip = thisclient.UserName; 
                        txtFooterNote.Text = ProcessMemoryAccess.LoadConfigString(20000);
                    }
                    PermissionsDC permissions = thisclient.PermissionsGranted;
                    // Reads the single folder that PrepareClient writes when saving.
                    FolderInfo thisfolder = permissions.Directories[0];
                    ChkActive.IsChecked = thisclient.IsActive;
                    ChkRegister.IsChecked = thisclient.IsRegistered;
                    ChkCreate.IsChecked = permissions.IsCreatePermitted;
                    ChkUpload.IsChecked = thisfolder.FolderPermissions.IsUploadPermitted;
                    ChkDownload.IsChecked = thisfolder.FolderPermissions.IsDownloadPermitted;
                    ChkDelete.IsChecked = thisfolder.FolderPermissions.IsDeletePermitted;
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void ImgFooter(string gifImage)
        {
            // Sets all three icons to the same state; SetButtonStates can later change edit and
            // delete separately.
            ImgAdd(gifImage);
            ImgEdit(gifImage);
            ImgDelete(gifImage);
        }

        /// <summary>
        /// Selects the file name as per the cursor and sets the same to the icon
        /// </summary>
        /// <param name="gifImage"></param>
        private void ImgDelete(string gifImage)
        {
            try
            {
                // The image path is a loaded prefix, the state string and a loaded suffix,
                // converted by ImageSourceConverter. A path that cannot be converted throws, and
                // the error is logged and rethrown.
                DeleteIcon.Source = new ImageSourceConverter().ConvertFromString(ProcessMemoryAccess.LoadConfigString(20262) + gifImage + ProcessMemoryAccess.LoadConfigString(20342)) as ImageSource;
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void ImgEdit(string gifImage)
        {

            try
            {
                // Same path pattern as ImgDelete, with the edit icon's own prefix and suffix.
                EditIcon.Source = new ImageSourceConverter().ConvertFromString(ProcessMemoryAccess.LoadConfigString(20174) + gifImage + ProcessMemoryAccess.LoadConfigString(20250)) as ImageSource;
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }
        /// <summary>
        /// Selects the file name as per the cursor and sets the same to the icon
        /// </summary>
        /// <param name="gifImage"></param>
        private void ImgAdd(string gifImage)
        {
            try
            {
                // Same path pattern as ImgDelete, with the add icon's own prefix and suffix.
                AddIcon.Source = new ImageSourceConverter().ConvertFromString(ProcessMemoryAccess.LoadConfigString(20088) + gifImage + ProcessMemoryAccess.LoadConfigString(20162)) as ImageSource;
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.ERROR, ApplicationLog.Modules.CMS, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void InitUsedLicense()
        {
            this.txtTotalLicences.Text = license.TotalClients.ToString();
            this.txtUsedLincences.Text = AAESConstants.TotalLicenseUsed.ToString();
            // Available = total - used, with no clamping; for example 10 total and 4 used show 6,
            // while 3 total and 5 used show -2. Developer licences are computed the same way.
            this.txtAvailableLincences.Text = (license.TotalClients - AAESConstants.TotalLicenseUsed).ToString();
            this.txtTotalDevLicences.Text = license.TotalDevClients.ToString();
            this.txtUsedDevLincences.Text = AAESConstants.DevLicenseUsed.ToString();
            this.txtAvailableDevLincences.Text = (license.TotalDevClients - AAESConstants.DevLicenseUsed).ToString();
        }

        private void ClearFields()
        {
            // Defaults for a fresh form: active and download ticked; create, delete, upload and
            // reset unticked; password boxes and Save enabled. The AD password and user-picker
            // rows are shown again after edit mode hid them.
            this.TxtUserName.Text = string.Empty;
            this.TxtPassword.Password = string.Empty;
            TxtEditedUser.Text = string.Empty;
            TxtEditedUser.ToolTip = null;
            this.TxtRePassword.Password = string.Empty;
            this.ChkActive.IsChecked = true;
            this.ChkCreate.IsChecked = false;
            this.ChkDelete.IsChecked = false;
            this.ChkDownload.IsChecked = true;
            this.ChkUpload.IsChecked = false;
            this.ChkResetPassword.IsChecked = false;
            this.TxtPassword.IsEnabled = true;
            this.TxtRePassword.IsEnabled = true;
            btnSave.IsEnabled = true;
            txtFooterNote.Text = ProcessMemoryAccess.LoadConfigString(20354);
            grdAD.IsEnabled = true;
            lblADPassword.Visibility = Visibility.Visible;
            txtADPassword.Visibility = Visibility.Visible;
            lblSelectUser.Visibility = Visibility.Visible;
            selectUser.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Validate form fields for Active Directory
        /// </summary>
        /// <returns></returns>
        private string GetADErrorDetails()
        {
            // Checks server, domain, user and password in that order and reports only the first
            // blank one. For example, with server and password both blank, only the server message
            // is returned and the server box gets focus.
            string errorDetails = string.Empty;
            if (string.IsNullOrWhiteSpace(txtServer.Text))
            {
                txtServer.Focus();
                errorDetails = ProcessMemoryAccess.LoadConfigString(20436);
            }
            else if (string.IsNullOrWhiteSpace(txtDomain.Text))
            {
                txtDomain.Focus();
                errorDetails = ProcessMemoryAccess.LoadConfigString(20452);
            }
            else if (string.IsNullOrWhiteSpace(txtADUsername.Text))
            {
                txtADUsername.Focus();
                errorDetails = ProcessMemoryAccess.LoadConfigString(20468);
            }
            else if (string.IsNullOrWhiteSpace(txtADPassword.Password))
            {
                txtADPassword.Focus();
                errorDetails = ProcessMemoryAccess.LoadConfigString(20488);
            }
            return errorDetails;
        }

        private void ClearAdFields()
        {
            // Clears the manual inputs as well as the AD ones, including both manual password
            // boxes, so switching modes discards everything typed.
            txtADPassword.Password = string.Empty;
            txtADUsername.Text = string.Empty;
            txtDomain.Text = string.Empty;
            TxtPassword.Password = string.Empty;
            txtSelectUser.Text = string.Empty;
            TxtUserName.Text = string.Empty;
            TxtRePassword.Password = string.Empty;
            txtServer.Text = string.Empty;
        }
        #endregion
    }
}
