using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using NDde.Client;
using Docs = System.Windows.Documents;

namespace Pridelix
{
    public sealed partial class MainWindow : Window
    {
        private static readonly DependencyProperty MyDocumentsProperty =
            DependencyProperty.Register("MyDocuments", typeof(ObservableCollection<MDI.Document>), typeof(MainWindow));

        private const string rssFeedUrl = "http://project.example/news.rss";

        private readonly string newLine = Environment.NewLine;

        /// <summary>
        /// The documents the docking manager shows; its DocumentsSource is bound to this.
        /// </summary>
        public ObservableCollection<MDI.Document> MyDocuments
        {
            get { return (ObservableCollection<MDI.Document>)GetValue(MyDocumentsProperty); }
            set { SetValue(MyDocumentsProperty, value); }
        }

        private void BindDataContext()
        {
            DataContext = this;
        }

        /// <summary>
        /// Creates the Windows Forms timers and file dialogs. The auto-save timer follows the
        /// interval and switch that refreshSettings has read.
        /// </summary>
        public void loadWFControls()
        {
            refreshTimer = new System.Windows.Forms.Timer { Interval = 100 };
            refreshTimer.Tick += updateTimer_Tick;
            foldingTimer = new System.Windows.Forms.Timer { Interval = 1000 };
            foldingTimer.Tick += foldingTimer_Tick;
            foldingUpdateTimer = new System.Windows.Forms.Timer { Interval = 2000 };
            foldingUpdateTimer.Tick += checkFoldingTimer_Tick;
            autoSaveTimer = new System.Windows.Forms.Timer { Interval = autoSaveTime };
            autoSaveTimer.Tick += autoSaveTimer_Tick;
            refreshTimer.Start();
            foldingTimer.Start();
            foldingUpdateTimer.Start();
            autoSaveTimer.Enabled = autoSave;

            string texFilter = "LaTeX files (*.tex)|*.tex|BibTeX files (*.bib)|*.bib|All files (*.*)|*.*";
            string projectFilter = "Pridelix projects (*.itproj)|*.itproj";
            openTexDialog = new System.Windows.Forms.OpenFileDialog { Filter = texFilter, Multiselect = true };
            saveTexDialog = new System.Windows.Forms.SaveFileDialog { Filter = texFilter };
            openBibDialog = new System.Windows.Forms.OpenFileDialog { Filter = projectFilter };
            saveBibDialog = new System.Windows.Forms.SaveFileDialog { Filter = projectFilter };
            openImageDialog = new System.Windows.Forms.OpenFileDialog { Filter = "MathML files (*.mml;*.xml)|*.mml;*.xml|All files (*.*)|*.*" };
            saveOtherDialog = new System.Windows.Forms.SaveFileDialog { Filter = "PNG image (*.png)|*.png|JPEG image (*.jpg)|*.jpg|Bitmap (*.bmp)|*.bmp" };
        }

        /// <summary>
        /// Documents without a file are left alone, since saving them would open the Save As dialog.
        /// </summary>
        private void autoSaveTimer_Tick(object sender, EventArgs e)
        {
            foreach (MDI.Document document in MyDocuments)
            {
                if (!document.saved && File.Exists(document.fileName))
                {
                    Save(document);
                }
            }
        }

        #region Recent files and news

        /// <summary>
        /// The recent names are kept newest first in one setting, separated by "|". Project files
        /// go to recentProjects, all others to recentFiles.
        /// </summary>
        private void LoadRecentFiles()
        {
            recentFiles = new List<ListItem>();
            recentProjects = new List<ListItem>();
            foreach (string name in StoredRecentFiles())
            {
                (name.ToLower().EndsWith(".itproj") ? recentProjects : recentFiles).Add(new ListItem { Name = name });
            }
        }

