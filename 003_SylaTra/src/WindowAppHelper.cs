/*
 * Brings up the calculator, the on-screen keyboard or the touch input panel, using Win32 calls
 * imported from user32.dll. OpenCalc and OpenOsk first scan running processes by name. If one
 * matches, they bring its main window forward instead of starting a second copy; otherwise they
 * start the program and call SetForegroundWindow on the new process's main window handle.
 * OpenTabTip skips that check and finds its executable through the registry. Failures show a
 * message box instead of propagating.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace SylaTra
{
    public class WindowAppHelper
    {
        /// <summary>
        /// Special insert-after handles and SWP_ flags for the SetWindowPos import, with the values
        /// the Win32 API defines.
        /// </summary>
        private static IntPtr HWND_BOTTOM = new IntPtr(1);
        private static IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private static IntPtr HWND_TOP = new IntPtr(0);
        private static IntPtr HWND_TOPMOST = new IntPtr(-1);

        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_NOREDRAW = 0x0008;
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const uint SWP_SHOWWINDOW = 0x0040;
        private const uint SWP_HIDEWINDOW = 0x0080;
        private const uint SWP_NOCOPYBITS = 0x0100;
        private const uint SWP_NOOWNERZORDER = 0x0200;
        private const uint SWP_NOSENDCHANGING = 0x0400;

        [
            DllImport("user32.dll", EntryPoint = "SetWindowPos")
        ]
        private static extern bool SetWindowPos(
            IntPtr hWnd,
            IntPtr hWndInsertAfter,
            int X, int Y, int cx, int cy,
            uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void OpenCalc()
        {
            try
            {
                foreach (Process running in Process.GetProcesses())
                {
                    // ProcessName carries no ".exe" suffix, and Equals is case-sensitive, so only
                    // a process named exactly "calc" matches.
                    if (running.ProcessName.Equals("calc"))
                    {
                        SetForegroundWindow(running.MainWindowHandle);
                        return;
                    }
                }

                {
                    Process process = new Process();
                    process.StartInfo.Arguments = "";
                    // No directory is given, so calc.exe is found by the system's usual search
                    // rules.
                    process.StartInfo.FileName = "calc.exe";
                    process.Start();
                    SetForegroundWindow(process.MainWindowHandle);
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("打开计算器程序失败！");
            }
        }

        public static void OpenOsk()
        {
            try
            {
                foreach (Process running in Process.GetProcesses())
                {
                    if (running.ProcessName.Equals("osk"))
                    {
                        SetForegroundWindow(running.MainWindowHandle);
                        return;
                    }
                }
				
				// Unlike the calculator, the keyboard program is looked for in the application's
				// own folder.
				string file=System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"osk.exe");
				
                {
                    Process process = new Process();
                    process.StartInfo.Arguments = "";
                    process.StartInfo.FileName = file;
                    process.Start();
                    SetForegroundWindow(process.MainWindowHandle);
                }
            }
            catch (Exception ee)
            {
                // The message includes the full exception text.
                System.Windows.MessageBox.Show("打开屏幕键盘程序失败！"+ee.ToString());
            }
        }

        public static void OpenTabTip()
        {
            try
            {
                // The App Paths key is opened read-only. If the key is absent, nothing is started
                // and no message appears.
                using (Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\TabTip.exe", false))
                {
                    if (regkey != null)
                    {
                        // The key's default value holds the executable path; if that value is
                        // unset, the plain name TabTip.exe is used.
                        string path = regkey.GetValue("", "TabTip.exe").ToString();
                        if (!System.IO.File.Exists(path))
                        {
                            // If the path does not exist, " (x86)" is removed from it, so a path
                            // under "Program Files (x86)" becomes one under "Program Files". The
                            // result is launched without being checked again.
                            path = path.Replace(" (x86)", "");
                        }
                        Process process = new Process();
                        process.StartInfo.Arguments = "";
                        process.StartInfo.FileName = path;
                        process.Start();
                        SetForegroundWindow(process.MainWindowHandle);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("打开输入面板失败！");
            }
        }
    }
}
