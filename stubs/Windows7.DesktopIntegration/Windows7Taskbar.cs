// Stand-in for the Windows7.DesktopIntegration library (Windows API Code Pack era).
// The Windows 7 taskbar progress is a Windows shell feature that no other host has: these calls
// accept their arguments and change nothing. Only the members the project calls are here.
using System.Windows;

namespace Windows7.DesktopIntegration
{
    public static class Windows7Taskbar
    {
        public enum ThumbnailProgressState
        {
            NoProgress = 0,
            Indeterminate = 0x1
        }
    }
}

namespace Windows7.DesktopIntegration.WindowsForms
{
    public static class WPFExtensions
    {
        public static void SetTaskbarProgress(this Window window, float percent)
        {
        }

        public static void SetTaskbarProgressState(this Window window, Windows7Taskbar.ThumbnailProgressState state)
        {
        }
    }
}
