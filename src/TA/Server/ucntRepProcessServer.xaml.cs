/*
 * Hosts the server's repository controls: it shows the repository's total file count and the
 * configured port, opens a settings dialog, and opens a modal task manager window over a folder
 * tree built from disk. txtTaskManager_Click runs the steps in a fixed order: it creates a new
 * wndTaskManager, wires that window's events to the handlers here through InitializeEvents, resets
 * the task lists, builds the first tree levels with GetAllSTFLV, and then shows the window.
 * Selecting a folder lists its repository files into the grid through RMSBusiness and
 * getTaskCollection. Deleting files or folders goes through RMSBusiness.DeleteFile, and folder
 * permissions are updated through CMSBusiness. The handlers share state through objTaskWindow,
 * listTaskIDFromDB, listRemoveSelectedTask and result, so they only work while a task manager
 * window is set.
 */
#region NAMESPACES

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TA.TAES.CMS.BL;
using TA.TAES.Common;
using TA.TAES.RMS.BL;
using TA.TAES.RMS.BL.DataContract;

#endregion

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntRepProcessServer.xaml
    /// </summary>
    public partial class ucntRepProcessServer : System.Windows.Controls.UserControl
    {
        #region CLASSLEVEL DECLARATIONS 

        /// <summary>
        /// Reads the Port setting from the server config file and updates folder permissions once a
        /// deleted folder is gone from disk.
        /// </summary>
        private CMSBusiness objBLCMS;
        /// <summary>
        /// A new window is assigned on each task manager click; most handlers reach the tree and
        /// grid through this field rather than through their sender.
        /// </summary>
        private wndTaskManager objTaskWindow;
        /// <summary>
        /// Kept as a field so the ManageFolderClosed handler can read IsFolderSavedSuccessfully and
        /// IsNewFolder from the dialog that raised it.
        /// </summary>
        private ucntManageFolders objManageFolders;
        private TreeViewItem tviRoot;
        /// <summary>
        /// Tasks bound to the grid for the selected folder; rebuilt on each folder selection and
        /// after deletions.
        /// </summary>
        private List<Task> listTaskIDFromDB;
        /// <summary>
        /// Tasks whose IDs are marked IsSelected when a folder's list is rebuilt; emptied each time
        /// the task manager opens.
        /// </summary>
        private List<Task> listRemoveSelectedTask;
        private RMSBusiness objBLRms;
        /// <summary>
        /// Last ListRMSFiles result, written by both the folder selection handler and the delete
        /// handler.
        /// </summary>
        private Result<RMSMaster> result;
        /// <summary>
        /// GetAllSTFLV auto-selects the "View" folder only while this is null or empty.
        /// </summary>
        private string _selectedfoldercode;

        /// <summary>
        /// Both events are invoked without a null check, so the host must subscribe to them before
        /// the settings path can raise them.
        /// </summary>
        public event EventHandler OnExitServer;
        public event EventHandler OnStopServer;

        public String SelectedFolder
        {
            get
            {
                return _selectedfoldercode;
            }
            set
            {
                _selectedfoldercode = value;
            }
        }
        private Window _parentWindow = null;
        /// <summary>
        /// Used as the Owner of the settings and task manager dialogs; left null, those dialogs are
        /// shown without an owner.
        /// </summary>
        public Window ParentWindow
        {
            get
            {
                return this._parentWindow;
            }
            set
            {
                this._parentWindow = value;
            }
        }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The file count and the port are loaded once here, then refreshed by the task manager and
        /// settings handlers.
        /// </summary>
        public ucntRepProcessServer()
        {
            InitializeComponent();
            objBLCMS = new CMSBusiness();
            objBLRms = new RMSBusiness();
            tviRoot = new TreeViewItem();
            listRemoveSelectedTask = new List<Task>();
            this.txtTotalFiles.Text = objBLRms.GetTotalFilesInRms().ToString();
            // The port comes from the TA.TAES.Server.exe.config file in the application folder,
            // read by key "Port".
            this.txtPort.Text = objBLCMS.GetConfigSetting(Routines.GetApplicationPath() + @"\TA.TAES.Server.exe.config", "Port");
        }

        #endregion

        #region EVENTS - UI 

        /// <summary>
        /// Shows the shared tray window in its settings layout, then, if the application path
        /// changed, offers to apply it through a process indicator window whose exit and stop
        /// events are forwarded to this control's own events.
        /// </summary>
        private void txtSettings_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                wndSysTrayContainer server = new wndSysTrayContainer();
                // Re-reads the port when the dialog closes, so the text shows any value saved
                // there.
                server.Closed += (o, args) =>
                {
                    this.txtPort.Text = objBLCMS.GetConfigSetting(Routines.GetApplicationPath() + @"\TA.TAES.Server.exe.config", "Port");
                };
                // The same window holds both an about grid and a settings grid; hiding the first
                // leaves only the settings at 450 by 255.
                server.grdAboutAAE.Visibility = Visibility.Hidden;
                server.grdSetting.Visibility = Visibility.Visible;
                server.Height = 255;
                server.Width = 450;
                server.Owner = this._parentWindow;
                // The flag stays set only while the modal dialog is open; the finally block clears
                // it even when an error is shown.
                AAESConstants.IsMenuItemAlreadyOpened = true;
                server.ShowDialog();

                // Checked after the dialog returns. It is reset at the end of this block whether
                // the user answers Yes or No, so the prompt appears once per change.
                if (ApplicationPathMethods.IsChangeApplicationPath)
                {
                    MessageBoxResult result = MessageBox.Show("Application path has been changed. Would you like to apply setting now?", AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result.Equals(MessageBoxResult.Yes))
                    {
                        wndProcessIndicator w = new wndProcessIndicator();
                        w.OnExitServer += (o, args) =>
                        {
                            this.OnExitServer(null, null);
                        };
                        w.OnStopServer += (o, args) =>
                        {
                            this.OnStopServer(null, null);
                        };
                        w.ShowDialog();
                    }

                    ApplicationPathMethods.IsChangeApplicationPath = false;
                }
            }
            catch (Exception ex)
            {
                // Stack frame 0 is this handler, so the log entry carries this method's name.
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                MessageBox.Show(System.Windows.Application.Current.Resources["ResErrorOccured"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                AAESConstants.IsMenuItemAlreadyOpened = false;
            }
        }

        /// <summary>
        /// The total file count is re-read after the dialog closes, because deletions made in the
        /// window can change it.
        /// </summary>
        private void txtTaskManager_Click(object sender, MouseButtonEventArgs e)
        {
            this.objTaskWindow = new wndTaskManager();
            // Must follow the window's creation on the previous line, because the handlers attach
            // to that instance only.
            InitializeEvents();
            listTaskIDFromDB = new List<Task>();
            // Reset so that marks from an earlier task manager session do not carry over.
            listRemoveSelectedTask = new List<Task>();

            try
            {
                // A failure here is reported, but the window still opens, possibly with an empty
                // tree.
                GetAllSTFLV();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, "Problem in loading the STFLV folders.", ex);
                MessageBox.Show(System.Windows.Application.Current.Resources["ResProblemLoadSTF"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            try
            {
                this.objTaskWindow.Owner = this._parentWindow;
                AAESConstants.IsMenuItemAlreadyOpened = true;
                this.objTaskWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                MessageBox.Show(System.Windows.Application.Current.Resources["ResErrorOccured"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                AAESConstants.IsMenuItemAlreadyOpened = false;
            }
            // Outside any try block, so an exception from the count call reaches the caller of
            // this handler.
            this.txtTotalFiles.Text = objBLRms.GetTotalFilesInRms().ToString();
        }

        /// <summary>
        /// Event Handler for selecting a folder
        /// </summary>
        private void selectFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This handler is attached to the window through AddHandler, so sender is the task
                // manager window and the cast holds.
                TreeViewItem tviSelected = ((wndTaskManager)sender).treeviewTasks.SelectedItem as TreeViewItem;

                // The label shows the path relative to AppPath; for example, a Tag of
                // "<AppPath>\Schemes\P\View" gives "\Schemes\P\View", with the full path as
                // tooltip.
                if (!string.IsNullOrEmpty(Convert.ToString(tviSelected.Tag)) && Convert.ToString(tviSelected.Tag).Contains(AAESConstants.AppPath))
                {
                    this.objTaskWindow.lblSTFLV.Text = Convert.ToString(tviSelected.Tag).Substring(AAESConstants.AppPath.Length);
                    this.objTaskWindow.lblSTFLV.ToolTip = Convert.ToString(tviSelected.Tag);
                }

                // Header holds the folder name from GetDirectoryName, so a folder named
                // "Temporary" clears the grid without querying the repository.
                if (tviSelected.Header.Equals("Temporary"))
                {
                    this.objTaskWindow.dgTaskSelection.DataContext = null;
                    return;
                }
                else
                {
                    // Tag holds the folder's full path, which is what the repository is queried
                    // with.
                    this.result = objBLRms.ListRMSFiles(tviSelected.Tag.ToString());
                    // A failed call and a null file list both leave the grid empty.
                    if (result.IsSuccess && result.Value.RMSFiles != null)
                    {
                        // getTaskCollection drops any entry whose file is no longer on disk.
                        this.listTaskIDFromDB = getTaskCollection(result.Value.RMSFiles);
                        foreach (Task tempCurrentTask in this.listTaskIDFromDB)
                        {
                            if (this.listRemoveSelectedTask.Find(x => x.ID.Equals(tempCurrentTask.ID)) != null) tempCurrentTask.IsSelected = true;
                        }
                        this.objTaskWindow.dgTaskSelection.DataContext = this.listTaskIDFromDB;
                    }
                    else
                    {
                        this.objTaskWindow.dgTaskSelection.DataContext = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                MessageBox.Show(System.Windows.Application.Current.Resources["ResErrorOccured"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Event Handler for creating new folder
        /// </summary>
        private void contextMenuCreateNewFolder_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, the "as" cast gives null and reading Tag throws, which is
                // reported as a problem adding the folder.
                string selectedItem = Convert.ToString((objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem).Tag);
                // The true flag makes the dialog create a folder under the selected path; the
                // rename handler passes false for the same dialog.
                this.objManageFolders = new ucntManageFolders(Application.Current.Resources["ResNewFolder"].ToString(), selectedItem, true);

                // A fresh dialog is made each time, so only one close handler is attached per
                // dialog.
                objManageFolders.ManageFolderClosed += new RoutedEventHandler(objManageFolders_ManageFolderClosed);
                objManageFolders.ShowDialog();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);

                MessageBox.Show(Application.Current.Resources["ResProblemAddFolder"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Event Handler for renaming a folder
        /// </summary>
        private void contextMenuRenameFolder_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                string selectedItem = Convert.ToString((objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem).Tag);
                this.objManageFolders = new ucntManageFolders(Application.Current.Resources["ResRenameFolder"].ToString(), selectedItem, false);

                objManageFolders.ManageFolderClosed += new RoutedEventHandler(objManageFolders_ManageFolderClosed);
                objManageFolders.ShowDialog();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);

                MessageBox.Show(Application.Current.Resources["ResProblemRenameFolder"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Unlike the create and rename handlers, this one has no try block, so an exception here,
        /// such as one from having nothing selected, reaches the caller.
        /// </summary>
        private void contextMenuDeleteFolder_Click(Object sender, RoutedEventArgs e)
        {
            string selectedItem = Convert.ToString((objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem).Tag);
            // The prompt shows the path from "TestSteps" onward in any case, as the tree compares
            // it, or the whole path when it has no such folder.
            MessageBoxResult answer = MessageBox.Show(String.Format(Application.Current.Resources["ResDeleteFolder"].ToString(), selectedItem.Substring(Math.Max(0, selectedItem.IndexOf(@"TestSteps", StringComparison.OrdinalIgnoreCase)))), AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (answer == MessageBoxResult.Yes)
            {
                // DeleteFolder logs its errors instead of throwing, so success is judged by
                // whether the directory still exists afterwards.
                this.DeleteFolder(selectedItem);
                if (!Directory.Exists(selectedItem))
                {
                    TreeViewItem clickedItem = objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem;
                    // Selecting the parent and re-running the double-click handler repopulates the
                    // parent's children, which removes the deleted node; a node directly under the
                    // TreeView is not refreshed.
                    if (clickedItem.Parent.GetType() == typeof(TreeViewItem))
                    {
                        ((TreeViewItem)clickedItem.Parent).IsSelected = true;
                        treeViewFolders_MouseDoubleClick(objTaskWindow.treeviewTasks, null);
                    }
                }


            }
        }

        /// <summary>
        /// Restores this control's opacity and hit testing, then refreshes the tree only when the
        /// dialog reports a successful save.
        /// </summary>
        private void objManageFolders_ManageFolderClosed(Object sender, RoutedEventArgs e)
        {
            this.Opacity = 1;
            this.IsHitTestVisible = true;
            if (objManageFolders.IsFolderSavedSuccessfully)
            {
                TreeViewItem tviSelected = objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem;
                // For a new folder the selected node is the one it was created under, so that node
                // is repopulated and expanded. For a rename, the parent is selected and
                // repopulated so the node shows its new name. The event args are null on these
                // calls, which the double-click handler never reads.
                if (objManageFolders.IsNewFolder)
                {
                    treeViewFolders_MouseDoubleClick(objTaskWindow.treeviewTasks, null);
                    tviSelected.ExpandSubtree();
                }
                else if (tviSelected.Parent.GetType() == typeof(TreeViewItem))
                {
                    ((TreeViewItem)tviSelected.Parent).IsSelected = true;
                    treeViewFolders_MouseDoubleClick(objTaskWindow.treeviewTasks, null);
                }
            }
        }

        /// <summary>
        /// Event Handler for context menu opening
        /// </summary>
        private void treeViewFolders_ContextMenuOpening(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            try
            {
                TreeViewItem clickedItem = objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem;
                if (clickedItem != null)
                {
                    string parentItem = string.Empty;
                    if (clickedItem.Parent.GetType() == typeof(TreeViewItem))
                    {
                        parentItem = Convert.ToString(((TreeViewItem)clickedItem.Parent).Header);

                    }
                    if (!string.IsNullOrEmpty(parentItem))
                    {
                        // Children of a "TestSteps" node may get menu items 1 and 2 disabled;
                        // children of any other folder get every item re-enabled.
                        clickedItem.ContextMenu = objTaskWindow.treeviewTasks.Resources["UTMM"] as ContextMenu;
                        // Both sides are lowered, so the header match ignores case.
                        if (parentItem.ToLower() == "TestSteps".ToLower())
                        {
                            // hasParentItem returns false only when the cast throws, which
                            // happens when the "TestSteps" node sits directly under the
                            // TreeView. In that case menu items 1 and 2 are disabled for its
                            // children.
                            if (!hasParentItem((TreeViewItem)clickedItem.Parent))
                            {
                                if (clickedItem.ContextMenu.Items.Count > 0)
                                {
                                    if (clickedItem.ContextMenu.Items.Count > 1) ((MenuItem)clickedItem.ContextMenu.Items[1]).IsEnabled = false;
                                    if (clickedItem.ContextMenu.Items.Count > 2) ((MenuItem)clickedItem.ContextMenu.Items[2]).IsEnabled = false;

                                }
                            }
                        }
                        else
                        {
                            // Each item is cast to MenuItem; a failing cast or any other exception
                            // is swallowed by the empty catch, and the menu stays as it was.
                            for (int i = 0; i < clickedItem.ContextMenu.Items.Count; i++)
                            {
                                ((MenuItem)clickedItem.ContextMenu.Items[i]).IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        clickedItem.ContextMenu = null;
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event Handler for the delete form file button
        /// </summary>
        private void deleteSelectedTask_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Expects the task manager window as sender; any other sender gives null, and the
                // exception that follows is caught and shown.
                wndTaskManager taskMgtWindow = sender as wndTaskManager;

                if (taskMgtWindow.dgTaskSelection.SelectedItems.Count != 0)
                {

                    MessageBoxResult answer = MessageBox.Show(Application.Current.Resources["ResDeleteTask"].ToString(), AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (answer == MessageBoxResult.Yes)
                    {

                        // The repository folder is derived from the task's full path:
                        // "<AppPath>\Schemes\P\View\a.aatrep" loses AppPath, giving
                        // "\Schemes\P\View\a.aatrep", then the leading backslash, then
                        // "\a.aatrep", leaving "Schemes\P\View".
                        for (int i = 0; i <= taskMgtWindow.dgTaskSelection.SelectedItems.Count - 1; i++)
                        {
                            Task selectedTask = (Task)taskMgtWindow.dgTaskSelection.SelectedItems[i];
                            Result rmsResult = objBLRms.DeleteFile(selectedTask.Name, selectedTask.FilePath.Replace(AAESConstants.AppPath, "").Remove(0, 1).Trim().Replace(@"\" + selectedTask.Name, ""), selectedTask.ID, Environment.MachineName, AAESConstants.SERVERADMIN, false);
                            // The first failed delete shows its message and returns; earlier
                            // deletions in the loop stand and the grid is not re-listed.
                            if (!rmsResult.IsSuccess)
                            {
                                MessageBox.Show(rmsResult.ResultMessage, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
                                return;
                            }
                            // Companion files are removed only for these four types and only when
                            // the path, compared in lower case, does not start with
                            // AppPath\Schemes.
                            if ((selectedTask.Type.Equals("Report") || selectedTask.Type.Equals("TestReport") || selectedTask.Type.Equals("Configuration") || selectedTask.Type.Equals("Document")) && selectedTask.FilePath.ToLower().IndexOf((AAESConstants.AppPath + @"\Schemes").ToLower()) != 0)
                            {
                                string companionFile = string.Empty;
                                switch (selectedTask.Type)
                                {
                                    // Each companion name swaps the extension; for example,
                                    // "r1.aatrep" becomes "r1.html". The companion's result
                                    // replaces rmsResult and is not checked, so a failed companion
                                    // delete does not stop the loop.
                                    case "Report": companionFile = selectedTask.Name.Replace(".aatrep", ".html"); break;
                                    case "TestReport": companionFile = selectedTask.Name.Replace(".aatstructrep", ".aatrep"); break;
                                    case "Configuration": companionFile = selectedTask.Name.Replace(".acfgdef", ".aest"); break;
                                    case "Document": companionFile = selectedTask.Name.Replace(".acfgdoc", ".aatstructrep"); break;
                                }
                                // The companion's folder is derived as for the main file, after
                                // the task name in FilePath is replaced by the companion name.
                                rmsResult = objBLRms.DeleteFile(companionFile, selectedTask.FilePath.Replace(selectedTask.Name, companionFile).Replace(AAESConstants.AppPath, "").Remove(0, 1).Trim().Replace(@"\" + companionFile, ""), selectedTask.ID, Environment.MachineName, AAESConstants.SERVERADMIN, false);
                            }
                            listTaskIDFromDB.Remove(taskMgtWindow.dgTaskSelection.CurrentItem as Task);
                            Task selectedObject = listRemoveSelectedTask.Where(x => x.ID.Equals(selectedTask.ID)).FirstOrDefault();
                            if (selectedTask != null)
                            {
                                // Once no marked tasks remain, the grid is stretched vertically.
                                listRemoveSelectedTask.Remove(selectedTask);
                                if (!(listRemoveSelectedTask.Count > 0))
                                {

                                    objTaskWindow.dgTaskSelection.VerticalAlignment = VerticalAlignment.Stretch;
                                }
                            }
                        }
                        // The grid is rebound from a fresh repository listing of the selected
                        // folder. Unlike folder selection, this refresh does not re-mark tasks as
                        // selected.
                        result = objBLRms.ListRMSFiles((objTaskWindow.treeviewTasks.SelectedItem as TreeViewItem).Tag.ToString());
                        if (result.IsSuccess && result.Value.RMSFiles != null)
                        {
                            this.listTaskIDFromDB = getTaskCollection(result.Value.RMSFiles);
                            this.objTaskWindow.dgTaskSelection.DataContext = this.listTaskIDFromDB;
                        }
                        else
                        {
                            this.objTaskWindow.dgTaskSelection.DataContext = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                // Shows the exception's own message rather than the shared error resource.
                MessageBox.Show(ex.Message, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Event Handler for the mouse double click event on folder
        /// </summary>
        private void treeViewFolders_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Also called with null args after folder changes. If no node is selected,
                // PopulateFolders throws on the null item and the folder error message is shown.
                TreeViewItem clickedItem = (sender as TreeView).SelectedItem as TreeViewItem;
                PopulateFolders(clickedItem);
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);

                MessageBox.Show(Application.Current.Resources["ResProblemGetFolder"].ToString(), AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// The method which will fetch all the STFLV folders and includes them in the tree view.
        /// </summary>
        private void GetAllSTFLV()
        {
            try
            {
                // The tree root is "<AppPath>\Schemes\<PRODUCT_SUBDIR>", and its header is the
                // last segment of that path.
                String stfpath = AAESConstants.AppPath + @"\Schemes" + @"\" + AAESConstants.PRODUCT_SUBDIR;
                TreeViewItem tviRoot = new TreeViewItem();

                tviRoot.Header = GetDirectoryName(stfpath);
                tviRoot.Tag = stfpath;

                this.objTaskWindow.treeviewTasks.Items.Add(tviRoot);
                // Only the root's direct subfolders are loaded here; deeper levels are filled when
                // a node is double-clicked.
                PopulateFolders(tviRoot);

                tviRoot.IsExpanded = true;
                // Of the root's children, only the one headed "View" gets its own subfolders
                // loaded, and it is selected and focused only when no SelectedFolder was given.
                TreeViewItem tviTempExpanded = tviRoot.Items.OfType<TreeViewItem>().Where(x => x.Header.Equals("View")).FirstOrDefault();
                if (tviTempExpanded != null)
                {
                    PopulateFolders(tviTempExpanded);
                    if (string.IsNullOrEmpty(SelectedFolder))
                    {
                        tviTempExpanded.IsExpanded = true;
                        tviTempExpanded.IsSelected = true;
                        tviTempExpanded.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                // Rethrown after logging so that txtTaskManager_Click can show its problem-loading
                // message.
                throw ex;
            }
        }



        /// <summary>
        /// Event Management for delete and Double Click in tree view
        /// </summary>
        private void InitializeEvents()
        {
            // Called once for each new window, so no handler is attached twice to the same
            // instance.
            this.objTaskWindow.DeleteSelectedFiles += new RoutedEventHandler(deleteSelectedTask_Click);
            this.objTaskWindow.treeviewTasks.MouseDoubleClick += new MouseButtonEventHandler(treeViewFolders_MouseDoubleClick);

            // Attached at window level, so selecting any TreeViewItem in the window reaches
            // selectFolder_Click with the window as sender.
            this.objTaskWindow.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(selectFolder_Click));
            this.objTaskWindow.treeviewTasks.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeViewFolders_ContextMenuOpening);

            this.objTaskWindow.FolderContextNewFolderClick += new RoutedEventHandler(contextMenuCreateNewFolder_Click);
            this.objTaskWindow.FolderContextRenameFolderClick += new RoutedEventHandler(contextMenuRenameFolder_Click);
            this.objTaskWindow.FolderContextDeleteFolderClick += new RoutedEventHandler(contextMenuDeleteFolder_Click);
        }

        /// <summary>
        /// The method which will give the directory name - Logical
        /// </summary>
        private string GetDirectoryName(string path)
        {
            try
            {
                // Returns the text after the last backslash, so "C:\a\b" gives "b". A path with no
                // backslash gives index -1 and is returned whole, and a trailing backslash gives
                // an empty name. A null path throws and yields an empty string.
                int foldernameindex = path.LastIndexOf('\\');
                string foldername = path.Substring(foldernameindex + 1, path.Length - (foldernameindex + 1));
                return foldername;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The method which will populate the tree view with folders
        /// </summary>
        private void PopulateFolders(TreeViewItem tviItem)
        {
            try
            {
                // Tag must hold a full directory path; every node made here and in GetAllSTFLV
                // stores one.
                DirectoryInfo objDirectoryInfo = new DirectoryInfo(tviItem.Tag.ToString());
                // Cleared first, so repeated calls rebuild one level of children rather than
                // appending to it.
                tviItem.Items.Clear();
                foreach (DirectoryInfo objSubDirectoryInfo in objDirectoryInfo.GetDirectories())
                {
                    // Subfolders rejected by IsValidDirectory, given their name and parent path,
                    // are left out of the tree.
                    if (!AAESConstants.IsValidDirectory(objSubDirectoryInfo.Name, objSubDirectoryInfo.Parent.FullName)) continue;
                    TreeViewItem tviSubItem = new TreeViewItem();
                    tviSubItem.Header = GetDirectoryName(objSubDirectoryInfo.FullName);
                    tviSubItem.Tag = objSubDirectoryInfo.FullName;

                    // A subfolder whose header, compared with case, already appears among the
                    // children is skipped.
                    TreeViewItem objTempTviSubItemForBindMenu = tviItem.Items.OfType<TreeViewItem>().Where(x => x.Header.Equals(tviSubItem.Header)).FirstOrDefault();
                    if (objTempTviSubItemForBindMenu == null)
                    {

                        // Under a node headed "TestSteps", a child named "Temp" is hidden; under
                        // any other node every valid subfolder is added.
                        if (tviItem.Header.Equals("TestSteps"))
                        {
                            if (!tviSubItem.Header.Equals("Temp")) tviItem.Items.Add(tviSubItem);
                        }
                        else
                        {
                            tviItem.Items.Add(tviSubItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                throw ex;
            }
        }


        /// <summary>
        /// The method which will create the list of task from the collection object
        /// </summary>
        private List<Task> getTaskCollection(List<RMSFile> listRMSFile)
        {
            List<Task> tempList = new List<Task>();
            Task tempCurrentTask;

            foreach (RMSFile currentFile in listRMSFile)
            {

                if (!File.Exists(currentFile.TaskFilePath + @"\" + currentFile.TaskFileName)) continue;

                tempCurrentTask = new Task();
                tempCurrentTask.ID = currentFile.Id;
                tempCurrentTask.Name = currentFile.TaskFileName;
                tempCurrentTask.DirName = GetDirectoryName(currentFile.TaskFilePath);
                tempCurrentTask.FilePath = currentFile.TaskFilePath + @"\" + currentFile.TaskFileName;
                tempCurrentTask.Type = currentFile.Type;
                // Dates are stored as text through Convert.ToString, so the grid shows them in the
                // current culture's format.
                tempCurrentTask.CreatedDateTime = Convert.ToString(currentFile.DateCreated);
                tempCurrentTask.ModifiedDateTime = Convert.ToString(currentFile.DateModified);
                tempList.Add(tempCurrentTask);

            }
            return tempList;
        }

        /// <summary>
        /// To Delete the folder recursively(Actual logic lies here)
        /// </summary>
        private void DeleteFolder(string directory)
        {
            String[] files = null;

            try
            {
                files = Directory.GetFiles(directory);
                foreach (String currentFile in files)
                {
                    try
                    {
                        string fileName = currentFile.Substring(currentFile.LastIndexOf("\\") + 1);
                        // For "<AppPath>\Schemes\P\V\f.aest" the name is "f.aest" and the
                        // repository folder is "Schemes\P\V", derived as in the file delete
                        // handler.
                        string strRMSDatabasePath = currentFile.Replace(AAESConstants.AppPath, "").Remove(0, 1).Trim().Replace(@"\" + fileName, "");

                        // The ID is passed as 0 here, because these files come from the disk
                        // rather than from grid rows.
                        objBLRms.DeleteFile(fileName, strRMSDatabasePath, 0, Environment.MachineName, AAESConstants.SERVERADMIN, false);
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
            }
            try
            {
                string[] directories = Directory.GetDirectories(directory);
                foreach (String currentDirectory in directories)
                {
                    DeleteFolder(currentDirectory);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
            }
            try
            {
                // Directory.Delete without the recursive flag fails if the directory is not empty,
                // and that failure is only logged.
                Directory.Delete(directory);
                if (!Directory.Exists(directory))
                {
                    // Permissions are updated for the repository-relative path only once the
                    // folder is really gone; "<AppPath>\Schemes\P\Sub" gives "Schemes\P\Sub".
                    string strRMSDatabasePath = directory.Replace(AAESConstants.AppPath, "").Remove(0, 1).Trim();
                    objBLCMS.ReplaceDeleteFolderPermissions(strRMSDatabasePath, string.Empty, @"\");
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Server, (new StackTrace()).GetFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }

        /// <summary>
        /// The method which tells whether the parent of the given item can be read as a tree view item
        /// </summary>
        private bool hasParentItem(TreeViewItem tviItem)
        {
            try
            {
                // A null parent casts without error and still returns true; only a parent of
                // another type throws here.
                TreeViewItem tviParent = (TreeViewItem)tviItem.Parent;
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
