/*
 * Shows search matches in a dockable panel. Find clears the list and collects either open
 * documents or file paths, depending on where. It then runs Search over each text and shows the
 * panel. Search steps through the text with TextUtil.FindMatch and adds one Hit per match, with
 * its offset, length, line number and trimmed line. A double-click, Enter or the jump menu passes
 * the selected Hit to Jump, which brings back or reopens its document and selects the match. The
 * copy menu puts the hits on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using Core;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Results.xaml
    /// </summary>
    public sealed partial class Results : DockableContent
    {
        MainWindow mainWindow;

        /// <summary>
        /// One match: in an open document (Doc) or in a file read from disk (Doc null).
        /// </summary>
        private sealed class Hit
        {
            public Document Doc;
            public string File;
            /// <summary>
            /// Offset and Length are in characters of the text that was searched.
            /// </summary>
            public int Offset;
            public int Length;
            /// <summary>
            /// One-based line number of the match start.
            /// </summary>
            public int Line;
            public string Text;

            public override string ToString()
            {
                // Shows only the file name without its folder. A document without a file name
                // shows its title instead.
                return (File != null ? Path.GetFileName(File) : Doc.Title) + "(" + Line + "): " + Text;
            }
        }

        public Results(MainWindow m)
        {
            InitializeComponent();
            mainWindow = m;
        }

        /// <summary>
        /// Lists every match of text. where: 1 the active document, 2 all open documents, 3 the
        /// active project's files, any other value the active document with the files it
        /// includes. An open file is searched in its editor, so unsaved changes count.
        /// </summary>
        public void Find(string text, bool wholeWord, bool matchCase, bool regex, int where)
        {
            resultList.Items.Clear();
            List<string> files = new List<string>();
            Document active = mainWindow.ActiveEditorForm;
            if (where == 2)
            {
                // Editors are searched directly, so documents that have no file name are included
                // too.
                foreach (Document d in mainWindow.MyDocuments)
                    Search(d, d.fileName, d.Editor.Text, text, wholeWord, matchCase, regex);
            }
            else if (where == 3 && mainWindow.ActiveProject != null)
            {
                PridelixProject project = mainWindow.ActiveProject;
                if (project.MasterFile != null)
                {
                    // The file tree is built before Files is read.
                    project.CreateFileTree();
                    files.Add(project.MasterFile.Filename);
                }
                files.AddRange(project.Files);
            }
            else if (where != 1 && active != null && active.fileName != null)
            {
                // A temporary project built from the active file supplies the files it includes.
                // If the active document has no file name, the last branch searches only that
                // document.
                PridelixProject tree = new PridelixProject(active.fileName, mainWindow.fileEncoding);
                files.Add(active.fileName);
                files.AddRange(tree.Files);
            }
            else if (active != null)
                Search(active, active.fileName, active.Editor.Text, text, wholeWord, matchCase, regex);

            // Distinct removes paths listed twice, such as a master file that is also in Files. It
            // compares case-sensitively, unlike OpenDocument.
            foreach (string f in files.Distinct())
            {
                // A path that is neither open nor on disk is skipped without a message.
                Document d = OpenDocument(f);
                if (d != null)
                    Search(d, f, d.Editor.Text, text, wholeWord, matchCase, regex);
                else if (File.Exists(f))
                    Search(null, f, File.ReadAllText(f, mainWindow.fileEncoding), text, wholeWord, matchCase, regex);
            }
            Show();
        }

        void Search(Document doc, string file, string content, string text, bool wholeWord, bool matchCase, bool regex)
        {
            int start = 0;
            int line = 1;
            int counted = 0;
            while (start <= content.Length)
            {
                Match m = TextUtil.FindMatch(content, text, start, matchCase, wholeWord, regex, false);
                // Also stops on an empty match. Its end would equal its start, so start would
                // never advance and the loop would not end.
                if (m == null || !m.Success || m.Length == 0)
                    break;
                for (; counted < m.Index; counted++)
                {
                    if (content[counted] == '\n')
                        line++;
                }
                // On the first line LastIndexOf gives -1, so ls becomes 0.
                int ls = content.LastIndexOf('\n', m.Index) + 1;
                int le = content.IndexOf('\n', m.Index);
                if (le == -1)
                    le = content.Length;
                resultList.Items.Add(new Hit { Doc = doc, File = file, Offset = m.Index, Length = m.Length, Line = line, Text = content.Substring(ls, le - ls).Trim() });
                // The next search begins after this match, so overlapping matches are not listed.
                start = m.Index + m.Length;
            }
        }

        Document OpenDocument(string file)
        {
            // Paths are compared ignoring case.
            return mainWindow.MyDocuments.FirstOrDefault(d => d.fileName != null && string.Equals(d.fileName, file, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Brings the match's document to the front, opening the file if it is not open (any
        /// more), and selects the match.
        /// </summary>
        void Jump(Hit h)
        {
            // The stored document is used only while it is still open. After it has been closed,
            // the hit falls back to its file.
            Document d = h.Doc != null && mainWindow.MyDocuments.Contains(h.Doc) ? h.Doc : null;
            if (d == null && h.File != null && File.Exists(h.File))
            {
                mainWindow.openFiles(h.File, 0);
                // openFiles does not return the document, so it is looked up again.
                d = OpenDocument(h.File);
            }
            if (d == null)
                return;
            d.Activate();
            // The document may have changed since the search.
            if (h.Offset + h.Length <= d.Editor.Text.Length)
            {
                d.Editor.Select(h.Offset, h.Length);
                d.Editor.ScrollTo(h.Line, 0);
            }
            new Thread(new ThreadStart(mainWindow.activateEditor)).Start();
        }

        private void resultList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (resultList.SelectedItem != null)
                Jump((Hit)resultList.SelectedItem);
        }

        private void resultList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && resultList.SelectedItem != null)
            {
                Jump((Hit)resultList.SelectedItem);
                e.Handled = true;
            }
        }

        private void jumpMenu_Click(object sender, RoutedEventArgs e)
        {
            // The jump menu reuses the double-click handler, which ignores its event arguments and
            // acts on the selected item.
            resultList_MouseDoubleClick(sender, null);
        }

        /// <summary>
        /// Copies the selected results, or all of them when none is selected, one per line.
        /// </summary>
        public void copyMenu_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, every result is copied.
            System.Collections.IList items = resultList.SelectedItems.Count > 0 ? resultList.SelectedItems : resultList.Items;
            if (items.Count == 0)
                return;
            string copyString = "";
            foreach (Hit h in items)
                copyString += (h.File != null ? h.File : h.Doc.Title) + "(" + h.Line + "): " + h.Text + "\r\n";
            Clipboard.SetText(copyString, TextDataFormat.UnicodeText);
            mainWindow.refreshPasteButton();
        }
    }
}
