/*
 * Shows a dockable tree of the files behind the active document or project and remembers which
 * nodes are open. In single-document mode, refreshAll builds a PridelixProject from the editor's
 * file name, and fileListTreeInsert walks its master file recursively into FileListItem nodes. In
 * project mode, addProject puts that same tree under one project node. Expand state is captured by
 * saveTreeViewItemsState into a dictionary keyed by item ID, kept on the document, and reapplied
 * by updateTreeViewExpandState after each rebuild, which first collapses everything.
 * Double-clicking a node opens the project tab, opens an image in an external program, or opens
 * the file in the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Explorer.xaml
    /// </summary>
    public sealed partial class Explorer : AvalonDock.DockableContent
    {
        MainWindow mainWindow;
        /// <summary>
        /// List bound as the tree's ItemsSource; refreshAll and addProject replace or clear it, and
        /// refreshTitle renames its first entry.
        /// </summary>
        List<FileListItem> fli;
        /// <summary>
        /// Parent that fileListTreeInsert attaches the next file node to; null means the next node
        /// becomes the root stored in masterFileTreeItem.
        /// </summary>
        private FileListItem activeFileListItem = null;

        private FileListItem masterFileTreeItem = null;
        /// <summary>
        /// Accumulator shared by both saveTreeViewItemsState overloads; the TreeView overload
        /// replaces it with a new dictionary, so it must run before the list overload.
        /// </summary>
        private Dictionary<string, bool> treeViewStateCopy;

        public Explorer(MainWindow m)
        {
            InitializeComponent();
            this.mainWindow = m;

            W7TreeViewItemUtils.SetIsEnabled(this.fileTree, true);
        }

        /// <summary>
        /// Called when the active editor changes: the tree still shows the previous document, so
        /// its expand state is saved onto lastOpenedDoc before the rebuild.
        /// </summary>
        public void refreshDocChange()
        {
            if (mainWindow.ActiveEditor == null) return;

            if (mainWindow.lastOpenedDoc != null)
            {
                mainWindow.lastOpenedDoc.treeViewStateFiles = saveTreeViewItemsState(fileTree);
            }

            refreshAll();
        }

        public void refreshDoc(bool saveState = true)
        {
            // In project mode the tree belongs to the project, not the single document, so nothing
            // is rebuilt or saved here.
            if (mainWindow.ActiveEditor == null || mainWindow.ActiveProject != null) return;

            mainWindow.refreshFolding = true;
            if (saveState)
            {
                // Passing false skips the save, so the rebuild restores whatever state the editor
                // form already holds.
                mainWindow.ActiveEditorForm.treeViewStateFiles = saveTreeViewItemsState(fileTree);
            }

            refreshAll();
        }

        private void setTreeItems(List<FileListItem> items)
        {
            fileTree.ItemsSource = items;
        }

        public void refreshAll()
        {
            // fli must exist before any branch below binds or clears it.
            if (fli == null)
                fli = new List<FileListItem>();

            if (mainWindow.ActiveEditor == null && mainWindow.ActiveProject == null)
            {
                // With neither an editor nor a project, the tree is emptied.
                fli.Clear();
                setTreeItems(fli);
                CollectionViewSource.GetDefaultView(fileTree.ItemsSource).Refresh();
                return;
            }

            // In project mode fli is left as built by addProject; only single-document mode
            // rebuilds it here.
            if (mainWindow.ActiveProject == null)
            {

                if (mainWindow.ActiveEditorForm != null && mainWindow.ActiveEditorForm.fileName != null)
                {
                    PridelixProject p = new PridelixProject(mainWindow.ActiveEditorForm.fileName, mainWindow.fileEncoding);
                    // Resetting the cursor makes the next inserted file the new root, so no node
                    // from an earlier build is reused as a parent.
                    activeFileListItem = null;
                    fileListTreeInsert(p.MasterFile);
                    fli = new List<FileListItem>();
                    fli.Add(masterFileTreeItem);
                }
                else
                {
                    fli.Clear();
                }
            }

            setTreeItems(fli);
            // Everything is collapsed first, so only nodes saved as expanded end up open. In
            // project mode no saved state is reapplied here, which leaves the tree collapsed.
            collapse_Click(null, null);

            if (mainWindow.ActiveEditorForm != null && mainWindow.ActiveProject == null)
            {
                if (mainWindow.ActiveEditorForm.treeViewStateFiles != null)
                {
                    updateTreeViewExpandState(fileTree, mainWindow.ActiveEditorForm.treeViewStateFiles);
                }
            }

            // Refreshing the default view makes the tree pick up changes made to the list and its
            // items in place.
            CollectionViewSource.GetDefaultView(fileTree.ItemsSource).Refresh();
            
        }

        

        public void refreshTitle()
        {
            // Nothing to rename until a tree has been built.
            if (fli == null || fli.Count == 0) return;
            if (mainWindow.ActiveProject != null)
                fli[0].Name = mainWindow.ActiveProject.ProjectName;
            setTreeItems(fli);
            
            refreshAll();
        }

        /// <summary>
        /// The project root is a single node whose only child is the master file's tree; when the
        /// project has no master file, the root stays empty.
        /// </summary>
        public void addProject(PridelixProject p)
        {
            activeFileListItem = null;
            fli = new List<FileListItem>();
            FileListItem project = new FileListItem() { Name = p.ProjectName, Type = FileType.Project };
            fli.Add(project);
            fileListTreeInsert(p.MasterFile);
            if (masterFileTreeItem != null)
                fli[0].Children.Add(masterFileTreeItem);
            setTreeItems(fli);
            refreshAll();
        }

        void rightButtonDown(object sender, EventArgs e)
        {   
        }

        /// <summary>
        /// Opens the selected node by type. The event is marked handled even when nothing is
        /// selected, so the tree's own double-click handling never runs.
        /// </summary>
        private void previewDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (fileTree.SelectedItem != null)
            {
                FileListItem f = fileTree.SelectedItem as FileListItem;

                if (f.Type == FileType.Project)
                {
                    // Reuses the open project tab instead of creating a second one.
                    if (mainWindow.ActiveProjectTab != null)
                    {
                        mainWindow.ActiveProjectTab.Activate();
                    }
                    else
                    {
                        Project p = new Project(mainWindow, mainWindow.ActiveProject);
                        p.Show(mainWindow.dockingManager);
                        p.Activate();
                        mainWindow.ActiveProjectTab = p;
                    }
                }
                else if (f.Type == FileType.Image)
                {
                    string fn=null;
                    // Tries the stored name as given, then with .png, .bmp, .jpg and .jpeg
                    // appended, in that order. For example, a name "fig/plot" with only
                    // "fig/plot.jpg" on disk opens the .jpg.
                    if (System.IO.File.Exists(f.Name)) fn = f.Name;
                    else if (System.IO.File.Exists(f.Name+".png")) fn = f.Name+".png";
                    else if (System.IO.File.Exists(f.Name + ".bmp")) fn = f.Name + ".bmp";
                    else if (System.IO.File.Exists(f.Name + ".jpg")) fn = f.Name + ".jpg";
                    else if (System.IO.File.Exists(f.Name + ".jpeg")) fn = f.Name + ".jpeg";
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Die Datei " + f.Name + " kann nicht gefunden werden." +
                            " Bitte überprüfen Sie ob der angegebene Pfad richtig ist.", "Pridelix",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error
                            );
                        return;
                    }
                    // Only the file name is set, so which program shows the image is left to the
                    // system; if none can be started, the user sees a warning.
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = fn;
                    try
                    {
                        p.Start();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("Es kann keine Anwendung zum anzeigen der Datei gefunden werden."
                            , "Pridelix", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                }
                else
                    mainWindow.openFiles(f.Name, 0);
            }
            e.Handled = true;
        }
		private void previewRightButtonDown(object sender, MouseButtonEventArgs e)
		{
            // Focusing the item under the cursor before the context menu opens makes the
            // right-clicked row the one that menu commands act on.
            var treeViewItem = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
		    if (treeViewItem != null)
		    {
		        treeViewItem.Focus();
                rightButtonDown(sender, e);
		        e.Handled = true;
		    }
		}
		
		/// <summary>
		/// Walks up the visual tree until an element of exactly type T is found, and returns null
		/// at the root. A subclass of T does not match, because types are compared for equality.
		/// </summary>
		static DependencyObject FindVisualParent<T>(DependencyObject obj)
		{
			while (obj != null && obj.GetType() != typeof(T))
				obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);

			return obj;
		}

        /// <summary>
        /// Builds the node for one LaTeX file and recurses into its included files. Children are
        /// added in the order bibliography files, included files (each with its own subtree), then
        /// images. A null file adds nothing and clears masterFileTreeItem.
        /// </summary>
        private void fileListTreeInsert(LatexFile Master)
        {
            if (Master == null)
            {
                masterFileTreeItem = null;
                return;
            }
            FileListItem x = new FileListItem() { Name = Master.Filename, Type = FileType.Latex };
            if (activeFileListItem != null)
            {
                activeFileListItem.Children.Add(x);
            }
            else
                masterFileTreeItem = x;

            // The new node becomes the parent for its bibliography files and for the recursive
            // calls below.
            activeFileListItem = x;

            int bibLength = 0;
            if (Master.BibtexFiles != null)
                bibLength = Master.BibtexFiles.Count();

            for (int i = 0; i < bibLength; i++)
            {
                string name = Master.BibtexFiles[i];
                activeFileListItem.Children.Add(new FileListItem() { Name = name, Type = FileType.Bibtex });
            }

            if (Master.Files != null)
                for (int i = 0, c = Master.Files.Count(); i < c; ++i)
                {
                    // Each recursive call leaves activeFileListItem pointing at the node it
                    // created, so it is reset to this file's node before each sibling. Otherwise,
                    // for example, a second include would be nested under the first one.
                    activeFileListItem = x;
                    fileListTreeInsert(Master.Files[i]);
                }

            int imgLength = 0;
            if (Master.ImageFiles != null)
                imgLength = Master.ImageFiles.Count();

            for (int i = 0; i < imgLength; i++)
            {
                string path = Master.ImageFiles[i];
                // Images are added to x directly, because activeFileListItem was moved by the
                // recursion above.
                x.Children.Add(new FileListItem() { Name = path, Type = FileType.Image });
            }
        }

        /// <summary>
        /// Records IsExpanded per item ID, only for items that have children; leaves are skipped
        /// because they cannot expand. When an ID repeats, the first item seen wins. The returned
        /// dictionary is not touched by later calls, which each create a new one.
        /// </summary>
        private Dictionary<string, bool> saveTreeViewItemsState(TreeView tree)
        {
            treeViewStateCopy = new Dictionary<string, bool>();

            for (int i = 0; i < tree.Items.Count; ++i)
            {
                if (((FileListItem)tree.Items[i]).Children != null)
                {
                    if (((FileListItem)tree.Items[i]).Children.Count > 0)
                    {
                        if (!treeViewStateCopy.ContainsKey(((FileListItem)tree.Items[i]).ID))
                            treeViewStateCopy.Add(((FileListItem)tree.Items[i]).ID, ((FileListItem)tree.Items[i]).IsExpanded);

                        saveTreeViewItemsState(((FileListItem)tree.Items[i]).Children);
                    }
                }
            }

            return treeViewStateCopy;
        }

        private void saveTreeViewItemsState(List<FileListItem> children)
        {
            for (int i = 0; i < children.Count; ++i )
            {
                if (children[i].Children != null)
                {
                    if (children[i].Children.Count > 0)
                    {
                        if (!treeViewStateCopy.ContainsKey(children[i].ID))
                            treeViewStateCopy.Add(children[i].ID, children[i].IsExpanded);

                        saveTreeViewItemsState(children[i].Children);
                    }
                }
            }
        }


        /// <summary>
        /// Applies saved expand flags. An item whose ID is missing from the dictionary keeps its
        /// current state, and its subtree is not visited.
        /// </summary>
        private void updateTreeViewExpandState(TreeView tree, Dictionary<string, bool> treeViewState)
        {
            for (int i = 0; i < tree.Items.Count; ++i)
            {
                if (treeViewState.ContainsKey(((FileListItem)tree.Items[i]).ID))
                {
                    if (treeViewState[((FileListItem)tree.Items[i]).ID] == true)
                        ((FileListItem)tree.Items[i]).IsExpanded = true;
                    else
                        ((FileListItem)tree.Items[i]).IsExpanded = false;
                    if (((FileListItem)tree.Items[i]).Children != null)
                    {
                        updateTreeViewExpandState(((FileListItem)tree.Items[i]).Children, treeViewState);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as the TreeView overload, applied to a child list.
        /// </summary>
        private void updateTreeViewExpandState(List<FileListItem> children, Dictionary<string, bool> treeViewState)
        {
            for (int i = 0; i < children.Count; ++i)
            {
                if (treeViewState.ContainsKey(children[i].ID))
                {
                    if (treeViewState[children[i].ID] == true)
                        children[i].IsExpanded = true;
                    else
                        children[i].IsExpanded = false;
                    if (children[i].Children != null)
                    {
                        updateTreeViewExpandState(children[i].Children, treeViewState);
                    }
                }
            }
        }

        /// <summary>
        /// Captures the current expand state, rebuilds the tree (in project mode after regenerating
        /// the project's file tree), then reapplies the state, undoing the collapse that the
        /// rebuild performs.
        /// </summary>
        public void refresh_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, bool> treeViewState = saveTreeViewItemsState(fileTree);
            
            if (mainWindow.ActiveProject != null)
            {
                mainWindow.ActiveProject.CreateFileTree();
                addProject(mainWindow.ActiveProject);
            }
            else
                refreshAll();
            updateTreeViewExpandState(fileTree, treeViewState);
        }

        private void expand_Click(object sender, RoutedEventArgs e)
        {
            Expand();
        }

        #region Expand collapse
        /// <summary>
        /// Opens every node at every depth, then shows only the collapse button, so exactly one of
        /// the two buttons is visible.
        /// </summary>
        public void Expand()
        {
            foreach (var fileEntry in fileTree.Items)
            {
                if (!(fileEntry is FileListItem)) continue;
                
                FileListItem fileItem = (FileListItem)fileEntry;
                ExpandCollapseFile(fileItem, true);
                fileItem.IsExpanded = true;
            }

            expandButton.Visibility = System.Windows.Visibility.Collapsed;
            collapseButton.Visibility = System.Windows.Visibility.Visible;

            Dictionary<string, bool> expandedFileState = saveTreeViewItemsState(fileTree);

            if (mainWindow.lastOpenedDoc != null)
            {
                mainWindow.lastOpenedDoc.treeViewState = saveTreeViewItemsState(fileTree);
            }
        }

        private void collapse_Click(object sender, RoutedEventArgs e)
        {
            Collapse();
        }

        /// <summary>
        /// Mirror of Expand. It also runs on every refreshAll, because that method calls
        /// collapse_Click directly.
        /// </summary>
        public void Collapse()
        {
            foreach (var fileEntry in fileTree.Items)
            {
                if (!(fileEntry is FileListItem)) continue;

                FileListItem fileItem = (FileListItem)fileEntry;
                ExpandCollapseFile(fileItem, false);
                fileItem.IsExpanded = false;
            }
            
            expandButton.Visibility = System.Windows.Visibility.Visible;
            collapseButton.Visibility = System.Windows.Visibility.Collapsed;
            if (mainWindow.lastOpenedDoc != null)
            {
                mainWindow.lastOpenedDoc.treeViewState = saveTreeViewItemsState(fileTree);
            }
        }

        /// <summary>
        /// Depth-first: each child's subtree is set before the child itself, and entries that are
        /// not FileListItem are skipped.
        /// </summary>
        private void ExpandCollapseFile(FileListItem fileListItem, bool state)
        {
            foreach (var child in fileListItem.Children)
            {
                FileListItem childListItem = child as FileListItem;
                if (childListItem == null) continue;

                ExpandCollapseFile(childListItem, state);
                childListItem.IsExpanded = state;
            }
        }
        #endregion
    }
}
