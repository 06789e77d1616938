/*
 * Runs a compiler profile's tool steps as child processes on a background thread, reads each
 * step's output line by line, and sorts what it recognises into errors, warnings, messages and
 * "written" entries shown in a filterable list. compile stores the source file and install folders
 * and starts refreshErrors, which builds each command line, lets findErrors parse the output, and
 * then notifies the main window; in live preview it repeats on a timer and reruns the steps only
 * after a save. The parser hands each finding to the UI thread through Dispatcher.Invoke, passing
 * it in shared fields such as errorText, errorLine and eFile, and Invoke waits, so the worker
 * cannot overwrite them before the UI method reads them. Each entry sits in one category list and,
 * while that category's toggle is checked, also in displayList, the list view's source. abort,
 * killProcess and waitForWarnings stop or restart the worker and its process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text;
using System.IO;

using System.Diagnostics;
using AvalonDock;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;

using ICSharpCode.AvalonEdit.Indentation.CSharp;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using Pridelix.MDI;
using System.Management;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace Pridelix.MDI {
    /// <summary>
    /// Interaction logic for Output.xaml
    /// </summary>
    public sealed partial class Output : DockableContent {
        /// <summary>
        /// Supplies settings, logging, the autosave timer, the active editor and the callbacks that
        /// open the PDF or report the compile as done.
        /// </summary>
        private MainWindow main;
        /// <summary>
        /// Serves only as the monitor for the lock statements around compiler; the field holds one
        /// boxed Point, so every lock on it uses the same object.
        /// </summary>
        private Object compileLock = new Point(1, 1);
        /// <summary>
        /// One list per category; resetErrors replaces all four, so they are null until the first
        /// compile, which refresh and the toggle handlers check for.
        /// </summary>
        List<Message> errorList;
        List<Message> warningList;
        List<Message> messageList;
        List<Message> writtenList;
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled, so the
        /// ItemsSource binding stays valid; it shares its Message objects with the category lists.
        /// </summary>
        List<Message> displayList;

        /// <summary>
        /// Written by compile and read by the worker and by loadErrorMessage, each time inside a
        /// lock on compileLock.
        /// </summary>
        private CompilerProfile compiler;

        private string errorName = "";
        /// <summary>
        /// Installation folders used by refreshErrors to build the full path of a step's
        /// executable.
        /// </summary>
        private string miktexPath = "";
        /// <summary>
        /// The source file passed to the steps; in live preview getErrorFile may switch it to the
        /// active editor's file.
        /// </summary>
        private string errorFile = "";
        private string texliveString = "";
        private string pathLog = "";
        /// <summary>
        /// compile and waitForWarnings each start a new worker here, and abort and waitForWarnings
        /// abort the one stored.
        /// </summary>
        private Thread pdfLatex;
        /// <summary>
        /// Set by abort so waitForWarnings does not start another worker; refreshErrors clears it
        /// when it begins.
        /// </summary>
        private bool killed = false;
        /// <summary>
        /// Set by killProcess once the process tree is gone, which stops refreshErrors before its
        /// next step.
        /// </summary>
        private bool previewKilled = false;
        private int killedPID = 0;

        /// <summary>
        /// Set by getErrorFile when neither a project nor an existing editor file is available;
        /// refreshErrors then leaves its loop.
        /// </summary>
        private bool noErrorFile;
        /// <summary>
        /// True when the steps should run on this pass: always outside live preview, and in live
        /// preview only when getErrorFile had to save something.
        /// </summary>
        private bool secondRun;

        /// <summary>
        /// findErrors fills these on the worker thread just before a Dispatcher.Invoke, and the
        /// invoked UI method reads them to build or extend an entry.
        /// </summary>
        private string errorText;
        private string errorLine;
        private string eText;
        private string eFile;
        private string eLine;
        private string backupLine;
        private string badboxText;
        private string badboxLine;
        /// <summary>
        /// Non-null once a "Runaway argument?" line has appeared in the current step; findErrors
        /// sets it back to null at the start of each step.
        /// </summary>
        private string runawayText;

        private int errors;
        private int warnings;
        private int messages;
        private int written;
        /// <summary>
        /// One running number shared by all categories, assigned as entries arrive and used as the
        /// view's sort key.
        /// </summary>
        private int lastNumber;

        /// <summary>
        /// Set by waitForWarnings after an error in live preview; while true, refreshErrors skips
        /// the steps, and getErrorFile clears it after a save.
        /// </summary>
        private bool logInput;
        /// <summary>
        /// Each pass of refreshErrors creates one and starts it again for every step; enterLine
        /// writes to its input and abort kills it.
        /// </summary>
        private Process process;
        /// <summary>
        /// abort kills the whole process tree only when this is "mdvipdfm".
        /// </summary>
        private string lastProcessFileName = "";

        /// <summary>
        /// Kept in a field because jumpToLine is also reached through the dispatcher, which passes
        /// no arguments.
        /// </summary>
        private string jumpLine;

        public Output(MainWindow m) {
            this.InitializeComponent();
            this.main = m;
            displayList = new List<Message>();
            registerList();
            // The default view is taken from ItemsSource, so registerList has to run first;
            // sorting by Number means entries the toggle handlers append to the end are shown by
            // that key, not by position.
            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).SortDescriptions.Add(new SortDescription("Number", ListSortDirection.Ascending));
            contextMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(main.contextMenu_IsVisibleChanged);
            // Polls every 100 ms; each tick only enables or disables the jump and copy menu items.
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer() {
                Interval = 100,
                Enabled = true
            };
            t.Tick += new EventHandler(t_Tick);
            // Moving the mouse over the panel rebuilds displayList from the category lists.
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(Output_MouseEnter);
        }
        private void Output_MouseEnter(object sender, MouseEventArgs e) {
            refresh();
        }
        void t_Tick(object sender, EventArgs e) {
            if (messageListView.SelectedIndex == -1) {
                jumpMenuItem.IsEnabled = false;
                copyMenuItem.IsEnabled = false;
            } else {
                jumpMenuItem.IsEnabled = true;
                copyMenuItem.IsEnabled = true;
            }
        }
        private void registerList() {
            messageListView.ItemsSource = displayList;
        }

        /// <summary>
        /// Refreshes the view when the panel loads, so it matches displayList at that point.
        /// </summary>
        private void DockableContent_Loaded(object sender, RoutedEventArgs e) {
            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        /// <summary>
        /// Stores the inputs, derives the pdf and log paths, clears the panel and starts the
        /// compile thread. It returns the pdf path. Example: "C:\doc\paper.tex" with output
        /// directory "out\" gives "C:\doc\out\paper.pdf".
        /// </summary>
        public string compile(string f, string miktexFolder, string texliveFolder, CompilerProfile c) {
            string outPath;

            // The worker of an earlier compile may read compiler at the same moment, hence the
            // lock.
            lock (compileLock) {
                compiler = c;
            }
            errorFile = f;
            miktexPath = miktexFolder;
            texliveString = texliveFolder;

            // The last three characters are replaced by "pdf" or "log", so shorter names return ""
            // and nothing runs.
            if (Path.GetFileName(errorFile).Length <= 3)
                return "";
            outPath = getOutputFilePath(c);
            errorName = Path.GetDirectoryName(errorFile) + "\\" + outPath + Path.GetFileName(errorFile).Substring(0, Path.GetFileName(errorFile).Length - 3) + "pdf";
            pathLog = Path.GetDirectoryName(errorFile) + "\\" + outPath + Path.GetFileName(errorFile).Substring(0, Path.GetFileName(errorFile).Length - 3) + "log";

            // The panel is emptied before the worker starts, so entries of the previous run are
            // gone before new ones arrive.
            resetErrors();

            // compile returns as soon as the worker starts; results reach the panel later through
            // the dispatcher.
            pdfLatex = new Thread(new ThreadStart(refreshErrors));
            pdfLatex.Start();

            return errorName;
        }

        /// <summary>
        /// Finds "-output-directory" in the first step parameter holding it and returns the text
        /// after the option up to the next '/' or the end, plus a '/' unless it starts with one,
        /// with every '/' turned into '\'. Example: "-output-directory=out" gives "=out", which is
        /// returned as "=out\". Without the option, or when a '/' directly follows it, the result
        /// is "". Steps with a null parameter are skipped.
        /// </summary>
        public static string getOutputFilePath(CompilerProfile c) {
            const string s = "-output-directory";
            foreach (CompilerSettings setting in c.compiler)
                if (setting.parameter != null) {
                    int indexOfDir = setting.parameter.IndexOf(s);
                    if (indexOfDir != -1) {
                        int endOfDir = setting.parameter.IndexOf("/", indexOfDir);
                        if (endOfDir == -1)
                            endOfDir = setting.parameter.Length;
                        string path = setting.parameter.Substring(indexOfDir + s.Length, endOfDir - indexOfDir - s.Length);
                        if (path.Length > 0)
                            if (path[0] != '/')
                                path = path + "/";
                        return path.Replace("/", "\\");
                    }
                }
            return "";
        }

        /// <summary>
        /// Zeroes the counters and the running number, restores the plain tool bar labels, gives
        /// each category a new empty list and clears displayList; it touches controls, so
        /// getErrorFile reaches it through the dispatcher.
        /// </summary>
        private void resetErrors() {
            written = 0;
            writtenCountText.Text = "Written";
            messages = 0;
            infoCountText.Text = "Messages";
            warnings = 0;
            warningCountText.Text = "Warnings";
            errors = 0;
            errorCountText.Text = "Errors";
            lastNumber = 0;
            errorList = new List<Message>();
            warningList = new List<Message>();
            messageList = new List<Message>();
            writtenList = new List<Message>();
            displayList.Clear();
            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        /// <summary>
        /// Ends logging and puts the autosave timer back to the user's setting, then, only when a
        /// worker exists, stops the worker and its process.
        /// </summary>
        public void abort() {
            main.LogEnd();
            main.autoSaveTimer.Enabled = main.autoSave;
            if (pdfLatex != null) {
                if (pdfLatex.IsAlive) {
                    pdfLatex.Abort();
                }
                // For an "mdvipdfm" step the process and its children are killed on a separate
                // thread, because that walks every running process; the direct Kill follows at
                // once.
                if (lastProcessFileName == "mdvipdfm") {
                    if (process != null) {
                        if (!process.HasExited) {
                            killedPID = process.Id;
                            new Thread(new ThreadStart(killProcess)).Start();
                            try {
                                process.Kill();
                            } catch {
                            }
                        }
                    }
                } else {
                    // Only the process itself is killed; the empty catch absorbs the exception
                    // when it has exited or is null.
                    try {
                        process.Kill();
                    } catch {
                    }
                }
                // Keeps waitForWarnings from starting a new worker.
                killed = true;
            }
        }
        /// <summary>
        /// Runs on its own thread with killedPID already set by abort; afterwards previewKilled
        /// ends the step loop in refreshErrors and main.refreshAbort runs on the UI thread.
        /// </summary>
        private void killProcess() {
            KillProcessAndChildren(killedPID);
            previewKilled = true;
            this.Dispatcher.Invoke(
                 new MethodInvoker(main.refreshAbort), null);
        }
        /// <summary>
        /// Kills depth first: for each process whose parent is pid it recurses, then kills pid
        /// itself. A failed kill is ignored; an exception while reading a parent ID reaches the
        /// outer catch and ends the scan of the remaining processes.
        /// </summary>
        private void KillProcessAndChildren(int pid) {
            try {
                Process[] processes = Process.GetProcesses();
                for (int i = 0; i < processes.Length; i++) {
                    if (GetParentProcessId(processes[i].Id) == pid) {
                        KillProcessAndChildren(processes[i].Id);
                    }
                }
                try {
                    Process proc = Process.GetProcessById(pid);
                    proc.Kill();
                } catch {

                }
            } catch {

            }
        }
        /// <summary>
        /// Reads ParentProcessId through WMI, addressing the Win32_Process instance by its handle,
        /// which is the PID as text, e.g. "win32_process.handle='1234'".
        /// </summary>
        private int GetParentProcessId(int pid) {
            int parentId = 0;
            using (ManagementObject mo = new ManagementObject("win32_process.handle='" + pid.ToString() + "'")) {
                mo.Get();
                parentId = Convert.ToInt32(mo["ParentProcessId"]);
            }
            return parentId;
        }
        private void refreshErrors() {
            previewKilled = false;
            killed = false;
            // The setting is the live-preview pause in tenths of a second: 5 gives a 500 ms sleep
            // between passes.
            int previewInterval = Convert.ToInt32(main.settings.getValue("previewnew", null));
            int count = 0;

            while (true) {
                // Defaults to true so a normal compile always runs the steps; live preview
                // overrides it from getErrorFile.
                secondRun = true;
                bool livepreview;
                lock (compileLock) {
                    livepreview = compiler.livepreview;
                }
                if (livepreview) {
                    // Autosave stays off during live preview; each exit path sets it back to
                    // main.autoSave.
                    main.autoSaveTimer.Enabled = false;
                    secondRun = false;
                    // getErrorFile reads editor state and resets the lists, so it has to run
                    // on the UI thread. Invoke blocks until it returns, so it is called outside
                    // the lock that compile and loadErrorMessage take on the UI thread.
                    this.Dispatcher.Invoke(
                      new MethodInvoker(getErrorFile), null);
                    if (noErrorFile)
                        break;
                }

                CompilerSettings p = null;
                // One Process per pass; its StartInfo is rewritten and it is started again for
                // every step, and findErrors waits for each step to exit before the next is set
                // up.
                this.process = new Process();
                this.process.StartInfo.RedirectStandardOutput = true;
                this.process.StartInfo.RedirectStandardError = true;
                this.process.StartInfo.UseShellExecute = false;
                this.process.StartInfo.CreateNoWindow = true;
                this.process.StartInfo.RedirectStandardInput = true;
                this.process.StartInfo.StandardOutputEncoding = new System.Text.UTF8Encoding(false);

                CompilerProfile currentCompiler = null;
                lock (compileLock) {
                    // The rest of the pass reads only currentCompiler, built inside the lock, so a
                    // compile call that replaces compiler meanwhile does not alter this pass.
                    currentCompiler = new CompilerProfile(compiler);
                }

                // In live preview, pass 0 runs only if getErrorFile saved something, pass 1 runs
                // regardless, and later passes again only after a save; logInput skips the whole
                // block after an error until a save clears it.
                if (secondRun || count == 1) {
			if (!logInput) {
			main.BeginLogging(pathLog);

			foreach (CompilerSettings cs in currentCompiler.compiler) {
				// Once killProcess has stopped the tree, the remaining steps are dropped and the
				// main window is told the compile is done.
				if(previewKilled) {
					this.Dispatcher.Invoke(
								new MethodInvoker(main.CompileDone), null);
					break;
				}
				
				string binary = cs.binary;
				// Example: with miktexPath "C:\m" and no latexenv.bat, "pdflatex" becomes
				// "C:\m\latex_exe\pdflatex.exe"; TeX Live gives "<folder>\bin\win32\<name>.exe",
				// and other steps keep the binary as given.
				if (cs.implementation == Implemantation.Miktex) {
				    if (File.Exists(miktexPath + "\\latexenv.bat"))
					binary = miktexPath + "\\latex_bat\\" + cs.binary + ".exe";
				    else
					binary = miktexPath + "\\latex_exe\\" + cs.binary + ".exe";
				}
				else if(cs.implementation == Implemantation.Texlive)
				    binary = texliveString + "\\bin\\win32\\" + cs.binary + ".exe";
                                else
				    binary = cs.binary;
				// A missing executable ends the whole compile here: logging and autosave are
				// restored, the process is disposed and CompileDone runs, and the return skips the
				// cleanup after the loop.
				if (!File.Exists(binary)){
					System.Windows.Forms.DialogResult error = System.Windows.Forms.MessageBox.Show(binary + " doesn't exist!", "Error", System.Windows.Forms.MessageBoxButtons.OK,
							   System.Windows.Forms.MessageBoxIcon.Error);
					main.LogEnd();
					this.process.Dispose();
					this.process = null;
					main.autoSaveTimer.Enabled = main.autoSave;
					this.Dispatcher.Invoke(new MethodInvoker(main.CompileDone), null);
					return;
				}
				this.process.StartInfo.FileName = binary;
				// With -file-line-error the two TeX engines report errors as "file:line: message";
				// nonstopmode and synctex are added only when the step asks for them.
				if (cs.binary == "pdflatex" || cs.binary == "xelatex"){
					this.process.StartInfo.Arguments = cs.parameter + " -file-line-error ";
					if (cs.nonstopmode) {
						this.process.StartInfo.Arguments += "-interaction=nonstopmode ";
                            }
					if (cs.synctex){
						this.process.StartInfo.Arguments += "-synctex=-1 ";
                            }
				}
				else
					this.process.StartInfo.Arguments = cs.parameter;
				// For "C:\doc\paper.tex", addExtension passes the full path and otherwise
				// "C:\doc\paper"; an "mvn" step gets just the file name inside -Dmaven.tex.args,
				// and steps not using the active file get customFile.
				if (cs.activeFile){
					if (cs.binary == "mvn"){
						this.process.StartInfo.Arguments += " -Dmaven.tex.args=\"" + ((cs.addExtension) ? Path.GetFileName(errorFile) : Path.GetFileName(errorFile).Replace(new FileInfo(errorFile).Extension, "")) + "\"";
					}
					else
						this.process.StartInfo.Arguments += " " + ((cs.addExtension) ? errorFile : errorFile.Replace(new FileInfo(errorFile).Extension, "")) + "";
                        }
				else{
					this.process.StartInfo.Arguments += " " + cs.customFile + "";
                            }
				
				// "@path" becomes the source directory with a trailing backslash and "@file" the
				// file name minus its last four characters, so "paper.tex" gives "paper"; names of
				// four characters or fewer leave "@file" as it is.
				this.process.StartInfo.Arguments = this.process.StartInfo.Arguments.Replace("@path", Path.GetDirectoryName(errorFile) + "\\");
				if (Path.GetFileName(errorFile).Length > 4)
					this.process.StartInfo.Arguments = this.process.StartInfo.Arguments.Replace("@file", Path.GetFileName(errorFile).Substring(0, Path.GetFileName(errorFile).Length - 4));
				this.process.StartInfo.WorkingDirectory = Path.GetDirectoryName(errorFile);
				
				// findErrors returns only after the step has exited and its output is parsed, so
				// steps run strictly in order; p keeps the last step run and stays null if none
				// ran.
				findErrors(this.process, cs);
				p = cs;
				lastProcessFileName = cs.binary;
                        }
			main.LogEnd();
			}
                }
                // Only after the first pass: the PDF opens in live preview, or when the last
                // step's binary contains ".dvi" or is "bibtex" or "mdvipdfm".
                if (count == 0) {
                    if ((currentCompiler.livepreview || (p != null && ( p.binary.IndexOf(".dvi") != -1 || p.binary == "bibtex" || p.binary == "mdvipdfm")))) {
                        this.Dispatcher.Invoke(
                                                 new MethodInvoker(main.OpenPDF), null);
                    }
                }

		if (!currentCompiler.livepreview)
			break;
                Thread.Sleep(previewInterval * 100);
                count++;
            }
            // Reached on a normal end, after previewKilled, and when getErrorFile finds no file.
            if (this.process != null)
                this.process.Dispose();
            this.process = null;
            main.autoSaveTimer.Enabled = main.autoSave;
            this.Dispatcher.Invoke(
                new MethodInvoker(main.CompileDone), null);
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher. A project is used when the project form is
        /// active or the editor's file belongs to it: all its files are saved, secondRun takes the
        /// result, and the panel is always cleared. Otherwise the editor's existing file becomes
        /// errorFile, and only unsaved changes cause a save, secondRun and a cleared panel.
        /// </summary>
        private void getErrorFile() {
            noErrorFile = false;
            bool found = false;

            if (main.ActiveProject != null) {
                if (main.ActiveProjectForm != null ||
                    (main.ActiveEditorForm != null && main.ActiveProject.HasFileInProject(main.ActiveEditorForm.fileName))) {
                    this.secondRun = main.saveAllInProject();
                    resetErrors();
                    refresh();
                    found = true;
                }
            }

            if (!found && main.ActiveEditorForm != null) {
                if (main.ActiveEditorForm.fileName != null) {
                    if (File.Exists(main.ActiveEditorForm.fileName)) {
                        errorFile = main.ActiveEditorForm.fileName;
                        this.secondRun = false;
                        if (main.ActiveEditorForm != null && !main.ActiveEditorForm.saved) {
                            this.secondRun = true;
                            main.Save(main.ActiveEditorForm);
                            resetErrors();
                            refresh();
                        }
                        found = true;
                    }
                }
            }

            if (!found)
                noErrorFile = true;
            // A save ends the pause that waitForWarnings started, so the following passes run the
            // steps again.
            if (secondRun && logInput) {
                logInput = false;
            }
        }

        /// <summary>
        /// Starts the process, parses its output line by line until the stream ends, then waits for
        /// it to exit. Only one stream is read: standard output, or standard error when the first
        /// read from standard output already returns null. File context comes from the parentheses
        /// TeX prints around input files, kept on fileStack.
        /// </summary>
        private void findErrors(Process p, CompilerSettings cS) {
            p.Start();

            runawayText = null;

            CompareInfo ci = CultureInfo.InvariantCulture.CompareInfo;
            List<string> fileStack = new List<string>();
            // Open parentheses that began no file name; a ')' closes one of these before it closes
            // a file.
            int openNonFileParens = 0;
            eFile = "";
            // True when standard error is the stream being read.
            bool isSTDout = false;
            string envString = null;
            bool foundFile = false;
            // Set after the error "Reference `@lastpage' was", so the next line, if it has no
            // "l.", is appended to that error.
            bool preferNonEmptyErr = false;
            bool underfull = false;
            bool preferNonEmptyOut = false;
            // Set when a ')' matches neither an open parenthesis nor a file; a blank entry is then
            // added after the step.
            bool ignore = false;

            String line = p.StandardOutput.ReadLine();
            if (line == null) {
                isSTDout = true;
                line = p.StandardError.ReadLine();
            }

            while (line != null) {
                bool beginIsNumber = false;
                // A line starting with "l." is TeX's context line, e.g. "l.42 \foo", and is never
                // scanned for parentheses.
                if (line.Length > 1) {
                    if (line.Substring(0, 2) == "l.") {
                        beginIsNumber = true;
                    }
                }

                int errorStart = 0;
                // After a line that began a multi-line message, the next line is not scanned,
                // since its text may hold unbalanced parentheses; a line containing "at lines " is
                // scanned from that phrase on.
                if (underfull) {
                    if (line.IndexOf("at lines ") != -1) {
                        errorStart = line.IndexOf("at lines ");
                        underfull = false;
                    }
                }

                if (underfull) {
                    underfull = false;
                } else if (!beginIsNumber) {
                    for (; errorStart < line.Length; errorStart++) {
                        // A '(' is pushed as a file only when the text after it contains ".tex" or
                        // ".sty". Any other '(' raises openNonFileParens, so that its matching ')' does not
                        // close a file. Example: "(./paper.tex (see page 3)" pushes ./paper.tex,
                        // and the ')' after "3" only lowers openNonFileParens.
                        if (line[errorStart] == '(') { // nothing before ( is important, does the ( begin a file name? Possible...
                            int stackSizeBefore = fileStack.Count;
                            if (errorStart + 2 < line.Length) {
                                // A quoted name such as ("my file.tex" is read up to the closing
                                // quote, so spaces inside it don't end it.
                                if (line[errorStart + 1] == '"') { // this handels spaces in file names
                                    int nextScope = line.IndexOf('"', errorStart + 2);
                                    if (nextScope != -1) {
                                        string s = line.Substring(errorStart + 2, nextScope - errorStart - 2);
                                        if (checkFile(s)) {
                                            fileStack.Add(s);
                                        } else {
                                            // checkLogString adds the '(' inside the skipped text,
                                            // so their ')' are matched against openNonFileParens
                                            // too.
                                            openNonFileParens += checkLogString(line, errorStart, nextScope);
                                        }
                                        errorStart = nextScope;
                                    }
                                } else {
                                    // Unquoted names end at the first space or ')'; when the space
                                    // comes first, the text up to it is the candidate.
                                    int endOfString = line.IndexOf(' ', errorStart);
                                    int endOfString2 = line.IndexOf(')', errorStart);
                                    if (endOfString != -1 && endOfString2 != -1) {
                                        if (endOfString < endOfString2) {
                                            string s = line.Substring(errorStart + 1, endOfString - errorStart - 1);
                                            if (checkFile(s)) {
                                                fileStack.Add(s);
                                            } else {
                                                openNonFileParens += checkLogString(line, errorStart, endOfString);
                                            }
                                            errorStart = endOfString;
                                        } else {
                                            // When ')' comes first, each ')' that is not the last
                                            // character is tried as the end of the name. For
                                            // "(./a.tex) x", "./a.tex" is pushed and errorStart
                                            // stops just before the ')', so the next loop step
                                            // pops it again; once a ')' lies past the space, the
                                            // text up to the space is tried instead.
                                            while (endOfString2 != -1 && endOfString2 + 1 < line.Length) {
                                                string s1 = line.Substring(errorStart + 1, endOfString2 - errorStart - 1);
                                                if (checkFile(s1)) {
                                                    errorStart = endOfString2 - 1;
                                                    fileStack.Add(s1);
                                                    break;
                                                }
                                                endOfString2 = line.IndexOf(')', endOfString2 + 1);
                                                if (endOfString2 > endOfString) {
                                                    s1 = line.Substring(errorStart + 1, endOfString - errorStart - 1);
                                                    if (checkFile(s1)) {
                                                        errorStart = endOfString;
                                                        fileStack.Add(s1);
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    } else {
                                        if (endOfString != -1) {
                                            string s = line.Substring(errorStart + 1, endOfString - errorStart - 1);
                                            if (checkFile(s)) {
                                                fileStack.Add(s);
                                            } else {
                                                openNonFileParens += checkLogString(line, errorStart, endOfString);
                                            }
                                            errorStart = endOfString;
                                        } else {
                                            if (endOfString2 != -1) {
                                                while (endOfString2 != -1 && endOfString2 + 1 < line.Length) {
                                                    string s = line.Substring(errorStart + 1, endOfString2 - errorStart - 1);
                                                    if (checkFile(s)) {
                                                        errorStart = endOfString2 - 1;
                                                        fileStack.Add(s);
                                                        break;
                                                    }
                                                    endOfString2 = line.IndexOf(')', endOfString2 + 1);
                                                }
                                            } else {
                                                // Neither a space nor a ')' follows, so the rest of
                                                // the line is the candidate.
                                                endOfString = line.Length;
                                                string s = line.Substring(errorStart + 1, endOfString - errorStart - 1);
                                                if (checkFile(s)) {
                                                    fileStack.Add(s);
                                                } else {
                                                    openNonFileParens += checkLogString(line, errorStart, endOfString);
                                                }
                                                errorStart = endOfString;
                                            }
                                        }
                                    }
                                }
                            }
                            // This '(' pushed no file, so its ')' must not pop the stack.
                            if (fileStack.Count == stackSizeBefore) openNonFileParens++;
                        } else if(line[errorStart] == ')') {
                            // A ')' first closes a non-file parenthesis, then the innermost file;
                            // with neither, ignore is set.
                            if (openNonFileParens > 0) {
                                openNonFileParens--;
                            } else if (fileStack.Count > 0) {
                                fileStack.RemoveAt(fileStack.Count - 1); 
                            } else {
                                ignore = true;
                            }
                        }
                    }

                    // The innermost open file with '/' turned into '\', e.g. "./paper.tex" gives
                    // ".\paper.tex", or "" when none is open; only updated on scanned lines.
                    if (fileStack.Count > 0)
                        eFile = fileStack[fileStack.Count - 1].Replace("/", "\\");
                    else
                        eFile = "";
                }

                if (foundFile) {
                    foundFile = false;
                }

                if (envString != null) { // Packages and \AtEndDocument are treated special
                    string nextenv = envString;
                    // The buffered first line is joined with this one. If the joined text has
                    // "Package: ", the message is the text before it and the line is what follows
                    // up to the next tab ("" through the catch when no tab follows); otherwise the
                    // message is the joined text for \AtEndDocument and only the first line for a
                    // package.
                    envString += line;

                    string stringToCheck = "Package: ";
                    int pos = envString.IndexOf(stringToCheck);
                    string envMessage;
                    string envLine;
                    if (pos == -1) {
                        if (nextenv.IndexOf("\\AtEndDocument") != -1)
                            envMessage = envString;
                        else
                            envMessage = nextenv;
                        envLine = "";
                    } else {
                        envMessage = envString.Substring(0, pos);
                        int pos2 = envString.IndexOf("\t", pos);
                        try {
                            envLine = envString.Substring(pos + stringToCheck.Length, pos2 - (pos + stringToCheck.Length));
                        } catch {
                            envLine = "";
                        }
                    }
                    // A warning with the same message and line as the last one reported is
                    // skipped.
                    if (backupLine != envMessage || eLine != envLine) {
                        // After an \AtEndDocument line has set preferNonEmptyOut, which stays set
                        // for the rest of the step, each warning reported here gets the current
                        // line appended once more.
                        if (preferNonEmptyOut) {
                            envMessage += line;
                            preferNonEmptyOut = true;
                        }
                        backupLine = envMessage;
                        eLine = envLine;
                        this.Dispatcher.Invoke(
                            new MethodInvoker(loadWarningMessage), null);
                    }
                    // Clearing envString lets a "Package " line right after start a new buffer.
                    envString = null;
                }

                // A "Package " line without ".sty" starts a buffered message completed by the next
                // line, and underfull keeps that next line out of the parenthesis scan.
                if (ci.IndexOf(line, "Package ", CompareOptions.IgnoreCase) != -1 && envString == null) {
                    if (line.IndexOf(".sty") == -1) {
                        envString = line;
                        underfull = true;
                    }
                }

                if (ci.IndexOf(line, "\\AtEndDocument", CompareOptions.IgnoreCase) != -1 && envString == null) {
                    envString = "\\AtEndDocument";
                    underfull = true;
                    preferNonEmptyOut = true;
                }

                // look for single-error-lines
                if (line.IndexOf("Underfull") != -1 || line.IndexOf("Overfull") != -1) {
                    foundFile = true;

                    string trueLine = line;

                    string stringToCheck = "in paragraph at lines ";
                    int pos = line.IndexOf(stringToCheck);
                    if (pos != -1) {
                        int pos2 = line.IndexOf("--", pos + stringToCheck.Length);
                        if (pos2 != -1) {
                            trueLine = line.Substring(0, pos);
                            string s = line.Substring(pos + stringToCheck.Length, pos2 - pos - stringToCheck.Length);
                            badboxLine = s;
                        }
                    } else
                        badboxLine = "";

                    badboxText = trueLine;
                    // The next line shows the box contents, so underfull keeps it out of the
                    // parenthesis scan.
                    underfull = true;
                    this.Dispatcher.Invoke(
                         new MethodInvoker(refreshAfterMessageList), null);
                }

                // A "Runaway argument?" line starts a Written entry, and because runawayText stays
                // set until the next step, every later line of this step is appended to it.
                if (ci.IndexOf(line, "Runaway argument?", CompareOptions.IgnoreCase) != -1) {
                    runawayText = line;
                    this.Dispatcher.Invoke(
                       new MethodInvoker(loadErrorMessageWhenRunaway), null);
                } else {
                    if (runawayText != null) {
                        runawayText = line;
                        this.Dispatcher.Invoke(
                           new MethodInvoker(addErrorMessageWhenRunaway), null);
                    }
                }

                // Any line containing "l." anywhere starts a new error with file "Error" and the
                // line minus its first two characters as text, e.g. "l.42 \foo" gives "42 \foo".
                if (line.IndexOf("l.") != -1) {
                    eFile = "Error";
                    errorLine = "";
                    errorText = line.Substring(2);
                    this.Dispatcher.Invoke(
                        new MethodInvoker(loadErrorMessage), null);
                }

                if (preferNonEmptyErr) {
                    if (line.IndexOf("l.") == -1) {
                        errorLine = "";
                        eText = "\n" + line;
                        this.Dispatcher.Invoke(
                             new MethodInvoker(addErrorMessageWithLoadWhenRunaway), null);
                    }
                    preferNonEmptyErr = false;
                } else {
                    // A colon at index 0 to 2 starts a new error from the text after it, minus one
                    // following space and a trailing tab. Example: in "C:\x.tex:3: Bad" the colon
                    // is at index 1 and not followed by a space, so the text is "\x.tex:3: Bad".
                    int doppelpunkt = line.IndexOf(":");
                    if (line.Length > doppelpunkt + 2 && doppelpunkt != -1 && doppelpunkt <= 2) {
                        if (line[doppelpunkt + 1] == ' ')
                            errorText = line.Substring(doppelpunkt + 2);
                        else
                            errorText = line.Substring(doppelpunkt + 1);
                        if (errorText == "Reference `@lastpage' was") {
                            preferNonEmptyErr = true;
                        }
                        if (errorText.Substring(errorText.Length - 1) == "\t")
                            errorText = errorText.Substring(0, errorText.Length - 1);
                        errorLine = "";
                        this.Dispatcher.Invoke(
                            new MethodInvoker(loadErrorMessage), null);
                    }
                }

                // This font warning is recorded as an error entry with the fixed text.
                if (line.IndexOf("LaTeX Font Warning: Some font shapes were not available") != -1) {
                    errorText = "LaTeX Font Warning: Some font shapes were not available";
                    errorLine = "";
                    this.Dispatcher.Invoke(
                        new MethodInvoker(loadErrorMessage), null);
                }

                // Expects "l.<number> <context>". The number becomes the line of the last
                // error, and the context is appended to its message. Example: "l.42 \foo" gives
                // line "42" and appends "\n\foo".
                if (line.Length > 1) {
                    if (line.Substring(0, 2) == "l." && line.IndexOf(" ") != -1) {
                        // Keeps the line after the context line out of the parenthesis scan.
                        underfull = true;

                        int space = line.IndexOf(" ");
                        errorLine = line.Substring(2, space - 2);
                        eText = "\n" + line.Substring(space + 1);
                        this.Dispatcher.Invoke(
                             new MethodInvoker(addErrorMessageWithLoadWhenRunaway), null);
                    }
                }

                // A line with both ": Underfull" and "lines " sets errorLine to the text from
                // three characters past the colon up to "lines ", and errorText to the line, or ""
                // if it equals the previous one; the invoked method appends the current eText and
                // sets the line of the latest error.
                int linesIndex = line.IndexOf("lines ");
                int underfullIndex = line.IndexOf(": Underfull");
                if (underfullIndex != -1 && linesIndex != -1) {
                    errorLine = line.Substring(underfullIndex + 3, linesIndex - underfullIndex - 3);
                    if (line != errorText) {
                        errorText = line;
                    } else {
                        errorText = "";
                    }
                    this.Dispatcher.Invoke(
                        new MethodInvoker(addErrorMessageWithLoadWhenRunaway), null);
                }

                // Keeps reading the stream chosen before the loop.
                if (isSTDout)
                    line = p.StandardError.ReadLine();
                else
                    line = p.StandardOutput.ReadLine();
            }
            p.WaitForExit();

            if (ignore) {
                this.Dispatcher.Invoke(
                     new MethodInvoker(refreshAfterErrorList), null);
            }

            fileStack = null;
        }

        /// <summary>
        /// The blank type-0 entry goes only into displayList and belongs to no category, so the
        /// next refresh or resetErrors drops it.
        /// </summary>
        private void refreshAfterErrorList() {
            Message m = new Message();
            m.File = "";
            m.Line = "";
            m.Msg = "";
            m.Number = "";
            m.Type = 0;
            displayList.Add(m);
        }

        /// <summary>
        /// A Written entry (type 4) from the runaway line, tabs turned into spaces; it is always
        /// counted but shown only while the Written toggle is checked, and the view then scrolls to
        /// its last item.
        /// </summary>
        private void loadErrorMessageWhenRunaway() {
            Message m = new Message();
            m.File = "";
            m.Line = "";
            m.Msg = runawayText.Replace('\t', ' ');
            m.Number = (++lastNumber).ToString();
            m.Type = 4;
            Message m2 = m;
            writtenList.Add(m2);
            if (writtenToggle.IsChecked.Value) {
                displayList.Add(m2);
            }

            writtenCountText.Text = (++written).ToString() + " Written";

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();

            if (messageListView.Items.Count > 0) {
                messageListView.ScrollIntoView(messageListView.Items[messageListView.Items.Count - 1]);
            }
        }

        /// <summary>
        /// A message entry (type 3) from the last badbox text and line, using eFile as it stands
        /// while findErrors waits in Invoke.
        /// </summary>
        private void refreshAfterMessageList() {
            Message m = new Message();
            m.File = eFile;
            m.Line = badboxLine;
            m.Msg = badboxText.Replace('\t', ' ');
            m.Number = (++lastNumber).ToString();
            m.Type = 3;
            Message m2 = m;
            messageList.Add(m2);

            if (infoToggle.IsChecked.Value) {
                displayList.Add(m2);
            }
            // The first message reads "1 Message", the second "2 Messages".
            if (++messages == 1)
                infoCountText.Text = "1 Message";
            else
                infoCountText.Text = messages.ToString() + " Messages";

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();

            if (messageListView.Items.Count > 0) {
                messageListView.ScrollIntoView(messageListView.Items[messageListView.Items.Count - 1]);
            }
        }

        /// <summary>
        /// A warning entry (type 2) from backupLine and eLine, tabs in the line turned into spaces.
        /// </summary>
        private void loadWarningMessage() {
            Message m = new Message();
            m.File = eFile;
            m.Line = eLine.Replace('\t', ' ');
            m.Msg = backupLine;
            m.Number = (++lastNumber).ToString();
            m.Type = 2;
            Message m2 = m;
            warningList.Add(m2);
            if (warningsToggle.IsChecked.Value) {
                displayList.Add(m2);
            }
            if (++warnings == 1)
                warningCountText.Text = "1 Warnings";
            else
                warningCountText.Text = warnings.ToString() + " Warnings";

            // The view is refreshed here only when the list view already shows items.
            if (messageListView.Items.Count > 0) {
                CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();

                if (messageListView.Items.Count > 0) {
                    messageListView.ScrollIntoView(messageListView.Items[messageListView.Items.Count - 1]);
                }
            }
        }

        /// <summary>
        /// Runs on its own thread, one per error in live preview. After a one-second pause it sets
        /// logInput, stops the worker and its process, and unless abort set killed starts a new
        /// worker, which keeps passing without running steps until a save clears logInput.
        /// </summary>
        private void waitForWarnings() {

            Thread.Sleep(1000);

            logInput = true;

            if (pdfLatex.IsAlive) {
                pdfLatex.Abort();
            }
            if (process != null) {
                if (!process.HasExited) {
                    process.Kill();
                }
            }

            if (!killed) {
                pdfLatex = new Thread(new ThreadStart(refreshErrors));
                pdfLatex.Start();
            }
        }

        /// <summary>
        /// An error entry (type 1) from eFile, errorLine and errorText; in live preview every error
        /// also starts a waitForWarnings thread.
        /// </summary>
        private void loadErrorMessage() {
            Message m = new Message();
            m.File = eFile;
            m.Line = errorLine.Replace('\t', ' ');
            m.Msg = errorText;
            m.Number = (++lastNumber).ToString();
            m.Type = 1;
            Message m2 = m;
            errorList.Add(m2);
            if (errorsToggle.IsChecked.Value) {
                displayList.Add(m2);
            }

            if (++errors == 1)
                errorCountText.Text = "1 Errors";
            else
                errorCountText.Text = errors.ToString() + " Errors";

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();

            if (messageListView.Items.Count > 0) {
                messageListView.ScrollIntoView(messageListView.Items[messageListView.Items.Count - 1]);
            }

            lock (compileLock) {
                if (compiler.livepreview) {
                    Thread t = new Thread(new ThreadStart(waitForWarnings));
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Appends eText, tabs turned into spaces, and sets errorLine. With the errors toggle
        /// checked it edits whatever entry is last in displayList; otherwise the last entry of
        /// errorList, which is off screen, so no refresh is needed. Entries are shared objects, so
        /// either edit changes the stored entry; with both lists empty nothing happens.
        /// </summary>
        private void addErrorMessageWithLoadWhenRunaway() {
            if (displayList.Count > 0) {
                if (errorsToggle.IsChecked.Value) {
                    displayList[displayList.Count - 1].Msg += eText.Replace('\t', ' ');
                    displayList[displayList.Count - 1].Line = errorLine;
                    CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
                    return;
                }
            }
            if (errorList.Count > 0) {
                errorList[errorList.Count - 1].Msg += eText.Replace('\t', ' ');
                errorList[errorList.Count - 1].Line = errorLine;
            }
        }

        /// <summary>
        /// Same scheme for Written entries, appending the current runaway line.
        /// </summary>
        private void addErrorMessageWhenRunaway() {
            if (displayList.Count > 0) {
                if (writtenToggle.IsChecked.Value) {
                    displayList[displayList.Count - 1].Msg += runawayText.Replace('\t', ' ');
                    CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
                    return;
                }
            }
            if (writtenList.Count > 0) {
                writtenList[writtenList.Count - 1].Msg += runawayText.Replace('\t', ' ');
            }
        }
        /// <summary>
        /// Sends a line to the running step's standard input, which refreshErrors redirects;
        /// returns false when no process exists.
        /// </summary>
        public bool enterLine(string line) {
            if (process == null)
                return false;

            process.StandardInput.WriteLine(line);

            return true;
        }

        /// <summary>
        /// A name counts as a file when it contains ".tex" or ".sty" anywhere, e.g. "./paper.tex".
        /// </summary>
        private bool checkFile(string s) {
            if (s.IndexOf(".tex") != -1 || s.IndexOf(".sty") != -1) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the '(' after start up to and including stop: for "(a(b(c d" with start 0 and
        /// stop 6, those at 2 and 4 give 2.
        /// </summary>
        private int checkLogString(string s, int start, int stop) {
            int oc = 0;
            for (int index = s.IndexOf("(", start + 1); index != -1; index = s.IndexOf("(", index + 1)) {
                if (index > stop)
                    break;
                oc++;
            }
            return oc;
        }

        /// <summary>
        /// Rebuilds displayList from the categories whose toggle is checked, in the order errors,
        /// warnings, messages, written; the sorted view then orders them by Number, and null lists
        /// are skipped.
        /// </summary>
        public void refresh() {
            displayList.Clear();

            if (errorList != null) {
                if (errorsToggle.IsChecked.Value) {
                    foreach (Message m in errorList) {
                        displayList.Add(m);
                    }
                }
            }

            if (warningList != null) {
                if (warningsToggle.IsChecked.Value) {
                    foreach (Message m in warningList) {
                        displayList.Add(m);
                    }
                }
            }
            if (messageList != null) {
                if (infoToggle.IsChecked.Value) {
                    foreach (Message m in messageList) {
                        displayList.Add(m);
                    }
                }
            }

            if (writtenList != null) {
                if (writtenToggle.IsChecked.Value) {
                    foreach (Message m in writtenList) {
                        displayList.Add(m);
                    }
                }
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }


        /// <summary>
        /// Each Checked handler appends its category's entries to displayList and each Unchecked
        /// handler removes those same objects; before the first compile the list is null and
        /// nothing happens.
        /// </summary>
        private void errors_Checked(object sender, RoutedEventArgs e) {
            if (errorList == null)
                return;

            foreach (Message m in errorList) {
                displayList.Add(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void errors_Unchecked(object sender, RoutedEventArgs e) {
            if (errorList == null)
                return;

            foreach (Message m in errorList) {
                bool r = displayList.Remove(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void warnings_Checked(object sender, RoutedEventArgs e) {
            if (warningList == null)
                return;

            foreach (Message m in warningList) {
                displayList.Add(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void warnings_Unchecked(object sender, RoutedEventArgs e) {
            if (warningList == null)
                return;

            foreach (Message m in warningList) {
                bool r = displayList.Remove(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void message_Checked(object sender, RoutedEventArgs e) {
            if (messageList == null)
                return;

            foreach (Message m in messageList) {
                displayList.Add(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void message_Unchecked(object sender, RoutedEventArgs e) {
            if (messageList == null)
                return;

            foreach (Message m in messageList) {
                bool r = displayList.Remove(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void written_Checked(object sender, RoutedEventArgs e) {
            if (writtenList == null)
                return;

            foreach (Message m in writtenList) {
                displayList.Add(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        private void written_Unchecked(object sender, RoutedEventArgs e) {
            if (writtenList == null)
                return;

            foreach (Message m in writtenList) {
                bool r = displayList.Remove(m);
            }

            CollectionViewSource.GetDefaultView(messageListView.ItemsSource).Refresh();
        }

        /// <summary>
        /// Also called by the jump menu item with a null event argument, which is never read.
        /// </summary>
        private void MessageList_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (null != (messageListView.SelectedItem as Message)) {
                Message m = (Message)(messageListView.SelectedItem as Message);
                JumpToLine(m.Line, m.File);
            }
        }

        /// <summary>
        /// Jumps at once when the active editor already shows file. Otherwise an existing file is
        /// opened unless it matches the editor's title or file name; with an empty line the editor
        /// is only activated, and otherwise delayJumpToLine waits for the file before jumping.
        /// Nothing happens without an active editor.
        /// </summary>
        public void JumpToLine(string l, string file) {
            if (main.ActiveEditorForm == null)
                return;
            jumpLine = l;

            // no new file to load
            if (main.ActiveEditorForm.fileName != null) {
                if (main.ActiveEditorForm.fileName == file) {
                    jumpToLine();
                    return;
                }
            }
            // file shall be opened
            if (main.ActiveEditorForm == null || (file != main.ActiveEditorForm.titleFileName && main.ActiveEditorForm.fileName != file)) {
                if (File.Exists(file)) {
                    int result = main.openFiles(file, 0);
                }
            }
            if (l == "") {
                if (main.ActiveEditorForm != null) {
                    main.ActiveEditorForm.Activate();
                    new Thread(new ThreadStart(main.activateEditor)).Start();
                    return;
                }
            }

            // delayJumpToLine polls main.fileNotOpenedYet every 50 ms on its own thread, then runs
            // jumpToLine on the UI thread.
            new Thread(new ThreadStart(delayJumpToLine)).Start();
        }

        private void delayJumpToLine() {
            while (main.fileNotOpenedYet)
                Thread.Sleep(50);

            this.Dispatcher.Invoke(
                 new MethodInvoker(jumpToLine), null);
        }

        private void jumpToLine() {
            try {
                int number = Convert.ToInt32(jumpLine);

                int all = 0;
                if (number != 1)
                    all = main.ActiveEditor.Document.GetOffset(new TextLocation(number, 0));
                else
                    all = 0;
                main.ActiveEditor.Select(all, 0);

                main.ActiveEditor.ScrollTo(number, 0);

                main.ActiveEditorForm.Activate();
                new Thread(new ThreadStart(main.activateEditor)).Start();

                // The caret moves from the line start by the length of what main.TabsInActiveLine
                // returns, e.g. a length of 2 gives offset all + 2.
                main.ActiveEditor.Select(all + main.TabsInActiveLine().Length, 0);
            } catch {

            }
        }

        private void MenuItemJump_Click(object sender, RoutedEventArgs e) {
            MessageList_MouseDoubleClick(sender, null);
        }

        public void MenuItemCopy_Click(object sender, RoutedEventArgs e) {
            if (null != (messageListView.SelectedItem as Message)) {
                Message m = (Message)(messageListView.SelectedItem as Message);
                String copyString = "";
                if (m.Type == 1) {
                    copyString = "Error in " + m.File + " in line " + m.Line + ": " + m.Msg;
                } else if (m.Type == 2) {
                    copyString = "Warning in " + m.File + " in line " + m.Line + ": " + m.Msg;
                } else if (m.Type == 3) {
                    copyString = "Message in " + m.File + " in line " + m.Line + ": " + m.Msg;
                } else if (m.Type == 4) {
                    copyString = "Written: " + m.Msg;
                } else {
                    copyString = m.Msg;
                }
                Clipboard.SetText(copyString, TextDataFormat.UnicodeText);
                main.refreshPasteButton();
            }
        }

        private void toolBar_Loaded(object sender, RoutedEventArgs e) {
        }
    }
}
