/*
 * Menu, toolbar and keyboard handlers of the main editor window, kept in one part of the partial
 * class. They strip comment markers at line starts, search forward and backward, replace one or
 * all matches, insert LaTeX markup (commands, environments, figures, tables, sections, colours,
 * packages), rebuild the preamble, show or hide docked tool panes and reset the layout. Most
 * handlers act on ActiveEditor or ActiveEditorForm and return early when no document is open. The
 * search and replace methods fall back to pythonDocument.Editor when the script document is
 * active. The search methods share lastMatchFound: searchTextEnter stores each successful match,
 * and replaceSelectedTextWith reads its groups. Inserting handlers usually mark the form unsaved,
 * refresh the navigator and start a thread that runs activateEditor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.ComponentModel;
using System.Threading;

using System.Globalization;

using System.Management;
using System.Printing;
using System.Drawing;
using System.Drawing.Printing;

using Microsoft.Win32;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;




using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

using NHunspell;

using System.Xaml;
using System.Printing.Interop;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Threading;


using System.Windows.Markup;
using System.Windows.Media.Effects;

using System.Xml.Serialization;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;

using AvalonDock;

using Windows7.DesktopIntegration;

namespace Pridelix
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public sealed partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Strips a leading "%%" or "%" from lines. With no selection only the caret's line is
        /// changed. With a selection, each line whose start lies inside it is changed. A line that
        /// starts before the selection gets a negative lineOffset and is skipped. "%%" is tested
        /// first so that both characters go together, and at most one marker is removed per line.
        /// </summary>
        public void RemoveComments_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;
            if (ActiveEditor.SelectionLength == 0)
            {
                // The anchor is used only to learn the caret's line, so that start becomes the
                // offset where that line begins.
                TextAnchor anchor = ActiveEditor.Document.CreateAnchor(ActiveEditor.CaretOffset);
                int start = ActiveEditor.Document.GetOffset(new ICSharpCode.AvalonEdit.Document.TextLocation(anchor.Line, 0));
                if (ActiveEditor.Text.Length > start)
                {
                    // The length check keeps Substring inside the text when the line start is at
                    // or near the end of the document.
                    if (ActiveEditor.Text.Length >= start + "%%".Length && ActiveEditor.Text.Substring(start, "%%".Length) == "%%")
                    {
                        ActiveEditor.Document.Remove(start, "%%".Length);
                    }
                    else if (ActiveEditor.Text.Length >= start + "%".Length)
                    {
                        if (ActiveEditor.Text.Substring(start, "%".Length) == "%")
                        {
                            ActiveEditor.Document.Remove(start, "%".Length);
                        }
                    }
                }
            }
            else
            {
                string newString = ActiveEditor.SelectedText;
                int selectionOffset = ActiveEditor.SelectionStart;
                int selectionStartLine = ActiveEditor.Document.CreateAnchor(selectionOffset).Line;
                int selectionEndLine = ActiveEditor.Document.CreateAnchor(ActiveEditor.SelectionStart + ActiveEditor.SelectionLength).Line;
                int deltaOffset = 0;
                for (int n = selectionStartLine; n <= selectionEndLine; n++)
                {
                    // Line starts are read from the unchanged document, so the characters already
                    // removed (deltaOffset) are subtracted to map them into the shortened copy.
                    int lineOffset = ActiveEditor.Document.GetOffset(new ICSharpCode.AvalonEdit.Document.TextLocation(n, 0)) - ActiveEditor.SelectionStart - deltaOffset;
                    // Skips lines past the end of the shortened copy and lines that begin before
                    // the selection.
                    if (newString.Length <= lineOffset) continue;
                    if (lineOffset < 0) continue;
                    if (newString.Length >= lineOffset + "%%".Length)
                    {
                        if (newString.Substring(lineOffset, "%%".Length) == "%%")
                        {
                            newString = newString.Substring(0, lineOffset) + newString.Substring(lineOffset + "%%".Length);
                            deltaOffset += 2;
                            continue;
                        }
                    }
                    if (newString.Length >= lineOffset + "%".Length)
                    {
                        if (newString.Substring(lineOffset, "%".Length) == "%")
                        {
                            newString = newString.Substring(0, lineOffset) + newString.Substring(lineOffset + "%".Length);
                            deltaOffset++;
                            continue;
                        }
                    }
                }
                // Assigning SelectedText replaces the whole selection with the rebuilt string in
                // one edit.
                ActiveEditor.SelectedText = newString;
            }

            // The text has changed, so folding is asked to be recomputed.
            this.RequestFoldingRefresh();
        }

        private void Settings_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.DialogResult dr = new Settings(this, 1).ShowDialog();
        }

        /// <summary>
        /// Each help handler passes a fixed address to OpenUrl.
        /// </summary>
        private void Documentation_Click(System.Object sender, System.EventArgs e)
        {
            OpenUrl("http://manual.example/");
        }

        private void News_Click(System.Object sender, System.EventArgs e)
        {
            OpenUrl("http://manual.example/ReleaseNotes.html");
        }

        private void Website_Click(System.Object sender, System.EventArgs e)
        {
            OpenUrl("http://project.example/");
        }

        private void ReportBugs_Click(System.Object sender, System.EventArgs e)
        {
            OpenUrl("http://project.example/issues/list");
        }

        private void About_Click(System.Object sender, System.EventArgs e)
        {
            System.Windows.Forms.DialogResult dr = new About(this).ShowDialog();
        }

        /// <summary>
        /// Opens the modal dialog on its search tab, prefilled with the toolbar search box text.
        /// </summary>
        private void Find_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                System.Windows.Forms.DialogResult dr = new SearchReplaceDialog(this, SearchReplaceDialog.ActiveTab.Search, searchBox.Text).ShowDialog();
            }
        }

        private void FindAgain_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                // Repeats the toolbar search from the end of the current selection: case match,
                // whole word and regex off, wrap and not-found alert on.
                searchTextEnter(searchBox.Text, false, false, false, true, true);
                return;
            }
        }

        /// <summary>
        /// Searches backward with an invariant-culture, case-insensitive comparison. It finds the
        /// first occurrence after the selection start (lastHit), then walks n down from there until
        /// a match found from n begins before lastHit, and selects it. Example: text "abXabXab", s
        /// "ab", selection start 3. firstHit is 0 and lastHit is 3. IndexOf from n = 3, 2 and 1 all
        /// return 3. At n = 0 it returns 0, which is below 3, so offsets 0 to 2 are selected.
        /// </summary>
        private void FindReverse_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditor == null)
                return;

            string s = searchBox.Text;
            if (s == "")
                return;

            CompareInfo myComp = CultureInfo.InvariantCulture.CompareInfo;

            // Tests the whole text first so an absent term is reported once, before any scanning.
            int firstHit = myComp.IndexOf(ActiveEditor.Text, s, 0, CompareOptions.IgnoreCase);
            if (firstHit == -1)
			{
                System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Cannot find \"{0}\"." + s + "\"!", "Find", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
			}

            //the real start
            int start = ActiveEditor.SelectionStart;
            //find last
            int lastHit = -1;
            // IndexOf throws for a start outside the text. Any exception here is reported as not
            // found.
            try
            {
                lastHit = myComp.IndexOf(ActiveEditor.Text, s, start, CompareOptions.IgnoreCase);
            }
            catch
            {
                System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Cannot find \"{0}\"." + s + "\"!", "Find", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }

            // When nothing follows the selection start, or the nearest following match is the
            // first one, the scan starts at the end of the text instead and so looks for the
            // occurrence nearest the end.
            if (lastHit == -1 || lastHit == firstHit)
                lastHit = ActiveEditor.Text.Length;

            //find nearest before the cursor
            int hit;
            for (int n = lastHit; n >= 0; n--)
            {
                try
                {
                    hit = myComp.IndexOf(ActiveEditor.Text, s, n, CompareOptions.IgnoreCase);
                    // Nothing occurs at or after n. The inner loop walks down from lastHit to the
                    // first offset from which a match still exists, which is where the last
                    // occurrence starts, and selects it.
                    if (hit == -1)
                    {
                        //find last hit
                        for (int nn = lastHit; nn >= 0; nn--)
                        {
                            if (myComp.IndexOf(ActiveEditor.Text, s, nn, CompareOptions.IgnoreCase) != -1)
                            {
                                TextAnchor anchor2 = ActiveEditor.Document.CreateAnchor(nn);
                                ActiveEditor.ScrollTo(anchor2.Line, 0);
                                ActiveEditor.SelectionStart = nn;
                                ActiveEditor.SelectionLength = s.Length;
                                break;
                            }
                        }
                    }
                    else if (hit < lastHit)
                    {
                        // IndexOf from n returns at least n. The first n going down that yields a
                        // hit before lastHit is therefore the start of the previous occurrence,
                        // and n itself is selected.
                        TextAnchor anchor = ActiveEditor.Document.CreateAnchor(n);
                        ActiveEditor.ScrollTo(anchor.Line, 0);
                        ActiveEditor.SelectionStart = n;
                        ActiveEditor.SelectionLength = s.Length;
                        break;
                    }
                }
                catch
                {
                    System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Cannot find \"{0}\"." + s + "\"!", "Find", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }
        }

        private void Replace_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditor == null)
                return;
            // Opens the same dialog on its replace tab with an empty search term.
            System.Windows.Forms.DialogResult dr = new SearchReplaceDialog(this, SearchReplaceDialog.ActiveTab.Replace, "").ShowDialog();
        }

        private void SumatraScrollUp_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // The scroll, page and zoom handlers each pass one fixed code to SendSumatraShortcut
            // and nothing else.
            SendSumatraShortcut(38);
        }

        private void SumatraScrollDown_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SendSumatraShortcut(40);
        }

        private void SumatraScrollLeft_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SendSumatraShortcut(37);
        }

        private void SumatraScrollRight_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SendSumatraShortcut(39);
        }

        private void SumatraScrollHome_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //Go to Home
            SendSumatraShortcut(36);
        }

        private void SumatraScrollEnd_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //Go to End
            SendSumatraShortcut(35);
        }

        private void SumatraPageUp_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SendSumatraShortcut(33);
        }

        private void SumatraPageDown_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            SendSumatraShortcut(34);
        }

        private void SumatraZoomIn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //Zoom In
            SendSumatraShortcut(0x6B);
        }

        private void SumatraZoomOut_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            //Zoom Out
            SendSumatraShortcut(0x6D);
        }

        private void Sync_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Delegates the jump to the active document form.
            if(ActiveEditorForm != null)
                ActiveEditorForm.jumpToSumatra();
        }

        private void GoForward_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if(ActiveEditor == null)
                return;
        }

        /// <summary>
        /// Returns to lastJumpPosition in the first open document that IsSameDocumentAsJump
        /// accepts. That document is activated whether or not goTo reports success. Nothing happens
        /// when no jump was recorded or no open document matches.
        /// </summary>
        private void GoBackward_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditor == null)
                return;
            if (lastJumpPosition == null)
                return;

            var eds = from m in MyDocuments where IsSameDocumentAsJump(m) select (m);
            if (eds.Count() > 0)
            {
                Pridelix.MDI.Document ed = eds.First<Pridelix.MDI.Document>();

                bool found = ed.goTo(lastJumpPosition.Position);
                ed.Activate();
            }
        }

        private void ExpandFoldings_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;
            try
            {
                // The loop starts at index 1, so the first folding in AllFoldings keeps its state.
                // AllFoldings is counted and copied to an array on every pass. Any exception ends
                // the loop silently, and the editor is refreshed either way.
                for (int n = 1; n < ActiveEditorForm.foldingManager.AllFoldings.Count(); n++)
                {
                    ActiveEditorForm.foldingManager.AllFoldings.ToArray()[n].IsFolded = false;
                }
            }
            catch { }
            ActiveEditor.SetRefresh();
        }

        private void CollapseFoldings_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;
            try
            {
                // Same walk as ExpandFoldings_Click, setting IsFolded to true for every folding
                // after the first.
                for (int n = 1; n < ActiveEditorForm.foldingManager.AllFoldings.Count(); n++)
                {
                    ActiveEditorForm.foldingManager.AllFoldings.ToArray()[n].IsFolded = true;
                }
            }
            catch { }
            ActiveEditor.SetRefresh();
        }

        private void search_KeyDown(System.Object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The search box also works when only the script document is active.
            if (ActiveEditor == null && !pythonDocument.IsActiveDocument)
                return;
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Return)
            {
                if (searchBox.Text != "")
				{
                    // Enter searches forward like FindAgain_Click. New terms are added to the
                    // box's history list once, and the key is marked handled.
                    searchTextEnter(searchBox.Text, false, false, false, true, true);
                    if (!searchBox.Items.Contains(searchBox.Text))
                    {
                        int index = searchBox.Items.Add(searchBox.Text);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Replaces the current selection in the active editor, or the script editor as fallback.
        /// References "\1", "\2" and so on in the replacement become the groups of lastMatchFound.
        /// Example: last match of "(\w+)@(\w+)" on "a@b" with replacement "\2-\1" gives "b-a". The
        /// method does nothing when the selection is empty.
        /// </summary>
        public void replaceSelectedTextWith(string replacement)
        {
            PridelixTextEditor tb = ActiveEditor;
            if (tb == null)
            {
                if (pythonDocument.IsActiveDocument)
                {
                    tb = pythonDocument.Editor;
                }
                else
                {
                    return;
                }
            }
            if (tb.SelectionLength == 0)
                return;

            int selectionStart = tb.SelectionStart;

            //Regex..
            if (lastMatchFound != null)
            {
                if (lastMatchFound.Groups.Count > 1)
                {
                    for (int t = 1; t < lastMatchFound.Groups.Count; t++)
                    {
                        replacement = replacement.Replace("\\" + t, lastMatchFound.Groups[t].Value);
                    }
                }
            }

            // The segment covers the selection exactly, with start, length and end given
            // consistently.
            tb.Document.Replace(new TextSegment { StartOffset = tb.SelectionStart, Length = tb.SelectionLength, EndOffset = tb.SelectionStart + tb.SelectionLength }, replacement);
            // Puts the selection start back where the replaced text begins.
            tb.SelectionStart = selectionStart;
        }

        /// <summary>
        /// Replaces every match and returns how many were replaced. With no filename the active
        /// editor is used. With a filename, the document's editor is used if that file is open.
        /// Otherwise the file is read from disk into an unshown PridelixTextEditor and written back
        /// at the end. When no editor is found, the script editor is the fallback. An empty search
        /// string returns 0 before anything is changed.
        /// </summary>
        public int ReplaceAllMatchesWith(string s, string replacement, bool matchCase, bool matchWholeWord, bool useRegex, bool wrapSearch, bool inSelection, string filename = null)
        {
            PridelixTextEditor tb = null;
            bool isFile = false;
            int foundCount = 0;

            if (filename == null)
            {
                tb = ActiveEditor;
            }
            else
            {
                Pridelix.MDI.Document doc = FindOpenDocument(filename);
                if (doc != null)
                {
                    //File is open so take the document's state
                    tb = doc.Editor;
                }
                else if (System.IO.File.Exists(filename))
                {
                    //file is not open
                    System.IO.StreamReader reader = new System.IO.StreamReader(filename);
                    tb = new PridelixTextEditor();
                    tb.Text = reader.ReadToEnd();
                    reader.Close();

                    isFile = true;
                }
            }

            if (tb == null)
            {
                if (pythonDocument.IsActiveDocument)
                {
                    tb = pythonDocument.Editor;
                }
                else
                {
                    return 0;
                }
            }

            if (s == "")
                return 0;

            int start = tb.SelectionStart;
            // In C#, | binds tighter than &&, so this reads (!inSelection | isFile). Outside an
            // in-editor selection search, matching begins after the selection.
            if (!inSelection | isFile) start += tb.SelectionLength;
            // Read as wrapSearch && (!inSelection | isFile). Wrapping restarts at offset 0, except
            // when searching inside a selection of an open editor, which starts at the selection
            // start.
            if (wrapSearch && !inSelection | isFile) start = 0;

            Match m = null;
            while (true)
            {
                string t = tb.Text;
                // Inside a selection the searched text is cut at the selection end, so later
                // matches are ignored. The text is read again on each pass because every
                // replacement changes it.
                if (inSelection && !isFile) t = t.Substring(0, tb.SelectionStart + tb.SelectionLength);
                if (start > t.Length) break;
                // Wrap is passed as false: wrapping is handled once by the start offset, and
                // wrapping again could find earlier replacements.
                m = global::Core.TextUtil.FindMatch(t, s, start, matchCase, matchWholeWord, useRegex, false);
                if (m == null)
                    break;
                if (!m.Success)
                    break;
                // A zero-length match ends the loop. With an empty replacement, start would
                // otherwise never move and the loop would not end.
                if (m.Length == 0)
                    break;

                string repl = replacement;
                if (useRegex)
                {
                    if (m.Groups.Count > 1)
                    {
                        for (int t2 = 1; t2 < m.Groups.Count; t2++)
                        {
                            // Same group substitution as replaceSelectedTextWith, but taken from
                            // the current match instead of lastMatchFound.
                            repl = repl.Replace("\\" + t2, m.Groups[t2].Value);
                        }
                    }
                }

                tb.Document.Replace(new TextSegment { StartOffset = m.Index, Length = m.Length, EndOffset = m.Index + m.Length }, repl);
                foundCount++;
                // The next search begins after the inserted text, so replacements are never
                // searched again. Example: replacing "a" with "aa" in "aXa" matches at 0 and moves
                // start to 2. The text is then "aaXa", the next match is at 3 and start becomes 5,
                // so the count is 2.
                start = m.Index + repl.Length;
            }

            // Only files loaded from disk are written back. Open documents keep their edits
            // unsaved in the editor.
            if (isFile)
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(filename);
                sw.Write(tb.Text);
                sw.Close();
            }
            return foundCount;
        }

        /// <summary>
        /// Finds the next match after the current selection in the active editor, or the script
        /// editor as fallback, by using Core.TextUtil.FindMatch with the given options. A success
        /// scrolls to the match, selects it and stores it in lastMatchFound for
        /// replaceSelectedTextWith.
        /// </summary>
        public void searchTextEnter(string s, bool matchCase, bool matchWholeWord, bool useRegex, bool wrapSearch, bool alertIfNotFound)
        {
            PridelixTextEditor tb = ActiveEditor;
            if (tb == null)
            {
                if (pythonDocument.IsActiveDocument)
                {
                    tb = pythonDocument.Editor;
                }
                else
                {
                    return;
                }
            }

            if (s == "")
                return;

            int start = tb.SelectionStart + tb.SelectionLength;

            Match found = global::Core.TextUtil.FindMatch(tb.Text, s, start, matchCase, matchWholeWord, useRegex, wrapSearch);
            if (found != null)
            {
                if (found.Success)
                {
                    int foundAt = found.Index;
                    TextAnchor anchor = tb.Document.CreateAnchor(foundAt);
                    tb.ScrollTo(anchor.Line, 0);
                    // The selection is collapsed before the start moves, then its length is set to
                    // the match length.
                    tb.SelectionLength = 0;
                    tb.SelectionStart = foundAt;
                    tb.SelectionLength = found.Length;
                    lastMatchFound = found;
                    return;
                }
            }
            // On failure the selection is cleared and lastMatchFound still holds the previous
            // match.
            tb.SelectionLength = 0;
            if (alertIfNotFound)
            {
                System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Cannot find \"{0}\"." + s + "\"!", "Find", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// The bold, italic and underline handlers wrap the selection in the LaTeX command and mark
        /// the document unsaved.
        /// </summary>
        private void InsertB_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InsertTag("\\textbf{", true);
            ActiveEditorForm.saved = false;
        }

        private void InsertI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InsertTag("\\textit{", true);
            ActiveEditorForm.saved = false;
        }

        private void InsertU_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InsertTag("\\underline{", true);
            ActiveEditorForm.saved = false;
        }

        private void OpenFontSizePopup_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing the selection lets the same size be picked again and still raise
            // SelectionChanged. The clearing itself raises the event with index -1, which
            // InsertFontSize ignores.
            fontSizeList.SelectedItem = null;
            fontSizePopup.IsOpen = !fontSizePopup.IsOpen;
        }

        private void InsertFontSize(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only indices 0 to 4, which the switch maps to size environments, are acted on.
            if (fontSizeList.SelectedIndex < 0 || fontSizeList.SelectedIndex > 4)
                return;
            switch (fontSizeList.SelectedIndex)
            {
                case 0:
                    WrapInEnvironment("\\begin{tiny}", true);
                    break;
                case 1:
                    WrapInEnvironment("\\begin{scriptsize}", true);
                    break;
                case 2:
                    WrapInEnvironment("\\begin{footnotesize}", true);
                    break;
                case 3:
                    WrapInEnvironment("\\begin{small}", true);
                    break;
                case 4:
                    WrapInEnvironment("\\begin{large}", true);
                    break;
            }
            fontSizePopup.IsOpen = false;
            navigator.refreshDoc(true);
        }

        private void InsertLeft_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // The alignment, quote and abstract handlers wrap the selection in the named
            // environment, mark the document unsaved and refresh the navigator.
            WrapInEnvironment("\\begin{flushleft}", false);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertCenter_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            WrapInEnvironment("\\begin{center}", false);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertRight_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            WrapInEnvironment("\\begin{flushright}", false);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertTab_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Inserts a tabular with two left-aligned, ruled columns and one empty row template.
            WrapInEnvironment("\\begin{tabular}{ |l|l| } & \\\\", true);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertQuote_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            WrapInEnvironment("\\begin{quote}", false);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertAbstract_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            WrapInEnvironment("\\begin{abstract}", false);
            ActiveEditorForm.saved = false;
            navigator.refreshDoc(true);
        }

        private void InsertSubscript_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Subscript and superscript go through InsertTag, which trims the text to "_" or "^"
            // for WrapSelection.
            InsertTag("_{", false);
        }

        private void InsertSuperscript_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            InsertTag("^{", false);
        }

        private void InsertFraction_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            WrapSelection("frac", "", "{}");
        }

        private void Default_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Each layout handler passes a layout name to ResetLayoutAndClose.
            ResetLayoutAndClose("ps2pdf External");
        }

        private void SmallScreen_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            ResetLayoutAndClose("Small Screen");
        }

        private void LargeScreen_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            ResetLayoutAndClose("Large Screen");
        }

        private void Tablet_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            ResetLayoutAndClose("Tablet");
        }
        
        /// <summary>
        /// Asks for confirmation because the whole window closes. On Yes the chosen name is stored
        /// in resetToLayout before Close. On No nothing changes.
        /// </summary>
        private void ResetLayoutAndClose(string resetMode)
        {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show("Complete Pridelix will close after this operation.\nDo you want to continue?\n", "You are changing a core feature...", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                this.resetToLayout = resetMode;
                Close();
            }
        }

        private void NavigatorMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Each pane handler shows its tool window when its menu item is checked and hides it
            // when unchecked.
            if (navigatorMenuItem.IsChecked)
            {
                navigator.Show();
            }
            else
            {
                bool success = navigator.Hide();
            }
        }

        private void ProjectExplorerMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (explorerMenuItem.IsChecked)
            {
                explorer.Show();
            }
            else
            {
                bool success = explorer.Hide();
            }
        }

        private void CompilerOutputMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (compilerOutputMenuItem.IsChecked)
            {
                outputTool.Show();
            }
            else
            {
                bool success = outputTool.Hide();
            }
        }

        private void LogWindowMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (logWindowMenuItem.IsChecked)
            {
                logTool.Show();
            }
            else
            {
                bool success = logTool.Hide();
            }
        }

        private void SearchResultsMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (searchResultsMenuItem.IsChecked)
            {
                resultsTool.Show();
            }
            else
            {
                bool success = resultsTool.Hide();
            }
        }

        private void ScriptManagerMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (scriptManagerMenuItem.IsChecked)
            {
                scripts.Show();
            }
            else
            {
                bool success = scripts.Hide();
            }
        }

        private void InsertToolMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (insertToolMenuItem.IsChecked)
            {
                insert.Show();
            }
            else
            {
                bool success = insert.Hide();
            }
        }

        private void ScriptEditorMDI_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (scriptEditorMenuItem.IsChecked)
            {
                // Instead of Show, the script editor pane opens the script currently selected in
                // the script manager.
                pythonDocument.loadScript(scripts.selectedScript());
            }
            else
            {
                bool success = pythonDocument.Hide();
            }
        }

        /// <summary>
        /// Rebuilds the document head as doctype + packages + addparam + newline and keeps the
        /// body. Everything before \begin{document} is replaced. A missing \begin{document} or
        /// \end{document} is added. Example:
        /// "\documentclass{x}\n\begin{document}\nhi\n\end{document}" with doctype
        /// "\documentclass{article}\n" and empty extras becomes
        /// "\documentclass{article}\n\n\begin{document}\nhi\n\end{document}".
        /// </summary>
        public void UpdateDoc(string addparam, string packages, string doctype)
        {
            if(ActiveEditorForm == null)
            { 
                System.Windows.Forms.MessageBox.Show("Please open or create a new file first.", "No Open File Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            //create start
            string fulltext = doctype + packages;

            fulltext += addparam + "\n";

            int docstart = ActiveEditor.Text.IndexOf("\\begin{document}");
            // Without \begin{document}, all existing text becomes the body.
            if (docstart == -1)
            {
                fulltext += "\\begin{document}\n";
                if (ActiveEditor.Text.IndexOf("\\end{document}") == -1)
                {
                    if (ActiveEditor.Text != "")
                    {
                        fulltext += ActiveEditor.Text;
                    }
                    fulltext += "\n\\end{document}";
                }
                else
                {
                    if (ActiveEditor.Text == "")
                    {
                        fulltext += "\n";
                    }
                    else
                    {
                        fulltext += ActiveEditor.Text;
                    }
                }
            }
            else
            {
                // With \begin{document} present, only the text from that marker on is kept.
                if (ActiveEditor.Text.IndexOf("\\end{document}") == -1)
                {
                    if (ActiveEditor.Text == "")
                    {
                        fulltext += "\n";
                    }
                    else
                    {
                        fulltext += ActiveEditor.Text.Substring(docstart);
                    }
                    fulltext += "\n\\end{document}";
                }
                else
                {
                    fulltext += ActiveEditor.Text.Substring(docstart);
                }
            }

            // The whole text is swapped in one Replace after tabs are turned into spaces.
            ActiveEditor.Document.Replace(new TextSegment { StartOffset = 0, Length = ActiveEditor.Text.Length, EndOffset = ActiveEditor.Text.Length }, ReplaceTabsWithSpaces(fulltext));

            string begindocstr = "\\begin{document}";
            int begindocpos = ActiveEditor.Text.IndexOf(begindocstr);
            if (begindocpos != -1)
            {
                try
                {
                    // Places the caret a fixed distance past \begin{document}, plus the
                    // indentation width when tabs become spaces. If the offset is out of range the
                    // exception is ignored and the caret stays where it is.
                    ActiveEditor.SelectionStart = begindocpos + begindocstr.Length + 2 + (ActiveEditor.Options.ConvertTabsToSpaces ? ActiveEditor.Options.IndentationSize : 1);
                    ActiveEditor.SelectionLength = 0;
                }
                catch { }
            }

            // Flags folding for recomputation and refreshes the navigator before the editor is
            // re-activated on a separate thread.
            refreshFolding = true;
            navigator.refreshDoc(true);

            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }

        /// <summary>
        /// Builds a figure (type 0) or table (type 1) block. Any other type leaves the text empty.
        /// When edit is true, the navigator's current tag range from TagStart to TagEnd is
        /// replaced. Otherwise the block is inserted at the caret, followed by a newline and the
        /// current indentation, and the caret is moved past it.
        /// </summary>
        public void InsertFig(string filename, string caption, string shortcut, string width, string labeln, string position, bool centered, int type, bool edit)
        {
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show("Please open or create a new file first.", "No Open File Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            int prevSelection = ActiveEditor.TextArea.Caret.Offset;
            string tabs = TabsInActiveLine();
            if (edit)
            {
                // When editing, indentation is taken from before the existing tag, not from the
                // caret's line.
                tabs = TabsBeforePosition(navigator.TagStart);
            }
            // Backslashes in the path become forward slashes for use inside \includegraphics.
            filename = filename.Replace("\\", "/");
            string insText = "";
            string shortcutText = "";
            if (shortcut != "")
            {
                shortcutText = "[" + shortcut + "]";
            }
            if (type == 0) //Image
            { 
                insText = "\\begin{figure}[" + position + "!h]";
                if (centered)
                    insText += tabs + "  \\centering";
                if (filename != "")
                    insText += tabs + "    \\includegraphics[width=" + width + "\\textwidth]{" + filename + "}";
                if (caption != "")
                    insText += tabs + "  \\caption" + shortcutText + "{" + caption + "}";
                if (labeln != "")
                {
                    // The "fig:" prefix is applied for tables too when addTypesToLabel is set.
                    if (addTypesToLabel)
                        labeln = "fig:" + labeln;
                    insText += tabs + "  \\label{" + labeln + "}";
                }
                insText += tabs + "\\end{figure}";
            }
            else if (type == 1)//Table
            {
                insText = "\\begin{table}[H]  \\caption{" + caption + "}";
                if (filename != "")
                    insText += tabs + "    \\includegraphics[width=" + width + "\\textwidth]{" + filename + "}";
                if (labeln != "")
                {
                    if (addTypesToLabel)
                        labeln = "fig:" + labeln;
                    insText += tabs + "  \\label{" + labeln + "}";
                }
                insText += tabs + "\\end{table}";
            }
            insText = ReplaceTabsWithSpaces(insText);

            if (edit)
                ActiveEditor.Document.Replace(navigator.TagStart, (navigator.TagEnd - navigator.TagStart), insText);
            else
            {
                insText += "\n" + ReplaceTabsWithSpaces(tabs);
                ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, insText);
                ActiveEditor.SelectionStart = prevSelection + insText.Length;
                ActiveEditor.SelectionLength = 0;
            }
            navigator.refreshDoc(true);

            // Makes sure the package the block needs is loaded: graphicx for figures, array for
            // tables.
            if (type == 0)
                UpdatePackage("graphicx");
            else if (type == 1)
                UpdatePackage("array");
            ActiveEditorForm.saved = false;

            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }

        public void UpdatePackage(string p)
        {
            if (ActiveEditor == null)
                return;
            string usepackage = "\\usepackage{" + p + "}";
            if (ActiveEditor.Text.IndexOf(usepackage) == -1)
            {
                int ms = ActiveEditor.Text.IndexOf("\\documentclass");
                if (ms != -1)
                {
                    int me = ActiveEditor.Text.IndexOf("\n", ms);
                    ActiveEditor.Document.Insert(me, "\n" + usepackage);
                }
            }
        }

        public void InsertColor(System.Drawing.Color c, string cName)
        {
            if (ActiveEditor == null)
                return;

            // Each channel is divided by 255 into the 0 to 1 range, so 255 becomes 1. Commas are
            // turned into points so that cultures with a comma decimal separator still produce
            // LaTeX-readable numbers.
            string format = "#.##0";

            //[0;1]
            string rgbDefinition = "{rgb}{" + 
                (Convert.ToDouble(c.R) / 255).ToString(format).Replace(",", ".") + "," + 
                (Convert.ToDouble(c.G) / 255).ToString(format).Replace(",", ".") + "," + 
                (Convert.ToDouble(c.B) / 255).ToString(format).Replace(",", ".") + "}";

            // Wraps the selection in \textcolor{cName}, defines the colour before \begin{document}
            // if needed, then makes sure the color package is loaded.
            WrapSelection("textcolor{" + cName + "}", "", "", true);
            InsertLineIfMissing("\\definecolor{" + cName + "}" + rgbDefinition);
            UpdatePackage("color");

            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }

        /// <summary>
        /// Inserts line with a newline before \begin{document}, or at the very top when that marker
        /// is absent, unless the exact text already occurs. The selection start is moved forward by
        /// the inserted length. The editor is re-activated even when nothing was inserted.
        /// </summary>
        private void InsertLineIfMissing(string line)
        {
            if (ActiveEditor == null)
                return;
            if (ActiveEditor.Text.IndexOf(line) == -1)
            {
                int prevSelection = ActiveEditor.SelectionStart;
                int ms = ActiveEditor.Text.IndexOf("\\begin{document}");
                if (ms == -1)
                {
                    ActiveEditor.Document.Insert(0, line + "\n");
                }
                else
                {
                    ActiveEditor.Document.Insert(ms, line + "\n");
                }
                ActiveEditor.SelectionStart = prevSelection + line.Length + 1;
            }
            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }

        /// <summary>
        /// Builds a sectioning command with the label inside its braces. Example: sec "section",
        /// name "Intro", label "a" and addTypesToLabel set give "\section{Intro\label{sec:a}}". The
        /// edit flag chooses between replacing the navigator's tag range and inserting at the
        /// caret.
        /// </summary>
        public void InsertSection(string sec, string name, string label, bool edit)
        {
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show("Please open or create a new file first.", "No Open File Found", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            int prevSelection = ActiveEditor.TextArea.Caret.Offset;
            string labelnew = "";

            if (label != "")
            {
                if(addTypesToLabel)
                    label = "sec:" + label;
                labelnew = "\\label{" + label + "}";
            }

            string insText = "\\" + sec + "{" + name + labelnew + "}";
            if (edit)
                ActiveEditor.Document.Replace(navigator.TagStart, (navigator.TagEnd - navigator.TagStart), insText);
            else
            {
                ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, insText);
                ActiveEditor.SelectionStart = prevSelection + insText.Length;
                ActiveEditor.SelectionLength = 0;
            }

            navigator.refreshDoc(true);
            ActiveEditorForm.saved = false;

            new System.Threading.Thread(new System.Threading.ThreadStart(activateEditor)).Start();
        }

        /// <summary>
        /// Trims backslashes and braces from both ends to get the bare command name, so "\textbf{"
        /// becomes "textbf" and "_{" becomes "_" before WrapSelection adds its own syntax.
        /// </summary>
        private void InsertTag(string insertText, bool selection = true)
        {
            WrapSelection(insertText.Trim('\\', '{'), "", "", selection);
        }
	}
}
