/*
 * Maps the window's routed commands to handlers for compiling, cleaning, aborting, showing the PDF
 * and editing text. Compile handlers read the selected entry of ProfileComboBox or
 * ProfileComboBoxAlt, and open the compiler settings dialog instead when none is selected. Edit
 * handlers first pick a target editor: ActiveEditor, or else pythonDocument.Editor when that
 * document is active, and otherwise they do nothing. Changes made through ActiveEditor also clear
 * ActiveEditorForm.saved, which changes to the Python document do not. The handlers share window
 * fields such as lastOutputPath, lastEditorDocument, compileThread and
 * lastChangeWasMadeByUnOrReDo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Drawing;
using Microsoft.Win32;
using System.Net.Sockets;
using System.IO;
using System.Windows.Documents;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using System.Xaml;
using System.Windows.Annotations.Storage;
using System.Windows.Annotations;
using Pridelix.MDI;
using System.IO.Packaging;
using AvalonDock;

namespace Pridelix
{
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    using ioPath = System.IO.Path;
    using System.Windows.Forms;
    using System.Xml.Schema;
    using ICSharpCode.AvalonEdit.Editing;
    using System.Printing;


    public sealed partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Binds each command to its handler on the Window class rather than on this instance. A
        /// class binding applies to every Window, so a command raised in any window runs this
        /// MainWindow's handlers. No CanExecute handler is supplied, so WPF reports each command as
        /// executable because an Executed handler is present. Class bindings are kept per type, so
        /// every further call of this method adds another full set.
        /// </summary>
        private void RegisterCommandBindings()
        {

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CreateNewTab, CreateNewTab_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CreateNewDocument, CreateNewDocument_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(OpenFile, Open_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SaveFile, Save_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SaveAll, SaveAll_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CloseFile, CloseFile_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Exit, Exit_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditCut, Cut_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditCopy, Copy_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditPaste, Paste_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(PasteTable, PasteTable_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(PasteImage, PasteImage_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(PasteEquation, PasteEquation_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditDelete, Delete_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditUndo, Undo_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditRedo, Redo_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditSelectAll, SelectAll_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CommentOut, CommentOut_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(RemoveComments, RemoveComments_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditorSettings, Settings_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SearchFind, Find_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SearchFindAgain, FindAgain_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SearchFindReverse, FindReverse_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SearchReplace, Replace_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollUp, SumatraScrollUp_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollDown, SumatraScrollDown_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollLeft, SumatraScrollLeft_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollRight, SumatraScrollRight_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollHome, SumatraScrollHome_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraScrollEnd, SumatraScrollEnd_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraPageUp, SumatraPageUp_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraPageDown, SumatraPageDown_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraZoomIn, SumatraZoomIn_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraZoomOut, SumatraZoomOut_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(SumatraSync, Sync_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(GoBackward, GoBackward_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(ExpandFoldings, ExpandFoldings_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(CollapseFoldings, CollapseFoldings_Click));

            // Several Insert commands use handlers whose names differ from the command names:
            // InsertMIP runs Equation_Click, InsertTIP runs Text_Click and InsertSIP runs
            // Sketch_Click. Trace a menu item by its handler, not by the command name.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertDocumentHeader, DocumentHeader_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertPackages, Packages_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertOptions, AdditionalOptions_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertMIP, Equation_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertTIP, Text_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertSIP, Sketch_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertBibliograhyMenu, Bibliography_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertColorMenu, Color_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertFigureMenu, Figure_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertHeadingMenu, Heading_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertListMenu, List_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertMathMenu, InsertMath_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertMatrixMenu, Matrix_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertTableMenu, Table_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertTitleMenu, Title_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertNewCommandMenu, NewCommand_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(InsertNewEnvironmentMenu, NewEnvironment_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(EditObject, EditObject_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Run, Run_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Run2, Run2_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(RunSync, RunSync_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Clean, Clean_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Abort, Abort_Click));
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(Documentation, Documentation_Click));

            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(PageBreak, PageBreak_Click));
        }

        #region ToolbarActions
        
        /// <summary>
        /// Compiles with the profile selected in ProfileComboBox. A SelectedIndex of -1 means no
        /// profile is chosen, so the settings dialog opens and nothing is compiled.
        /// </summary>
        private void Run_Click(object sender, EventArgs e)
        {
            if (ProfileComboBox.SelectedIndex == -1)
            {
                CompilerOptions_Click(sender, null);
                return;
            }
            startCompilation(sender);
        }

        /// <summary>
        /// Same check as Run_Click, but against ProfileComboBoxAlt.
        /// </summary>
        private void Run2_Click(object sender, EventArgs e)
        {
            if (ProfileComboBoxAlt.SelectedIndex == -1)
            {
                CompilerOptions_Click(sender, null);
                return;
            }
            // Passes CleanAndRun to startCompilation where Run_Click passes the sender.
            startCompilation(CleanAndRun);
        }

        /// <summary>
        /// Opens the compiled PDF when it already exists and otherwise starts a compile so that it
        /// can be produced.
        /// </summary>
        private void ShowPDF_Click(object sender, EventArgs e)
        {
            // The master file is used only when the project uses one and the project view is
            // active, or the active editor's file belongs to the project. Otherwise the active
            // editor's own file decides. With no profile selected there is no output folder to
            // look in, so Run_Click opens the compiler settings instead.
            if (ProfileComboBox.SelectedIndex == -1 && (ActiveEditorForm != null || ActiveProjectForm != null))
            {
                Run_Click(sender, e);
                return;
            }
            if (ActiveProject != null)
                if (ActiveProject.UseMasterFile && ActiveProject.MasterFile != null && ioPath.GetFileName(ActiveProject.MasterFile.Filename).Length >= 3)
                    if (ActiveProjectForm != null || (ActiveEditorForm != null && ActiveEditorForm.fileName != null && ActiveProject.HasFileInProject(ActiveEditorForm.fileName)))
                    {
                        // The path is the source folder, a backslash, the profile's output path
                        // with no separator added after it, and the file name with its last three
                        // characters replaced by "pdf". For example, "C:\doc\main.tex" with an
                        // empty output path gives "C:\doc\main.pdf". The length check above keeps
                        // Substring from getting a negative length.
                        lastOutputPath = ioPath.GetDirectoryName(ActiveProject.MasterFile.Filename) + "\\" + Pridelix.MDI.Output.getOutputFilePath(compilerProfiles[ProfileComboBox.SelectedIndex]) + ioPath.GetFileName(ActiveProject.MasterFile.Filename).Substring(0, ioPath.GetFileName(ActiveProject.MasterFile.Filename).Length - 3) + "pdf";
                        // lastOutputPath is stored on the window before OpenPDF runs.
                        if (System.IO.File.Exists(lastOutputPath))
                            OpenPDF(true);
                        else
                            Run_Click(sender, e);
                        return;
                    }
            // Reached when there is no project, or the project branch did not apply. The file name
            // is built from the editor's own file in the same way as above.
            if (ActiveEditorForm != null)
                if (ActiveEditorForm.fileName != null && ioPath.GetFileName(ActiveEditorForm.fileName).Length >= 3)
                {
                    lastOutputPath = ioPath.GetDirectoryName(ActiveEditorForm.fileName) + "\\" + Pridelix.MDI.Output.getOutputFilePath(compilerProfiles[ProfileComboBox.SelectedIndex]) + ioPath.GetFileName(ActiveEditorForm.fileName).Substring(0, ioPath.GetFileName(ActiveEditorForm.fileName).Length - 3) + "pdf";
                    if (System.IO.File.Exists(lastOutputPath))
                        OpenPDF(true);
                    else
                        Run_Click(sender, e);
                }
        }

        /// <summary>
        /// Compiles, and starts background threads to bring back the editor and to jump to the
        /// viewer. The active editor form is saved in lastEditorDocument before any thread starts.
        /// compileThread holds one waiting thread; an earlier one is aborted before it is replaced,
        /// so repeated clicks do not leave several waiting at once.
        /// </summary>
        private void RunSync_Click(object sender, RoutedEventArgs e)
        {
            lastEditorDocument = ActiveEditorForm;
            Run_Click(sender, e);
            new System.Threading.Thread(activateEditor).Start();
            if (compileThread != null) compileThread.Abort();
            compileThread = new Thread(WaitAndJumpToSumatra);
            compileThread.Start();
        }

        /// <summary>
        /// Deletes the build by-products for the open document or project. Each call passes one
        /// suffix to DeleteAuxiliaryFiles. The PDF is kept when dontCleanPdf is set.
        /// </summary>
        private void Clean_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null && ActiveProjectForm == null)
                return;
            // When RC.IsEnabled, Abort_Click runs first, so any running compile is stopped before
            // files are removed.
            if (RC.IsEnabled)
                Abort_Click(sender, e);
            DeleteAuxiliaryFiles("aux");
            DeleteAuxiliaryFiles("log");
            DeleteAuxiliaryFiles("blg");
            DeleteAuxiliaryFiles("toc");
            DeleteAuxiliaryFiles("lof");
            DeleteAuxiliaryFiles("lot");
            DeleteAuxiliaryFiles("bbl");
            DeleteAuxiliaryFiles("out");
            DeleteAuxiliaryFiles("inlat");
            DeleteAuxiliaryFiles("inlattmp");
            // A suffix may contain a dot, as "run.xml" does, so the suffixes are not single
            // extensions.
            DeleteAuxiliaryFiles("run.xml");
            DeleteAuxiliaryFiles("bit");
            DeleteAuxiliaryFiles("idx");
            DeleteAuxiliaryFiles("ilg");
            DeleteAuxiliaryFiles("ind");
            DeleteAuxiliaryFiles("lol");
            DeleteAuxiliaryFiles("thm");
            DeleteAuxiliaryFiles("nlo");
            if (!dontCleanPdf)
                DeleteAuxiliaryFiles("pdf");
        }

        public void Abort_Click(object sender, RoutedEventArgs e)
        {
            // Abort acts only while a compile has it enabled, and with no document or project open
            // there is nothing to abort, so the call returns without touching the output tool.
            if (!abortMenuItem.IsEnabled || ActiveEditorForm == null && ActiveProjectForm == null)
                return;
            // The && binds tighter than the ||: the early return fires when abort is disabled, or
            // when both forms are null.
            outputTool.abort();
            // The compiling state is cleared only after the output tool's abort call returns.
            refreshAbort();
        }
        #endregion

        #region Menu

        #region File
        /// <summary>
        /// Only forwards to ClearCompilingState. Public so that other code can reset the compile
        /// state the same way.
        /// </summary>
        public void refreshAbort()
        {
            ClearCompilingState();
        }

        /// <summary>
        /// Shows the dialog modally; the result is not used.
        /// </summary>
        private void UserCommands_Click(object sender, RoutedEventArgs e)
        {
            DialogResult result = new CustomizeAC(this).ShowDialog();
        }
        /// <summary>
        /// Settings is opened modally with this window and 2. Run_Click and Run2_Click fall back to
        /// this dialog when no profile is selected.
        /// </summary>
        private void CompilerOptions_Click(object sender, RoutedEventArgs e)
        {
            DialogResult compilerResult = new Settings(this, 2).ShowDialog();
        }

        #endregion File

        #region Edit
        /// <summary>
        /// Copies the selection to the clipboard as Unicode text, then removes it from the editor.
        /// An empty selection changes nothing.
        /// </summary>
        public void Cut_Click(object sender, RoutedEventArgs e)
        {
            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }

            if (currentActiveEditor.SelectedText != "")
            {
                System.Windows.Clipboard.SetText(currentActiveEditor.SelectedText, System.Windows.TextDataFormat.UnicodeText);
                // refreshPasteButton runs after the clipboard is set, so it sees the new contents.
                refreshPasteButton();
                currentActiveEditor.SelectedText = "";

                // ActiveEditor is checked again, not currentActiveEditor, so a cut in the Python
                // document leaves ActiveEditorForm.saved untouched.
                if (ActiveEditor != null)
                    ActiveEditorForm.saved = false;
            }
        }

        /// <summary>
        /// Copy goes to the first active tool pane in this order: output, log, results. Only when
        /// none of them is active does it copy the editor selection. searchBox is passed as the
        /// sender to those tool handlers.
        /// </summary>
        public void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (outputTool.IsActiveContent)
            {
                outputTool.MenuItemCopy_Click(searchBox, e);
                return;
            }

            if (logTool.IsActiveContent)
            {
                logTool.MenuItemCopy_Click(searchBox, e);
                return;
            }

            if (resultsTool.IsActiveContent)
            {
                resultsTool.copyMenu_Click(searchBox, e);
                return;
            }

            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }

            if (currentActiveEditor.SelectedText != "")
            {
                System.Windows.Clipboard.SetText(currentActiveEditor.SelectedText, System.Windows.TextDataFormat.UnicodeText);
                refreshPasteButton();
            }
        }

        /// <summary>
        /// The clipboard format decides the action, checked in this order: comma-separated data
        /// opens the table dialog, an image goes to PasteImage_Click, and TexCommandKey data goes
        /// to PasteEquation_Click. Each of these applies only to ActiveEditor. In the Python
        /// document they fall through to a plain text paste.
        /// </summary>
        public void Paste_Click(object sender, RoutedEventArgs e)
        {
            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }

            if (System.Windows.Clipboard.ContainsData(System.Windows.Forms.DataFormats.CommaSeparatedValue))
            {
                if (ActiveEditor != null)
                {
                    PasteTable_Click(sender, e);
                    return;
                }
            }

            if (System.Windows.Clipboard.ContainsImage())
            {
                if (ActiveEditor != null)
                {
                    PasteImage_Click(sender, e);
                    return;
                }
            }

            if (System.Windows.Clipboard.ContainsData(TexCommandKey))
            {
                if (ActiveEditor != null)
                {
                    PasteEquation_Click(sender, e);
                    return;
                }
            }

            // An empty clipboard text leaves the editor unchanged.
            string pasteText = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.UnicodeText);
            if (pasteText != "")
            {
                currentActiveEditor.SelectedText = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.UnicodeText);
                currentActiveEditor.SelectionLength = 0;
                // The selection is collapsed to its start, then SelectionStart moves forward by
                // the pasted length, which puts the caret after the inserted text. For example,
                // three characters pasted at offset 10 leave the caret at 13.
                currentActiveEditor.SelectionStart += pasteText.Length;
                if (ActiveEditor != null)
                    ActiveEditorForm.saved = false;
            }
        }

        /// <summary>
        /// Opens the Table dialog with true and null; the dialog result is not used here.
        /// </summary>
        private void PasteTable_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;

            Table table = new Table(this, true, null);
            DialogResult tableResult = table.ShowDialog();
        }

        /// <summary>
        /// Saves the clipboard image to a file the user chooses, then opens the Figure dialog for
        /// that file.
        /// </summary>
        private void PasteImage_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;

            System.Drawing.Bitmap image;
            // The WPF image is encoded as BMP into a memory stream and reloaded as a
            // System.Drawing.Bitmap. The stream stays open, as GDI+ needs for a bitmap built from
            // a stream.
            MemoryStream ms = new MemoryStream();
            BitmapEncoder encoder = new BmpBitmapEncoder();
            BitmapSource bitmapSource = System.Windows.Clipboard.GetImage();
            if (bitmapSource == null)
                return;
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(ms);
            image = new System.Drawing.Bitmap(ms);

            if (saveOtherDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = ioPath.GetFileName(saveOtherDialog.FileName);
                System.Drawing.Imaging.ImageFormat imageType;
                // The format comes from the last three characters of the file name, compared
                // case-sensitively. "fig.jpg" saves as JPEG and "fig.bmp" as BMP. "fig.jpeg",
                // "fig.JPG", other endings and names of three characters or fewer all save as PNG.
                if (fileName.Length > 3)
                {
                    string fileExtension = System.IO.Path.GetFileName(saveOtherDialog.FileName).Substring(fileName.Length - 3, 3);
                    switch (fileExtension)
                    {
                        case "png":
                            imageType = System.Drawing.Imaging.ImageFormat.Png;
                            break;
                        case "jpg":
                            imageType = System.Drawing.Imaging.ImageFormat.Jpeg;
                            break;
                        case "bmp":
                            imageType = System.Drawing.Imaging.ImageFormat.Bmp;
                            break;
                        default:
                            imageType = System.Drawing.Imaging.ImageFormat.Png;
                            break;
                    }
                }
                else
                    imageType = System.Drawing.Imaging.ImageFormat.Png;

                image.Save(saveOtherDialog.FileName, imageType);

                // Runs only after the file is saved, so the Figure dialog gets a path that exists.
                DialogResult dr = new Figure(saveOtherDialog.FileName, "", this, false, null).ShowDialog();
            }
        }
        /// <summary>
        /// Requires an open editor form; the paste itself is done by pasteMML.
        /// </summary>
        private void PasteEquation_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;
            pasteMML();
        }

        /// <summary>
        /// When the navigator pane is active, Delete goes to the navigator instead of the editor.
        /// </summary>
        public void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (navigator.IsActiveContent)
            {
                navigator.MenuItemDelete_Click(sender, e);
                return;
            }

            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }

            // A selection is removed in one step; otherwise one character at the caret is deleted.
            if (currentActiveEditor.SelectionLength > 0)
            {
                currentActiveEditor.SelectedText = "";
                if (ActiveEditor != null)
                    ActiveEditorForm.saved = false;
            }
            else
                if (currentActiveEditor.SelectionStart < currentActiveEditor.Text.Length)
                {
                    // When two characters follow the caret and together equal newLine, both are
                    // removed, so a two-character line break goes in one press. At the last
                    // character one is removed, and at the end of the text nothing happens.
                    if (currentActiveEditor.SelectionStart + 1 < currentActiveEditor.Text.Length)
                    {
                        if (currentActiveEditor.Text.Substring(currentActiveEditor.SelectionStart, 2) == newLine)
                            currentActiveEditor.Document.Remove(currentActiveEditor.SelectionStart, 2);
                        else
                            currentActiveEditor.Document.Remove(currentActiveEditor.SelectionStart, 1);
                    }
                    else
                        currentActiveEditor.Document.Remove(currentActiveEditor.SelectionStart, 1);

                    if (ActiveEditor != null)
                        ActiveEditorForm.saved = false;
                }
        }

        /// <summary>
        /// The form is marked unsaved before undoing, even when there is nothing to undo.
        /// </summary>
        public void Undo_Click(object sender, RoutedEventArgs e)
        {
            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }
            else
                ActiveEditorForm.saved = false;

            // Set before Undo runs, so it is already true while the undo changes the document.
            lastChangeWasMadeByUnOrReDo = true;
            bool undone = currentActiveEditor.Undo();
            // Only the main editor refreshes the navigator; the Python document does not.
            if (ActiveEditor != null)
                navigator.refreshAll();
        }

        /// <summary>
        /// Mirrors Undo_Click, calling Redo instead.
        /// </summary>
        public void Redo_Click(object sender, RoutedEventArgs e)
        {
            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }
            else
                ActiveEditorForm.saved = false;

            lastChangeWasMadeByUnOrReDo = true;
            bool redone = currentActiveEditor.Redo();
            if (ActiveEditor != null)
                navigator.refreshAll();
        }

        /// <summary>
        /// Selects all text in ActiveEditor, or in the Python editor when that document is active.
        /// </summary>
        public void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            PridelixTextEditor currentActiveEditor = ActiveEditor;
            if (currentActiveEditor == null)
            {
                if (pythonDocument.IsActiveDocument) currentActiveEditor = pythonDocument.Editor;
                else
                    return;
            }
            currentActiveEditor.SelectAll();
        }
        /// <summary>
        /// Puts "%" at line starts. This works only on ActiveEditor, and the Python document is
        /// never affected.
        /// </summary>
        public void CommentOut_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveEditorForm == null)
                return;
            if (ActiveEditor == null)
                return;
            // With no selection, only the caret's line gets a "%", at its first offset.
            if (ActiveEditor.SelectionLength == 0)
            {
                ICSharpCode.AvalonEdit.Document.TextAnchor ta = ActiveEditor.Document.CreateAnchor(ActiveEditor.CaretOffset);
                // An anchor at the caret gives its line number, and the offset of that line's
                // start is looked up. If that offset is not below the text length, the "%" goes at
                // the end of the text.
                int intPos = ActiveEditor.Document.GetOffset(new TextLocation(ta.Line, 0));
                if (ActiveEditor.Text.Length > intPos)
                    ActiveEditor.Document.Insert(intPos, "%");
                else
                    ActiveEditor.Document.Insert(ActiveEditor.Text.Length, "%");
            }
            else
            {
                // Works on a copy of the selected text. The edited copy replaces the selection in
                // one step.
                string OrgText = ActiveEditor.SelectedText;
                int startLine = ActiveEditor.Document.CreateAnchor(ActiveEditor.SelectionStart).Line;
                int endLine = ActiveEditor.Document.CreateAnchor(ActiveEditor.SelectionStart + ActiveEditor.SelectionLength).Line;
                int counter = 0;
                for (int i = startLine; i <= endLine; i++)
                {
                    // Turns the line's start offset into an index within the copied text. counter
                    // adds one for each "%" already inserted, since each shifts later text by one.
                    // For example, with the selection at offset 5 and line starts at 3 and 12: the
                    // first line gives -2 and is skipped, and the next gives 7, so "%" goes in at
                    // index 7.
                    int intPos = ActiveEditor.Document.GetOffset(new TextLocation(i, 0)) - ActiveEditor.SelectionStart + counter;
                    if (OrgText.Length > intPos && intPos >= 0)
                    {
                        OrgText = OrgText.Substring(0, intPos) + "%" + OrgText.Substring(intPos);
                        counter++;
                    }
                    else
                        OrgText.Insert(OrgText.Length, "%");
                }
                // Replacing the selected text applies all inserted "%" characters as one change.
                ActiveEditor.SelectedText = OrgText;

            }
            // Runs in both branches, so folding is refreshed after any comment insertion.
            RequestFoldingRefresh();
        }


        #endregion Edit

        #endregion Menu

        
    }
}
