/*
 * One instance per user: the first instance owns a named mutex and an IPC channel; a later instance
 * sends its command line over that channel and ends, and the first instance hands it on to the application.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Window messages that NativeMethods.MessageHandler receives.
    /// </summary>
    internal enum WM
    {
        NULL = 0x0000,
        CLOSE = 0x0010,
        QUERYENDSESSION = 0x0011,
        ENDSESSION = 0x0016,
        SHOWWINDOW = 0x0018,
    }

    /// <summary>
    /// The application that receives the command line of a later instance.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string RemoteServiceName = "SingleInstanceApplicationService";
        private static Mutex singleInstanceMutex;
        private static IpcServerChannel channel;

        /// <summary>
        /// True for the first instance of this user; a later instance signals the first one and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + "_" + Environment.UserName;
            string channelName = applicationIdentifier + "_IPCChannel";
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
                CreateRemoteService(channelName);
            else
                SignalFirstInstance(channelName, NativeMethods.SplitCommandLine(Environment.CommandLine));
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void CreateRemoteService(string channelName)
        {
            channel = new IpcServerChannel(channelName, channelName);
            ChannelServices.RegisterChannel(channel, true);
            RemotingServices.Marshal(new IPCRemoteService(), RemoteServiceName);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), true);
            IPCRemoteService firstInstance = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), "ipc://" + channelName + "/" + RemoteServiceName);
            if (firstInstance != null)
                firstInstance.InvokeFirstInstance(args);
        }

        private class IPCRemoteService : MarshalByRefObject
        {
            /// <summary>
            /// Runs on a remoting thread, so the arguments are passed to the application on its dispatcher.
            /// </summary>
            public void InvokeFirstInstance(IList<string> args)
            {
                if (Application.Current != null)
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
            }

            /// <summary>
            /// The service lives as long as the first instance.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
