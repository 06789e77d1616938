/*
 * Keeps the main window's menus, toolbar buttons, title and status bar in step with whatever is
 * active: a LaTeX editor, a project, the script document or nothing. A timer tick recomputes the
 * title, the layout and most button states on each call, while each top-level menu recomputes its
 * own items when it opens. refreshSpellChecker pushes the spell-check and comment-colour settings
 * from the shared settings store into one editor. The static properties decode embedded resources
 * to strings, and the clipboard probe sthInClipboard feeds refreshPasteButton, which the Edit menu
 * calls on opening.
 */
namespace Pridelix
{
    using ICSharpCode.AvalonEdit.Highlighting;
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using NHunspell;
    using AvalonDock;
    using System.Windows.Controls;
    using global::Core;
    using Pridelix.MDI;

    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// This method refreshes the details of the SpellChecker for the passed document
        /// </summary>
        /// <param name="editor">The Document whose SpellChecker has to be refreshed</param>
        /// <param name="sLanguage">The spellLanguage to use</param>
        /// <param name="spellLanguage">The dictionary file to use</param>
        public void refreshSpellChecker(PridelixTextEditor editor, String sLanguage, Hunspell spellLanguage)
        {
            // Each flag is read from settings on every call, so a changed setting reaches the
            // editor only when this method runs again; if getValue returns null, Convert.ToBoolean
            // yields false.
            editor.SpellChecking = Convert.ToBoolean(settings.getValue("spellcheck", null));
            editor.SpellCheckingComments = Convert.ToBoolean(settings.getValue("spellcheckcomments", null));
            editor.SpellCheckColor = settings.getColor((String)settings.getValue("spellcheckcolor", null));

            editor.SetLanguage(sLanguage);

            // Mode 0 turns instant checking on and any other value, for example 1, turns it off; a
            // null setting converts to 0 and so also selects instant checking.
            if (Convert.ToInt32(settings.getValue("spellcheckmode", null)) == 0)
                editor.InstantSpellCheck = true;
            else
                editor.InstantSpellCheck = false;

            bool bold = Convert.ToBoolean(settings.getValue("commentbold", null));
            // One HighlightingColor instance is shared by spans 1 through 10, so a later change to
            // this object would recolour all ten at once.
            HighlightingColor hColor = new HighlightingColor();
            hColor.Foreground = new SimpleHighlightingBrush(settings.getColor((String)settings.getValue("commentcolorfg", null)));
            if (bold)
                hColor.FontWeight = FontWeights.Bold;
            hColor.Name = "Comment";
            // Spans 1 to 10 of the main rule set get the comment colour while span 0 and any span
            // past 10 keep their own; the loaded definition must have at least 11 spans or this
            // indexing throws.
            editor.SyntaxHighlighting.MainRuleSet.Spans[1].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[2].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[3].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[4].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[5].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[6].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[7].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[8].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[9].SpanColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[10].SpanColor = hColor;

            // A fresh instance is made for the delimiters so that the tag colour does not
            // overwrite the body colour set on the shared object above.
            hColor = new HighlightingColor();
            hColor.Foreground = new SimpleHighlightingBrush(settings.getColor((String)settings.getValue("commenttagcolorfg", null)));
            if (bold)
                hColor.FontWeight = FontWeights.Bold;
            // The chained assignment gives the start and end delimiters of each span the same
            // colour object; the bold choice read earlier applies here too.
            editor.SyntaxHighlighting.MainRuleSet.Spans[1].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[1].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[2].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[2].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[3].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[3].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[4].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[4].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[5].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[5].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[6].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[6].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[7].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[7].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[8].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[8].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[9].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[9].EndColor = hColor;
            editor.SyntaxHighlighting.MainRuleSet.Spans[10].StartColor = editor.SyntaxHighlighting.MainRuleSet.Spans[10].EndColor = hColor;

            // Runs only after the language and colours are set, and the view then returns to the
            // start of the document.
            editor.RefreshHun(spellLanguage);
            editor.SetRefresh();
            editor.ScrollToHome();
        }

