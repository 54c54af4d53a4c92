/*
 * Opens programs, files and the shell Properties dialog for a path. LaunchProcess goes through
 * Process.Start, while ShellExec and ShowFileProperties both route to ShellExecute, which fills a
 * native SHELLEXECUTEINFO and hands it to shell32's ShellExecuteEx with a verb and mask.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Pelrorix.Utils
{
    public static class Shell
    {
        /// <summary>
        /// Passed by ShowFileProperties so the shell resolves the properties verb; ShellExec passes
        /// zero instead.
        /// </summary>
        private const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;
        private const int SW_SHOW = 5;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        public static void LaunchProcess(string program, string arguments)
        {
            Process.Start(program, arguments);
        }

        public static void ShowFileProperties(string file)
        {
            ShellExecute("properties", file, SEE_MASK_INVOKEIDLIST);
        }

        public static void ShellExec(string file)
        {
            ShellExecute("open", file, 0);
        }

        private static void ShellExecute(string verb, string file, uint mask)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            // The API checks cbSize against the structure size, so it must be set before the call.
            info.cbSize = Marshal.SizeOf(info);
            info.fMask = mask;
            info.lpVerb = verb;
            info.lpFile = file;
            info.nShow = SW_SHOW;
            ShellExecuteEx(ref info);
        }
    }
}
