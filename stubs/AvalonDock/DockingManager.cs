// Stand-in for AvalonDock 1.x: DockingManager, only the members the project calls.
// Plain layout: the documents in one TabControl and the shown dockable panes in a second one on
// the right. Nothing floats here, so there are no floating windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AvalonDock
{
    public class DockingManager : DockPanel
    {
        public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register("DocumentsSource",
            typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata((d, e) => ((DockingManager)d).OnDocumentsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        // The application has one manager: contents shown without one go to it.
        internal static DockingManager instance;
        internal ManagedContent activeContent;
        private readonly List<DocumentContent> documents = new List<DocumentContent>();
        private readonly TabControl documentTabs = new TabControl();
        /// <summary>
        /// All panes share one tab strip of fixed width on the right, shown only while it holds a
        /// pane, whereas AvalonDock docks panes to any side in panels the user can resize.
        /// </summary>
        private readonly TabControl paneTabs = new TabControl { Width = 250, Visibility = Visibility.Collapsed };

        public event EventHandler ActiveDocumentChanged;

        public DockingManager()
        {
            instance = this;
            Documents = documents.AsReadOnly();
            SetDock(paneTabs, Dock.Right);
            Children.Add(paneTabs);
            Children.Add(documentTabs);
        }

        public ReadOnlyCollection<DocumentContent> Documents { get; }

        public DocumentContent ActiveDocument { get; private set; }

        public Window[] FloatingWindows => Array.Empty<Window>();

        /// <summary>
        /// Documents of this collection are shown here and follow its adds and removes; a closed
        /// document leaves it when it is an IList.
        /// </summary>
        public IEnumerable DocumentsSource
        {
            get { return (IEnumerable)GetValue(DocumentsSourceProperty); }
            set { SetValue(DocumentsSourceProperty, value); }
        }

        private void OnDocumentsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
                oldNotifier.CollectionChanged -= DocumentsSource_CollectionChanged;
            if (newSource is INotifyCollectionChanged newNotifier)
                newNotifier.CollectionChanged += DocumentsSource_CollectionChanged;
            FollowSource(oldSource, newSource);
        }

        private void DocumentsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FollowSource(e.OldItems, e.NewItems);
        }

        private void FollowSource(IEnumerable removed, IEnumerable added)
        {
            if (removed != null)
                foreach (DocumentContent document in removed)
                    Remove(document);
            if (added != null)
                foreach (DocumentContent document in added)
                {
                    Add(document);
                    // The added document becomes active once the dispatcher gets to it, after
                    // the code that added it has finished.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (document.manager == this)
                            document.Activate();
                    }));
                }
        }

        internal void Add(ManagedContent content)
        {
            if (content.manager == null)
            {
                content.manager = this;
                TabItem tab = content.Parent as TabItem ?? NewTab(content);
                if (content is DocumentContent document)
                {
                    documents.Add(document);
                    documentTabs.Items.Add(tab);
                }
                else
                {
                    paneTabs.Items.Add(tab);
                    paneTabs.Visibility = Visibility.Visible;
                }
            }
            if (content is DockableContent)
                paneTabs.SelectedItem = content.Parent;
        }

        internal bool Remove(ManagedContent content)
        {
            if (content.manager != this)
                return false;
            content.manager = null;
            int index = documents.IndexOf(content as DocumentContent);
            if (index >= 0)
            {
                documents.RemoveAt(index);
                documentTabs.Items.Remove(content.Parent);
            }
            else
            {
                paneTabs.Items.Remove(content.Parent);
                paneTabs.Visibility = paneTabs.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            // A removed active document hands over to its neighbour, a removed active pane to the
            // active document.
            DocumentContent activeDocument = ActiveDocument;
            if (content == activeDocument)
                activeDocument = documents.Count > 0 ? documents[Math.Min(index, documents.Count - 1)] : null;
            SetActive(content == activeContent ? activeDocument : activeContent, activeDocument);
            return true;
        }

        internal void Close(DocumentContent document)
        {
            Remove(document);
            if (DocumentsSource is IList source)
                source.Remove(document);
        }

        internal void SetActive(ManagedContent content, DocumentContent document)
        {
            ManagedContent oldContent = activeContent;
            DocumentContent oldDocument = ActiveDocument;
            activeContent = content;
            ActiveDocument = document;
            if (document != null)
                documentTabs.SelectedItem = document.Parent;
            if (content is DockableContent)
                paneTabs.SelectedItem = content.Parent;
            if (oldDocument != document)
            {
                oldDocument?.OnIsActiveDocumentChanged();
                document?.OnIsActiveDocumentChanged();
                ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
            }
            if (oldContent != content)
            {
                oldContent?.OnIsActiveContentChanged();
                content?.OnIsActiveContentChanged();
            }
        }

        private static TabItem NewTab(ManagedContent content)
        {
            StackPanel header = new StackPanel { Orientation = Orientation.Horizontal };
            TabItem tab = new TabItem { Header = header, Content = content };
            if (content is DocumentContent)
            {
                Image icon = new Image { Width = 16, Height = 16 };
                icon.SetBinding(Image.SourceProperty, new Binding("Icon") { Source = content });
                header.Children.Add(icon);
                // A TabColor that names no brush leaves the header uncoloured.
                header.SetBinding(Panel.BackgroundProperty, new Binding("TabColor") { Source = content });
            }
            TextBlock title = new TextBlock();
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = content });
            header.Children.Add(title);
            tab.PreviewMouseLeftButtonDown += (sender, e) => content.Activate();
            return tab;
        }
    }
}
