/*
 * Runs the server's main WPF window, which lives mostly in the system tray. The constructor
 * performs a fixed start-up sequence: a splash screen, the trial check, set-up of the repository
 * folders, a loading popup, the business objects, the tray menu, reconciling clients against
 * licences, timers, the licence summary, registering a client from the command line, and starting
 * the Windows service. Closing the window only hides it to the tray unless `_isExiting` was set
 * first; every exit path sets that flag and calls `Close`, and the Closing handler then ends the
 * process. The static `AAESConstants.IsMenuItemAlreadyOpened` flag is set while a modal dialog is
 * open, and it blocks both the tray menu and other dialogs. Three dispatcher timers drive the
 * periodic work: a server status poll every 60 seconds, a dashboard refresh every 240 seconds, and
 * an update check every 24 hours.
 */
using System;
using System.Windows;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Attributes and properties
        public static bool isFormLoaded = false;

        /// <summary>
        /// Tray icon created in SetSysTray; the Closing handler makes it visible again on every
        /// close and disposes it only when the application is exiting.
        /// </summary>
        private System.Windows.Forms.NotifyIcon _FormIcon;
        /// <summary>
        /// Tray context menu; the update check disables it while its modal dialog is open.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip _TrayMenu;
        /// <summary>
        /// Decides what MainWindow_Closing does: false cancels the close and hides to the tray,
        /// true ends the process. The exit handlers and the folder-check failures set it to true;
        /// ShowMainWindowMenuItem_Click resets it to false.
        /// </summary>
        private bool _isExiting = false;
        private string _clientDirectoryPath = String.Empty;
        private wndSplashScreen _SplashScreen;
        /// <summary>
        /// Shown by LoadLoadingPopup during construction and closed by MainWindow_Loaded once the
        /// window has loaded.
        /// </summary>
        private wndLoadingPopup _LoadingWindow;
        /// <summary>
        /// Service controller assigned by StartServerService each time it runs.
        /// </summary>
        private static System.ServiceProcess.ServiceController sc = null;
        /// <summary>
        /// Licence read for TotalClients when LoadServerDetails builds the licence summary text.
        /// </summary>
        TAES.Common.AAESLicense _license;
        /// <summary>
        /// Server status poll; LoadTimer sets it to 60 seconds and attaches __timer_Tick.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _timer;
        /// <summary>
        /// Dashboard refresh timer; LoadTimerRecentActivity sets it to 240 seconds and starts it
        /// from MainWindow_Loaded.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _reCheckTimer;
        TAES.CMS.BL.CMSBusiness _cmsBusiness;
        TAES.RMS.BL.RMSBusiness _RMSBusiness;

        /// <summary>
        /// Created anew by menuInstallLicense_Click; HandleInstallLicense reads its SafeFileName,
        /// so it must be called only after that dialog has been shown.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog _openFileDialog;
        #endregion

        #region Constructor
        /// <summary>
        /// Splash, licence (trial) check, repository folders, then the services and timers, the tray and the
        /// start-up arguments.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // FindWindow looks the running instance up by this title.
            Title = AAESConstants.TAServer;
            // The splash blocks for up to three seconds before any other start-up work runs.
            ShowSplashScreen();
            // A declined or closed trial window ends the process with exit code 0 before any
            // folders or services are touched.
            if (!IsLockerEnded())
                Environment.Exit(0);
            ApplicationPathMethods.DeleteOldPath();
            // Sets AAESConstants.AppPath; on failure it sets _isExiting and calls Close, so the
            // Closing handler ends the process.
            CheckServerFolder();
            LoadLoadingPopup();
            // The licence and business objects must exist before the client reconciliation, the
            // licence summary and the command-line client registration below use them.
            _license = new TAES.Common.AAESLicense();
            _cmsBusiness = new TAES.CMS.BL.CMSBusiness();
            _RMSBusiness = new TAES.RMS.BL.RMSBusiness();
            // Both timers are only created here; their intervals and Tick handlers are attached in
            // LoadTimer and LoadTimerRecentActivity.
            _timer = new System.Windows.Threading.DispatcherTimer();
            _reCheckTimer = new System.Windows.Threading.DispatcherTimer();
            SetIcon();
            // Besides building the tray menu, SetSysTray hides the window, so after start-up the
            // user sees only the tray icon.
            SetSysTray();
            // Reading the clients sets TotalLicenseUsed, which LoadServerDetails shows.
            GetCMSDetailsNHandleClientConfigNLicenseMismatch();
            // LoadServerDetails starts _timer, so its interval and handler are set first.
            LoadTimer();
            LoadServerDetails();
            // Skip(1) drops the executable path, so element 0 is the client user name, element 1
            // is the password, and an optional element 2 can request launching the client
            // application.
            HandleCommandLineArgs(Environment.GetCommandLineArgs().Skip(1).ToArray());
            StartServerService();
            LoadPopUpInfoWindow();
            // The process-server control's exit and stop events reuse the same handlers as the
            // tray, so exiting from the dashboard also goes through _isExiting and Close.
            cntlRepProcessServer.ParentWindow = this;
            cntlRecProcessedReq.ParentWindow = this;
            cntlRecProcessedUser.ParentWindow = this;
            cntlRepProcessServer.OnExitServer += new EventHandler(btnExitServer_Click);
            cntlRepProcessServer.OnStopServer += new EventHandler(btnTroubleShoot_Click);
            // This timer lives only in a local variable; its first tick, and so the first update
            // check, comes 24 hours after start-up.
            System.Windows.Threading.DispatcherTimer timerCheckForUpdate = new System.Windows.Threading.DispatcherTimer();
            timerCheckForUpdate.Interval = TimeSpan.FromHours(24);
            timerCheckForUpdate.Tick += new EventHandler(timerCheckForUpdate_Tick);
            timerCheckForUpdate.Start();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs the same status check as the 60-second poll; CheckServerStatus swallows any
        /// exception.
        /// </summary>
        void _timer_Tick(object sender, EventArgs e)
        {
            CheckServerStatus();
        }

        /// <summary>
        /// Check if locker is applied
        /// ended
        /// </summary>
        /// <returns></returns>
        private bool IsLockerEnded()
        {
            // A trial licence requires the try-it dialog to return true; false or null (window
            // closed) makes the method return false.
            TAES.Common.AAESLicense license = new TAES.Common.AAESLicense();
           
            if (license.IsTrialVersion)
            {
                TA.Server.Windows.wndTryIt tryItWindow = new TA.Server.Windows.wndTryIt();
                tryItWindow.ShowDialog();
                if (tryItWindow.DialogResult != true) return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches details of server from CMS
        /// </summary>
        public void GetCMSDetailsNHandleClientConfigNLicenseMismatch()
        {
            TAES.Common.Result<TAES.CMS.BL.DataContract.CMSDetails> resultCms = _cmsBusiness.GetCMSDetails();

            // On a mismatch the user chooses: OK fetches clients again from the returned client
            // list, and Cancel ends the process with exit code 1. Closing the message box counts
            // as Cancel.
            if (_cmsBusiness.IsClientDetailsNLicenseMismatch(resultCms.Value))
            {
                MessageBoxResult result = MessageBox.Show(Messages.ClientsVsLicencesMismatch, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);

                if (result == MessageBoxResult.OK)
                {
                    _cmsBusiness.FetchClientOnLicenseMismatch(resultCms.Value.ClientInfoList);
                }

                if (result == MessageBoxResult.Cancel)
                {
                    Environment.Exit(1);
                }

            }
        }

        
        /// <summary>
        /// Fetches Details of server for server profile
        /// </summary>
        public void LoadServerDetails()
        {
            // Clamps the used count to the licence total. For example, with 5 licences and 7 used,
            // TotalLicenseUsed becomes 5, and the first branch below reports that no licences are
            // left.
            if (_license.TotalClients < AAESConstants.TotalLicenseUsed)
            {
                AAESConstants.TotalLicenseUsed = _license.TotalClients;
            }


            // The branches are tested in this order: none left, none used, one or two left,
            // otherwise. With 10 licences and 8 used, the difference is 2, the text reads "only 2
            // license left" and order-more is shown. With 0 licences and 0 used, the first branch
            // wins because the difference is checked first.
            if ((_license.TotalClients - AAESConstants.TotalLicenseUsed) == 0)
            {
                cntrlClientManager.txtLicences.Text = AAESConstants.TotalLicenseUsed + AAESConstants.TotalLicencesUsedAre + _license.TotalClients;
                cntrlClientManager.txtLicenseLeft.Text = AAESConstants.TotalLicensesLeftAre;
                cntrlClientManager.HandleOrderMoreVisibility(true);
            }
            else if (AAESConstants.TotalLicenseUsed == 0)
            {
                cntrlClientManager.txtLicences.Text = AAESConstants.TotalLicenseUsed + AAESConstants.OutOfClientsAllowedAre + _license.TotalClients;
                cntrlClientManager.txtLicenseLeft.Text = string.Empty;
                cntrlClientManager.HandleOrderMoreVisibility(false);
            }
            else if ((_license.TotalClients - AAESConstants.TotalLicenseUsed) <= 2)
            {
                cntrlClientManager.txtLicences.Text = AAESConstants.TotalLicenseUsed + AAESConstants.TotalLicencesUsedAre + _license.TotalClients;
                cntrlClientManager.txtLicenseLeft.Text = "only " + (_license.TotalClients - AAESConstants.TotalLicenseUsed).ToString() + " license left";
                cntrlClientManager.HandleOrderMoreVisibility(true);
            }

            else
            {
                cntrlClientManager.txtLicences.Text = AAESConstants.TotalLicenseUsed + AAESConstants.TotalLicencesUsedAre + _license.TotalClients;
                cntrlClientManager.txtLicenseLeft.Text = string.Empty;
                cntrlClientManager.HandleOrderMoreVisibility(false);
            }

            // Starts the status timer if it is not running; btnClientManager_Click calls this
            // method again after the client manager closes.
            if (_timer.IsEnabled == false)
            {
                _timer.Start();
            }
        }

        public static void StartServerService()
        {
            // Stays empty if WMI returns no service of that name, and then the start below is
            // skipped.
            string _ServiceStatus = string.Empty;
            try
            {
                sc = new System.ServiceProcess.ServiceController(TA.TAES.Common.AAESConstants.TASServiceName);
                // Backslashes and single quotes are escaped so the service name fits inside the
                // WQL string literal.
                string query = string.Format("SELECT ProcessId FROM Win32_Service WHERE Name = '{0}'", sc.ServiceName.Replace("\\", "\\\\").Replace("'", "\\'"));
                using (System.Management.ManagementObjectSearcher search = new System.Management.ManagementObjectSearcher(query))
                if (search != null)
                {
                    using (System.Management.ManagementObjectCollection collection = search.Get())
                    foreach (System.Management.ManagementObject obj in collection)
                    {
                        // Service names are unique, so at most one row is expected; if there were
                        // more, the last one would win.
                        _ServiceStatus = System.Convert.ToString(obj.GetPropertyValue("ProcessId"));
                    }
                }

                // A ProcessId of "0" means no process is running the service. Only then is it
                // started, waiting up to 30 seconds for the Running status.
                if (_ServiceStatus == "0" && !sc.Status.Equals(System.ServiceProcess.ServiceControllerStatus.Running))
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(30);
                    sc.Start();
                    sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                // A missing service, a start failure or a wait timeout ends up here; it is logged
                // and start-up continues.
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }

        }

        /// <summary>
        /// Loads the poup info window
        /// </summary>
        private void LoadPopUpInfoWindow()
        {
            try
            {
                // The popup is shown without blocking, so the constructor finishes right after it.
                wndPopup PopUp = new wndPopup();
                PopUp.Show();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }

        }

        /// <summary>
        /// Loads window icon image
        /// </summary>
        private void SetIcon()
        {
            try
            {
                // The icon is resolved from a relative URI; if that fails, the error is logged and
                // the window keeps its default icon.
                IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri("TAServer.ico", UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default);
                this.Icon = ibd.Frames[0];
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }
        }

        /// <summary>
        /// Intialize tray icon
        /// </summary>
        private void SetSysTray()
        {
            try
            {
                _FormIcon = new System.Windows.Forms.NotifyIcon();
                // Loads the icon file from the application base directory at 16×16. If this
                // throws, the rest of the menu and the Hide call are skipped, and the error is
                // only logged.
                _FormIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "TAServer.ico", 16, 16);
                _FormIcon.Visible = true;

                _FormIcon.Text = AAESConstants.TAServer;
                // Double-clicking the tray icon does the same as the bold menu entry that shows
                // the main window.
                _FormIcon.DoubleClick += new EventHandler(ShowMainWindowMenuItem_Click);

                _TrayMenu = new System.Windows.Forms.ContextMenuStrip();

                // Menu order: client manager, settings, install licence, help, about, feedback,
                // show window, exit, with separators between the groups.
                System.Windows.Forms.ToolStripMenuItem clientManagerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                clientManagerMenuItem.Text = AAESConstants.MenuClientManager;
                clientManagerMenuItem.Click += new EventHandler(btnClientManager_Click);
                _TrayMenu.Items.Add(clientManagerMenuItem);


                System.Windows.Forms.ToolStripMenuItem settingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                settingsMenuItem.Text = AAESConstants.MenuSettings;
                settingsMenuItem.Click += new EventHandler(btnSettings_Click);
                _TrayMenu.Items.Add(settingsMenuItem);

                System.Windows.Forms.ToolStripSeparator LicenceLine = new System.Windows.Forms.ToolStripSeparator();
                _TrayMenu.Items.Add(LicenceLine);

                System.Windows.Forms.ToolStripMenuItem menuInstallLicense = new System.Windows.Forms.ToolStripMenuItem();
                menuInstallLicense.Text = AAESConstants.MenuInstallLicense;
                menuInstallLicense.Click += new EventHandler(menuInstallLicense_Click);
                _TrayMenu.Items.Add(menuInstallLicense);

                System.Windows.Forms.ToolStripSeparator InstallLicenseLine = new System.Windows.Forms.ToolStripSeparator();
                _TrayMenu.Items.Add(InstallLicenseLine);

                System.Windows.Forms.ToolStripMenuItem helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                helpMenuItem.Text = AAESConstants.MenuServerHelp;
                helpMenuItem.Click += new EventHandler(helpMenuItem_Click);
                _TrayMenu.Items.Add(helpMenuItem);

                System.Windows.Forms.ToolStripMenuItem aboutAaeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                aboutAaeMenuItem.Text = AAESConstants.MenuAboutServer;
                aboutAaeMenuItem.Click += new EventHandler(btnAboutAAE_Click);
                _TrayMenu.Items.Add(aboutAaeMenuItem);

                System.Windows.Forms.ToolStripSeparator LineFeedback = new System.Windows.Forms.ToolStripSeparator();
                _TrayMenu.Items.Add(LineFeedback);


                System.Windows.Forms.ToolStripMenuItem feedBackMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                feedBackMenuItem.Text = AAESConstants.MenuFeedbkFrm;
                feedBackMenuItem.Click += new EventHandler(feedBackMenuItem_Click);
                _TrayMenu.Items.Add(feedBackMenuItem);


                System.Windows.Forms.ToolStripSeparator LineExit = new System.Windows.Forms.ToolStripSeparator();
                _TrayMenu.Items.Add(LineExit);

                System.Windows.Forms.ToolStripMenuItem showMainWindowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                showMainWindowMenuItem.Text = AAESConstants.TAServer;
                // Keeps the default font name and size and only adds bold, marking the default
                // action.
                showMainWindowMenuItem.Font = new System.Drawing.Font(showMainWindowMenuItem.Font.Name, showMainWindowMenuItem.Font.Size, System.Drawing.FontStyle.Bold);
                showMainWindowMenuItem.Click += new EventHandler(ShowMainWindowMenuItem_Click);
                _TrayMenu.Items.Add(showMainWindowMenuItem);


                System.Windows.Forms.ToolStripMenuItem mnuExit = new System.Windows.Forms.ToolStripMenuItem();
                // The ampersand makes x the keyboard access key.
                mnuExit.Text = "E&xit";
                mnuExit.Click += new EventHandler(ExitMenuItem_Click);
                _TrayMenu.Items.Add(mnuExit);

                _FormIcon.ContextMenuStrip = _TrayMenu;
                // Opening the menu is cancelled while IsMenuItemAlreadyOpened is set, so a second
                // dialog cannot be opened from the tray.
                _FormIcon.ContextMenuStrip.Opening += new CancelEventHandler(ContextMenu_Popup);
                this.Hide();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }
        }

        /// <summary>
        /// Shows the splash screen
        /// </summary>
        private void ShowSplashScreen()
        {
            _SplashScreen = new wndSplashScreen();
            _SplashScreen.Show();
            // Keeps the splash visible for up to 3000 ms of wall-clock time, leaving the loop
            // early once the splash is no longer the active window.
            DateTime startTime = DateTime.Now;

            int elapsed = 0;
            while (elapsed < 3000)
            {
                elapsed = (int)DateTime.Now.Subtract(startTime).TotalMilliseconds;
                if (!_SplashScreen.IsActive)
                    break;
                // Pumps pending dispatcher work so the splash can render and respond while this
                // loop holds the UI thread.
                DispatcherHelper.DoEvents();
            }
            _SplashScreen.Close();
        }

        /// <summary>
        /// Loading the loading popup when opening
        /// </summary>
        private void LoadLoadingPopup()
        {
            // The DoEvents calls around creating and showing the popup give the UI thread a chance
            // to paint it before the rest of the constructor runs.
            DispatcherHelper.DoEvents();
            _LoadingWindow = new wndLoadingPopup();
            DispatcherHelper.DoEvents();
            _LoadingWindow.Show();
            DispatcherHelper.DoEvents();
        }

        /// <summary>
        /// Checks if application repository folders are there otherwise creates them
        /// </summary>
        private void CheckServerFolder()
        {
            try
            {
                // The repository sits beside the application folder, not inside it. With an
                // application path of C:\X\Server, AppPath becomes C:\X plus the repository
                // directory name. AppPath is set whether or not that folder exists yet.
                System.IO.DirectoryInfo DirectoryComms = new System.IO.DirectoryInfo(Routines.GetApplicationPath()).Parent;
                TAES.Common.AAESConstants.AppPath = DirectoryComms.FullName + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_REPOSITORY_DIR;
                System.IO.DirectoryInfo[] array_DirectoryComms = DirectoryComms.GetDirectories();
               
                System.IO.DirectoryInfo dirRms = array_DirectoryComms.Where(dirCom => dirCom.Name.Equals(TAES.Common.AAESConstants.PRODUCT_REPOSITORY_DIR)).FirstOrDefault();

                // If there is no repository yet, it is created and its product subfolder is seeded
                // from the copy in the install directory. If that copy is missing, the user is
                // told to reinstall and the window closes with _isExiting set.
                if (dirRms == null)
                {
                    dirRms = new System.IO.DirectoryInfo(DirectoryComms.FullName + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_REPOSITORY_DIR);
                    dirRms.Create();
                    // Concatenating a DirectoryInfo uses its ToString, which gives the path it was
                    // created with.
                    System.IO.DirectoryInfo dirProduct = new System.IO.DirectoryInfo(dirRms + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR);
                    if (System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR))
                    {
                        CopyAll(new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR), dirProduct);
                    }
                    else
                    {
                        MessageBox.Show(Messages.ReinstallApplication, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        _isExiting = true;
                        this.Close();
                    }
                }
                else
                {
                    // When the repository already exists, only the presence of the product
                    // subfolder is checked; existing contents are not refreshed from the install
                    // directory.
                    System.IO.DirectoryInfo[] subDirRms = dirRms.GetDirectories();
                    System.IO.DirectoryInfo dirRmsProduct = subDirRms.Where(dirCom => dirCom.Name.Equals(TAES.Common.AAESConstants.PRODUCT_SUBDIR)).FirstOrDefault();

                    if (dirRmsProduct == null)
                    {
                        dirRmsProduct = new System.IO.DirectoryInfo(dirRms.FullName + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR);

                        if (System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR))
                        {
                            CopyAll(new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + AAESConstants.PRODUCT_SUBDIR), dirRmsProduct);
                        }
                        else
                        {
                            MessageBox.Show(Messages.ReinstallApplication, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                            _isExiting = true;
                            this.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while checking or copying is logged, reported as needing a
                // reinstall, and ends the process through Close and the Closing handler.
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, "CheckServerFolder_V3Released", ex);
                MessageBox.Show(Messages.ReinstallApplication, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);

                _isExiting = true;
                this.Close();
            }
        }

        /// <summary>
        /// Copies all the files from one location to other
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        private static void CopyAll(System.IO.DirectoryInfo source, System.IO.DirectoryInfo target)
        {
            // Copies recursively, overwriting files that already exist at the target.
            // CreateSubdirectory returns the folder if it already exists, so re-running over a
            // partial copy completes it.
            if (!System.IO.Directory.Exists(target.FullName))
            {
                System.IO.Directory.CreateDirectory(target.FullName);
            }

            foreach (System.IO.FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(System.IO.Path.Combine(target.ToString(), fi.Name), true);
            }

            foreach (System.IO.DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                System.IO.DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Process command arguments
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool ProcessCommandLineArgs(IList<string> args)
        {
            // handle command line arguments of second instance
            if (args == null || args.Count == 0)
                return true;

            // With two or more elements, the window is shown maximized only if the second element
            // is "hidden" (compared case-insensitively); any other value does nothing. With
            // exactly one element, the window is shown normally and then brought to the front by
            // its title. Null or empty input returns before this, without showing anything. Every
            // path returns true.
            if (args.Count > 1)
            {
                if (args[1].ToLowerInvariant() == "hidden")
                {
                    this.WindowState = WindowState.Maximized;
                    Show();
                    Activate();
                }
            }
            else
            {
                this.WindowState = WindowState.Normal;
                Show();
                Activate();
                ShowTheFormInRunningInstance();
            }
            return true;
        }

        /// <summary>
        /// Install License
        /// </summary>
        /// <param name="licPath"></param>
        private void HandleInstallLicense(string licPath)
        {
            // The checks run in order: a blank path, a missing file, the file already being the
            // installed licence, and finally the extension.
            if (String.IsNullOrWhiteSpace(licPath))
            {
                MessageBox.Show(Messages.NoLicenseSelected, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (System.IO.File.Exists(licPath) == false)
            {
                MessageBox.Show(Messages.LicenseNotExist, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            _openFileDialog.CheckPathExists = true;

            try
            {
                String destPath = AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + AAESConstants.LicenseFileName;

                System.IO.FileInfo fileInfo = new System.IO.FileInfo(licPath);
                System.IO.FileInfo destFileInfo = new System.IO.FileInfo(destPath);

                if (fileInfo.FullName.Equals(destFileInfo.FullName))
                {
                    MessageBox.Show(Messages.LicenseInstalled, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the extension of this path is used, and it comes from the name picked in
                // the dialog. For example, "lic.XML" becomes ".xml" after ToLower and passes.
                System.IO.FileInfo fileInfoFromLocation = new System.IO.FileInfo(AppDomain.CurrentDomain.BaseDirectory + Constants.BACKWARD_SLASH + _openFileDialog.SafeFileName);

                if (fileInfoFromLocation.Extension.ToLower().Equals(".xml") == false)
                {
                    MessageBox.Show(Messages.InvalidLicense, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                //Delete the file
                if (System.IO.File.Exists(destPath))
                    System.IO.File.Delete(destPath);

                // Overwrites any licence at the destination. If the copy succeeds, the process
                // exits with code 1 after the message, so the new licence is read on the next
                // start.
                System.IO.File.Copy(licPath, destPath, true);

                try
                {
                    if (System.IO.File.Exists(destPath))
                    {
                        MessageBox.Show(Messages.LicenseInstall, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
                        Environment.Exit(1);
                    }
                    else
                    {
                        MessageBox.Show(Messages.LicenseInvalid, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }
        }

        /// <summary>
        /// Refresh the recent activity block and update the total request.
        /// </summary>
        internal void RefreshDashboard()
        {
            // Refreshing the request activities comes first because TotalRequest is read from the
            // control right afterwards.
            cntlRecProcessedReq.RefreshRecentActivities();
            cntlRepProcessServer.TxtTotalRequest.Text = cntlRecProcessedReq.TotalRequest.ToString();

            cntlRecProcessedUser.RefreshRecentUserActivities();
            try
            {
               // If counting the files fails, the error is swallowed and the field keeps its
               // previous value.
               cntlRepProcessServer.txtTotalFiles.Text = _RMSBusiness.GetTotalFilesInRms().ToString();
            }
            catch
            { }
        }

        /// <summary>
        /// Hnadling command line arguments
        /// </summary>
        /// <param name="CommandLineArg"></param>
        private void HandleCommandLineArgs(string[] CommandLineArg)
        {
            try
            {
                // Needs at least a user name and password. The new client is active and may upload
                // to the product subfolder; a second call, UpdateClient, grants create permission
                // on the object returned by AddClient. A null or failed result at either step
                // shows a message and stops there.
                if (CommandLineArg.Length >= 2)
                {
                    TAES.CMS.BL.DataContract.ClientInfo objClient = new TAES.CMS.BL.DataContract.ClientInfo();
                    objClient.UserName = CommandLineArg[0];
                    objClient.Password = CommandLineArg[1];
                    objClient.ClientAddType = ClientAddType.None;
                    objClient.IsActive = true;
                    TAES.CMS.BL.DataContract.FolderInfo obj = new TAES.CMS.BL.DataContract.FolderInfo();
                    obj.FolderPath = AAESConstants.PRODUCT_SUBDIR;
                    obj.FolderPermissions.IsUploadPermitted = true;

                    objClient.PermissionsGranted.Directories = new List<TAES.CMS.BL.DataContract.FolderInfo>();
                    objClient.PermissionsGranted.Directories.Add(obj);

                    TAES.Common.Result<TAES.CMS.BL.DataContract.ClientInfo> resultAdd = _cmsBusiness.AddClient(objClient);

                    if (resultAdd == null)
                    {
                        MessageBox.Show(String.Format(Messages.ClientNotAdded, objClient.UserName), TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (!resultAdd.IsSuccess)
                    {
                        MessageBox.Show(resultAdd.ResultMessage, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // Sets the permission on the returned client, not on objClient, so the update
                    // uses whatever AddClient returned.
                    resultAdd.Value.PermissionsGranted.IsCreatePermitted = true;
                    TAES.Common.Result<TAES.CMS.BL.DataContract.ClientInfo> resultPerm = _cmsBusiness.UpdateClient(resultAdd.Value);

                    if (resultPerm == null)
                    {
                        MessageBox.Show(Messages.ClientPermissionFailed, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    if (!resultPerm.IsSuccess)
                        MessageBox.Show(resultPerm.ResultMessage, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
            }
            finally
            {
                // The finally block runs even after a failed or skipped client add. So with
                // exactly three arguments, the client application is launched whenever the third
                // argument matches, whether or not the add succeeded.
                if (CommandLineArg.Length == 3)
                {
                    if (CommandLineArg[2].Equals(AAESConstants.COMMANDLINEARGNAME))
                    {
                        // Walks two folders up from the base directory, which ends in a backslash.
                        // For example, C:\A\Server\ becomes C:\A\Server, then C:\A, then
                        // C:\A\Client\ followed by CLIENTAPPPATH. An exception here is not caught
                        // by this method.
                        string clientDirectoryPath = AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("\\"));
                        clientDirectoryPath = clientDirectoryPath.Substring(0, clientDirectoryPath.LastIndexOf("\\"));
                        clientDirectoryPath = clientDirectoryPath + "\\Client\\" + AAESConstants.CLIENTAPPPATH;
                        System.Diagnostics.Process.Start(clientDirectoryPath);
                    }
                }
            }
        }

        private void LoadTimer()
        {
            _timer.Interval = TimeSpan.FromSeconds(60);
            // Each call adds another Tick handler, so this method must run only once.
            _timer.Tick += new EventHandler(__timer_Tick);
            if (_timer.IsEnabled == false) {
                _timer.Start();
            }
        }

        private void LoadTimerRecentActivity()
        {
            _reCheckTimer.Interval = TimeSpan.FromSeconds(240);
            // The dashboard refreshes every four minutes; as with LoadTimer, each call adds
            // another Tick handler.
            _reCheckTimer.Tick += new EventHandler(_reCheckTimer_Tick);
            if (_reCheckTimer.IsEnabled == false)
            {
                _reCheckTimer.Start();
            }
        }

        /// <summary>
        /// Show Form in already running instance whose caption matches.
        /// </summary>
        private static void ShowTheFormInRunningInstance()
        {
            try
            {
                int i = 0, windowHandler = 0;
                DispatcherHelper.DoEvents();
                // Polls for a window with the server title up to 30 times at 100 ms intervals,
                // which is about three seconds, and stops at the first non-zero handle.
                do
                {
                    windowHandler = FindWindow(null, AAESConstants.TAServer);
                    System.Threading.Thread.Sleep(100);//network latency time, until window is enumerated.
                    i += 1;
                } while (windowHandler == 0 && i < 30);

                if (windowHandler > 0)
                {
                    if (IsIconic(windowHandler))//process has requested that a window be restored (un-minimized).
                    {
                        // 9 is SW_RESTORE: a minimized window is restored before being brought to
                        // the foreground.
                        ShowWindow(windowHandler, 9);
                        DispatcherHelper.DoEvents();
                        SetForegroundWindow(windowHandler);
                        DispatcherHelper.DoEvents();
                    }
                    else
                    {
                        SetForegroundWindow(windowHandler);
                        DispatcherHelper.DoEvents();
                    }
                }
            }
            catch { }//no other instance
        }

        /// <summary>
        /// The Win32 window functions are declared with handles as Int32, matching how
        /// ShowTheFormInRunningInstance stores and compares them.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern Int32 FindWindow(String lpClassName, String lpWindowName);

        [DllImport("User32.dll")]
        public static extern bool IsIconic(int hWnd);

        [DllImport("User32.dll")]
        public static extern Int32 ShowWindow(int hWnd, int nCmdShow);

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);
        #endregion

        #region Events
        /// <summary>
        /// Hides the window to the tray unless the application is exiting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this._FormIcon != null)
            {
                // The tray icon is made visible again so that a hidden window can always be
                // restored from the tray.
                this._FormIcon.Visible = true;
            }

            if (_isExiting == false)
            {
                // A normal close is cancelled: the window is minimized and hidden, and the
                // application keeps running in the tray.
                this.WindowState = WindowState.Minimized;
                e.Cancel = true;
                this.Hide();
                if (_FormIcon != null)
                    _FormIcon.BalloonTipTitle = TAES.Common.AAESConstants.TAServer;
            }
            else
            {
                if (_FormIcon != null)
                {
                    // The icon is hidden and disposed before the process exits so it does not
                    // linger in the tray. Environment.Exit(1) then ends the process from inside
                    // this handler.
                    _FormIcon.Visible = false;
                    _FormIcon.Icon = null;
                    _FormIcon.Dispose();
                }
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Refreshes contents of window when loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_LoadingWindow != null)
            {
                // Closes the loading popup shown during construction, then fills the dashboard and
                // starts the four-minute refresh.
                this._LoadingWindow.Close();
            }
            RefreshDashboard();
            LoadTimerRecentActivity();
        }


        private void ClientManagerScreen_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the same help topic as pressing F1 on this window.
            AAESConstants.ShowHelp(1001, "index.html#CSH/ServerManager/URH_ServerManagerUI.htm");
        }


        private void Expert_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens a web page through the shell; any failure to launch it is ignored.
                System.Diagnostics.Process.Start("http://www.product-site.example/product/experts");
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            catch (Exception)
            {
            }
        }

        public void CheckServerStatus()
        {
            try
            {
                // Exceptions from the status control are swallowed, so neither the timer nor the
                // troubleshoot button can crash the application.
                cntrlServerStatus.CheckServerStatus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The handler that LoadTimer attaches; it runs the same guarded status check every 60
        /// seconds.
        /// </summary>
        void __timer_Tick(object sender, EventArgs e)
        {
            try
            {
                cntrlServerStatus.CheckServerStatus();
            }
            catch
            {
            }
        }

        void _reCheckTimer_Tick(object sender, EventArgs e)
        {
            RefreshDashboard();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // _isExiting is not set here, so this close only hides the window to the tray.
            this.Close();
        }

        private void wndWPFServer_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                AAESConstants.ShowHelp(1001, "index.html#CSH/ServerManager/URH_ServerManagerUI.htm");
        }

        /// <summary>
        /// Resets _isExiting so the next close hides the window again. Setting Normal after Show
        /// undoes the Minimized state left by the Closing handler.
        /// </summary>
        private void ShowMainWindowMenuItem_Click(object Sender, EventArgs e)
        {
            _isExiting = false;
            this.Show();
            this.Activate();
            this.Focus();
            this.WindowState = System.Windows.WindowState.Normal;
        }

        private void ExitMenuItem_Click(object Sender, EventArgs e)
        {
            // No is the default button. Only Yes hides the icon, marks the application as exiting
            // and closes, so the Closing handler ends the process.
            MessageBoxResult _ExitResult = System.Windows.MessageBox.Show(TAES.Common.Messages.ExitApplication, TAES.Common.AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (_ExitResult == MessageBoxResult.No)
                return;
            _FormIcon.Visible = false;
            _isExiting = true;
            this.Close();
        }

        private void helpMenuItem_Click(object Sender, EventArgs e)
        {
            AAESConstants.ShowHelp(1001, "index.html#CSH/Welcome/Home_Page.htm");
        }

        private void btnAboutAAE_Click(object Sender, EventArgs e)
        {
            // The shared flag stops a second dialog from opening, and the tray menu is blocked
            // while this one is open. The finally block clears the flag even if creating the
            // window fails.
            if (TAES.Common.AAESConstants.IsMenuItemAlreadyOpened) 
                return;

            try
            {
                try
                {
                    wndSysTrayContainer window = new wndSysTrayContainer();
                    window.grdSetting.Visibility = System.Windows.Visibility.Hidden;
                    window.grdAboutAAE.Visibility = System.Windows.Visibility.Visible;
                    window.Height = 325;
                    window.Width = 520;
                    window.Owner = this;
                    TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = true;
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                    MessageBox.Show(Messages.WindowOpenError, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false;
            }
        }

        private void timerCheckForUpdate_Tick(object sender, EventArgs e)
        {
            TA.Server.Windows.WndCheckForUpdate _checkForUpdate = new TA.Server.Windows.WndCheckForUpdate();
            _checkForUpdate.Title = TAES.Common.AAESConstants.TAServer + " - Checking for updates";
            _checkForUpdate.Owner = this;
            // The tray menu is disabled while the update dialog is modal, so no other window can
            // be opened from it.
            _TrayMenu.Enabled = false;
            _checkForUpdate.ShowDialog();
            _TrayMenu.Enabled = true;
        }

        private void menuInstallLicense_Click(object Sender, EventArgs e)
        {
            _openFileDialog = new Microsoft.Win32.OpenFileDialog();
            _openFileDialog.Filter = "License Files (.xml)|*.xml";
            // The flag blocks the tray menu while the file dialog is open. It is cleared on both
            // paths before the chosen file is handled.
            TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = true;
            Nullable<bool> result = _openFileDialog.ShowDialog();
            if (result == false)
            { TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false; return; }
            TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false;
            HandleInstallLicense(_openFileDialog.FileName);
        }

        private void feedBackMenuItem_Click(object Sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://feedback.product-site.example/webapp/tadefault.aspx");
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same guard as the About window. IsChangeApplicationPath is cleared before the dialog is
        /// shown, so a true value afterwards reflects a change made in this session.
        /// </summary>
        private void btnSettings_Click(object Sender, EventArgs e)
        {
            if (TAES.Common.AAESConstants.IsMenuItemAlreadyOpened) 
                return;

            try
            {
                try
                {
                    wndSysTrayContainer window = new wndSysTrayContainer();
                    window.grdAboutAAE.Visibility = System.Windows.Visibility.Hidden;
                    window.grdSetting.Visibility = System.Windows.Visibility.Visible;
                    window.Height = 255;
                    window.Width = 450;
                    window.Owner = this;
                    TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = true;
                    TAES.Common.ApplicationPathMethods.IsChangeApplicationPath  = false; 

                    window.ShowDialog();
                    //Refresh Server Info.
                    
                    cntlRepProcessServer.txtPort.Text = _cmsBusiness.GetConfigSetting(Routines.GetApplicationPath() + @"\TA.TAES.Server.exe.config", "Port");

                    // After an application path change, the user can open a process indicator
                    // window wired to the same exit and status-check handlers. The flag is reset
                    // afterwards whatever the user answered.
                    if (TAES.Common.ApplicationPathMethods.IsChangeApplicationPath )
                    {
                        MessageBoxResult result = MessageBox.Show(Messages.RestartAfterChangeApplicationPath, TAES.Common.AAESConstants.TAServer, MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (result.Equals(MessageBoxResult.Yes))
                        {
                            wndProcessIndicator window2 = new wndProcessIndicator();
                            window2.OnExitServer += new EventHandler(btnExitServer_Click);
                            window2.OnStopServer +=new EventHandler(btnTroubleShoot_Click);
                            window2.ShowDialog();
                        }

                        TAES.Common.ApplicationPathMethods.IsChangeApplicationPath = false;


                    }


                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                    MessageBox.Show(Messages.WindowOpenError, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false;
            }
        }


        private void btnTroubleShoot_Click(object Sender, EventArgs e)
        {
            // Troubleshooting amounts to a fresh status check through the guarded
            // CheckServerStatus.
            CheckServerStatus();
        }



        private void btnExitServer_Click(object Sender, EventArgs e)
        {
            // Exits without the confirmation that the tray's Exit item asks for.
            _FormIcon.Visible = false;
            _isExiting = true;
            this.Close();
        }


        private void btnClientManager_Click(object Sender, EventArgs e)
        {
            try
            {
                try
                {
                    wndClientManager window = new wndClientManager();
                    window.Owner = this;
                    TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = true;
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Exception, ApplicationLog.Modules.WPFServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, string.Empty, ex);
                    MessageBox.Show(Messages.WindowOpenError, TAES.Common.AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                TAES.Common.AAESConstants.IsMenuItemAlreadyOpened = false;
                // Runs after the client manager closes, even if it failed to open, so the licence
                // counts reflect any added or removed clients.
                LoadServerDetails();
            }
        }

        private void ContextMenu_Popup(object Sender, CancelEventArgs e)
        {
            // Cancelling the Opening event keeps the tray menu closed while a dialog holds the
            // shared flag.
            if (TAES.Common.AAESConstants.IsMenuItemAlreadyOpened)
                e.Cancel = true;
        }
        #endregion


        
    }
}
