using System.Runtime.InteropServices;
using System.Text;

namespace Core
{
	#region External Win32 references and helper methods

	/// <summary>
	/// This class provides wrappers for Win32 calls used by WPF to listen/receive messages
	/// from other instances of the WPF application
	/// </summary>
	internal sealed class NativeMethods
	{
		//Win32 Constants that will be used for Windows Message Processing
		/// <summary>Win32 constant required for Win32 messaging</summary>
		public const int WmSysCommand = 0x0112;
		/// <summary>Win32 constant required for Win32 messaging</summary>
		public const int ScClose = 0xF060;

        //from winuser.h
        const int GwlExStyle = -20;
        /// <summary>
        /// Extended-style bits tested against the value GetWindowLong returns for GwlExStyle; 128
        /// is 0x80 written in decimal.
        /// </summary>
        const int WsExToolWindow = 128;
        const int WsExAppWindow = 0x40000;

        /// <summary>
        /// Show-state values in the form ShowWindow expects; 0 hides the window and 4 shows it
        /// without activating it.
        /// </summary>
        public const int ShowHide = 0;
        public const int ShowNormal = 1;
        public const int ShowMinimized = 2;
        public const int ShowMaximized = 3;
        public const int ShowNoActivate = 4;
        public const int Show = 5;

		/// <summary>Win32 API call that we need to use to manipulate windows on Windoze</summary>
        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);
        /// <summary>Win32 API call that we need to use to manipulate windows on Windoze</summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);
		/// <summary>Win32 API call that we need to use to manipulate windows on Windoze</summary>
		[DllImport("user32.dll")]
		public static extern int SetForegroundWindow(int hWnd);

        /// <summary>
        /// Enumeration continues while the callback returns nonzero and stops at the first 0. The
        /// delegate must stay referenced until the call returns.
        /// </summary>
        [DllImport("user32")]
        public static extern int EnumWindows(WindowEnumProc lpEnumFunc, int lParam);

        /// <summary>
        /// The StringBuilder must hold at least nMaxCount characters; longer titles are cut to fit.
        /// </summary>
        [DllImport("user32")]
        public static extern void GetWindowText(int h, StringBuilder s, int nMaxCount);

        /// <summary>
        /// Bound to the ANSI entry point; the int result carries the whole 32-bit style value.
        /// </summary>
        [DllImport("user32", EntryPoint = "GetWindowLongA")]
        public static extern int GetWindowLong(int hWnd, int nIndex);

        [DllImport("user32")]
        public static extern int GetParent(int hWnd);

        [DllImport("user32")]
        public static extern int GetWindow(int hWnd, int wCmd);

        /// <summary>
        /// Nonzero means the window has the visible style set, even if other windows cover it.
        /// </summary>
        [DllImport("user32")]
        public static extern int IsWindowVisible(int hWnd);

        [DllImport("user32")]
        public static extern int GetDesktopWindow();

		/// <summary>Win32 API call that we need to use to manipulate windows on Windoze</summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(int hWnd, uint Msg, int wParam, int lParam);

        //used in Win32 API calls
        public delegate int WindowEnumProc(int hWnd, int lParam);
	}

    #endregion External Win32 references and helper methods
}
