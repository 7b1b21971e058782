/*
 * Moves the server application to a new path and shows the progress while it works. After the
 * window first renders, a background worker validates and creates the new folder and stops the
 * server's Windows service. It then transfers and verifies the files, updates the settings file
 * and the repository path records, and starts the server if needed. Meanwhile the UI thread pumps
 * events until the worker sets _IsLoadCompleted. If _ErrorMessage is then non-empty, it shows the
 * error and calls RollBack. Progress reaches the screen as SetStatus steps 1 to 6, and completion
 * starts a one-second countdown that ends by raising OnExitServer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.ServiceProcess;
using TA.TAES.Common;
using TA.TAES.RMS.BL;
using System.Reflection;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for wndProcessIndicator.xaml
    /// </summary>
    public partial class wndProcessIndicator : Window
    {
        #region Events and Delegates
        private delegate void NoArgDelegate();
        /// <summary>
        /// Carries a step number to SetStatus through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void OneArgDelegate(int arg);
        /// <summary>
        /// Fires when the closing countdown has elapsed
        /// </summary>
        public event EventHandler OnExitServer;
        /// <summary>
        /// Raised from the worker thread once the service is stopped and before files are
        /// transferred, so handlers run off the UI thread.
        /// </summary>
        public event EventHandler OnStopServer;
        /// <summary>
        /// Wired to OnAllCompleted only inside the first ContentRendered handling.
        /// </summary>
        private event EventHandler OnCompletedProcess;
        #endregion


        #region Members
        /// <summary>
        /// Indicates whether the loaded handling has already run
        /// </summary>
        private bool _IsLoaded;
        /// <summary>
        /// ApplicationPathMethods object for path validation and transfer of files
        /// </summary>
        private ApplicationPathMethods _ApplicationPathMethod;

        private bool isLoaded;

        private string _ErrorMessage;

        /// <summary>
        /// Background worker running the batch of tasks
        /// </summary>
        private BackgroundWorker _SplashWorker;

        /// <summary>
        /// Decremented once per countdown tick by timer_Tick.
        /// </summary>
        private int _SecondsCounter;

        /// <summary>
        /// Written by the worker thread and polled by the UI thread's wait loop.
        /// </summary>
        private bool _IsLoadCompleted = false;

        #endregion

        public wndProcessIndicator()
        {
            InitializeComponent();
            _ApplicationPathMethod = new ApplicationPathMethods();
            // Seconds of the closing countdown shown after the move.
            _SecondsCounter = 5;
            ContentRendered += new EventHandler(wndProcessIndicator_Loaded);
        }

        #region Events
        /// <summary>
        /// Fires on when window is loaded, but the progress indicator will be shown after the window contents are rendered
        /// to prvent of showing blank window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wndProcessIndicator_Loaded(object sender, EventArgs e)
        {
            // Guards against running the whole batch again if the handler fires more than once.
            if (!_IsLoaded)
            {
                Topmost = true; _IsLoaded = true;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                _IsLoadCompleted = false;

                
                OnCompletedProcess += new EventHandler(OnAllCompleted);
                NoArgDelegate del = DoTasksAsync;
                // The delegate runs DoTasksAsync on a thread-pool thread, which then starts a
                // BackgroundWorker, so Run never blocks this thread.
                del.BeginInvoke(null, null);
                // Keeps pumping dispatcher work so the queued SetStatus updates are drawn while
                // waiting. The loop ends only when DoWork sets the flag, which happens on both
                // success and exception.
                while (!_IsLoadCompleted)
                {
                    DispatcherHelper.DoEvents();
                }
                
                bool isRolledBack = false;
                
                

                // Any non-empty message left by Run means a step failed and triggers the rollback.
                if (!string.IsNullOrEmpty(_ErrorMessage))
                {
                    isRolledBack = true;
                    MessageBox.Show(Routines.TEXT_MSG_ERROR_SERVER_UPGRADE + Environment.NewLine + Environment.NewLine + Routines.TEXT_MSG_SERVER_ROLLBACK + _ErrorMessage,
                        Routines.GetProductTitle(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    // RollBack returns an empty string on success; otherwise its text is shown
                    // with a Stop icon.
                    _ErrorMessage = _ApplicationPathMethod.RollBack();
                    if (!string.IsNullOrEmpty(_ErrorMessage))
                    {
                        MessageBox.Show(_ErrorMessage, Routines.GetProductTitle(), MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }

                if (isRolledBack)
                {
                    // After a rollback the field holds this fixed text instead of the failure
                    // message.
                    _ErrorMessage = "Rollback completed.";
                }

                Mouse.OverrideCursor = null;
                // Runs whether or not a rollback happened, so the countdown and exit follow a
                // failure too.
                if (OnCompletedProcess != null)
                {
                    OnCompletedProcess(null, null);
                }
            }
        }

        void OnAllCompleted(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 6);
            // Created on the UI thread, so its ticks run there and may update txtShutDown
            // directly.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.IsEnabled = true;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // The constructor sets _SecondsCounter, so the exit branch is reached after that many ticks.
            _SecondsCounter--;
            // Starting from 5, the ticks leave 4, 3, 2, 1, 0; the fifth tick, about five seconds
            // in, stops the timer and raises OnExitServer.
            if (_SecondsCounter <= 0)
            {
                ((DispatcherTimer)sender).IsEnabled = false;
                if (OnExitServer != null)
                {
                    OnExitServer(null, null);
                }
            }

            // Runs on every tick, including the last, so the text shows 0 just as the exit is
            // raised.
            txtShutDown.Text = Routines.TEXT_MSG_SERVER_CLOSING_MSG + _SecondsCounter + Routines.TEXT_MSG_SERVER_CLOSING_MSG_1;
        }

        /// <summary>
        /// Main method - runs in seperate thread, Doing batch of task
        /// </summary>
        private void DoTasksAsync()
        {
            _SplashWorker = new BackgroundWorker();
            _SplashWorker.DoWork += new DoWorkEventHandler(_SplashWorker_DoWork);
            // Run therefore executes on the worker's own thread.
            _SplashWorker.RunWorkerAsync();
        }

        void _SplashWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _IsLoadCompleted = false;
            // An exception (e.g. from the service manager or WMI) is reported like a failed step, so the
            // UI loop ends and the rollback runs.
            try { Run(); }
            catch (Exception ex) { _ErrorMessage = ex.Message; }
            // Set after the try/catch, so the UI wait loop ends whatever Run did.
            _IsLoadCompleted = true;

        }


        /// <summary>
        /// Main method - Runs in the seperate thread
        /// Doing batch of tasks.. 
        /// 1. Validating application path existance and privliage
        /// 2. Stop the server service and transfer the files
        /// 3. Update data in configuration file and application database
        /// </summary>
        private string Run()
        {
            DispatcherHelper.DoEvents();

            // A message already present aborts before any step is taken.
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            DispatcherHelper.DoEvents();

            // Controls can't be touched from this thread, so each step is marked by queuing
            // SetStatus on the UI dispatcher; the numbers match its cases.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 1);

            #region Validate Path For Existence and Write Access
            // Each path call returns an empty string on success; the first non-empty result stops
            // Run and is left in the field for the rollback.
            _ErrorMessage = _ApplicationPathMethod.ValidatePath();
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            #endregion
            DispatcherHelper.DoEvents();

            #region Create Directory and Grant Permission
            _ErrorMessage = _ApplicationPathMethod.CreateApplicationFolder(ApplicationPathMethods.NewApplicationPath);
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            #endregion
            DispatcherHelper.DoEvents();

            #region Check application path accessibility
            _ErrorMessage = _ApplicationPathMethod.CheckAccessOfApplicationPath();
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            #endregion

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 2);

            // CheckStatusOfService is true only for an existing, stopped service. Otherwise
            // StopStartService runs: a running service is stopped within 15 seconds, and a missing
            // one yields the nonexistent-server message.
            if (!CheckStatusOfService())
                _ErrorMessage = StopStartService();
            else
                _ErrorMessage = string.Empty;
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            DispatcherHelper.DoEvents();

            if (OnStopServer != null)
            {
                OnStopServer(null, null);
            }
            
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 3);

            // Files are transferred only after the service is stopped, then checked by
            // VerifyTransferFiles before any settings change.
            _ErrorMessage = _ApplicationPathMethod.TransferFiles();
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            _ErrorMessage = _ApplicationPathMethod.VerifyTransferFiles();
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 4);

            _ErrorMessage = _ApplicationPathMethod.UpdateSettingFile(true);
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            // The repository update runs after the settings file changes; its failure gives the
            // catalog error and leads to rollback.
            _ErrorMessage = Update();
            if (!string.IsNullOrEmpty(_ErrorMessage))
                return _ErrorMessage;

            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OneArgDelegate(SetStatus), 5);
            // The server is started unless the service's process is this one.
            if (!IsServerServiceRunnig())
            {
                MainWindow.StartServerService();
            }
            return _ErrorMessage;
        }
        string Update()
        {
            // Cleared first so that only the repository result decides the returned message.
            _ErrorMessage = string.Empty;
            RMSBusiness rmsBusiness = new RMSBusiness();
            Result objResult = rmsBusiness.RenameApplicationPathinRepository(ApplicationPathMethods.OldApplicationPath, ApplicationPathMethods.NewApplicationPath);
            if (!objResult.IsSuccess)
            {
                _ErrorMessage = Routines.TEXT_MSG_ERROR_UPDATING_CATALOG;
            }
            return _ErrorMessage;
        }

        /// <summary>
        /// Get the descriptive image source for the give image name.
        /// </summary>
        /// <param name="imageName">Name of the image.</param>
        /// <returns></returns>
        private ImageSource GetImageSource(string imageName)
        {
            // Any name other than "Process" gives the close image, so "Completed" falls to the
            // else branch.
            if (imageName == "Process")
            {
                return new ImageSourceConverter().ConvertFromString(
                    "pack://application:,,,/MISReports;Component/Images/Process.gif") as ImageSource;
            }
            else
            {
                return new ImageSourceConverter().ConvertFromString(
                    "pack://application:,,,/MISReports;Component/Images/Form_Close.png") as ImageSource;
            }
        }

        /// <summary>
        /// Setting the status
        /// </summary>
        /// <param name="index"></param>
        private void SetStatus(int index)
        {
            // Each case marks the previous step done and the next as in progress, using images and
            // bold text; an index outside 1 to 6 changes nothing.
            switch (index)
            {
                case 1:
                    imgValidatePath.Source = GetImageSource("Process");
                    txtValidatePath.FontWeight = FontWeights.Bold;
                    break;

                case 2:
                    imgValidatePath.Source = GetImageSource("Completed");

                    imgCloseApp.Source = GetImageSource("Process");
                    txtValidatePath.FontWeight = FontWeights.Normal;
                    txtCloseApp.FontWeight = FontWeights.Bold;
                    break;

                case 3:
                    imgCloseApp.Source = GetImageSource("Completed");
                    imgCopyFiles.Source = GetImageSource("Process");

                    txtCloseApp.FontWeight = FontWeights.Normal;
                    txtCopyFiles.FontWeight = FontWeights.Bold;
                    break;

                case 4:
                    imgCopyFiles.Source = GetImageSource("Completed");
                    imgUpdateFiles.Source = GetImageSource("Process");
                    txtCopyFiles.FontWeight = FontWeights.Normal;
                    txtUpdateFiles.FontWeight = FontWeights.Bold;
                    break;

                case 5:
                    imgUpdateFiles.Source = GetImageSource("Completed");
                    imgRestartServer.Source = GetImageSource("Process");
                    txtUpdateFiles.FontWeight = FontWeights.Normal;
                    txtRestartServer.FontWeight = FontWeights.Bold;
                    break;

                case 6:
                    imgRestartServer.Source = GetImageSource("Completed");
                    imgShutDown.Source = GetImageSource("Process");

                    txtRestartServer.FontWeight = FontWeights.Normal;
                    txtShutDown.FontWeight = FontWeights.Bold;
                    txtShutDown.Text = Routines.TEXT_MSG_SERVER_CLOSING;
                    break;
            }
        }

        /// <summary>
        /// Stop the service and wait till the service is stopped
        /// </summary>
        /// <returns></returns>
        private string StopStartService()
        {
            // The service is looked up by name, and null means it is not installed.
            ServiceController scServer = ServiceController.GetServices().Where(e => e.ServiceName == AAESConstants.TASServiceName).FirstOrDefault();
            if (scServer == null)
            {
                return Routines.TEXT_MSG_NONEXISTENT_SERVER;
            }
            else
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, 15);
                try
                {
                    // A service that is already stopped is left alone.
                    if (!scServer.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        scServer.Stop();
                        // If the service is not stopped within 15 seconds this throws; the catch
                        // logs it and returns its message as the step's error.
                        scServer.WaitForStatus(ServiceControllerStatus.Stopped, timeSpan);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.Connectivity, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                    return ex.Message;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Check the status of the service controller
        /// </summary>
        /// <returns></returns>
        private bool CheckStatusOfService()
        {
            // Returns false for a missing service, so Run then calls StopStartService, which
            // reports it.
            ServiceController scServer = ServiceController.GetServices().Where(e => e.ServiceName == AAESConstants.TASServiceName).FirstOrDefault();
            if (scServer != null)
            {
                return scServer.Status.Equals(ServiceControllerStatus.Stopped);
            }
            return false;
        }

        private bool IsServerServiceRunnig()
        {
            ServiceController scServer = ServiceController.GetServices().Where(e => e.ServiceName == AAESConstants.TASServiceName).FirstOrDefault();
            if (scServer != null)
            {
                // WMI returns the process hosting the service; with several rows the last one
                // wins, and with none processId stays empty.
                string query = string.Format("SELECT ProcessId FROM Win32_Service where Name='{0}'", scServer.ServiceName);
                string processId = string.Empty;
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(query))
                using (System.Management.ManagementObjectCollection collection = searcher.Get())
                foreach (System.Management.ManagementObject obj in collection)
                {
                    processId = Convert.ToString(obj.GetPropertyValue("ProcessId"));
                }
                // True only when the service's process id equals this process's id.
                if (processId == System.Diagnostics.Process.GetCurrentProcess().Id.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
