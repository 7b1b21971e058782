using System.Windows;

namespace TA.Server
{ 
    public partial class wndLoadingPopup : Window
    {
        /// <summary>
        /// DoEvents before and after InitializeComponent lets pending UI work, including this
        /// window's rendering, run before the caller goes on.
        /// </summary>
        public wndLoadingPopup()
        {
            DispatcherHelper.DoEvents();
            InitializeComponent();
            DispatcherHelper.DoEvents();
        }
    }
}
