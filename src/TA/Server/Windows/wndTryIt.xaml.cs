/*
 * Reads a fresh AAESLicense once, when the window is built. Whether Continue is enabled picks the
 * notice text and decides if the dialog can return true. Exit always returns false.
 */
using System.Windows;
using TA.TAES.Common;

namespace TA.Server.Windows
{
    /// <summary>
    /// Trial notice: Continue (only while the evaluation has not expired) or Exit.
    /// </summary>
    public partial class wndTryIt : Window
    {
        public wndTryIt()
        {
            InitializeComponent();
            Title = AAESConstants.TAServer;
            // Each new AAESLicense runs the licence check again, so the state is the one current
            // when the window opens.
            btnContinue.IsEnabled = !new AAESLicense().IsEvaluationExpired;
            txtNotice.Text = btnContinue.IsEnabled
                ? "This is a trial version of " + AAESConstants.TAServer + ". Install a licence from the tray menu to keep using it after the trial."
                : "The trial of " + AAESConstants.TAServer + " has expired. Please install a licence.";
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
