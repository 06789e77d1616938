/*
 * Starts the application and makes sure only one instance runs at a time. Main reads an input
 * argument and an optional maximize number from the command line, then searches for another
 * process with the same name. If it finds one, it restores and focuses that process's main window,
 * passes the input argument to it with WM_COPYDATA and exits without starting WPF. Otherwise it
 * configures log4net, creates the App, stores both arguments in Application.Properties for the
 * startup window to read, and runs the message loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Core;

namespace Pridelix
{
    public sealed class App : System.Windows.Application
    {

        public const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Managed copy of the Win32 COPYDATASTRUCT. lpData is marshalled as an ANSI string, so
        /// cbData has to count bytes in the system's default code page, not characters.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int IsIconic(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int OpenIcon(IntPtr hwnd);
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, // handle to destination window
            int Msg, // message
            int wParam, // first message parameter
            ref COPYDATASTRUCT lParam // second message parameter
              );
        /// <summary>
        /// Second argument: for an argument made of the two-character prefix followed by 12, the
        /// value 12 is parsed. The length check above guarantees at least one character after the
        /// prefix.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            int maximizeFromCommandLine = 0;
            string inputArg = "";
            if (args.Length > 0)
                inputArg = args[0];

            if (args.Length > 1)
            {
                if (args[1].Length > 2)
                {
                    if (args[1].Substring(0, 2) == StringResources.fc(128697))
                    {                        
                        // A number that fails to parse shows an error box but does not stop
                        // startup; maximizeFromCommandLine stays 0.
                        try
                        {
                            maximizeFromCommandLine = Convert.ToInt32(args[1].Substring(2));
                        }
                        catch
                        {
                            System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(StringResources.fc(3891) + args[1] + StringResources.fc(128702), StringResources.fc(128791), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }

                }
            }
            // Only the first other process with the same name is handled, because the method
            // returns right after sending the message to it.
            foreach (System.Diagnostics.Process p in System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName))
            {
                if (p.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    IntPtr hwnd = p.MainWindowHandle;
                    if (IsIconic(hwnd) != 0)
                    {
                        // If the minimized window cannot be restored, an exception is thrown and
                        // this instance stops before sending anything.
                        if (OpenIcon(hwnd) == 0)
                        {
                            throw new Exception(StringResources.fc(128802));
                        }
                    }
                    int ret = SetForegroundWindow(hwnd);
                    
                    App.COPYDATASTRUCT cds;
                    string message = StringResources.fc(10352) + inputArg;
                    // cbData includes one extra byte for the terminating null of the marshalled
                    // string. For example, a 10-byte message gives cbData 11.
                    int size = System.Text.Encoding.Default.GetBytes(message).Length;
                    cds.dwData = (IntPtr)100;
                    cds.lpData = message;
                    cds.cbData = size + 1;
                    // SendMessage blocks until the other window has processed WM_COPYDATA, so the
                    // marshalled string stays valid for the whole call.
                    int retval = SendMessage(hwnd.ToInt32(), WM_COPYDATA, 0, ref cds);
                    
                    return;                    
                }

            }
            // Logging is configured only on the path that actually starts the UI.
            System.Collections.ICollection c = log4net.Config.XmlConfigurator.Configure();
            App app = new Pridelix.App();
            app.StartupUri = new Uri(StringResources.fc(128867), UriKind.RelativeOrAbsolute);
            app.Properties.Add(StringResources.fc(128908), inputArg);
            app.Properties.Add(StringResources.fc(128937), maximizeFromCommandLine.ToString());
            app.Run();
        }
    }
}
