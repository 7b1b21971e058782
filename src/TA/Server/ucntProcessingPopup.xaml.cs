using System.Windows;
using System.Windows.Controls;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntProcessingPopup.xaml
    /// </summary>
    public partial class ucntProcessingPopup : UserControl
    {
        /// <summary>
        /// Loads the wait message shown while long work runs; it has no logic of its own.
        /// </summary>
        public ucntProcessingPopup()
        {
            InitializeComponent();
        }
    }
}
