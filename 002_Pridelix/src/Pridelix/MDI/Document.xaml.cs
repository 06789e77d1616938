/*
 * Hosts one LaTeX or BibTeX file in an AvalonDock tab around a PridelixTextEditor, with spell
 * menus, folding, Ctrl-click links, bracket closing and completion lists. The constructor wires
 * every event; TextEntering and PreviewKeyDown may consume input, and TextEntered opens lists
 * based on the text before the caret. Each Show*Completion method fills a CompletionWindow from
 * MainWindow lists, project files or a directory, and its *_Closed handler completes the
 * insertion, may queue a follow-up list, saves the window size and clears the field. Custom
 * commands are parsed on a worker thread, while a watcher, the saved flag and a 100 ms timer track
 * disk and title state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Core;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Rendering;
using NDde.Client;
using NHunspell;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Control = System.Windows.Forms.Control;
using DragEventArgs = System.Windows.DragEventArgs;
using Image = System.Windows.Controls.Image;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Drawing.Size;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Windows.Forms.Timer;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Document.xaml
    /// </summary>
    public sealed partial class Document : AvalonDock.DocumentContent
    {
        #region --- Attribute privat ---

        #region .: Deklarationen für IntelliSense :.

        // Fenster für den IntelliSense (Befehle und BibTeX-Einträge)
        private CompletionWindow commandCompletionWindow;

        // maximale Zeilenlänge der Beschreibungen
        private const int LineLength = 80;

        /// <summary>
        /// RedrawDelayed sets this before its 50 ms sleep, and RedrawEditor clears it once the
        /// redraw has run on the UI thread. TextArea_KeyDown checks it only for the Ctrl keys, so
        /// the auto-repeat of a held Ctrl does not start one redraw thread per repeat.
        /// </summary>
        private bool redrawPending;

        // zuletzt getipptes Wort vor dem Öffnen des IntelliSense
        private string lastWord;

        // Größe beim letzten Schließen der IntelliSense-Fenster
        private Size commandWindowSize;
        /// <summary>
        /// Each saved size belongs to one completion window below. A width or height of 0 means
        /// that kind of window has not been closed yet, so its Show method keeps the library's
        /// default size. The *_Closed handlers write these sizes, and the next window of the same
        /// kind reopens at that size.
        /// </summary>
        private Size labelWindowSize;
        private CompletionWindow labelCompletionWindow;
        private Size environmentWindowSize;
        private CompletionWindow environmentCompletionWindow;
        private Size packageWindowSize;
        private CompletionWindow packageCompletionWindow;
        private Size citationWindowSize;
        private CompletionWindow citationCompletionWindow;
        private Size bibFileWindowSize;
        private CompletionWindow bibFileCompletionWindow;
        /// <summary>
        /// The *InCurrentDir methods set this just before they list a directory. The next file
        /// listing then puts the "new file" entry at the top and resets the flag. Lists reopened
        /// for a chosen subdirectory through selectedDirectory therefore show only folders and
        /// files.
        /// </summary>
        private bool addNewFileEntry;
        /// <summary>
        /// The bib, tex or class-file Closed handler sets this when its "new file" entry is picked,
        /// and CreateNewFile reads it to choose the SaveFileDialog filter. Any value other than the
        /// three resource strings CreateNewFile tests leaves the dialog without a filter.
        /// </summary>
        private string newFileType = "";
        private Size texFileWindowSize;
        private CompletionWindow texFileCompletionWindow;
        /// <summary>
        /// Holds the path taken from a chosen folder entry's Description in a file list. The
        /// Begin*Show methods reopen the matching list for this path after the current Closed
        /// handler has returned.
        /// </summary>
        private string selectedDirectory = "";

        #endregion

        // Ressource
        private static CultureInfo resourceCulture;
        /// <summary>
        /// Both fields are static, so every Document shares one manager and one culture; the
        /// ResourceManager property creates the manager on first use. resourceCulture stays null
        /// unless Culture is set, and with a null culture ResourceManager falls back to the current
        /// UI culture.
        /// </summary>
        private static ResourceManager resourceManager;

        // haben selbstdefinierte Befehle
        public List<string> customCommands;
        /// <summary>
        /// ReadCustomCommands fills these lists on its worker thread when this file is not part of
        /// the active project. Callers read them through CustomCommands and CustomEnvironments,
        /// which return null until that thread has finished.
        /// </summary>
        public List<string> customEnvironments;

        // Thread, der Kommandos und Umgebungen einliest
        private Thread commandThread;
        /// <summary>
        /// The pending selection for delayedSelect. It is set just before the worker thread starts
        /// and applied later to mainForm.ActiveEditor, which by then shows the newly opened file
        /// and is not necessarily this editor.
        /// </summary>
        public int tmpStart;
        public int tmpLen;
        /// <summary>
        /// The result of the recursive FindFile search. It is reset to null before each search, and
        /// every match overwrites it, so it ends up holding the last match found.
        /// </summary>
        private string foundFilePath;

        #endregion

        #region --- Attribute ---

        /// <summary>
        /// Every TextChanged clears this flag. updateTimer_Tick reads it to show the title marker,
        /// and DocumentContent_Closing reads it to decide whether to ask about saving. AskReload
        /// and AskCloseDeleted set it back to true.
        /// </summary>
        public bool saved;
        /// <summary>
        /// Stays null when the constructor receives a name that is not an existing file, so null
        /// marks a document that was never read from disk. Many completion and navigation paths
        /// check it before touching the file system.
        /// </summary>
        public string fileName;
        /// <summary>
        /// The title text without the unsaved marker. updateTimer_Tick rebuilds Title from it on
        /// every tick, and OnRenamed updates it when the file is renamed on disk.
        /// </summary>
        public string titleFileName;
        /// <summary>
        /// Both folding fields are null when folding was off at construction, so any code that uses
        /// them must check for null first.
        /// </summary>
        public FoldingManager foldingManager;
        public AbstractFoldingStrategy foldingStrategy;
        private Pridelix.PridelixEditor.GoToElementGenerator goToElementGenerator;
        public MainWindow mainForm;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the thread that created it. Here that is the
        /// UI thread, which lets the handler set WPF control properties directly.
        /// </summary>
        private Timer updateTimer;
        public Dictionary<string, bool> treeViewState;
        public Dictionary<string, bool> treeViewStateFiles;
        private ContextMenu defaultContextMenu;
        private BitmapImage suggestionImage;
        private BitmapImage addWordImage;
        private BitmapImage searchImage;
        /// <summary>
        /// Stays true only until the first IsActiveContentChanged, so a freshly created document
        /// skips the delayed editor focus once.
        /// </summary>
        private bool isNewDocument;
        /// <summary>
        /// Kept in a field so that DocumentContent_Closed can remove exactly the same delegate with
        /// RemoveHandler.
        /// </summary>
        private RequestNavigateEventHandler requestNavigateHandler;
        public FileSystemWatcher watcher;
        /// <summary>
        /// Set when the file changed on disk while this tab was not the active document.
        /// Document_IsActiveDocumentChanged shows the reload prompt on the next activation and then
        /// clears the flag.
        /// </summary>
        private bool reloadPending;
        /// <summary>
        /// wrongWordOffset and wrongWord describe the misspelled segment under the caret or the
        /// mouse. They are written when a spell menu is built and read later by the menu click
        /// handlers, so they must stay unchanged between opening the menu and the click.
        /// </summary>
        private int wrongWordOffset;
        private string wrongWord;
        #endregion

        #region --- Konstruktoren & Methoden ---

        /// <summary>
        /// Builds the tab and wires its events, and the order of steps matters. defaultContextMenu
        /// must be captured before any spell menu replaces Editor.ContextMenu. fileName must be set
        /// before addWatcher runs and before the spell language is chosen. Editor.pridelixDocument
        /// must point back here before completion code reads this file's name through it.
        /// </summary>
        public Document(MainWindow m, string filename, bool newDocument = false)
        {
            mainForm = m;
            isNewDocument = newDocument;
            InitializeComponent();
            // The text input panel starts hidden; OpenTextPanel shows it and HideTextPanel hides
            // it again.
            TextInputBox.Visibility = Visibility.Hidden;
            TextInputButton.Visibility = Visibility.Hidden;
            Rectangle.Visibility = Visibility.Hidden;
            // The XAML context menu is kept here so that ShowSpellContextMenu and
            // TextArea_MouseDown can restore it after a spell menu has replaced it.
            defaultContextMenu = Editor.ContextMenu;
            Loaded += Document_Loaded;
            IsActiveDocumentChanged += Document_IsActiveDocumentChanged;

            #region - BitmapImages für das Kontextmenü -

            // The three menu images are loaded once per document, from URIs held in the string
            // resources, and every spell menu this document builds reuses them.
            suggestionImage = new BitmapImage(new Uri(StringResources.Get(160202), UriKind.RelativeOrAbsolute));
            addWordImage = new BitmapImage(new Uri(StringResources.Get(160305), UriKind.RelativeOrAbsolute));
            searchImage = new BitmapImage(new Uri(StringResources.Get(160400), UriKind.RelativeOrAbsolute));

            #endregion

            // A name that is not an existing file gives an unsaved document. Its title carries the
            // unsaved marker from the start, fileName stays null and no watcher is installed.
            if (!File.Exists(filename))
            {
                titleFileName = filename;
                Title = filename + AsteriskAdd;
            }
            else
            {
                titleFileName = Path.GetFileName(filename);
                Title = Path.GetFileName(filename);
                // Files with the extension from resource 7573 get a different tab icon.
                // FileInfo.Extension includes the leading dot, so the resource string is compared
                // in that form.
                if (new FileInfo(filename).Extension == StringResources.Get(7573))
                    Icon = new BitmapImage(new Uri(StringResources.Get(121164), UriKind.RelativeOrAbsolute));
                fileName = filename;
                // Depends on fileName having been set on the line above, because addWatcher
                // watches that file's directory.
                addWatcher();
            }
            IsActiveContentChanged += Document_IsActiveContentChanged;
            GotFocus += Document_GotFocus;
            mainForm.refreshOptions(Editor);
            // A back reference that the completion and navigation code uses to read this
            // document's fileName through Editor.pridelixDocument.
            Editor.pridelixDocument = this;

            // Spell checking is off for the two extensions from resources 7573 and 14478 and
            // otherwise follows the main window's setting; a null name also follows that setting.
            // FileInfo does not require the file to exist, so a name that is not on disk is only
            // inspected, not opened.
            if (filename != null)
            {
                if (new FileInfo(filename).Extension == StringResources.Get(7573) ||
                    new FileInfo(filename).Extension == StringResources.Get(14478))
                {
                    Editor.SpellChecking = false;
                }
                else
                {
                    Editor.SpellChecking = mainForm.SpellCheckEnabled;
                }
            }
            else
            {
                Editor.SpellChecking = mainForm.SpellCheckEnabled;
            }
            // Sprache setzen
            Hunspell lang;
            string languageName;
            // The dictionary comes from the active project only when fileName is set and belongs
            // to that project. Otherwise the main window's current language and loaded dictionary
            // are used. Because fileName is null for unsaved documents, those always get the
            // global language.
            if (mainForm.ActiveProject != null && fileName != null && mainForm.ActiveProject.HasFileInProject(fileName))
            {
                languageName = mainForm.ActiveProject.Language;
                lang = mainForm.loadSpell(mainForm.ActiveProject.Language);
            }
            else
            {
                languageName = mainForm.spellLan;
                lang = mainForm.SpellLanguage;
            }
            mainForm.refreshSpellChecker(Editor,languageName, lang);
            // Faltung installieren
            if (mainForm.folding)
            {
                // Folding is installed once here, and the initial foldings are computed
                // immediately from the document text as it stands at this point.
                foldingStrategy = new TexFoldingStrategy();
                foldingManager = FoldingManager.Install(Editor.TextArea);
                foldingStrategy.UpdateFoldings(foldingManager, Editor.Document);
            }
            else
            {
                foldingStrategy = null;
                foldingManager = null;
            }
            requestNavigateHandler = RequestNavigateHandler;
            Editor.AddHandler(Hyperlink.RequestNavigateEvent, requestNavigateHandler);
            // The link generator starts disabled. Holding Ctrl enables it in TextArea_KeyDown, and
            // releasing Ctrl, pressing any other key or losing focus disables it again. Each
            // change is followed by a redraw so the text view picks it up.
            goToElementGenerator = new Pridelix.PridelixEditor.GoToElementGenerator(this)
            {
                IsEnabled = false
            };
            Editor.TextArea.TextView.ElementGenerators.Add(goToElementGenerator);

            // TextEntering runs before the typed text reaches the document and can suppress it.
            // TextEntered runs after the text has been inserted, so by then the caret already sits
            // behind the new character.
            Editor.TextArea.TextEntering += textEditor_TextArea_TextEntering;
            Editor.TextArea.TextEntered += textEditor_TextArea_TextEntered;
            Editor.TextArea.Drop += TextArea_Drop;
            Editor.AllowDrop = true;

            // PreviewKeyDown is used so that the shortcuts below see a key before the text area
            // handles it, and can set Handled to stop the default action.
            Editor.TextArea.PreviewKeyDown += TextArea_KeyDown;
            Editor.TextArea.KeyUp += TextArea_KeyUp;
            Editor.TextChanged += Editor_TextChanged;
            Editor.Document.Changed += Document_Changed;
            Editor.TextArea.MouseDown += TextArea_MouseDown;
            Editor.TextArea.PreviewMouseDown += TextArea_PreviewMouseDown;
            Editor.TextArea.MouseWheel += TextArea_MouseWheel;
            Editor.TextArea.Caret.PositionChanged += delegate(object sender, EventArgs e)
                                                     {
                                                         // "paint" line highlighting on next background renderer update
                                                         textEditor.TextArea.TextView.InvalidateLayer(KnownLayer.Background);
                                                     };
            Editor.LostFocus += Editor_LostFocus;
            Editor.SizeChanged += Editor_SizeChanged;
            editorContextMenu.IsVisibleChanged += mainForm.contextMenu_IsVisibleChanged;
            TextInputButton.Click += TextInputButton_Click;
            TextInputBox.KeyDown += TextInputBox_KeyDown;
            Editor.TextArea.Options.AllowScrollBelowDocument = true;

            // Ticks every 100 ms to keep the title and the enabled state of the context menu items
            // in step with saved, the selection and the undo stack; see updateTimer_Tick.
            updateTimer = new Timer();
            updateTimer.Interval = 100;
            updateTimer.Enabled = true;
            updateTimer.Tick += updateTimer_Tick;

            // Damit wir wissen, wo wir zum letzten mal beim tippen waren
            mainForm.lastOpenedDoc = this;
        }

        /// <summary>
        /// The backslash command that CollectLabels and label navigation search for. A label's name
        /// is read from the character right after this command up to the next '}'.
        /// </summary>
        private static readonly string LabelCommand = "\\label";
        /// <summary>
        /// The topic and service names for the DDE conversation that jumpToSumatra opens with a
        /// running viewer.
        /// </summary>
        private static readonly string TopicName = "control";
        private static readonly string SerName = "SUMATRA";

        /// <summary>
        /// Appended to the tab title while the document has unsaved changes.
        /// </summary>
        private static readonly string AsteriskAdd = " *";

        /// <summary>
        /// Hinzufügen von Zeilenumbrüchen, wenn lange Zeile. 
        /// </summary>
        private string WrapLongLines(string text)
        {
            // Breaks at the first space at or after each multiple of LineLength, counted in the
            // already modified text, and stops when no such space exists or the space is the last
            // character. Example with Windows line ends: a 170-character text with spaces at 83
            // and 165 breaks at 83 and grows to 171. It then searches from 160, breaks at the
            // shifted space at 166 and grows to 172. At a = 3 the limit of 240 is past the end, so
            // the loop stops.
            int a = 1;
            while (a*LineLength < text.Length)
            {
                int b = text.IndexOf(' ', LineLength*a);
                if (b == -1 || b + 1 >= text.Length)
                    break;
                text = text.Substring(0, b) + Environment.NewLine + text.Substring(b + 1);
                a++;
            }
            return text;
        }

        /// <summary>
        /// Reads a Bitmap from the resource file by name and encodes it as PNG into a memory
        /// stream. The BitmapImage is then built from a second stream over a copy of those bytes,
        /// inside a BeginInit/EndInit pair.
        /// </summary>
        private BitmapImage LoadResourceImage(string name)
        {
            Bitmap a = (Bitmap) ResourceManager.GetObject(name, resourceCulture);
            MemoryStream recthereStream2 = new MemoryStream();

            BitmapImage recthereBitmapImage2 = new BitmapImage();
            a.Save(recthereStream2, ImageFormat.Png);
            recthereBitmapImage2.BeginInit();
            recthereBitmapImage2.StreamSource = new MemoryStream(recthereStream2.ToArray());
            recthereBitmapImage2.EndInit();
            return recthereBitmapImage2;
        }

        #region --- Editor - Events ---

        #region - KeyUp -

        /// <summary>
        /// Releasing either Ctrl key disables the link generator and redraws immediately on the UI
        /// thread, unlike the delayed redraw used while keys are pressed.
        /// </summary>
        private void TextArea_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                goToElementGenerator.IsEnabled = false;
                Editor.TextArea.TextView.Redraw();
            }
        }

        #endregion

        /// <summary>
        /// Runs on a worker thread started by the key, focus and navigation handlers. It waits 50
        /// ms and then calls RedrawEditor through Dispatcher.Invoke, which blocks this worker until
        /// the redraw has finished on the UI thread.
        /// </summary>
        private void RedrawDelayed()
        {
            redrawPending = true;
            Thread.Sleep(50);
            object result = Dispatcher.Invoke(new MethodInvoker(RedrawEditor));
        }

        private void RedrawEditor()
        {
            Editor.TextArea.TextView.Redraw();
            redrawPending = false;
        }

        #region - KeyDown -

        /// <summary>
        /// The key checks run in a fixed order, and several return early. The Apps key, the arrow
        /// keys and Enter leave before the link, Tab, script and completion code below, so these
        /// keys never change the link generator's state. Ctrl+V, Ctrl+Z and Ctrl+Y are routed to
        /// the main window and marked handled, so the editor's own commands do not run as well.
        /// </summary>
        private void TextArea_KeyDown(object sender, KeyEventArgs e)
        {
            // The Apps key builds the spell menu for the word at the caret and marks the key as
            // handled.
            if (e.Key == Key.Apps) // highlight "unknown" word and show context menu
            {
                ShowSpellMenuAtCaret();
                e.Handled = true;
                return;
            }
            // Arrow keys return without touching the link generator, so moving the caret does not
            // start redraw threads.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Left || e.Key == Key.Right)
            {
                return;
            }
            // Shift+Enter calls the main window's line-break command. Key.Return and Key.Enter are
            // the same WPF value, so the next test returns for every Enter press, with or without
            // Shift, and Handled stays false.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                if (Control.ModifierKeys == Keys.Shift)
                {
                    mainForm.LineBreak_Click(null, null);
                }
            }
            if (e.Key == Key.Return)
            {
                return;
            }
            #region .: Strg → Hyperlink aktivieren :.
            // Holding Ctrl enables the link generator and redraws through RedrawDelayed, unless a
            // redraw from an earlier Ctrl repeat is still pending. Every other key that reaches
            // this point disables the generator and starts a new redraw thread, whether or not one
            // is pending.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                if (!redrawPending)
                {
                    goToElementGenerator.IsEnabled = true;
                    new Thread(RedrawDelayed).Start();
                }
            }
            else
            {
                goToElementGenerator.IsEnabled = false;
                new Thread(RedrawDelayed).Start();
            }
            #endregion
            #region .: Tab → Springe zum Inhalt :.
            string a;
            string b;
            // Tab jumps out of closing braces only when no single modifier is held. Each test
            // compares the whole modifier set, so a combination such as Ctrl+Shift passes all
            // three tests.
            if (e.Key == Key.Tab)
            {
                if (Control.ModifierKeys != Keys.Control)
                {
                    if (Control.ModifierKeys != Keys.Alt)
                    {
                        if (Control.ModifierKeys != Keys.Shift)
                        {
                            // When the two characters at the caret are "}}", ")}" or ">}", Tab
                            // steps over both of them and is swallowed instead of inserting a tab.
                            if (Editor.Text.Length >= Editor.CaretOffset + 2)
                            {
                                a = Editor.Text.Substring(Editor.CaretOffset, 2);
                                if (a == "}}" || a == ")}" || a == ">}")
                                {
                                    Editor.CaretOffset += 2;
                                    e.Handled = true;
                                    return;
                                }
                            }
                            // A lone '}' at the caret starts a new argument group: the caret steps
                            // over the '}', "{}" is inserted there, and the caret moves back one
                            // so it sits inside the new pair. Example: with "\frac{a|}" (caret at
                            // |), Tab gives "\frac{a}{|}". This relies on the caret moving behind
                            // text inserted at its own offset, as HandleBracketInput also does.
                            if (Editor.Text.Length >= Editor.CaretOffset + 1)
                            {
                                b = Editor.Text.Substring(Editor.CaretOffset, 1);
                                if (b == "}")
                                {
                                    if (b == "}")
                                    {
                                        Editor.CaretOffset++;
                                        Editor.Document.Insert(Editor.CaretOffset, "{}");
                                    }
                                    Editor.CaretOffset--;
                                    e.Handled = true;
                                    return;
                                }
                                // Before ']' or ')', Tab is left to the editor. In every case not
                                // covered here, execution continues to the checks below.
                                if (b == "]" || b == ")")
                                {
                                    e.Handled = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            #region .: Strg+Shift → Skripte :.
            // With Ctrl+Shift held, the key's name from KeysConverter is compared with each
            // script's Shortcut, and also with "Oem" placed before the shortcut when the name is
            // longer than one character. The first matching script runs and the search stops. The
            // key event is not marked handled here.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                KeysConverter keycon = new KeysConverter();
                string key = keycon.ConvertToString(e.Key);
                foreach (PyScript pys in mainForm.scripts.getScripts())
                {
                    if (pys.Shortcut == key || ((key.Length > 1) && ("Oem" + pys.Shortcut == key)))
                    {
                        mainForm.scripts.runPython(pys);
                        break;
                    }
                }
            }
            #endregion
            #region .: Alt + Shift + 2 → $ :.
            // Alt+Shift+2 inserts "$" at the caret, and the key is not marked handled.
            if (e.Key == Key.D2 && (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Shift)) == (ModifierKeys.Alt | ModifierKeys.Shift))
                Editor.Document.Insert(Editor.CaretOffset, "$");
            #endregion
            #region .: Alt + Shift + Oem2 :.
            // Alt+Shift+Oem2 inserts "[" in the same way, also without marking the key handled.
            if (e.Key == Key.Oem2 && (Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Shift)) == (ModifierKeys.Alt | ModifierKeys.Shift))
                Editor.Document.Insert(Editor.CaretOffset, "[");
            #endregion
            #region .: Strg + Leerzeichen = IntelliSense :.
            // Ctrl+Space chooses a completion list from the context. In a file with the extension
            // from resource 7573 it opens the BibTeX list; otherwise it looks at the command name
            // directly before the caret through GetCommandBeforeCaret.
            if (e.Key == Key.Space)
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    // The BibTeX list is created at the caret first, and "@" is inserted
                    // afterwards. Moving StartOffset forward by one keeps that "@" outside the
                    // range the chosen entry replaces.
                    if (fileName != null && new FileInfo(fileName).Extension == StringResources.Get(7573))
                    {
                        ShowBibTeXCompletion();
                        Editor.Document.Insert(Editor.CaretOffset, "@");
                        commandCompletionWindow.CompletionList.SelectItem("");
                        commandCompletionWindow.StartOffset++;
                    }
                    else
                    {
                        string c = GetCommandBeforeCaret(Editor.Text, Editor.CaretOffset);
                        // keine Wortzeichen: neues Kommando beginnen mit „\“
                        if (c == null)
                        {
                            ShowCommandCompletion();
                            Editor.Document.Insert(Editor.CaretOffset, "\\");
                            commandCompletionWindow.CompletionList.SelectItem("");
                            commandCompletionWindow.StartOffset++;
                            lastWord = null;
                        }
                        else if (c == StringResources.Get(155625))
                        {
                            // The names compared in this chain come from the string resources, and
                            // each branch opens the list that suits that command's argument. c can
                            // end with '{' when the caret is directly after the brace; see
                            // GetCommandBeforeCaret.
                            ShowEnvironmentCompletion();
                        }
                        else if (c == StringResources.Get(155638) || c == StringResources.Get(155647) ||
                                 c == StringResources.Get(155660))
                        {
                            ShowLabelCompletion();
                        }
                        else if (c == StringResources.Get(133576))
                        {
                            ShowPackageCompletion();
                        }
                        else if (c == StringResources.Get(155677) || c == StringResources.Get(155688) ||
                                 c == StringResources.Get(155701) || c == StringResources.Get(155714) ||
                                 c == StringResources.Get(155729) || c == StringResources.Get(155744) ||
                                 c == StringResources.Get(155767))
                        {
                            ShowCitationCompletion();
                        }
                        else if (c == StringResources.Get(155778) || c == StringResources.Get(155795))
                        {
                            ShowTexFileCompletionInCurrentDir();
                        }
                        else if (c == StringResources.Get(155808) || c == StringResources.Get(155835))
                        {
                            ShowBibFileCompletionInCurrentDir();
                        }
                        else
                        {
                            // Any other name is first checked against the user's COMMANDS file
                            // through ShowCompletionForCommand. When the character before the
                            // caret is not '{', the command list also opens with the typed name
                            // preselected. lastWord keeps that name so CommandCompletion_Closed
                            // can remove it when an entry is chosen.
                            ShowCompletionForCommand(c);

                            if (Editor.CaretOffset > 0)
                                if (Editor.Text[Editor.CaretOffset - 1] != '{')
                                {
                                    ShowCommandCompletion();
                                    if (commandCompletionWindow != null)
                                    {
                                        commandCompletionWindow.CompletionList.SelectItem(c);
                                        lastWord = c;
                                    }
                                }
                        }
                    }
                    // Ctrl+Space is always marked handled, so no space is inserted whether or not
                    // a list opened.
                    e.Handled = true;
                }
            }
            #endregion
            #region .: Escape :.
            if (e.Key == Key.Escape)
            {
                HideTextPanel();
            }
            #endregion
            #region .: Einfügen, Rückgängig, Wiederholen :.
            // Paste, undo and redo go through the main window's handlers. Keyboard.Modifiers must
            // equal Control exactly, so combinations such as Ctrl+Shift+V or Ctrl+Shift+Z keep
            // their default handling.
            if (e.Key == Key.V)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    mainForm.Paste_Click(sender, e);
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Z)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    mainForm.Undo_Click(null, null);
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Y)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    mainForm.Redo_Click(null, null);
                    e.Handled = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Picks the first unknown word whose range contains the caret, with both ends included, so
        /// a caret directly after a word still selects it. The word's text, segment and start
        /// offset are stored for the click handlers. When no word matches, null is passed on and
        /// the default menu is restored, while wrongWord and wrongWordOffset keep their old values.
        /// </summary>
        private void ShowSpellMenuAtCaret()
        {
            string wrongWordText = null;
            TextSegment wrongWordSegment = null;
            for (int i = 0; i < Editor.UnknownWords.Length; i++)
            {
                if (Editor.CaretOffset <= Editor.UnknownWords[i].EndOffset
                    && Editor.CaretOffset >= Editor.UnknownWords[i].StartOffset)
                {
                    // If a segment reaches past the current text, Substring throws, and the loop
                    // moves on to the next unknown word.
                    try
                    {
                        wrongWordText = Editor.Text.Substring(Editor.UnknownWords[i].StartOffset,
                                                           Editor.UnknownWords[i].EndOffset - Editor.UnknownWords[i].StartOffset);
                        
                        wrongWord = wrongWordText;
                        wrongWordSegment = Editor.UnknownWords[i];
                        wrongWordOffset = Editor.UnknownWords[i].StartOffset;
                        break;
                    }
                    catch
                    {
                        continue;
                    }
                }
            }
            ShowSpellContextMenu(wrongWordText, wrongWordSegment);
        }

        /// <summary>
        /// Builds a menu for one unknown word. It starts with a disabled header showing the word.
        /// For single words it adds "add to dictionary" and "search" items plus a separator, then
        /// one item per replacement. Without a word it falls back to the default menu. Finally the
        /// placement rectangle is set under the word, or at the caret when there is no segment.
        /// Every item copies the font of the first item in the default menu, so that menu must keep
        /// a MenuItem at index 0.
        /// </summary>
        private void ShowSpellContextMenu(string word, TextSegment segment)
        {
            Rect[] positionRects;
            if (word != null && segment != null)
            {
                ContextMenu contextMenu = new ContextMenu();
                contextMenu.Items.Add(new MenuItem
                {
                    Header = word,
                    IsEnabled = false,
                    FontFamily = (defaultContextMenu.Items[0] as MenuItem).FontFamily
                });
                contextMenu.Items.Add(new System.Windows.Controls.Separator());
                MenuItem menuItem1 = new MenuItem
                {
                    Header = StringResources.Get(155866),
                    FontFamily = (defaultContextMenu.Items[0] as MenuItem).FontFamily,
                    Icon = new Image
                    {
                        Source = addWordImage
                    }
                };
                menuItem1.Click += addToDict_Click;
                if (word.IndexOf(' ') == -1)
                {
                    contextMenu.Items.Add(menuItem1);
                }
                MenuItem menuItem2 = new MenuItem
                {
                    Header = StringResources.Get(155921),
                    FontFamily = (defaultContextMenu.Items[0] as MenuItem).FontFamily,
                    Icon = new Image
                    {
                        Source = searchImage
                    }
                };
                menuItem2.Click += googleWord_Click;
                if (word.IndexOf(' ') == -1)
                {
                    contextMenu.Items.Add(menuItem2);
                }
                if (word.IndexOf(' ') == -1)
                {
                    contextMenu.Items.Add(new System.Windows.Controls.Separator());
                }
                List<string> rechtschreibVorschlaege = Editor.Spell.Suggest(word);
                // A segment that contains a space gets a single replacement, its first word.
                // Picking it replaces the whole segment, so "foo bar" becomes "foo". A single word
                // gets one item per Hunspell suggestion, and that list can be empty.
                if (word.IndexOf(' ') != -1)
                {
                    MenuItem menuItem3 = new MenuItem
                    {
                        Header = word.Substring(0, word.IndexOf(' ')),
                        FontFamily = (defaultContextMenu.Items[0] as MenuItem).FontFamily,
                        Icon = new Image
                        {
                            Source = suggestionImage
                        }
                    };
                    menuItem3.Click += SuggestionList_Click;
                    contextMenu.Items.Add(menuItem3);
                }
                else
                {
                    foreach (string vorschlag in rechtschreibVorschlaege)
                    {
                        MenuItem vorschlagsElement = new MenuItem
                        {
                            Header = vorschlag,
                            FontFamily = (defaultContextMenu.Items[0] as MenuItem).FontFamily,
                            Icon = new Image
                            {
                                Source = suggestionImage
                            }
                        };
                        vorschlagsElement.Click += SuggestionList_Click;
                        contextMenu.Items.Add(vorschlagsElement);
                    }
                }
                textEditor.ContextMenu = contextMenu;
            }
            else
            {
                textEditor.ContextMenu = defaultContextMenu;
            }

            if (segment != null)
            {
                // The word's first rectangle is moved down by its height minus 5 pixels, so the
                // menu opens just under the word instead of over it.
                positionRects = BackgroundGeometryBuilder.GetRectsForSegment(textEditor.TextArea.TextView, segment, false).ToArray();
                if (positionRects.Length != 0)
                {
                    positionRects[0].Y += (positionRects[0].Height-5);
                }
            }
            else
            {
                TextSegment positionSeg = new TextSegment();
                positionSeg.StartOffset = textEditor.CaretOffset;
                positionSeg.EndOffset = textEditor.CaretOffset;
                positionSeg.Length = 0;
                positionRects = BackgroundGeometryBuilder.GetRectsForSegment(textEditor.TextArea.TextView, positionSeg, false).ToArray();
            }
            // The placement rectangle is 350 wide and 25 high per item, measured relative to the
            // editor. When no rectangle was found, the previous placement stays.
            if (positionRects.Length != 0)
            {
                textEditor.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                textEditor.ContextMenu.PlacementRectangle = new Rect(positionRects[0].X, positionRects[0].Y, 350,
                                                                    25 * textEditor.ContextMenu.Items.Count);
            }
        }

        private void completionWindow_KeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

        #endregion

        #region --- IntelliSense & Command / Env - Erzeugung ---

        #region - Allgemeines -

        /// <summary>
        /// Walks back from the character before the caret and returns the text between the nearest
        /// backslash and the caret. It returns null when whitespace, a '}' or a character directly
        /// after '{' comes first. The '{' itself does not stop the walk, so with the caret right
        /// after "\cite{" the result is "cite{", but after "\cite{a" it is null. Reaching offset 0
        /// makes text[i - 1] throw, and the catch then returns null, so a backslash at offset 0 is
        /// never found.
        /// </summary>
        private string GetCommandBeforeCaret(string text, int caret)
        {
            try
            {
                for (int i = caret - 1; i >= 0; i--)
                {
                    if (text[i] == ' ' || text[i] == '\t' || text[i] == '\r' || text[i] == '\n')
                        return null;
                    if (text[i] == '}' || text[i - 1] == '{')
                        return null;
                    if (text[i] == '\\')
                        return text.Substring(i + 1, (caret - i) - 1);
                }
                return null;
            }
            catch
            {
            }
            return null;
        }

        #endregion

        #region --- Text eingeben ---

        /// <summary>
        /// Drops on the text area are passed unchanged to the main window's Drop handler.
        /// </summary>
        private void TextArea_Drop(object sender, DragEventArgs e)
        {
            mainForm.Drop(e);
        }
        
        /// <summary>
        /// Runs after the typed text is already in the document. Overwrite mode, auto-completion
        /// and file type are checked in that order. Only files with the two extensions from
        /// resources 120190 and 14478, or documents without a file, reach the trigger checks for
        /// '\', '{', '}' and the resource 13103 character.
        /// </summary>
        public void textEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            mainForm.ActiveEditorForm.saved = false;
            // In overwrite mode, the character after the new one is deleted. The exceptions are
            // the end of the text, a line break, or the character from resource 122333; in those
            // cases the method returns, and no completion list opens for this keystroke.
            if (mainForm.insertOverwrite)
            {
                if (Editor.CaretOffset == Editor.Text.Length ||
                    Editor.Text.Substring(Editor.CaretOffset, 1) == StringResources.Get(122333) ||
                    "\r\n".Contains(Editor.Text.Substring(Editor.CaretOffset, 1)))
                    return;
                Editor.Select(Editor.CaretOffset, 1);
                Editor.SelectedText = "";
            }
            if (!mainForm.autoCompletion)
                return;
            // In files with the extension from resource 7573, only "@" matters. It opens the
            // BibTeX list unless the character before it is also "@", and for every character the
            // method ends here.
            if (fileName != null && new FileInfo(fileName).Extension == StringResources.Get(7573))
            {
                if (e.Text == "@" && !(Editor.CaretOffset > 1 && Editor.Text.Substring(Editor.CaretOffset - 2, 1) == "@"))
                {
                    ShowBibTeXCompletion();
                    lastWord = null;
                }
                return;
            }
            // Files whose extension is neither resource 120190 nor 14478 get no LaTeX completion.
            // An unsaved document has no fileName and passes this test.
            if (fileName != null && new FileInfo(fileName).Extension != StringResources.Get(120190) &&
                new FileInfo(fileName).Extension != StringResources.Get(14478))
                return;
            // A typed backslash opens the command list unless it directly follows another
            // backslash or Alt is held. lastWord is cleared whenever the backslash does not follow
            // another one, with or without Alt.
            if (e.Text == "\\")
            {
                if (Editor.CaretOffset <= 1 || Editor.Text.Substring(Editor.CaretOffset - 2, 1) != "\\")
                {
                    if (Control.ModifierKeys != Keys.Alt)
                        ShowCommandCompletion();
                    lastWord = null;
                }
            }
            // After a '{', the n characters just before the brace are compared with fixed command
            // names. The caret is behind the brace, so Substring(SelectionStart - n - 1, n) covers
            // exactly those characters. Example: with the caret at 20, the 4-character test reads
            // offsets 15 to 18, and the brace is at 19. The guards keep each start offset at 0 or
            // more.
            if (e.Text == "{")
            {
                if (Editor.SelectionStart >= 5)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 5, 4);
                    if (str == StringResources.Get(155950))
                        ShowLabelCompletion();
                }
                if (Editor.SelectionStart >= 6)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 6, 5);
                    if (str == StringResources.Get(155959))
                        ShowCitationCompletion();
                    else if (str == StringResources.Get(155970))
                        ShowLabelCompletion();
                }
                if (Editor.SelectionStart >= 7)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 7, 6);
                    if (str == StringResources.Get(155084))
                        ShowEnvironmentCompletion();
                    else if (str == StringResources.Get(155981))
                        ShowLabelCompletion();
                    else if (str == StringResources.Get(155994))
                        ShowCitationCompletion();
                    else if (str == StringResources.Get(156007))
                        ShowCitationCompletion();
                    else if (str == StringResources.Get(156020))
                        ShowTexFileCompletionInCurrentDir();
                }
                if (Editor.SelectionStart >= 8)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 8, 7);
                    if (str == "Setsize")
                        ShowCitationCompletion();
                    else if (str == StringResources.Get(156048))
                        ShowCitationCompletion();
                }
                if (Editor.SelectionStart >= 9)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 9, 8);
                    if (str == StringResources.Get(156063))
                        ShowLabelCompletion();
                    else if (str == StringResources.Get(156080))
                        ShowTexFileCompletionInCurrentDir();
                }
                if (Editor.SelectionStart >= 12)
                {
                    string str = Editor.Text.Substring(Editor.SelectionStart - 12, 11);
                    if (str == StringResources.Get(12546))
                        ShowPackageCompletion();
                    else if (str == StringResources.Get(156097))
                        ShowCitationCompletion();
                }
                if (Editor.SelectionStart >= 14)
                    if (Editor.Text.Substring(Editor.SelectionStart - 14, 13) == StringResources.Get(156120))
                        ShowBibFileCompletionInCurrentDir();
                // The longest name needs 15 characters before the brace, so shorter texts end
                // here.
                if (Editor.SelectionStart < 16)
                    return;
                if (Editor.Text.Substring(Editor.SelectionStart - 16, 15) == StringResources.Get(129852))
                    ShowBibFileCompletionInCurrentDir();
            }
            else if (e.Text == "}")
            {
                // Umgebung automatisch mit \end schließen
                int lineStart = Editor.Document.GetOffset(new TextLocation(Editor.TextArea.Caret.Line, 0));
                string beginTag = StringResources.Get(7582);
                // The begin tag from resource 7582 is searched from the start of the caret's line.
                // The typed brace must be the first '}' after that tag, and the tag must start
                // before the caret; otherwise a brace typed on such a line does nothing.
                int beginIndex = Editor.Text.IndexOf(beginTag, lineStart);
                if (beginIndex != -1)
                {
                    int closeIndex = Editor.Text.IndexOf("}", beginIndex);
                    if (beginIndex < Editor.CaretOffset && (closeIndex == -1 || closeIndex >= Editor.CaretOffset - 1))
                    {
                        // The environment name is the text between the tag and the typed brace.
                        // endText is inserted right after that brace, with
                        // mainForm.TabsInActiveLine() repeated on the blank middle line and before
                        // "\end". An open environment list is closed because the name is already
                        // complete, and the navigator is refreshed.
                        string environmentName = Editor.Text.Substring(beginIndex + beginTag.Length,
                                                                       Editor.CaretOffset - beginIndex - beginTag.Length - 1);
                        string endText = "\r\n" + mainForm.TabsInActiveLine() + "\n" + mainForm.TabsInActiveLine() +
                                         "\\end{" + environmentName + "}";
                        Editor.Document.Insert(beginIndex + beginTag.Length + environmentName.Length + 1, endText);
                        Editor.CaretOffset += mainForm.TabsInActiveLine().Length - endText.Length + 4;
                        if (environmentCompletionWindow != null)
                        {
                            environmentCompletionWindow.Close();
                            environmentCompletionWindow = null;
                        }
                        mainForm.navigator.refreshDoc(true);
                    }
                }
            }
            else if (e.Text == StringResources.Get(13103))
            {
                // The character from resource 13103 triggers a recheck of several option commands.
                // CheckOptionCommand opens a list only when the caret lies inside one of them.
                CheckOptionCommand(StringResources.Get(156154));
                CheckOptionCommand(StringResources.Get(156169));
                CheckOptionCommand(StringResources.Get(156186));
                CheckOptionCommand(StringResources.Get(156201));
                CheckOptionCommand(StringResources.Get(13027));
                CheckOptionCommand(StringResources.Get(156169));
                CheckOptionCommand(StringResources.Get(156186));
                CheckOptionCommand(StringResources.Get(156201));
            }
        }

        // öffnet die passende Vervollständigung, wenn der Cursor in den Optionen des Befehls steht
        private void CheckOptionCommand(string command)
        {
            // Examines every occurrence of command in the whole text. The first one that starts
            // before the caret and whose next '}' is at or after the caret, or missing, counts as
            // enclosing it. Resource 13027 then opens the package list, and every other command
            // opens the citation list. Example: in "\x{a|}", with the caret at |, the occurrence
            // matches; once the caret is past the '}', it no longer does.
            int index = Editor.Text.IndexOf(command);
            while (index != -1)
            {
                int closeIndex = Editor.Text.IndexOf("}", index);
                if (index < Editor.CaretOffset && (closeIndex == -1 || closeIndex >= Editor.CaretOffset))
                {
                    if (command == StringResources.Get(13027))
                    {
                        ShowPackageCompletion();
                        return;
                    }
                    ShowCitationCompletion();
                    return;
                }
                index = Editor.Text.IndexOf(command, index + 1);
            }
        }

        #endregion

        #region --- IntelliSense ---

        #region - BibTeX -

        /// <summary>
        /// Fills commandCompletionWindow from mainForm.bibtexCommands, so this list shares its
        /// field and saved size with the command list. Each entry has one of three formats. The
        /// first is name, separator, title, separator, description, using the resource 123160
        /// separator, which the code steps over as two characters. The second is
        /// name§title§description. The third is a bare name, which gets "\" plus the name as title
        /// and a default description.
        /// </summary>
        private void ShowBibTeXCompletion()
        {
            commandCompletionWindow = new CompletionWindow(Editor.TextArea);
            commandCompletionWindow.KeyDown += completionWindow_KeyDown;
            IList<ICompletionData> data = commandCompletionWindow.CompletionList.CompletionData;
            commandCompletionWindow.CompletionList.FontSize = 14;
            if (commandWindowSize.Width != 0 && commandWindowSize.Height != 0)
            {
                commandCompletionWindow.Width = commandWindowSize.Width;
                commandCompletionWindow.Height = commandWindowSize.Height;
            }
            BitmapImage entryImage = new BitmapImage(new Uri(StringResources.Get(156218), UriKind.RelativeOrAbsolute));
            BitmapImage entryImage2 = new BitmapImage(new Uri(StringResources.Get(156315), UriKind.RelativeOrAbsolute));
            BitmapImage entryImage3 = new BitmapImage(new Uri(StringResources.Get(156412), UriKind.RelativeOrAbsolute));
            BitmapImage entryImage4 = new BitmapImage(new Uri(StringResources.Get(156521), UriKind.RelativeOrAbsolute));
            BitmapImage fieldImage = new BitmapImage(new Uri(StringResources.Get(128459), UriKind.RelativeOrAbsolute));
            BitmapImage fieldImage2 = new BitmapImage(new Uri(StringResources.Get(128089), UriKind.RelativeOrAbsolute));
            BitmapImage fieldImage3 = new BitmapImage(new Uri(StringResources.Get(128206), UriKind.RelativeOrAbsolute));
            BitmapImage fieldImage4 = new BitmapImage(new Uri(StringResources.Get(128336), UriKind.RelativeOrAbsolute));
            BitmapImage image = entryImage;
            string[] commands = mainForm.bibtexCommands;
            for (int i = 0; i < commands.Length; i++)
            {
                string description, title, text, upper;
                int first = commands[i].IndexOf(StringResources.Get(123160));
                int second = commands[i].IndexOf(StringResources.Get(123160), first + 2);
                if (first != -1 && second != -1)
                {
                    description = WrapLongLines(commands[i].Substring(second + 2));
                    title = commands[i].Substring(first + 2, second - first - 2);
                    text = commands[i].Substring(0, first);
                    upper = text.ToUpper();
                    // The upper-cased name selects one of four icons. Separator-format entries get
                    // the entry icons and false as the last CompletionData argument; the other two
                    // formats get the field icons and true.
                    if (upper == StringResources.Get(156624) || upper == StringResources.Get(156633) ||
                        upper == StringResources.Get(156648) || upper == StringResources.Get(156661))
                        image = entryImage2;
                    else if (upper == StringResources.Get(156686) || upper == StringResources.Get(156707) ||
                             upper == StringResources.Get(156730))
                        image = entryImage3;
                    else if (upper == StringResources.Get(156757) || upper == StringResources.Get(156772) ||
                             upper == StringResources.Get(156793) || upper == StringResources.Get(156806) ||
                             upper == StringResources.Get(156831) || upper == StringResources.Get(156850) ||
                             upper == StringResources.Get(156871))
                        image = entryImage4;
                    else
                        image = entryImage;
                    CompletionData item = new CompletionData(mainForm, text, description, title, image, null, false);
                    item.forceBrackets = title.IndexOf(StringResources.Get(4427)) != -1 ? 1 : 0;
                    data.Add(item);
                }
                else
                {
                    int firstChar = commands[i].IndexOf('§');
                    int secondChar = commands[i].IndexOf('§', firstChar + 1);
                    if (firstChar != -1 && secondChar != -1)
                    {
                        description = WrapLongLines(commands[i].Substring(secondChar + 1));
                        title = commands[i].Substring(firstChar + 1, secondChar - firstChar - 1);
                        text = commands[i].Substring(0, firstChar);
                    }
                    else
                    {
                        title = "\\" + commands[i];
                        description = StringResources.Get(10650);
                        text = commands[i];
                    }
                    upper = text.ToUpper();
                    if (upper == StringResources.Get(156624) || upper == StringResources.Get(156633) ||
                        upper == StringResources.Get(156648) || upper == StringResources.Get(156661))
                        image = fieldImage2;
                    else if (upper == StringResources.Get(156686) || upper == StringResources.Get(156707) ||
                             upper == StringResources.Get(156730))
                        image = fieldImage3;
                    else if (upper == StringResources.Get(156757) || upper == StringResources.Get(156772) ||
                             upper == StringResources.Get(156793) || upper == StringResources.Get(156806) ||
                             upper == StringResources.Get(156831) || upper == StringResources.Get(156850) ||
                             upper == StringResources.Get(156871))
                        image = fieldImage4;
                    else
                        image = fieldImage;
                    data.Add(new CompletionData(mainForm, text, description, title, image, null, true));
                }
            }
            commandCompletionWindow.Show();
            commandCompletionWindow.Closed += BibTeXCompletion_Closed;
        }

        #endregion

        #region - Command -

        /// <summary>
        /// Builds the command list from mainForm.latexCommands, then the lines of the user's
        /// COMMANDS file, then the custom commands parsed from the source files. AddUserCommands
        /// and the loop below create new arrays, so the main window's array is never changed. This
        /// document's own custom list is null until ReadCustomCommands has finished, and until then
        /// the list simply lacks those entries.
        /// </summary>
        private void ShowCommandCompletion()
        {
            commandCompletionWindow = new CompletionWindow(Editor.TextArea);
            commandCompletionWindow.KeyDown += completionWindow_KeyDown;
            IList<ICompletionData> data = commandCompletionWindow.CompletionList.CompletionData;
            commandCompletionWindow.CompletionList.FontSize = 14;
            if (commandWindowSize.Width != 0 && commandWindowSize.Height != 0)
            {
                commandCompletionWindow.Width = commandWindowSize.Width;
                commandCompletionWindow.Height = commandWindowSize.Height;
            }
            BitmapImage commandImage = new BitmapImage(new Uri(StringResources.Get(156939), UriKind.RelativeOrAbsolute));
            BitmapImage packageImage = new BitmapImage(new Uri(StringResources.Get(157052), UriKind.RelativeOrAbsolute));
            BitmapImage typedImage = new BitmapImage(new Uri(StringResources.Get(157173), UriKind.RelativeOrAbsolute));
            string[] commands = mainForm.latexCommands;
            commands = AddUserCommands(commands);
            List<string> custom = CustomCommands;
            if (mainForm.ActiveProject != null && fileName != null && mainForm.ActiveProject.HasFileInProject(fileName))
            {
                custom = mainForm.ActiveProject.CustomCommands;
            }
            try
            {
                if (custom != null)
                {
                    foreach (string command in custom)
                    {
                        string[] array = new string[commands.Length + 1];
                        commands.CopyTo(array, 0);
                        array.SetValue(command, commands.Length);
                        commands = array;
                    }
                }
            }
            catch
            {
            }
            for (int i = 0; i < commands.Length; i++)
            {
                BitmapImage overlay = null;
                string description, title, text;
                // Uses the same three formats as ShowBibTeXCompletion. Separator-format entries
                // get the package overlay and false as the last argument; § and bare entries get
                // true.
                int first = commands[i].IndexOf(StringResources.Get(123160));
                int second = commands[i].IndexOf(StringResources.Get(123160), first + 2);
                if (first != -1 && second != -1)
                {
                    overlay = packageImage;
                    description = WrapLongLines(commands[i].Substring(second + 2));
                    title = commands[i].Substring(first + 2, second - first - 2);
                    text = commands[i].Substring(0, first);
                    CompletionData item;
                    // A third separator marks a typed entry: the trailing separator and number are
                    // cut from the description, and the number becomes item.Type. Example:
                    // "name<sep>title<sep>desc<sep>2" gives the description "desc" and Type
                    // (ACType)2. A number that does not parse leaves Type unset. forceBrackets -1
                    // then lets the title decide, because CommandCompletion_Closed adds braces
                    // when the title contains '{'.
                    int third = commands[i].IndexOf(StringResources.Get(123160), second + 2);
                    if (third != -1)
                    {
                        description = description.Substring(0, description.Length - commands[i].Substring(third).Length);
                        item = new CompletionData(mainForm, text, description, title, commandImage, typedImage, false);
                        try
                        {
                            item.Type = (ACType) Convert.ToInt32(commands[i].Substring(third + 2));
                        }
                        catch
                        {
                        }
                        item.forceBrackets = -1;
                    }
                    else
                    {
                        item = new CompletionData(mainForm, text, description, title, commandImage, overlay, false);
                        // Untyped entries get forceBrackets 1 when the title contains the resource
                        // 4427 string, and 0 otherwise. CommandCompletion_Closed always adds
                        // braces for 1 and never for 0.
                        item.forceBrackets = title.IndexOf(StringResources.Get(4427)) != -1 ? 1 : 0;
                    }
                    data.Add(item);
                }
                else
                {
                    int firstChar = commands[i].IndexOf('§');
                    int secondChar = commands[i].IndexOf('§', firstChar + 1);
                    if (firstChar != -1 && secondChar != -1)
                    {
                        string rest = commands[i].Substring(secondChar + 1);
                        // In the § format, a description equal to resource 157296 also gets the
                        // package overlay, though the name chain below can still replace it.
                        if (rest == StringResources.Get(157296))
                            overlay = packageImage;
                        description = WrapLongLines(rest);
                        title = commands[i].Substring(firstChar + 1, secondChar - firstChar - 1);
                        text = commands[i].Substring(0, firstChar);
                    }
                    else
                    {
                        title = "\\" + commands[i];
                        description = StringResources.Get(10650);
                        text = commands[i];
                    }
                    // A few fixed names get their own overlay image instead of the default.
                    if (text == StringResources.Get(157323) || text == StringResources.Get(157338))
                        overlay = new BitmapImage(new Uri(StringResources.Get(125823), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157355) || text == StringResources.Get(157376))
                        overlay = new BitmapImage(new Uri(StringResources.Get(125908), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157399) || text == StringResources.Get(157426))
                        overlay = new BitmapImage(new Uri(StringResources.Get(125993), UriKind.RelativeOrAbsolute));
                    else if (text == "psfrag")
                        overlay = new BitmapImage(new Uri(StringResources.Get(126262), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157455))
                        overlay = new BitmapImage(new Uri(StringResources.Get(126549), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(154685) || text == StringResources.Get(154710))
                        overlay = new BitmapImage(new Uri(StringResources.Get(127226), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(154674) || text == StringResources.Get(154659))
                        overlay = new BitmapImage(new Uri(StringResources.Get(127315), UriKind.RelativeOrAbsolute));
                    else if (text == "begin")
                        overlay = new BitmapImage(new Uri(StringResources.Get(125702), UriKind.RelativeOrAbsolute));
                    data.Add(new CompletionData(mainForm, text, description, title, commandImage, overlay, true));
                }
            }
            commandCompletionWindow.Show();
            commandCompletionWindow.Closed += CommandCompletion_Closed;
        }

        /// <summary>
        /// Reads only the user's COMMANDS file, not the built-in lists. A separator-format line
        /// whose name equals command, or command followed by '{', decides by its last character:
        /// '1' opens the citation list, '2' the label list and '3' the tex file list. A matching
        /// line with any other ending is skipped, and the search continues with later lines.
        /// </summary>
        private void ShowCompletionForCommand(string command)
        {
            string[] array = AddUserCommands(new string[0]);
            foreach (string text in array)
            {
                int separator = text.IndexOf(StringResources.Get(123160));
                if (separator == -1)
                    continue;
                string b = text.Substring(0, separator);
                if (b == command || b == command + "{")
                {
                    if (text.Substring(text.Length - 1, 1) == "1")
                    {
                        ShowCitationCompletion();
                        return;
                    }
                    if (text.Substring(text.Length - 1, 1) == "2")
                    {
                        ShowLabelCompletion();
                        return;
                    }
                    if (text.Substring(text.Length - 1, 1) == "3")
                    {
                        ShowTexFileCompletionInCurrentDir();
                        return;
                    }
                }
            }
        }

        #endregion

        #region - Label -

        /// <summary>
        /// Collects labels only through a project with an existing master file. That is the active
        /// project when this file exists and belongs to it, otherwise a project built around this
        /// file. Without such a master file, no window opens. The master file and every existing
        /// project file, except those with the extension from resource 7573, are scanned with
        /// CollectLabels, and their arrays are joined into one.
        /// </summary>
        private void ShowLabelCompletion()
        {
            string[] labels = null;
            PridelixProject project = null;
            if (mainForm.ActiveProject != null && File.Exists(fileName) && mainForm.ActiveProject.HasFileInProject(fileName))
            {
                project = mainForm.ActiveProject;
            }
            if (project == null)
            {
                project = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
            }
            project.CreateFileTree();
            if (project.UseMasterFile && File.Exists(project.MasterFile.Filename))
            {
                StreamReader masterReader = ICSharpCode.AvalonEdit.Utils.FileReader.OpenFile(project.MasterFile.Filename, mainForm.fileEncoding);
                string text = masterReader.ReadToEnd();
                masterReader.Close();
                // Labels from the master file carry its full path as source, while labels from the
                // other files carry only the file name. That source becomes the entry's title.
                labels = CollectLabels(new PridelixTextEditor {Text = text}, project.MasterFile.Filename);
                for (int i = 0; i < project.Files.Count; i++)
                {
                    string file = project.Files[i];
                    if (File.Exists(file) && new FileInfo(file).Extension != StringResources.Get(7573))
                    {
                        StreamReader reader = ICSharpCode.AvalonEdit.Utils.FileReader.OpenFile(file, mainForm.fileEncoding);
                        text = reader.ReadToEnd();
                        reader.Close();
                        PridelixTextEditor fileEditor = new PridelixTextEditor();
                        fileEditor.Text = text;
                        string[] fileLabels = CollectLabels(fileEditor, Path.GetFileName(project.Files[i]));
                        if (fileLabels != null)
                        {
                            if (labels == null)
                            {
                                labels = fileLabels;
                            }
                            else
                            {
                                string[] merged = new string[fileLabels.Length + labels.Length];
                                labels.CopyTo(merged, 0);
                                fileLabels.CopyTo(merged, labels.Length);
                                labels = merged;
                            }
                        }
                    }
                }
            }
            if (labels != null && labels.Length != 0)
            {
                labelCompletionWindow = new CompletionWindow(Editor.TextArea);
                labelCompletionWindow.KeyDown += completionWindow_KeyDown;
                IList<ICompletionData> data = labelCompletionWindow.CompletionList.CompletionData;
                labelCompletionWindow.CompletionList.FontSize = 14;
                if (labelWindowSize.Width != 0 && labelWindowSize.Height != 0)
                {
                    labelCompletionWindow.Width = labelWindowSize.Width;
                    labelCompletionWindow.Height = labelWindowSize.Height;
                }
                BitmapImage labelImage = LoadResourceImage(StringResources.Get(154435));
                for (int i = 0; i < labels.Length; i++)
                {
                    // Each entry from CollectLabels is split at its first two '|' characters into
                    // name, line and source. The shown description is resource 157485 followed by
                    // the line. Empty names are skipped.
                    int first = labels[i].IndexOf('|');
                    string name = labels[i].Substring(0, first);
                    if (name != "")
                    {
                        int second = labels[i].IndexOf('|', first + 1);
                        if (second != -1)
                        {
                            string source = labels[i].Substring(second + 1);
                            string line = StringResources.Get(157485) + labels[i].Substring(first + 1, second - first - 1);
                            data.Add(new CompletionData(mainForm, name, line, source, labelImage, null, false));
                        }
                    }
                }
                labelCompletionWindow.Show();
                labelCompletionWindow.Closed += LabelCompletion_Closed;
            }
        }

        #endregion

        #region - Environment -

        /// <summary>
        /// Follows the same pattern as the command list, using mainForm.latexEnvironments plus
        /// either the project's or this document's custom environments. Separator-format entries
        /// always get the package overlay, while § and bare entries get an icon chosen by name.
        /// Every entry passes false as the last argument.
        /// </summary>
        private void ShowEnvironmentCompletion()
        {
            environmentCompletionWindow = new CompletionWindow(Editor.TextArea);
            environmentCompletionWindow.KeyDown += completionWindow_KeyDown;
            IList<ICompletionData> data = environmentCompletionWindow.CompletionList.CompletionData;
            environmentCompletionWindow.CompletionList.FontSize = 14;
            if (environmentWindowSize.Width != 0 && environmentWindowSize.Height != 0)
            {
                environmentCompletionWindow.Width = environmentWindowSize.Width;
                environmentCompletionWindow.Height = environmentWindowSize.Height;
            }
            BitmapImage environmentImage = LoadResourceImage(StringResources.Get(154252));
            BitmapImage packageImage = LoadResourceImage(StringResources.Get(154546));
            string[] environments = mainForm.latexEnvironments;
            List<string> custom = CustomEnvironments;
            if (mainForm.ActiveProject != null && fileName != null && mainForm.ActiveProject.HasFileInProject(fileName))
            {
                custom = mainForm.ActiveProject.CustomEnvironments;
            }
            try
            {
                if (custom != null)
                {
                    foreach (string environment in custom)
                    {
                        string[] array = new string[environments.Length + 1];
                        environments.CopyTo(array, 0);
                        array.SetValue(environment, environments.Length);
                        environments = array;
                    }
                }
            }
            catch
            {
            }
            for (int i = 0; i < environments.Length; i++)
            {
                string description, title, text;
                int first = environments[i].IndexOf(StringResources.Get(123160));
                int second = environments[i].IndexOf(StringResources.Get(123160), first + 2);
                if (first != -1 && second != -1)
                {
                    description = WrapLongLines(environments[i].Substring(second + 2));
                    title = environments[i].Substring(first + 2, second - first - 2);
                    text = environments[i].Substring(0, first);
                    data.Add(new CompletionData(mainForm, text, description, title, environmentImage, packageImage, false));
                }
                else
                {
                    int firstChar = environments[i].IndexOf('§');
                    int secondChar = environments[i].IndexOf('§', firstChar + 1);
                    if (firstChar != -1 && secondChar != -1)
                    {
                        description = WrapLongLines(environments[i].Substring(secondChar + 1));
                        title = environments[i].Substring(firstChar + 1, secondChar - firstChar - 1);
                        text = environments[i].Substring(0, firstChar);
                    }
                    else
                    {
                        title = "\\" + environments[i];
                        description = StringResources.Get(10650);
                        text = environments[i];
                    }
                    BitmapImage icon = environmentImage;
                    if (text == StringResources.Get(157524) || text == StringResources.Get(157535))
                        icon = new BitmapImage(new Uri(StringResources.Get(126078), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157548) || text == StringResources.Get(157561) ||
                             text == StringResources.Get(157576))
                        icon = new BitmapImage(new Uri(StringResources.Get(126169), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(120811) || text == StringResources.Get(120828) ||
                             text == StringResources.Get(157591) || text == StringResources.Get(120788) ||
                             text == StringResources.Get(120751) || text == StringResources.Get(157610) ||
                             text == StringResources.Get(120779) || text == StringResources.Get(120762))
                        icon = new BitmapImage(new Uri(StringResources.Get(126361), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12262))
                        icon = new BitmapImage(new Uri(StringResources.Get(126450), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12294))
                        icon = new BitmapImage(new Uri(StringResources.Get(126652), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12281))
                        icon = new BitmapImage(new Uri(StringResources.Get(126549), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(125261))
                        icon = new BitmapImage(new Uri(StringResources.Get(126753), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12330))
                        icon = new BitmapImage(new Uri(StringResources.Get(126848), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12341))
                        icon = new BitmapImage(new Uri(StringResources.Get(126939), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12315))
                        icon = new BitmapImage(new Uri(StringResources.Get(127036), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(7963))
                        icon = new BitmapImage(new Uri(StringResources.Get(127129), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157623) || text == StringResources.Get(125295) ||
                             text == StringResources.Get(125276))
                        icon = new BitmapImage(new Uri(StringResources.Get(127404), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(157632) || text == StringResources.Get(120853) ||
                             text == StringResources.Get(157645))
                        icon = new BitmapImage(new Uri(StringResources.Get(127493), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12253))
                        icon = new BitmapImage(new Uri(StringResources.Get(127586), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12242))
                        icon = new BitmapImage(new Uri(StringResources.Get(127685), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12221))
                        icon = new BitmapImage(new Uri(StringResources.Get(127786), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12210))
                        icon = new BitmapImage(new Uri(StringResources.Get(127889), UriKind.RelativeOrAbsolute));
                    else if (text == StringResources.Get(12201))
                        icon = new BitmapImage(new Uri(StringResources.Get(127990), UriKind.RelativeOrAbsolute));
                    data.Add(new CompletionData(mainForm, text, description, title, icon, null, false));
                }
            }
            environmentCompletionWindow.Show();
            environmentCompletionWindow.Closed += EnvironmentCompletion_Closed;
        }

        /// <summary>
        /// Runs on a worker thread. It waits 100 ms and then refreshes the navigator on the UI
        /// thread, after the \end text inserted by EnvironmentCompletion_Closed is already in the
        /// document.
        /// </summary>
        private void RefreshNavigatorDelayed()
        {
            Thread.Sleep(100);
            object result = Dispatcher.Invoke(new MethodInvoker(RefreshNavigator));
        }

        private void RefreshNavigator()
        {
            mainForm.navigator.refreshDoc(true);
        }

        #endregion

        #region - Packages und Klassendateien -

        /// <summary>
        /// Opens only when the main window has a package list, and every entry must have the form
        /// "name|title|description". For saved documents, a special first entry titled "Bib-Style
        /// laden" is added. PackageCompletion_Closed recognizes that title and switches to browsing
        /// files instead of closing the brace.
        /// </summary>
        private void ShowPackageCompletion()
        {
            string[] packages = mainForm.allPackages;
            if (packages != null && packages.Length != 0)
            {
                packageCompletionWindow = new CompletionWindow(Editor.TextArea);
                packageCompletionWindow.KeyDown += completionWindow_KeyDown;
                IList<ICompletionData> data = packageCompletionWindow.CompletionList.CompletionData;
                packageCompletionWindow.CompletionList.FontSize = 14;
                if (packageWindowSize.Width != 0 && packageWindowSize.Height != 0)
                {
                    packageCompletionWindow.Width = packageWindowSize.Width;
                    packageCompletionWindow.Height = packageWindowSize.Height;
                }
                BitmapImage classImage = LoadResourceImage(StringResources.Get(154330));
                if (File.Exists(fileName))
                {
                    data.Add(new CompletionData(mainForm, StringResources.Get(157656), StringResources.Get(157677),
                                                "Bib-Style laden", classImage, null, false));
                }
                BitmapImage packageImage = LoadResourceImage(StringResources.Get(154405));
                for (int i = 0; i < packages.Length; i++)
                {
                    int first = packages[i].IndexOf('|');
                    int second = packages[i].IndexOf('|', first + 1);
                    string name = packages[i].Substring(0, first);
                    string title = packages[i].Substring(first + 1, second - first - 1);
                    string description = packages[i].Substring(second + 1);
                    // Descriptions that already contain line breaks keep their own layout; only
                    // single-line descriptions are wrapped at LineLength.
                    if (description.IndexOf(Environment.NewLine) == -1)
                    {
                        description = WrapLongLines(description);
                    }
                    data.Add(new CompletionData(mainForm, name, description, title, packageImage, null, false));
                }
                packageCompletionWindow.Show();
                packageCompletionWindow.Closed += PackageCompletion_Closed;
            }
        }

        /// <summary>
        /// Lists the directory of the main window's active document, which is not necessarily this
        /// one, with the "new file" entry at the top.
        /// </summary>
        private void ShowClassFileCompletionInCurrentDir()
        {
            addNewFileEntry = true;
            ShowClassFileCompletion(Path.GetDirectoryName(mainForm.ActiveEditorForm.fileName));
        }

        /// <summary>
        /// Shares packageCompletionWindow and packageWindowSize with the package list. Folder
        /// entries insert the folder name plus resource 1, and their description is the full path
        /// with a trailing backslash, which ClassFileCompletion_Closed uses to open the next level.
        /// Files with the extension from resource 14478 insert their name without its last four
        /// characters, so "abcd.efg" inserts "abcd". Names of four characters or fewer are skipped.
        /// </summary>
        private void ShowClassFileCompletion(string directory)
        {
            packageCompletionWindow = new CompletionWindow(Editor.TextArea);
            packageCompletionWindow.KeyDown += completionWindow_KeyDown;
            IList<ICompletionData> data = packageCompletionWindow.CompletionList.CompletionData;
            packageCompletionWindow.CompletionList.FontSize = 14;
            if (packageWindowSize.Width != 0 && packageWindowSize.Height != 0)
            {
                packageCompletionWindow.Width = packageWindowSize.Width;
                packageCompletionWindow.Height = packageWindowSize.Height;
            }
            BitmapImage fileImage = LoadResourceImage(StringResources.Get(154330));
            BitmapImage newFileImage = LoadResourceImage(StringResources.Get(154146));
            BitmapImage folderImage = LoadResourceImage(StringResources.Get(154351));
            if (addNewFileEntry)
            {
                data.Add(new CompletionData(mainForm, StringResources.Get(157761), StringResources.Get(157778),
                                            StringResources.Get(157835), newFileImage, null, false));
                addNewFileEntry = false;
            }
            foreach (string subDirectory in Directory.GetDirectories(directory))
            {
                string name = new DirectoryInfo(subDirectory).Name;
                data.Add(new CompletionData(mainForm, name + StringResources.Get(1), subDirectory + "\\", name, folderImage, null, false));
            }
            foreach (string file in Directory.GetFiles(directory))
            {
                FileInfo objFile = new FileInfo(file);
                string file2 = objFile.Name;
                if (objFile.Extension == StringResources.Get(14478) && file2.Length > 4)
                {
                    data.Add(new CompletionData(mainForm, file2.Substring(0, file2.Length - 4), file, file2, fileImage, null, false));
                }
            }
            packageCompletionWindow.Show();
            packageCompletionWindow.Closed += ClassFileCompletion_Closed;
        }

        /// <summary>
        /// Runs on a worker thread started from ClassFileCompletion_Closed. BeginInvoke queues the
        /// listing behind the running handler, so the new window is created only after that handler
        /// has stored the size and set packageCompletionWindow to null. Creating the window inside
        /// the handler would let that null overwrite the new window.
        /// </summary>
        private void BeginShowClassFiles()
        {
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(ShowClassFilesInSelectedDirectory));
        }

        private void ShowClassFilesInSelectedDirectory()
        {
            ShowClassFileCompletion(selectedDirectory);
        }

        #endregion

        #region - Zitate -

        /// <summary>
        /// Citation keys also come only through a project with an existing master file, chosen the
        /// same way as for labels. Without one, the window still opens, but empty. The master file
        /// and each existing project file are passed to AddBibEntries with their own directory, so
        /// relative bibliography names resolve next to the file that names them.
        /// </summary>
        private void ShowCitationCompletion()
        {
            citationCompletionWindow = new CompletionWindow(Editor.TextArea);
            citationCompletionWindow.KeyDown += completionWindow_KeyDown;
            IList<ICompletionData> data = citationCompletionWindow.CompletionList.CompletionData;
            citationCompletionWindow.CompletionList.FontSize = 14;
            if (citationWindowSize.Width != 0 && citationWindowSize.Height != 0)
            {
                citationCompletionWindow.Width = citationWindowSize.Width;
                citationCompletionWindow.Height = citationWindowSize.Height;
            }
            BitmapImage defaultImage = LoadResourceImage(StringResources.Get(154153));
            BitmapImage labelImage = LoadResourceImage(StringResources.Get(154187));
            BitmapImage warningImage = LoadResourceImage(StringResources.Get(154162));
            BitmapImage infoImage = LoadResourceImage(StringResources.Get(154206));

            string path = Path.GetDirectoryName(fileName);
            PridelixProject proj = null;
            if (mainForm.ActiveProject != null && File.Exists(fileName) && mainForm.ActiveProject.HasFileInProject(fileName))
            {
                proj = mainForm.ActiveProject;
            }
            if (proj == null)
            {
                proj = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
            }
            proj.CreateFileTree();
            if (proj.UseMasterFile && File.Exists(proj.MasterFile.Filename))
            {
                path = Path.GetDirectoryName(proj.MasterFile.Filename);
                StreamReader tempReader2 = ICSharpCode.AvalonEdit.Utils.FileReader.OpenFile(proj.MasterFile.Filename, mainForm.fileEncoding);
                string masterText = tempReader2.ReadToEnd();
                tempReader2.Close();
                AddBibEntries(path, masterText, proj.MasterFile.Filename, defaultImage, labelImage, infoImage, warningImage, data);
                for (int i = 0; i < proj.Files.Count; i++)
                {
                    string str = proj.Files[i];
                    if (File.Exists(str))
                    {
                        path = Path.GetDirectoryName(str);
                        StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                        string text = reader.ReadToEnd();
                        reader.Close();
                        AddBibEntries(path, text, str, defaultImage, labelImage, infoImage, warningImage, data);
                    }
                }
            }
            citationCompletionWindow.Show();
            citationCompletionWindow.Closed += CitationCompletion_Closed;
        }

        #endregion

        #region - Bibliographiedateien -

        /// <summary>
        /// Lists the directory of the main window's active document, with the "new file" entry at
        /// the top.
        /// </summary>
        private void ShowBibFileCompletionInCurrentDir()
        {
            addNewFileEntry = true;
            ShowBibFileCompletion(Path.GetDirectoryName(mainForm.ActiveEditorForm.fileName));
        }

        /// <summary>
        /// Nothing opens while the active document has no file name. Otherwise this follows the
        /// class-file pattern: an optional "new file" entry titled "Verzeichnis einbinden", folders
        /// with their path plus a backslash as description, and files with the extension from
        /// resource 7573 inserted without their last four characters.
        /// </summary>
        private void ShowBibFileCompletion(string directory)
        {
            if (mainForm.ActiveEditorForm != null && mainForm.ActiveEditorForm.fileName != null)
            {
                bibFileCompletionWindow = new CompletionWindow(Editor.TextArea);
                bibFileCompletionWindow.KeyDown += completionWindow_KeyDown;
                IList<ICompletionData> data = bibFileCompletionWindow.CompletionList.CompletionData;
                bibFileCompletionWindow.CompletionList.FontSize = 14;
                if (bibFileWindowSize.Width != 0 && bibFileWindowSize.Height != 0)
                {
                    bibFileCompletionWindow.Width = bibFileWindowSize.Width;
                    bibFileCompletionWindow.Height = bibFileWindowSize.Height;
                }
                BitmapImage fileImage = LoadResourceImage(StringResources.Get(154307));
                BitmapImage newFileImage = LoadResourceImage(StringResources.Get(154146));
                BitmapImage folderImage = LoadResourceImage(StringResources.Get(154351));
                if (addNewFileEntry)
                {
                    data.Add(new CompletionData(mainForm, StringResources.Get(157761), StringResources.Get(157864),
                                                "Verzeichnis einbinden", newFileImage, null, false));
                    addNewFileEntry = false;
                }
                foreach (string subDirectory in Directory.GetDirectories(directory))
                {
                    string name = new DirectoryInfo(subDirectory).Name;
                    data.Add(new CompletionData(mainForm, name + StringResources.Get(1), subDirectory + "\\", name, folderImage, null, false));
                }
                foreach (string file in Directory.GetFiles(directory))
                {
                    FileInfo objFile = new FileInfo(file);
                    string file2 = objFile.Name;
                    if (objFile.Extension == StringResources.Get(7573) && file2.Length > 4)
                    {
                        data.Add(new CompletionData(mainForm, file2.Substring(0, file2.Length - 4), file, file2, fileImage, null, false));
                    }
                }
                bibFileCompletionWindow.Show();
                bibFileCompletionWindow.Closed += BibFileCompletion_Closed;
            }
        }

        /// <summary>
        /// Uses the same queued pattern as BeginShowClassFiles, for the bib file list.
        /// </summary>
        private void BeginShowBibFiles()
        {
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(ShowBibFilesInSelectedDirectory));
        }

        private void ShowBibFilesInSelectedDirectory()
        {
            ShowBibFileCompletion(selectedDirectory);
        }

        #endregion

        #region - TeX-Dateien -

        private void ShowTexFileCompletionInCurrentDir()
        {
            addNewFileEntry = true;
            ShowTexFileCompletion(Path.GetDirectoryName(mainForm.ActiveEditorForm.fileName));
        }

        private void ShowTexFileCompletion(string directory)
        {
            if (mainForm.ActiveEditorForm != null && mainForm.ActiveEditorForm.fileName != null)
            {
                texFileCompletionWindow = new CompletionWindow(Editor.TextArea);
                texFileCompletionWindow.KeyDown += completionWindow_KeyDown;
                IList<ICompletionData> data = texFileCompletionWindow.CompletionList.CompletionData;
                texFileCompletionWindow.CompletionList.FontSize = 14;
                if (texFileWindowSize.Width != 0 && texFileWindowSize.Height != 0)
                {
                    texFileCompletionWindow.Width = texFileWindowSize.Width;
                    texFileCompletionWindow.Height = texFileWindowSize.Height;
                }
                BitmapImage fileImage = LoadResourceImage(StringResources.Get(154330));
                BitmapImage newFileImage = LoadResourceImage(StringResources.Get(154146));
                BitmapImage folderImage = LoadResourceImage(StringResources.Get(154351));
                if (addNewFileEntry)
                {
                    data.Add(new CompletionData(mainForm, StringResources.Get(157761), StringResources.Get(158075),
                                                StringResources.Get(158140), newFileImage, null, false));
                    addNewFileEntry = false;
                }
                foreach (string subDirectory in Directory.GetDirectories(directory))
                {
                    string name = new DirectoryInfo(subDirectory).Name;
                    data.Add(new CompletionData(mainForm, name + StringResources.Get(1), subDirectory + "\\", name, folderImage, null, false));
                }
                foreach (string file in Directory.GetFiles(directory))
                {
                    // This document's own file is left out of its tex file list.
                    if (fileName != null && file == fileName)
                        continue;
                    FileInfo objFile = new FileInfo(file);
                    string file2 = objFile.Name;
                    if (objFile.Extension == StringResources.Get(120190) && file2.Length > 4)
                    {
                        data.Add(new CompletionData(mainForm, file2.Substring(0, file2.Length - 4), file, file2, fileImage, null, false));
                    }
                }
                texFileCompletionWindow.Show();
                texFileCompletionWindow.Closed += TexFileCompletion_Closed;
            }
        }

        /// <summary>
        /// Uses the same queued pattern as BeginShowClassFiles, for the tex file list.
        /// </summary>
        private void BeginShowTexFiles()
        {
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(ShowTexFilesInSelectedDirectory));
        }

        private void ShowTexFilesInSelectedDirectory()
        {
            ShowTexFileCompletion(selectedDirectory);
        }

        #endregion

        #region - Hilfsmethoden -

        // schließt die geschweifte Klammer hinter dem Cursor
        private void CloseBrace()
        {
            // With nothing selected, this makes sure a '}' follows the caret, inserting one when
            // the next character is something else or the text ends. Then, when a '}' is at the
            // caret, it moves the caret one step. The label, citation, package and file Closed
            // handlers call it after the chosen text has been inserted inside braces.
            if (Editor.SelectionLength == 0)
            {
                if (Editor.SelectionStart == Editor.Text.Length || Editor.Text[Editor.SelectionStart] != '}')
                {
                    Editor.Document.Insert(Editor.SelectionStart, "}");
                }
                if (Editor.SelectionStart < Editor.Text.Length && Editor.Text[Editor.SelectionStart] == '}')
                {
                    Editor.CaretOffset++;
                }
            }
        }

        /// <summary>
        /// Uses the same queued pattern: CreateNewFile opens a modal dialog only after the Closed
        /// handler that queued it has finished.
        /// </summary>
        private void BeginCreateNewFile()
        {
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(CreateNewFile));
        }

        private void BeginRemoveTypedText()
        {
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(RemoveTypedText));
        }

        /// <summary>
        /// Removes the ten characters before the caret. PackageCompletion_Closed queues it when the
        /// special "Bib-Style laden" entry is chosen, so it runs after that handler has returned.
        /// </summary>
        private void RemoveTypedText()
        {
            Editor.Document.Replace(Editor.CaretOffset - 10, 10, "");
        }

        // legt eine neue Datei an und setzt ihren relativen Pfad ein
        private void CreateNewFile()
        {
            // Needs a saved document and at least eight characters before the caret, because those
            // eight characters are replaced in both outcomes. A confirmed dialog replaces them
            // with the new file's relative name; a cancelled one replaces them with nothing.
            if (fileName == null || Editor.CaretOffset < 8)
                return;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Path.GetDirectoryName(fileName);
            if (newFileType == StringResources.Get(157962))
            {
                saveFileDialog.Filter = StringResources.Get(157965);
            }
            else if (newFileType == StringResources.Get(122121))
            {
                saveFileDialog.Filter = StringResources.Get(158002);
            }
            else if (newFileType == StringResources.Get(158037))
            {
                saveFileDialog.Filter = StringResources.Get(158040);
            }
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Creates the chosen file, or empties it if it already exists, before inserting
                // its name. The relative name loses its last four characters and uses '/' as
                // separator, so "sub\part.abc" is inserted as "sub/part". The new file is then
                // passed to mainForm.openFiles.
                new StreamWriter(saveFileDialog.FileName, false, mainForm.fileEncoding).Close();
                string relativeName = mainForm.getRelativeFilename(saveFileDialog.FileName);
                if (relativeName.Length > 4)
                {
                    relativeName = relativeName.Substring(0, relativeName.Length - 4).Replace('\\', '/');
                }
                Editor.Document.Replace(Editor.CaretOffset - 8, 8, relativeName);
                mainForm.openFiles(saveFileDialog.FileName, 0);
                return;
            }
            Editor.Document.Replace(Editor.CaretOffset - 8, 8, "");
        }

        #endregion

        #endregion

        #region --- Resources & Commands Einbinden ---

        #region - Resourcen -

        /// <summary>
        /// Created on first access and shared by all documents. The base name and the MainWindow
        /// assembly determine where the resource images come from.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("Pridelix.Properties.Resources", typeof (MainWindow).Assembly);
                }
                return resourceManager;
            }
        }

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Returns the named image for Culture; a name that is not in the resources gives null.
        /// </summary>
        public static Bitmap ressourceImg(string name)
        {
            return (Bitmap) ResourceManager.GetObject(name, Culture);
        }

        #endregion

        #region - Command -

        /// <summary>
        /// Scans text for each occurrence of the definition keyword newCommand outside comments and
        /// turns it into an entry "name&lt;sep&gt;body&lt;sep&gt;description". Type 1 keywords
        /// without addReNew only overwrite an existing entry for the same name, and add nothing
        /// when none matches. Type 2 keywords append only names not yet present. All other
        /// keywords, and type 1 with addReNew, always append. The given array can be changed and is
        /// sorted in place, so callers pass a fresh one.
        /// </summary>
        public static string[] AddCommand(string newCommand, string[] ar, string text, bool addReNew = false)
        {
            int type = 0;
            if (newCommand == StringResources.Get(158258) || newCommand == StringResources.Get(158289))
            {
                type = 1;
            }
            else if (newCommand == StringResources.Get(158318) || newCommand == StringResources.Get(158353))
            {
                type = 2;
            }
            int ind = text.IndexOf(newCommand);
            while (ind != -1)
            {
                if (Navigator.IsComment(ind, text))
                {
                    ind = text.IndexOf(newCommand, ind + 1);
                    continue;
                }
                int ind2 = -1;
                // A keyword whose second-to-last character is '{' has its name inside braces. In
                // that case ind2 is the '}' that closes the name, and an occurrence without it is
                // skipped. Other keywords set ind2 to -2 and take the name from the text up to the
                // body.
                if (newCommand.Substring(newCommand.Length-2,1) == "{")
                {
                    ind2 = text.IndexOf("}", ind + newCommand.Length);
                }
                else
                {
                    ind2 = -2;
                }
                if (ind2 != -1)
                {
                    string actions = StringResources.Get(158386);
                    string descriptions = StringResources.Get(158421);
                    // bodyStart becomes the first '{' after the name, or the line end when that comes
                    // first.
                    int lineEnd = text.IndexOf(Environment.NewLine, ind + newCommand.Length);
                    int bodyStart = text.IndexOf("{", ind + newCommand.Length);
                    if (lineEnd == -1)
                        lineEnd = text.Length;
                    if (lineEnd < bodyStart || bodyStart == -1)
                        bodyStart = lineEnd;
                    if (bodyStart != -1 && bodyStart < text.Length)
                    {
                        // Finds the '}' that matches the brace at bodyStart. Each nested '{' met before
                        // the current candidate pushes the end to the next '}'. Example: for
                        // "{a{b}c}" the first guess is the inner '}' at 4, the '{' at 2 moves it
                        // to 6, and actions becomes "a{b}c".
                        int nestedBrace = text.IndexOf("{", bodyStart + 1);
                        int bodyEnd = text.IndexOf("}", bodyStart + 1);
                        while (nestedBrace != -1 && nestedBrace < bodyEnd)
                        {
                            bodyEnd = text.IndexOf("}", bodyEnd + 1);
                            nestedBrace = text.IndexOf("{", nestedBrace + 1);
                        }
                        if (bodyEnd != -1)
                        {
                            actions = text.Substring(bodyStart + 1, bodyEnd - bodyStart - 1);
                            // A comment marker (resource 1008) after the body counts only if it is
                            // on the same line. Its text becomes the description, with every
                            // resource 122333 string removed.
                            int commentStart = text.IndexOf(StringResources.Get(1008), bodyEnd);
                            if (commentStart != -1)
                            {
                                int descriptionEnd = text.IndexOf(Environment.NewLine, bodyEnd);
                                if (descriptionEnd == -1)
                                    descriptionEnd = text.Length;
                                if (commentStart < descriptionEnd)
                                {
                                    descriptions = text.Substring(commentStart + 1, descriptionEnd - commentStart - 1).Replace(StringResources.Get(122333), "");
                                    actions = text.Substring(bodyStart + 1, bodyEnd - bodyStart - 1);
                                }
                            }
                        }
                    }
                    if (bodyStart == -1)
                        return ar;
                    
                    // Without a braced name, the name is everything between the keyword and the
                    // body's brace or the line end, which can include an argument count in square
                    // brackets.
                    string command = text.Substring(ind + newCommand.Length, bodyStart - ind - newCommand.Length);
                    int v1 = command.IndexOf('[');
                    int v2 = command.IndexOf(']');
                    // An argument count such as "[2]" makes the entry a typed template. Spaces are
                    // removed, the count n is parsed, and actions becomes the name plus n groups
                    // of "1§#i" followed by resource 158459, for i from 0 to n-1. The old body
                    // moves into the description, followed by resource 132 and the comment when
                    // there was one. A count that does not parse only cuts the name at '['.
                    if (v1 != -1 && v2 != -1 && v2 > v1)
                    {
                        command = command.Replace(" ", "");
                        try
                        {
                            int toDeleteItems = Convert.ToInt32(command.Substring(v1 + 1, v2 - v1 - 1));
                            command = command.Substring(0, v1);
                            if (command.Length > 0)
                            {
                                // A trailing '}' left over from the name is dropped.
                                if (command[command.Length - 1] == '}')
                                    command = command.Substring(0, command.Length - 1);
                            }
                            string toAdd = "";
                            for (int i = 0; i < toDeleteItems; i++)
                            {
                                toAdd = toAdd + "1§#" + i + StringResources.Get(158459);
                            }
                            string tmp = actions;
                            string oldDescriptions = descriptions;
                            actions = command + toAdd;
                            descriptions = tmp;
                            if (oldDescriptions != StringResources.Get(158421))
                                descriptions += StringResources.Get(132) + oldDescriptions;
                        }
                        catch
                        {
                            command = command.Substring(0, v1);
                        }
                    }
                    string full = command + StringResources.Get(123160) + actions + StringResources.Get(123160) + descriptions;
                    string toParse = command;

                    // For braced-name keywords, the raw text between the keyword and ind2 replaces
                    // both the entry's name and the string that the duplicate tests compare.
                    if (ind2 >= 0)
                    {
                        string optparam = text.Substring(ind + newCommand.Length, ind2 - ind - newCommand.Length);
                        full = optparam + StringResources.Get(123160) + actions + StringResources.Get(123160) + descriptions;
                        toParse = optparam;
                    }

                    if (full != null)
                    {
                        // An existing entry matches when it equals the name, or when it contains
                        // the name, the resource 158464 string and the name again, in that order.
                        if (type == 1 && !addReNew)
                        {
                            for (int i = 0; i < ar.Length; i++)
                            {
                                if (ar[i].IndexOf(toParse + StringResources.Get(158464) + toParse) != -1 ||
                                    ar[i] == toParse)
                                {
                                    ar[i] = full;
                                    break;
                                }
                            }
                        }
                        else if (type == 2)
                        {
                            bool exists = false;
                            for (int i = 0; i < ar.Length; i++)
                            {
                                if (ar[i].IndexOf(toParse + StringResources.Get(158464) + toParse) != -1 ||
                                    ar[i] == toParse)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (exists == false)
                            {
                                string[] newar = new string[ar.Length + 1];
                                ar.CopyTo(newar, 0);
                                newar.SetValue(full, ar.Length);
                                ar = newar;
                            }
                        }
                        else
                        {
                            string[] newar = new string[ar.Length + 1];
                            ar.CopyTo(newar, 0);
                            newar.SetValue(full, ar.Length);
                            ar = newar;
                        }
                    }                    
                }
                ind = text.IndexOf(newCommand, ind + 1);
            }
            // Entries are ordered by their text before the first '§', or by the whole string when
            // there is none. Every exit except the early one at bodyStart == -1 sorts.
            Array.Sort(ar, delegate(string left, string right)
            {
                int length;
                if (left.IndexOf('§') == -1)
                {
                    length = left.Length;
                }
                else
                {
                    length = left.IndexOf('§');
                }
                return
                    string.Compare(left.Substring(0, length),
                                    right.Substring(0,
                                                    right.IndexOf('§') != -1
                                                        ? right.IndexOf('§')
                                                        : right.Length));
            });
            return ar;
        }

        /// <summary>
        /// Runs the same scan for environment-defining keywords. The name runs from the keyword to
        /// the next '}', and the body must open with a '{' within three characters starting at that
        /// '}', so both "name}{" and "name} {" qualify. Only the keyword from resource 13854
        /// overwrites matching entries, and without addReNew it then adds nothing new. Every other
        /// keyword appends, even when the name already exists.
        /// </summary>
        public static string[] AddEnvironments(string newCommand, string[] ar, string text, bool addReNew = false)
        {
            bool newCom = false;
            if (newCommand == StringResources.Get(13854))
            {
                newCom = true;
            }
            int ind = text.IndexOf(newCommand);
            while (ind != -1)
            {
                if (Navigator.IsComment(ind, text))
                {
                    ind = text.IndexOf(newCommand, ind + 1);
                    continue;
                }

                int ind2 = text.IndexOf("}", ind + newCommand.Length);
                // An occurrence whose name is never closed by '}' is skipped.
                if (ind2 == -1)
                {
                    ind = text.IndexOf(newCommand, ind + 1);
                    continue;
                }
                string actions = StringResources.Get(158386);
                string descriptions = StringResources.Get(158421);
                int opt1 = -1;
                for (int i = ind2; i < ind2 + 3; i++)
                {
                    try
                    {
                        if (text[i] == '{')
                            opt1 = i;
                    }
                    catch
                    {
                        break;
                    }
                }
                if (opt1 != -1)
                {
                    int nestedBrace = text.IndexOf("{", opt1 + 1);
                    int bodyEnd = text.IndexOf("}", opt1 + 1);
                    while (nestedBrace != -1 && nestedBrace < bodyEnd)
                    {
                        bodyEnd = text.IndexOf("}", bodyEnd + 1);
                        nestedBrace = text.IndexOf("{", nestedBrace + 1);
                    }
                    if (bodyEnd != -1)
                    {
                        actions = text.Substring(opt1 + 1, bodyEnd - opt1 - 1);
                        int commentStart = text.IndexOf(StringResources.Get(1008), bodyEnd);
                        if (commentStart != -1)
                        {
                            // Here the description runs to the next "\n", and unlike in AddCommand
                            // the resource 122333 string is not removed.
                            int descriptionEnd = text.IndexOf("\n", bodyEnd);
                            if (descriptionEnd == -1)
                                descriptionEnd = text.Length;
                            if (commentStart < descriptionEnd)
                            {
                                descriptions = text.Substring(commentStart + 1, descriptionEnd - commentStart - 1);
                                actions = text.Substring(opt1 + 1, bodyEnd - opt1 - 1);
                            }
                        }
                    }
                }
                string beginning = text.Substring(ind + newCommand.Length, ind2 - ind - newCommand.Length);

                string full = beginning + StringResources.Get(123160) + actions + StringResources.Get(123160) + descriptions;
                string toParse = text.Substring(ind + newCommand.Length, ind2 - ind - newCommand.Length);
                
                if (full != null)
                {
                    if (newCom && !addReNew)
                    {
                        for (int i = 0; i < ar.Length; i++)
                        {
                            if (ar[i].IndexOf(toParse + StringResources.Get(158469) + toParse + "}") != -1 ||
                                ar[i] == toParse)
                            {
                                ar[i] = full;
                                break;
                            }
                        }
                    }
                    else
                    {
                        string[] newar = new string[ar.Length + 1];
                        ar.CopyTo(newar, 0);
                        newar.SetValue(full, ar.Length);
                        ar = newar;
                    }
                }
                ind = text.IndexOf(newCommand, ind + 1);
            }
            Array.Sort(ar, delegate(string left, string right)
            {
                int length;
                if (left.IndexOf('§') == -1)
                {
                    length = left.Length;
                }
                else
                {
                    length = left.IndexOf('§');
                }
                return
                    string.Compare(left.Substring(0, length),
                                    right.Substring(0,
                                                    right.IndexOf('§') != -1
                                                        ? right.IndexOf('§')
                                                        : right.Length));
            });
            return ar;
        }

        /// <summary>
        /// Appends each line of the COMMANDS file in the main window's application data folder as
        /// one more entry. A missing file returns the input unchanged, and a read error keeps the
        /// lines read so far. The caller's array is never modified, because each line produces a
        /// new copy.
        /// </summary>
        private string[] AddUserCommands(string[] commands)
        {
            if (File.Exists(mainForm.ApplicationDataPath + "\\COMMANDS"))
            {
                try
                {
                    StreamReader recthereStreamReader = new StreamReader(mainForm.ApplicationDataPath + "\\COMMANDS");
                    string text;
                    while ((text = recthereStreamReader.ReadLine()) != null)
                    {
                        string[] array = new string[commands.Length + 1];
                        commands.CopyTo(array, 0);
                        array.SetValue(text, commands.Length);
                        commands = array;
                    }
                    recthereStreamReader.Close();
                }
                catch (Exception)
                {
                }
            }
            return commands;
        }

        /// <summary>
        /// Two passes over the text must agree. The first counts non-comment labels with a
        /// non-empty name; the second fills an array of exactly that size. Both stop at the first
        /// label without a closing '}'. Each entry is "name|line|source", with the line taken from
        /// an anchor in the editor's document. The name starts directly after LabelCommand, so
        /// "\label{fig1}" yields "{fig1". Null is returned when editor is null or no label was
        /// found.
        /// </summary>
        private string[] CollectLabels(PridelixTextEditor editor, string source)
        {
            if (editor == null)
                return null;
            string[] tmpEntries;
            int subEntries = 0;
            int ind = editor.Text.IndexOf(LabelCommand);
            while (ind != -1)
            {
                if (Navigator.IsComment(ind, editor.Text))
                {
                    ind = editor.Text.IndexOf(LabelCommand, ind + 1);
                    continue;
                }
                int ind1 = editor.Text.IndexOf(LabelCommand, ind) + LabelCommand.Length;
                int ind2 = editor.Text.IndexOf("}", ind1);
                if (ind2 == -1)
                    break;
                if (editor.Text.Substring(ind1, ind2 - ind1) != "")
                    subEntries++;
                try
                {
                    ind = editor.Text.IndexOf(LabelCommand, ind + 1);
                }
                catch
                {
                    break;
                }
            }
            tmpEntries = new string[subEntries];
            int AVPos = 0;
            ind = editor.Text.IndexOf(LabelCommand);
            while (ind != -1)
            {
                if (Navigator.IsComment(ind, editor.Text))
                {
                    ind = editor.Text.IndexOf(LabelCommand, ind + 1);
                    continue;
                }
                int ind3 = editor.Text.IndexOf(LabelCommand, ind) + LabelCommand.Length;
                int ind4 = editor.Text.IndexOf("}", ind3);
                if (ind4 == -1)
                {
                    break;
                }
                string labelName = editor.Text.Substring(ind3, ind4 - ind3);
                try
                {
                    ind = editor.Text.IndexOf(LabelCommand, ind + 1);
                }
                catch
                {
                    break;
                }
                if (labelName != "")
                {
                    TextAnchor labelTextAnchor = editor.Document.CreateAnchor(ind3);
                    tmpEntries[AVPos++] = labelName + "|" + labelTextAnchor.Line + "|" + source;
                }
            }
            if (tmpEntries.Length == 0)
                return null;
            return tmpEntries;
        }

        /// <summary>
        /// Gathers the bibliography files named under the commands from resources 156120 and
        /// 129852, plus sourceFile itself unless it has the extension from resource 7573. Every
        /// existing file is read with FileShare.ReadWrite, so files another process holds open can
        /// still be read. Each valid entry becomes a completion item with its key, content and
        /// capitalized type, except entries of the three resource types skipped below.
        /// </summary>
        private void AddBibEntries(string path, string text, string sourceFile, BitmapImage defaultImage, BitmapImage labelImage,
                                   BitmapImage infoImage, BitmapImage warningImage, IList<ICompletionData> data)
        {
            List<string> list = new List<string>();
            list.AddRange(GetBibFiles(path, text, sourceFile, defaultImage, labelImage, infoImage, warningImage, data, StringResources.Get(156120)));
            list.AddRange(GetBibFiles(path, text, sourceFile, defaultImage, labelImage, infoImage, warningImage, data, StringResources.Get(129852)));
            if (sourceFile != null && new FileInfo(sourceFile).Extension != StringResources.Get(7573))
            {
                list.Add(sourceFile);
            }
            for (int i = 0; i < list.Count; i++)
            {
                string file = list[i];
                if (File.Exists(file))
                {
                    StreamReader streamReader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    string bibText = streamReader.ReadToEnd();
                    streamReader.Close();
                    // Each loop step continues from the next '@', so a skipped or malformed entry
                    // only costs its own position.
                    for (int at = bibText.IndexOf("@"); at != -1; at = bibText.IndexOf("@", at + 1))
                    {
                        // The type is the text between '@' and '{'. The key runs from that brace
                        // to the first resource 13103 character. The content ends at the brace
                        // that closes the entry, found by stepping past one '}' for each nested
                        // '{'. Example: in "@t{k<c> f={A}}", where <c> is that character, the
                        // first '}' after the key follows "A"; the '{' before it moves the end to
                        // the final '}', giving the content " f={A}".
                        int openBrace = bibText.IndexOf("{", at);
                        if (openBrace == -1)
                            continue;
                        // An '@' that is neither at the start of the file nor directly after "\n"
                        // is ignored, so an '@' inside a field value does not start an entry.
                        if (at != 0 && bibText.Substring(at - 1, 1) != "\n")
                            continue;
                        string entryType = bibText.Substring(at + 1, openBrace - at - 1);
                        int keyEnd = bibText.IndexOf(StringResources.Get(13103), openBrace);
                        if (keyEnd == -1 || entryType.Length == 0)
                            continue;
                        string key = bibText.Substring(openBrace + 1, keyEnd - openBrace - 1);
                        int closeBrace = bibText.IndexOf("}", keyEnd + 1);
                        if (closeBrace == -1)
                            continue;
                        int nestedBrace = bibText.IndexOf("{", keyEnd + 1);
                        while (nestedBrace != -1 && nestedBrace < closeBrace)
                        {
                            closeBrace = bibText.IndexOf("}", closeBrace + 1);
                            nestedBrace = bibText.IndexOf("{", nestedBrace + 1);
                        }
                        if (closeBrace == -1)
                            continue;
                        string content = bibText.Substring(keyEnd + 1, closeBrace - keyEnd - 1);
                        BitmapImage image = defaultImage;
                        // The first letter of the type is upper-cased, and spaces and tabs are
                        // removed from the key, before the type selects the icon.
                        entryType = char.ToUpper(entryType[0]) + entryType.Substring(1);
                        key = key.Replace(" ", "").Replace("\t", "");
                        if (entryType != StringResources.Get(158486) && entryType != StringResources.Get(158499) &&
                            entryType != StringResources.Get(155257))
                        {
                            if (entryType == StringResources.Get(158516) || entryType == StringResources.Get(158525) ||
                                entryType == StringResources.Get(158540) || entryType == StringResources.Get(158553))
                            {
                                image = labelImage;
                            }
                            else if (entryType == StringResources.Get(158578) || entryType == StringResources.Get(158599) ||
                                     entryType == StringResources.Get(158626))
                            {
                                image = infoImage;
                            }
                            else if (entryType == StringResources.Get(158649) || entryType == StringResources.Get(158664) ||
                                     entryType == StringResources.Get(158685) || entryType == StringResources.Get(158698) ||
                                     entryType == StringResources.Get(158723) || entryType == StringResources.Get(158742) ||
                                     entryType == StringResources.Get(158763))
                            {
                                image = warningImage;
                            }
                            CompletionData item = new CompletionData(mainForm, key, content, entryType, image, null, false);
                            data.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each non-comment occurrence of command, reads the text between the next '{' and the
        /// following '}'. Each comma-separated name becomes path\name, with the extension from
        /// resource 7573 added when the name lacks it. Example: "{refs,more}" under directory D
        /// gives D\refs and D\more, each with that extension.
        /// </summary>
        private List<string> GetBibFiles(string path, string text, string sourceFile, BitmapImage defaultImage, BitmapImage labelImage,
                                         BitmapImage infoImage, BitmapImage warningImage, IList<ICompletionData> data, string command)
        {
            List<string> list = new List<string>();
            int num = text.IndexOf(command);
            while (num != -1)
            {
                if (Navigator.IsComment(num, text))
                {
                    num = text.IndexOf(command, num + 1);
                    continue;
                }
                // From here num points at the brace, so the next keyword search starts just past
                // it. When no brace follows, the names found so far are returned.
                num = text.IndexOf("{", num);
                if (num == -1)
                {
                    return list;
                }
                int num2 = text.IndexOf("}", num);
                if (num2 != -1)
                {
                    string files = text.Substring(num + 1, num2 - num - 1);
                    string[] array = null;
                    if (files.IndexOf(StringResources.Get(13103)) != -1)
                    {
                        array = files.Split(',');
                    }
                    else
                    {
                        array = new string[1];
                        array[0] = files;
                    }
                    for (int i = 0; i < array.Length; i++)
                    {
                        list.Add(path + "\\" + array[i] +
                                  (new FileInfo(array[i]).Extension == StringResources.Get(7573) ? "" : StringResources.Get(7573)));
                    }
                }
                num = text.IndexOf(command, num + 1);
            }
            return list;
        }

        /// <summary>
        /// Returns null until a parse has run to completion, that is, before refreshCommands is
        /// first called and while its thread is still alive. After that it hands out the live list.
        /// </summary>
        public List<string> CustomCommands
        {
            get
            {
                if ((this.commandThread == null) || (this.commandThread.IsAlive))
                {
                    return null;
                }
                return this.customCommands;
            }
        }

        public List<string> CustomEnvironments
        {
            get
            {
                if ((this.commandThread == null) || (this.commandThread.IsAlive))
                {
                    return null;
                }
                return this.customEnvironments;
            }
        }

        /// <summary>
        /// Starts a new parse thread on every call without waiting for an earlier one; the
        /// properties above check only the newest thread.
        /// </summary>
        public void refreshCommands()
        {
            commandThread = new Thread(ReadCustomCommands);
            commandThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. The lists to refill are reset first: the active project's
        /// when this file belongs to it, otherwise this document's own. Parsing happens only when
        /// the project has an existing master file. This file is added to the file tree, and every
        /// existing file is read with the main window's encoding.
        /// </summary>
        void ReadCustomCommands()
        {
            bool proj = false;
            PridelixProject proj3 = mainForm.ActiveProject;
            if (proj3 == null || !proj3.HasFileInProject(fileName))
            {
                proj3 = new PridelixProject(fileName, mainForm.fileEncoding);
                customCommands = new List<string>();
                customEnvironments = new List<string>();
            }
            else
            {
                proj = true;
                mainForm.ActiveProject.CustomCommands = new List<string>();
                mainForm.ActiveProject.CustomEnvironments = new List<string>();
            }
            if (proj3.MasterFile != null && File.Exists(proj3.MasterFile.Filename))
            {
                proj3.CreateFileTree();
                proj3.Files.Add(fileName);
                foreach (string str in proj3.Files)
                {
                    if (File.Exists(str))
                    {
                        StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                        string text = reader.ReadToEnd();
                        reader.Close();
                        // Keyword order matters, because each call builds on the previous array.
                        // The first call starts from an empty array, the two type 1 keywords with
                        // addReNew append, the two type 2 keywords add only new names, and the
                        // remaining keyword always appends. Every file's results are added to the
                        // shared list, so a command defined in several files appears several
                        // times.
                        string[] ar = AddCommand(StringResources.Get(158776), new string[0], text);

                        ar = AddCommand(StringResources.Get(158258), ar, text, true);
                        ar = AddCommand(StringResources.Get(158318), ar, text);
                        ar = AddCommand(StringResources.Get(158803), ar, text);
                        ar = AddCommand(StringResources.Get(158289), ar, text, true);
                        ar = AddCommand(StringResources.Get(158353), ar, text);

                        // Among the environment keywords, only the one from resource 13854 can
                        // replace entries already found by the first keyword; the others append.
                        string[] ar2 = AddEnvironments(StringResources.Get(13821), new string[0], text);
                        ar2 = AddEnvironments(StringResources.Get(13854), ar2, text);
                        ar2 = AddEnvironments(StringResources.Get(13891), ar2, text);
                        ar2 = AddEnvironments(StringResources.Get(158828), ar2, text);

                        if (proj == true)
                        {
                            mainForm.ActiveProject.CustomCommands.AddRange(ar);
                            mainForm.ActiveProject.CustomEnvironments.AddRange(ar2);
                        }
                        else
                        {
                            customCommands.AddRange(ar);
                            customEnvironments.AddRange(ar2);
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region --- Jump-to etc. ---

        // Springe zum Ziel
        private void RequestNavigateHandler(object sender, RequestNavigateEventArgs e)
        {
            // keine gültiger Link → zurück
            if (e.Target == null || e.Target.IndexOf("|") == -1)
                return;

            // extrahiere Zieldatei und -zeilennummer
            string[] link = e.Target.Split('|');
            // The link text has the form "kind|name|file|line". The file and line are stored as
            // the return position before any search, so even a failed jump updates it.
            mainForm.lastJumpPosition = new JumpPosition(link[2], Convert.ToInt32(link[3]));

            // For label links, the current text is searched first for LabelCommand, the name and
            // '}', and the name after LabelCommand is selected. Otherwise the project's files are
            // read from disk; the first file that contains the label is opened, and delayedSelect
            // selects the name once it is shown. Without a master file, the method returns
            // silently before e.Handled is set.
            if (link[0] == StringResources.Get(154435))
            {
                bool found = false;

                // setze Zeiger auf Zeichennummer, ab der gesucht wird
                int tmp = Editor.Text.IndexOf(LabelCommand + link[1] + "}");
                if (tmp != -1)
                {
                    Editor.Select(tmp + LabelCommand.Length, link[1].Length);
                    Editor.ScrollTo(Editor.Document.CreateAnchor(tmp).Line, 0);
                    found = true;
                }
                else
                {
                    PridelixProject proj = mainForm.ActiveProject;
                    if (proj == null || !proj.HasFileInProject(fileName))
                    {
                        proj = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
                    }
                    if (proj.MasterFile == null || !File.Exists(proj.MasterFile.Filename))
                        return;
                    proj.CreateFileTree();
                    foreach (string str in proj.Files)
                    {
                        if (File.Exists(str))
                        {
                            // hole Referenzen der Quelldatei
                            StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                            string text = reader.ReadToEnd();
                            reader.Close();
                            tmp = text.IndexOf(LabelCommand + link[1] + "}");
                            if (tmp != -1)
                            {
                                mainForm.openFiles(str, 0);
                                tmpStart = tmp + LabelCommand.Length;
                                tmpLen = link[1].Length;
                                new Thread(delayedSelect).Start();
                                found = true;
                                break;
                            }
                        }
                    }
                }

                // When nothing matched, link mode is turned off, a message names the missing
                // target, and the main window reactivates an editor from a worker thread.
                if (found == false)
                {
                    goToElementGenerator.IsEnabled = false;
                    new Thread(RedrawDelayed).Start();
                    System.Windows.Forms.MessageBox.Show(
                                                StringResources.Get(158855) + link[1] +
                                                StringResources.Get(158928),
                                                StringResources.Get(158961),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                    new Thread(mainForm.activateEditor).Start();
                }
            }
            else if (link[0] == StringResources.Get(154153))
            {
                PridelixProject proj = mainForm.ActiveProject;
                if (proj == null || !proj.HasFileInProject(fileName))
                {
                    proj = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
                }
                if (proj.MasterFile == null || !File.Exists(proj.MasterFile.Filename))
                    return;
                proj.CreateFileTree();
                proj.Files.Add(Editor.pridelixDocument.fileName);
                bool found = false;
                foreach (string str in proj.Files)
                {
                    if (File.Exists(str))
                    {
                        // hole Referenzen der Quelldatei
                        StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                        string text = reader.ReadToEnd();
                        reader.Close();
                        int tmp = text.IndexOf("{" + link[1]);
                        if (tmp != -1)
                        {
                            mainForm.openFiles(str, 0);
                            tmpStart = tmp + 1;
                            tmpLen = link[1].Length;
                            new Thread(delayedSelect).Start();
                            found = true;
                            break;
                        }
                    }
                }
                if (found == false)
                {
                    goToElementGenerator.IsEnabled = false;
                    new Thread(RedrawDelayed).Start();
                    System.Windows.Forms.MessageBox.Show(
                                                StringResources.Get(158980) + link[1] +
                                                StringResources.Get(158928),
                                                StringResources.Get(158961),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                    new Thread(mainForm.activateEditor).Start();
                }
            }
            else if (link[0] == StringResources.Get(154599))
            {
                bool found = false;
                // setze Zeiger auf Zeichennummer, ab der gesucht wird
                int tmp = Editor.Text.IndexOf(StringResources.Get(159053) + link[1]);
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(159076) + link[1] + "}");
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(159101) + link[1]);
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(159128) + link[1] + "}");
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(159157) + link[1]);
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(159188) + link[1] + "}");
                }
                if (tmp != -1)
                {
                    Editor.Select(Editor.Text.IndexOf(link[1], tmp), link[1].Length);
                    Editor.ScrollTo(Editor.Document.CreateAnchor(tmp).Line, 0);
                    found = true;
                }
                else
                {
                    PridelixProject proj = mainForm.ActiveProject;
                    if (proj == null || !proj.HasFileInProject(fileName))
                    {
                        proj = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
                    }
                    if (proj.MasterFile == null || !File.Exists(proj.MasterFile.Filename))
                        return;
                    proj.CreateFileTree();
                    foreach (string str in proj.Files)
                    {
                        if (File.Exists(str))
                        {
                            StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                            string text = reader.ReadToEnd();
                            reader.Close();
                            tmp = text.IndexOf(StringResources.Get(159053) + link[1]);
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(159076) + link[1] + "}");
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(159101) + link[1]);
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(159128) + link[1] + "}");
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(159157) + link[1]);
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(159188) + link[1] + "}");
                            }
                            if (tmp != -1)
                            {
                                mainForm.openFiles(str, 0);
                                tmpStart = text.IndexOf(link[1], tmp);
                                tmpLen = link[1].Length;
                                new Thread(delayedSelect).Start();
                                found = true;
                                break;
                            }
                        }
                    }
                }
                if (found == false)
                {
                    goToElementGenerator.IsEnabled = false;
                    new Thread(RedrawDelayed).Start();
                    System.Windows.Forms.MessageBox.Show(
                                                StringResources.Get(159221) + link[1] +
                                                StringResources.Get(158928),
                                                StringResources.Get(158961),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                    new Thread(mainForm.activateEditor).Start();
                }
            }
            else if (link[0] == StringResources.Get(154252))
            {
                bool found = false;
                int tmp = Editor.Text.IndexOf(StringResources.Get(13821) + link[1] + "}");
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(13854) + link[1] + "}");
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(13891) + link[1] + "}");
                }
                if (tmp == -1)
                {
                    tmp = Editor.Text.IndexOf(StringResources.Get(158828) + link[1] + "}");
                }
                if (tmp != -1)
                {
                    Editor.Select(Editor.Text.IndexOf(link[1], tmp), link[1].Length);
                    Editor.ScrollTo(Editor.Document.CreateAnchor(tmp).Line, 0);
                    found = true;
                }
                else
                {
                    PridelixProject proj = mainForm.ActiveProject;
                    if (proj == null || !proj.HasFileInProject(fileName))
                    {
                        proj = new PridelixProject(Editor.pridelixDocument.fileName, mainForm.fileEncoding);
                    }
                    if (proj.MasterFile == null || !File.Exists(proj.MasterFile.Filename))
                        return;
                    proj.CreateFileTree();
                    foreach (string str in proj.Files)
                    {
                        if (File.Exists(str))
                        {
                            StreamReader reader = new StreamReader(str, mainForm.fileEncoding);
                            string text = reader.ReadToEnd();
                            reader.Close();
                            tmp = text.IndexOf(StringResources.Get(13821) + link[1] + "}");
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(13854) + link[1] + "}");
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(13891) + link[1] + "}");
                            }
                            if (tmp == -1)
                            {
                                tmp = text.IndexOf(StringResources.Get(158828) + link[1] + "}");
                            }
                            if (tmp != -1)
                            {
                                mainForm.openFiles(str, 0);
                                tmpStart = text.IndexOf(link[1], tmp);
                                tmpLen = link[1].Length;
                                new Thread(delayedSelect).Start();
                                found = true;
                                break;
                            }
                        }
                    }
                }
                if (found == false)
                {
                    goToElementGenerator.IsEnabled = false;
                    new Thread(RedrawDelayed).Start();
                    System.Windows.Forms.MessageBox.Show(
                                                StringResources.Get(159221) + link[1] +
                                                StringResources.Get(158928),
                                                StringResources.Get(158961),
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Asterisk);
                    new Thread(mainForm.activateEditor).Start();
                }
            }
            else if (fileName != null)
            {
                if (link[0] == StringResources.Get(154674) || link[0] == StringResources.Get(154659) ||
                    link[0] == StringResources.Get(154685) || link[0] == StringResources.Get(154710))
                {
                    // ist nur ein relativer Pfad angegeben → erweitere Pfadadresse
                    string filename = Path.GetDirectoryName(fileName) + "\\" +
                                      link[1].Replace(StringResources.Get(1), "\\").Replace(StringResources.Get(120190), "")
                                          .Replace(StringResources.Get(7573), "") + StringResources.Get(1144);
                    if (link[0] == StringResources.Get(154685) || link[0] == StringResources.Get(154710))
                        filename += StringResources.Get(159278);
                    else
                        filename += StringResources.Get(159285);

                    mainForm.openFiles(filename, 0);
                    goToElementGenerator.IsEnabled = false;
                    new Thread(RedrawDelayed).Start();
                }
            }
            // Package links are not part of the chain above, so they are checked after it. The
            // name plus the extension from resource 14478 is first searched below
            // mainForm.miktexfolder, then next to the project's master file or the active
            // document.
            if (link[0] == "usepackage")
            {
                if (Directory.Exists(mainForm.miktexfolder))
                {
                    foundFilePath = null;
                    FindFile(mainForm.miktexfolder, link[1] + StringResources.Get(14478));
                    if (foundFilePath != null)
                    {
                        if (File.Exists(foundFilePath))
                        {
                            mainForm.openFiles(foundFilePath, 0);
                            goToElementGenerator.IsEnabled = false;
                            new Thread(RedrawDelayed).Start();
                            e.Handled = true;
                            return;
                        }
                    }
                }
                if (fileName != null)
                {
                    string path = Path.GetDirectoryName(mainForm.ActiveEditorForm.fileName);
                    if (mainForm.ActiveProject != null && mainForm.ActiveProject.UseMasterFile)
                    {
                        path = Path.GetDirectoryName(mainForm.ActiveProject.MasterFile.Filename);
                    }
                    string text = path + "\\" + link[1].Replace(StringResources.Get(1), "\\") + StringResources.Get(14478);
                    if (File.Exists(text))
                    {
                        mainForm.openFiles(text, 0);
                        goToElementGenerator.IsEnabled = false;
                        new Thread(RedrawDelayed).Start();
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Runs on a worker thread. It polls mainForm.fileNotOpenedYet every 100 ms and then
        /// applies tmpStart and tmpLen on the UI thread. If another navigation changes those fields
        /// before the wait ends, the newer values are used.
        /// </summary>
        public void delayedSelect()
        {
            while (mainForm.fileNotOpenedYet)
            {
                Thread.Sleep(100);
            }
            object result = Dispatcher.Invoke(new MethodInvoker(SelectPendingRange));
        }

        /// <summary>
        /// Skips the selection when the range would end past the text of the editor that is active
        /// at this moment.
        /// </summary>
        void SelectPendingRange()
        {
            if (tmpStart + tmpLen > mainForm.ActiveEditor.Text.Length)
                return;
            mainForm.ActiveEditor.Select(tmpStart, tmpLen);
            mainForm.ActiveEditor.ScrollTo(mainForm.ActiveEditor.Document.CreateAnchor(tmpStart).Line, 0);
        }

        /// <summary>
        /// A depth-first search that looks only inside subdirectories, never at files directly in
        /// the starting directory. Each match overwrites foundFilePath, so the last match in
        /// traversal order wins. An exception while listing stops only the remaining subdirectories
        /// of that level.
        /// </summary>
        private void FindFile(string directory, string pattern)
        {
            try
            {
                foreach (string subDirectory in Directory.GetDirectories(directory))
                {
                    foreach (string file in Directory.GetFiles(subDirectory, pattern))
                    {
                        foundFilePath = file;
                    }
                    FindFile(subDirectory, pattern);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when any running process name contains name as a case-sensitive substring.
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.Contains(name))
                {
                    return true;
                }
            }

            return false;
        }

        public void jumpToSumatra()
        {
            jumpToSumatra(true);
        }

        /// <summary>
        /// Derives the output files by cutting the last three characters from fileName and
        /// appending resource extensions, so a name such as "x.abc" gives the base "x.". When the
        /// active project uses a master file that exists and contains this file, the master file's
        /// base is used instead. The PDF must exist. The viewer is then asked over DDE to show the
        /// caret's position, and is started first when no such process is running.
        /// </summary>
        public void jumpToSumatra(bool showError)
        {
            if (fileName == null)
                return;

            string PDFOutput = fileName;
            string PDFFileName = fileName.Substring(0, fileName.Length - 3) + StringResources.Get(11751);
            string AUXFileName = fileName.Substring(0, fileName.Length - 3) + StringResources.Get(11822);
            string SYNCTEXFileName = fileName.Substring(0, fileName.Length - 3) + StringResources.Get(159292);
            string BlgFile = fileName.Substring(0, fileName.Length - 3) + StringResources.Get(11807);
            if (mainForm.ActiveProject != null && mainForm.ActiveProject.UseMasterFile)
            {
                if (File.Exists(mainForm.ActiveProject.MasterFile.Filename))
                {
                    if (mainForm.ActiveProject.HasFileInProject(fileName))
                    {
                        string masterBase = mainForm.ActiveProject.MasterFile.Filename.Substring(0,
                                                mainForm.ActiveProject.MasterFile.Filename.Length - 3);
                        PDFFileName = masterBase + StringResources.Get(11751);
                        BlgFile = masterBase + StringResources.Get(11807);
                        SYNCTEXFileName = masterBase + StringResources.Get(159292);
                        AUXFileName = masterBase + StringResources.Get(11822);
                    }
                }
            }

            if (!File.Exists(PDFFileName))
            {
                if (showError == true)
                {
                    System.Windows.Forms.MessageBox.Show(
                        StringResources.Get(3891) + PDFFileName + StringResources.Get(7980),
                        StringResources.Get(3988), MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
                return;
            }
            try
            {
                // The first line of the file with the resource 11807 extension is replaced by
                // PDFOutput without its last four characters; everything from the first '\n' on is
                // kept.
                if (File.Exists(BlgFile))
                {
                    StreamReader sr = new StreamReader(BlgFile, Encoding.Default);
                    string line = sr.ReadToEnd();
                    int markEndIndex = line.IndexOf("\n");
                    line = PDFOutput.Substring(0, PDFOutput.Length - 4) + line.Substring(markEndIndex);
                    sr.Close();
                    StreamWriter sw = new StreamWriter(BlgFile);
                    sw.Write(line);
                    sw.Close();
                }
                // No jump is attempted when neither the file with the resource 11822 extension nor
                // the one with the resource 159292 extension exists.
                if (!File.Exists(AUXFileName) && !File.Exists(SYNCTEXFileName))
                {
                    if (showError == true)
                    {
                        System.Windows.Forms.MessageBox.Show(StringResources.Get(159313),
                                                                                 StringResources.Get(3988),
                                                                                 MessageBoxButtons.OK,
                                                                                 MessageBoxIcon.Hand);
                    }
                    return;
                }

                // The anchor supplies the caret's line and column, which are combined with both
                // file names into the DDE command.
                TextAnchor anchor = Editor.Document.CreateAnchor(Editor.CaretOffset);
                string topic = StringResources.Get(159360) + PDFFileName + StringResources.Get(159393) + PDFOutput +
                               StringResources.Get(159400) + anchor.Line.ToString() + StringResources.Get(13103) +
                               anchor.Column.ToString() + StringResources.Get(159405);

                // The DDE Execute waits up to 1000 ms. Any failure here or above is swallowed by
                // the outer catch.
                if (IsProcessOpen("SumatraPDF"))
                {
                    DdeClient client = new DdeClient(SerName, TopicName);
                    client.Connect();
                    client.Execute(topic, 1000);
                }
                else
                {
                    // When no viewer is running, its program is started from mainForm.sumatraDir
                    // with the PDF as argument. After 500 ms the whole method runs again with
                    // errors shown, and it takes the DDE branch once the process appears in the
                    // list. Without the program, the PDF is passed to
                    // mainForm.openFileWithSumatra.
                    string sumatraExe = mainForm.sumatraDir + "\\SumatraPDF.exe";
                    if (!File.Exists(sumatraExe))
                    {
                        sumatraExe = mainForm.sumatraDir + StringResources.Get(159449);
                    }
                    if (File.Exists(sumatraExe))
                    {
                        new Process
                                {
                                    StartInfo =
                                        {
                                            WorkingDirectory = mainForm.sumatraDir,
                                            FileName = sumatraExe,
                                            Arguments = StringResources.Get(3891) + PDFFileName + StringResources.Get(3891)
                                        }
                                }.Start();
                        Thread.Sleep(500);
                        jumpToSumatra();
                    }
                    else
                    {
                        mainForm.openFileWithSumatra(PDFFileName);
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region --- Vermischtes / Events ---

        #region - Überprüfung auf Reload -

        /// <summary>
        /// Shows a reload prompt that HandleFileChanged deferred, once this tab becomes the active
        /// document.
        /// </summary>
        private void Document_IsActiveDocumentChanged(object sender, EventArgs e)
        {
            if (IsActiveDocument && reloadPending)
            {
                AskReload();
                reloadPending = false;
            }
        }

        #endregion

        #region --- Editor - Events ---

        #region - SizeChanged -

        /// <summary>
        /// While the text view is wider than its MaxWidth, MinWidth is pinned to MaxWidth;
        /// otherwise the minimum is released.
        /// </summary>
        private void Editor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Editor.TextArea.TextView.ActualWidth > Editor.TextArea.TextView.MaxWidth)
            {
                Editor.TextArea.TextView.MinWidth = Editor.TextArea.TextView.MaxWidth;
            }
            else
            {
                Editor.TextArea.TextView.MinWidth = 0;
            }
        }

        #endregion

        #region - TextChanged -

        /// <summary>
        /// After an undo or redo issued through the main window, the changed text is selected and
        /// scrolled into view. The flag is then cleared so later edits are not treated the same
        /// way.
        /// </summary>
        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (mainForm.lastChangeWasMadeByUnOrReDo)
            {
                Editor.Select(e.Offset, e.InsertedText.Length);
                Editor.ScrollTo(Editor.Document.CreateAnchor(e.Offset).Line, 0);
                mainForm.lastChangeWasMadeByUnOrReDo = false;
            }
        }

        #endregion

        #region - FileSystemWatcher -

        /// <summary>
        /// Watches the whole directory of fileName and filters by full path in the handlers. Any
        /// earlier watcher is disposed first. A file that does not exist, or a bare name without a
        /// directory, gets no watcher.
        /// </summary>
        public void addWatcher()
        {
            if (File.Exists(fileName) && Path.GetDirectoryName(fileName) != "")
            {
                if (watcher != null)
                    watcher.Dispose();
                watcher = new FileSystemWatcher();
                watcher.Path = Path.GetDirectoryName(fileName);

                // Watch for changes in LastAccess and LastWrite times, and 
                // the renaming of files or directories. 
                watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName
                                       | NotifyFilters.LastAccess;
                watcher.Filter = "*.*";

                // Add event handlers.
                watcher.Changed += OnChanged;
                watcher.Created += OnChanged;
                watcher.Deleted += OnDeleted;
                watcher.Renamed += OnRenamed;

                // Begin watching.
                watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Watcher events arrive on a thread-pool thread. Invoke moves the handling to the UI
        /// thread and blocks the watcher thread until the prompt is answered. Created events also
        /// use this handler.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            if (watcher == null)
                return;
            if (e.FullPath != fileName)
                return;
            object result = Dispatcher.Invoke(new MethodInvoker(HandleFileChanged));
        }

        /// <summary>
        /// The active tab asks right away. A background tab turns the watcher off and marks the
        /// reload as pending, so further writes do not queue more prompts before the tab is
        /// activated.
        /// </summary>
        private void HandleFileChanged()
        {
            if (IsActiveDocument)
            {
                AskReload();
                reloadPending = false;
            }
            else
            {
                watcher.EnableRaisingEvents = false;
                reloadPending = true;
            }
        }

        /// <summary>
        /// Watcher events stay off while the dialog is open, so further writes cannot stack up
        /// prompts. On Yes the text is reloaded with the main window's encoding, and saved is set
        /// after the Text assignment, overriding the false that TextChanged sets. The finally block
        /// turns events back on only if the watched directory still exists.
        /// </summary>
        private void AskReload()
        {
            try
            {
                watcher.EnableRaisingEvents = false;
                if (
                    System.Windows.Forms.MessageBox.Show(StringResources.Get(159495) + fileName + StringResources.Get(159516),
                                                          StringResources.Get(159619),
                                                          MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) ==
                    DialogResult.Yes)
                {
                    StreamReader sr = new StreamReader(fileName, mainForm.fileEncoding);
                    Editor.Text = sr.ReadToEnd();
                    sr.Close();
                    mainForm.refreshFolding = true;
                    saved = true;
                }
            }
            finally
            {
                if(Directory.Exists(watcher.Path))
                {
                    watcher.EnableRaisingEvents = true;
                }
            }
        }

        /// <summary>
        /// Only a deletion of this document's own path is handled.
        /// </summary>
        private void OnDeleted(object source, FileSystemEventArgs e)
        {
            if (watcher == null)
                return;
            if (e.FullPath != fileName)
                return;
            object result = Dispatcher.Invoke(new MethodInvoker(AskCloseDeleted));
        }

        /// <summary>
        /// When this file is renamed, the document follows the new name; this runs on the watcher's
        /// thread.
        /// </summary>
        private void OnRenamed(object source, RenamedEventArgs e)
        {
            if (e.OldFullPath != fileName)
                return;
            fileName = e.FullPath;
            titleFileName = Path.GetFileName(e.FullPath);
        }

        /// <summary>
        /// Answering No closes the tab; saved is set first, so DocumentContent_Closing does not ask
        /// about saving a deleted file. Yes keeps the document open with its current text.
        /// </summary>
        private void AskCloseDeleted()
        {
            try
            {
                watcher.EnableRaisingEvents = false;
                if (
                    System.Windows.Forms.MessageBox.Show(StringResources.Get(159495) + fileName + StringResources.Get(159644),
                                                          StringResources.Get(159619), MessageBoxButtons.YesNo,
                                                          MessageBoxIcon.Asterisk) ==
                    DialogResult.No)
                {
                    saved = true;
                    this.Close();
                }
            }
            finally
            {
                if (Directory.Exists(watcher.Path))
                {
                    watcher.EnableRaisingEvents = true;
                }
            }
        }

        #endregion

        #region - GotFocus -

        private void Document_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A click into a background document's text area activates that tab before the click is
        /// processed.
        /// </summary>
        private void TextArea_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (mainForm.ActiveEditorForm != this)
                Activate();
        }

        /// <summary>
        /// Ctrl may be released while another element has focus, in which case TextArea_KeyUp never
        /// sees it, so link mode is also turned off here.
        /// </summary>
        private void Editor_LostFocus(object sender, RoutedEventArgs e)
        {
            // Link deaktivieren, falls noch aktiviert
            if (goToElementGenerator.IsEnabled == true)
            {
                goToElementGenerator.IsEnabled = false;
                new Thread(RedrawDelayed).Start();
            }
        }

        #endregion

        #region - Fokussierung nach Aktivierung -

        /// <summary>
        /// The first activation of a new document is skipped once. Later activations focus the
        /// editor through FocusEditorDelayed.
        /// </summary>
        private void Document_IsActiveContentChanged(object sender, EventArgs e)
        {
            if (IsActiveContent && !isNewDocument)
                new Thread(FocusEditorDelayed).Start();
            isNewDocument = false;
        }

        // zu Editor focussieren
        private void FocusEditor()
        {
            bool focus = Editor.Focus();
        }

        /// <summary>
        /// Waits 100 ms on a worker thread and queues the focus call, so it runs after the
        /// activation event has been handled.
        /// </summary>
        private void FocusEditorDelayed()
        {
            Thread.Sleep(100);
            DispatcherOperation result = Dispatcher.BeginInvoke(new MethodInvoker(FocusEditor));
        }

        // Timer für Updates in der Oberfläche
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            // Polls every 100 ms instead of tracking each change. The title shows the marker while
            // saved is false, copy and cut follow the selection, and undo and redo follow the
            // editor's stacks. The format item is disabled when isWinHigherEq7 is false.
            if (saved)
            {
                Title = titleFileName;
            }
            else
            {
                Title = titleFileName + AsteriskAdd;
            }
            if (Editor.SelectionLength > 0)
            {
                copyItem.IsEnabled = cutItem.IsEnabled = true;
            }
            else
            {
                copyItem.IsEnabled = cutItem.IsEnabled = false;
            }
            if (Editor.CanUndo)
            {
                undoItem.IsEnabled = true;
            }
            else
            {
                undoItem.IsEnabled = false;
            }
            if (Editor.CanRedo)
            {
                redoItem.IsEnabled = true;
            }
            else
            {
                redoItem.IsEnabled = false;
            }
            if (!mainForm.isWinHigherEq7)
            {
                formatItem.IsEnabled = false;
            }
        }

        #endregion

        #region - Focussierung im Docfenster -

        /// <summary>
        /// The tab activates itself once it has loaded.
        /// </summary>
        private void Document_Loaded(object sender, RoutedEventArgs e)
        {
            Activate();
        }

        #endregion

        #endregion

        #region --- SuchField ---

        /// <summary>
        /// These accessors expose the XAML-named controls; code in this class uses both Editor and
        /// the field textEditor for the same editor.
        /// </summary>
        public PridelixTextEditor Editor
        {
            get { return textEditor; }
        }

        public TextBox TextInputBox
        {
            get { return inputBox; }
        }

        public Button TextInputButton
        {
            get { return inputButton; }
        }

        public Rectangle Rectangle
        {
            get { return panelRectangle; }
        }

        /// <summary>
        /// Does nothing when the main window reports isWinHigherEq8. Otherwise it shows the box,
        /// the button and the background rectangle and moves focus to the box.
        /// </summary>
        public void OpenTextPanel()
        {
            if (mainForm.isWinHigherEq8)
            {
                return;
            }
            else
            {
                TextInputBox.Visibility = Visibility.Visible;
                TextInputButton.Visibility = Visibility.Visible;
                Rectangle.Visibility = Visibility.Visible;
            }
            bool focus = TextInputBox.Focus();
        }

        /// <summary>
        /// Uses the same version check; after hiding the panel, it returns focus to the editor.
        /// </summary>
        private void HideTextPanel()
        {
            if (mainForm.isWinHigherEq8)
            {
                return;
            }
            else
            {
                TextInputBox.Visibility = Visibility.Hidden;
                TextInputButton.Visibility = Visibility.Hidden;
                Rectangle.Visibility = Visibility.Hidden;
            }
            Editor.Focus();
        }

        /// <summary>
        /// Ctrl+wheel zooms the text. Delta / 100 is rounded by Convert.ToInt32, so a usual notch
        /// of 120 changes the size by 1 and -120 by -1. The size never drops below 5.
        /// </summary>
        private void TextArea_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control)
            {
                int increase = Convert.ToInt32(e.Delta/100.0);
                if (Editor.FontSize + increase > 5)
                {
                    Editor.FontSize = Editor.FontSize + increase;
                }
                else
                {
                    Editor.FontSize = 5;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter inserts the box's text at the editor's caret, clears the box and hides the panel;
        /// Escape only hides it.
        /// </summary>
        private void TextInputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                HideTextPanel();
                return;
            }
            if (e.Key == Key.Return)
            {
                Editor.Document.Insert(Editor.CaretOffset, TextInputBox.Text);
                TextInputBox.Text = "";
                e.Handled = true;
                HideTextPanel();
            }
        }

        /// <summary>
        /// The button does the same as pressing Enter in the box.
        /// </summary>
        private void TextInputButton_Click(object sender, RoutedEventArgs e)
        {
            Editor.Document.Insert(Editor.CaretOffset, TextInputBox.Text);
            TextInputBox.Text = "";
            HideTextPanel();
        }

        #endregion

        #region --- Maus-Events ---

        /// <summary>
        /// Handles right clicks only. Without unknown words, the default menu is used. Otherwise
        /// the click position is converted to text-view coordinates by subtracting the widths of
        /// all left margins, and the first unknown word whose rectangle contains the click supplies
        /// the menu. A click outside every word passes null and restores the default menu.
        /// </summary>
        private void TextArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed)
            {
                return;
            }
            if (Editor.UnknownWords == null || Editor.UnknownWords.Length == 0)
            {
                Editor.ContextMenu = defaultContextMenu;
                return;
            }

            bool isInSegment = false;
            Point positionCornerR = e.GetPosition(sender as UIElement);
            for (int i = 0; i < Editor.TextArea.LeftMargins.Count; i++)
            {
                positionCornerR.X = positionCornerR.X -
                                    Editor.TextArea.LeftMargins[i].RenderSize.Width;
            }
            string wrongWordText = null;
            TextSegment wrongWordSegment = null;
            for (int i = 0; i < Editor.UnknownWords.Length; i++)
            {
                try
                {
                    TextAnchor currentAnchor =
                        Editor.Document.CreateAnchor(
                            Editor.UnknownWords[i].StartOffset);
                    Point currentCornerP = Editor.TextArea.TextView.GetVisualPosition(
                        new TextViewPosition(new TextLocation(currentAnchor.Line,
                                                              currentAnchor.Column)),
                        VisualYPosition.LineTop);
                    // The hit test uses the visual top-left of the word's start and the size of
                    // each of its rectangles. VerticalOffset is subtracted to turn document
                    // coordinates into view coordinates. All comparisons are strict, so a click
                    // exactly on an edge misses.
                    Rect[] currentRects =
                        BackgroundGeometryBuilder.GetRectsForSegment(Editor.TextArea.TextView,
                            Editor.UnknownWords[i], false).ToArray();
                    for (int j = 0; j < currentRects.Length; j++)
                    {
                        if (positionCornerR.X < currentCornerP.X + currentRects[j].Width)
                        {
                            if (positionCornerR.X > currentCornerP.X)
                            {
                                if (positionCornerR.Y <
                                    (currentCornerP.Y - Editor.VerticalOffset + currentRects[j].Height))
                                {
                                    if (positionCornerR.Y >
                                        (currentCornerP.Y - Editor.VerticalOffset))
                                    {
                                        isInSegment = true;
                                        wrongWordText = Editor.Text.Substring(
                                            Editor.UnknownWords[i].StartOffset,
                                            Editor.UnknownWords[i].Length);
                                        wrongWordSegment = Editor.UnknownWords[i];
                                        wrongWordOffset = Editor.UnknownWords[i].StartOffset;
                                        wrongWord = wrongWordText;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (isInSegment)
                    {
                        break;
                    }
                }
                catch
                {
                }
            }
            // A trailing '.' is cut from words longer than four characters, while wrongWordOffset
            // stays at the start. Example: for "recieve." the menu shows "recieve", and a chosen
            // suggestion replaces seven characters, so the period remains.
            if (wrongWord != null)
            {
                if (wrongWord.Length > 4)
                {
                    if (wrongWord[wrongWord.Length - 1] == '.')
                    {
                        wrongWord = wrongWord.Substring(0, wrongWord.Length - 1);
                    }
                }
            }
            if (wrongWordText != null)
            {
                if (wrongWordText.Length > 4)
                {
                    if (wrongWordText[wrongWordText.Length - 1] == '.')
                    {
                        wrongWordText = wrongWordText.Substring(0, wrongWordText.Length - 1);
                    }
                }
            }
            if (!isInSegment)
                wrongWordText = null;
            ShowSpellContextMenu(wrongWordText, wrongWordSegment);
        }

        #endregion

        #region --- KontextMenü ---

        /// <summary>
        /// Rewrites the user dictionary with the word added on a new line, then reloads spelling
        /// with the dictionary this document uses.
        /// </summary>
        private void addToDict_Click(object sender, RoutedEventArgs e)
        {
            // The dictionary file lies in the user's application data folder, under the path from
            // resource 159748. The whole file is read and written back with the word after a "\n".
            // A missing or empty file gets the word on its own, so no blank first line appears.
            string target = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + StringResources.Get(159748);
            string data = "";
            if (File.Exists(target))
            {
                StreamReader streamReader = new StreamReader(target);
                data = streamReader.ReadToEnd();
                streamReader.Close();
            }
            StreamWriter streamWriter = new StreamWriter(target);
            if (data == "")
            {
                streamWriter.Write(wrongWord);
            }
            else
            {
                streamWriter.Write(data + "\n" + wrongWord);
            }
            streamWriter.Close();
            Editor.RefreshHun(Editor.Spell);
        }

        /// <summary>
        /// Opens a web search for wrongWord through the main window's OpenUrl, with the word
        /// appended to the query as it is.
        /// </summary>
        private void googleWord_Click(object sender, RoutedEventArgs e)
        {
            mainForm.OpenUrl("http://www.google.de/search?q=" + wrongWord);
        }

        /// <summary>
        /// Replaces wrongWord.Length characters at wrongWordOffset with the clicked item's header.
        /// Both values were stored when the menu was built, so the text must not change between
        /// opening the menu and clicking.
        /// </summary>
        private void SuggestionList_Click(object sender, RoutedEventArgs e)
        {
            Editor.Document.Replace(wrongWordOffset, wrongWord.Length,
                                     (sender as MenuItem).Header.ToString());
            Editor.SetRefresh();
        }

        #endregion

        #region --- vermischtes ---

        /// <summary>
        /// Any change sets saved to false, including changes made in code. Code that loads text
        /// must therefore set saved afterwards, as AskReload does.
        /// </summary>
        private void Editor_TextChanged(object sender, EventArgs e)
        {
            saved = false;
        }

        #endregion

        #endregion

        #region --- Entsorgung / reset ---

        /// <summary>
        /// An unsaved document asks first. Yes saves through the main window, No closes without
        /// saving, and Cancel keeps the tab open and informs the main window through resetToLayout
        /// and CloseCanceled. Unless the close is cancelled, the watcher stops raising events. When
        /// more than one Document tab exists, counting this one, an editor is reactivated from a
        /// worker thread.
        /// </summary>
        private void DocumentContent_Closing(object sender, CancelEventArgs e)
        {
            // Prüfe, ob Dokument gespeichert
            if (!saved)
            {
                string text;
                if (fileName != null)
                {
                    text = fileName;
                }
                else
                {
                    text = titleFileName;
                }
                DialogResult answer = System.Windows.Forms.MessageBox.Show(
                    StringResources.Get(159852) + text + StringResources.Get(8483),
                    StringResources.Get(140882),
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);
                if (answer == DialogResult.Yes)
                {
                    mainForm.Save(this);
                    bool focus = mainForm.Focus();
                }
                else
                {
                    if (answer == DialogResult.Cancel)
                    {
                        mainForm.resetToLayout = null;
                        e.Cancel = true;
                        mainForm.CloseCanceled = true;
                    }
                }
            }
            if (!e.Cancel && this.watcher != null)
            {
                watcher.EnableRaisingEvents = false;
            }
            int possibleTabsToClose = 0;
            foreach (AvalonDock.DocumentContent panel in mainForm.dockingManager.Documents)
            {
                if (panel.GetType() == typeof(Document))
                {
                    possibleTabsToClose++;
                }
            }
            if (possibleTabsToClose > 1)
            {
                new Thread(mainForm.activateEditor).Start();
            }
        }

        #endregion

        #region --- weitere zentrale Methoden ---

        /// <summary>
        /// Returns false for -1 and for offsets past the end; the end offset itself is allowed.
        /// Before the editor has been laid out (ActualHeight 0), the scroll is queued at Loaded
        /// priority so it runs once layout is done.
        /// </summary>
        public bool goTo(int pos)
        {
            if (pos == -1)
                return false;
            if (pos > Editor.Text.Length)
                return false;
            TextAnchor anchor = Editor.Document.CreateAnchor(pos);
            Editor.CaretOffset = pos;
            Editor.SelectionLength = 0;

            if (Editor.ActualHeight > 0)
                Editor.ScrollTo(anchor.Line, 0);
            else
            {
                DispatcherOperation result = Editor.Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                                                          new Action(() =>
                {
                    Editor.ScrollTo(anchor.Line, 0);
                }));
            }
            return true;
        }

        public void JumpToLine(int line)
        {
            try
            {
                int pos;
                if (line == 1)
                {
                    pos = 0;
                }
                else
                    pos = Editor.Document.GetOffset(new TextLocation(line, 0));
                Editor.Select(pos, 0);
                Editor.ScrollTo(line, 0);
                Editor.Select(pos+mainForm.TabsInActiveLine().Length, 0);
            }
            catch
            {
            }
        }

        #endregion

        #region --- Entsorgen ---

        /// <summary>
        /// Removes the navigation handler added in the constructor and disposes the watcher.
        /// </summary>
        private void DocumentContent_Closed(object sender, EventArgs e)
        {
            Editor.RemoveHandler(Hyperlink.RequestNavigateEvent, requestNavigateHandler);
            if (this.watcher != null)
                this.watcher.Dispose();
        }

        #endregion

        #endregion

        #endregion

        #region --- Schließen der IntelliSense-Fenster ---

        /// <summary>
        /// When an entry was chosen, the window is detached, a backslash is inserted at the
        /// selection start, and the caret moves back two characters. In every case the size is
        /// stored and the shared field is cleared.
        /// </summary>
        private void BibTeXCompletion_Closed(object sender, EventArgs e)
        {
            if (this.commandCompletionWindow.CompletionList.done)
            {
                this.commandCompletionWindow.Detach();
                Editor.Document.Insert(Editor.SelectionStart, "\\");
                Editor.CaretOffset -= 2;
            }
            this.commandWindowSize = new Size(Convert.ToInt32(this.commandCompletionWindow.Width), Convert.ToInt32(this.commandCompletionWindow.Height));
            this.commandCompletionWindow = null;
        }

        /// <summary>
        /// Only a chosen entry changes the text. When the list is empty, the method ends at once
        /// without storing the size.
        /// </summary>
        private void CommandCompletion_Closed(object sender, EventArgs e)
        {
            if (this.commandCompletionWindow.CompletionList.done)
            {
                if (this.commandCompletionWindow.CompletionList.SelectedItem != null)
                {
                    if (this.commandCompletionWindow.CompletionList.ListBox.Items.Count == 0)
                    {
                        this.commandCompletionWindow = null;
                        return;
                    }

                    // das bereits getippte Wort wird durch den gewählten Eintrag ersetzt
                    if (this.lastWord != null)
                    {
                        // If a partial name was typed before the list opened, the window's range
                        // is shifted back by its length before Detach. The same characters are
                        // then removed in front of the caret, so the chosen name replaces what was
                        // typed.
                        this.commandCompletionWindow.StartOffset = this.commandCompletionWindow.StartOffset - this.lastWord.Length;
                        this.commandCompletionWindow.EndOffset = this.commandCompletionWindow.EndOffset - this.lastWord.Length;
                    }
                    this.commandCompletionWindow.Detach();
                    if (this.lastWord != null)
                    {
                        Editor.Document.Remove(Editor.CaretOffset - this.lastWord.Length, this.lastWord.Length);
                    }

                    // Klammern anfügen, wenn der Befehl sie verlangt
                    bool addBraces = false;
                    CompletionData itemdata = this.commandCompletionWindow.CompletionList.SelectedItem as CompletionData;
                    // Braces are added when forceBrackets is 1, or when it is -1 and the
                    // description title contains '{'; a value of 0 never adds them.
                    if ((itemdata.forceBrackets == -1
                         && this.commandCompletionWindow.CompletionList.SelectedItem.DescriptionTitle.ToString().IndexOf("{") != -1)
                        || itemdata.forceBrackets == 1)
                    {
                        addBraces = true;
                    }
                    if (addBraces)
                    {
                        try
                        {
                            string selectedText = this.commandCompletionWindow.CompletionList.SelectedItem.Text;
                            // Braces are inserted only when nothing is selected. A few names get
                            // their own template and caret step; for example, "{}{}" moves the
                            // caret back three characters into the first pair. All other names get
                            // "{}" with the caret inside.
                            if (Editor.SelectionLength == 0)
                            {
                                if (selectedText == "PageCount" || selectedText == "lstinline" || selectedText == "thelistlisttherefs" || selectedText == "coderef")
                                {
                                    Editor.Document.Insert(Editor.CaretOffset, "{}{}");
                                    Editor.CaretOffset -= 3;
                                }
                                else if (selectedText == "lstinputlisting" || selectedText == "lstlistingname")
                                {
                                    Editor.Document.Insert(Editor.CaretOffset, "{}[language=XYZ]");
                                    Editor.CaretOffset -= 5;
                                }
                                else if (selectedText == "psfrag")
                                {
                                    Editor.Document.Insert(Editor.CaretOffset, "{}");
                                    Editor.CaretOffset -= 3;
                                }
                                else
                                {
                                    Editor.Document.Insert(Editor.CaretOffset, "{}");
                                    Editor.CaretOffset--;
                                }
                            }

                            // After the braces, a follow-up list can open for the argument, chosen
                            // by name or by the entry's ACType. This also happens when a selection
                            // prevented the braces from being inserted.
                            if (selectedText == "begin")
                            {
                                ShowEnvironmentCompletion();
                            }
                            else if (selectedText == StringResources.Get(158172) || itemdata.Type == ACType.Reference)
                            {
                                ShowLabelCompletion();
                            }
                            else if (selectedText == "bibliography")
                            {
                                ShowLabelCompletion();
                            }
                            else if (selectedText == "includegraphics" || selectedText == "includeonlygraphics")
                            {
                                ShowLabelCompletion();
                            }
                            else if (selectedText == "usepackage")
                            {
                                ShowPackageCompletion();
                            }
                            else if (selectedText == StringResources.Get(154153) || itemdata.Type == ACType.Citation)
                            {
                                ShowCitationCompletion();
                            }
                            else if (selectedText == StringResources.Get(158179) || selectedText == StringResources.Get(158201))
                            {
                                ShowCitationCompletion();
                            }
                            else if (selectedText == StringResources.Get(158190) || selectedText == StringResources.Get(158214))
                            {
                                ShowCitationCompletion();
                            }
                            else if (selectedText == StringResources.Get(158227))
                            {
                                ShowCitationCompletion();
                            }
                            else if (selectedText == StringResources.Get(154659) || selectedText == StringResources.Get(154674) || itemdata.Type == ACType.File)
                            {
                                ShowTexFileCompletionInCurrentDir();
                            }
                            else if (selectedText == StringResources.Get(154685) || selectedText == StringResources.Get(154710))
                            {
                                ShowBibFileCompletionInCurrentDir();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Größe des Fensters merken
            this.commandWindowSize = new Size(Convert.ToInt32(this.commandCompletionWindow.Width), Convert.ToInt32(this.commandCompletionWindow.Height));
            this.commandCompletionWindow = null;
        }

        /// <summary>
        /// A chosen label is finished with CloseBrace; the size is stored either way.
        /// </summary>
        private void LabelCompletion_Closed(object sender, EventArgs e)
        {
            if (this.labelCompletionWindow.CompletionList.done)
            {
                this.labelCompletionWindow.Detach();
                CloseBrace();
            }
            this.labelWindowSize = new Size(Convert.ToInt32(labelCompletionWindow.Width), Convert.ToInt32(this.labelCompletionWindow.Height));
            this.labelCompletionWindow = null;
        }

        /// <summary>
        /// A chosen environment gets a blank line and "\end{name}", built from
        /// mainForm.TabsInActiveLine(). The text goes in at the caret when no '}' follows it, and
        /// after that '}' otherwise. When the editor converts tabs, they become
        /// mainForm.getSpaces(), and the caret step grows by that indent width. The navigator is
        /// refreshed 100 ms later. Any exception is swallowed, so the size is still stored.
        /// </summary>
        private void EnvironmentCompletion_Closed(object sender, EventArgs e)
        {
            if (this.environmentCompletionWindow.CompletionList.done)
            {
                try
                {
                    this.environmentCompletionWindow.Detach();

                    #region .: Setze Cursor hinter { und schließe die Umgebung :.

                    if (Editor.SelectionLength == 0)
                    {
                        if (Editor.SelectionStart == Editor.Text.Length || Editor.Text[Editor.SelectionStart] != '}')
                        {
                            int indentWidth = 1;
                            string text = "\r\n" + mainForm.TabsInActiveLine() + "\n" + mainForm.TabsInActiveLine() + "\\end{" + environmentCompletionWindow.CompletionList.SelectedItem.Text + "}";
                            // With spaces for tabs, indentWidth is the indent width used for the caret
                            // step.
                            if (Editor.Options.ConvertTabsToSpaces)
                            {
                                text = text.Replace("\t", mainForm.getSpaces());
                                indentWidth = mainForm.getSpaces().Length;
                            }
                            Editor.Document.Insert(Editor.SelectionStart, text);
                            Editor.CaretOffset += mainForm.TabsInActiveLine().Length - text.Length + 3 + indentWidth;
                        }
                        else
                        {
                            int indentWidth = 1;
                            string text = "\r\n" + mainForm.TabsInActiveLine() + "\n" + mainForm.TabsInActiveLine() + "\\end{" + environmentCompletionWindow.CompletionList.SelectedItem.Text + "}";
                            if (Editor.Options.ConvertTabsToSpaces)
                            {
                                text = text.Replace("\t", mainForm.getSpaces());
                                indentWidth = mainForm.getSpaces().Length;
                            }
                            Editor.Document.Insert(Editor.SelectionStart + 1, text);
                            Editor.CaretOffset += mainForm.TabsInActiveLine().Length + 3 + indentWidth;
                        }
                        new Thread(RefreshNavigatorDelayed).Start();
                    }

                    #endregion
                }
                catch
                {
                }
            }
            this.environmentWindowSize = new Size(Convert.ToInt32(environmentCompletionWindow.Width), Convert.ToInt32(this.environmentCompletionWindow.Height));
            this.environmentCompletionWindow = null;
        }

        /// <summary>
        /// For the special "Bib-Style laden" entry, the class-file list opens directly, and the
        /// method returns before the field is cleared, because the field now holds the new window.
        /// The queued removal of ten characters runs after this handler. Any other chosen entry is
        /// finished with CloseBrace.
        /// </summary>
        private void PackageCompletion_Closed(object sender, EventArgs e)
        {
            if (this.packageCompletionWindow.CompletionList.done)
            {
                this.packageCompletionWindow.Detach();
                this.packageWindowSize = new Size(Convert.ToInt32(packageCompletionWindow.Width), Convert.ToInt32(this.packageCompletionWindow.Height));
                if (this.packageCompletionWindow.CompletionList.SelectedItem.DescriptionTitle.ToString() == "Bib-Style laden")
                {
                    this.ShowClassFileCompletionInCurrentDir();
                    new Thread(this.BeginRemoveTypedText).Start();
                    return;
                }
                CloseBrace();
                this.packageCompletionWindow = null;
            }
        }

        /// <summary>
        /// Content without the resource 1 marker is a file and is finished with CloseBrace; a
        /// folder only gets a '}' inserted when none follows. The "new file" entry queues
        /// CreateNewFile with the type from resource 158037. A folder whose Description path exists
        /// queues a listing of that folder.
        /// </summary>
        private void ClassFileCompletion_Closed(object sender, EventArgs e)
        {
            if (this.packageCompletionWindow.CompletionList.done)
            {
                this.packageCompletionWindow.Detach();
                if (this.packageCompletionWindow.CompletionList.SelectedItem.Content.ToString().IndexOf(StringResources.Get(1)) == -1)
                {
                    CloseBrace();
                }
                else if (Editor.SelectionLength == 0)
                {
                    if (Editor.SelectionStart == Editor.Text.Length || Editor.Text[Editor.SelectionStart] != '}')
                    {
                        Editor.Document.Insert(Editor.SelectionStart, "}");
                    }
                }
                if (this.packageCompletionWindow.CompletionList.SelectedItem.DescriptionTitle.ToString() == StringResources.Get(157835))
                {
                    this.newFileType = StringResources.Get(158037);
                    new Thread(this.BeginCreateNewFile).Start();
                }
                else
                {
                    String path = this.packageCompletionWindow.CompletionList.SelectedItem.Description.ToString();
                    if (Directory.Exists(path))
                    {
                        this.selectedDirectory = path;
                        new Thread(this.BeginShowClassFiles).Start();
                    }
                }
            }
            this.packageWindowSize = new Size(Convert.ToInt32(this.packageCompletionWindow.Width), Convert.ToInt32(this.packageCompletionWindow.Height));
            this.packageCompletionWindow = null;
        }

        /// <summary>
        /// A chosen citation key is finished with CloseBrace; the size is stored either way.
        /// </summary>
        private void CitationCompletion_Closed(object sender, EventArgs e)
        {
            if (this.citationCompletionWindow.CompletionList.done)
            {
                this.citationCompletionWindow.Detach();
                CloseBrace();
            }
            this.citationWindowSize = new Size(Convert.ToInt32(this.citationCompletionWindow.Width), Convert.ToInt32(this.citationCompletionWindow.Height));
            this.citationCompletionWindow = null;
        }

        /// <summary>
        /// The "Verzeichnis einbinden" entry queues CreateNewFile with the type from resource
        /// 157962. Otherwise a file is finished with CloseBrace, a folder gets a '}' when none
        /// follows, and an existing folder path is listed next.
        /// </summary>
        private void BibFileCompletion_Closed(object sender, EventArgs e)
        {
            if (this.bibFileCompletionWindow.CompletionList.done)
            {
                this.bibFileCompletionWindow.Detach();
                if (this.bibFileCompletionWindow.CompletionList.SelectedItem.DescriptionTitle.ToString() == "Verzeichnis einbinden")
                {
                    this.newFileType = StringResources.Get(157962);
                    new Thread(this.BeginCreateNewFile).Start();
                }
                else
                {
                    if (this.bibFileCompletionWindow.CompletionList.SelectedItem.Content.ToString().IndexOf(StringResources.Get(1)) == -1)
                    {
                        CloseBrace();
                    }
                    else if (Editor.SelectionLength == 0)
                    {
                        if (Editor.SelectionStart == Editor.Text.Length || (Editor.Text[Editor.SelectionStart] != '}'))
                        {
                            Editor.Document.Insert(Editor.SelectionStart, "}");
                        }
                    }
                    String path = this.bibFileCompletionWindow.CompletionList.SelectedItem.Description.ToString();
                    if (Directory.Exists(path))
                    {
                        this.selectedDirectory = path;
                        new Thread(this.BeginShowBibFiles).Start();
                    }
                }
            }
            this.bibFileWindowSize = new Size(Convert.ToInt32(this.bibFileCompletionWindow.Width), Convert.ToInt32(this.bibFileCompletionWindow.Height));
            this.bibFileCompletionWindow = null;
        }

        /// <summary>
        /// Works the same way for tex files, with the "new file" title from resource 158140 and the
        /// type from resource 122121.
        /// </summary>
        private void TexFileCompletion_Closed(object sender, EventArgs e)
        {
            if (this.texFileCompletionWindow.CompletionList.done)
            {
                this.texFileCompletionWindow.Detach();
                if (this.texFileCompletionWindow.CompletionList.SelectedItem.DescriptionTitle.ToString() == StringResources.Get(158140))
                {
                    this.newFileType = StringResources.Get(122121);
                    new Thread(this.BeginCreateNewFile).Start();
                }
                else
                {
                    if (this.texFileCompletionWindow.CompletionList.SelectedItem.Content.ToString().IndexOf(StringResources.Get(1)) == -1)
                    {
                        CloseBrace();
                    }
                    else if (Editor.SelectionLength == 0)
                    {
                        if (Editor.SelectionStart == Editor.Text.Length || Editor.Text[Editor.SelectionStart] != '}')
                        {
                            Editor.Document.Insert(Editor.SelectionStart, "}");
                        }
                    }
                    String path = this.texFileCompletionWindow.CompletionList.SelectedItem.Description.ToString();
                    if (Directory.Exists(path))
                    {
                        this.selectedDirectory = path;
                        new Thread(this.BeginShowTexFiles).Start();
                    }
                }
            }
            this.texFileWindowSize = new Size(Convert.ToInt32(this.texFileCompletionWindow.Width), Convert.ToInt32(this.texFileCompletionWindow.Height));
            this.texFileCompletionWindow = null;
        }

        #endregion

        #region --- IntelliSense - Eingabe ---

        /// <summary>
        /// HandleBracketInput may insert the character itself, and its result becomes e.Handled so
        /// the editor does not insert it again. While the command list is open, any character that
        /// is not a letter or digit asks the list to insert its selected entry first. Exceptions
        /// are swallowed, so an error here does not stop the keystroke.
        /// </summary>
        public void textEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (e.Text.Length > 0)
                {
                    e.Handled = this.HandleBracketInput(e.Text);
                    CompletionWindow window1 = this.commandCompletionWindow;
                    if ((window1 != null) && !char.IsLetterOrDigit(e.Text[0]))
                    {
                        this.commandCompletionWindow.CompletionList.RequestInsertion(e);
                    }
                }
            }
            catch
            {
            }
        }

        // schließt Klammern automatisch; liefert true, wenn die Eingabe bereits verarbeitet wurde
        private bool HandleBracketInput(string input)
        {
            // && binds tighter than ||, so the SelectionStart > 0 test applies only to the
            // resource 4558 input. Editor.brackets holds one flag per bracket kind, for '{', the
            // resource 158169 character and '[' in that order, and 1 turns auto-closing on for
            // that kind.
            if (input == "{" || input == StringResources.Get(158169) || input == "[" ||
                input == StringResources.Get(4558) && Editor.SelectionStart > 0)
            {
                if (Editor.brackets[0] == 1)
                {
                    if (input == "{")
                    {
                        if (Editor.SelectionLength == 0)
                        {
                            // When matchingBracketTest returns -1, the pair "{}" is inserted and
                            // the caret steps back between the braces; otherwise only "{" goes in.
                            // With a selection, the selected text is replaced by the pair or the
                            // single brace, and the caret ends after the "{".
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, "{}") == -1)
                            {
                                Editor.Document.Insert(Editor.SelectionStart, "{}");
                                Editor.SelectionStart = Editor.SelectionStart - 1;
                            }
                            else
                            {
                                Editor.Document.Insert(Editor.SelectionStart, "{");
                            }
                        }
                        else
                        {
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, "{}") == -1)
                            {
                                Editor.Document.Replace(Editor.SelectionStart, Editor.SelectionLength, "{}");
                            }
                            else
                            {
                                Editor.Document.Replace(Editor.SelectionStart, Editor.SelectionLength, "{");
                            }
                            Editor.SelectionStart = Editor.SelectionStart + 1;
                            Editor.SelectionLength = 0;
                        }

                        // These tests read the characters just before the new brace, because the
                        // caret is now behind it; SelectionStart - 14 with length 13 covers the 13
                        // characters in front of the brace. A match opens the bib file, package,
                        // environment or label list.
                        if (Editor.SelectionStart > 13)
                        {
                            if (Editor.Text.Substring(Editor.SelectionStart - 14, 13) == StringResources.Get(156120))
                            {
                                this.ShowBibFileCompletionInCurrentDir();
                            }
                        }
                        if (Editor.SelectionStart > 11)
                        {
                            if (Editor.Text.Substring(Editor.SelectionStart - 12, 11) == StringResources.Get(12546))
                            {
                                this.ShowPackageCompletion();
                            }
                        }
                        if (Editor.SelectionStart > 6)
                        {
                            if (Editor.Text.Substring(Editor.SelectionStart - 7, 6) == StringResources.Get(155084))
                            {
                                this.ShowEnvironmentCompletion();
                            }
                        }
                        if (Editor.SelectionStart > 3)
                        {
                            if (Editor.Text.Substring(Editor.SelectionStart - 4, 3) == StringResources.Get(158172))
                            {
                                this.ShowLabelCompletion();
                            }
                        }
                        // Walks back to the nearest backslash anywhere before the caret, without
                        // stopping at spaces, and takes the name between it and the brace.
                        // Example: for "\cite{" with the backslash at 0 and the caret at 6, the
                        // name is Substring(1, 4), "cite". Citation names open the citation list,
                        // and every name is also checked against the user's COMMANDS file.
                        for (int i = Editor.SelectionStart - 1; i >= 0; i--)
                        {
                            if (Editor.Text.Substring(i, 1) == "\\")
                            {
                                string commandName = Editor.Text.Substring(i+1, (Editor.SelectionStart-i)-2);
                                if (commandName == StringResources.Get(154153) || commandName == StringResources.Get(158179) ||
                                    commandName == StringResources.Get(158190) || commandName == StringResources.Get(158201) ||
                                    commandName == StringResources.Get(158214) || commandName == StringResources.Get(158227))
                                {
                                    ShowCitationCompletion();
                                }
                                ShowCompletionForCommand(commandName);
                                break;
                            }
                        }
                        // Once its flag is on, '{' always reports handled, because the brace was
                        // inserted above.
                        return true;
                    }
                }
                // The other two kinds report handled only when they inserted a pair. When
                // matchingBracketTest finds a partner, they return false so the editor inserts the
                // single character.
                if (Editor.brackets[1] == 1)
                {
                    if (input == StringResources.Get(158169))
                    {
                        if (Editor.SelectionLength == 0)
                        {
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, StringResources.Get(158248)) == -1)
                            {
                                Editor.Document.Insert(Editor.SelectionStart, StringResources.Get(158248));
                                Editor.SelectionStart = Editor.SelectionStart - 1;
                                return true;
                            }
                        }
                        else
                        {
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, StringResources.Get(158248)) == -1)
                            {
                                Editor.Document.Replace(Editor.SelectionStart, Editor.SelectionLength, StringResources.Get(158248));
                                Editor.SelectionStart = Editor.SelectionStart + 1;
                                Editor.SelectionLength = 0;
                                return true;
                            }
                        }
                    }
                }
                if (Editor.brackets[2] == 1)
                {
                    if (input == "[")
                    {
                        if (Editor.SelectionLength == 0)
                        {
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, StringResources.Get(158253)) == -1)
                            {
                                Editor.Document.Insert(Editor.SelectionStart, StringResources.Get(158253));
                                Editor.SelectionStart = Editor.SelectionStart - 1;
                                return true;
                            }
                        }
                        else
                        {
                            if (this.mainForm.navigator.matchingBracketTest(Editor.SelectionStart, Editor.Text, StringResources.Get(158253)) == -1)
                            {
                                Editor.Document.Replace(Editor.SelectionStart, Editor.SelectionLength, StringResources.Get(158253));
                                Editor.SelectionStart = Editor.SelectionStart + 1;
                                Editor.SelectionLength = 0;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
