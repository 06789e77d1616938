using System.Runtime.InteropServices;
using System.Text;

namespace ClipboadUtility
{
	/// <summary>
	/// user32 functions that list the top-level windows (ProcessListCbox) and bring the paste target forward (SEND_PASET).
	/// </summary>
	internal static class WindowNative
	{
		[DllImport("user32.dll")]
		public static extern int SetForegroundWindow(int hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern int GetWindow(int hWnd, int uCmd);

		[DllImport("user32.dll")]
		public static extern int GetDesktopWindow();

		[DllImport("user32.dll")]
		public static extern int IsWindowVisible(int hWnd);

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int GetWindowText(int hWnd, StringBuilder lpString, int nMaxCount);
	}
}
