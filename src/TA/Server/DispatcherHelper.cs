using System;
using System.Windows;
using System.Windows.Threading;
using System.Security.Permissions;
using System.Reflection;
using System.Diagnostics;
using TA.TAES.Common;

namespace TA.Server
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// This method will process Dispatcher Messages until all of them have been handled.
        /// This allows the UI to be refreshed even when processing a long-running procedure.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            // The Background-priority callback runs only after all higher-priority queued work,
            // then ends the nested frame, so PushFrame returns once the queue has drained to that
            // level.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            try
            {
                // PushFrame throws InvalidOperationException when dispatcher processing is
                // suspended; that is logged and the call returns.
                Dispatcher.PushFrame(frame);
            }
            catch (InvalidOperationException ex)
            {
                ApplicationLog.Write(ApplicationLog.LogTypes.Error, ApplicationLog.Modules.TAServer, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }

        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
