/*
 * Builds a string identifying the window that has keyboard focus, in the form
 * title:class:executable, using user32 calls and the owning process. Any failure is logged and
 * turned into a null result.
 */
using LORDELIN.Shared.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LORDELIN.Shared
{
    public static class HelperUtils
    {

        [DllImport("user32.dll")]

        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]

        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", SetLastError = true)]

        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]

        static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowTextLength(IntPtr hWnd);

        /// <summary>
        /// The buffer is sized at twice the title length that GetWindowTextLength reports, leaving
        /// room for the terminating null GetWindowText also writes. An untitled window gets a
        /// zero-size buffer and an empty result.
        /// </summary>
        static string GetWindowTitle(IntPtr hWnd)
        {
            int len = GetWindowTextLength(hWnd) * 2;
            StringBuilder sb = new StringBuilder(len);
            GetWindowText(hWnd, sb, len);
            return sb.ToString();
        }

        public static string GetForegroundWindowCaptureString()
        {
            try
            {
                var handle = GetForegroundWindow();
                //get window class name
                StringBuilder className = new StringBuilder(256);
                GetClassName(handle, className, className.Capacity);
                Console.WriteLine(className.ToString());

                //get window name
               
                 //and process executable name
                uint processId = 0;
                GetWindowThreadProcessId(handle, out processId);
                // GetProcessById and MainModule can throw, for example when the process has exited
                // or cannot be inspected; the catch below handles both cases.
                Process proc = Process.GetProcessById((int)processId);
                // Example result: "Report - Editor:EditorWindow:editor.exe"; only the file name of
                // the executable is kept, not its folder.
                return $"{GetWindowTitle(handle)}:{className}:{Path.GetFileName(proc.MainModule.FileName)}";
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"GetForegroundWindowCaptureString Exception: {ex}");
            }
            return null;
        }
    }
}
