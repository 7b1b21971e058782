/*
 * A splash window whose only behaviour is showing the product title taken from
 * AAESConstants.TAServer.
 */
using System.Windows;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for wndSplashScreen.xaml
    /// </summary>
    public partial class wndSplashScreen : Window
    {
        public wndSplashScreen()
        {
            InitializeComponent();
            txtTitle.Text = AAESConstants.TAServer;
        }
    }
}