        /// <summary>
        /// Exposes the SpellChecking Setting of Pridelix
        /// </summary>
        public bool SpellCheckEnabled
        {
            // Read from settings on every access rather than cached, so it always reflects the
            // current stored value.
            get { return Convert.ToBoolean(settings.getValue("spellcheck", null)); }
        }

        // Imports the Mathml2Latex.xsl from Resources to be accessible as string
        public static String mml2latex
        {
            get
            {
                // Decodes the embedded byte array as UTF-8 on every read; nothing is cached, so
                // each access builds a new string.
                return Encoding.UTF8.GetString(Properties.Resources.Mathml2Latex);
            }

        }

        // Imports the environment.syntax from Resources to be accessible as string
        public static String LatexEnvironmentList
        {
            get
            {
                // Same per-access UTF-8 decoding as the other resource properties.
                return Encoding.UTF8.GetString(Properties.Resources.Environment);
            }

        }

        // Imports the BibTex.syntax from Resources to be accessible as string
        public static String bibtexSyntax
        {
            get
            {
                // Decoded afresh on each read, like the other embedded resources.
                return Encoding.UTF8.GetString(Properties.Resources.BibTex);
            }

        }

        // Imports the LaTex.syntax from Resources to be accessible as string
        public static String syntax
        {
            get
            {
                // Decoded afresh on each read; callers that use it repeatedly get a new string
                // each time.
                return Encoding.UTF8.GetString(Properties.Resources.Syntax);
            }
        }

        // True if clipboard non-empty
        public bool sthInClipboard
        {
            get
            {
                // Formats are tried in order and the first match returns true; any exception
                // raised while reading the clipboard makes the property report false instead of
                // throwing.
                try
                {
                    #region Text
                    if (Clipboard.ContainsText())
                    {
                        // Text only counts when the Unicode text can also be fetched as a non-null
                        // value.
                        if (Clipboard.GetText(TextDataFormat.UnicodeText) != null)
                            return true;
                    }
                    #endregion

                    #region Set of Texts
                    if (Clipboard.ContainsData(System.Windows.Forms.DataFormats.CommaSeparatedValue))
                        return true;
                    #endregion

                    #region Images
                    if (Clipboard.ContainsImage())
                        return true;
                    #endregion

                    #region Result of internal Search
                    // TexCommandKey is a custom data format, so content placed by the program's
                    // own search also counts as pasteable.
                    if (Clipboard.ContainsData(TexCommandKey))
                        return true;
                    #endregion

                    return false;
                }
                catch
                {
                    return false; 
                }
            }
        
        }

        // Keeps title, status bar, toolbar and menus in step with the active content
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            // Title priority is project, then editor, then script document, then the bare window
            // title; the resource string is placed between the content name and the window title.
            if (ActiveProject != null)
                this.Title = ActiveProject.ProjectName + StringResources.GetString(119647) + WindowTitle;
            else if (ActiveEditor != null)
                this.Title = ActiveEditorForm.Title + StringResources.GetString(119647) + WindowTitle;
            else if (pythonDocument.IsActiveDocument)
                this.Title = pythonDocument.Title + StringResources.GetString(119647) + WindowTitle;
            else
                this.Title = WindowTitle;

            // The status bar item shows only when the window is wider than 800 or maximized, so a
            // 640-wide normal window hides it.
            if (this.Width > 800 || WindowState == WindowState.Maximized)
                statusBarItem.Visibility = Visibility.Visible;
            else
                statusBarItem.Visibility = Visibility.Hidden;

            // isSwitchingTab holds whether documents existed on the previous tick. When the count
            // drops from 1 to 0, the flag is still true and the start layout is shown. On the next
            // tick, count 0 and flag false match neither branch, so the layout only changes on
            // transitions.
            if (dockingManager.Documents.Count == 0 && isSwitchingTab)
            {
                toolbarGrid.Visibility = Visibility.Visible;
                dockingManager.Visibility = Visibility.Hidden;
                statusBar.Visibility = Visibility.Hidden;
                mainToolBar.Visibility = Visibility.Hidden;
                foreach (Window floatingWindow in dockingManager.FloatingWindows)
                    floatingWindow.Hide();
            }
            else if (dockingManager.Documents.Count > 0 && !isSwitchingTab)
            {
                toolbarGrid.Visibility = Visibility.Hidden;
                dockingManager.Visibility = Visibility.Visible;
                statusBar.Visibility = Visibility.Visible;
                mainToolBar.Visibility = Visibility.Visible;
                foreach (Window floatingWindow in dockingManager.FloatingWindows)
                {
                    try
                    {
                        // Errors from showing a floating window are swallowed so one failing
                        // window does not stop the rest of the tick.
                        floatingWindow.Show();
                    }
                    catch
                    {
                    }
                }
            }
            // Stored for the next tick's transition test above.
            isSwitchingTab = dockingManager.Documents.Count > 0;

