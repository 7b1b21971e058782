using System;
using System.ServiceProcess;
using System.Windows.Controls;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntServerStatus.xaml
    /// </summary>
    public partial class ucntServerStatus : UserControl
    {
        public ucntServerStatus()
        {
            InitializeComponent();
            CheckServerStatus();
        }

        /// <summary>
        /// Shows whether the server service is running, stopped or not installed.
        /// </summary>
        public void CheckServerStatus()
        {
            try
            {
                using (ServiceController sc = new ServiceController(AAESConstants.TASServiceName))
                {
                    txtStatus.Text = sc.Status == ServiceControllerStatus.Running ? "Running" : "Stopped";
                }
            }
            catch (InvalidOperationException)
            {
                txtStatus.Text = "Not installed";
            }
        }
    }
}
