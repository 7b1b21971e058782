using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TA.TAES.Common;

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for PopupContainer.xaml
    /// </summary>
    public partial class PopupContainer : Window
    {
        public PopupContainer()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PopupContainer_Loaded);

        }
        /// <summary>
        /// Moves focus to the first focusable child once the content exists.
        /// </summary>
        void PopupContainer_Loaded(object sender, RoutedEventArgs e)
        {
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        } 
        /// <summary>
        /// Only Top is recomputed, as the owner's Top plus half the gap between owner height and
        /// this window's height.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Owner == null)
                return;
            double height = Owner.ActualHeight;
            this.Top = Owner.Top + (height - this.ActualHeight) / 2;
        }

    }
}
