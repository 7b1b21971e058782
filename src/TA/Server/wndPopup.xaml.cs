using System.Windows;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Tells that the server manager keeps running in the notification area.
    /// </summary>
    public partial class wndPopup : Window
    {
        public wndPopup()
        {
            InitializeComponent();
            Title = AAESConstants.TAServer;
            txtInfo.Text = AAESConstants.TAServer + " keeps running in the notification area. Double-click its icon there to open it, or right-click it for the menu.";
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
