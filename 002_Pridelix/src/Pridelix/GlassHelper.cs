using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace Pridelix
{
    /// <summary>
    /// Aero glass behind the whole client area of a window (Desktop Window Manager, Windows Vista and
    /// later). Where there is no DWM nothing changes.
    /// </summary>
    public static class GlassHelper
    {
        /// <summary>Sent when desktop composition is switched on or off.</summary>
        public const int WM_DWMCOMPOSITIONCHANGED = 0x031E;

        [StructLayout(LayoutKind.Sequential)]
        struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("dwmapi.dll")]
        static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        [DllImport("dwmapi.dll")]
        static extern int DwmIsCompositionEnabled(out bool pfEnabled);

        /// <summary>
        /// Extends the frame over the whole window while composition is on; while it is off the
        /// window gets its normal background back.
        /// </summary>
        public static void ExtendGlass(Window window)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                HwndSource source = HwndSource.FromHwnd(hwnd);
                bool enabled;
                if (DwmIsCompositionEnabled(out enabled) != 0 || !enabled)
                {
                    window.ClearValue(Control.BackgroundProperty);
                    source.CompositionTarget.BackgroundColor = SystemColors.WindowColor;
                    return;
                }
                window.Background = Brushes.Transparent;
                source.CompositionTarget.BackgroundColor = Colors.Transparent;
                // -1 on every side makes the whole client area glass.
                MARGINS margins = new MARGINS { cxLeftWidth = -1, cxRightWidth = -1, cyTopHeight = -1, cyBottomHeight = -1 };
                DwmExtendFrameIntoClientArea(hwnd, ref margins);
            }
            catch (DllNotFoundException)
            {
            }
        }
    }
}
