/*
 * Turns dialog input into LaTeX source in the active editor and applies stored settings to
 * editors. The insert methods build a text string, which may be a wrapped command, an environment,
 * a list, table, matrix, title, bibliography block or definition. They take its indentation from
 * TabsInActiveLine, or, when an existing element is edited, from TabsBeforePosition at
 * navigator.TagStart. The text is then inserted at the caret or replaces the navigator's TagStart
 * to TagEnd range. The list, table, matrix and title inserts then refresh the navigator, clear the
 * form's saved flag and start activateEditor on a new thread. refreshSettings copies settings
 * values into window fields, loads a dictionary through loadSpell and calls refreshOptions and
 * refreshSpellChecker for each document outside the active project; refreshOptions pushes colors,
 * fonts, editor options, folding and width limits into one editor.
 */
using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Automation.Peers;
using System.Xml.Schema;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Pridelix.Properties;
using ICSharpCode.AvalonEdit;
using System.Windows.Forms;
using log4net;
using NHunspell;
using System.Runtime.CompilerServices;
using Pridelix.MDI;

namespace Pridelix
{
    public sealed partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Umschließt die Selektion bzw. fügt an der Cursorposition einen Befehl mit leerem Argument ein
        /// </summary>
        /// <param name="command">Der Name des Befehls</param>
        /// <param name="prefix">Der Text vor dem Befehl</param>
        /// <param name="suffix">Der Text nach der schließenden Klammer</param>
        /// <param name="backslash">Gibt an, ob dem Befehl ein Backslash vorangestellt wird</param>
        private void WrapSelection(string command, string prefix, string suffix, bool backslash = true)
        {
            string backslashText = "";
            if (backslash)
                backslashText = "\\";
            // For command "emph", an empty prefix and backslash true, opening is "\emph{"; the
            // closing brace and suffix are added after the argument.
            string opening = prefix + backslashText + command + "{";
            // With a selection, the selected text becomes the argument, so selecting "word" puts
            // "\emph{word}" in its place.
            if (ActiveEditor.SelectionLength > 0)
            {
                string wrapped = opening + ActiveEditor.SelectedText + "}" + suffix;
                ActiveEditor.SelectedText = wrapped;
                try
                {
                    // The caret is moved past the whole wrapped text; if setting this offset
                    // throws, the catch puts the caret at the end of the document instead.
                    ActiveEditor.CaretOffset = ActiveEditor.SelectionStart + wrapped.Length;
                }
                catch
                {
                    ActiveEditor.CaretOffset = ActiveEditor.Text.Length;
                }
                // Clearing the selection length leaves only a caret, so the wrapped text is not
                // left highlighted.
                ActiveEditor.SelectionLength = 0;
            }
            else
            {
                // Without a selection an empty argument is inserted, and the caret offset is saved
                // before the insert so the caret can be placed between the braces afterwards.
                int offset = ActiveEditor.TextArea.Caret.Offset;
                ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, opening + "}" + suffix);
                // The caret lands between the braces. For command "textbf" with no prefix inserted
                // at offset 10, opening is "\textbf{" (8 characters), so the caret goes to 18.
                ActiveEditor.SelectionStart = offset + opening.Length;
                ActiveEditor.SelectionLength = 0;
            }
            // Marks the document form as unsaved; the navigator is not refreshed here.
            ActiveEditorForm.saved = false;
        }

        /// <summary>
        /// Gibt die Zeilenumbruch-Einrückungen an der aktuellen Cursorposition zurück
        /// </summary>
        public string TabsInActiveLine()
        {
            // Without an active editor there is no caret line, so an empty indentation is
            // returned.
            if (ActiveEditor == null)
                return "";
            int num = 0;
            int startSearch;
            if (ActiveEditor.TextArea.Caret.Line == 1)
                startSearch = 0;
            else
                startSearch = ActiveEditor.Document.GetOffset(new ICSharpCode.AvalonEdit.Document.TextLocation(ActiveEditor.TextArea.Caret.Line, 0));
            // One indentation unit is a tab character, or the string from getSpaces when the
            // editor converts tabs to spaces.
            string tab = "\t";
            if (ActiveEditor.Options.ConvertTabsToSpaces)
                tab = getSpaces();
            // Each step searches for the next unit after the previous match, so every unit on the
            // caret's line is counted, not only leading ones. For a caret line "\t\tx", two units
            // are found, and the third search lands on a later line or returns -1.
            for (int index = ActiveEditor.Text.IndexOf(tab, startSearch); index != -1; index = ActiveEditor.Text.IndexOf(tab, index + tab.Length))
            {
                // An anchor at the match gives its line number; the first match on another line
                // ends the count.
                if (ActiveEditor.Document.CreateAnchor(index).Line != ActiveEditor.TextArea.Caret.Line)
                    break;
                ++num;
                // Stops once the match ends at the last character of the text, since no further
                // unit can follow it.
                if (ActiveEditor.Text.Length <= index + tab.Length)
                    break;
            }
            // The result holds one tab character per counted unit and is passed through
            // ReplaceTabsWithSpaces before it is returned.
            string str = "";
            for (int index = 0; index < num; ++index)
                str += "\t";
            return ReplaceTabsWithSpaces(str);
        }

        /// <summary>
        /// Gibt die Zeilenumbruch-Einrückungen bis zu einem bestimmten Wert an der aktuellen Cursorposition zurück
        /// </summary>
        public string TabsBeforePosition(int position)
        {
            if (ActiveEditor == null)
                return "";
            string tab = "\t";
            if (ActiveEditor.Options.ConvertTabsToSpaces)
                tab = getSpaces();
            string str = "";
            
            // Walks backwards from position one unit at a time and counts only units that directly
            // precede it. For text "ab\t\tc" and position 4, the checks at offsets 3 and 2 find
            // tabs and the check at offset 1 finds "b", so two tabs are returned. The loop
            // condition stops before any read below offset 0.
            for (int i = position; i >= tab.Length; i -= tab.Length)
            {
                if (ActiveEditor.Text.Substring(i - tab.Length, tab.Length) != tab)
                {
                    break;
                }
                else
                {
                    str += "\t";
                }

            }
            return ReplaceTabsWithSpaces(str);
        }

        /// <summary>
        /// Fügt eine vorhandene Environment in Abhängigkeit vom Cursorposition/Selektion ein
        /// </summary>
        /// <param name="Name">Der öffnende Text, z. B. "\begin{center}" oder "$$"; der schließende Text wird daraus abgeleitet</param>
        /// <param name="SelectInside">Gibt an, ob der Cursor in die Umgebung gepasst wird</param>
        private void WrapInEnvironment(string Name, bool SelectInside = true)
        {
            // Without an open document form a localized error box is shown and nothing is
            // inserted.
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show(Pridelix.Language.ioManager.GetString("noEditorFoundMessage"), Pridelix.Language.ioManager.GetString("noEditorFoundMessageBoxTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                // SelectInside is set to true here whatever the caller passed, so one unit of
                // inner indentation is added below.
                SelectInside = true;
                // The current line's indentation is reused for the lines of the environment so it
                // lines up with the surrounding text.
                string indentation = TabsInActiveLine();
                // The closing text is derived from Name. For "\begin{center}" the closing brace is
                // at index 13, so Substring(6, 8) yields "{center}" and end is "\end{center}". Any
                // other Name has "[" and "(" turned into "]" and ")", so "\[" closes with "\]" and
                // "$$" closes with "$$".
                string end = Name.StartsWith("\\begin{") ? "\\end" + Name.Substring(6, Name.IndexOf('}') - 5) : Name.Replace('[', ']').Replace('(', ')');
                string innerIndent = "";
                if (SelectInside)
                {
                    innerIndent = "\t";
                    // With tab conversion on, the inner unit goes through ReplaceTabsWithSpaces as
                    // well.
                    if (ActiveEditor.Options.ConvertTabsToSpaces)
                        innerIndent = ReplaceTabsWithSpaces(innerIndent);
                }
                if (ActiveEditor.SelectedText.Length > 0)
                {

                    // The selected text follows Name after the inner and outer indentation; each
                    // line break inside it is followed by the outer indentation and the inner
                    // unit, and end goes on a new line at the outer indentation.
                    string wrapped = Name + innerIndent + indentation + ActiveEditor.SelectedText.Replace("\r\n", "\r\n" + indentation + innerIndent) + "\r\n" + indentation + end;
                    ActiveEditor.SelectedText = wrapped;
                    // The selection is collapsed first, then SelectionStart is moved forward by
                    // the length of the wrapped text.
                    ActiveEditor.SelectionLength = 0;
                    ActiveEditor.SelectionStart = ActiveEditor.SelectionStart + wrapped.Length;
                }
                else
                {
                    // Without a selection an empty environment is inserted at the caret: Name,
                    // inner and outer indentation, a line break, then the outer indentation and
                    // end.
                    int offset = ActiveEditor.TextArea.Caret.Offset;
                    ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, Name + innerIndent + indentation + "\r\n" + indentation + end);
                    // The anchor sits right after the opening text and follows the text if it shifts.
                    // Its line and column place the caret inside the new environment.
                    ICSharpCode.AvalonEdit.Document.TextAnchor textAnchor = ActiveEditor.Document.CreateAnchor(offset + Name.Length);
                    ActiveEditor.TextArea.Caret.Line = textAnchor.Line;
                    if (SelectInside)
                    {
                        ActiveEditor.TextArea.Caret.Column = textAnchor.Column + 1;
                    }
                    else
                    {
                        ActiveEditor.TextArea.Caret.Column = textAnchor.Column - 1;
                    }
                    // The caret ends after the inserted indentation. For "\begin{x}" inserted at
                    // column 1, the anchor column is 10. With innerIndent "\t" and indentation empty, column 10
                    // + 1 becomes 11, and 11 + 0 + 1 - 1 stays 11.
                    ActiveEditor.TextArea.Caret.Column = ActiveEditor.TextArea.Caret.Column + indentation.Length + innerIndent.Length - 1;
                }
                // Both branches mark the form as unsaved; the navigator is not refreshed here.
                ActiveEditorForm.saved = false;
            }
        }

        /// <summary>
        /// Fügt eine Liste ein
        /// </summary>
        /// <param name="txt">Die Listenelemente, eines pro Zeile</param>
        /// <param name="numbered">Gibt an, ob die Liste nummeriert wird</param>
        /// <param name="label">Das interne Verweis</param>
        /// <param name="edit">Gibt an, ob eine bestehende Liste bearbeitet wird</param>
        public void InsertList(System.Windows.Forms.TextBox txt, bool numbered, string label, bool edit)
        {
            // Without an open document form only the error box is shown.
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show(Pridelix.Language.ioManager.GetString("noEditorFoundMessage"), Pridelix.Language.ioManager.GetString("noEditorFoundMessageBoxTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                // The caret offset is kept from before the insert so the caret can be set right
                // after the new text.
                int offset = ActiveEditor.TextArea.Caret.Offset;
                string tabsInActiveLine = TabsInActiveLine();
                // When an existing list is edited, its indentation comes from the tabs just before
                // navigator.TagStart rather than from the caret line.
                if (edit)
                    tabsInActiveLine = TabsBeforePosition(navigator.TagStart);
                string text;
                // The opening text depends on numbered; the text pieces of the list are fetched
                // from the string resources by number.
                if (numbered)
                    text = global::Core.StringResources.fc(13166);
                else
                    text = global::Core.StringResources.fc(13205);
                // Each line of the text box becomes one item line: indentation, the item resource
                // string, the line's text and a CRLF.
                for (int index = 0; index < txt.Lines.Length; ++index)
                    text = text + tabsInActiveLine + global::Core.StringResources.fc(13240) + txt.Lines[index] + "\r\n";
                // A label line is added only for a non-empty label; with addTypesToLabel set, a
                // resource string is put in front of the label first.
                if (label != "")
                {
                    if (addTypesToLabel)
                        label = global::Core.StringResources.fc(13255) + label;
                    text = text + tabsInActiveLine + "\\label{" + label + "}";
                }
                // Tab replacement runs on the body here, before the closing text and its
                // indentation are appended.
                text = ReplaceTabsWithSpaces(text);
                if (numbered)
                    text = text + tabsInActiveLine + global::Core.StringResources.fc(13264);
                else
                    text = text + tabsInActiveLine + global::Core.StringResources.fc(13295);
                // In edit mode the whole range from TagStart to TagEnd is replaced by the new
                // text; otherwise the text is inserted at the caret.
                if (edit)
                    ActiveEditor.Document.Replace(navigator.TagStart, navigator.TagEnd - navigator.TagStart, text);
                else
                {
                    // A new list gets a line break and the indentation after it, so the caret,
                    // placed at the end of the inserted text, sits on an indented line after the
                    // list.
                    text = text + "\r\n" + ReplaceTabsWithSpaces(tabsInActiveLine);
                    ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, text);
                    ActiveEditor.SelectionStart = offset + text.Length;
                    ActiveEditor.SelectionLength = 0;
                }
                // After either path the navigator rereads the document, the form is marked unsaved
                // and activateEditor runs on a separate thread.
                navigator.refreshDoc(true);
                ActiveEditorForm.saved = false;
                new Thread(new ThreadStart(activateEditor)).Start();
            }
        }

        /// <summary>
        /// Fügt eine Tabelle ein
        /// </summary>
        /// <param name="data">Die Tabellenelemente</param>
        /// <param name="border">Die Zeilenumrandung</param>
        /// <param name="align">Die Textausrichtung</param>
        /// <param name="cap">Die Beschriftung</param>
        /// <param name="lab">Das interne Verweis</param>
        /// <param name="position">Die Position der Tabelle</param>
        /// <param name="size">Die Größe der Tabelle</param>
        /// <param name="center">Gibt an, ob die Tabelle zentriert wird</param>
        /// <param name="special">Spezifizierte Parameter</param>
        /// <param name="edit">Gibt an, ob eine bestehende Tabelle bearbeitet wird</param>
        public void InsertTable(System.Windows.Forms.DataGridView data, int border, int align, string cap, string lab, string position, string size, bool center, string special, bool edit)
        {
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show(Pridelix.Language.ioManager.GetString("noEditorFoundMessage"), Pridelix.Language.ioManager.GetString("noEditorFoundMessageBoxTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                // The caret offset is saved before the insert so the caret can be moved past the
                // new table afterwards.
                int offset = ActiveEditor.TextArea.Caret.Offset;
                string tabsInActiveLine = TabsInActiveLine();
                // In edit mode the indentation comes from the tabs just before the existing table
                // at navigator.TagStart.
                if (edit)
                    tabsInActiveLine = TabsBeforePosition(navigator.TagStart);
                // A size equal to the localized "format" text is replaced with an empty string
                // before it goes into the tabular line.
                if (size == Pridelix.Language.ioManager.GetString("format"))
                    size = "";
                // The float gets position in brackets, so position "h" gives "\begin{table}[h]";
                // the centering command is added only when center is set.
                string insertText = "\\begin{table}[" + position + "]";
                if (center)
                    insertText = insertText + tabsInActiveLine + "\\centering";
                // size goes straight after "\begin{tabular}{" and is followed by a line break, the
                // indentation and a resource string; the column spec comes next and is closed with
                // "}".
                string textToTabular = insertText + tabsInActiveLine + "\\begin{tabular}{" + size + "\r\n";
                string textToColumns = textToTabular + tabsInActiveLine + global::Core.StringResources.fc(13369);
                // A non-null special replaces the generated column spec as given, and an empty
                // special still replaces it.
                if (special != null)
                {
                    textToColumns += special;
                }
                else
                {
                    // Borders 2 and 3 add vertical lines, borders 1 and 3 horizontal ones. align
                    // 0, 1 and 2 give l, c and r, and any other value adds no letter. Two columns
                    // with align 1 and border 3 give "|c|c|".
                    if (border == 2 || border == 3)
                        textToColumns += "|";
                    for (int index = 0; index < data.Columns.Count; ++index)
                    {
                        if (align == 0)
                            textToColumns += "l";
                        if (align == 1)
                            textToColumns += "c";
                        if (align == 2)
                            textToColumns += "r";
                        if (border == 2 || border == 3)
                            textToColumns += "|";
                    }
                }
                string textToRows = textToColumns + "}";
                if (border == 1 || border == 3)
                    textToRows = textToRows + tabsInActiveLine + "\\hline";
                // Rows whose cells are all null or empty are skipped, so blank rows of the grid do
                // not become table rows.
                for (int rowIndex = 0; rowIndex < data.Rows.Count; ++rowIndex)
                {
                    bool rowHasValue = false;
                    for (int index = 0; index < data.Columns.Count; ++index)
                    {
                        if (data.Rows[rowIndex].Cells[index].Value != null)
                        {
                            if (data.Rows[rowIndex].Cells[index].Value.ToString() != "")
                            {
                                rowHasValue = true;
                                break;
                            }
                        }
                    }
                    if (rowHasValue)
                    {
                        
                        for (int index = 0; index < data.Columns.Count; ++index)
                        {
                            // Cells are joined with " & ": the first is preceded by the
                            // indentation and a tab, the last has no separator, and a single
                            // column gets neither separator. Cells "a" and "b" become indentation,
                            // tab, "a & b".
                            if (data.Columns.Count == 1)
                                textToRows = textToRows + tabsInActiveLine + "\t" + data.Rows[rowIndex].Cells[index].Value;
                            else if (index == 0)
                                textToRows = textToRows + tabsInActiveLine + "\t" + data.Rows[rowIndex].Cells[index].Value + " & ";
                            else if (index < data.Columns.Count - 1)
                                textToRows = textToRows + data.Rows[rowIndex].Cells[index].Value + " & ";
                            else
                                textToRows = textToRows + data.Rows[rowIndex].Cells[index].Value;
                        }
                        // Each row ends with the LaTeX line break \\, followed by \hline when
                        // horizontal borders are on.
                        textToRows += " \\\\";
                        if (border == 1 || border == 3)
                            textToRows = textToRows + tabsInActiveLine + "\\hline";
                    }
                }
                string textToLabel = textToRows + tabsInActiveLine + "\\end{tabular}";
                // Caption and label lines are added only for non-empty strings; with
                // addTypesToLabel the label gets a resource prefix, as in InsertList.
                if (cap != "")
                    textToLabel = textToLabel + tabsInActiveLine + "\\caption{" + cap + "}";
                if (lab != "")
                {
                    if (addTypesToLabel)
                        lab = global::Core.StringResources.fc(13511) + lab;
                    textToLabel = textToLabel + tabsInActiveLine + "\\label{" + lab + "}";
                }
                string text = textToLabel + tabsInActiveLine + "\\end{table}";
                // The whole table, including its closing lines, passes through
                // ReplaceTabsWithSpaces before it is placed.
                text = ReplaceTabsWithSpaces(text);
                // In edit mode the old table between TagStart and TagEnd is replaced by the new
                // text.
                if (edit)
                    ActiveEditor.Document.Replace(navigator.TagStart, navigator.TagEnd - navigator.TagStart, text);
                else
                {
                    // A new table gets a line break and the indentation after it, and the caret
                    // goes to the end of that text, computed from the offset saved before the
                    // insert.
                    string textWithIndent = text + "\r\n" + ReplaceTabsWithSpaces(tabsInActiveLine);
                    ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, textWithIndent);
                    ActiveEditor.SelectionStart = offset + textWithIndent.Length;
                    ActiveEditor.SelectionLength = 0;
                }
                // As with lists, the navigator is refreshed, the form marked unsaved and
                // activateEditor started on a separate thread.
                navigator.refreshDoc(true);
                ActiveEditorForm.saved = false;
                new Thread(new ThreadStart(activateEditor)).Start();
            }
        }


        /// <summary>
        /// Fügt eine Matrix ein
        /// </summary>
        /// <param name="data">Die Matrixelemente</param>
        /// <param name="type">Der Matrixtyp</param>
        /// <param name="edit">Gibt an, ob eine bestehende Matrix bearbeitet wird</param>
        public void InsertMatrix(System.Windows.Forms.DataGridView data, int type, bool edit)
        {
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show(Pridelix.Language.ioManager.GetString("noEditorFoundMessage"), Pridelix.Language.ioManager.GetString("noEditorFoundMessageBoxTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                // The math insertion handler runs first with null sender and arguments; the caret
                // offset and indentation below are read after it has run.
                InsertMath_Click(null, null);
                int offset = ActiveEditor.TextArea.Caret.Offset;
                string text = "";
                string tabsInActiveLine = TabsInActiveLine();
                if (edit)
                    tabsInActiveLine = TabsBeforePosition(navigator.TagStart);
                // type 1, 2 and 3 choose braces, brackets and parentheses as \left and \right
                // delimiters; any other type gives a matrix without delimiters.
                if (type == 1)
                    text = text + "\\left\\{";
                else if (type == 2)
                    text = text + "\\left[";
                else if (type == 3)
                    text = text + "\\left(";
                string textToRows = text + "\\begin{matrix}";
                // As in InsertTable, rows with only null or empty cells are skipped.
                for (int rowIndex = 0; rowIndex < data.Rows.Count; ++rowIndex)
                {
                    bool rowHasValue = false;
                    for (int index = 0; index < data.Columns.Count; ++index)
                    {
                        if (data.Rows[rowIndex].Cells[index].Value != null)
                        {
                            if (data.Rows[rowIndex].Cells[index].Value.ToString() != "")
                            {
                                rowHasValue = true;
                                break;
                            }
                        }
                    }
                    if (rowHasValue)
                    {
                        for (int index = 0; index < data.Columns.Count; ++index)
                        {
                            // Unlike the table, each cell after the first is also preceded by a
                            // tab, so cells "1" and "2" give indentation, tab, "1 & ", tab, "2".
                            if (data.Columns.Count == 1)
                                textToRows = textToRows + tabsInActiveLine + "\t" + data.Rows[rowIndex].Cells[index].Value;
                            else if (index == 0)
                                textToRows = textToRows + tabsInActiveLine + "\t" + data.Rows[rowIndex].Cells[index].Value + " & ";
                            else if (index < data.Columns.Count - 1)
                                textToRows = textToRows + "\t" + data.Rows[rowIndex].Cells[index].Value + " & ";
                            else
                                textToRows = textToRows + "\t" + data.Rows[rowIndex].Cells[index].Value;
                        }
                        textToRows += " \\\\";
                    }
                }
                string textToEnd = textToRows + tabsInActiveLine + "\\end{matrix}";
                // The closing delimiter matches the opening one chosen from the same type value.
                if (type == 1)
                    textToEnd += "\\right\\}";
                else if (type == 2)
                    textToEnd += "\\right]";
                else if (type == 3)
                    textToEnd += "\\right)";
                // The finished matrix passes through ReplaceTabsWithSpaces; a new matrix gets no
                // trailing line break, and the caret goes to its end.
                string matrixText = ReplaceTabsWithSpaces(textToEnd);
                if (edit)
                    ActiveEditor.Document.Replace(navigator.TagStart, navigator.TagEnd - navigator.TagStart, matrixText);
                else
                {
                    ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, matrixText);
                    ActiveEditor.SelectionStart = offset + matrixText.Length;
                    ActiveEditor.SelectionLength = 0;
                }
                navigator.refreshDoc(true);
                ActiveEditorForm.saved = false;
                new Thread(new ThreadStart(activateEditor)).Start();
            }
        }

        /// <summary>
        /// Fügt einen ausgewählten Titel in ein <see cref="Document"/> ein
        /// </summary>
        /// <param name="insert">Der einzufügende Text</param>
        public void InsertTitle(string insert)
        {
            if (ActiveEditorForm == null)
            {
                System.Windows.Forms.MessageBox.Show(Pridelix.Language.ioManager.GetString("noEditorFoundMessage"), Pridelix.Language.ioManager.GetString("noEditorFoundMessageBoxTitle"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
            else
            {
                int offset = ActiveEditor.TextArea.Caret.Offset;
                // The insert position defaults to the caret; if the text contains
                // "\begin{document}", its first occurrence decides the position instead.
                string text = "\\begin{document}";
                int startIndex = ActiveEditor.Text.IndexOf(text);
                if (startIndex != -1)
                {
                    ICSharpCode.AvalonEdit.Document.DocumentLine beginLine = ActiveEditor.Document.GetLineByOffset(startIndex);
                    // EndOffset plus DelimiterLength is the first offset of the following line, so
                    // the title text goes directly under the line holding \begin{document}. If
                    // that line is the last one, DelimiterLength is 0 and the text is added at its
                    // end.
                    offset = beginLine.EndOffset + beginLine.DelimiterLength;
                }
                // insert is placed as given; no indentation or line break is added.
                ActiveEditor.Document.Insert(offset, insert);
                navigator.refreshDoc(true);
                ActiveEditorForm.saved = false;
                new Thread(new ThreadStart(activateEditor)).Start();
            }
        }

        /// <summary>
        /// Fügt den Block zum Einbinden einer Bibliographie ein
        /// </summary>
        /// <param name="file">Die .bib-Datei</param>
        /// <param name="style">Der Stil der Datei</param>
        public void InsertBib(string file, string style)
        {
            // The extension is removed by string replacement, so "refs.bib" becomes "refs", the
            // form \bibliography takes.
            file = file.Replace(new System.IO.FileInfo(file).Extension, "");
            // The two commands are joined with the current line's indentation between them.
            string str = "\\bibliography{" + file + "}" + TabsInActiveLine() + "\\bibliographystyle{" + style + "}";
            // The segment covers the current selection, so a selection is overwritten and an empty
            // selection means a plain insert at its start.
            ActiveEditor.Document.Replace(new ICSharpCode.AvalonEdit.Document.TextSegment()
            {
                StartOffset = ActiveEditor.SelectionStart,
                Length = ActiveEditor.SelectionLength,
                EndOffset = (ActiveEditor.SelectionStart + ActiveEditor.SelectionLength)
            }, str);
            // No navigator refresh happens here; the form is marked unsaved and activateEditor
            // runs on a separate thread.
            ActiveEditorForm.saved = false;
            new Thread(new ThreadStart(activateEditor)).Start();
        }

        /// <summary>
        /// Fügt ein neues Command-Snippet in das Dokument ein
        /// </summary>
        /// <param name="name">Der Name des Befehls</param>
        /// <param name="des">Die Beschreibung des Befehls</param>
        /// <param name="cmd">Der Inhalt des Befehls</param>
        /// <param name="param">Die Anzahl der Parameter des Befehls</param>
        /// <param name="type">Der Typ des Befehls, ob provides, renew oder new (0/1/2)</param>
        public void InsertCommand(string name, string des, string cmd, int param, int type)
        {
            // With no active editor nothing is inserted and no message is shown.
            if (ActiveEditor == null)
                return;
            string str = "\\";
            // type 0, 1 and 2 select \providecommand, \renewcommand and \newcommand.
            if (type == 0)
                str = str + "providecommand{\\" + name + "}";
            else if (type == 1)
                str = str + "renewcommand{\\" + name + "}";
            else if (type == 2)
                str = str + "newcommand{\\" + name + "}";
            // An argument count is written only when positive. Name "vec" with cmd "\mathbf{#1}",
            // param 1, type 2 and description "vector" gives "\newcommand{\vec}[1]{\mathbf{#1}} %
            // vector".
            if (param > 0)
                str = str + "[" + param.ToString() + "]";
            string text = str + "{" + cmd + "}";
            if (des != "")
                text = text + " % " + des;
            // The definition is inserted at the caret followed by a CRLF; the saved flag and the
            // navigator are left as they are.
            ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, text + "\r\n");
        }

        /// <summary>
        /// Fügt ein neues Environment-Snippet in das Dokument ein
        /// </summary>
        /// <param name="name">Der Name des Environments</param>
        /// <param name="des">Die Beschreibung des Environments</param>
        /// <param name="before">Der Inhalt des Environments vor der Einfügung</param>
        /// <param name="after">Der Inhalt des Environments nach der Einfügung</param>
        /// <param name="type">Der Typ des Environments, ob new, renew oder provides (0/1/2)</param>
        public void InsertEnvironment(string name, string des, string before, string after, int type)
        {
            // With no active editor the method returns without inserting anything.
            if (ActiveEditor == null)
                return;
            // \newenvironment is the default; type 1 and 2 switch to \renewenvironment and
            // \provideenvironment, and any other type keeps the default.
            string str = "\\newenvironment{" + name + "}";
            if (type == 1)
                str = "\\renewenvironment{" + name + "}";
            else if (type == 2)
                str = "\\provideenvironment{" + name + "}";
            string text = str + "{" + before + "}";
            // before and after become the two code arguments, so name "box", before
            // "\begin{center}", after "\end{center}" and type 0 give
            // "\newenvironment{box}{\begin{center}}{\end{center}}".
            string definition = text + "{" + after + "}";
            // A non-empty description is appended as a trailing LaTeX comment after " % ".
            if (des != "")
                definition = definition + " % " + des;
            ActiveEditor.Document.Insert(ActiveEditor.TextArea.Caret.Offset, definition + "\r\n");
        }

        /// <summary>
        /// Legt fest, welche Einstellungen von <see cref="settings"/> verwendet werden
        /// </summary>
        /// <param name="refreshSyncronizations">True, wenn die Synchoinisations-Einstellungen berücksichtigt werden sollen</param>
        public void refreshSettings(bool refreshSyncronizations = true)
        {           
            // Window opacity is set only when isWinHigherEq7 is true; a transparency of 20 gives
            // 1.0 - 0.2 = 0.8.
            if (isWinHigherEq7)
                dockingManager.Opacity = 1.0 - System.Convert.ToDouble(settings.getValue("transparency")) / 100.0;
            folding = System.Convert.ToBoolean(settings.getValue("folding"));
            texlivefolder = (string)settings.getValue("texlive");
            miktexfolder = (string)settings.getValue("miktex");
            sumatraDir = (string)settings.getValue("sumatra");
            // sumatraThere records whether the configured path exists as a file at the moment the
            // settings are read.
            if (File.Exists(sumatraDir))
                sumatraThere = true;
            else
                sumatraThere = false;
            sumatraShortcuts = Convert.ToBoolean(settings.getValue("shortcut"));
            addTypesToLabel = Convert.ToBoolean(settings.getValue("addtypestolabel"));
            dontCleanPdf = Convert.ToBoolean(settings.getValue("dontclean"));
            focusPdf = Convert.ToBoolean(settings.getValue("focuspdf"));
            pdfViewer = Convert.ToInt32(settings.getValue("pdfviewer"));
            hideConsole = Convert.ToBoolean(settings.getValue("highcontrast"));
            showToolBar = Convert.ToBoolean(settings.getValue("showToolbar"));
            customViewer = (string)settings.getValue("customviewer");
            nonstopmode = Convert.ToBoolean(settings.getValue("nonstopmode"));
            // The sync flags are reread only when the caller asks for it; passing false keeps
            // their current values.
            if (refreshSyncronizations)
            {
                syncProfiles = Convert.ToBoolean(settings.getValue("syncprofile"));
                syncScripts = Convert.ToBoolean(settings.getValue("syncscript"));
            }
            // If the stored encoding equals the localized ANSI name, the system default code page
            // is used; any other value selects UTF-8 without a byte order mark.
            if ((string)settings.getValue("encoding") == Pridelix.Language.ioManager.GetString("encodingAnsi"))
                fileEncoding = System.Text.Encoding.Default;
            else
                fileEncoding = new System.Text.UTF8Encoding(false);
            autoSave = Convert.ToBoolean(settings.getValue("autosave"));            
            // A timeout of 0 becomes an interval of 10; any other value is multiplied by 100, so
            // 50 gives 5000.
            int i = Convert.ToInt32(settings.getValue("autoSaveTimeout"));
            if (i == 0)
                autoSaveTime = 10;
            else
                autoSaveTime = i * 100;
            // The timer may not exist yet; when it does, its interval and enabled state follow the
            // new values.
            if (autoSaveTimer != null)
            {
                autoSaveTimer.Interval = autoSaveTime;
                autoSaveTimer.Enabled = autoSave;
            }

            // Liegt das aktive Dokument im aktiven Projekt, wird dessen Sprache verwendet
            if (ActiveProject != null && ActiveEditorForm != null && ActiveEditorForm.fileName != null && ActiveProject.HasFileInProject(ActiveEditorForm.fileName))
                spellLan = ActiveProject.Language;
            else
                spellLan = (string)settings.getValue("noproject");

            // loadSpell returns null when a dictionary file is missing, and that null is passed on
            // to the editors unchanged.
            SpellLanguage = loadSpell(spellLan);

            // Documents that belong to the active project are skipped; only documents outside it,
            // or every document when no project is active, get fresh options and dictionaries.
            foreach (Document content in this.MyDocuments)
            {
                if (ActiveProject == null || content.fileName == null || !ActiveProject.HasFileInProject(content.fileName))
                {
                    refreshOptions(content.textEditor); // Die Optionen der Dokumente ohne Projekt werden aktualisiert
                    refreshSpellChecker(content.textEditor, spellLan, SpellLanguage); // Die Wörterbücher der Dokumente ohne Projekt werden aktualisiert
                    if (content.fileName != null)
                    {
                        // Bibliography and .inl files keep their other options but have spell
                        // checking turned off after the dictionary update.
                        if (new System.IO.FileInfo(content.fileName).Extension == ".bib" || new System.IO.FileInfo(content.fileName).Extension == ".inl")
                        {
                            content.Editor.SpellChecking = false; // Die Rechtschreibprüfung wird für diese Dateitypen deaktiviert
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lädt das Hunspell-Wörterbuch für die angegebene Sprache.
        /// </summary>
        /// <param name="lan">Die Sprache des Wörterbuchs</param>
        public NHunspell.Hunspell loadSpell(string lan)
        {
            // Both the .aff and the .dic file must exist under addons\dictionaries of the
            // application path; for "de_DE" these are de_DE.aff and de_DE.dic. If either is
            // missing, null is returned instead of a Hunspell instance.
            if (!File.Exists(ApplicationPath + "\\addons\\dictionaries\\" + lan + ".aff") || !File.Exists(ApplicationPath + "\\addons\\dictionaries\\" + lan + ".dic"))
                return null;

            return new NHunspell.Hunspell(ApplicationPath + "\\addons\\dictionaries\\" + lan + ".aff", ApplicationPath + "\\addons\\dictionaries\\" + lan + ".dic");
        }

        /// <summary>
        /// Passt die Einstellungen der <see cref="PridelixTextEditor"/> an
        /// </summary>
        /// <param name="editor">Der <see cref="PridelixTextEditor"/>, dessen Einstellungen aktualisiert werden</param>
        public void refreshOptions(PridelixTextEditor editor)
        {
            // Colors are read by setting name and converted with settings.getColor; the numbered
            // comments mark the order in which the options are applied.
            System.Windows.Media.SolidColorBrush solidColorBrush = new System.Windows.Media.SolidColorBrush();
            ICSharpCode.AvalonEdit.Highlighting.HighlightingColor highlightingColor = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor();
            // "foreground"                 1
            solidColorBrush = new System.Windows.Media.SolidColorBrush();
            solidColorBrush.Color = settings.getColor((string)settings.getValue("foreground"));
            editor.TextArea.Foreground = solidColorBrush;
            // "background"                 2
            solidColorBrush = new System.Windows.Media.SolidColorBrush();
            solidColorBrush.Color = settings.getColor((string)settings.getValue("background"));
            editor.Background = solidColorBrush;
            // The background color is also stored in BackgroundColor, which SetLineColor receives
            // below together with ActiveLineColor.
            BackgroundColor = solidColorBrush.Color;
            // "selectionForeground"        3
            solidColorBrush = new System.Windows.Media.SolidColorBrush();
            solidColorBrush.Color = settings.getColor((string)settings.getValue("selectionForeground"));
            editor.TextArea.SelectionForeground = solidColorBrush;
            // "selectionBackground"        4
            solidColorBrush = new System.Windows.Media.SolidColorBrush();
            solidColorBrush.Color = settings.getColor((string)settings.getValue("selectionBackground"));
            editor.TextArea.SelectionBrush = solidColorBrush;
            // "BackslashForeground"        5
            highlightingColor = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor();
            highlightingColor.Foreground = new ICSharpCode.AvalonEdit.Highlighting.SimpleHighlightingBrush(settings.getColor((string)settings.getValue("BackslashForeground")));
            // The rule and span indices refer to positions in the editor's loaded highlighting
            // definition, in its main rule set and in the named "CommentSet"; changing their order
            // there changes which element gets each color.
            editor.SyntaxHighlighting.MainRuleSet.Rules[0].Color = highlightingColor;
            editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Rules[0].Color = highlightingColor;
            // "CommandForeground"          6
            highlightingColor = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor();
            highlightingColor.Foreground = new ICSharpCode.AvalonEdit.Highlighting.SimpleHighlightingBrush(settings.getColor((string)settings.getValue("CommandForeground")));
            editor.SyntaxHighlighting.MainRuleSet.Rules[1].Color = highlightingColor;
            // For spans, start, end and body share one color, set through a chained assignment.
            editor.SyntaxHighlighting.MainRuleSet.Spans[12].StartColor = (editor.SyntaxHighlighting.MainRuleSet.Spans[12].EndColor = (editor.SyntaxHighlighting.MainRuleSet.Spans[12].SpanColor = highlightingColor));
            editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[1].StartColor = (editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[1].EndColor = (editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[1].SpanColor = highlightingColor));
            editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Rules[1].Color = highlightingColor;
            // "ParameterForeground"        7
            highlightingColor = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor();
            highlightingColor.Foreground = new ICSharpCode.AvalonEdit.Highlighting.SimpleHighlightingBrush(settings.getColor((string)settings.getValue("ParameterForeground")));
            editor.SyntaxHighlighting.MainRuleSet.Rules[2].Color = highlightingColor;
            editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Rules[2].Color = highlightingColor;
            // "optParameterForeground"     8
            highlightingColor = new ICSharpCode.AvalonEdit.Highlighting.HighlightingColor();
            highlightingColor.Foreground = new ICSharpCode.AvalonEdit.Highlighting.SimpleHighlightingBrush(settings.getColor((string)settings.getValue("optParameterForeground")));
            editor.SyntaxHighlighting.MainRuleSet.Spans[0].StartColor = (editor.SyntaxHighlighting.MainRuleSet.Spans[0].EndColor = (editor.SyntaxHighlighting.MainRuleSet.Spans[0].SpanColor = highlightingColor));
            editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[0].StartColor = (editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[0].EndColor = (editor.SyntaxHighlighting.GetNamedRuleSet("CommentSet").Spans[0].SpanColor = highlightingColor));            
            // Selection Corner Radius      9
            ActiveLineColor = settings.getColor((string)settings.getValue("ActiveLineColor"));
            // SetLineColor must run after the background has been read, since it takes
            // BackgroundColor as its second argument.
            editor.SetLineColor(ActiveLineColor, BackgroundColor);
            editor.TextArea.SelectionCornerRadius = Convert.ToInt32((string)settings.getValue("cornerRadius"));
            // Schriftart                    10
            string fontFamily = (string)settings.getValue("fontfamily");
            // fontsize is parsed as an integer, so the stored value must be a whole number string.
            double fontSize = Convert.ToInt32((string)settings.getValue("fontsize"));
            editor.FontFamily = new System.Windows.Media.FontFamily(fontFamily);
            editor.FontSize = fontSize;
            // Einstellungen die unter Optienen zu finden sind
            editor.Options.ShowTabs = Convert.ToBoolean((string)settings.getValue("showTabs"));
            editor.Options.ShowSpaces = Convert.ToBoolean((string)settings.getValue("showSpaces"));
            editor.Options.ShowEndOfLine = Convert.ToBoolean((string)settings.getValue("showEndOfLine"));
            editor.ShowLineNumbers = Convert.ToBoolean((string)settings.getValue("showLineNumbers"));
            editor.HighlightBrackets = Convert.ToBoolean((string)settings.getValue("highlightBrackets"));
            editor.Options.IndentationSize = Convert.ToInt32((string)settings.getValue("indentSize"));
            editor.Options.ConvertTabsToSpaces = Convert.ToBoolean((string)settings.getValue("convertTabs"));
            // autoCompletion is stored on the window, not on the editor passed in.
            autoCompletion = Convert.ToBoolean((string)settings.getValue("autocompletion"));
            editor.WordWrap = Convert.ToBoolean((string)settings.getValue("wordWrap"));
            editor.Options.InheritWordWrapIndentation = true;

            // Code Folding aktualisieren
            if (!folding)
            {
                // With folding off, an installed folding manager is uninstalled and both
                // references are cleared, so a later call with folding on can install them again.
                if (editor.pridelixDocument != null && editor.pridelixDocument.foldingManager != null && editor.pridelixDocument.foldingStrategy != null)
                {
                    ICSharpCode.AvalonEdit.Folding.FoldingManager.Uninstall(editor.pridelixDocument.foldingManager);
                    editor.pridelixDocument.foldingManager = null;
                    editor.pridelixDocument.foldingStrategy = null;
                }
            }
            else
            {
                // With folding on and no manager present, a new TexFoldingStrategy and manager are
                // created, and the foldings are computed once for the current text.
                if (editor.pridelixDocument != null && editor.pridelixDocument.foldingManager == null && editor.pridelixDocument.foldingManager == null)
                {
                    editor.pridelixDocument.foldingStrategy = new TexFoldingStrategy();
                    editor.pridelixDocument.foldingManager = ICSharpCode.AvalonEdit.Folding.FoldingManager.Install(editor.TextArea);
                    editor.pridelixDocument.foldingStrategy.UpdateFoldings(editor.pridelixDocument.foldingManager, editor.Document);
                }
            }
            try
            {
                // Convert.ToInt32 of a null string gives 0, so a missing maxwidth setting means no
                // limit. A positive value caps the text view width and aligns it left; non-numeric
                // text throws and is only logged, leaving the previous width and alignment in
                // place.
                int number = System.Convert.ToInt32(settings.getValue("maxwidth") as string);
                if (number > 0)
                {
                    editor.TextArea.TextView.MaxWidth = number;
                    editor.TextArea.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;   
                }
                else
                {
                    editor.TextArea.TextView.MaxWidth = double.PositiveInfinity;
                    editor.TextArea.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                }
            }
            catch (Exception e)
            {
                log.Debug("maxwidth", e);
            }
            
            // autocompletiontype must hold at least three characters, each a digit; the first
            // three digits fill brackets[0] to brackets[2], so "101" gives 1, 0 and 1.
            string autocompletion = settings.getValue("autocompletiontype") as string;
            editor.brackets[0] = Convert.ToInt32(Convert.ToString(autocompletion[0]));
            editor.brackets[1] = Convert.ToInt32(Convert.ToString(autocompletion[1]));
            editor.brackets[2] = Convert.ToInt32(Convert.ToString(autocompletion[2]));
        }
    }
}
