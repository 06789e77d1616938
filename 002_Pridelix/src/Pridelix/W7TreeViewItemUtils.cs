using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Pridelix
{
    /// <summary>
    /// Selected tree items in the light blue of the Windows 7 explorer, with dark text, whether the
    /// tree has the focus or not.
    /// </summary>
    public static class W7TreeViewItemUtils
    {
        static readonly object[] keys = { SystemColors.HighlightBrushKey, SystemColors.HighlightTextBrushKey, SystemColors.InactiveSelectionHighlightBrushKey, SystemColors.InactiveSelectionHighlightTextBrushKey };
        static readonly Brush[] brushes = { new SolidColorBrush(Color.FromRgb(0xCC, 0xE8, 0xFF)), Brushes.Black, new SolidColorBrush(Color.FromRgb(0xD9, 0xD9, 0xD9)), Brushes.Black };

        public static void SetIsEnabled(TreeView treeView, bool isEnabled)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                if (isEnabled)
                    treeView.Resources[keys[i]] = brushes[i];
                else
                    treeView.Resources.Remove(keys[i]);
            }
        }
    }
}
