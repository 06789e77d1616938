/*
 * Models a LaTeX project for the editor. A project has a master file, and the tree of .tex, .tikz,
 * .bib and image files that hang from it is rebuilt by scanning the LaTeX source for input-style
 * commands. The project can be saved to and loaded from an XML project file that records the
 * master file and the open editor tabs. HasFileInProject walks that tree to decide which open
 * documents belong to the project, and both saving and language switching depend on it.
 * OpenProject returns encoded tab entries for the caller to reopen. PridelixSettings keeps
 * settings as strings in the current user's registry and converts colors to and from an "R,G,B"
 * form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Drawing;
using AvalonDock;
using Pridelix.MDI;

namespace Pridelix
{
    /// <summary>
    /// Holds one project's state: its name, compiler, language, optional master file and the flat
    /// list of files found under it. The tree in MasterFile is filled only by CreateFileTree, so
    /// HasFileInProject sees no children until a tree build has run.
    /// </summary>
    public sealed class PridelixProject
    {
        /// <summary>
        /// Path of the XML project file. SaveProject(dockPanel) only writes when this is set, and
        /// OpenProject resolves relative entries against its directory.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Set true after a successful save or load. ChangeLanguage sets it to its argument, which
        /// is false by default.
        /// </summary>
        public bool Saved;
        /// <summary>
        /// Whether MasterFile is in use. It controls whether SaveProject writes a MasterFile
        /// element and whether OpenProject rebuilds the tree.
        /// </summary>
        public bool UseMasterFile;
        public bool EnableSpellCheckerInMasterFile;
        /// <summary>
        /// Flat list of every path the last tree build found, including .bib and .tikz paths, in
        /// discovery order. A file referenced twice appears twice.
        /// </summary>
        public List<string> Files;

        private System.Text.Encoding enc;

        public LatexFile MasterFile;
        public List<string> CustomCommands;
        public List<string> CustomEnvironments;
        /// <summary>
        /// Counts down once per existing file parsed in one tree build, so a file that includes
        /// itself or a cycle of includes cannot recurse without end.
        /// </summary>
        private int visitBudget;
        public string Compiler = "";
        public string Language = "";
        public string ProjectName = "";
        private string currentStream = "";

        /// <summary>
        /// Creates an empty project with no master file. MasterFile stays null, so HasFileInProject
        /// returns false for every name until a master is set.
        /// </summary>
        public PridelixProject(System.Text.Encoding enc)
        {
            ProjectName = "newproject";
            Files = new List<string>();
            UseMasterFile = false;

            this.enc = enc;
        }

        /// <summary>
        /// Creates a master-file project and builds its file tree at once. The tree build reads the
        /// master from disk, but a missing master file only leaves the tree empty.
        /// </summary>
        public PridelixProject(string masterfile, System.Text.Encoding enc)
        {
            UseMasterFile = true;
            // findProjectname runs before MasterFile is assigned, so it only sees the text already
            // held in currentStream.
            ProjectName = findProjectname();
            this.enc = enc;
            MasterFile = new LatexFile(masterfile);
            CreateFileTree();
        }

        /// <summary>
        /// The constants ending in '{' are matched together with the brace. The others are matched
        /// as name prefixes, and each of their loops finds the start and end of the file name
        /// separately.
        /// </summary>
        private static readonly string INPUT_DEFINITION = "\\input{";
        private static readonly string INCLUDE_DEFINITION = "\\include{";
        private static readonly string SUBFILEGIVEN_DEFINITION = "\\subfile";
        private static readonly string LSTINPUTLISTING_DEFINITION = "\\lstinputlisting";
        private static readonly string BIBLIOGRAPHY_DEFINITION = "\\bibliography{";
        private static readonly string ADDBIBRESOURCE_DEFINITION = "\\addbibresource";
        private static readonly string INCLUDEGRAPHICS_DEFINITION = "\\includegraphics";

        /// <summary>
        /// Überprüft, ob eine Datei zum Projekt gehört
        /// </summary>
        /// <param name="filename">Dateiname, dessen Zugehörigkeit überprüft werden soll</param>
        public bool HasFileInProject(string filename)
        {
            return GetProjectFiles(MasterFile, filename);
        }

        /// <summary>
        /// Depth-first search. A node matches on its own Filename; otherwise its children are
        /// searched recursively, then its BibtexFiles are checked. ImageFiles are not consulted.
        /// Names are compared by exact string equality, so the caller must pass the same full-path
        /// form the tree stores.
        /// </summary>
        private bool GetProjectFiles(LatexFile currentFile, string filename)
        {
            if (currentFile == null) return false;
            if (currentFile.Filename == filename) return true;

            foreach (var lFile in currentFile.Files)
            {
                if (GetProjectFiles(lFile, filename)) return true;
            }

            // Bibliography paths are leaves stored as strings, so they are compared here rather
            // than recursed into.
            foreach (var bibtex in currentFile.BibtexFiles)
            {
                if (bibtex == filename) return true;
            }

            return false;
        }

        /// <summary>
        /// Speichert Projektdatei unter aktuellem Dateinamen.
        /// </summary>
        public void SaveProject(DockingManager dockPanel)
        {
            // With no known project file name, nothing is written. The caller must use the
            // overload that takes a file name.
            if (FileName != null)
            {
                SaveProject(FileName, dockPanel);
            }
        }

        /// <summary>
        /// Speichert Projektdatei unter angegebenem Dateinamen.
        /// </summary>
        public void SaveProject(string filename, DockingManager dockPanel)
        {
            // Storing the name first lets later SaveProject(dockPanel) calls reuse it.
            FileName = filename;
            MDI.Document activeDocument = null;
            if (dockPanel.ActiveDocument != null)
            {
                // The type check is exact, so subclasses of Document are not treated as the active
                // document.
                if (dockPanel.ActiveDocument.GetType() == typeof(Document))
                {
                    activeDocument = dockPanel.ActiveDocument as Document;
                }
            }

            MDI.Project activeProject = null;

            if (dockPanel.ActiveDocument != null)
            {
                if (dockPanel.ActiveDocument.GetType() == typeof(MDI.Project))
                {
                    activeProject = dockPanel.ActiveDocument as MDI.Project;
                }
            }

            // FileMode.Create truncates an existing project file before the new XML is written.
            FileStream stream = new FileStream(filename, FileMode.Create);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                string v = version.ProductVersion.Split('.')[0] +
                    "." + version.ProductVersion.Split('.')[1] +
                    "." + version.ProductVersion.Split('.')[2];

                writer.WriteStartDocument();

                writer.WriteComment("This file is generated by Pridelix Version "+v+". Do not use an older version.");
                
                // This root element name is what OpenProject's switch matches to read Name,
                // Compiler and Language back.
                writer.WriteStartElement("Inlageproject");
                writer.WriteAttributeString("Name", ProjectName);
                writer.WriteAttributeString("Compiler", Compiler);
                writer.WriteAttributeString("Language", Language);
                
                if (UseMasterFile)
                {
                    writer.WriteStartElement("MasterFile");
                    // The master path is stored relative to the project file. OpenProject rebuilds
                    // it by joining the project file's directory, a backslash and this value.
                    writer.WriteAttributeString("filename", MainWindow.getRelativeFilename(MasterFile.Filename, filename));
                    writer.WriteAttributeString("enableSpellCheckerInMasterFile", EnableSpellCheckerInMasterFile.ToString());
                    writer.WriteEndElement();
                }
                
                // Tabs are written in the docking manager's order, and OpenProject returns them in
                // the same order. Documents that HasFileInProject rejects are left out of the
                // file.
                foreach (DocumentContent dc in dockPanel.Documents)
                {
                    if (dc.GetType() == typeof(Document))
                    {
                        Document md = dc as Document;
                        if (md != null)
                        {
                            if (HasFileInProject(md.fileName))
                            {
                                writer.WriteStartElement("Openfile");
                                writer.WriteAttributeString("filename", MainWindow.getRelativeFilename(md.fileName, filename));

                                if (activeDocument != null)
                                {
                                    if (md == activeDocument)
                                    {
                                        writer.WriteAttributeString("active", "true");
                                    }
                                }

                                // The caret offset is read back by OpenProject as the "caret|"
                                // prefix of the returned entry.
                                writer.WriteAttributeString("CaretPosition", md.Editor.CaretOffset.ToString());
                                
                                writer.WriteEndElement();
                            }
                        }
                    }
                    else if (dc.GetType() == typeof(MDI.Project))
                    {
                        MDI.Project mp = dc as MDI.Project;

                        // A project view tab has no file name of its own. OpenProject turns this
                        // element into the project file's path.
                        writer.WriteStartElement("OpenProjectView");
                        if (activeProject != null)
                        {
                            if (mp == activeProject)
                            {
                                writer.WriteAttributeString("active", "true");
                            }
                        }

                        writer.WriteEndElement();
                    }
                }
                
                writer.WriteEndElement();

                writer.WriteEndDocument();
            }
            // The writer is disposed first, flushing its output into the stream before the stream
            // is closed.
            stream.Close();

            // Saved is set only after all XML has been written; an exception thrown earlier leaves
            // it unchanged.
            Saved = true;
        }

        /// <summary>
        /// Ermittelt den Projektnamen aus dem Text nach \begin{document}.
        /// Ergibt den Standardnamen, falls nichts Passendes gefunden wird.
        /// </summary>
        private string findProjectname()
        {
            string searchstring = "\\begin{document}";
            // Takes the text right after "\begin{document}" up to the nearest '}', '{' or line
            // end. For "\begin{document}Thesis\n", the nearest delimiter is the '\n' six
            // characters on, so the result is "Thesis". A delimiter directly after the marker
            // gives an empty name.
            int searchstringpos = currentStream.IndexOf(searchstring);
            if (searchstringpos != -1)
            {
                int closeBracePos = currentStream.IndexOf("}", searchstringpos + searchstring.Length);
                int openBracePos = currentStream.IndexOf("{", searchstringpos + searchstring.Length);
                int openBracePos2 = currentStream.IndexOf("{", searchstringpos + searchstring.Length);
                int lineEndPos = currentStream.IndexOf("\n", searchstringpos + searchstring.Length);

                // Each not-found result of -1 is replaced by a large sentinel so Math.Min picks
                // the nearest delimiter that really exists. The sentinel surviving means none was
                // found.
                if (closeBracePos == -1)
                {
                    closeBracePos = 999999999;
                }
                if (openBracePos == -1)
                {
                    openBracePos = 999999999;
                }
                if (openBracePos2 == -1)
                {
                    openBracePos2 = 999999999;
                }
                if (lineEndPos == -1)
                {
                    lineEndPos = 999999999;
                }
                int position = Math.Min(Math.Min(closeBracePos, openBracePos), Math.Min(openBracePos2, lineEndPos));
                if (position != 999999999)
                {
                    return currentStream.Substring(searchstringpos + searchstring.Length,position-searchstringpos-searchstring.Length);
                }
            }
            // No marker, or no delimiter after it, gives the default name that the empty-project
            // constructor also uses.
            return "newproject";
        }

        /// <summary>
        /// Überprüft ob Textstelle an der Position pos auskommentiert ist.
        /// </summary>
        /// <param name="pos">Position im Text</param>
        /// <returns>Ist die Stelle Kommentar?</returns>
        public bool IsComment(int pos)
        {
            // Scans backwards from pos to the start of its line. It returns true if a '%' is met
            // first, including at pos itself. For "a % \input{x}", any position after the '%' is a
            // comment. A '\%' is not told apart.
            for (int i = pos; i >= 0; i--)
            {
                if (currentStream[i] == '\n' || currentStream[i] == '\r') { return false; }
                if (currentStream[i] == '%') { return true; }
            }
            return false;
        }

        /// <summary>
        /// Öffnet die angegebene .Pridelix Projektdatei
        /// </summary>
        /// <param name="filename">Dateiname der Projektdatei</param>
        public string[] OpenProject(string filename, bool msgBox = true)
        {
            // FileName is set before parsing so relative entries resolve against it. It stays set
            // even if parsing fails.
            FileName = filename;
            UseMasterFile = false;
            // The flags are reset, so a project file without a MasterFile element loads as a
            // project without a master.
            EnableSpellCheckerInMasterFile = false;  

            List<string> files = new List<string>();
            try{
                using (XmlReader reader = XmlReader.Create(filename))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                #region Parameter für Funktionen aus .Pridelix Datei lesen
                                // Both prefixes are computed for each start element, but only the
                                // Openfile and OpenProjectView cases use them.
                                string caretPrefix = "";
                                string activePrefix = "";
                                if (reader["CaretPosition"] != null)
                                {
                                    caretPrefix = reader["CaretPosition"] + "|";
                                }
                                if (reader["active"] != null)
                                {
                                    activePrefix = "*";
                                }
                                #endregion

                                switch (reader.Name)
                                {
                                    case "Inlageproject":
                                        // Missing attributes read as null here.
                                        ProjectName = reader["Name"];
                                        Compiler = reader["Compiler"];
                                        Language = reader["Language"];
                                        break;
                                    case "MasterFile":
                                        // The stored relative path is joined with a backslash,
                                        // mirroring the relative form SaveProject wrote.
                                        MasterFile = new LatexFile(System.IO.Path.GetDirectoryName(FileName) + "\\" + reader["filename"]);
                                        // Convert.ToBoolean accepts "True" or "False" from
                                        // bool.ToString, and a missing attribute, read as null,
                                        // gives false.
                                        EnableSpellCheckerInMasterFile = Convert.ToBoolean(reader["enableSpellCheckerInMasterFile"]);
                                        UseMasterFile = true;
                                        break;

                                    case "Openfile":
                                        // Each entry is returned as an optional "*" for the active
                                        // tab, then "caret|" when CaretPosition is present, then
                                        // the full path, e.g. "*120|C:\proj\ch1.tex", the form
                                        // OpenProjectFile splits.
                                        files.Add(activePrefix + caretPrefix + System.IO.Path.GetDirectoryName(FileName) + "\\" + reader["filename"]);
                                        break;
                                    case "OpenProjectView":
                                        // A project view entry is the project file's own path,
                                        // with "*" when it was the active tab. The caller can tell
                                        // it apart from document entries by that path.
                                        files.Add(activePrefix + FileName);
                                        break;
                                }
                            }
                        }
                    }

            }catch{
                // Any exception while reading, such as malformed XML or an unreadable file, ends
                // the load with null. The message box can be suppressed by passing msgBox as
                // false.
                if (msgBox){
                    System.Windows.Forms.MessageBox.Show("The selected Pridelix project could not be opened.\nCheck whether the file has the same format as a Pridelix project file.", "Wrong File Format", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                return null;
            }

            // The tree is built only after all elements have been read, so it uses the MasterFile
            // from the last MasterFile element.
            if (UseMasterFile)
            {
                CreateFileTree();
            }

            Saved = true;
            return files.ToArray();
        }

        #region File Tree
        /// <summary>
        /// Erstellt rekursiv den FileTree in MasterFile mittels der angegebenen LaTeX Kommandos.
        /// </summary>
        public void CreateFileTree()
        {
            // Each full rebuild resets the visit budget and the flat list. Nested calls share both
            // through the fields.
            visitBudget = 200;
            Files = new List<string>();
            CreateFileTree(MasterFile);
        }

        /// <summary>
        /// Erstellt rekursiv den FileTree in currentFile mittels der angegebenen LaTeX Kommandos.
        /// </summary>
        /// <param name="currentFile">Ausgangsdatei</param>
        public void CreateFileTree(LatexFile currentFile, int level = 0)
        {
            // A referenced file that does not exist is skipped here, but the caller has already
            // added it to the tree and to Files.
            if (!System.IO.File.Exists(currentFile.Filename))
            {
                return;
            }

            // With a budget of 200, the 199th file parsed brings it to 1 and the next visit
            // reaches 0 and returns. So at most 199 files are read per build, and later files are
            // left without children.
            visitBudget--; if (visitBudget <= 0) return;

            // Clearing first makes a repeated build replace, not append to, this node's children
            // and bibliography list.
            currentFile.Files.Clear();
            currentFile.BibtexFiles.Clear();

            string stream;
            // The file is read with StreamReader's default encoding detection; the encoding passed
            // to the constructors is not used here.
            StreamReader reader = new StreamReader(currentFile.Filename);
            stream = reader.ReadToEnd();
            reader.Close();

            // Text with only '\n' line ends is converted to "\r\n", so the subfile scan, which
            // looks for "\r\n", can find line ends.
            if (stream.IndexOf("\r\n") == -1)
            {
                stream = stream.Replace("\n", "\r\n");
            }

            int startPos = stream.IndexOf(INPUT_DEFINITION);
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    int endPos = startPos;
                    // The name list runs from just after "\input{" to the first '}' after the
                    // command.
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        // The text between the command's '{' and the next '}' is split on commas.
                        // Each piece becomes one child file, with ".tex" added unless already
                        // present.
                        string[] fName = stream.Substring(startPos + INPUT_DEFINITION.Length, endPos - startPos - INPUT_DEFINITION.Length).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            try
                            {
                                // FileInfo gives the extension, so "ch1" becomes "ch1.tex" and
                                // "ch1.tex" is kept. An invalid path string throws and is
                                // swallowed by the catch, and that name is skipped.
                                string extendedName = shortName + ((new System.IO.FileInfo(shortName).Extension == ".tex") ? "" : ".tex");
                                // Names are resolved relative to the including file's directory,
                                // with '/' turned into '\'.
                                LatexFile newFile = new LatexFile(System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\'));
                                currentFile.Files.Add(newFile);
                                Files.Add(newFile.Filename);
                                // Recursion is depth-first, so a child's own includes are
                                // collected before the next name in this list. An exception inside
                                // the child's build is swallowed here after the child was already
                                // added.
                                CreateFileTree(newFile);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Searching from startPos + 1 moves past the current match, so each occurrence is
                // visited once.
                startPos = stream.IndexOf(INPUT_DEFINITION, startPos + 1);
            }
            
            // \include is handled the same way as \input: comma-split names, ".tex" added when
            // missing, recursion into each.
            startPos = stream.IndexOf(INCLUDE_DEFINITION);
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    int endPos = startPos;
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        string[] fName = stream.Substring(startPos + INCLUDE_DEFINITION.Length, endPos - startPos - INCLUDE_DEFINITION.Length).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            try
                            {
                                string extendedName = shortName + ((new System.IO.FileInfo(shortName).Extension == ".tex") ? "" : ".tex");
                                LatexFile newFile = new LatexFile(System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\'));
                                currentFile.Files.Add(newFile);
                                Files.Add(newFile.Filename);
                                CreateFileTree(newFile);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                startPos = stream.IndexOf(INCLUDE_DEFINITION, startPos + 1);
            }



            startPos = stream.IndexOf(SUBFILEGIVEN_DEFINITION);
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    // The subfile name ends at the nearest ',', line end or '{' after the command
                    // name. Each missing delimiter is mapped to the sentinel so Math.Min ignores
                    // it.
                    int endPos = stream.IndexOf(",", startPos + SUBFILEGIVEN_DEFINITION.Length) == -1 ? 999999999 : stream.IndexOf(",", startPos + SUBFILEGIVEN_DEFINITION.Length);
                    int endPos2 = stream.IndexOf("\r\n", startPos + SUBFILEGIVEN_DEFINITION.Length) == -1 ? 999999999 : stream.IndexOf("\r\n", startPos + SUBFILEGIVEN_DEFINITION.Length);
                    int endPos3 = stream.IndexOf("{", startPos + SUBFILEGIVEN_DEFINITION.Length) == -1 ? 999999999 : stream.IndexOf("{", startPos + SUBFILEGIVEN_DEFINITION.Length);
                    int endPosFinal = Math.Min(endPos, Math.Min(endPos2, endPos3));
                    // If no delimiter is found, the name runs to the end of the text.
                    if (endPosFinal != 999999999)
                    {
                        endPos = endPosFinal;
                    }
                    else
                    {
                        endPos = stream.Length;
                    }

                    if (endPos != -1)
                    {
                        string[] fName = stream.Substring(startPos + SUBFILEGIVEN_DEFINITION.Length, endPos - startPos - SUBFILEGIVEN_DEFINITION.Length).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            try
                            {
                                string extendedName = shortName + ((new System.IO.FileInfo(shortName).Extension == ".tex") ? "" : ".tex");
                                LatexFile newFile = new LatexFile(System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\'));
                                currentFile.Files.Add(newFile);
                                Files.Add(newFile.Filename);
                                CreateFileTree(newFile);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                startPos = stream.IndexOf(SUBFILEGIVEN_DEFINITION, startPos + 1);
            }


            startPos = stream.IndexOf(LSTINPUTLISTING_DEFINITION);           
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    int endPos = startPos;
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        // One character after the command name is skipped before the name starts,
                        // and the name runs up to the next '}'.
                        string[] fName = stream.Substring(startPos + LSTINPUTLISTING_DEFINITION.Length + 1, endPos - startPos - LSTINPUTLISTING_DEFINITION.Length - 1).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            // A listing name is added only when a matching .tikz file exists next
                            // to the including file. The if governs the whole try block.
                            if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + shortName + ".tikz"))
                            try
                            { 
                                string extendedName = shortName + ".tikz";
                                LatexFile newFile = new LatexFile(System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\'));
                                currentFile.Files.Add(newFile);
                                Files.Add(newFile.Filename);
                                CreateFileTree(newFile);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                startPos = stream.IndexOf(LSTINPUTLISTING_DEFINITION, startPos + 1);
            }

            // For graphics, startPos is moved to the '{' after the command, and the comment test
            // is applied at that brace.
            startPos = stream.IndexOf(INCLUDEGRAPHICS_DEFINITION);
            if (startPos != -1)
            {
                startPos = stream.IndexOf("{", startPos);
            }
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    int endPos = startPos;
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        // The graphic name is taken as written, with no extension added, and it is
                        // recorded only if that exact file exists. Images are not added to Files
                        // and are not recursed into.
                        string shortName = stream.Substring(startPos + 1, endPos - startPos - 1);
                        string fullName = System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + shortName.Replace('/', '\\');
                        if (System.IO.File.Exists(fullName))
                        {
                            currentFile.ImageFiles.Add(fullName);
                        }
                    }
                }
                // The next search starts at the current brace, which lies past the previous
                // command, so it finds the next \includegraphics.
                startPos = stream.IndexOf(INCLUDEGRAPHICS_DEFINITION, startPos);
                if (startPos != -1)
                {
                    startPos = stream.IndexOf("{", startPos);
                }
            }

            // \bibliography names are comma-split, and ".bib" is added unless already present.
            startPos = stream.IndexOf(BIBLIOGRAPHY_DEFINITION);
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    int endPos = startPos;
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        string[] fName = stream.Substring(startPos + BIBLIOGRAPHY_DEFINITION.Length, endPos - startPos - BIBLIOGRAPHY_DEFINITION.Length).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            try
                            {
                                string extendedName = shortName + ((new System.IO.FileInfo(shortName).Extension == ".bib") ? "" : ".bib");
                                string fullName = System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\');
                                // Bibliography files go into the node's BibtexFiles and into
                                // Files, but are not parsed.
                                currentFile.BibtexFiles.Add(fullName);
                                Files.Add(fullName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                startPos = stream.IndexOf(BIBLIOGRAPHY_DEFINITION, startPos + 1);
            }


            startPos = stream.IndexOf(ADDBIBRESOURCE_DEFINITION);
            while (startPos != -1)
            {
                if (!IsComment(startPos, stream))
                {
                    // The brace search moves startPos to the '{'. If there is no brace, scanning
                    // for this command stops.
                    startPos = stream.IndexOf("{", startPos);
                    if (startPos == -1)
                    {
                        break;
                    }
                    int endPos = startPos;
                    endPos = stream.IndexOf("}", endPos + 1);


                    if (endPos != -1)
                    {
                        string[] fName = stream.Substring(startPos + 1, endPos - startPos - 1).Split(',');
                        for (int i = 0; i < fName.Length; i++)
                        {
                            string shortName = fName[i];
                            try
                            {
                                string extendedName = shortName + ((new System.IO.FileInfo(shortName).Extension == ".bib") ? "" : ".bib");
                                string fullName = System.IO.Path.GetDirectoryName(currentFile.Filename) + "\\" + extendedName.Replace('/', '\\');
                                currentFile.BibtexFiles.Add(fullName);
                                Files.Add(fullName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // The next search starts one past the brace, or one past the command if it was
                // commented.
                startPos = stream.IndexOf(ADDBIBRESOURCE_DEFINITION, startPos + 1);
            }
        }
        #endregion


        #region Sprachbefehle

        /// <summary>
        /// Wechselt die Sprache des momentan geöffneten Projektes.
        /// </summary>
        /// <param name="mainForm">Referenz auf mainWindow</param>
        public void ChangeLanguage(MainWindow mainForm, bool saved=false)
        {
            // One dictionary is loaded for the project language and shared by every project
            // document refreshed below.
            NHunspell.Hunspell spell = mainForm.loadSpell(Language);
            foreach (Document document in mainForm.MyDocuments)
            {
                if (document.fileName != null)
                {
                    if (HasFileInProject(document.fileName))
                    {
                        mainForm.refreshSpellChecker(document.Editor, Language, spell);
                        // Spell checking is switched off for .bib and .tikz documents and on for
                        // the rest. Documents outside the project are left untouched.
                        if (new System.IO.FileInfo(document.fileName).Extension == ".bib" || new System.IO.FileInfo(document.fileName).Extension == ".tikz")
                        {
                            document.Editor.SpellChecking = false;
                        }
                        else
                        {
                            document.Editor.SpellChecking = true;
                        }
                        document.Editor.SetRefresh();
                    }
                }
            }
            // Callers that pass no argument mark the project unsaved, so the changed Language is
            // flagged for saving.
            Saved = saved;
        }
        #endregion

        /// <summary>
        /// Same backward line scan as IsComment(int), but over the given text, which lets
        /// CreateFileTree test each file it reads.
        /// </summary>
        public bool IsComment(int pos, string content)
        {
            for (int i = pos; i >= 0; i--)
            {
                if ((content[i] == '\n') || (content[i] == '\r')) { return false; }
                if (content[i] == '%') { return true; }
            }
            return false;
        }

    }



    /// <summary>
    /// Beschreibt das Aussehen eines LaTeX Projektes im Project Explorer
    /// </summary>
    public sealed class LatexFile
    {

        /// <summary>
        /// Full path of this file. GetProjectFiles compares it by exact string equality.
        /// </summary>
        public string Filename;
        /// <summary>
        /// Files included by this one, as the last tree build found them. Entries may name files
        /// that do not exist.
        /// </summary>
        public List<LatexFile> Files;
        public List<string> BibtexFiles;
        /// <summary>
        /// Existing graphics files referenced by this file. CreateFileTree adds to this list but
        /// does not clear it.
        /// </summary>
        public List<string> ImageFiles;
        public LatexFile(string name)
        {
            this.Files = new List<LatexFile>();
            this.BibtexFiles = new List<string>();
            this.ImageFiles = new List<string>();
            Filename = name;
        }
    }

    /// <summary>
    /// Ensures the app-data folder and the registry keys exist, fills in default settings, and
    /// reads and writes values under settingsPath in the current user's hive.
    /// </summary>
    public sealed class PridelixSettings
    {
        
        public bool updateDownload;
        public bool completed;
        /// <summary>
        /// A background thread whose only work is to set completed to true.
        /// </summary>
        public Thread updateQuestion;
        public string updaterName = "updater.exe";
        /// <summary>
        /// All getValue and setValue calls use this key. pridelixPath is only created by the
        /// constructor.
        /// </summary>
        public static string settingsPath = "SOFTWARE\\Pridelix\\";
        public static string pridelixPath = "SOFTWARE\\Pridelix\\Pridelix\\";
        /// <summary>
        /// Folder under the roaming application data directory, created by the constructor if it is
        /// missing.
        /// </summary>
        private string pridelixConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Pridelix";
        
        public PridelixSettings()
        {
            if (!Directory.Exists(pridelixConfigPath))
            {
                Directory.CreateDirectory(pridelixConfigPath);
            }

            // Both keys are created before any read, because getValue and setValue open
            // settingsPath and use the result directly.
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(settingsPath, false) == null)
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(settingsPath);
            }
            if (Microsoft.Win32.Registry.CurrentUser.OpenSubKey(pridelixPath, false) == null)
            {
                Microsoft.Win32.Registry.CurrentUser.CreateSubKey(pridelixPath);
            }

            FileVersionInfo version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            updateQuestion = new Thread(delegate()
            {
                completed = true;
            });
            updateQuestion.Start();

            // A missing PridelixVersion means the settings were never written, so every default is
            // written. Otherwise only Language and Compiler are filled in when absent, and
            // existing values are kept.
            if (getValue("PridelixVersion") == null) //restore to factory settings
            {
                resetToDefault();
            }
            else
            {
                #region compare with release settings
                if (getValue("Language") == null)
                {
                    setValue("Language", "auto");
                }
                if (getValue("Compiler") == null)
                {
                    setValue("Compiler", "pdflatex");
                }
                #endregion
            }
            // The running file version is written on each start, after the checks above, so the
            // next start keeps the stored values instead of resetting.
            setValue("PridelixVersion", version.FileVersion);
        }

        /// <summary>
        /// Setzt die Einstellungen in die Werkseinstellungen zurück.
        /// </summary>
        public void resetToDefault()
        {
            // Writes every default. Colors are stored as "R,G,B" text and other values through
            // setValue's conversions.
            setValue("bell", false);
            setValue("wordVisible", false);
            setValue("excelVisible", false);
            setValue("enableMasterFilePreview", true);
            setValue("InverseSearch", true);
            setValue("pdfviewer", "0");
            setValue("dviViewer", "true");
            setValue("InsertCompletion", true);
            setValue("CompletionText", "Press \"Enter\" to paste");
            setValue("Renaming", false);
            setValue("Highlighting", true);
            setValue("spellcheck", true);
            setValue("Bracketstyle", true);
            setValue("Autocommenting", "true");

            // Colors lose their alpha when stored: Color.FromArgb(0, 156, 200) is written as
            // "0,156,200", and getColor gives it back with alpha 255.
            setValue("background", Color.Black);
            setValue("foreground", Color.White);
            setValue("ParameterForeground", Color.FromArgb(0, 156, 200));
            setValue("BackslashForeground", Color.FromArgb(14, 109, 109));
            setValue("CommandForeground", Color.FromArgb(0, 54, 135));
            setValue("MathSymbolsColor", Color.FromArgb(185, 185, 185));
            setValue("optParameterForeground", Color.FromArgb(78, 173, 231));
            setValue("CommentsColor", "Italic");
            setValue("QuotingColor", "Italic");

            setValue("selectionForeground", Color.White);
            setValue("selectionBackground", Color.FromArgb(112, 183, 255));
            setValue("ActiveLineColor", Color.FromArgb(232, 242, 254));
            setValue("commentcolorfg", Color.Green);
            setValue("commenttagcolorfg", Color.Green);
            setValue("spellcheckcolor", Color.Red);
            setValue("fontfamily", "Consolas");
            setValue("fontsize", "10");
            setValue("autocompletiontype", "100");
            setValue("SelectorFont", "Consolas, 9.75pt");

            setValue("AutoInsert", "enable");
            setValue("DeleteBracket", "none");
            setValue("ConsoleEncoding", "ANSI");
            setValue("DefaultDecimal", true);
            setValue("AutoindentCompletion", "false");
            setValue("SalamanderFilemanager", true);
            setValue("AutoQuotes", "");
            setValue("AutoLineBreaking", false);
            setValue("wordWrap", false);
            setValue("SpellCheckerStrictness", "normal");
            setValue("RefreshOtherTabspageOnSave", false);

            setValue("CompilePackage", "none");
            setValue("CompileOutput", true);

            setValue("encoding", "ANSI");
            setValue("ChangeEncodingAcrossSystem", false);

            setValue("AllowDebugger", "false");
            setValue("DebuggerBackColor", Color.Red);
            setValue("DebuggerForColor", Color.FromArgb(0, 82, 125));
            setValue("AllowPlugins", true);
            setValue("AllowAutoUpdate", true);
            setValue("DefaultPridelixTemplateDirectory", "");
            if (getValue("Compiler") == null)
            {
                setValue("Compiler", "pdflatex");
            }
            if (getValue("Language") == null)
            {
                setValue("Language", "auto");
            }            
            setValue("autocompletion", true);
            setValue("Refreshing", true);
            setValue("NTFS", false);
            setValue("onlyPDFMultiPreview", false);
            setValue("onlyDVIMultiPreview", false);
            setValue("saveWhileCompile", false);
            setValue("enableDeliverySupport", false);
            setValue("DVIPreview", true);
            // Language and Compiler end up as "auto" and "pdflatex" whether or not the checks
            // above set them.
            setValue("Language", "auto");
            setValue("Compiler", "pdflatex");
        }

        public object getValue(string key, object def=null)
        {
            // The value is cast to string, so it must have been stored as a string. A missing
            // value returns def, which is null unless given.
            string ret = (string)Microsoft.Win32.Registry.CurrentUser.OpenSubKey(settingsPath, true).GetValue(key);
            if (ret == null)
            {
                return def;
            }
            return ret;
        }

        public void setValue(string key, object value)
        {
            Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(settingsPath, true);

            // Colors become "R,G,B" text. bool and other non-integer types are stored by
            // RegistryKey.SetValue as their string form, such as "True", so getValue can read them
            // back as strings.
            if (value.GetType() == typeof(Color)) //convert System.Drawing.Color to string
            {
                regkey.SetValue(key, ((Color)value).R.ToString() + "," + ((Color)value).G.ToString() + "," + ((Color)value).B.ToString());
            }
            else if (value.GetType() == typeof(bool))
            {
                regkey.SetValue(key, (bool)value);
            }
            else
            {
                regkey.SetValue(key, value);
            }
        }

        /// <summary>
        /// Parses "R,G,B" using the two comma positions. For "112,183,255": pos is 3, r is 112,
        /// pos2 is 7, g is 183, b is 255, and alpha is fixed at 255. Input without two commas, or
        /// with non-numeric parts, throws.
        /// </summary>
        public System.Windows.Media.Color getColor(string c)
        {
            int pos = c.IndexOf(",");
            int r = Convert.ToInt32(c.Substring(0, pos));
            int pos2 = c.IndexOf(",", pos + 1);
            int g = Convert.ToInt32(c.Substring(pos + 1, pos2 - pos - 1));
            int b = Convert.ToInt32(c.Substring(pos2 + 1));
            return System.Windows.Media.Color.FromArgb(255, (byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Same parsing as getColor, but it returns a System.Drawing color for Windows Forms code.
        /// </summary>
        public System.Drawing.Color getColorWF(string c)
        {
            int pos = c.IndexOf(",");
            int r = Convert.ToInt32(c.Substring(0, pos));
            int pos2 = c.IndexOf(",", pos + 1);
            int g = Convert.ToInt32(c.Substring(pos + 1, pos2 - pos - 1));
            int b = Convert.ToInt32(c.Substring(pos2 + 1));
            return System.Drawing.Color.FromArgb(255, (byte)r, (byte)g, (byte)b);
        }
    }

    /// <summary>
    /// Pairs a file name with an integer position.
    /// </summary>
    public sealed class JumpPosition
    {
        public string Filename;
        public int Position;

        public JumpPosition(string filename, int p)
        {
            this.Filename = filename;
            this.Position = p;
        }
    }
}
