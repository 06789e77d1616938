using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Diagnostics;
using Microsoft.Win32;
using System.Xml;
using Clipboard = System.Windows.Clipboard;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using ICSharpCode.AvalonEdit;
using Pridelix;
using Pridelix.MDI;
using Core;

using System.Windows.Forms.Integration;
using System.Threading;
using NHunspell;
using System.Windows.Documents;
using System.Windows.Shell;
using System.Windows.Interop;
using IronPython.Hosting;
using AvalonDock;
using Microsoft.Scripting.Hosting;

using Windows7.DesktopIntegration;
using Windows7.DesktopIntegration.WindowsForms;

using System.Windows.Automation;

using System.Globalization;
using System.Xml.XPath;


namespace Pridelix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Static field initializers run inside the type initializer, so GetCurrentMethod here
        /// returns that initializer. The logger name is therefore the type name, a resource
        /// separator string and the initializer's name, and it is shared by every instance.
        /// </summary>
        public static log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType +
                                         StringResources.fc(1144) + System.Reflection.MethodBase.GetCurrentMethod().Name);

        // Clipboard API
        public const int WM_DRAWCLIPBOARD = 0x0308;
        /// <summary>
        /// Win32 clipboard-viewer chain messages: WM_DRAWCLIPBOARD arrives when clipboard contents
        /// change, and WM_CHANGECBCHAIN arrives when a window leaves the chain.
        /// </summary>
        public const int WM_CHANGECBCHAIN = 0x030D;
        /// <summary>
        /// Adds the given window to the clipboard-viewer chain and returns the handle of the next
        /// viewer, which a chain member has to remember so it can pass chain messages on.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SetClipboardViewer(IntPtr hWnd);
        /// <summary>
        /// Removes a window from the viewer chain; the second argument must be the next-viewer
        /// handle received when the window joined.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int ChangeClipboardChain(IntPtr hWnd, IntPtr hWndNext);
      
        /// <summary>
        /// Plain SendMessage import; it blocks until the target window has processed the message,
        /// which is how chain messages are passed to the next viewer.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Word lists for LaTeX commands, LaTeX environments and BibTeX commands; they stay null
        /// until something assigns them, so readers must expect null.
        /// </summary>
        public string[] latexCommands;
        public string[] latexEnvironments;
        public string[] bibtexCommands;

        /// <summary>
        /// Keys are stored as resource strings and resolved once, when the type is first used.
        /// </summary>
        private static readonly string TexCommandKey =
            StringResources.fc(121294);
        private static readonly string BibCommandKey =
            StringResources.fc(121333);
        private static readonly string EnvironmentCommandKey =
            StringResources.fc(121350);
        private static readonly string PackageKey =
            StringResources.fc(121365);
        private static readonly string ProjectKey =
            StringResources.fc(121380);
        /// <summary>
        /// Set by startCompilation to the file that is actually compiled, which is the project's
        /// master file when one is in use; it is empty until the first compile.
        /// </summary>
        private string masterFilePath = "";
        /// <summary>
        /// Path returned by the output tool's compile call, later handed to the custom viewer or to
        /// the Sumatra view.
        /// </summary>
        private string lastOutputPath = "";
        public bool refreshFolding = true;
        private string foldingTextCurrent;
        private string foldingTextPrevious;
        /// <summary>
        /// Starts out empty rather than null, so it can be compared against new folding text
        /// without a null check.
        /// </summary>
        private string foldingTextSnapshot = "";
        private const int historyLimit = 20;
        private const int listLimit = 10;
        private const int shortLimit = 5;
        private List<string> searchHistory = new List<string>();
        /// <summary>
        /// Icons are decoded once per window from resource URIs; RelativeOrAbsolute accepts either
        /// form of URI the resource string may hold.
        /// </summary>
        private ImageSource compileIconOk = new BitmapImage(new Uri(StringResources.fc(120980), UriKind.RelativeOrAbsolute));
        private ImageSource compileIconRunning = new BitmapImage(new Uri(StringResources.fc(121075), UriKind.RelativeOrAbsolute));
        private ImageSource compileIconError = new BitmapImage(new Uri(StringResources.fc(121164), UriKind.RelativeOrAbsolute));
        private string lastCompileCommand = "";
        private string lastViewerCommand = "";
        /// <summary>
        /// Handle to a background compile thread; any UI work done from it has to go through the
        /// WPF dispatcher.
        /// </summary>
        private Thread compileThread;
        private bool isClosing;
        private bool isLoading;
        private System.Windows.Forms.SaveFileDialog saveTexDialog;
        private System.Windows.Forms.SaveFileDialog saveBibDialog;
        private System.Windows.Forms.SaveFileDialog saveOtherDialog;
        private System.Windows.Forms.OpenFileDialog openTexDialog;
        private System.Windows.Forms.OpenFileDialog openBibDialog;
        private System.Windows.Forms.OpenFileDialog openImageDialog;
        /// <summary>
        /// WinForms timers raise Tick through the UI message loop, so their handlers run on the UI
        /// thread and can touch controls directly.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer;
        private System.Windows.Forms.Timer foldingUpdateTimer;
        private System.Windows.Forms.Timer foldingTimer;
        public System.Windows.Forms.Timer autoSaveTimer;
        private System.Windows.Forms.Timer flashTimer;
        /// <summary>
        /// Commands are static and so shared by all MainWindow instances; the constructor calls
        /// RegisterCommandBindings right after InitializeComponent to attach them to this window.
        /// </summary>
        public static System.Windows.Input.RoutedCommand CreateNewTab = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand CreateNewDocument = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand OpenFile = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SaveFile = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SaveAll = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand CloseFile = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand Exit = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditCut = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditCopy = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditPaste = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand PasteTable = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand PasteImage = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand PasteEquation = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditDelete = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditUndo = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditRedo = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditSelectAll = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand CommentOut = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand RemoveComments = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditorSettings = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchFind = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchFindAgain = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchFindReverse = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SearchReplace = new RoutedCommand();
        
        /// <summary>
        /// Commands that control the embedded Sumatra PDF view (scrolling, paging, zoom and source
        /// sync); sumatraShortcuts below is a separate on/off flag for them.
        /// </summary>
        public static System.Windows.Input.RoutedCommand SumatraScrollUp = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraScrollDown = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraScrollLeft = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraScrollRight = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraScrollHome = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraScrollEnd = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraPageUp = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraPageDown = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraZoomIn = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraZoomOut = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand SumatraSync = new RoutedCommand();

        public static System.Windows.Input.RoutedCommand GoBackward = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand GoForward = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand ExpandFoldings = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand CollapseFoldings = new RoutedCommand();

        public static System.Windows.Input.RoutedCommand InsertDocumentHeader = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertPackages = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertOptions = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertMIP = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertTIP = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertSIP = new RoutedCommand();

        public static System.Windows.Input.RoutedCommand InsertBibliograhyMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertColorMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertFigureMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertHeadingMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertLabelMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertListMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertMathMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertMatrixMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertTableMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertTitleMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertNewCommandMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand InsertNewEnvironmentMenu = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand EditObject = new RoutedCommand();

        /// <summary>
        /// Run and Run2 both end in startCompilation, where the name of the clicked button or menu
        /// item decides which profile combo box is used.
        /// </summary>
        public static System.Windows.Input.RoutedCommand Run = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand Run2 = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand RunSync = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand Clean = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand Abort = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand Documentation = new RoutedCommand();
        public static System.Windows.Input.RoutedCommand PageBreak = new RoutedCommand();

        private static readonly string WindowTitle =
            StringResources.fc(121395);
        private static readonly string versionTitle =
            StringResources.fc(121408);
        public static string projectTabColor = StringResources.fc(121425);

        /// <summary>
        /// Deletes compiler side files for the current work. Each source path loses its last three
        /// characters and gets extension appended: with extension "aux", C:\doc\paper.tex becomes
        /// C:\doc\paper.aux. The extension is given without its dot, because the dot before the old
        /// extension is kept.
        /// </summary>
        private void DeleteAuxiliaryFiles(string extension)
        {
            List<string> files = new List<string>();
            // Project branch: the active project uses a master file, and either the active
            // editor's file belongs to the project or a project form is active. Otherwise only the
            // active editor's own file is handled, if there is one.
            if (((ActiveProject != null) && (ActiveProject.UseMasterFile)) && ((ActiveEditorForm != null && ((ActiveEditorForm.fileName != null) && (ActiveProject.HasFileInProject(ActiveEditorForm.fileName)))) || (ActiveProjectForm != null)))
            {
                if (ActiveProject.MasterFile != null)
                {
                    // Paths of three characters or fewer are skipped, because Substring would be
                    // left with nothing to strip. A master file that is also listed in Files is
                    // added twice; on the second pass File.Exists is false, so nothing happens.
                    if (ActiveProject.MasterFile.Filename.Length > 3)
                    {
                        files.Add(ActiveProject.MasterFile.Filename.Substring(0, ActiveProject.MasterFile.Filename.Length - 3) + extension);
                    }
                }
                foreach (string file in ActiveProject.Files)
                {
                    if (file.Length > 3)
                    {
                        files.Add(file.Substring(0, file.Length - 3) + extension);
                    }
                }
            }
            else if (ActiveEditorForm != null)
            {
                if (ActiveEditorForm.fileName != null)
                {
                    // Unlike the project branch, this path has no length guard before Substring.
                    files.Add(ActiveEditorForm.fileName.Substring(0, ActiveEditorForm.fileName.Length - 3) + extension);
                }
            }
            foreach (string fileName in files)
            {
                // Each file gets its own try, so one file that cannot be deleted, for example
                // because another program holds it open, produces a message box and the loop goes
                // on with the rest.
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show(
                        StringResources.fc(3572) + fileName +
                        StringResources.fc(3609),
                        StringResources.fc(3686), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Built from ApplicationData at construction time, so it holds whatever value
        /// ApplicationData had when the window was created.
        /// </summary>
        private string appDataFolderPath = string.Concat(ApplicationData, StringResources.fc(121269));

        /// <summary>
        /// These default to true but the constructor overwrites all three from its arguments before
        /// anything reads them.
        /// </summary>
        public bool isWinHigherEq8 = true;
        public bool isWinHigherEq7 = true;
        public bool isWinHigherEqVista = true;
        public string resetToLayout;
        
        /// <summary>
        /// Indexed directly by the SelectedIndex of ProfileComboBox and ProfileComboBoxAlt, so both
        /// lists must follow this list's order.
        /// </summary>
        public List<CompilerProfile> compilerProfiles;
        /// <summary>
        /// A value of -1 stands for no profile chosen, the same convention as a combo box
        /// SelectedIndex.
        /// </summary>
        public int currentProfile = -1;

        /// <summary>
        /// Handles of the next window in the clipboard-viewer chain; IntPtr.Zero means none has
        /// been recorded yet.
        /// </summary>
        private IntPtr clipboardNextHwnd = IntPtr.Zero;
        private IntPtr clipboardNextViewer = IntPtr.Zero;

        /// <summary>
        /// A reader and path saved so that a project load can be finished later, outside the call
        /// that started it.
        /// </summary>
        private XmlTextReader pendingReader;
        private string pendingProjectPath;
        private bool isProjectOpen;

        public string mac;
        public string miktexfolder = "";
        public string texlivefolder = "";
        public string spellLan = "";
        public string lastOpenedPath = "";

        public string[] allPackages;
        public ImageData[] imgData;

        private static CultureInfo cultureInfo;
        private static System.Resources.ResourceManager resourceManager;

        [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(IntPtr hwnd, string lpString, int cch);
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow", CharSet = CharSet.Auto)]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", CharSet = CharSet.Auto)]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hwnd);


        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        [DllImport("user32.dll", EntryPoint = "GetKeyState", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern short GetKeyState(int key);

        private const int maxRecentItems = 1000;

        private bool hideConsole;

     
        private Pridelix.MDI.Document lastEditorDocument;

        public Pridelix.MDI.Navigator navigator;
        public Pridelix.MDI.Output outputTool;
        public Pridelix.MDI.Explorer explorer;
        public Pridelix.MDI.Log logTool;
        public Pridelix.MDI.Results resultsTool;
        public Pridelix.MDI.Scripts scripts;
        public Pridelix.MDI.PythonDocument pythonDocument;
        public Pridelix.MDI.Insert insert;
        public NHunspell.Hunspell SpellLanguage;
        public PridelixSettings settings;
        /// <summary>
        /// The project tab and the project data are separate fields, so each one can be null on its
        /// own.
        /// </summary>
        public Pridelix.MDI.Project ActiveProjectTab = null;
        public PridelixProject ActiveProject = null;
        public bool CloseCanceled = false;
        public int searchMode;
        public Match lastMatchFound;
        public bool lastChangeWasMadeByUnOrReDo = false;
        /// <summary>
        /// The value 2, together with an existing customViewer file, makes startCompilation start
        /// the external viewer after compiling.
        /// </summary>
        public int pdfViewer = 0;
        public string sumatraDir;
        public bool folding = false;

        public bool autoCompletion = false;
        public string customViewer;
        public bool nonstopmode = false;
        public Color ActiveLineColor;
        public Color BackgroundColor;
        /// <summary>
        /// Written by SetCompilingState and read by ClearCompilingState, so the same button panel
        /// pair is put back that was switched away: 0 is the compile panels, any other value the
        /// run panels.
        /// </summary>
        private int compileMode;

        public bool sumatraThere = false;
        public bool sumatraShortcuts = false;
        public Encoding fileEncoding;
        public bool insertOverwrite = false;
        public bool autoSave = false;
        public int autoSaveTime;
        public bool addTypesToLabel;
        public bool showToolBar;
        public bool dontCleanPdf = false;
        public bool focusPdf = false;

        public bool syncProfiles;
        public bool syncScripts;

        private const int autoSaveDelay = 800;

        private bool isSwitchingTab;

        public JumpPosition lastJumpPosition;
        public bool CloseProjectCancelled = false;
        public Document lastOpenedDoc;
        public bool opening;
        private string lastSearchText;
        private string lastReplaceText;
        private int searchStartIndex;
        private int tabIndex;
        private int lineCounter;
        private int columnCounter;
        private const int compileTimeout = 30000;
        public bool fileNotOpenedYet = false;

        private Pridelix.MDI.Document activeDocument;
        private AvalonDock.DocumentContent activeDocumentContent;

        private List<ListItem> recentFiles;
        private List<ListItem> recentProjects;

        private SplashForm splashScreen;
        private string startupFile;
        private int startupLine;

        private ObservableCollection<Pridelix.MDI.Document> documents;

        private bool isMenuOpen;

        /// <summary>
        /// Order matters here. InitializeComponent must come first so that named controls exist for
        /// RegisterCommandBindings and the later control setup. The OS flags are stored before
        /// ClearCompilingState because it reads isWinHigherEq7 for the taskbar call.
        /// </summary>
        public MainWindow(string arg, int line, SplashForm spl, bool winHigherEq8, bool winHigherEq7, bool winHigherEqVista, PridelixSettings s, string m)
        {
            InitializeComponent();
            RegisterCommandBindings();
            this.Title = WindowTitle;
            settings = s;
            splashScreen = spl;
            startupFile = arg;
            startupLine = line;
            mac = m;
            isWinHigherEqVista = winHigherEqVista;
            isWinHigherEq7 = winHigherEq7;
            isWinHigherEq8 = winHigherEq8;
            ActiveProjectTab = null;
            BindDataContext();
            MyDocuments = new ObservableCollection<Pridelix.MDI.Document>();
            // compileMode is still 0 at this point, so this shows compile panel A, enables the run
            // menu items and clears taskbar progress.
            ClearCompilingState();
            // Convert.ToInt32 turns a missing (null) setting into layout 0, while a stored value
            // that is not a number throws here, during construction.
            layoutCombo.SelectedIndex = Convert.ToInt32(settings.getValue(StringResources.fc(8575), null) as string);
            this.PreviewDrop += new DragEventHandler(MainWindow_Drop);
            this.AllowDrop = true;
            InitializeEditorState();
            fileMenu.SubmenuOpened += new RoutedEventHandler(fileMenuOpened);
            editMenu.SubmenuOpened += new RoutedEventHandler(editMenuOpened);
            viewMenu.SubmenuOpened += new RoutedEventHandler(viewMenuOpened);
            searchMenu.SubmenuOpened += new RoutedEventHandler(searchMenuOpened);
            insertMenu.SubmenuOpened += new RoutedEventHandler(insertMenuOpened);
            buildMenu.SubmenuOpened += new RoutedEventHandler(buildMenuOpened);
            helpMenu.SubmenuOpened += new RoutedEventHandler(helpMenuOpened);
            ProfileComboBox.SelectionChanged += new SelectionChangedEventHandler(cMode_SelectionChanged);
            Activated += new EventHandler(MainWindow_Activated);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
            // Opening files waits for ContentRendered, so the window and its dock panels are
            // visible first. The handler runs again if the window content is rendered anew.
            ContentRendered += (sender, e) => openFiles(startupFile, startupLine);
        }

        /// <summary>
        /// Passes one line of compiler output to the output tool and returns that tool's answer
        /// unchanged.
        /// </summary>
        public bool compilerLine(string line)
        {
            return outputTool.enterLine(line);
        }

        /// <summary>
        /// Mode 0 swaps the compile button panel from A to B; any other mode swaps the run panel
        /// instead. In both cases the progress image appears, the run, run2, sync and clean items
        /// are disabled and abort is enabled.
        /// </summary>
        private void SetCompilingState(int mode)
        {
            compileMode = mode;
            if (mode == 0)
            {
                compileButtonsPanelB.Visibility = Visibility.Visible;
                compileButtonsPanelA.Visibility = Visibility.Collapsed;
            }
            else
            {
                runButtonsPanelB.Visibility = Visibility.Visible;
                runButtonsPanelA.Visibility = Visibility.Collapsed;
            }
            // startCompilation uses the visibility of this image as its "compile in progress"
            // flag.
            compileProgressImage.Visibility = Visibility.Visible;
            runMenuItem.IsEnabled = run2MenuItem.IsEnabled = runSyncMenuItem.IsEnabled = cleanMenuItem.IsEnabled = false;
            abortMenuItem.IsEnabled = true;
            if (isWinHigherEq7)
            {
                // On Windows 7 and later the taskbar button shows a progress indicator with no
                // fixed end while compiling.
                WPFExtensions.SetTaskbarProgressState(this, Windows7Taskbar.ThumbnailProgressState.Indeterminate);
            }
        }

        /// <summary>
        /// Undoes SetCompilingState for the stored mode. It touches WPF controls, so it has to run
        /// on the UI thread.
        /// </summary>
        private void ClearCompilingState()
        {
            if (compileMode == 0)
            {
                compileButtonsPanelB.Visibility = Visibility.Collapsed;
                compileButtonsPanelA.Visibility = Visibility.Visible;
            }
            else
            {
                runButtonsPanelB.Visibility = Visibility.Collapsed;
                runButtonsPanelA.Visibility = Visibility.Visible;
            }
            compileProgressImage.Visibility = Visibility.Collapsed;
            runMenuItem.IsEnabled = run2MenuItem.IsEnabled = runSyncMenuItem.IsEnabled = cleanMenuItem.IsEnabled = true;
            abortMenuItem.IsEnabled = false;
            if (isWinHigherEq7)
            {
                WPFExtensions.SetTaskbarProgressState(this, Windows7Taskbar.ThumbnailProgressState.NoProgress);
            }
        }

        /// <summary>
        /// Does nothing unless an editor or a project form is active. Unsaved files are written
        /// before compiling, so the compiler sees what is on screen.
        /// </summary>
        public void startCompilation(object sender)
        {
            if (ActiveEditor == null && ActiveProjectForm == null)
            {
                return;
            }
            // A running compile is found through the progress image. Answering No leaves it
            // running and returns; Yes aborts it and starts the new compile.
            if (compileProgressImage.IsVisible)
            {
                if (System.Windows.Forms.MessageBox.Show(StringResources.fc(3709), StringResources.fc(3798),
                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
                Abort_Click(null, null);
            }
            // Compiles the project's master file only when the project uses one and the current
            // view belongs to the project. Otherwise it saves and compiles the active editor's
            // file.
            if (ActiveProject != null
                && (ActiveProjectForm != null || ActiveProject.HasFileInProject(ActiveEditorForm.fileName))
                && ActiveProject.UseMasterFile)
            {
                saveAllInProject();
                masterFilePath = ActiveProject.MasterFile.Filename;
            }
            else if (ActiveEditor != null)
            {
                Save_Click(null, null);
                masterFilePath = ActiveEditorForm.fileName;
            }
            else
            {
                return;
            }
            // Stops quietly if the chosen path is not on disk, for example a document that was
            // never written to a file.
            if (!File.Exists(masterFilePath))
            {
                return;
            }
            if (masterFilePath.Length > 4)
            {
                CompilerProfile profile = null;
                // Exact type comparison: the alternate profile box and run mode 1 are used only
                // when sender is exactly a Button or MenuItem with one of the two resource names.
                // Any other sender, including subclasses, uses the main box and mode 0.
                if ((sender.GetType() == typeof(System.Windows.Controls.Button) && (sender as System.Windows.Controls.Button).Name == StringResources.fc(3815))
                    || (sender.GetType() == typeof(System.Windows.Controls.MenuItem) && (sender as System.Windows.Controls.MenuItem).Name == StringResources.fc(3838)))
                {
                    // With no profile selected it returns before SetCompilingState, so the UI
                    // stays idle, although files were already saved above.
                    if (ProfileComboBoxAlt.SelectedIndex == -1)
                    {
                        return;
                    }
                    profile = compilerProfiles[ProfileComboBoxAlt.SelectedIndex];
                    SetCompilingState(1);
                }
                else
                {
                    if (ProfileComboBox.SelectedIndex == -1)
                    {
                        return;
                    }
                    profile = compilerProfiles[ProfileComboBox.SelectedIndex];
                    SetCompilingState(0);
                }
                // Starts the compile through the output tool, which returns the output path that
                // the viewer code below uses.
                lastOutputPath = outputTool.compile(masterFilePath, miktexfolder, texlivefolder, profile);
                // A substring found in the custom viewer's path chooses between starting it as a
                // separate process with the output path as its argument and refreshing the
                // built-in Sumatra view.
                if (pdfViewer == 2 && File.Exists(customViewer))
                {
                    if (customViewer.IndexOf(StringResources.fc(3855)) != -1)
                    {
                        Process viewer = new Process();
                        viewer.StartInfo.WorkingDirectory = Path.GetDirectoryName(customViewer);
                        viewer.StartInfo.FileName = customViewer;
                        viewer.StartInfo.Arguments = StringResources.fc(3874) + lastOutputPath + StringResources.fc(3891);
                        viewer.Start();
                    }
                    else if (customViewer.IndexOf(StringResources.fc(3894)) != -1 || customViewer.IndexOf(StringResources.fc(3909)) != -1)
                    {
                        UpdateSumatraView(lastOutputPath);
                    }
                }
            }
        }

        /// <summary>
        /// Saves every open document whose file is in the active project and has unsaved changes,
        /// and reports whether any was saved. Only items whose exact type is MDI.Document are
        /// looked at. ActiveProject must not be null.
        /// </summary>
        public bool saveAllInProject()
        {
            bool savedAny = false;
            for (int i = 0; i < dockingManager.Documents.Count; i++)
            {
                if (dockingManager.Documents[i].GetType() == typeof(Pridelix.MDI.Document))
                {
                    Pridelix.MDI.Document doc = (Pridelix.MDI.Document)dockingManager.Documents[i];
                    if (ActiveProject.HasFileInProject(doc.fileName) && !doc.saved)
                    {
                        Save(doc);
                        savedAny = true;
                    }
                }
            }
            return savedAny;
        }

        /// <summary>
        /// End of the compile cycle: restores the buttons, menu items and taskbar state that
        /// SetCompilingState changed.
        /// </summary>
        public void CompileDone()
        {
            ClearCompilingState();
        }

        /// <summary>
        /// Hands the log file path to the log tool, which does the actual reading.
        /// </summary>
        public void BeginLogging(string logfile)
        {
            logTool.StartLogging(logfile);
        }

        public void LogEnd()
        {
            logTool.LogEnd();
        }

        /// <summary>
        /// The parameterless overload passes false to the overload that takes a flag.
        /// </summary>
        public void OpenPDF()
        {
            OpenPDF(false);
        }
    }
}
