// Stand-in for AvalonDock 1.x (temporary skeleton; the stand-ins issue replaces it).
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockingManager : ContentControl { }
    public class ManagedContent : ContentControl
    {
        public string Title { get; set; }
        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;
        public event EventHandler IsActiveContentChanged;
    }
    public class DocumentContent : ManagedContent { public event EventHandler IsActiveDocumentChanged; }
    public class DockableContent : ManagedContent { }
    public enum DockableContentState { None, Docked, FloatingWindow, DockableWindow, Document, AutoHide, Hidden }
}
