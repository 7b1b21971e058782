/*
 * A settings and about window for the server: it shows the title and registration, edits the
 * server's listening port in the server config file, and lets the user pick a new data folder. OK
 * and Apply both run ValidateData. It checks that the port is between 1 and 65535. When the port
 * differs from the stored value, it stops the Windows service, writes the port through SaveData
 * and starts the service again, behind a wait cursor and a processing popup. A folder change is
 * passed on only by setting a static flag on ApplicationPathMethods, which Apply reads to decide
 * whether to close.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using TA.TAES.Common;
using TA.TAES.CMS.BL;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.ServiceProcess;
using System.IO;
using System.Management;


namespace TA.Server
{
    /// <summary>
    /// Interaction logic for wndSysTrayContainer.xaml
    /// </summary>
    public partial class wndSysTrayContainer : Window
    {
        CMSBusiness CMS;
        /// <summary>
        /// A field initializer, so it runs before the constructor body; the config file is expected
        /// next to the application.
        /// </summary>
        string ServerConfigFile = Routines.GetApplicationPath() + @"\TA.TAES.Server.exe.config";
        AAESLicense License;

        public wndSysTrayContainer()
        {
            // CMS is created before txtPort.Text is set, because setting that text raises
            // txtPort_TextChanged, which reads the config through CMS.
            CMS = new CMSBusiness();
            License = new AAESLicense();
            InitializeComponent();
            InitializeWindowIcon();
            txtAppTitle.Text = AAESConstants.TAServer;
            // Trial licenses show "Trial" in place of the owner name.
            txtRegisteredTo.Text = "Registered to: " + (License.IsTrialVersion ? "Trial" : License.Owner);
            // This raises TextChanged, but the text equals the stored value, so Apply stays
            // disabled.
            txtPort.Text = CMS.GetConfigSetting(ServerConfigFile, "Port");
            // The same form that ValidateData compares, so OK without a browse flags no path change.
            txtApplicationPath.Text = Routines.GetApplicationPath();
        }

        /// <summary>
        /// Initializes the window icon.
        /// </summary>
        private void InitializeWindowIcon()
        {
            try
            {
                // The icon is embedded as a resource and its first frame becomes the window icon;
                // a failure is logged and rethrown, so constructing the window fails.
                IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri(@"pack://application:,,,/Resources/Shortcut.ico", UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.Default);
                this.Icon = ibd.Frames[0];
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.UIDesigner, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void SaveData()
        {
            try
            {
                // Only the Port entry is written, trimmed; errors are logged and rethrown so
                // ValidateData's catch can report them.
                ConfigSection Config = new ConfigSection();
                Config.Name = "Port";
                Config.Value = txtPort.Text.Trim();
                CMS.SetConfigSetting(ServerConfigFile, Config);
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.UIDesigner, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                throw ex;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title switches to the About form only when the about grid is visible at load.
            if (grdAboutAAE.Visibility == Visibility.Visible)
                Title = "About " + AAESConstants.TAServer;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window closes only when validation succeeds; in the missing-service case
            // ValidateData has already closed it.
            if (ValidateData())
            {
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any single non-digit rejects the whole input text, so "8a" is blocked entirely.
            foreach (var c in e.Text)
            {
                if (!Char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        /// <summary>
        /// Perform Save Operation
        /// </summary>
        /// <returns></returns>
        private bool ValidateData()
        {
            int Temp = 0;
            // TryParse runs before int.Parse, so Parse never sees non-numeric text; "0" and
            // "70000" fail, "8080" passes.
            if (string.IsNullOrWhiteSpace(txtPort.Text) || !int.TryParse(txtPort.Text, out Temp) || int.Parse(txtPort.Text) > 65535 || int.Parse(txtPort.Text) < 1)
            {
                MessageBox.Show("Enter valid port number.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                txtPort.Focus();
                txtPort.SelectAll();
                return false;
            }

            // The comparison is on the exact string, so "08080" against a stored "8080" counts as
            // a change and restarts the service.
            if (!txtPort.Text.Equals(CMS.GetConfigSetting(ServerConfigFile, "Port")))
            {
                ServiceController[] services = ServiceController.GetServices();
                ServiceController Service = services.Where(s => s.ServiceName == AAESConstants.TASServiceName).FirstOrDefault();

                // A missing service means the setting can't be applied, so the window closes and
                // the port is not saved.
                if (Service == null)
                {
                    MessageBox.Show("Unable to save settings. Reinstall product.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return false;
                }


                // Every exit below closes this popup and clears the wait cursor before returning.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ucntProcessingPopup PopupControl = new ucntProcessingPopup();
                PopupContainer PopupContainer = new PopupContainer();
                PopupContainer.grdMain.Children.Add(PopupControl);
                PopupContainer.Owner = this;
                PopupContainer.Show();

                // One 15-second limit serves both stop and start; WaitForStatus throws when it
                // runs out.
                TimeSpan Timeout = new TimeSpan(0, 0, 15);
                try
                {
                    // The port is written only after the service reaches Stopped; a stop failure
                    // or timeout returns false and leaves the config file unchanged.
                    if (!Service.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        Service.Stop();
                        Service.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
                    }
                }
                catch (Exception ex)
                {
                    PopupContainer.Close();
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Unable to save settings.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.UIDesigner, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                    return false;
                }

                try
                {
                    // SaveData already logged the error, so this catch only reports it.
                    SaveData();
                }
                catch
                {
                    PopupContainer.Close();
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("Unable to save settings.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                //Start the service
                try
                {
                    // A failed start does not make validation fail: the error is logged, a message
                    // appears only when the service still isn't running, and true is returned with
                    // the port saved.
                    if (!Service.Status.Equals(ServiceControllerStatus.Running))
                    {
                        Service.Start();

                        Service.WaitForStatus(ServiceControllerStatus.Running, Timeout);
                    }
                }
                catch (Exception ex)
                {
                    if (!Service.Status.Equals(ServiceControllerStatus.Running))
                    {
                        PopupContainer.Close();
                        MessageBox.Show("Unable to restart Service.", AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.UIDesigner, new StackFrame(0).GetMethod().Name, string.Empty, ex);
                }
                PopupContainer.Close();
                Mouse.OverrideCursor = null;
            }

            // The constructor filled the box with this same string, so the flag is set only after
            // a browse picks another folder.
            if (!Routines.GetApplicationPath().Equals(txtApplicationPath.Text))
            {
                ApplicationPathMethods.IsChangeApplicationPath = true;
            }

            return true;
        }

        private void img_Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens help topic 1006, the same one F1 opens from Window_KeyUp.
            AAESConstants.ShowHelp(1006, "1006_Options.htm");
        }

        private void btnOkObout_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void hlkAllerio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the link in the default handler; any failure is ignored.
                Process.Start(@"http://www.allerio.com.au");
            }
            catch (Win32Exception)
            {
            }
            catch (Exception)
            {
            }
        }

        private void img_Logo_Allerio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.allerio.com.au");
            }
            catch (Win32Exception)
            {
            }
            catch (Exception)
            {
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                AAESConstants.ShowHelp(1006, "1006_Options.htm");
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is disposed in the finally block whatever the outcome.
            System.Windows.Forms.FolderBrowserDialog FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            string FolderName = string.Empty;
            try
            {
                FolderBrowserDialog.Description = "Select destination directory";
                FolderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                if (FolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ApplicationPathMethods applicationPathMethods = new ApplicationPathMethods();
                    // The candidate is the chosen folder plus "TAOP_DB", set on the static
                    // NewApplicationPath before ValidatePath reads it. For example, picking
                    // D:\Data checks D:\Data\TAOP_DB.
                    ApplicationPathMethods.NewApplicationPath = Path.Combine(FolderBrowserDialog.SelectedPath, "TAOP_DB");
                    string result = applicationPathMethods.ValidatePath();
                    // A non-empty result is an error message to show; an empty result means the
                    // folder is accepted.
                    if (!result.Equals(string.Empty))
                    {
                        MessageBox.Show(result, AAESConstants.TAServer, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        // The box gets the chosen folder with a trailing backslash, such as
                        // D:\Data\, which differs from the application path and so later raises
                        // the change flag.
                        txtApplicationPath.Text = FolderBrowserDialog.SelectedPath + @"\";
                        txtApplicationPath.ToolTip = txtApplicationPath.Text;

                        btnApply.IsEnabled = true;

                    }
                }
            }
            finally
            {
                if (FolderBrowserDialog != null)
                    FolderBrowserDialog.Dispose();
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The return value is not used: the window closes only when a path change was flagged,
            // otherwise it stays open with Apply disabled, even after a failed port check.
            ValidateData();
            if (ApplicationPathMethods.IsChangeApplicationPath)
                Close();

            btnApply.IsEnabled = false;
        }

        private void txtPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This only ever enables Apply; typing back the stored port leaves it enabled.
            if (!txtPort.Text.Equals(CMS.GetConfigSetting(ServerConfigFile, "Port")))
                btnApply.IsEnabled = true;
        }

        private void MoveFocusNext(object sender, RoutedEventArgs e)
        {
            // An event handler that moves keyboard focus to the next control in tab order.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }
}
