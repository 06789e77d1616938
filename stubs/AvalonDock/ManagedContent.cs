// Stand-in for AvalonDock 1.x: the contents a DockingManager shows (ManagedContent, DocumentContent,
// DockableContent, DockableContentState), only the members the project calls.
// A content is shown while its manager holds it; activating one makes it the manager's active
// content (and, for a document, its active document) and tells the old and the new one.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AvalonDock
{
    public enum DockableContentState
    {
        Docked,
        Hidden
    }

    public abstract class ManagedContent : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ManagedContent));

        internal DockingManager manager;

        public event EventHandler IsActiveContentChanged;

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsActiveContent => manager != null && manager.activeContent == this;

        internal void OnIsActiveContentChanged()
        {
            IsActiveContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Show(DockingManager.instance);
        }

        public void Show(DockingManager dockingManager)
        {
            dockingManager.Add(this);
        }

        /// <summary>
        /// Keeps the content but stops showing it; false when it was not shown.
        /// </summary>
        public bool Hide()
        {
            return manager != null && manager.Remove(this);
        }

        public void Activate()
        {
            if (manager == null)
                Show();
            manager.SetActive(this, this as DocumentContent ?? manager.ActiveDocument);
        }

        // Keyboard focus inside a shown content activates it.
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if ((bool)e.NewValue && manager != null)
                Activate();
        }
    }

    public class DocumentContent : ManagedContent
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DocumentContent));
        public static readonly DependencyProperty TabColorProperty = DependencyProperty.Register("TabColor", typeof(string), typeof(DocumentContent));

        public event EventHandler IsActiveDocumentChanged;
        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The background of the tab header, as a brush name or colour string.
        /// </summary>
        public string TabColor
        {
            get { return (string)GetValue(TabColorProperty); }
            set { SetValue(TabColorProperty, value); }
        }

        public bool IsActiveDocument => manager != null && manager.ActiveDocument == this;

        public bool IsFloating => false;

        internal void OnIsActiveDocumentChanged()
        {
            IsActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises Closing; unless it is cancelled, the document leaves its manager and Closed follows.
        /// </summary>
        public bool Close()
        {
            CancelEventArgs e = new CancelEventArgs();
            Closing?.Invoke(this, e);
            if (e.Cancel)
                return false;
            manager?.Close(this);
            Closed?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    public class DockableContent : ManagedContent
    {
        public DockableContentState State => manager != null ? DockableContentState.Docked : DockableContentState.Hidden;
    }
}
