/*
 * Builds the navigator tree for the active editor's LaTeX text. It finds section headings,
 * environments, figures, citations, bibliography resources and include/input commands with plain
 * string searches; for a .bib file it finds the entries instead. Each match becomes a ListItem
 * with start and end offsets, hierarchicalize nests the items by containment, and the result is
 * bound to treeView. Navigation, edit and delete find an item again in the current text through
 * getPositionOf and getPosition, which also leave its end offset in tagEnd, so generateMaster must
 * run first and tagEnd must be read right after. Expanded states are saved by item ID on editor
 * forms and restored after every rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;

using Core;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Navigator.xaml
    /// </summary>
    public sealed partial class Navigator : AvalonDock.DockableContent
    {
        /// <summary>
        /// Main window that supplies the active editor, form, project, file encoding and navigation
        /// helpers; every scan reads parent.ActiveEditor.Text.
        /// </summary>
        MainWindow parent;
        
        /// <summary>
        /// Top-level list currently bound to treeView; refreshAll replaces it with a fresh list on
        /// every rebuild.
        /// </summary>
        List<ListItem> items;
        /// <summary>
        /// Snapshot of treeView's top-level items in display order, filled by generateMaster and
        /// walked by getPositionOf when it locates a root item.
        /// </summary>
        List<ListItem> itemsMaster;

        /// <summary>
        /// Icons loaded once in the constructor; imgReference is the icon given to each entry of
        /// the references submenu.
        /// </summary>
        BitmapImage imgReference;
        BitmapImage imgSection;
        BitmapImage imgSubsection;
        BitmapImage imgSubsubsection;
        BitmapImage imgParagraph;

        /// <summary>
        /// Scratch dictionary shared by both getTreeState overloads: the TreeView overload creates
        /// a new instance and the List overload adds to whatever instance is current.
        /// </summary>
        Dictionary<string, bool> expandedEntries;

        /// <summary>
        /// Start offset of the item last located by OpenEdit or MenuItemDelete_Click; it stays -1
        /// until the first lookup.
        /// </summary>
        int tagStart = -1;
        public int TagStart { get { return tagStart; } }
        /// <summary>
        /// Exclusive end offset of the item last located, written by getPosition as a side effect.
        /// For a non-bibliography item that is not found, getPosition returns before changing it,
        /// so the value can still belong to an earlier lookup.
        /// </summary>
        int tagEnd = -1;
        public int TagEnd { get { return tagEnd; } }
        
        /// <summary> Constructor from class "Navigator" /// </summary>
        public Navigator(MainWindow m)
        {
            // The main window is stored before anything else, because the context-menu hook below
            // reads it.
            this.parent = m;
            InitializeComponent();

            W7TreeViewItemUtils.SetIsEnabled(treeView, true);
            // Visibility changes of the tree's context menu go to the main window's handler.
            treeContextMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(parent.contextMenu_IsVisibleChanged);

            // Icons come from the Pridelix assembly's resources through pack URIs.
            imgReference = new BitmapImage(new Uri("pack://application:,,,/Pridelix;component/tb_Journal.png", UriKind.RelativeOrAbsolute));
            imgSection = new BitmapImage(new Uri("pack://application:,,,/Pridelix;component/section.gif", UriKind.RelativeOrAbsolute));
            imgSubsection = new BitmapImage(new Uri("pack://application:,,,/Pridelix;component/subsection.gif", UriKind.RelativeOrAbsolute));
            imgSubsubsection = new BitmapImage(new Uri("pack://application:,,,/Pridelix;component/subsubsection.gif", UriKind.RelativeOrAbsolute));
            imgParagraph = new BitmapImage(new Uri("pack://application:,,,/Pridelix;component/paragraph.gif", UriKind.RelativeOrAbsolute));

            // The tree starts empty; the first real content is built by refreshAll.
            items = new List<ListItem>();
            WriteList(items);
        }

        /// <summary>
        /// Command prefixes searched for in the text; the doubled backslash gives a single one, so
        /// secStr is \section. labelStr and captionAltStr come from StringResources, and getLabel
        /// takes the label text to begin right after labelStr.Length characters.
        /// </summary>
        static readonly string secStr = "\\section";
        static readonly string subStr = "\\subsection";
        static readonly string subsubStr = "\\subsubsection";
        static readonly string beginStr = "\\begin";
        static readonly string endStr = "\\end";
        static readonly string labelStr = StringResources.fc(7558);
        static readonly string inStr = "\\input";
        static readonly string incStr = "\\include";
        static readonly string subfigStr = "\\subfigure";
        static readonly string captionStr = "\\caption{";
        static readonly string captionAltStr = StringResources.fc(135879);
        static readonly string citeStr = "\\cite";
        /// <summary>
        /// Entry types recognised in .bib files. createReferenceList maps each type to an ItemType
        /// by its index in this array, so the order here must match that if-chain. The text is
        /// matched after lowercasing, so the entries are lowercase.
        /// </summary>
        static readonly string[] literatureTypes = { "article",
                                     "book",
                                     "booklet", 
                                     "conference", 
                                     "inbook", 
                                     "incollection", 
                                     "inproceedings", 
                                     "manual", 
                                     "mastersthesis", 
                                     "misc", 
                                     "phdthesis", 
                                     "proceedings", 
                                     "techreport", 
                                     "unpublished",
                                     "collection",
                                     "patent"};

        private List<ListItem> createList()
        {
            // Picks the tree's content. An active .bib file yields its entries in file order
            // without nesting; otherwise the three toggle buttons choose which scanners run, and
            // their results are nested by hierarchicalize. It reads parent.ActiveEditor, so
            // callers must first check that an editor is open, as refreshAll does.
            List<ListItem> tmp = new List<ListItem>();
            // FileInfo.Extension includes the dot and the comparison is case-sensitive, so a file
            // ending in .BIB takes the LaTeX branch.
            if (parent.ActiveEditorForm != null && parent.ActiveEditorForm.fileName != null && new FileInfo(parent.ActiveEditorForm.fileName).Extension == ".bib") // if .bib open, then just display references
            {
                createReferenceList(tmp);
                tmp = chronologic(tmp);
                return tmp;
            }
            // The toggles are independent; with none checked the list stays empty and the tree
            // shows nothing.
            if (sectionsToggle.IsChecked.Value)
            {
                getHeadings(tmp);
            } if (floatsToggle.IsChecked.Value)
            {
                getElements(tmp);
                getComponents(tmp);
            } if (includesToggle.IsChecked.Value)
            {
                getConstants(tmp);
            }
            // Only items left at the top level come back; nested items are reachable through their
            // parents' Children.
            tmp = hierarchicalize(tmp);
            return tmp;
        }

        private List<ReportEntry> createReferenceList(string search)
        {
            // Finds every \cite{search} in the project's files on disk and reports the file path
            // and character offset of each. Only the exact form with the key alone in braces
            // matches, so for search "a" the text \cite{a,b} is not reported.
            List<string> files = getFileNamesUsedInProject();
            
            List<ReportEntry> returnList = new List<ReportEntry>();
            // For search "fig1" the pattern is \cite{fig1}.
            string itemString = citeStr + "{" + search + "}";
            foreach (string curFile in files)
            {
                // Files listed in the project but missing on disk are skipped without notice.
                if (File.Exists(curFile))
                {
                    // Each file is read whole with the main window's encoding, so the offsets are
                    // character offsets in that decoded text.
                    StreamReader reader = new StreamReader(curFile, parent.fileEncoding);
                    string text = reader.ReadToEnd();
                    reader.Close();
                    int index = 0;
                    while (true)
                    {
                        index = text.IndexOf(itemString, index);
                        if (index == -1) break;
                        returnList.Add(new ReportEntry { File = curFile, Position = index });
                        // Searching again from one past the match start also finds matches that
                        // overlap the previous one.
                        index++;
                    }
                }
            }
            return returnList;
        }
        
        private List<string> getFileNamesUsedInProject()
        {
            // Collects the files to search for references: the active project's list when a
            // project is active and either owns the active file or has its tab open; otherwise a
            // temporary project built from the active file. An empty list comes back when neither
            // case applies.
            List<string> files = new List<string>();
            if (parent.ActiveProject != null && ((parent.ActiveEditorForm != null && parent.ActiveEditorForm.fileName != null && parent.ActiveProject.HasFileInProject(parent.ActiveEditorForm.fileName)) || parent.ActiveProjectTab != null))
            {
                // this is for the case that the currently open editor form is part of a project... 
                files = parent.ActiveProject.Files;
                // When the project uses a master file, its name is appended after the project's
                // files.
                if (parent.ActiveProject.UseMasterFile)
                {
                    files.Add(parent.ActiveProject.MasterFile.Filename);
                }
            } 
            else if (parent.ActiveEditorForm != null && parent.ActiveEditorForm.fileName != null)
            {
                // A temporary project is built from the active file; CreateFileTree runs before
                // Files is read so the list holds the files it finds.
                PridelixProject tmpProject = new PridelixProject(parent.ActiveEditorForm.fileName, parent.fileEncoding);
                tmpProject.CreateFileTree();
                files = tmpProject.Files;
                if (tmpProject.UseMasterFile)
                {
                    files.Add(tmpProject.MasterFile.Filename);
                }
            }
            return files;
        }
        
        /// <summary>
        /// returns the index of the matching bracket to the one at start, in the given text. If no matching bracket is found, -1 is returned. 
        /// </summary>
        /// <param name="start">position of first relevant charater (has to be '{' or just before a '{')</param>
        /// <param name="text"></param>
        public static int matchingBracket(int start, string text, string type = "{}")
        {
            // Pairs brackets by position: it takes the first closer after start and, while an
            // opener lies before that closer, moves both to their next occurrences. start must be
            // just after the opening bracket, since an opener at start counts as a nested one.
            // Example: "{a{b}c}" with start 1 finds '}' at 4 and '{' at 2, then moves on to '}' at
            // 6 while no '{' remains, and returns 6. Unbalanced text returns -1.
            int index2 = text.IndexOf(type[1], start);
            if (index2 == -1)
                return -1;
            int index4 = text.IndexOf(type[0], start);
            while (index4 != -1 && index4 < index2)
            {
                index2 = text.IndexOf(type[1], index2 + 1);
                index4 = text.IndexOf(type[0], index4 + 1);
            }
            return index2;
        }

        int openBeforeStart = 0;
        public int matchingBracketTest(int start, string text, string type = "{}")
        {
            // Finds the closer with the same pairing as matchingBracket, then checks the current
            // line before start for brackets still open.
            int index2 = text.IndexOf(type[1], start);
            if (index2 == -1)
                return -1;
            int index4 = text.IndexOf(type[0], start);
            while (index4 != -1 && index4 < index2)
            {
                index2 = text.IndexOf(type[1], index2 + 1);
                index4 = text.IndexOf(type[0], index4 + 1);
            }
            if (start > 0 && index2 < text.Length + 1)
                openBeforeStart = 0;
            // Scans backward from start to the previous line break, adding one per opener and
            // subtracting one per closer; for "x{y" with start 3 the count rises by one.
            for (int i = start - 1; i >= 0; i--)
            {
                if (text[i] == '\r' || text[i] == '\n')
                    break;
                else if (text[i] == type[0])
                    openBeforeStart++;
                else if (text[i] == type[1])
                    openBeforeStart--;
            }
            // While openers before start remain counted, the search starts again just after the
            // closer that was found.
            if (openBeforeStart > 0 && index2 != -1)
                return matchingBracketTest(index2 + 1, text, type);
            return index2;
        }
        public static bool IsComment(int pos, string text)
        {
            // Walks back from pos, pos included, to the start of its line; the position counts as
            // commented when a '%' is met first. pos must be a valid index into text.
            for (int i = pos; i >= 0; i--)
            {
                if (text[i] == '\n' || text[i] == '\r') return false;
                if (text[i] == '%') return true;
            }
            return false;
        }

        /// <summary>
        /// get the label between x and y that does not belong to a nested environment
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private string getLabel(int x, int y)
        {
            // Returns the first label in [x, y) that is not inside a nested environment, reading
            // it from just after labelStr up to the next '}'. The nested span runs from the first
            // \begin{ after x to the last \end{ before y. Example: with x 0, y 100, \begin{ at 20
            // and the last \end{ at 60, a label at 40 is skipped and one at 70 is returned. It
            // returns null when nothing qualifies.
            string text = parent.ActiveEditor.Text;
            int index = text.IndexOf(labelStr, x);
            while (index != -1 && index < y)
            {
                // The label ends at the first '}' after it, even if that brace lies past y.
                int index2 = text.IndexOf('}', index);

                // check that the label is not inside a nested environment:
                int index3 = text.IndexOf(beginStr + '{', x + 1);
                int maxIndex3 = -1;
                if (index3 != -1 && index3 < y)
                {
                    int index3x = text.IndexOf(endStr + '{', index3);
                    while (index3x != -1 && index3x < y)
                    {
                        maxIndex3 = index3x;
                        index3x = text.IndexOf(endStr + '{', index3x + 1);
                    }
                }
                // A label is accepted when there is no nested span or when it lies before or after
                // it.
                if (maxIndex3 == -1 || index < index3 || index > maxIndex3)
                    return text.Substring(index + labelStr.Length, index2 - (index + labelStr.Length));
                else
                    index = text.IndexOf(labelStr, index + 1); // look for next label
            }
            return null;

        }

        /// <summary>
        /// adds all Headings to the list
        /// </summary>
        /// <param name="list"></param>
        private void getHeadings(List<ListItem> list)
        {
            // Runs the same scan twice, once for the brace form and once for the bracket form; for
            // \section[Short]{Long} the second pass lists "Short".
            getHeadingsVariant(list, secStr + '{', subStr + '{', subsubStr + '{', "{}");
            getHeadingsVariant(list, secStr + '[', subStr + '[', subsubStr + '[', "[]");
        }
        private int nextInstanceGH(string text, string element, int o)
        {
            // Returns the next occurrence of element at or after o that is not commented out and
            // whose three preceding characters are not \md, or -1 when none is left.
            int returnValue = text.IndexOf(element, o);
            while (returnValue != -1 && returnValue < text.Length)
            {
                if (!IsComment(returnValue, text))
                {
                    if (!(returnValue - 3 >= 0 && text.Substring(returnValue - 3, 3) == "\\md"))
                        return returnValue;
                }
                returnValue = text.IndexOf(element, returnValue + element.Length);
            }
            return returnValue;
        }

        private void getHeadingsVariant(List<ListItem> list, string section, string subsection, string subsubsection, string brackets)
        {
            // Lists sections, then the subsections inside each section's range, then the
            // subsubsections inside each subsection's range, in three nested loops. Each item's
            // EndPos is where the next heading of the same level starts, clipped to its parent's
            // end, and hierarchicalize uses that for containment.
            string text = parent.ActiveEditor.Text;
            // Occurrences of another command string from StringResources followed by the opening
            // bracket are rewritten to \section, so they are listed as sections.
            string altText = text.Replace(StringResources.fc(157338) + brackets[0], secStr + brackets[0]);

            int index = nextInstanceGH(altText, section, 0);
            // -2 marks that there is no section: the outer loop then runs once with a pretend
            // section covering the whole text, so subsections are still listed.
            if (index == -1)
                index = -2;
            while (index != -1 && index < altText.Length)
            {
                int index4;
                int endOfSection;
                // With no section, subsections are searched from the start and the pretend section
                // ends at the end of the text.
                if (index == -2)
                {
                    // no section found, look for subsections from the beginning
                    index4 = altText.IndexOf(subsection);
                    endOfSection = altText.Length;
                }
                else
                {
                    // Steps past the command so index is just after the opening bracket, where
                    // matchingBracket expects it.
                    index += section.Length;
                    int matchingBracketPos = matchingBracket(index, altText, brackets);
                    // An unclosed heading ends the whole scan; items already added stay in the
                    // list.
                    if (matchingBracketPos == -1)
                        return;
                    // A section ends where the next section starts, or at the end of the text.
                    int index2 = nextInstanceGH(altText, section, index);
                    if (index2 == -1)
                        index2 = altText.Length;
                    endOfSection = index2;
                    string labeltext = altText.Substring(index, matchingBracketPos - index);

                    // Example: "\section{Intro}" at 10 moves index to 19 (the prefix is 9
                    // characters) and finds '}' at 24, giving Text "Intro" and StartPos 10.
                    list.Add(new ListItem { Text = labeltext, Type = ItemType.Section, StartPos = index - section.Length, EndPos = index2, Label = getLabel(index, matchingBracketPos) });
                    index4 = nextInstanceGH(altText, subsection, index);
                }
                // now we got the start and end of this section, now look for a subsection

                if (index4 == -1) index4 = -2;
                // index3 keeps where the section's title starts (or -2) so the pretend subsection
                // can search from there; index then becomes the section's end and bounds the inner
                // loops.
                int index3 = index;
                index = endOfSection;

                while (index4 != -1 && index4 < index) // still within a section: subsections
                {
                    int index5;
                    int endOfSubsection;
                    if (index4 == -2)
                    {
                        // Without a real section, subsubsections are searched from the start of
                        // the text.
                        if (index3 != -2)
                            index5 = altText.IndexOf(subsubsection, index3);
                        else
                            index5 = altText.IndexOf(subsubsection);
                        // The pretend subsection spans to the section end, so its subsubsections
                        // are bounded by the section.
                        endOfSubsection = index;
                    }
                    else
                    {
                        // Steps past the subsection command to just after its opening bracket.
                        index4 += subsection.Length;
                        int matchingBracketPos = matchingBracket(index4, altText, brackets);
                        if (matchingBracketPos == -1)
                            return;
                        int index2 = nextInstanceGH(altText, subsection, index4);
                        // A subsection ends at the next subsection or at its section's end,
                        // whichever comes first.
                        if (index2 == -1 || index2 > index)
                            index2 = index;
                        endOfSubsection = index2;
                        string labeltext = altText.Substring(index4, matchingBracketPos - index4);

                        list.Add(new ListItem { Text = labeltext, Type = ItemType.Subsection, StartPos = index4 - subsection.Length, EndPos = index2, Label = getLabel(index4, matchingBracketPos) });
                        index5 = altText.IndexOf(subsubsection, index4);
                    }
                    // index4 now holds the subsection's end, which bounds the subsubsection loop
                    // and is also where the next subsection starts, so the outer inner-loop picks
                    // it up from there.
                    index4 = endOfSubsection;

                    while (index5 != -1 && index5 <= index4) // still within a subsection: subsubsections
                    {
                        index5 += subsubsection.Length;
                        int matchingBracketPos = matchingBracket(index5, altText, brackets);
                        if (matchingBracketPos == -1)
                            return;
                        // The search starts after the current command, so next is the following
                        // subsubsection; its position or the subsection end becomes this item's
                        // EndPos.
                        int next = altText.IndexOf(subsubsection, index5);
                        int index2 = next;
                        if (index2 == -1 || index2 > index4)
                            index2 = index4;

                        string labeltext = altText.Substring(index5, matchingBracketPos - index5);
                        list.Add(new ListItem { Text = labeltext, Type = ItemType.Subsubsection, StartPos = index5 - subsubsection.Length, EndPos = index2, Label = getLabel(index5, matchingBracketPos) });
                        // Continues from the next subsubsection; -1 ends the loop.
                        index5 = next;
                    }
                }
            }
        }
        /// <summary>
        /// add all 'special' Commands (equations, tables, abstract, quote, ...) 
        /// </summary>
        /// <param name="list">list to add things to</param>
        private void getElements(List<ListItem> list)
        {
            // Takes the environments from TexFoldingStrategy's foldings of the editor document and
            // reads each one's name from between the fold's opening \begin{ and its matching '}'.
            // Figures are left to getComponents, names without a mapping become Custom, and
            // Document items get no label.
            foreach (ICSharpCode.AvalonEdit.Folding.NewFolding fold in new TexFoldingStrategy().CreateNewFoldings(parent.ActiveEditor.Document))
            {
                // Assumes each fold starts with \begin{; startIndex is just after it, where
                // matchingBracket expects to start.
                int startIndex = fold.StartOffset + (beginStr + '{').Length;
                int index = matchingBracket(startIndex, parent.ActiveEditor.Text);
                if (index != -1)
                {
                    string type = parent.ActiveEditor.Text.Substring(startIndex, index - (startIndex));
                    // Only the literal name "figure" is skipped here.
                    if (type != "figure") // figures are handled by getComponents
                    {
                        ItemType it;
                        if (type == "equation") it = ItemType.Equation;
                        else if (type == "equation*") it = ItemType.Equation;
                        else if (type == "multline") it = ItemType.Equation;
                        else if (type == "multline*") it = ItemType.Equation;
                        else if (type == "eqnarray") it = ItemType.Equation;
                        else if (type == "eqnarray*") it = ItemType.Equation;
                        else if (type == "flushleft") it = ItemType.LeftAlign;
                        else if (type == "flushright") it = ItemType.RightAlign;
                        else if (type == "center") it = ItemType.CenterAlign;
                        else if (type == "justify") it = ItemType.Justify;
                        else if (type == StringResources.fc(157524)) it = ItemType.Table;
                        else if (type == "tabbing") it = ItemType.Tabbing;
                        else if (type == "quote") it = ItemType.Quote;
                        else if (type == "quotation") it = ItemType.Quote;
                        else if (type == "abstract") it = ItemType.Abstract;
                        else if (type == "document") it = ItemType.Document;
                        else if (type == "pmatrix") it = ItemType.Matrix;
                        else if (type == "bmatrix") it = ItemType.Matrix;
                        else if (type == "tabular") it = ItemType.Tabular;
                        else if (type == "itemize") it = ItemType.List;
                        else if (type == "description") it = ItemType.List;
                        else if (type == "enumerate") it = ItemType.List;
                        else if (type == "tiny") it = ItemType.SizeTiny;
                        else if (type == "small") it = ItemType.SizeSmall;
                        else if (type == "normalsize") it = ItemType.SizeNormal;
                        else if (type == "large") it = ItemType.SizeLarge;
                        else if (type == "huge") it = ItemType.SizeHuge;
                        else if (type == StringResources.fc(157576)) it = ItemType.Figure;

                        else it = ItemType.Custom;

                        // Labels are searched across the whole fold, with nested environments
                        // excluded by getLabel.
                        string label = null;
                      
                        if (it != ItemType.Document) label = getLabel(fold.StartOffset, fold.EndOffset);
                        string entryText = null;
                        // Tables show their caption; every other type, or a table without a
                        // caption, shows the environment name.
                        if (it == ItemType.Table) entryText = getTableTitle(fold.StartOffset, fold.EndOffset);
                        if (entryText == null) entryText = type;
                    
                        // Environment keeps the exact name so getPosition can search for the
                        // matching \begin{...} and \end{...}.
                        ListItem envElement = new ListItem { StartPos = fold.StartOffset, EndPos = fold.EndOffset, Text = entryText, Label = label, Type = it, Environment = type };
                        list.Add(envElement);
                    }
                }
            }
        }

        /// <summary>
        /// add all figure environments and their subfigures
        /// </summary>
        /// <param name="list"></param>
        private void getComponents(List<ListItem> list)
        {
            // Lists each \begin{figure} that is not commented out, with its caption as title, a
            // Subfigure item for each \subfigure before \end{figure}, and the figure's own label.
            string index1 = beginStr + '{' + "figure" + '}';
            string figureEnd = endStr + '{' + "figure" + '}';
            bool oldStyle = true;
            // index holds the match position plus one, so a failed search (-1) turns it into 0 and
            // ends the loop.
            int index = parent.ActiveEditor.Text.IndexOf(index1); index++;
            while (index != 0)
            {
                if (IsComment(index, parent.ActiveEditor.Text))
                {
                    // A commented figure is skipped by searching again from one past its match.
                    index = parent.ActiveEditor.Text.IndexOf(index1, index)+1;
                    continue;
                }
                // now look for the caption of the figure

                int index2 = parent.ActiveEditor.Text.IndexOf(captionAltStr, index);
                // The caption from captionAltStr is preferred when it lies before this figure's
                // end; otherwise captionStr is used.
                oldStyle = true;
                // an alternate caption behind this figure's end belongs to a later figure
                if (index2 == -1 || index2 > parent.ActiveEditor.Text.IndexOf(figureEnd, index))
                {
                    oldStyle = false;
                    index2 = parent.ActiveEditor.Text.IndexOf(captionStr, index); 
                }
                // Position of this figure's \end{figure}; it bounds the caption, subfigure and
                // label searches and becomes the figure's EndPos.
                int index3 = parent.ActiveEditor.Text.IndexOf(figureEnd, index);
                string title;
                // the caption has to be within the figure
                if (index2 != -1 && index3 != -1 && index2 < index3)
                {
                    // Both caption forms skip captionStr.Length characters to reach the caption
                    // text.
                    index2 += captionStr.Length;
                    int index4;
                    if (oldStyle)
                    {
                        // With the captionAltStr form the title ends at the first ']'.
                        index4 = parent.ActiveEditor.Text.IndexOf(']', index2);
                    }
                    else
                    {
                        // With the brace form the title ends at the '}' that matches the caption's
                        // brace, using the same pairing as matchingBracket.
                        index4 = parent.ActiveEditor.Text.IndexOf('}', index2);
                        // An unclosed caption ends the whole scan, so later figures are not
                        // listed.
                        if (index4 == -1)
                            return;
                        int index5 = parent.ActiveEditor.Text.IndexOf('{', index2);
                        while (index5 != -1 && index5 < index4)
                        {
                            index4 = parent.ActiveEditor.Text.IndexOf('}', index4 + 1);
                            index5 = parent.ActiveEditor.Text.IndexOf('{', index5 + 1);
                        }
                    }
                    if (index4 == -1) return;
                    title = parent.ActiveEditor.Text.Substring(index2, index4 - index2);
                }
                else
                {
                    // Shown when there is no caption inside the figure.
                    title = "(not found)";
                }
                // Collects the subfigure labels so the figure's own label can be told apart from
                // them.
                List<string> nestedList = new List<string>();

                string searchStr = subfigStr;
                // Each \subfigure before \end{figure} gives an item whose text runs from after the
                // command to the first ']'; "\subfigure[Left]{...}" gives "[Left".
                for (int index6 = parent.ActiveEditor.Text.IndexOf(searchStr, index); index6 != -1 && index6 < index3; index6 = parent.ActiveEditor.Text.IndexOf(searchStr, index6 + 1))
                {
                    int endSub = parent.ActiveEditor.Text.IndexOf("]", index6);
                    if (endSub != -1)
                    {
                        string subfigure = parent.ActiveEditor.Text.Substring(index6 + searchStr.Length, endSub - index6 - searchStr.Length);
                        int beginSub = parent.ActiveEditor.Text.IndexOf('{', endSub);
                        if (beginSub != -1)
                        {
                            // beginSub + 1 is just after the subfigure body's '{', and the
                            // matching '}' ends the range searched for the subfigure's label.
                            beginSub = matchingBracket(beginSub + 1, parent.ActiveEditor.Text);
                            if (beginSub != -1)
                            {
                                string label = getLabel(index6, beginSub);
                                if (label != null)
                                    nestedList.Add(label);
                                // A subfigure's EndPos is its ']' position, not the end of its
                                // body.
                                list.Add(new ListItem { Text = subfigure, Type = ItemType.Subfigure, EndPos = endSub, StartPos = index6, Label = label });
                            }
                        }
                    }
                }

                string label_ = null;
                // Steps through the label occurrences inside the figure and takes the first label
                // getLabel returns that is not a subfigure's label; label_ stays null when no
                // candidate is left.
                for (int j = index; j < index3; j = parent.ActiveEditor.Text.IndexOf(labelStr, j + 1))
                {
                    string test = getLabel(j + 1, index3);
                    bool exists = false;
                    foreach (string nestedItem in nestedList)
                    {
                        if (test == nestedItem)
                            exists = true;
                    }
                    if (!exists) { label_ = test; break; }
                }

                // StartPos is index - 1 because index was kept one past the match.
                ListItem figure = new ListItem { Text = title, Type = ItemType.Figure, EndPos = index3, StartPos = index - 1, Label = label_, Environment = "figure" };
                list.Add(figure);
                // Moves to the next figure; no further match makes index 0 and ends the loop.
                index = parent.ActiveEditor.Text.IndexOf(index1, index) + 1;
            }
        }

        /// <summary>
        /// add all cite, bibliography resource, include and input commands
        /// </summary>
        /// <param name="list"></param>
        private void getConstants(List<ListItem> list)
        {
            //  \cite 
            int index = parent.ActiveEditor.Text.IndexOf(citeStr); 
            // Any command that starts with \cite matches. Text runs from just after the prefix to
            // the next '}', so \cite{key} gives "{key" and \citep{k} gives "p{k"; StartPos is just
            // after the prefix.
            while (index != -1)
            {
                index += citeStr.Length;
                if (!IsComment(index, parent.ActiveEditor.Text))
                {
                    int index2 = parent.ActiveEditor.Text.IndexOf('}', index);
                    
                    if (index2 != -1)
                    {
                        list.Add(new ListItem { Text = parent.ActiveEditor.Text.Substring(index, index2 - index), Type = ItemType.Bibliography, EndPos = index2, StartPos = index });
                    }
                }
                // The search goes on from after the prefix, so the same match is not found twice.
                index = parent.ActiveEditor.Text.IndexOf(citeStr, index);
            }

            // \bibresources ... 

            index = parent.ActiveEditor.Text.IndexOf("\\addbibresource"); 
            while (index != -1)
            {
                // Each \addbibresource gives an item holding the text between its braces, with
                // StartPos at the '{'.
                if (!IsComment(index, parent.ActiveEditor.Text))
                {
                    index = parent.ActiveEditor.Text.IndexOf('{', index);
                    if (index == -1) break;
                    int end = parent.ActiveEditor.Text.IndexOf('}', index);

                    if (end != -1)
                    {
                        list.Add(new ListItem { Text = parent.ActiveEditor.Text.Substring(index + 1, end - index - 1), Type = ItemType.BibliographyResource, EndPos = end, StartPos = index });
                    }
                }
                // A commented occurrence leaves index at the command, so one is added before
                // searching again.
                index = parent.ActiveEditor.Text.IndexOf("\\addbibresource", index + 1);
            }

            // now look for input/include

            index = parent.ActiveEditor.Text.IndexOf(incStr); 
            // Any command that starts with \include matches. Text runs from after the prefix to
            // the next '}', so \include{ch1} gives "{ch1".
            while (index != -1)
            {
                index += incStr.Length;

                if (!IsComment(index, parent.ActiveEditor.Text))
                {
                    int index2 = parent.ActiveEditor.Text.IndexOf('}', index); 
                    if (index2 != -1)
                    {
                        list.Add(new ListItem { Text = parent.ActiveEditor.Text.Substring(index, index2 - index), Type = ItemType.Include, EndPos = index2, StartPos = index });
                    }
                }
                index = parent.ActiveEditor.Text.IndexOf(incStr, index);
            }
            index = parent.ActiveEditor.Text.IndexOf(inStr); 
            // The same scan for \input; occurrences written as \input[ are matched here too, since
            // they share the prefix.
            while (index != -1)
            {
                index += inStr.Length;

                if (!IsComment(index, parent.ActiveEditor.Text))
                {
                    int index2 = parent.ActiveEditor.Text.IndexOf('}', index);
                    
                    if (index2 != -1)
                    {
                        list.Add(new ListItem { Text = parent.ActiveEditor.Text.Substring(index, index2 - index), Type = ItemType.Input, EndPos = index2, StartPos = index });
                    }
                }
                index = parent.ActiveEditor.Text.IndexOf(inStr, index);
            }
            // For \input[ the text starts after the '[' and ends at the earliest of '}', ']' or a
            // space. 999999999 marks a character that was not found so Math.Min ignores it, and
            // the end of the text is used when none of the three occurs. Example: "\input[a b]"
            // gives "a".
            index = parent.ActiveEditor.Text.IndexOf(inStr + "["); 
            while (index != -1)
            {
                index += inStr.Length + 1;

                if (!IsComment(index, parent.ActiveEditor.Text))
                {
                    int v = parent.ActiveEditor.Text.IndexOf('}', index) == -1 ? 999999999 : parent.ActiveEditor.Text.IndexOf('}', index);
                    int w = parent.ActiveEditor.Text.IndexOf(']', index) == -1 ? 999999999 : parent.ActiveEditor.Text.IndexOf(']', index);
                    int a = parent.ActiveEditor.Text.IndexOf(' ', index) == -1 ? 999999999 : parent.ActiveEditor.Text.IndexOf(' ', index);
                    int min = Math.Min(v, Math.Min(w, a));
                    if (min != 999999999) v = min; else v = parent.ActiveEditor.Text.Length;


                    if (v != -1)
                    {
                        list.Add(new ListItem { Text = parent.ActiveEditor.Text.Substring(index, v - index), Type = ItemType.Input, EndPos = v, StartPos = index });
                    }
                }
                // Continues from after the '[' of the current match.
                index = parent.ActiveEditor.Text.IndexOf(inStr + "[", index);
            }
        }

        /// <summary>
        /// add bibkey ressources to references list
        /// </summary>
        /// <param name="list"></param>
        private void createReferenceList(List<ListItem> list)
        {
            // Matching is done on a lowercase copy so "@Article{" matches "article"; the positions
            // found there are used to cut the key from the original text, so the key keeps its
            // case.
            string text = parent.ActiveEditor.Text.ToLower();

            // find @xxx({ ....
            foreach (var lType in literatureTypes)
            {
                int index = text.IndexOf('@' + lType + '{'); ;
                while (index != -1)
                {
                    if (!IsComment(index, parent.ActiveEditor.Text))
                    {
                        // The key lies between "@type{" and the first comma. Example:
                        // "@Book{Knuth84, ..." with the '@' at 0 gives lType.Length + 2 = 6, the
                        // comma at 13, and the key "Knuth84".
                        int index2 = text.IndexOf(",", index);
                        if (index2 != -1)
                        {
                            string label = parent.ActiveEditor.Text.Substring(index + lType.Length + 2, index2 - index - lType.Length - 2);
                            // Braces are removed from the key.
                            label = label.Replace("{", "");
                            // now search for a closing "}" and store the bibkey as "label" and the indices in the source code (start/end)

                            int endBrace = matchingBracket(index + lType.Length + 2, text);
                            if (endBrace != -1)
                            {

                                // Maps the type by its index in literatureTypes; Book is the
                                // fallback.
                                ItemType it = ItemType.Book;
                                if (lType == literatureTypes[0])
                                    it = ItemType.Article;
                                else if (lType == literatureTypes[1])
                                    it = ItemType.Book;
                                else if (lType == literatureTypes[2])
                                    it = ItemType.Booklet;
                                else if (lType == literatureTypes[3])
                                    it = ItemType.Conference;
                                else if (lType == literatureTypes[4])
                                    it = ItemType.Inbook;
                                else if (lType == literatureTypes[5])
                                    it = ItemType.Incollection;
                                else if (lType == literatureTypes[6])
                                    it = ItemType.Inproceedings;
                                else if (lType == literatureTypes[7])
                                    it = ItemType.Manual;
                                else if (lType == literatureTypes[8])
                                    it = ItemType.Mastersthesis;
                                else if (lType == literatureTypes[9])
                                    it = ItemType.Misc;
                                else if (lType == literatureTypes[10])
                                    it = ItemType.Phdthesis;
                                else if (lType == literatureTypes[11])
                                    it = ItemType.Proceedings;
                                else if (lType == literatureTypes[12])
                                    it = ItemType.Techreport;
                                else if (lType == literatureTypes[13])
                                    it = ItemType.Unpublished;
                                else if (lType == literatureTypes[14])
                                    it = ItemType.Collection;
                                else if (lType == literatureTypes[15])
                                    it = ItemType.Patent;

                                list.Add(new ListItem { Text = label, Type = it, EndPos = endBrace, StartPos = index });
                            }
                        }
                    }
                    // Searching from one past the match finds the next entry of the same type.
                    index = text.IndexOf('@' + lType + '{', index + 1);
                }
            }
        }
        /// <summary>
        /// get the caption nested inside a table environment 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private string getTableTitle(int x, int y)
        {
            // Finds the first caption in [x, y) that is outside nested environments, using the
            // same span test as getLabel, and returns the text up to the next '}', or null when
            // none qualifies.
            string text = parent.ActiveEditor.Text; 
            int index = text.IndexOf(captionStr, x); 
            // captionAltStr is tried only when captionStr occurs nowhere at or after x.
            if (index == -1) index = text.IndexOf(captionAltStr, x); 
            while (index != -1 && index < y)
            {
                int index2 = text.IndexOf('}', index);

                int index3 = text.IndexOf(beginStr + '{', x + 1);
                int maxIndex3 = -1;
                if (index3 != -1 && index3 < y)
                {
                    int index3x = text.IndexOf(endStr + '{', index3);
                    while (index3x != -1 && index3x < y)
                    {
                        maxIndex3 = index3x;
                        index3x = text.IndexOf(endStr + '{', index3x + 1);
                    }
                }
                if (maxIndex3 == -1 || index < index3 || index > maxIndex3)
                    return text.Substring(index + captionStr.Length, index2 - (index + captionStr.Length));
                else
                    index = text.IndexOf(captionStr, index + 1);
            }
            return null;

        }
        /// <summary>
        /// sorts the list alphabetically
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<ListItem> alphabetic(List<ListItem> list)
        {
            // Sorts the given list in place by Text with string.CompareTo, a culture-sensitive
            // comparison, and returns the same list.
            list.Sort((a, b) => a.Text.CompareTo(b.Text));
            return list;
        }
        
        /// <summary>
        /// sorts the list by start position of the entries / how they appear in the file
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<ListItem> chronologic(List<ListItem> list)
        {
            // Sorts the given list in place by StartPos and returns it; List.Sort is not stable,
            // so items with equal StartPos may change order.
            list.Sort((a, b) => a.StartPos.CompareTo(b.StartPos));
            return list;
        }

        /// <summary>
        /// creates a hierarchical order of the elements. 
        /// </summary>
        /// <param name="list"></param>
        /// <param name="level">use this for the firstrun level</param>
        /// <returns></returns>
        public List<ListItem> hierarchicalize(List<ListItem> list, int level = 0)
        {
            // Sorts list in place by StartPos, then each item at the given level becomes a node.
            // Every other item at that level that starts after it and ends no later gets Level + 1
            // and the item as Parent, and those children are nested by a recursive call. Example:
            // section [0,100], subsection [20,60] and subsubsection [30,50] give section >
            // subsection > subsubsection.
            List<ListItem> newlist = new List<ListItem>();
            list.Sort((a, b) => a.StartPos.CompareTo(b.StartPos));
            foreach (ListItem item in list)
            {
                // Items claimed as children already carry level + 1, so this check skips them
                // later in the same loop.
                if (item.Level == level)
                {
                    newlist.Add(item);
                    List<ListItem> children = new List<ListItem>();

                    foreach (ListItem child in list)
                    {
                        if (child.Level == level)
                        {
                            // The strict > keeps an item from becoming its own child; two items
                            // that start at the same offset are never nested.
                            if (child.StartPos > item.StartPos && child.EndPos <= item.EndPos)
                            {
                                child.Level = level + 1;
                                child.Parent = item;
                                children.Add(child);
                            }
                        }
                    }
                    item.Children = hierarchicalize(children, level + 1);
                }
            }
            return newlist;
        }
        /// <summary>
        /// Returns the list of element(s) from which the tree is build.
        /// </summary>
        public List<ListItem> ListItems { get { return items; } }
        
        /// <summary>
        /// Creates a new tree from a given collection of ListItems
        /// </summary>
        /// <param name="list"></param>
        private void WriteList(List<ListItem> list)
        {
            // Binds the list as the tree's source; only this list's items appear at the top level.
            treeView.ItemsSource = list;
        }
        private void rightButtonDown(object sender, EventArgs e)
        {
            // Prepares the context menu for a right click: every entry is enabled only when an
            // item is selected, Edit only for the listed types, and the references submenu is
            // refilled with each \cite{label} for the selected item's label across the project
            // files.
            foreach (System.Windows.Controls.Control c in treeContextMenu.Items)
            {
                c.IsEnabled = (treeView.SelectedItem != null);
            }

            if (treeView.SelectedItem == null) return;
            
            ItemType targetType = (treeView.SelectedItem as ListItem).Type;
            
            if (targetType == ItemType.Figure ||
                    targetType == ItemType.Subfigure ||
                targetType == ItemType.Section ||
                    targetType == ItemType.Subsection ||
                    targetType == ItemType.Subsubsection ||

                    targetType == ItemType.Matrix ||
                    targetType == ItemType.Table ||
                    targetType == ItemType.Document
                )
                editMenuItem.IsEnabled = true;
            else
                editMenuItem.IsEnabled = false;

            referencesMenu.Items.Clear();
            referencesMenu.IsEnabled = false;
            // The submenu is reset on every right click before its entries are added.
            referencesMenu.Header = "Found up to 10 references: ";
            
            var label = ((ListItem)treeView.SelectedItem).Label;
            // Items without a label get no references, so the submenu stays disabled.
            if (label == null) return;

            var references = createReferenceList(label);

            foreach (ReportEntry mark in references)
            {
                // The header shows the file name and character offset; the stored label, position
                // and file are read by reference_Click.
                Reference newMark = new Reference() { Header = Path.GetFileName(mark.File) + " at " + mark.Position.ToString() + System.Environment.NewLine, label = label, position = mark.Position, file = mark.File, Padding = new Thickness(10, 2, 10, 2), Margin = new Thickness(0, 0, 0, 0), FontSize = 13.0, Icon = new Image() { Source = imgReference } };
                newMark.Click +=new RoutedEventHandler(reference_Click);
                int id = referencesMenu.Items.Add(newMark);
            }


            // The submenu is enabled only when at least one reference was found.
            if (referencesMenu.Items.Count > 0)
                referencesMenu.IsEnabled = true;
        }
        /// <summary>
        /// click event for reference for a label from the context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void reference_Click(object sender, RoutedEventArgs e)
        {
            // Opens the reference's file when the active editor is missing or shows another file,
            // then sets a zero-length selection at the reference and starts two threads, one
            // running activateEditor and one running delayedSelect.
            Reference mark = sender as Reference;
            int position = mark.position;
            if (parent.ActiveEditor == null || parent.ActiveEditorForm.fileName != mark.file)
            {
                // The lines below use parent.ActiveEditorForm, so they rely on openFiles making
                // the opened file the active form.
                int index = parent.openFiles(mark.file, 0);
            }
            // tmpStart is position + 4 (1 + 4 - 1); for a match at 100 it is 104.
            parent.ActiveEditorForm.tmpStart = position + '\\'.ToString().Length + "ref{".Length-1;

            parent.ActiveEditorForm.tmpLen = 0;

            new System.Threading.Thread(new System.Threading.ThreadStart(parent.activateEditor)).Start();
            new System.Threading.Thread(new System.Threading.ThreadStart(parent.ActiveEditorForm.delayedSelect)).Start();
        }


        private void previewRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its TreeViewItem and focuses it, which selects
            // it in WPF, so rightButtonDown sees the clicked item as selected. Clicks outside any
            // item are left unhandled.
            TreeViewItem treeViewItem = FindAnchestor<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;

            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                rightButtonDown(sender, e);
                e.Handled = true;
            }
        }

        static DependencyObject FindAnchestor<T>(DependencyObject current)
        {
            // Matches the exact runtime type, so subclasses of T are not found; returns null when
            // no ancestor matches.
            while (current != null && current.GetType() != typeof(T))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current;
        }

        private void goto_Click(object sender, RoutedEventArgs e)
        {
          
            // doubleClick never reads its event argument, so null is passed.
            doubleClick(sender, null);
        }

        private void previewDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The double click is marked handled after navigating, so it is not processed further.
            doubleClick(sender, e);
            e.Handled = true;
        }
        private void doubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Moves the caret to the selected item. Its position is found again in the current
            // text rather than taken from the stored StartPos.
            if (parent.ActiveEditor == null)
            {
                System.Windows.Forms.MessageBox.Show("No active file.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            if (treeView.SelectedItem == null)
            {
                return;
            }
            // getPositionOf walks itemsMaster for root items, so the snapshot is refreshed first.
            generateMaster();
            ListItem item = (ListItem)treeView.SelectedItem;
            
            int newOffset = getPositionOf(item);
            // When goTo reports false, the tree is rebuilt from the current text.
            var moved = parent.goTo(newOffset);
            if (!moved)
                refreshAll();
        }
        
        /// <summary>
        /// Generate a list of the top level items of the tree. 
        /// </summary>
        public void generateMaster()
        {
            // Copies the items shown at the top level of the tree, in display order.
            itemsMaster = new List<ListItem>();
            for (int i = 0; i < treeView.Items.Count; i++)
                itemsMaster.Add(treeView.Items[i] as ListItem);
        }
        /// <summary>
        /// get offset of element in current editor
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public int getPositionOf(ListItem t)
        {
            // Finds an item's current offset by searching the text again. A root item is found by
            // walking itemsMaster from the start, each search beginning one past the previous
            // item's offset, until t is reached. A child first finds its parent recursively, then
            // walks the parent's children the same way. Any search that fails makes the result -1.
            int curOffset;
            if (t.Parent != null)
            {
                int parentOffset = getPositionOf(t.Parent);
                if (parentOffset != -1)
                {
                    int curOffsetP = parentOffset;
                    // Counts subfigure siblings with the same Name as t, up to the current
                    // sibling, and passes the count to getPosition.
                    int subFigures = 0;
                    for (int i = 0; i < t.Parent.Children.Count; i++)
                    {
                        if (curOffsetP == -1) break;
                        if (t.Parent.Children[i].Type == ItemType.Subfigure)
                        {
                            if (t.Type == ItemType.Subfigure)
                            {
                                if (t.Parent.Children[i].Name == t.Name)
                                    subFigures++;
                            }
                        }
                        // Headings and the first child search from one past the current offset;
                        // other children search from the previous sibling's stored EndPos when
                        // that lies at or after the current offset.
                        if (i == 0 || t.Type == ItemType.Section || t.Type == ItemType.Subsection || t.Type == ItemType.Subsubsection || t.Parent.Children[i - 1].EndPos < curOffsetP)
                            curOffsetP = getPosition(t.Parent.Children[i], curOffsetP + 1);
                        else
                            curOffsetP = getPosition(t.Parent.Children[i], t.Parent.Children[i - 1].EndPos, subFigures);

                        // The last getPosition call is for t itself, so tagEnd belongs to t when
                        // the result is not -1.
                        if (t.Parent.Children[i] == t) break;
                    }
                    return curOffsetP;
                }
                else return -1;
            }
            curOffset = -1;
            for (int i = 0; i < itemsMaster.Count; i++)
            {
                // Once a search has failed the walk stops and -1 is returned.
                if (i > 0 && curOffset == -1) break;
                curOffset = getPosition(itemsMaster[i], curOffset + 1);
                if (itemsMaster[i] == t) break;
            }
            return curOffset;
        }

        #region do for every type of item
        /// <summary>
        /// find item in editor, 
        /// </summary>
        /// <param name="t">item to look for</param>
        /// <param name="start">from where to start the search</param>
        /// <param name="subCount">if this is an subelement what number is it?</param>
        /// <returns></returns>
        private int getPosition(ListItem t, int start = 0, int subCount = 1)
        {
            // Finds item t at or after start and records its end offset in tagEnd. Bibliography
            // entries are searched as "@type{key" or "@type[key" in a lowercase copy. Environments
            // are searched as \begin{name}, headings in their plain, starred and bracket forms,
            // and other items as their command prefix followed by Name and '}' (']' for
            // subfigures).
            int result = -1;
            // Every type at or after Article in ItemType order is treated as a .bib entry, found
            // through its ToolTipType and Text.
            if (t.Type >= ItemType.Article)
            {
                string textTmp = parent.ActiveEditor.Text.ToLower();
                result = textTmp.IndexOf('@'.ToString() + t.ToolTipType.ToLower() + '{' + t.Text.ToLower(), start);
                if (result == -1) result = textTmp.IndexOf('@'.ToString() + t.ToolTipType.ToLower() + '[' + t.Text.ToLower(), start);
                if (result != -1) tagEnd = matchingBracket(result + ('@'.ToString() + t.ToolTipType.ToLower() + '[' + t.Text).Length, textTmp);
                if (tagEnd != -1) tagEnd++;
                return result;
            }
            string prefix = null;
            switch (t.Type)
            {
                
                case ItemType.Section: prefix = secStr + '{'; break;
                case ItemType.Subsection: prefix = subStr + '{'; break;
                case ItemType.Subsubsection: prefix = subsubStr + '{'; break;
                case ItemType.Bibliography: prefix = citeStr; break;
                case ItemType.BibliographyResource: prefix = "{"; break;
                case ItemType.Include: prefix = incStr; break;
                case ItemType.Input: prefix = inStr; break;
                case ItemType.Subfigure: prefix = subfigStr; break;

                // Every other type, environments and figures included, is searched through
                // \begin{.
                default: prefix = beginStr + '{'; break;
            }
            if (prefix != null)
            {
                if (t.Environment == null)
                {
                    string stopType = "}";
                    if (t.Type == ItemType.Subfigure) stopType = "]";
                    // Items without an Environment are found by prefix, Name and the closing
                    // character.
                    result = parent.ActiveEditor.Text.IndexOf(prefix + t.Name + stopType, start);
                    if (result == -1)
                    {
                        if (t.Type == ItemType.Input)
                        {
                            // An \input that is not found is tried again in the \input[ form.
                            result = parent.ActiveEditor.Text.IndexOf(prefix.Replace("{", "[") + t.Name, start);
                        }
                    }
                }
                else
                {
                    // Environments are found by their exact \begin{name}.
                    result = parent.ActiveEditor.Text.IndexOf(prefix + t.Environment + '}', start);
                    if (t.Type == ItemType.Matrix)
                    {
                        result = parent.ActiveEditor.Text.IndexOf(prefix + t.Environment + '}', start);
                        if (result >= 6 && parent.ActiveEditor.Text.Length > result + 6 && parent.ActiveEditor.Text.Substring(result - 6, 5) == "mdseries")
                        {
                            result = result - 6;
                        }
                        else if (result >= 7 && parent.ActiveEditor.Text.Length > result + 8 && parent.ActiveEditor.Text.Substring(result - 7, 7) == "mdseries")
                        {
                            result = result - 7; 
                        }
                    }
                }
            } 
            if (t.Type == ItemType.Section || t.Type == ItemType.Subsubsection || t.Type == ItemType.Subsection)
            {
                string altPrefix = prefix;
                // Headings not found in the plain form are tried starred, then with a bracket
                // title, then starred with a bracket title; prefix keeps whichever form was tried
                // last.
                if (result == -1) { altPrefix = prefix.Replace("{", "*{"); result = parent.ActiveEditor.Text.IndexOf(altPrefix + t.Name + '}', start); }
                if (result == -1) { altPrefix = prefix.Replace("{", "["); result = parent.ActiveEditor.Text.IndexOf(altPrefix + t.Name + ']', start); }
                if (result == -1) { altPrefix = prefix.Replace("{", "*["); result = parent.ActiveEditor.Text.IndexOf(altPrefix + t.Name + ']', start); }
                // Walks back from the match through the same run of non-whitespace characters, and
                // each backslash met becomes the result, so it ends at the earliest backslash
                // before the match on that run. A result of -1 skips the loop.
                for (int i = result; i > 0; i--)
                {
                    if (parent.ActiveEditor.Text[i] == '\\')
                    {
                        result = i;
                    }
                    if (parent.ActiveEditor.Text[i] == '\n') break;
                    if (parent.ActiveEditor.Text[i] == ' ') break;
                    if (parent.ActiveEditor.Text[i] == '\t') break;
                }
                prefix = altPrefix;
            }

            if (result == -1)
                return result;
            if (prefix == beginStr+'{')
            {
                // Environments end just after their \end{name}; tagEnd is -1 when it is not found.
                tagEnd = parent.ActiveEditor.Text.IndexOf(endStr + '{' + t.Environment + '}', result);
                if (tagEnd != -1)
                {
                    tagEnd += (endStr + '{' + t.Environment + '}').Length;
                    if (t.Type == ItemType.Matrix)
                    {
                        if (parent.ActiveEditor.Text.Length >= tagEnd + 7 && parent.ActiveEditor.Text.Substring(tagEnd, 6) == "\\mdser")
                        {
                            tagEnd += 7;
                        }
                        else if (parent.ActiveEditor.Text.Length >= tagEnd + 8 && parent.ActiveEditor.Text.Substring(tagEnd, 8) == "\\mdseries")
                        {
                            tagEnd += 8;
                        }
                    }
                }
            }
            else if (t.Type == ItemType.Subfigure)
            {
                // A subfigure ends just after the brace that closes its body.
                int index2 = parent.ActiveEditor.Text.IndexOf('{', result);
                if (index2 != -1)
                {
                    int index3x = matchingBracket(index2 + 1, parent.ActiveEditor.Text);
                    if (index3x != -1)
                        tagEnd = index3x + 1;
                    else
                        tagEnd = -1;
                }
                else
                    tagEnd = -1;
            }
            else
            {
                // Other items end after the prefix, Name and a closing brace.
                tagEnd = result + (prefix + t.Name + '}').Length;
            }
            return result;
        }
        #endregion

        public void refreshDocChange()
        {
            // Saves the tree's expanded state on the form in parent.lastOpenedDoc, then rebuilds
            // for the active editor, whose own saved state is restored.
            if (parent.ActiveEditor == null) return;
            if (parent.lastOpenedDoc != null)
                parent.lastOpenedDoc.treeViewState = getTreeState(treeView);
            refreshAll();
        }
        public void refreshDoc(bool saveState = true)
        {
            // Sets parent.refreshFolding and, unless saveState is false, saves the current
            // expanded state on the active form so the rebuild keeps it.
            if (parent.ActiveEditor == null) return;
            parent.refreshFolding = true;
            if (saveState)
            {
                parent.ActiveEditorForm.treeViewState = getTreeState(treeView);
            }
            refreshAll();
        }
        public void refreshAll()
        {
            // Rebuilds the list and binds it; with no editor, the current list is emptied instead.
            if (parent.ActiveEditor == null)
            {

                // The emptied list is the one already bound, and List<T> raises no change
                // notifications, so the view's Refresh below is what makes the tree show it empty.
                items.Clear();
                WriteList(items);
                CollectionViewSource.GetDefaultView(treeView.ItemsSource).Refresh();
                return;
            }
            items = createList();
            WriteList(items);
            // Expanded states saved on the active form are applied to the new items by ID.
            if (parent.ActiveEditorForm.treeViewState != null)
            {
                setTreeState(treeView, parent.ActiveEditorForm.treeViewState);
            }
            CollectionViewSource.GetDefaultView(treeView.ItemsSource).Refresh();
        }
        #region get/set method for the treeviews expanded states
        private Dictionary<string, bool> getTreeState(System.Windows.Controls.TreeView t)
        {
            // Records IsExpanded by ID for every item that has children, at all levels; when an ID
            // repeats, the first value is kept.
            expandedEntries = new Dictionary<string, bool>();

            for (int i = 0; i < t.Items.Count; i++)
            {
                if (((ListItem)t.Items[i]).Children != null)
                {
                    if (((ListItem)t.Items[i]).Children.Count > 0)
                    {
                        if (!expandedEntries.ContainsKey(((ListItem)t.Items[i]).ID))
                        {
                            expandedEntries.Add(((ListItem)t.Items[i]).ID, ((ListItem)t.Items[i]).IsExpanded);
                        }
                        getTreeState(((ListItem)t.Items[i]).Children);
                    }
                }
            }
            return expandedEntries;
        }
        private void getTreeState(List<ListItem> t)
        {
            // Adds to the dictionary created by the TreeView overload, so it must only run after
            // that one.
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Children != null)
                {
                    if (t[i].Children.Count > 0)
                    {
                        if (!expandedEntries.ContainsKey(t[i].ID))
                        {
                            expandedEntries.Add(t[i].ID, t[i].IsExpanded);
                        }
                    }
                    getTreeState(t[i].Children);
                }
            }
        }
        private void setTreeState(System.Windows.Controls.TreeView t, Dictionary<string, bool> treeState)
        {
            // Sets IsExpanded on each item whose ID has an entry and descends only into such
            // items; items without an entry and their subtrees are left unchanged.
            for (int i = 0; i < t.Items.Count; i++)
            {
                if (treeState.ContainsKey(((ListItem)t.Items[i]).ID))
                {
                    if (treeState[((ListItem)t.Items[i]).ID])
                    {
                        ((ListItem)t.Items[i]).IsExpanded = true;
                    }
                    else
                    {
                        ((ListItem)t.Items[i]).IsExpanded = false;
                    }
                    if (((ListItem)t.Items[i]).Children != null)
                    {
                        setTreeState(((ListItem)t.Items[i]).Children, treeState);
                    }
                }
            }
        }
        private void setTreeState(List<ListItem> t, Dictionary<string, bool> treeState)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (treeState.ContainsKey(t[i].ID))
                {
                    if (treeState[t[i].ID])
                    {
                        t[i].IsExpanded = true;
                    }
                    else
                    {
                        t[i].IsExpanded = false;
                    }
                    if (t[i].Children != null)
                    {
                        setTreeState(t[i].Children, treeState);
                    }
                }
            }
        }
        #endregion
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Saves the expanded state and rebuilds the tree.
            refreshDoc();
        }
        public void MenuItemEdit_Click(object sender, RoutedEventArgs e)
        {
            if (treeView.SelectedItem != null)
            {
                OpenEdit(treeView.SelectedItem as ListItem);
            }
        }
        public void OpenEdit(ListItem l)
        {
            
            // Finds the item again, then opens the dialog for its type with the source text from
            // tagStart to tagEnd. Sections pass levels 2, 3 and 4 with their label and title
            // instead, and Document opens the document header dialog. Types without a case do
            // nothing.
            if (l == null) return;
            generateMaster();
            tagStart = getPositionOf(l);
            // A failed lookup, or a stale tagEnd lying before tagStart, shows a hint and rebuilds
            // the tree instead of opening a dialog.
            if (tagStart == -1 || tagEnd == -1 || tagStart > tagEnd)
            {
                System.Windows.Forms.MessageBox.Show("Unknown Location. Refreshed navigator.", "Hint", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                refreshDoc();
            }
            else
            {
                switch (l.Type)
                {
                    case (ItemType.Document):
                        
                        parent.DocumentHeader_Click(null, null);
                        break;
                    case (ItemType.Table):
                        new Table(parent, true, parent.ActiveEditor.Text.Substring(tagStart, tagEnd - tagStart)).ShowDialog();
                        break;
                    case (ItemType.Figure):
                        new Figure("", "", parent, false, parent.ActiveEditor.Text.Substring(tagStart, tagEnd - tagStart)).ShowDialog();
                        break;
                    case (ItemType.Subfigure):
                        new Figure("", "", parent, false, parent.ActiveEditor.Text.Substring(tagStart, tagEnd - tagStart)).ShowDialog();
                        break;
                    case (ItemType.List):
                        new ListInsert(false, parent, parent.ActiveEditor.Text.Substring(tagStart, tagEnd - tagStart)).ShowDialog();
                        break;
                    case (ItemType.Section):
                        new Section(parent, 2, l.Label, l.Text).ShowDialog();
                        break;
                    case (ItemType.Subsection):
                        new Section(parent, 3, l.Label, l.Text).ShowDialog();
                        break;
                    case (ItemType.Subsubsection):
                        new Section(parent, 4, l.Label, l.Text).ShowDialog();
                        break;
                    case (ItemType.Matrix):
                        new MatrixInsert(parent, parent.ActiveEditor.Text.Substring(tagStart, tagEnd - tagStart)).ShowDialog();
                        break;
                }
            }
        }
        public void MenuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            // Finds the selected item again and removes the text from tagStart to tagEnd from the
            // document in one replacement, then rebuilds the tree.
            ListItem l = treeView.SelectedItem as ListItem;
            if (l == null) return;
            generateMaster();
            tagStart = getPositionOf(l);
            if (tagStart == -1 || tagEnd == -1 || tagStart > tagEnd)
            {
                System.Windows.Forms.MessageBox.Show("Unknown Location. Refreshed navigator.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                refreshDoc();
                return;
            }
            else
            {
                parent.ActiveEditor.Document.Replace(tagStart, tagEnd - tagStart, "");
                refreshDoc();
            }
        }
        private void expand_Click(object sender, RoutedEventArgs e) { Expand(); }

        public void Expand()
        {
            // Expands every item at all levels, swaps the expand and collapse buttons, and saves
            // the state on the form in parent.lastOpenedDoc.
            foreach (object item in treeView.Items)
            {
                ListItem treeViewItem = item as ListItem;
                if (treeViewItem != null)

                {
                    
                    ExpandSubTree(treeViewItem, true);
                    
                    treeViewItem.IsExpanded = true;
                    
                }
            }
            expandButton.Visibility = Visibility.Collapsed;
            collapseButton.Visibility = Visibility.Visible;
            if (parent.lastOpenedDoc != null)
                parent.lastOpenedDoc.treeViewState = getTreeState(treeView);
        }
        private void collapse_Click(object sender, RoutedEventArgs e) { Collapse(); }
        
        public void Collapse()
        {
            // Collapses every item at all levels, swaps the buttons back, and saves the state on
            // the form in parent.lastOpenedDoc.
            foreach (object item in treeView.Items)
            {
                ListItem treeViewItem = item as ListItem;
                if (treeViewItem != null)
                {
                    ExpandSubTree(treeViewItem, false);
                    treeViewItem.IsExpanded = false;
                }
            }
            expandButton.Visibility = Visibility.Visible;
            collapseButton.Visibility = Visibility.Collapsed;
            if (parent.lastOpenedDoc != null)
                parent.lastOpenedDoc.treeViewState = getTreeState(treeView);
        }
        private void ExpandSubTree(ListItem treeViewItem, bool expand)
        {
            // Recursively applies expand to all descendants, deepest items first; items without
            // children end the recursion.
            if (treeViewItem.Children == null) return;

            foreach (object item in treeViewItem.Children)
            {
                ListItem subitem = item as ListItem;
                if (subitem != null)
                {
                    ExpandSubTree(subitem, expand);
                    subitem.IsExpanded = expand;
                }
            }
        }
    }
} 
