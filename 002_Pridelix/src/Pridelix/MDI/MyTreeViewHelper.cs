/*
 * Adds a read-only attached property, IsMouseDirectlyOverItem, to tree view items. It is true only
 * for the innermost TreeViewItem under the mouse, not for its parent items. On each mouse enter or
 * leave, the previously marked item is cleared. A custom bubbling event is then raised from the
 * element under the mouse, and the first TreeViewItem it reaches becomes the marked item. The
 * property value itself always comes from the coerce callback, which compares the item with the
 * stored one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pridelix.MDI
{
    public static class MyTreeViewHelper
    {
        /// <summary>
        /// The single item whose property currently coerces to true, or null when none is marked.
        /// </summary>
        static TreeViewItem mostRecentMouseOverItem = null;
        public static readonly DependencyProperty IsMouseDirectlyOverItemProperty;
        private static readonly DependencyPropertyKey IsMouseDirectlyOverItemPropertyKey;
        private static readonly RoutedEvent IsMouseDirectlyOverItemChangedEvent;
        static MyTreeViewHelper()
        {
            IsMouseDirectlyOverItemPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsMouseDirectlyOverItem", typeof(Boolean), typeof(MyTreeViewHelper),
                 new FrameworkPropertyMetadata(null, new CoerceValueCallback(OnCoerceIsMouseDirectlyOverItemProperty)));
            IsMouseDirectlyOverItemProperty = IsMouseDirectlyOverItemPropertyKey.DependencyProperty;

            IsMouseDirectlyOverItemChangedEvent = EventManager.RegisterRoutedEvent("IsMouseDirectlyOverItemChanged", RoutingStrategy.Bubble,
                 typeof(RoutedEventHandler), typeof(MyTreeViewHelper));

            // The final true also delivers enter and leave events that other handlers have already
            // marked handled.
            EventManager.RegisterClassHandler(typeof(TreeViewItem), TreeViewItem.MouseEnterEvent, new MouseEventHandler(OnMouseOverItemChanged), true);

            EventManager.RegisterClassHandler(typeof(TreeViewItem), TreeViewItem.MouseLeaveEvent, new MouseEventHandler(OnMouseOverItemChanged), true);

            EventManager.RegisterClassHandler(typeof(TreeViewItem), IsMouseDirectlyOverItemChangedEvent, new RoutedEventHandler(OnMouseOverItemChanged));
        }

        public static bool GetIsMouseDirectlyOverItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMouseDirectlyOverItemProperty);
        }

        private static object OnCoerceIsMouseDirectlyOverItemProperty(DependencyObject sender, object value)
        {
            // InvalidateProperty re-runs this callback, so setting or clearing
            // mostRecentMouseOverItem before invalidating decides the new value.
            if (Object.ReferenceEquals(sender, mostRecentMouseOverItem))
            {
                return true;
            }
            return false;
        }

        private static void OnMouseOverItemChanged(object sender, RoutedEventArgs e)
        {
            mostRecentMouseOverItem = sender as TreeViewItem;
            mostRecentMouseOverItem.InvalidateProperty(IsMouseDirectlyOverItemProperty);
            // Stopping the bubble here keeps outer TreeViewItems from taking the mark away from
            // the innermost one.
            e.Handled = true;
        }

        private static void OnMouseOverItemChanged(object sender, MouseEventArgs e)
        {
            lock (IsMouseDirectlyOverItemProperty)
            {
                if (mostRecentMouseOverItem != null)
                {
                    TreeViewItem tviElementToInvalidate = mostRecentMouseOverItem;
                    // The field is cleared before invalidating, so the old item coerces to false.
                    mostRecentMouseOverItem = null;
                    tviElementToInvalidate.InvalidateProperty(IsMouseDirectlyOverItemProperty);
                }

                IInputElement inputElement = Mouse.DirectlyOver;
                if (inputElement != null)
                {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(MyTreeViewHelper.IsMouseDirectlyOverItemChangedEvent);
                    // The event bubbles from the element under the mouse up to the nearest
                    // TreeViewItem, whose class handler marks it.
                    inputElement.RaiseEvent(newEventArgs);
                }
            }
        }
    }
}