            // All controls in this array share one rule: they are enabled exactly when an editor
            // is active.
            bool editorActive = ActiveEditor != null;
            UIElement[] editorControls = new UIElement[]
            {
                openFileButton, runButtonSecond, insertButtonFirst, insertButtonThird, insertButtonSecond,
                layoutCombo, navigateForwardButton, zoomInButton, zoomOutButton, navigateBackButton,
                syncButton, saveFileButton, suggestionCloseButton,
                editorToolButton1, editorToolButton2, editorToolButton3, editorToolButton4,
                editorToolButton5, editorToolButton6, editorToolButton7, editorToolButton8
            };
            foreach (UIElement control in editorControls)
                control.IsEnabled = editorActive;

            if (!editorActive)
            {
                // With the script document in front, the compile and run panels are off and the
                // tool-window menu items stay available.
                if (pythonDocument.IsActiveContent)
                {
                    newFileButton.IsEnabled = false;
                    compileButtonsPanelA.IsEnabled = false;
                    runButtonsPanelA.IsEnabled = false;

                    navigatorMenuItem.IsEnabled = true;
                    explorerMenuItem.IsEnabled = true;
                    compilerOutputMenuItem.IsEnabled = true;
                    logWindowMenuItem.IsEnabled = true;
                    searchResultsMenuItem.IsEnabled = true;
                    insertToolMenuItem.IsEnabled = true;
                    scriptManagerMenuItem.IsEnabled = true;
                    scriptEditorMenuItem.IsEnabled = true;

                    bool hasSelection = pythonDocument.Editor.SelectionLength > 0;
                    cutButton.IsEnabled = hasSelection;
                    saveAllButton.IsEnabled = hasSelection;

                    pasteButton.IsEnabled = pythonDocument.Editor.CanUndo;
                    redoMenuItem.IsEnabled = pythonDocument.Editor.CanRedo;
                    undoButton.IsEnabled = pythonDocument.Editor.CanRedo;

                    runButtonFirst.IsEnabled = false;
                }
                else
                {
                    pasteButton.IsEnabled = false;
                    undoButton.IsEnabled = false;
                    cutButton.IsEnabled = false;
                    saveAllButton.IsEnabled = false;
                    copyButton.IsEnabled = false;

                    // Both a project and its tab must exist before the project buttons depend on
                    // the save state and the profile boxes.
                    if (ActiveProject != null && ActiveProjectTab != null)
                    {
                        newFileButton.IsEnabled = !ActiveProject.Saved;
                        compileButtonsPanelA.IsEnabled = isProfileSelected(ProfileComboBox);
                        runButtonsPanelA.IsEnabled = isProfileSelected(ProfileComboBoxAlt);
                    }
                    else
                    {
                        compileButtonsPanelA.IsEnabled = false;
                        runButtonsPanelA.IsEnabled = false;
                        newFileButton.IsEnabled = false;
                    }
                    // With no editor and no script document, this button is enabled whether or not
                    // a project is open.
                    runButtonFirst.IsEnabled = true;
                }
                searchBox.IsEnabled = false;
            }
            else
            {
                newFileButton.IsEnabled = true;

                bool hasSelection = ActiveEditor.SelectionLength > 0;
                cutButton.IsEnabled = hasSelection;
                saveAllButton.IsEnabled = hasSelection;

                pasteButton.IsEnabled = ActiveEditor.CanUndo;
                undoButton.IsEnabled = ActiveEditor.CanRedo;

                searchBox.IsEnabled = true;
                // With an editor in front, this button needs the editor to have a file name.
                runButtonFirst.IsEnabled = ActiveEditorForm.fileName != null;

                compileButtonsPanelA.IsEnabled = isProfileSelected(ProfileComboBox);
                runButtonsPanelA.IsEnabled = isProfileSelected(ProfileComboBoxAlt);
            }

