using System.Windows.Media;

namespace TA.Server.Statics
{
    public static class DefaultColors
    {
        public static readonly Brush ApplicationBackgroundBrush = Brushes.WhiteSmoke;
    }
}