        private List<string> StoredRecentFiles()
        {
            return new List<string>(((settings.getValue("recentFiles") as string) ?? "").Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A name already in the list moves to the top instead of being listed twice.
        /// </summary>
        private void AddRecentFile(string fileName)
        {
            List<string> names = StoredRecentFiles();
            names.RemoveAll(name => string.Equals(name, fileName, StringComparison.OrdinalIgnoreCase));
            names.Insert(0, fileName);
            if (names.Count > maxRecentItems)
            {
                names.RemoveRange(maxRecentItems, names.Count - maxRecentItems);
            }
            settings.setValue("recentFiles", string.Join("|", names));
            LoadRecentFiles();
            RebuildRecentMenu();
            RefreshRecentPanels();
        }

        private void RebuildRecentMenu()
        {
            FillRecentMenu(recentFilesMenuItem, recentFiles);
            FillRecentMenu(recentProjectsMenuItem, recentProjects);
        }

        private void FillRecentMenu(MenuItem menu, List<ListItem> items)
        {
            menu.Items.Clear();
            for (int i = 0; i < items.Count && i < listLimit; i++)
            {
                string name = items[i].Name;
                MenuItem item = new MenuItem { Header = name.Replace("_", "__") };
                item.Click += (sender, e) => openFiles(name, 0);
                menu.Items.Add(item);
            }
            menu.IsEnabled = menu.Items.Count > 0;
        }

        /// <summary>
        /// The start page shows the newest few files and projects.
        /// </summary>
        private void RefreshRecentPanels()
        {
            recentFilesPanel.Children.Clear();
            recentProjectsPanel.Children.Clear();
            for (int i = 0; i < recentFiles.Count && i < shortLimit; i++)
            {
                string name = recentFiles[i].Name;
                AddStartPageLink(recentFilesPanel, Path.GetFileName(name), name, () => openFiles(name, 0));
            }
            for (int i = 0; i < recentProjects.Count && i < shortLimit; i++)
            {
                string name = recentProjects[i].Name;
                AddStartPageLink(recentProjectsPanel, Path.GetFileName(name), name, () => openFiles(name, 0));
            }
        }

        private void AddStartPageLink(Panel panel, string text, string toolTip, Action open)
        {
            Button link = new Button { Content = text, ToolTip = toolTip, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(2) };
            link.Click += (sender, e) => open();
            panel.Children.Add(link);
        }

        /// <summary>
        /// The feed is read on a worker thread, and only while the system reports a connection.
        /// The start page then lists the newest items; each opens its page in the browser.
        /// </summary>
        private void LoadRssFeed()
        {
            int flags;
            if (!InternetGetConnectedState(out flags, 0))
            {
                return;
            }
            new Thread(delegate ()
            {
                try
                {
                    XmlDocument feed = new XmlDocument();
                    feed.Load(rssFeedUrl);
                    XmlNodeList entries = feed.SelectNodes("//item");
                    Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        newsPanel.Children.Clear();
                        for (int i = 0; i < entries.Count && i < shortLimit; i++)
                        {
                            XmlNode link = entries[i].SelectSingleNode("link");
                            string url = link != null ? link.InnerText : "";
                            AddStartPageLink(newsPanel, entries[i].SelectSingleNode("title").InnerText, url, () => OpenUrl(url));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    log.Debug("rss", ex);
                }
            }) { IsBackground = true }.Start();
        }

        #endregion

        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            Drop(e);
        }

        /// <summary>
        /// Dropped files are opened. Other data is left to the control under the mouse.
        /// </summary>
        public new void Drop(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            int openedCount = openFiles((string[])e.Data.GetData(DataFormats.FileDrop), 0);
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the bounds that restoreMainSize reads at the next start. A maximized window keeps
        /// its normal bounds, and a minimized one changes nothing.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Rect bounds = RestoreBounds;
            if (WindowState == WindowState.Minimized || bounds.IsEmpty)
            {
                return;
            }
            settings.setValue("Maximized", WindowState == WindowState.Maximized);
            settings.setValue("PositionX", ((int)bounds.Left).ToString());
            settings.setValue("PositionY", ((int)bounds.Top).ToString());
            settings.setValue("PositionW", ((int)bounds.Width).ToString());
            settings.setValue("PositionH", ((int)bounds.Height).ToString());
        }

        private void PageBreak_Click(object sender, RoutedEventArgs e)
        {
            InsertAtCaret("\\newpage" + newLine);
        }

        /// <summary>
        /// Shift+Enter in a document: the editor adds its own line break after this.
        /// </summary>
        public void LineBreak_Click(object sender, RoutedEventArgs e)
        {
            InsertAtCaret("\\\\");
        }

        private void InsertAtCaret(string text)
        {
            if (ActiveEditor == null)
            {
                return;
            }
            int offset = ActiveEditor.CaretOffset;
            ActiveEditor.Document.Insert(offset, text);
            ActiveEditor.CaretOffset = offset + text.Length;
            ActiveEditorForm.saved = false;
        }

        #region PDF viewer

        /// <summary>
        /// The main window of the first process whose name contains name, or IntPtr.Zero.
        /// </summary>
        private static IntPtr FindProcessWindow(string name)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.Contains(name) && process.MainWindowHandle != IntPtr.Zero)
                {
                    return process.MainWindowHandle;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Hands the file to a running Sumatra through its DDE Open command (file, new window, focus,
        /// reload). False when none runs or it does not answer.
        /// </summary>
        private static bool SumatraOpen(string pdf, bool focus, bool reload)
        {
            if (FindProcessWindow("SumatraPDF") == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                DdeClient client = new DdeClient("SUMATRA", "control");
                client.Connect();
                client.Execute("[Open(\"" + pdf + "\", 0, " + (focus ? 1 : 0) + ", " + (reload ? 1 : 0) + ")]", 1000);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A running Sumatra shows the file, taking the focus when the settings ask for it;
        /// otherwise the custom viewer is started with it.
        /// </summary>
        private void OpenInSumatra(string pdf)
        {
            if (!SumatraOpen(pdf, focusPdf, false))
            {
                bool ok = new Process
                {
                    StartInfo = { WorkingDirectory = Path.GetDirectoryName(customViewer), FileName = customViewer, Arguments = "\"" + pdf + "\"" }
                }.Start();
            }
        }

        /// <summary>
        /// Opens the file in the Sumatra set in the settings, through DDE when it already runs.
        /// </summary>
        public void openFileWithSumatra(string pdf)
        {
            if (SumatraOpen(pdf, focusPdf, false))
            {
                return;
            }
            if (!sumatraThere)
            {
                System.Windows.Forms.MessageBox.Show("\"" + sumatraDir + "\"" + " not found!", "Pridelix Standard Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            bool ok = new Process
            {
                StartInfo = { WorkingDirectory = Path.GetDirectoryName(sumatraDir), FileName = sumatraDir, Arguments = "\"" + pdf + "\"" }
            }.Start();
        }

        /// <summary>
        /// As a compile starts, a Sumatra that already runs reloads the file without taking the
        /// focus. Without one nothing happens here.
        /// </summary>
        private void UpdateSumatraView(string pdf)
        {
            bool sent = SumatraOpen(pdf, false, true);
        }

        /// <summary>
        /// key is a Windows virtual-key code, sent to the viewer's window as pressed and released.
        /// Only while the viewer shortcuts are switched on in the settings.
        /// </summary>
        private void SendSumatraShortcut(int key)
        {
            IntPtr viewer = FindProcessWindow("SumatraPDF");
            if (!sumatraShortcuts || viewer == IntPtr.Zero)
            {
                return;
            }
            // WM_KEYDOWN, then WM_KEYUP.
            SendMessage(viewer, 0x0100, (IntPtr)key, IntPtr.Zero);
            SendMessage(viewer, 0x0101, (IntPtr)key, IntPtr.Zero);
        }

        /// <summary>
        /// Runs on compileThread: waits until the job that RunSync_Click started has ended, then
        /// shows the caret position of the document that was active then.
        /// </summary>
        private void WaitAndJumpToSumatra()
        {
            while (Dispatcher.Invoke(() => compileProgressImage.Visibility == Visibility.Visible))
            {
                Thread.Sleep(200);
            }
            Dispatcher.Invoke(() =>
            {
                if (lastEditorDocument != null)
                {
                    lastEditorDocument.jumpToSumatra(false);
                }
            });
        }

        #endregion

        private void StartProcess(string fileName)
        {
            bool ok = new Process
            {
                StartInfo = { WorkingDirectory = Path.GetDirectoryName(fileName), FileName = fileName }
            }.Start();
        }

        /// <summary>
        /// Prints the editor's text in its font on the printer chosen in the print dialog; title
        /// names the job.
        /// </summary>
        private void printTex(PridelixTextEditor editor, string title)
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            Docs.FlowDocument document = new Docs.FlowDocument(new Docs.Paragraph(new Docs.Run(editor.Text)))
            {
                FontFamily = editor.FontFamily,
                FontSize = editor.FontSize,
                PageWidth = dialog.PrintableAreaWidth,
                PageHeight = dialog.PrintableAreaHeight,
                ColumnWidth = dialog.PrintableAreaWidth,
                PagePadding = new Thickness(48)
            };
            dialog.PrintDocument(((Docs.IDocumentPaginatorSource)document).DocumentPaginator, title);
        }

        #region Jumps and navigator items

        /// <summary>
        /// True for the document the last link jump started from.
        /// </summary>
        private bool IsSameDocumentAsJump(MDI.Document document)
        {
            return document.fileName != null && document.fileName == lastJumpPosition.Filename;
        }

        private bool IsJumpDocument(MDI.Document document)
        {
            return lastJumpPosition != null && IsSameDocumentAsJump(document);
        }

        /// <summary>
        /// Walks the navigator's tree in text order. Items around the caret go to recentFiles,
        /// outermost first; other items that start before the caret, the document item excepted,
        /// go to recentProjects, nearest last. Returns the innermost item around the caret.
        /// </summary>
        private ListItem FindItemAtCaret(List<ListItem> items)
        {
            ListItem found = null;
            if (items == null)
            {
                return null;
            }
            int caret = ActiveEditor.CaretOffset;
            foreach (ListItem item in items)
            {
                if (item.StartPos > caret)
                {
                    continue;
                }
                if (caret <= item.EndPos)
                {
                    recentFiles.Add(item);
                    found = item;
                }
                else if (item.Type != ItemType.Document)
                {
                    recentProjects.Add(item);
                }
                ListItem inner = FindItemAtCaret(item.Children);
                if (inner != null)
                {
                    found = inner;
                }
            }
            return found;
        }

        #endregion
    }
}
