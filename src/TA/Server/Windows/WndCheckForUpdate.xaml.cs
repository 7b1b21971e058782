using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Windows;

namespace TA.Server.Windows
{
    /// <summary>
    /// Compares this program's version with the newest version published at the address that the
    /// program's config names (key "UpdateAddress"; a relative address is taken from the program's folder).
    /// </summary>
    public partial class WndCheckForUpdate : Window
    {
        public WndCheckForUpdate()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Uri address = new Uri(new Uri(AppDomain.CurrentDomain.BaseDirectory), ConfigurationManager.AppSettings["UpdateAddress"]);
                Version newest = new Version((await new WebClient().DownloadStringTaskAsync(address)).Trim());
                Version current = Assembly.GetExecutingAssembly().GetName().Version;
                txtStatus.Text = newest > current ? "Version " + newest + " is available (this is version " + current + ")." : "This version (" + current + ") is the newest.";
            }
            catch (Exception ex)
            {
                txtStatus.Text = "The update address could not be read: " + ex.Message;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
