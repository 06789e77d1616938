/*
 * Builds a docking pane that shows a flat tree of 17 insert commands and passes a clicked command
 * on to the matching insert handler of MainWindow. The constructor makes one InsertItem per
 * command, with an icon, a caption, shortcut text and a colour level, all taken from
 * StringResources.fc strings, and adds the items to commandTree in display order. A mouse-down
 * starts a worker thread. That thread waits, focuses the active editor on the UI thread, waits
 * again and then picks a handler from the selected item's caption. The caption is both the shown
 * text and the lookup key, so each command must use the same fc id in the constructor and in
 * activateEditor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Packages.xaml
    /// </summary>
    public sealed partial class Insert : AvalonDock.DockableContent
    {
        // the main window
        private MainWindow mainWindow;


        /// <summary>
        /// A class which contains one item in the TreeView
        /// </summary>
        private sealed class InsertItem : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// IsVisible starts true for every item and IsExpanded stays false. level only feeds
            /// Background and does not place the item anywhere, because the tree is flat.
            /// </summary>
            public InsertItem(BitmapImage bitmapImage, string caption, string shortcut, int level)
            {
                Img = bitmapImage;
                Text = caption;
                ShortcutText = shortcut;
                this.level = level;
                IsVisible = true;
            }


            /// <summary>
            /// icon image for the treeview entry
            /// </summary>
            public BitmapImage Img
            {
                get
                {
                    return image;
                }
                set
                {
                    image = value;
                }
            }


            /// <summary>
            /// caption of the treeview entry
            /// </summary>
            public string Text
            {
                get
                {
                    return caption;
                }
                set
                {
                    caption = value;
                }
            }


            /// <summary>
            /// caption of the shortcut text
            /// </summary>
            public string ShortcutText
            {
                get
                {
                    return shortcutText;
                }
                set
                {
                    shortcutText = value;
                }
            }


            /// <summary>
            /// whether the treeview item is expanded
            /// </summary>
            public bool IsExpanded
            {
                get
                {
                    return isExpanded;
                }
                set
                {
                    isExpanded = value;
                }
            }


            /// <summary>
            /// whether the treeview item is visible
            /// </summary>
            public bool IsVisible
            {
                get
                {
                    return isVisible;
                }
                set
                {
                    isVisible = value;
                }
            }


            /// <summary>
            /// this depends on the treeview item level, levels 0, 1 and the others each get their own background color
            /// </summary>
            public Brush Background
            {
                // Builds a new Brush on every read by parsing an fc colour string with
                // BrushConverter. Level 0 and level 1 each have their own string, and any other
                // level falls through to the third. The result is cast with as, so a converted
                // value that is not a Brush comes back as null.
                get
                {
                    if (level == 0)
                        return new System.Windows.Media.BrushConverter().ConvertFrom(global::Core.StringResources.fc(169457)) as Brush;
                    if (level == 1)
                        return new System.Windows.Media.BrushConverter().ConvertFrom(global::Core.StringResources.fc(169476)) as Brush;
                    return new System.Windows.Media.BrushConverter().ConvertFrom(global::Core.StringResources.fc(169495)) as Brush;
                }
            }
            /// <summary>
            /// Set once by the constructor and read only by Background, since the class has no
            /// setter for it.
            /// </summary>
            private int level;
            private BitmapImage image;
            private string caption;
            private string shortcutText;
            private bool isExpanded;
            private bool isVisible;

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }


        /// <summary>
        /// the constructor for the class Insert, it will insert all the data which the treeview will contain
        /// </summary>
        public Insert(MainWindow main)
        {
            // InitializeComponent must run first because it creates commandTree from the XAML, and
            // the Add calls below need it.
            this.InitializeComponent();
            // Kept so that set can reach ActiveEditor and activateEditor can call the insert
            // handlers.
            mainWindow = main;

            // Every item is built the same way: an icon from an fc URI (RelativeOrAbsolute, so a
            // relative or absolute string both resolve), the caption that activateEditor later
            // compares against, the shortcut text and the background level. Only levels 1 and 2
            // are passed below, so two of the three Background colours ever appear.
            InsertItem packagesLevel0 = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(161667), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161308), global::Core.StringResources.fc(161760), 2);


            // The second argument of each item is its caption; each caption id used from here down
            // has its own branch in activateEditor.
            InsertItem packagesModulName = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(161815), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161339), global::Core.StringResources.fc(161910), 2);
            InsertItem titleAuthorDate = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(161983), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161356), global::Core.StringResources.fc(162094), 2);
            InsertItem equation = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(162175), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161393), global::Core.StringResources.fc(162262), 1);
            InsertItem text = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(162347), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161434), global::Core.StringResources.fc(162434), 1);
            InsertItem list = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(162509), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161467), global::Core.StringResources.fc(162596), 1);
            InsertItem math = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(121164), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161504), global::Core.StringResources.fc(162675), 2);
            InsertItem matrix = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(162718), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161529), global::Core.StringResources.fc(162809), 2);

            InsertItem leveltwo = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(126169), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(136206), global::Core.StringResources.fc(162842), 2);

            InsertItem table = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(162903), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161540), global::Core.StringResources.fc(162998), 2);
            InsertItem figure = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(127404), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161555), global::Core.StringResources.fc(163035), 2);
            InsertItem sketch = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(126361), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(141247), global::Core.StringResources.fc(163066), 2);
            InsertItem color = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(127493), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161564), global::Core.StringResources.fc(163103), 2);
            InsertItem heading = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(126078), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(146691), global::Core.StringResources.fc(163138), 2);
            InsertItem bibliography = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(163171), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(147680), global::Core.StringResources.fc(163262), 2);


            // These last two items use level 1 like equation, text and list, and are matched by
            // the last two branches of activateEditor.
            InsertItem commands = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(157052), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(75), global::Core.StringResources.fc(163291), 1);
            InsertItem environments = new InsertItem(new BitmapImage(new Uri(global::Core.StringResources.fc(163322), UriKind.RelativeOrAbsolute)), global::Core.StringResources.fc(161577), global::Core.StringResources.fc(163452), 1);


            // All items go straight into commandTree.Items, so the 17 entries are top-level
            // siblings. The Add order alone decides their order on screen, whatever level each was
            // given.
            commandTree.Items.Add(packagesLevel0);
            commandTree.Items.Add(packagesModulName);
            commandTree.Items.Add(titleAuthorDate);
            commandTree.Items.Add(equation);
            commandTree.Items.Add(text);
            commandTree.Items.Add(list);
            commandTree.Items.Add(math);
            commandTree.Items.Add(matrix);
            commandTree.Items.Add(leveltwo);
            commandTree.Items.Add(table);
            commandTree.Items.Add(figure);
            commandTree.Items.Add(sketch);
            commandTree.Items.Add(color);
            commandTree.Items.Add(heading);
            commandTree.Items.Add(bibliography);
            commandTree.Items.Add(commands);
            commandTree.Items.Add(environments);

        }


        /// <summary>
        /// Starts a thread which focuses the editor and then performs the action of the clicked treeview item
        /// </summary>
        private void tree_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs the work on a new thread so that this handler returns at once and the sleeps in
            // performTreeViewAct do not block the UI. The thread is not kept or joined, and it
            // ends after its second dispatch. Every mouse-down starts one, and it acts on whatever
            // SelectedItem is when it reaches activateEditor.
            var t = new System.Threading.Thread(new System.Threading.ThreadStart(performTreeViewAct));
            t.Start();
        }


        /// <summary>
        /// It will be called when the thread is running, since the switch from the mouse event will cause our writing
        /// function to disturb by the system, so we have to wait until the system had reseted itself
        /// </summary>
        void performTreeViewAct()
        {
            // The controls belong to the UI thread, so both steps go through Dispatcher.Invoke.
            // Invoke blocks this worker until the delegate returns, so focusing finishes before
            // the second wait starts. From click to insert takes at least 100 + 200 = 300 ms.
            System.Threading.Thread.Sleep(100);
            Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(set), new object[] { });

            System.Threading.Thread.Sleep(200);
            // Runs after the editor already has focus, so the chosen MainWindow handler works with
            // the editor focused.
            Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(activateEditor), new object[] { });
        }


        /// <summary>
        /// it sets the focus in our editor window
        /// </summary>
        void set()
        {
            // ActiveEditor is null when no editor is active. Focus then stays where it is, but
            // activateEditor still runs afterwards.
            if (mainWindow.ActiveEditor != null)
            {
                mainWindow.ActiveEditor.Focus();
            }
        }


        /// <summary>
        /// It will check what item the user has clicked and from this it will insert the corresponding text into the editor
        /// </summary>
        void activateEditor()
        {
            // With nothing selected, for example after a click before any item was ever chosen,
            // nothing is inserted.
            if (commandTree.SelectedItem == null)
                return;

            // Every entry added by the constructor is an InsertItem, so the cast finds the caption
            // that was set there.
            string name = (commandTree.SelectedItem as InsertItem).Text;

            // Compares the caption as a plain string against the same fc strings the constructor
            // used, with one branch per caption. The first equal branch wins, and a caption with
            // no branch does nothing. Each handler is called as if from code, with null sender and
            // null event args.
            if (name == global::Core.StringResources.fc(161308))
                mainWindow.DocumentHeader_Click(null, null);
            else if (name == global::Core.StringResources.fc(161339))
                mainWindow.Packages_Click(null, null);
            else if (name == global::Core.StringResources.fc(161356))
                mainWindow.AdditionalOptions_Click(null, null);
            else if (name == global::Core.StringResources.fc(161393))
                mainWindow.Equation_Click(null, null);
            else if (name == global::Core.StringResources.fc(161434))
                mainWindow.Text_Click(null, null);
            else if (name == global::Core.StringResources.fc(161467))
                mainWindow.Sketch_Click(null, null);
            else if (name == global::Core.StringResources.fc(161504))
                mainWindow.Bibliography_Click(null, null);
            else if (name == global::Core.StringResources.fc(161529))
                mainWindow.Color_Click(null, null);
            else if (name == global::Core.StringResources.fc(136206))
                mainWindow.Figure_Click(null, null);
            else if (name == global::Core.StringResources.fc(161540))
                mainWindow.Heading_Click(null, null);
            else if (name == global::Core.StringResources.fc(161555))
                mainWindow.List_Click(null, null);
            else if (name == global::Core.StringResources.fc(141247))
                mainWindow.InsertMath_Click(null, null);
            else if (name == global::Core.StringResources.fc(161564))
                mainWindow.Matrix_Click(null, null);
            else if (name == global::Core.StringResources.fc(146691))
                mainWindow.Table_Click(null, null);
            else if (name == global::Core.StringResources.fc(147680))
                mainWindow.Title_Click(null, null);
            else if (name == global::Core.StringResources.fc(75))
                mainWindow.NewCommand_Click(null, null);
            else if (name == global::Core.StringResources.fc(161577))
                mainWindow.NewEnvironment_Click(null, null);

        }

        private void previewRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
