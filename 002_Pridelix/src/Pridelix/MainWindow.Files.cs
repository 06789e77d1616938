/*
 * Handles the main window's file and project commands: creating, opening, saving and closing
 * editor tabs and projects, plus menu handlers that open insert dialogs for the active editor.
 * Opening runs through openFiles, which sends project files to OpenProjectFile and other files to
 * LoadFileIntoDocument; that method parks the text and path in shared fields before
 * InitializeLoadedDocument builds the tab on the dispatcher thread. Handlers that start a project
 * first close any open one through CloseProject_Click, and stop if ActiveProject is still set,
 * because that means the user cancelled. OpenProjectFile sets lineCounter so that
 * dockManager_ActiveDocumentChanged, after enough tab changes, starts a thread that reactivates
 * the chosen tab and scrolls it to its caret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Diagnostics;
using System.Xml.Xsl;
using AvalonDock;
using System.IO;

using System.Management;

using System.Windows.Forms;
using log4net;

namespace Pridelix
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Picks the first title versionTitle+N, counting N from 1, that no open tab uses: with
        /// "…1" and "…2" open the loop stops at 3. Titles are compared exactly, and option is
        /// passed through to the new Document.
        /// </summary>
        private void AddNewDocument(bool option = false)
        {
            int number = 1;
            string title = versionTitle + number.ToString();
            while (Enumerable.Any<AvalonDock.DocumentContent>(dockingManager.Documents, (AvalonDock.DocumentContent document) => document.Title == title))
            {
                number++;
                title = versionTitle + number.ToString();
            }
            MyDocuments.Add(new Pridelix.MDI.Document(this, title, option));
        }

        private void CreateNewProject_Click(object sender, RoutedEventArgs e)
        {
            // CloseProject_Click leaves ActiveProject set when the user cancels its save prompt,
            // so the second check stops here without creating a project.
            if (ActiveProject != null)
            {
                CloseProject_Click(sender, e);
                if (ActiveProject != null)
                {
                    return;
                }
            }
            // ActiveProject is set before the tab exists, and the tab is stored in
            // ActiveProjectTab so CloseProject_Click can close it later.
            PridelixProject project = new PridelixProject(fileEncoding);
            ActiveProject = project;
            MDI.Project projectTab = new MDI.Project(this, project);
            projectTab.Show(dockingManager);
            projectTab.Activate();
            ActiveProjectTab = projectTab;
            explorer.addProject(project);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the folder remembered from the last accepted selection, and the
            // file name box is cleared each time.
            openTexDialog.InitialDirectory = lastOpenedPath;
            openTexDialog.FileName = "";
            if (openTexDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                int openedCount = openFiles(openTexDialog.FileNames, 0);
                // Only the first selected file decides the remembered folder, even when several
                // files from one folder are opened.
                lastOpenedPath = Path.GetDirectoryName(openTexDialog.FileNames[0]);
            }
        }

        private void OpenProject_Click(object sender, RoutedEventArgs e)
        {
            // Same cancel check as in CreateNewProject_Click: a cancelled close leaves
            // ActiveProject set and nothing is opened.
            if (ActiveProject != null)
            {
                CloseProject_Click(sender, e);
                if (ActiveProject != null)
                {
                    return;
                }
            }
            if (openBibDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // OpenProjectFile reads the project and reopens the files it lists, then registers
                // the project in the explorer.
                OpenProjectFile(openBibDialog.FileName);
            }
        }

        public void Save_Click(object sender, RoutedEventArgs e)
        {
            // An active editor tab takes priority; the project is saved only when no editor tab is
            // active and a project tab is.
            if (ActiveEditorForm != null)
            {
                Save(ActiveEditorForm);
                return;
            }
            if (ActiveProjectForm != null)
            {
                SaveProject_Click(sender, e);
            }
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Save, this always shows the dialog, even for a document that already has a
            // file name or no changes.
            if (ActiveEditorForm == null)
            {
                return;
            }
            SaveAs(ActiveEditorForm);
        }

        /// <summary>
        /// Takes plain EventArgs so CloseProject_Click can call it with null arguments.
        /// </summary>
        public void SaveProject_Click(object sender, EventArgs e)
        {
            if (ActiveProject == null)
            {
                return;
            }
            // A project without a file name goes through the Save As dialog so it gets one before
            // being written.
            if (ActiveProject.FileName == null)
            {
                SaveProjectAs_Click(sender, e);
                return;
            }
            // The docking manager is passed along with the save, and the project file then goes
            // into the recent list.
            ActiveProject.SaveProject(dockingManager);
            AddRecentFile(ActiveProject.FileName);
        }

        private void SaveProjectAs_Click(object sender, EventArgs e)
        {
            // On Cancel nothing is written and FileName is not touched, so the next
            // SaveProject_Click prompts again.
            if (saveBibDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ActiveProject.SaveProject(saveBibDialog.FileName, dockingManager);
                AddRecentFile(ActiveProject.FileName);
            }
        }

        /// <summary>
        /// The exact type is compared, so only Pridelix.MDI.Document tabs are saved. Save skips
        /// unmodified ones, and unnamed ones go through the Save As dialog.
        /// </summary>
        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            for (int index = dockingManager.Documents.Count - 1; index >= 0; index--)
            {
                if (dockingManager.Documents[index].GetType() == typeof(Pridelix.MDI.Document))
                {
                    Save((Pridelix.MDI.Document)dockingManager.Documents[index]);
                }
            }
            // The project is saved after the documents and only when one is open; an unnamed
            // project opens the Save As dialog.
            if (ActiveProject != null)
            {
                SaveProject_Click(sender, e);
            }
        }

        private void CloseFile_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through the tab's own Close, so any save prompt belongs to the
            // document, not to this handler.
            if (ActiveEditorForm != null)
            {
                bool closed = ActiveEditorForm.Close();
            }
        }

        public void CloseProject_Click(object sender, RoutedEventArgs e)
        {
            // Reset on every call so a cancel from an earlier call does not linger; it becomes
            // true only on Cancel below.
            CloseProjectCancelled = false;
            if (ActiveProject != null)
            {
                if (!ActiveProject.Saved)
                {
                    DialogResult result = System.Windows.Forms.MessageBox.Show("The project "+ActiveProject.ProjectName+" has been modified. Do you want to save your changes?", "PridelixLaTeX", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
                    // Cancel returns before anything is closed and before ActiveProject is
                    // cleared, which is how callers detect the cancel.
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        CloseProjectCancelled = true;
                        return;
                    }
                    // Answering No skips saving but still closes the project and its files below.
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        SaveProject_Click(sender, null);
                    }
                }
                else
                {
                    // A project already marked saved is still written again through
                    // SaveProject_Click on every close.
                    SaveProject_Click(sender, null);
                }
                if (ActiveProjectTab != null)
                {
                    bool closed = ActiveProjectTab.Close();
                }
                // Walking from the end keeps the remaining indexes valid if closing a tab removes
                // it from Documents.
                for (int index = dockingManager.Documents.Count - 1; index >= 0; index--)
                {
                    // Only editor tabs whose fileName the project lists are closed; other open
                    // files stay open.
                    if (dockingManager.Documents[index].GetType() == typeof(Pridelix.MDI.Document) && ActiveProject.HasFileInProject(((Pridelix.MDI.Document)(dockingManager.Documents[index])).fileName))
                    {
                        bool closed = dockingManager.Documents[index].Close();
                    }
                }
                // Cleared only after the loop, because the loop still needs
                // ActiveProject.HasFileInProject.
                ActiveProject = null;
            }
            // The explorer is refreshed even when no project was open.
            explorer.refreshAll();
        }

        private void CloseAll_Click(object sender, RoutedEventArgs e)
        {
            // A cancel at the project's save prompt does not stop the loop below, which still
            // closes every editor tab.
            CloseProject_Click(sender, e);
            for (int index = dockingManager.Documents.Count - 1; index >= 0; index--)
            {
                if (dockingManager.Documents[index].GetType() == typeof(Pridelix.MDI.Document))
                {
                    bool closed = dockingManager.Documents[index].Close();
                }
            }
        }

        private void ImportMML_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
            {
                return;
            }
            if (openImageDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The caret offset is taken before the insert so the caret can be placed after the
                // new text.
                int caretOffset = ActiveEditor.CaretOffset;
                // The chosen MathML file is run through the mml2latex XSL transform, then wrapped
                // to match the layout chosen in layoutCombo.
                string latex = XmlTransformUtil.Transform(new FileStream(openImageDialog.FileName, FileMode.Open), mml2latex);
                latex = WrapLatexForPackage(latex, layoutCombo.SelectedIndex);
                // Any "w(" in the converted text aborts with a message; nothing is inserted and
                // the navigator refresh below is skipped.
                if (latex.IndexOf("w(") != -1)
                {
                    DialogResult result = System.Windows.Forms.MessageBox.Show("Pridelix has recognized some characters that are yet not supported. Please change these characters into allowed ones. For more information about the import of MathML elements, take a look to MathMLToLaTeX.h documentation. This message refers to the operators recognized as \\w().", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return;
                }
                ActiveEditor.Document.Insert(ActiveEditor.CaretOffset, latex);
                // With the caret at 10 and a 25-character result, the caret lands at 35, just
                // after the inserted text, with no selection.
                ActiveEditor.CaretOffset = caretOffset + latex.Length;
                ActiveEditor.SelectionLength = 0;
                // Layout 0 needs the mathtools package, the same rule InsertMath_Click applies to
                // layouts 0 and 1.
                if (layoutCombo.SelectedIndex == 0)
                {
                    UpdatePackage("mathtools");
                }
                ActiveEditorForm.saved = false;
            }
            // Reached after a successful insert and after a cancelled dialog.
            navigator.refreshDoc(true);
        }

        private void ActiveFileToProject_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
            {
                return;
            }
            if (ActiveProject != null)
            {
                CloseProject_Click(sender, e);
                if (ActiveProject != null)
                {
                    return;
                }
            }
            // An unnamed document goes through Save, which falls through to SaveAs; if that dialog
            // is cancelled, fileName stays null and the next check stops.
            if (ActiveEditorForm.fileName == null)
            {
                Save(ActiveEditorForm);
            }
            if (ActiveEditorForm.fileName == null)
            {
                return;
            }
            // The project is built around the document's file path.
            PridelixProject project = new PridelixProject(ActiveEditorForm.fileName, fileEncoding);
            MDI.Project projectTab = new MDI.Project(this, project);
            projectTab.Show(dockingManager);
            projectTab.Activate();
            ActiveProjectTab = projectTab;
            new FileListItem().Name = project.MasterFile.Filename;
            // loadProject adds the project to the explorer and makes it the active project.
            loadProject(project);
            explorer.refresh_Click(null, null);
        }

        /// <summary>
        /// Registers p in the explorer first, then makes it the active project.
        /// </summary>
        public void loadProject(PridelixProject p)
        {
            explorer.addProject(p);
            ActiveProject = p;
        }

        private void FileToProject_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveProject != null)
            {
                CloseProject_Click(sender, e);
                if (ActiveProject != null)
                {
                    return;
                }
            }
            // The dialog's filter is saved here and put back at the end, because this handler
            // swaps in its own filter.
            string filter = openTexDialog.Filter;
            // Only one file may be chosen, since a single file seeds the new project.
            openTexDialog.Filter = "All accepted formats|*.pro;*.tex;*.bib|Pridelix project example (*.pro)|*.pro|Pridelix file example (*.tex)|*.tex|Bibtex database file (*.bib)|*.bib";
            openTexDialog.Multiselect = false;
            if (openTexDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PridelixProject project = new PridelixProject(openTexDialog.FileName, fileEncoding);
                MDI.Project projectTab = new MDI.Project(this, project);
                projectTab.Show(dockingManager);
                projectTab.Activate();
                ActiveProjectTab = projectTab;
                new FileListItem().Name = project.MasterFile.Filename;
                explorer.addProject(project);
                ActiveProject = project;
            }
            // Runs on Cancel too; Multiselect is then set to true whatever it was before.
            explorer.refresh_Click(null, null);
            openTexDialog.Filter = filter;
            openTexDialog.Multiselect = true;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                // The document's title name is passed as the print title.
                printTex(ActiveEditor, ActiveEditorForm.titleFileName);
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window runs MainWindow_Closing, which can still cancel the exit.
            Close();
        }

        /// <summary>
        /// Every document closes through its own save prompt; Cancel there keeps the window open.
        /// Only a close that goes ahead stores the two profile names and saves the scripts.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // isClosing is set for the length of the document closes; both flags are reset at the
            // start of every attempt.
            isClosing = true;
            CloseCanceled = false;
            // The loop stops as soon as CloseCanceled becomes true, leaving the remaining tabs
            // open.
            for (int index = dockingManager.Documents.Count - 1; index >= 0 && !CloseCanceled; index--)
            {
                if (dockingManager.Documents[index].GetType() == typeof(Pridelix.MDI.Document))
                {
                    bool closed = dockingManager.Documents[index].Close();
                }
            }
            if (CloseCanceled)
            {
                // A cancelled exit clears isClosing again and sets e.Cancel, so nothing is stored
                // and the scripts are not saved.
                isClosing = false;
                e.Cancel = true;
                return;
            }
            // The range check means a currentProfile of -1, or one past the list, stores nothing.
            if (currentProfile >= 0 && currentProfile < ProfileComboBox.Items.Count)
            {
                settings.setValue("currentProfileDocument", ProfileComboBox.Items[currentProfile].ToString());
            }
            if (ProfileComboBoxAlt.SelectedItem != null)
            {
                settings.setValue("currentProfileEditButton", ProfileComboBoxAlt.SelectedItem.ToString());
            }
            scripts.saveScripts();
        }

        private void dockManager_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // The explorer follows the active document only when no project is open.
            navigator.refreshDocChange();
            if (ActiveProject == null)
            {
                explorer.refreshDocChange();
            }
            // Records the current editor form, which is null while a non-editor tab is active.
            lastOpenedDoc = ActiveEditorForm;
            if (ActiveEditorForm != null)
            {
                // The tab color is cleared first, then set to projectTabColor only for a file of
                // the open project that has a non-empty Compiler.
                ActiveEditorForm.TabColor = "";
                if (ActiveProject != null && ActiveEditorForm.fileName != null && ActiveProject.HasFileInProject(ActiveEditorForm.fileName) && !(ActiveProject.Compiler == ""))
                {
                    ActiveEditorForm.TabColor = projectTabColor;
                    int index = 0;
                    // Selects the profile whose text equals the project's Compiler. If none
                    // matches, the selection stays as it was, but the combo is still locked.
                    while (index<ProfileComboBox.Items.Count)
                    {
                        if (ProfileComboBox.Items[index].ToString()==ActiveProject.Compiler)
                        {
                            isProjectOpen=true;ProfileComboBox.SelectedIndex=index;
                            break;
                        }
                        index++;
                    }
                    ProfileComboBox.IsEnabled = false;
                }
                else
                {
                    ProfileComboBox.IsEnabled = true;
                    // Outside a project the combo is unlocked and goes back to the profile the
                    // user picked, currentProfile.
                    ProfileComboBox.SelectedIndex= currentProfile;
                }
                ProfileComboBoxAlt.IsEnabled = true;
            }
            else if (ActiveProject != null && ActiveProjectForm != null)
            {
                // A project tab gets the same Compiler lookup and a locked combo, even when
                // Compiler is empty.
                if (ActiveProject.Compiler != "")
                {
                    int index = 0;
                    while (index < ProfileComboBox.Items.Count)
                    {
                        if (ProfileComboBox.Items[index].ToString() == ActiveProject.Compiler)
                        {
                            isProjectOpen = true;
                            ProfileComboBox.SelectedIndex = index;
                            break;
                        }
                        index++;
                    }
                }
                ProfileComboBox.IsEnabled = false;
                ProfileComboBoxAlt.IsEnabled = true;
            }
            else
            {
                // With neither an editor nor a project tab active, both combos are disabled.
                ProfileComboBox.IsEnabled = (ProfileComboBoxAlt.IsEnabled = false);
                ProfileComboBox.SelectedIndex = currentProfile;
            }
            // Countdown set by OpenProjectFile, one step per active-tab change. Starting at 3, the
            // first change makes 2 and the second makes 1, which starts ActivateEditorAfterDelay
            // and resets the counter to 0. A start of 1 drops to 0 and never fires.
            if (lineCounter > 0)
            {
                lineCounter--;
                if (lineCounter == 1)
                {
                    new Thread(new ThreadStart(ActivateEditorAfterDelay)).Start();
                    lineCounter = 0;
                }
            }
        }
        #region oldfile
        public void Save(Pridelix.MDI.Document form)
        {
            // Null or unmodified documents return at once, without refreshing the navigator or
            // commands.
            if (form == null || form.saved)
            {
                return;
            }
            // The dialog is preset to the file's name, or to the tab title for an unnamed
            // document, in case the SaveAs path below is taken.
            if (form.fileName != null)
            {
                saveTexDialog.FileName = Path.GetFileName(form.fileName);
            }
            else
            {
                saveTexDialog.FileName = form.titleFileName;
            }
            // File.Exists is false for a null name, so unnamed documents go to SaveAs, and so do
            // named files that no longer exist on disk.
            if (File.Exists(form.fileName) && Path.GetFullPath(form.fileName) != "")
            {
                try
                {
                    // The watcher is paused so this write does not report the file as changed from
                    // outside.
                    if (form.watcher != null)
                    {
                        form.watcher.EnableRaisingEvents = false;
                    }
                    // FileMode.Create truncates the existing file before the editor text is
                    // written with fileEncoding.
                    using (var streamWriter = new StreamWriter(new System.IO.FileStream(form.fileName, FileMode.Create), fileEncoding))
                        streamWriter.Write(form.Editor.Text);
                    // saved is set only after the write succeeds; a failure shows a message and
                    // leaves the document marked unsaved.
                    form.saved = true;
                    AddRecentFile(form.fileName);
                }
                catch
                {
                    DialogResult result = System.Windows.Forms.MessageBox.Show("Pridelix was not able to save the file in the specified path.", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                finally
                {
                    if (form.watcher != null)
                    {
                        // The watcher is turned back on only if its folder still exists.
                        if (Directory.Exists(form.watcher.Path))
                        {
                            form.watcher.EnableRaisingEvents = true;
                        }
                    }
                }
            }
            else
            {
                SaveAs(form);
            }

            // This refresh runs after both paths, including a SaveAs whose dialog was cancelled.
            if (ActiveEditor != null)
            {
                navigator.refreshAll();
            }
            form.refreshCommands();
        }

        public void SaveAs(Pridelix.MDI.Document form)
        {
            if (form == null)
            {
                return;
            }
            try
            {
                // Cancel writes nothing and leaves fileName, title and saved as they were.
                if (saveTexDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (var streamWriter = new StreamWriter(new System.IO.FileStream(saveTexDialog.FileName, FileMode.Create), fileEncoding))
                        streamWriter.Write(form.Editor.Text);
                    // The name is updated only after the write succeeds, so a failed write keeps
                    // the old name.
                    form.fileName = saveTexDialog.FileName;
                    form.titleFileName = Path.GetFileName(saveTexDialog.FileName);
                    // The watcher is added after fileName is set, so it follows the new path.
                    form.addWatcher();
                    form.saved = true;
                    AddRecentFile(form.fileName);
                }
            }
            catch
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("Pridelix was not able to save the file in the specified path.", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        public int openFiles(string fns, int position = 0)
        {
            // Wraps one path in an array; position is the offset passed on to the loaded document.
            return openFiles(new string[] { fns }, position);
        }

        public int openFiles(string[] fns, int position = 0)
        {
            int openedCount = 0;
            // opening stays true while files load; ShowOptionsWhenOpened waits on it.
            opening = true;
            // The active form is captured so the navigator is refreshed only if opening changed
            // which document is active.
            Pridelix.MDI.Document activeEditorForm = ActiveEditorForm;
            foreach (string fileName in fns)
            {
                if (fileName != "")
                {
                    if (!File.Exists(fileName))
                    {
                        if (System.Windows.Forms.MessageBox.Show("The file " + fileName + " doesn't exists. Would you like to create it?", "PridelixLaTeX", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // Folders are created one level at a time: for "C:\a\b\f.tex" the
                            // checks are "C:\", "C:\a\" and "C:\a\b\".
                            string[] subdirs = Path.GetDirectoryName(fileName).Split('\\');
                            string subcurrent = "";
                            foreach (string subdir in subdirs)
                            {
                                subcurrent += subdir + "\\";
                                if (!Directory.Exists(subcurrent))
                                {
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(subcurrent);
                                }
                            }
                            try
                            {
                                // An empty file is created with fileEncoding, then opened through
                                // the recursive call; the outer loop counts it once.
                                new StreamWriter(fileName, false, fileEncoding).Close();
                                int opened = openFiles(fileName, 0);
                                openedCount++;
                            }
                            catch
                            {
                                DialogResult result = System.Windows.Forms.MessageBox.Show("The file " + fileName + " could not be created.", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                    }
                    else
                    {
                        if (fileName.Length > 7)
                        {
                            // A name ending in ".itproj" (any case) is opened as a project; the
                            // length check keeps a bare ".itproj" from matching.
                            if (fileName.Substring(fileName.Length - 7, 7).ToLower() == ".itproj")
                            {
                                // If closing the current project is cancelled, this entry is
                                // skipped and the loop goes on with the next file.
                                if (ActiveProject != null)
                                {
                                    CloseProject_Click(null, null);
                                    if (ActiveProject != null)
                                    {
                                        continue;
                                    }
                                }
                                OpenProjectFile(fileName);
                                explorer.refreshDoc(true);
                                continue;
                            }
                        }
                        // An already open file is only brought to the front, not reloaded.
                        Pridelix.MDI.Document document = FindOpenDocument(fileName);
                        if (document != null)
                        {
                            document.Activate();
                        }
                        else
                        {
                            AddRecentFile(fileName);
                            if (ActiveProject != null)
                            {
                                // Matched on the file name alone; a project file opened this way
                                // marks the project as modified.
                                if (ActiveProject.HasFileInProject(Path.GetFileName(fileName)))
                                {
                                    ActiveProject.Saved = false;
                                }
                            }
                            // The position is handed on so the new document can jump to that
                            // offset.
                            LoadFileIntoDocument(fileName, position);
                            openedCount++;
                        }
                    }
                }
            }
            if (activeEditorForm != ActiveEditorForm)
            {
                navigator.refreshDoc(true);
            }
            if (ActiveProject == null)
            {
                // The explorer is refreshed only when no project is open.
                explorer.refreshAll();
            }
            opening = false;
            return openedCount;
        }

        /// <summary>
        /// Returns the first editor tab with the same path, ignoring case and slash direction:
        /// "C:/Docs/A.tex" matches "c:\docs\a.tex". Unnamed tabs never match.
        /// </summary>
        private Pridelix.MDI.Document FindOpenDocument(string fileName)
        {
            for (int index = 0; index < dockingManager.Documents.Count; index++)
            {
                Type type = dockingManager.Documents[index].GetType();
                if (type == typeof(Pridelix.MDI.Document))
                {
                    if (((Pridelix.MDI.Document)dockingManager.Documents[index]).fileName != null)
                    {
                        if (((Pridelix.MDI.Document)dockingManager.Documents[index]).fileName.ToLower().Replace("/", "\\") == fileName.ToLower().Replace("/", "\\"))
                        {
                            return (Pridelix.MDI.Document)dockingManager.Documents[index];
                        }
                    }
                }
            }
            return null;
        }

        private void LoadFileIntoDocument(string fileName, int position = 0)
        {
            try
            {
                // The whole file is read at once; a read error shows a message and returns without
                // creating a tab.
                StreamReader streamReader = ICSharpCode.AvalonEdit.Utils.FileReader.OpenFile(fileName, fileEncoding);
                lastSearchText = streamReader.ReadToEnd();
                streamReader.Close();
            }
            catch
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("Pridelix could not open the file specified", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }
            if (lastSearchText.IndexOf("\\documentclass") == -1)
            {
                lastSearchText = lastSearchText.Replace("\\documentclass", "\\documentclass");
            }
            // Text, path and position are parked in lastSearchText, lastReplaceText and
            // searchStartIndex for InitializeLoadedDocument.
            lastReplaceText = fileName;
            fileNotOpenedYet = true;
            searchStartIndex = position;
            // Dispatcher.Invoke is synchronous, so the parked values are used before this method
            // returns.
            object invokeResult = Dispatcher.Invoke(new MethodInvoker(InitializeLoadedDocument));
        }

        private void InitializeLoadedDocument()
        {
            // Built from the path parked by LoadFileIntoDocument.
            activeDocument = new Pridelix.MDI.Document(this, lastReplaceText, false);
            // Spell checking follows SpellCheckEnabled for ".tex" and ".bib" files, in any case,
            // and is off for every other extension.
            if (lastReplaceText.Length > 4 && (lastReplaceText.Substring(lastReplaceText.Length - 4, 4).ToLower() == ".tex" || lastReplaceText.Substring(lastReplaceText.Length - 4, 4).ToLower() == ".bib"))
            {
                activeDocument.Editor.SpellChecking = SpellCheckEnabled;
            }
            else
            {
                activeDocument.Editor.SpellChecking = false;
            }

            activeDocument.Editor.Text = lastSearchText;
            // saved is set after Text, so a freshly loaded document starts unmodified.
            activeDocument.saved = true;
            activeDocument.fileName = lastReplaceText;
            bool jumped = activeDocument.goTo(searchStartIndex);
            if (ActiveProject != null && ActiveProject.MasterFile != null && ActiveProject.UseMasterFile)
            {
                // For the project's master file, when the project uses one, the project's own
                // spell-check setting overrides the choice above.
                if (lastReplaceText == ActiveProject.MasterFile.Filename)
                {
                    activeDocument.Editor.SpellChecking = ActiveProject.EnableSpellCheckerInMasterFile;
                }
            }
            refreshFolding = true;
            fileNotOpenedYet = false;
            MyDocuments.Add(activeDocument);
            // Commands are read from the document unless it belongs to a project that supplies
            // CustomCommands.
            if (ActiveProject == null || !ActiveProject.HasFileInProject(activeDocument.fileName) || ActiveProject.CustomCommands == null)
            {
                activeDocument.refreshCommands();
            }
        }

        private void OpenProjectFile(string fileName)
        {
            AddRecentFile(fileName);
            Pridelix.MDI.Project projectTab = null;
            // Cleared so that a value left from an earlier project is not used to pick the tab to
            // activate.
            activeDocumentContent = null;
            PridelixProject project = new PridelixProject(fileEncoding);
            ActiveProject = project;
            // A null result ends the method after ActiveProject has already been set to the new
            // project.
            string[] files = project.OpenProject(fileName, true);
            if (files == null)
            {
                return;
            }
            string activeFile = "";
            tabIndex = 0;
            // Entry format: an optional leading "*" marks the tab to activate, and an optional
            // "N|" prefix gives the position. "*12|C:\p\main.tex" becomes active, position 12 and
            // path "C:\p\main.tex".
            for (int i = 0; i < files.Length; i++)
            {
                bool isActive = false;
                string entry = files[i];
                if (entry.Length > 0)
                {
                    if (entry[0] == "*"[0])
                    {
                        entry = entry.Substring(1);
                        isActive = true;
                    }
                }
                int separator = entry.IndexOf("|");
                if (separator >= 0)
                {
                    if (separator != 0)
                    {
                        // tabIndex carries over to later entries, so an entry without a number, or
                        // one starting with "|", reuses the last one.
                        tabIndex = Convert.ToInt32(entry.Substring(0, separator));
                    }
                    entry = entry.Substring(separator + 1);
                    if (isActive)
                    {
                        activeFile = entry;
                    }
                }
                // An entry equal to the project file itself places the project tab at that point
                // among the documents.
                if (entry == fileName)
                {
                    projectTab = new Pridelix.MDI.Project(this, project);
                    projectTab.Show(dockingManager);
                    activeDocumentContent = projectTab;
                }
                else
                {
                    // The parsed number is used as the offset the opened document jumps to.
                    int opened = openFiles(entry, tabIndex);
                }
            }
            if (activeFile == fileName && projectTab != null)
            {
                activeDocumentContent = projectTab;
            }
            else
            {
                // If several documents match the active entry, the last match wins; none leaves
                // activeDocumentContent null.
                for (int j = 0; j < dockingManager.Documents.Count; j++)
                {
                    if (dockingManager.Documents[j].GetType() == typeof(Pridelix.MDI.Document))
                    {
                        Pridelix.MDI.Document document = (Pridelix.MDI.Document)dockingManager.Documents[j];
                        if (document.fileName == activeFile)
                        {
                            activeDocumentContent = document;
                        }
                    }
                }
            }
            // Marked saved after the loop, because openFiles marks the project unsaved when it
            // opens a project file.
            project.Saved = true;
            explorer.addProject(project);
            // Starts the countdown in dockManager_ActiveDocumentChanged, one more when the project
            // tab is added below.
            lineCounter = files.Length - 1;
            // Without a project entry or an active document, a project tab is created at the end.
            if (activeDocumentContent == null)
            {
                projectTab = new Pridelix.MDI.Project(this, project);
                projectTab.Show(dockingManager);
                lineCounter++;
            }
            // Stays null when the project tab was never created, because an active document was
            // found instead.
            ActiveProjectTab = projectTab;
            project.ChangeLanguage(this,true);
        }
        #endregion

        private void ActivateEditorAfterDelay()
        {
            // Runs on a background thread: after 20 ms it queues the scroll on the UI thread, then
            // calls activateEditor from this thread.
            Thread.Sleep(20);
            DispatcherOperation operation = Dispatcher.BeginInvoke(new MethodInvoker(ScrollActiveDocumentToCaret));
            activateEditor();
        }

        private void ScrollActiveDocumentToCaret()
        {
            if (activeDocumentContent != null)
            {
                try
                {
                    // Activates the tab chosen by OpenProjectFile; for an editor tab, the caret's
                    // line and column come from an anchor at CaretOffset.
                    activeDocumentContent.Activate();
                    if (activeDocumentContent.GetType() == typeof(Pridelix.MDI.Document))
                    {
                        ICSharpCode.AvalonEdit.Document.TextAnchor anchor = (activeDocumentContent as Pridelix.MDI.Document).Editor.Document.CreateAnchor((activeDocumentContent as Pridelix.MDI.Document).Editor.CaretOffset);
                        (activeDocumentContent as Pridelix.MDI.Document).Editor.ScrollTo(anchor.Line, anchor.Column);
                    }
                }
                catch
                {
                    // Any failure here is logged and does not reach the user.
                    log.Error("Error at scrolling in MainThreadL2");
                }
            }
        }

        public void DocumentHeader_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // Page 0 of the options dialog; Packages_Click and AdditionalOptions_Click open pages
            // 1 and 2.
            ShowDocumentOptions(0);
        }

        public void Packages_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            ShowDocumentOptions(1);
        }

        public void AdditionalOptions_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            ShowDocumentOptions(2);
        }

        private void ShowDocumentOptions(int page)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // The page is stored in columnCounter because ShowOptionsDialog takes no arguments.
            columnCounter = page;
            if (ActiveProject != null && ActiveProject.MasterFile != null)
            {
                if (ActiveEditorForm.fileName != null)
                {
                    if (ActiveProject.HasFileInProject(ActiveEditorForm.fileName))
                    {
                        // For a project file other than the master, the master is opened first and
                        // the dialog is shown from a thread that waits until opening is false.
                        if (ActiveProject.MasterFile.Filename != ActiveEditorForm.fileName)
                        {
                            int opened = openFiles(ActiveProject.MasterFile.Filename, 0);
                            new Thread(new ThreadStart(ShowOptionsWhenOpened)).Start();
                            return;
                        }
                    }
                }
            }
            ShowOptionsDialog();
        }

        private void ShowOptionsWhenOpened()
        {
            // Waits for openFiles to clear opening before handing the dialog to the UI thread.
            while (opening)
            {
            }
            DispatcherOperation operation = Dispatcher.BeginInvoke(new MethodInvoker(ShowOptionsDialog));
        }

        private void ShowOptionsDialog()
        {
            // The dialog gets the active editor's text and the page kept in columnCounter.
            DialogResult result = new DocumentOptions(this, miktexfolder, ActiveEditor.Text, false, columnCounter, false).ShowDialog();
        }

        public void Equation_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // Looks for the executable in a fixed folder under the user profile; if it is missing,
            // a message is shown.
            string path = Environment.ExpandEnvironmentVariables("%USERPROFILE%").ToString() + "\\Application Data\\Inkscape\\bin\\sketch.exe";
            if (File.Exists(path))
            {
                StartProcess(path);
                return;
            }
            DialogResult result = System.Windows.Forms.MessageBox.Show("Inkscape not installed, because Sketch is not installed either.", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        public void Text_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // The text panel opens before the lookup, so it appears even when the executable is
            // missing.
            ActiveEditorForm.OpenTextPanel();
            string path = Environment.ExpandEnvironmentVariables("%USERPROFILE%").ToString() + "\\Application Data\\Inkscape\\bin\\pstoedit.exe";
            if (File.Exists(path))
            {
                StartProcess(path);
                return;
            }
            DialogResult result = System.Windows.Forms.MessageBox.Show("Inkscape not installed, because TextToPath is not installed either.", "Pridelix must finalize", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }

        public void Sketch_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // Starting a process with a web address as FileName opens it in the default handler.
            new Process
            {
                StartInfo = { FileName = "https://www.sketch.me" }
            }.Start();
        }

        public void Bibliography_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            new Bibliopgraphy(this).Show();
        }

        public void Color_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            ColorChooser chooser = new ColorChooser();
            if (chooser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                DialogResult result = new ColorName(this, chooser.Color).ShowDialog();
            }
        }

        public void Figure_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new Figure("", "", this, false, null).ShowDialog();
            }
        }

        public void List_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new ListInsert(true, this, null).ShowDialog();
            }
        }

        public void InsertMath_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // The anchor gives the caret's line for the highlighter check below.
            int offset = ActiveEditor.CaretOffset;
            ICSharpCode.AvalonEdit.Document.TextAnchor textAnchor = ActiveEditor.Document.CreateAnchor(offset);
            // If any section of the caret's line is highlighted as "Math", nothing is inserted;
            // the check covers the whole line, not just the caret.
            if (Enumerable.Any<ICSharpCode.AvalonEdit.Highlighting.HighlightedSection>(new ICSharpCode.AvalonEdit.Highlighting.DocumentHighlighter(ActiveEditor.Document, ActiveEditor.SyntaxHighlighting.MainRuleSet).HighlightLine(textAnchor.Line).Sections, (ICSharpCode.AvalonEdit.Highlighting.HighlightedSection section) => section.Color.Name == "Math"))
            {
                return;
            }
            int layout = layoutCombo.SelectedIndex;
            // Each layout index picks the math delimiter; layouts 0 and 1 also add the mathtools
            // package.
            switch (layout)
            {
                case 0:
                    UpdatePackage("mathtools");
                    WrapInEnvironment("$$", true);
                    break;
                case 1:
                    UpdatePackage("mathtools");
                    WrapInEnvironment("\\[", true);
                    break;
                case 2:
                    WrapInEnvironment("\\(", true);
                    break;
                case 3:
                    WrapInEnvironment("$", true);
                    break;
                case 4:
                    WrapInEnvironment("\\begin{math}\n", true);
                    break;
                case 5:
                    WrapInEnvironment("\\begin{displaymath}\n", true);
                    break;
                case 6:
                    {
                        // Layout 6 with no selection inserts "$$" and steps the caret back one to
                        // sit between them; a selection "x+1" becomes "$x+1$".
                        if (ActiveEditor.SelectionLength == 0)
                        {
                            ActiveEditor.Document.Insert(ActiveEditor.CaretOffset, "$$");
                            ActiveEditor.CaretOffset--;
                        }
                        else
                        {
                            ActiveEditor.Document.Replace(ActiveEditor.SelectionStart, ActiveEditor.SelectionLength, "$" + ActiveEditor.SelectedText + "$");
                        }
                        break;
                    }
            }
            navigator.refreshDoc(true);
            ActiveEditorForm.saved = false;
            // activateEditor runs on a new thread once the insert is done.
            new Thread(new ThreadStart(activateEditor)).Start();
        }

        public void Matrix_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new MatrixInsert(this, null).ShowDialog();
            }
        }

        public void Heading_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new Section(this, 2, null, null).ShowDialog();
            }
        }

        public void Table_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new Table(this, false, null).ShowDialog();
            }
        }

        public void Title_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new Title(this).ShowDialog();
            }
        }

        public void NewCommand_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new AddCommand(this).ShowDialog();
            }
        }

        public void NewEnvironment_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor != null)
            {
                DialogResult result = new AddEnvironment(this).ShowDialog();
            }
        }

        public void EditObject_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            // When the navigator panel is active, it handles the edit itself.
            if (navigator.IsActiveContent)
            {
                navigator.MenuItemEdit_Click(sender, e);
                return;
            }
            if (ActiveEditor == null)
            {
                return;
            }
            navigator.refreshDoc(true);
            navigator.generateMaster();
            // Both lists are replaced with empty ones before FindItemAtCaret, so any entries read
            // below were added during that call.
            recentFiles = new List<ListItem>();
            recentProjects = new List<ListItem>();
            ListItem found = FindItemAtCaret(navigator.ListItems);
            ListItem listItem = null;
            // The last file entry is used, but a Document entry gives way to the last project
            // entry when there is one.
            if (recentFiles.Count > 0)
            {
                listItem = recentFiles[recentFiles.Count - 1];
            }
            if (listItem != null)
            {
                if (listItem.Type == ItemType.Document)
                {
                    if (recentProjects.Count > 0)
                    {
                        listItem = recentProjects[recentProjects.Count - 1];
                    }
                }
            }
            // With nothing found, the editor opens on a new Document item whose text is
            // "\documentclass{".
            if (listItem == null)
            {
                listItem = new ListItem
                {
                    Type = ItemType.Document,
                    Text = "\\documentclass{"
                };
            }
            navigator.OpenEdit(listItem);
        }
    }
}
