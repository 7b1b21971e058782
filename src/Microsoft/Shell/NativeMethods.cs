/*
 * Splits a command-line string into arguments with the Windows shell parser, copies each one into
 * a managed string, then frees the native array.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
    /// <summary>
    /// Skips the runtime's security stack walk on each call into the native functions below.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class NativeMethods
    {
        // Win32 function to split a command line text into an array of arguments.
        // http://msdn.microsoft.com/library/windows/desktop/bb776391.
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string cmdLine, out Int32 numArgs);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public static string[] SplitCommandLine(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs = 0;

                argv = CommandLineToArgvW(cmdLine, out numArgs);

                // A zero pointer means parsing failed; Win32Exception picks up the last Win32
                // error code.
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var result = new string[numArgs];

                for (int i = 0; i < numArgs; i++)
                {
                    // Reads the i-th pointer from the array: entries are pointer-sized, so on
                    // 64-bit, argument 2 sits at byte offset 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                // Frees the array even when copying throws.
                LocalFree(argv);
            }
        }

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
