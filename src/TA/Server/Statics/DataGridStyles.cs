using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TA.Server.Statics
{
    public static class DataGridStyles
    {
        /// <summary>
        /// Binds ItemsSource to the DataContext, since the dashboard grids set only their DataContext.
        /// </summary>
        public static readonly Style DefaultDataGrid = new Style(typeof(DataGrid))
        {
            Setters = { new Setter(ItemsControl.ItemsSourceProperty, new Binding()) }
        };
    }
}
