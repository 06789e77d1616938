/*
 * Code-behind for a resource dictionary; its handler marks RequestBringIntoView as handled, so the
 * tree view does not scroll to an item when it is selected or focused.
 */
using System.Windows.Controls;
using System.Windows;

namespace Pridelix.MDI
{
    public sealed partial class TreeViewHelper : ResourceDictionary
    {
        public TreeViewHelper()
        {
        }

        private void TreeViewItem_RequestBringIntoView(object
        sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
