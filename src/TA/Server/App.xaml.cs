using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Microsoft.Shell;
using TA.TAES.Common;

[assembly: AssemblyVersion("1.0.0.0")]

namespace TA.Server
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Runs the licence check (through AAESLicense, which runs the runtime's initializer) before any window, then one instance per user; a later instance hands its
        /// command line to the running one and ends.
        /// </summary>
        [System.STAThread]
        public static void Main()
        {
            new AAESLicense();
            if (SingleInstance<App>.InitializeAsFirstInstance(AAESConstants.TAServer))
            {
                App application = new App();
                application.InitializeComponent();
                application.Run();
                SingleInstance<App>.Cleanup();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            return ((MainWindow)MainWindow).ProcessCommandLineArgs(args);
        }
    }
}