            if (editorActive)
            {
                // Shows the caret line, the caret column and the selected text length, each after
                // a resource string prefix.
                statusMessageText.Text = ActiveEditorForm.titleFileName;
                statusSaveText.Text = StringResources.GetString(119654) + ActiveEditor.TextArea.Caret.Position.Line.ToString();
                statusModeText.Text = StringResources.GetString(119667) + ActiveEditor.TextArea.Caret.Position.Column.ToString();
                statusProfileText.Text = StringResources.GetString(119684) + ActiveEditor.SelectedText.Length.ToString();

                // Picks one of two resource strings from the insertOverwrite flag; the same
                // two-way pattern follows for Num Lock and Caps Lock.
                if (!insertOverwrite)
                    statusLineText.Text = StringResources.GetString(10464);
                else
                    statusLineText.Text = StringResources.GetString(119705);

                if (IsNumLockOn())
                    statusColumnText.Text = StringResources.GetString(119724);
                else
                    statusColumnText.Text = StringResources.GetString(119743);

                if (IsCapsLockOn())
                    statusWordCountText.Text = StringResources.GetString(119764);
                else
                    statusWordCountText.Text = StringResources.GetString(119787);
            }

            // The project items and tab items below are updated on every tick, whatever else is
            // active.
            bool projectOpen = ActiveProject != null;
            projectFileMenuItem1.IsEnabled = projectOpen;
            projectFileMenuItem2.IsEnabled = projectOpen;
            projectFileMenuItem3.IsEnabled = projectOpen;

