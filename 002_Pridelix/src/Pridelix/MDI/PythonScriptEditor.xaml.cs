/*
 * Hosts one Python script in a document tab. loadScript puts a PyScript into the editor, the name
 * box and the shortcut combo box, and the change handlers write edits straight back into that same
 * script object. The script field is shared state. While it is null, a 100 ms timer keeps a
 * placeholder in the editor and disables the inputs. Once it is set, the timer enables them and
 * keeps the cut, copy, undo and redo menu items in step with the editor. Shortcut choices are
 * single characters 0–9 and A–Z, minus the reserved ones and those held by other scripts, and
 * typing the completion trigger followed by a given character opens a fixed completion list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Folding;
using System.Windows.Input;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for PythonScriptEditor.xaml
    /// </summary>
    public sealed partial class PythonDocument : AvalonDock.DocumentContent
    {
        /// <summary>
        /// Any character in this string is never offered as a shortcut, because
        /// refreshShortcutItems excludes each candidate character that IndexOf finds here.
        /// </summary>
        static readonly string reservedShortcuts = global::Core.StringResources.fc(165725);
        /// <summary>
        /// The text that must sit directly before the typed character for the completion window to
        /// open. Its Length sets how far back TextArea_TextEntered looks.
        /// </summary>
        static readonly string completionTrigger = global::Core.StringResources.fc(122092);

        // the main window
        private MainWindow mainWindow;

        // the pyScript
        private PyScript script;

        // Autocompletion Menu for Python-Syntax
        private CompletionWindow completionWindow;

        // Images for the Autocompletion Menu (Variable/Function/Method/Module)
        private BitmapImage variableImage, functionImage, methodImage, moduleImage;





        /// <summary>
        /// the constructor
        /// </summary>
        /// <param name="main">Main Window</param>
        public PythonDocument(MainWindow main)
        {
            mainWindow = main;
            this.InitializeComponent();

            // Auto Folding
            FoldingManager foldingManager =
            ICSharpCode.AvalonEdit.Folding.FoldingManager.Install(textEditor.TextArea);

            // Handle to the events TextEntered and IsActiveContentChanged
            textEditor.TextArea.TextEntered += TextArea_TextEntered;
            // Activation is handled so that the editor regains focus whenever this tab becomes the
            // active content.
            this.IsActiveContentChanged += new EventHandler(PythonDocument_IsActiveContentChanged);

            // An timer for timed refreshes on the UI-Elements
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            // A System.Windows.Forms.Timer raises Tick on the thread that created it, here the UI
            // thread, so updateTimer_Tick can set control properties directly.
            t.Interval = 100; // refresh every 100 ms
            t.Enabled = true;
            t.Tick += new EventHandler(updateTimer_Tick);

            // Initialize Images for Autocompletion
            variableImage = new BitmapImage(new Uri(global::Core.StringResources.fc(161815), UriKind.RelativeOrAbsolute));
            // These four images are shared by all completion entries built in
            // TextArea_TextEntered.
            functionImage = new BitmapImage(new Uri(global::Core.StringResources.fc(161983), UriKind.RelativeOrAbsolute));
            methodImage = new BitmapImage(new Uri(global::Core.StringResources.fc(165531), UriKind.RelativeOrAbsolute));
            this.moduleImage = new BitmapImage(new Uri(global::Core.StringResources.fc(165624), UriKind.RelativeOrAbsolute));
        }


        /// <summary>
        /// the editor of this document
        /// </summary>
        public PridelixTextEditor Editor
        {
            // Returns the editor created from the XAML. The timer and all handlers reach the
            // editor through this property.
            get
            {
                return textEditor;
            }
        }


        /// <summary>
        /// Timed refreshing of the UI-Elements
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            // if some text is selected (cut. copy)
            if (Editor.SelectionLength > 0)
            {
                copyItem.IsEnabled = true;
                cutItem.IsEnabled = true;
            }
            else
            {
                copyItem.IsEnabled = false;
                cutItem.IsEnabled = false;
            }

            // for undo & redo
            undoItem.IsEnabled = Editor.CanUndo ? true : false;
            // Undo and redo simply mirror the editor's own CanUndo and CanRedo on each tick.
            redoItem.IsEnabled = Editor.CanRedo ? true : false;

            // While no script is loaded, each tick rewrites the placeholder text and keeps the
            // editor, the name box and the shortcut box disabled. pythonTextEditor_TextChanged
            // only writes back when script is set, so the placeholder never reaches a script.
            if (script == null)
            {
                Editor.Text = global::Core.StringResources.fc(163491);
                Editor.IsEnabled = false;
                scriptNameBox.IsEnabled = false;
                shortcutBox.IsEnabled = false;
            }
            else
            {
                // loadScript only ever assigns a non-null script, so once a script is loaded this
                // branch runs on every tick.
                Editor.IsEnabled = true;
                scriptNameBox.IsEnabled = true;
                shortcutBox.IsEnabled = true;
            }
        }





        /// <summary>
        /// This method refreshes the items shown in the shortcut combo box to reflect the available
        /// shortcuts
        /// </summary>
        void refreshShortcutItems()
        {
            // Clear Shortcut-ComboBox
            shortcutBox.Items.Clear();
            // The first entry is the no-shortcut choice. shortcuts_SelectionChanged maps exactly
            // this text to an empty Shortcut, and loadScript selects index 0 for it.
            shortcutBox.Items.Add(global::Core.StringResources.fc(163526));

            // Gather Shortcuts
            string usedShortcuts = reservedShortcuts;
            // Needs script to be set because it reads script.Shortcut; loadScript sets it before
            // calling here. Shortcuts equal to the current script's are skipped so its own key
            // stays selectable, and an empty Shortcut adds no characters.
            foreach (PyScript py in mainWindow.scripts.getScripts())
            {
                if (py.Shortcut != script.Shortcut)
                {
                    usedShortcuts += py.Shortcut;
                }
            }

            // Set available ones
            for (int i = 0; i < 10; i++)
            {
                // Tries '0' to '9' and then 'A' to 'Z', 36 candidates, each added as the fc prefix
                // plus the character. loadScript and shortcuts_SelectionChanged read back the
                // item's last character. For example, if other scripts hold 3 and B and this one
                // holds 5, the list lacks 3 and B but keeps 5.
                string s = ((char) ('0' + i)).ToString();
                if (usedShortcuts.IndexOf(s) == -1)
                {
                    shortcutBox.Items.Add(global::Core.StringResources.fc(163535) + s);
                }
            }
            for (int i = 0; i < 26; i++)
            {
                string s = ((char) ('A' + i)).ToString();
                if (usedShortcuts.IndexOf(s) == -1)
                {
                    shortcutBox.Items.Add(global::Core.StringResources.fc(163535) + s);
                }
            }
        }





        /// <summary>
        /// code inside the if-Statement will only be run when the document is active
        /// </summary>
        void PythonDocument_IsActiveContentChanged(object sender, EventArgs e)
        {
            // The event also fires when the tab loses activation, but only becoming active leads
            // to anything.
            if (this.IsActiveContent)
            {
                // Uses a separate thread so the 200 ms sleep in activateEditor does not block the
                // UI.
                var t = new Thread(new ThreadStart(activateEditor));
                t.Start();
            }
        }


        /// <summary>
        /// This method activates the editor (focus) after a short delay
        /// </summary>
        public void activateEditor()
        {
            // Sleep blocks whatever thread calls this method. From the activation handler that is
            // a worker thread, but a call made on the UI thread would stall it for 200 ms.
            System.Threading.Thread.Sleep(200);

            // wait until system has reacted to event
            Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(set), new object[] { });
        }


        /// <summary>
        /// Activate the editor
        /// </summary>
        void set()
        {
            // Reached through Dispatcher.Invoke, so it runs on the UI thread that owns the editor.
            Editor.Focus();
        }







        /// <summary>
        /// Python / Autocompletion
        /// </summary>
        void TextArea_TextEntered(object sender,
        TextCompositionEventArgs e)
        {
            // On pressing point, show autocompletion window
            if (e.Text == global::Core.StringResources.fc(1144))
            {
                // SelectionStart is the caret just after the typed character, and the check reads
                // the completionTrigger.Length characters before it, from SelectionStart - Length
                // - 1. This guard keeps that start index from going below zero. Example: with
                // Length 3 and the caret at 10, Substring(6, 3) reads positions 6 to 8, and
                // position 9 is the typed character. A caret at 3 fails the guard, and a caret at
                // 4 reads from 0.
                if (Editor.SelectionStart > completionTrigger.Length)
                {
                    if (Editor.Text.Substring(Editor.SelectionStart - completionTrigger.Length - 1, completionTrigger.Length) == completionTrigger)
                    {
                        // Open code completion after the user has pressed dot:
                        this.completionWindow = new CompletionWindow(Editor.TextArea);
                        // Each trigger creates a new window bound to this editor's TextArea.
                        this.completionWindow.CompletionList.FontSize = 14;
                        // Adds twelve fixed entries, each built from three fc strings and one
                        // image: one uses variableImage, one functionImage, three methodImage and
                        // seven moduleImage. The list stays the same whatever text comes before
                        // the trigger.
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(131283), global::Core.StringResources.fc(163566), global::Core.StringResources.fc(163675), variableImage, null, false));

                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(163714), global::Core.StringResources.fc(163739), global::Core.StringResources.fc(163877), functionImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(163920), global::Core.StringResources.fc(163933), global::Core.StringResources.fc(164069), methodImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(164140), global::Core.StringResources.fc(164163), global::Core.StringResources.fc(164297), methodImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(164368), global::Core.StringResources.fc(164387), global::Core.StringResources.fc(164525), methodImage, null, false));

                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(164596), global::Core.StringResources.fc(164611), global::Core.StringResources.fc(164672), moduleImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(10464), global::Core.StringResources.fc(164691), global::Core.StringResources.fc(164873), moduleImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(136424), global::Core.StringResources.fc(164898), global::Core.StringResources.fc(164975), moduleImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(165024), global::Core.StringResources.fc(165049), global::Core.StringResources.fc(165024), moduleImage, null, false));

                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(165140), global::Core.StringResources.fc(165169), global::Core.StringResources.fc(165140), moduleImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(165232), global::Core.StringResources.fc(165257), global::Core.StringResources.fc(165296), moduleImage, null, false));
                        this.completionWindow.CompletionList.CompletionData.Add(new CompletionData(mainWindow, global::Core.StringResources.fc(165345), global::Core.StringResources.fc(165360), global::Core.StringResources.fc(165421), moduleImage, null, false));

                        // The Closed handler clears the field, so a closed window is not kept in
                        // completionWindow.
                        completionWindow.Show();
                        completionWindow.Closed += delegate
                        {
                            completionWindow = null;
                        };
                    }
                }

            }


        }





        /// <summary>
        /// this method is called from outside whenever a new document needs to be loaded (e.g. when the user doubleclicks on a script in the tree etc)
        /// </summary>
        public void loadScript(PyScript p)
        {
            // exchange script
            if (p != null)
            {
                // script is assigned before the editor text and the name box are filled. Any
                // text-changed handler raised by those assignments therefore writes into the new
                // script, not the previous one.
                script = p;

                // Inform
                Editor.Text = p.Source;
                scriptNameBox.Text = p.Name;
                // Rebuilt only after script is assigned, because it reads script.Shortcut.
                refreshShortcutItems();

                // Select the shortcut of the script
                for (int i = 0; i < shortcutBox.Items.Count; i++)
                {
                    // Matches on the last character of each entry, and if several entries end in
                    // it, the last one is selected. Setting SelectedIndex raises
                    // shortcuts_SelectionChanged, which writes the same shortcut back into the
                    // script.
                    if (shortcutBox.Items[i].ToString()[shortcutBox.Items[i].ToString().Length - 1].ToString() == p.Shortcut)
                    {
                        shortcutBox.SelectedIndex = i;
                    }
                }

                // An empty Shortcut cannot equal any one-character ending, so the no-shortcut
                // entry at index 0 is selected explicitly.
                if (p.Shortcut == "")
                {
                    shortcutBox.SelectedIndex = 0;
                }
            }

            // Also runs when p is null, and then the tab is shown with its current script. A
            // floating document is neither shown again nor activated.
            if (!this.IsActiveDocument)
            {
                if (!this.IsFloating)
                {
                    this.Show(mainWindow.dockingManager);
                    this.Activate();
                }
            }
        }

        /// <summary>
        /// To change the shortcut-status of the script
        /// </summary>
        private void shortcuts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while the combo box has no selection, for example after
            // refreshShortcutItems clears its items.
            if (shortcutBox.SelectedItem != null)
            {
                // Only the exact no-shortcut entry clears the shortcut. Every other entry stores
                // its last character, so an entry made of the prefix plus "7" stores "7".
                if (shortcutBox.SelectedItem.ToString() == global::Core.StringResources.fc(163526))
                {
                    script.Shortcut = "";
                }
                else
                {
                    script.Shortcut = shortcutBox.SelectedItem.ToString()[shortcutBox.SelectedItem.ToString().Length - 1].ToString();
                }
            }
        }

        /// <summary>
        /// To rename the script
        /// </summary>
        private void scriptName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Before loadScript, edits in the name box are ignored. Afterwards every keystroke
            // renames the script and asks mainWindow.scripts to refresh its displayed items.
            if (script != null)
            {
                script.Name = scriptNameBox.Text;
                mainWindow.scripts.refreshItems();
            }
        }

        /// <summary>
        /// rewrite script if text in editor has changed
        /// </summary>
        private void pythonTextEditor_TextChanged(object sender, EventArgs e)
        {
            if (script != null)
            {
                // Stores the whole editor text on every change, so the PyScript always holds what
                // the editor shows.
                script.Source = Editor.Text;
            }
        }








        /// <summary>
        /// Context Menu
        /// </summary>

        void contextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Paste is decided when the menu opens, from MainWindow's sthInClipboard flag, while
            // cut, copy, undo and redo are kept up to date by the timer.
            if (mainWindow.sthInClipboard == true)
            {
                pasteItem.IsEnabled = true;
            }
            else
            {
                pasteItem.IsEnabled = false;
            }
        }
    }
}
