/*
 * A user control whose only behaviour is showing or hiding the order-more text.
 */
using System.Windows;
using System.Windows.Controls;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for ucntClientManager.xaml
    /// </summary>
    public partial class ucntClientManager : UserControl
    {
        public ucntClientManager()
        {
            InitializeComponent();
        }

        public void HandleOrderMoreVisibility(bool isVisible)
        {
            // Collapsed rather than Hidden, so the hidden text takes no layout space.
            txtOrderMore.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