            bool documentsOpen = dockingManager.Documents.Count != 0;
            tabFileMenuItem1.IsEnabled = documentsOpen;
            tabFileMenuItem2.IsEnabled = documentsOpen;
        }

        // True if a profile other than an empty one is selected in the box
        private bool isProfileSelected(ComboBox profileBox)
        {
            // False when nothing is selected (index below 0) or when the selected item's text is
            // empty; a non-empty item at index 2 gives true. The index test comes first, so
            // SelectedItem is not touched when nothing is selected.
            return !(profileBox.SelectedIndex < 0 || profileBox.SelectedItem.ToString() == "");
        }

        private void fileMenuOpened(object sender, RoutedEventArgs e)
        {
            // The six document items follow only whether a LaTeX editor is active; the script
            // document does not enable them.
            bool editorActive = ActiveEditor != null;
            documentFileMenuItem1.IsEnabled = editorActive;
            documentFileMenuItem2.IsEnabled = editorActive;
            documentFileMenuItem3.IsEnabled = editorActive;
            documentFileMenuItem4.IsEnabled = editorActive;
            documentFileMenuItem5.IsEnabled = editorActive;
            documentFileMenuItem6.IsEnabled = editorActive;
        }

        private void editMenuOpened(object sender, RoutedEventArgs e)
        {
            // With neither an editor nor the script document active, every edit item is disabled
            // and the clipboard is not probed.
            if (ActiveEditor == null && !pythonDocument.IsActiveDocument)
            {
                cutMenuItem.IsEnabled = false;
                copyMenuItem.IsEnabled = false;
                pasteMenuItem.IsEnabled = false;
                editMenuItem1.IsEnabled = false;
                editMenuItem2.IsEnabled = false;
                pasteSpecialMenuItem.IsEnabled = false;
                latexEditMenuItem1.IsEnabled = false;
                latexEditMenuItem2.IsEnabled = false;
                undoMenuItem.IsEnabled = false;
                redoMenuItem.IsEnabled = false;
                return;
            }

            // Updates paste and paste-special from the clipboard before the remaining items are
            // set.
            refreshPasteButton();

            editMenuItem1.IsEnabled = true;
            editMenuItem2.IsEnabled = true;

            // The LaTeX-specific items are disabled while the script document is the active
            // content.
            bool latexActive = !pythonDocument.IsActiveContent;
            latexEditMenuItem1.IsEnabled = latexActive;
            latexEditMenuItem2.IsEnabled = latexActive;

            bool scriptActive = pythonDocument.IsActiveDocument;
            bool editorActive = ActiveEditor != null;

            // Undo, redo and selection checks combine both possible sources, so either the editor
            // or the script document can enable them.
            undoMenuItem.IsEnabled = (scriptActive && pythonDocument.Editor.CanUndo) || (editorActive && ActiveEditor.CanUndo);
            redoMenuItem.IsEnabled = (scriptActive && pythonDocument.Editor.CanRedo) || (editorActive && ActiveEditor.CanRedo);

            bool hasSelection = (scriptActive && pythonDocument.Editor.SelectionLength > 0) || (editorActive && ActiveEditor.SelectionLength > 0);
            cutMenuItem.IsEnabled = hasSelection;
            copyMenuItem.IsEnabled = hasSelection;
        }

        private void viewMenuOpened(object sender, RoutedEventArgs e)
        {
            // Either an editor or a project tab enables the tool-window items; the script editor
            // item is not changed here.
            bool enabled = ActiveEditor != null || ActiveProjectTab != null;

            navigatorMenuItem.IsEnabled = enabled;
            explorerMenuItem.IsEnabled = enabled;
            compilerOutputMenuItem.IsEnabled = enabled;
            logWindowMenuItem.IsEnabled = enabled;
            searchResultsMenuItem.IsEnabled = enabled;
            insertToolMenuItem.IsEnabled = enabled;
            scriptManagerMenuItem.IsEnabled = enabled;

            // The check marks are refreshed only when the items are enabled, so while disabled
            // they keep their previous state.
            if (enabled)
                checkMDIButtons();
        }

        private void searchMenuOpened(object sender, RoutedEventArgs e)
        {
            // All search items, including the jump and shortcut items, are disabled when no editor
            // is active.
            if (ActiveEditor == null)
            {
                searchMenuItem1.IsEnabled = false;
                searchMenuItem2.IsEnabled = false;
                searchMenuItem3.IsEnabled = false;
                searchMenuItem4.IsEnabled = false;
                searchMenuItem5.IsEnabled = false;
                searchMenuItem6.IsEnabled = false;
                searchMenuItem7.IsEnabled = false;
                lastJumpMenuItem.IsEnabled = false;
                sumatraSearchMenuItem.IsEnabled = false;
                return;
            }

            searchMenuItem1.IsEnabled = true;
            searchMenuItem2.IsEnabled = true;
            searchMenuItem3.IsEnabled = true;
            searchMenuItem4.IsEnabled = true;
            searchMenuItem5.IsEnabled = true;
            searchMenuItem6.IsEnabled = true;
            searchMenuItem7.IsEnabled = true;

            // This item follows the sumatraShortcuts flag rather than the editor state.
            sumatraSearchMenuItem.IsEnabled = sumatraShortcuts;

            // Needs a stored jump position and at least one open document that IsJumpDocument
            // accepts.
            lastJumpMenuItem.IsEnabled = lastJumpPosition != null && MyDocuments.Any<Document>(IsJumpDocument);
        }

        private void insertMenuOpened(object sender, RoutedEventArgs e)
        {
            bool editorActive = ActiveEditor != null;
            MenuItem[] insertItems = new MenuItem[]
            {
                insertMenuItem1, insertMenuItem2, insertMenuItem3, insertMenuItem4, insertMenuItem5,
                insertMenuItem6, insertMenuItem7, insertMenuItem8, insertMenuItem9, insertMenuItem10,
                insertMenuItem11, insertMenuItem12, insertMenuItem13, insertMenuItem14
            };
            foreach (MenuItem item in insertItems)
                item.IsEnabled = editorActive;

            // The two version-dependent items are updated only with an editor active; otherwise
            // they keep whatever state they last had.
            if (!editorActive)
                return;

            // Each is enabled only when the matching Windows version flag is set.
            windows7InsertMenuItem.IsEnabled = isWinHigherEq7;
            vistaInsertMenuItem.IsEnabled = isWinHigherEqVista;
        }

        private void buildMenuOpened(object sender, RoutedEventArgs e)
        {
            // Without an editor or a project tab, all build items are disabled.
            if (ActiveEditor == null && ActiveProjectTab == null)
            {
                compileMenuItem.IsEnabled = false;
                runMenuItem.IsEnabled = false;
                compileProfileMenuItem.IsEnabled = false;
                fileBuildMenuItem.IsEnabled = false;
                return;
            }

            // A project with a master file or an editor with a file name is enough to enable
            // building a file.
            fileBuildMenuItem.IsEnabled = (ActiveProject != null && ActiveProject.MasterFile != null)
                || (ActiveEditorForm != null && ActiveEditorForm.fileName != null);

            // Compile and its profile item depend on the first profile box, while run depends on
            // the alternate box.
            bool compileProfile = isProfileSelected(ProfileComboBox);
            compileMenuItem.IsEnabled = compileProfile;
            compileProfileMenuItem.IsEnabled = compileProfile;

            runMenuItem.IsEnabled = isProfileSelected(ProfileComboBoxAlt);
        }

        private void helpMenuOpened(object sender, RoutedEventArgs e)
        {
        }

        public void refreshPasteButton()
        {
            // Paste needs pasteable clipboard content and no active project form.
            if (sthInClipboard && ActiveProjectForm == null)
            {
                pasteMenuItem.IsEnabled = true;
                copyButton.IsEnabled = true;

                // Each paste-special entry depends on its own format, and the parent item is
                // enabled if at least one of them is.
                pasteTableMenuItem.IsEnabled = Clipboard.ContainsData(System.Windows.Forms.DataFormats.CommaSeparatedValue);
                pasteImageMenuItem.IsEnabled = Clipboard.ContainsImage();
                pasteSearchResultMenuItem.IsEnabled = Clipboard.ContainsData(TexCommandKey);

                pasteSpecialMenuItem.IsEnabled = pasteTableMenuItem.IsEnabled
                    || pasteImageMenuItem.IsEnabled
                    || pasteSearchResultMenuItem.IsEnabled;
                return;
            }

            // Only the parent paste-special item is disabled here; its children keep their
            // previous state but cannot be reached while it is off.
            pasteMenuItem.IsEnabled = false;
            copyButton.IsEnabled = false;
            pasteSpecialMenuItem.IsEnabled = false;
        }

        private bool IsNumLockOn()
        {
            // Tests the low bit of the key state returned for the given key code; a set bit makes
            // the result true.
            return (GetKeyState(0x90) & 1) != 0;
        }

        private bool IsCapsLockOn()
        {
            // Same low-bit test as IsNumLockOn, on a different key code.
            return (GetKeyState(0x14) & 1) != 0;
        }

        public void checkMDIButtons()
        {
            // Any AvalonDock state other than Hidden, such as docked or floating, counts as shown
            // and gets a check mark.
            navigatorMenuItem.IsChecked = navigator.State != DockableContentState.Hidden;
            explorerMenuItem.IsChecked = explorer.State != DockableContentState.Hidden;
            insertToolMenuItem.IsChecked = insert.State != DockableContentState.Hidden;
            scriptManagerMenuItem.IsChecked = scripts.State != DockableContentState.Hidden;
            logWindowMenuItem.IsChecked = logTool.State != DockableContentState.Hidden;
            searchResultsMenuItem.IsChecked = resultsTool.State != DockableContentState.Hidden;
            compilerOutputMenuItem.IsChecked = outputTool.State != DockableContentState.Hidden;
            // The script editor item is checked when the script document is the active document,
            // not according to a dock state.
            scriptEditorMenuItem.IsChecked = pythonDocument.IsActiveDocument;
        }

        private void CreateNewDocument_Click(object sender, RoutedEventArgs e)
        {
            // The document is added first; then a modal options dialog is shown, and this handler
            // waits until it closes.
            AddNewDocument(true);
            new DocumentOptions(this, miktexfolder, "", false, 0, true).ShowDialog();
        }

        private void CreateNewTab_Click(object sender, RoutedEventArgs e)
        {
            AddNewDocument(false);
            // activateEditor runs on a new thread, so the click handler returns without waiting
            // for it.
            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }
    }
}
