/*
 * Sets up the main window's startup state: compiler profiles, tool panes, saved window bounds, the
 * package list, the icon table and the native message hooks. Profiles are parsed from an XML file
 * under ApplicationData into compilerProfiles by ReadProfilesXml. RestoreProfileSelection then
 * fills both profile combo boxes and picks the current profile from currentProfile or from the
 * saved settings. refreshProfiles does the same for a list passed in from outside, keeping the
 * user's current choices by name. OnSourceInitialized joins the clipboard viewer chain and
 * attaches OnWindowMessage, which handles glass composition changes and WM_COPYDATA commands sent
 * by other processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Reflection;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using Pridelix.MDI;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System.Management;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Replaces compilerProfiles with c and rebuilds both combo boxes, keeping each box's
        /// selection by name. The names are read before the Clear calls because clearing drops the
        /// selection. When a box had nothing selected, the name saved in settings under
        /// currentProfileDocument or currentProfileEditButton is used instead. Both boxes are
        /// filled from the same list, so they have equal counts and one loop index serves both. If
        /// several profiles share a name, the last match wins. If nothing matches, the box stays at
        /// -1 and currentProfile keeps its old value.
        /// </summary>
        public void refreshProfiles(List<CompilerProfile> c) {

            string selectedname_reading = ProfileComboBox.SelectedItem != null ? ProfileComboBox.SelectedItem.ToString() : null;
            string selectedname_edit = ProfileComboBoxAlt.SelectedItem != null ? ProfileComboBoxAlt.SelectedItem.ToString() : null;

            ProfileComboBox.Items.Clear();
            ProfileComboBoxAlt.Items.Clear();
            compilerProfiles = c;
            foreach (CompilerProfile varProfile in compilerProfiles) {
                ProfileComboBox.Items.Add(varProfile.profileName);
                ProfileComboBoxAlt.Items.Add(varProfile.profileName);
            }
            // Reset first so that a name missing from the new list leaves no stale selection
            // behind.
            ProfileComboBox.SelectedIndex = -1;
            ProfileComboBoxAlt.SelectedIndex = -1;

            string storedcm = settings.getValue("currentProfileDocument", null) as string;
            string storedbt = settings.getValue("currentProfileEditButton", null) as string;

            for (int i = 0; i < ProfileComboBox.Items.Count; i++) {
                if (ProfileComboBox.Items[i].ToString() == (selectedname_reading != null ? selectedname_reading : storedcm)) {
                    currentProfile = i;
                    ProfileComboBox.SelectedIndex = i;
                }
                if (ProfileComboBoxAlt.Items[i].ToString() == (selectedname_edit != null ? selectedname_edit : storedbt)) {
                    ProfileComboBoxAlt.SelectedIndex = i;
                }
            }
            // Lets the active project tab rebuild its own profile list from the new one.
            if (ActiveProjectTab != null) {
                ActiveProjectTab.refreshProfileList();
            }
        }

        /// <summary>
        /// Returns false for any id, so loadProfiles goes on to the local profile file.
        /// </summary>
        public bool isConnectedToInternet(int id) {
            return false;
        }

        /// <summary>
        /// Rebuilds compilerProfiles from scratch and normally ends by filling the combo boxes
        /// through RestoreProfileSelection. prf.xml is created empty if it does not exist. When the
        /// connectivity check passes, a downloaded version is compared with the local file and may
        /// replace it; otherwise the local file is parsed. An empty local file is never parsed and
        /// RestoreProfileSelection is not called, so both boxes stay empty.
        /// </summary>
        public void loadProfiles()
        {
            // Any failure while clearing is ignored. RestoreProfileSelection only appends, so it
            // relies on the boxes being empty here.
            try
            {
                ProfileComboBox.Items.Clear();
                ProfileComboBoxAlt.Items.Clear();
            }
            catch { }
            compilerProfiles=new List<CompilerProfile>();
            // The file name is appended directly to ApplicationData with no separator added.
            string appfolder = ApplicationData + @"prf.xml";
            if (!File.Exists(appfolder))
            {
                File.WriteAllText(appfolder, "");
            }
            StreamReader sr = new StreamReader(appfolder);
            string alreadyreaded = sr.ReadToEnd();
            sr.Close();
            if (alreadyreaded == null)
            {
                alreadyreaded = "";
            }
            // When the check passes, the profile text is fetched through
            // FirstMarker.PostSynchronized from an address built from Activation.linkk and the MD5
            // hash of the activation email. A null result falls back to the local file.
            if (isConnectedToInternet(0))
            {
                Activation a = new Activation(mac);
                string email = a.GetEmail();
                string filereaded = FirstMarker.PostSynchronized(Activation.linkk + About.getMd5Hash(email), 2000, 0);
                if (filereaded == null)
                {
                    bool b = ReadProfilesXml(XmlReader.Create(appfolder));
                    RestoreProfileSelection();
                    return;
                }
                XmlTextReader r = new XmlTextReader(
                  new StringReader(filereaded));
                // The first Read acts as a probe: if the downloaded text is not readable XML, the
                // error is logged and the local file is used instead. The same reader is later
                // handed to ReadProfilesXml, which continues from the node after the probe.
                try
                {
                    bool be = r.Read();
                }
                catch (Exception ex)
                {
                    log.Debug("Komischer XML-Fehler: " + ex);
                    bool b = ReadProfilesXml(XmlReader.Create(appfolder));
                    RestoreProfileSelection();
                    return;
                }
                // Line breaks are removed on both sides, so texts that differ only in newlines
                // count as equal. A differing, non-empty download is parked in pendingReader and
                // pendingProjectPath, which holds the downloaded text itself. PromptForUpdate then
                // runs synchronously on the UI thread through Dispatcher.Invoke and does the parse
                // and the selection restore, so loadProfiles returns here.
                if (alreadyreaded.Replace("\n", "") != filereaded.Replace("\n", ""))
                {   
                    if (filereaded != "")
                    {
                        pendingReader = r;
                        pendingProjectPath = filereaded;
                    object o = Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(PromptForUpdate));
                    return;
                    }
                }
                // Reached when the download equals the local file or is empty. After a successful
                // parse the downloaded text is written back to prf.xml. A failed parse falls
                // through to the local file below, and any profiles added before the failure stay
                // in the list.
                if (ReadProfilesXml(r))
                {
                    StreamWriter sw = new StreamWriter(appfolder);
                    sw.Write(filereaded);
                    sw.Close();
                    RestoreProfileSelection();
                    return;
                }
            }
            if (System.IO.File.Exists(appfolder))
            {
                if (new FileInfo(appfolder).Length > 0)
                {
                    bool b = ReadProfilesXml(XmlReader.Create(appfolder));
                    RestoreProfileSelection();
                    return;
                }
            }
        }
        /// <summary>
        /// Asks the user whether to apply the parked download. Answering No parses the local
        /// prf.xml. Answering Yes parses pendingReader and overwrites prf.xml with
        /// pendingProjectPath. Either way the combo boxes are refilled afterwards.
        /// </summary>
        private void PromptForUpdate() {
            string appfolder = ApplicationData + @"prf.xml";
            if (System.Windows.Forms.MessageBox.Show("Ein Update verfuegbar. Moechten Sie das Update automatisch installieren?" + Environment.NewLine + "Achtung: schliessen Sie vor dem Update alle offenen PrideLix Fenster auf diesem Computer.", "Updates", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.No)
            {
                bool b = ReadProfilesXml(XmlReader.Create(appfolder));
            }
            else
            {
                bool b = ReadProfilesXml(pendingReader);
                StreamWriter sw = new StreamWriter(appfolder);
                sw.Write(pendingProjectPath);
                sw.Close();
            }
            RestoreProfileSelection();
        }
        /// <summary>
        /// Appends every name in compilerProfiles to both combo boxes and selects a profile.
        /// Callers must clear the boxes first, since nothing is removed here. The names saved in
        /// settings are looked up only when currentProfile is -1. ProfileComboBoxAlt is selected
        /// directly inside that loop, while ProfileComboBox is selected below from currentProfile.
        /// </summary>
        private void RestoreProfileSelection() {
            foreach (CompilerProfile varProfile in compilerProfiles) {
                ProfileComboBox.Items.Add(varProfile.profileName);
                ProfileComboBoxAlt.Items.Add(varProfile.profileName);
            }
            if (currentProfile == -1) {
                string storedcm = settings.getValue("currentProfileDocument", null) as string;
                string storedbt = settings.getValue("currentProfileEditButton", null) as string;

                for (int i = 0; i < ProfileComboBox.Items.Count; i++) {
                    if (ProfileComboBox.Items[i].ToString() == storedcm) {
                        currentProfile = i;
                    }
                    if (ProfileComboBoxAlt.Items[i].ToString() == storedbt) {
                        ProfileComboBoxAlt.SelectedIndex = i;
                    }
                }
            }
            // Example with 3 profiles: currentProfile 1 selects index 1, and currentProfile 5
            // falls back to index 0. A currentProfile still at -1 after the lookup sets
            // SelectedIndex to -1, which means no selection.
            if (currentProfile < compilerProfiles.Count) {
                ProfileComboBox.SelectedIndex = currentProfile;
            } else {
                if (compilerProfiles.Count > 0) {
                    ProfileComboBox.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Reads the document node by node and appends profiles to compilerProfiles, which is not
        /// cleared here. A prof element with a name starts a new profile. Each later prg element
        /// becomes a CompilerSettings added at the end of that profile's compiler list. Returns
        /// true when the whole document was read, and false on any exception, such as invalid
        /// boolean text given to Convert.ToBoolean; profiles added before the exception remain. The
        /// reader is closed in every case.
        /// </summary>
        private bool ReadProfilesXml(XmlReader r) {
            CompilerProfile currentCP = null;
            try {
                while (r.Read()) {
                    if (r.IsStartElement()) {
                        switch (r.Name) {
                            case "prof":
                                // A prof without a name keeps the previous profile as currentCP,
                                // so its livepreview and prg children apply to that profile. If no
                                // profile exists yet, setting livepreview throws and the parse
                                // returns false.
                                if (r["name"] != null) {
                                    currentCP = new CompilerProfile(r["name"]);
                                    compilerProfiles.Add(currentCP);

                                }
                                // Only the exact text "true" turns live preview on; any other
                                // value turns it off.
                                if (r["livepreview"] != null) {
                                    currentCP.livepreview = r["livepreview"] == "true";
                                }
                                break;
                            case "prg":
                                CompilerSettings cs = null;
                                // prg elements without an implementation attribute are ignored.
                                // Any value other than Miktex or Texlive maps to Custom.
                                if (r["implementation"] != null) {
                                    Implemantation mode;
                                    if (r["implementation"] == "Miktex") {
                                        mode = Implemantation.Miktex;
                                    } else if (r["implementation"] == "Texlive") {
                                        mode = Implemantation.Texlive;
                                    } else {
                                        mode = Implemantation.Custom;
                                    }
                                    cs = new CompilerSettings(mode);
                                    if (r["binary"] != null) {
                                        cs.binary = r["binary"];
                                    }
                                    if (r["parameter"] != null) {
                                        cs.parameter = r["parameter"];
                                    }
                                    if (r["binary"] != null) {
                                        cs.binary = r["binary"];
                                    }
                                    if (r["synctex"] != null) {
                                        cs.synctex = Convert.ToBoolean(r["synctex"]);
                                    }
                                    if (r["nonstopmode"] != null) {
                                        cs.nonstopmode = Convert.ToBoolean(r["nonstopmode"]);
                                    }
                                    if (r["addextension"] != null) {
                                        cs.addExtension = Convert.ToBoolean(r["addextension"]);
                                    }
                                    // A file attribute ties the compiler to that file; without one
                                    // the compiler works on the active file.
                                    if (r["file"] != null) {
                                        cs.activeFile = false;
                                        cs.customFile = r["file"];
                                    } else {
                                        cs.activeFile = true;
                                    }
                                    // Compiler settings that appear before any named prof are
                                    // dropped.
                                    if (currentCP != null) {
                                        currentCP.addCompiler(currentCP.compiler.Count, cs);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                return true;
            } catch { return false; } finally { r.Close(); }
        }

        /// <summary>
        /// Uses isProjectOpen as a one-shot flag. A selection change caused by setCMode clears the
        /// flag and leaves currentProfile alone, while a change made by the user updates
        /// currentProfile. A change to -1, such as the one clearing the items causes, is ignored.
        /// </summary>
        private void cMode_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (isProjectOpen) {                
                isProjectOpen = false;
                return;
            }
            if (ProfileComboBox.SelectedIndex != -1) {
                currentProfile = ProfileComboBox.SelectedIndex;
            }
        }

        /// <summary>
        /// Selects profile i for an opened project without touching currentProfile; -1 changes
        /// nothing. The flag must be set before SelectedIndex, because WPF raises SelectionChanged
        /// synchronously from that assignment.
        /// </summary>
        public void setCMode(int i) {
            if (i == -1) {
                return;
            }            
            isProjectOpen = true;
            ProfileComboBox.SelectedIndex = i;
        }

        /// <summary>
        /// Runs once the native window exists, which is the first point where an HwndSource is
        /// available. The window handle is registered with SetClipboardViewer, whose return value
        /// is kept as clipboardNextHwnd, and both hooks are attached to the window's message
        /// processing. Glass is used only when the useGlass setting converts to true and
        /// isWinHigherEq7 holds. Otherwise the grid gets a solid light-blue background.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);


            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null) {
                clipboardNextViewer = source.Handle;
                clipboardNextHwnd = SetClipboardViewer(clipboardNextViewer);
                source.AddHook(new HwndSourceHook(ClipboardChainProc));
                source.AddHook(new HwndSourceHook(OnWindowMessage));                
            }
            if (!Convert.ToBoolean(settings.getValue("useGlass", null)) || !isWinHigherEq7) {
                MainGrid.Background = new SolidColorBrush(Color.FromRgb(184, 219, 253));
                return;
            }
            GlassHelper.ExtendGlass(this);

        }

        /// <summary>
        /// OnSourceInitialized was calling the old WndProc-function also.        
        /// </summary>
        private IntPtr OnWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
          ref bool handled) {
            // Desktop composition can be turned off and on while the window is open, which drops
            // the extended frame. Glass is therefore applied again, under the same conditions as
            // at startup.
            if (msg == GlassHelper.WM_DWMCOMPOSITIONCHANGED) {
                if (!Convert.ToBoolean(settings.getValue("useGlass", null)) || !isWinHigherEq7) {
                    return IntPtr.Zero;
                }
                GlassHelper.ExtendGlass(this);
                handled = true;
            } else if (msg == App.WM_COPYDATA) {
                // Another process sends a string through WM_COPYDATA. A text that starts with
                // "start=" and has more after it names a file to open: each "||" becomes a
                // backslash and the prefix is cut, so "start=C:||a.tex" opens "C:\a.tex" and
                // brings the window to the front. Any other text longer than six characters loses
                // its first six characters and goes to outputTool.JumpToLine. That call is skipped
                // when the last start command ends with the seven characters that
                // StringResources.Get(7745) returns.
                App.COPYDATASTRUCT copyData;
                copyData = new App.COPYDATASTRUCT();
                copyData = (App.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, copyData.GetType());
                string str = copyData.lpData;
                bool isStart = false;
                if (str.Length > 6) {

                    if (str.Substring(0, 6) == "start=") {
                        str = str.Replace("||", "\\").Substring(6);
                        isStart = true;
                    }
                }

                if (isStart) {
                    SetForegroundWindow(((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).Handle);
                    lastCompileCommand = str;
                    openFiles(str, 0);
                } else if (str.Length > 6) {
                    lastViewerCommand = str.Substring(6);
                    if (lastCompileCommand.Length <= 7 || lastCompileCommand.Substring(lastCompileCommand.Length - 7, 7) != StringResources.Get(7745)) {
                        outputTool.JumpToLine(lastViewerCommand, lastCompileCommand);
                    }
                }
            }
            // handled stays false for WM_COPYDATA, so the message still reaches later hooks and
            // default handling.
            return IntPtr.Zero;
        }
        /// <summary>
        /// Creates the tool panes, passes each one this window, and sets the Name that identifies
        /// each pane.
        /// </summary>
        public void createWindows()
        {
            navigator = new Navigator(this);
            outputTool = new Output(this);
            explorer = new Explorer(this);
            logTool = new Log(this);
            resultsTool = new Results(this);
            scripts = new Scripts(this);
            pythonDocument = new PythonDocument(this);
            insert = new Insert(this);
            
            navigator.Name = "ToolNavigator";
            outputTool.Name = "ToolOutputs";
            explorer.Name = "explorer";
            logTool.Name = "Protokoll";
            resultsTool.Name = "Ergebnisse";
            scripts.Name = "Scripts";
            pythonDocument.Name = "PythonDocument";
            insert.Name = "ToolResources";
        }
       
        /// <summary>
        /// Restores the saved position and size from settings. Without a PositionX value the window
        /// keeps its default placement. Manual startup location is needed, otherwise WPF positions
        /// the window itself and Left and Top have no effect. Any conversion failure shows an error
        /// box and leaves the window as far as the restore got.
        /// </summary>
        public void restoreMainSize()
        {
            try
            {
                if (settings.getValue("PositionX", null) == null)
                {    
                    return;
                }
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.Left = Convert.ToInt32(settings.getValue("PositionX", null));
                this.Top = Convert.ToInt32(settings.getValue("PositionY", null));

                this.Width = Convert.ToInt32(settings.getValue("PositionW", null));
                this.Height = Convert.ToInt32(settings.getValue("PositionH", null));

                // Maximizing waits for SourceInitialized, when the native window exists, so the
                // bounds set above remain the normal-state bounds.
                if (Convert.ToBoolean(settings.getValue("Maximized", null)))
                {
                    this.SourceInitialized += (s, a) => this.WindowState = System.Windows.WindowState.Maximized;
                }
                else this.WindowState = System.Windows.WindowState.Normal;
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Beim Lesen der Logdateien trat ein Fehler uf.", "Fehler", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Einlesen der Pakete nach dem aktuellen Suchpfad
        /// </summary>
        public void makePackages(string packageFolder)
        {
        
            // Builds allPackages from the .sty files in packageFolder, one
            // "name¤¤description¤¤date" string per file. A missing folder sets allPackages to
            // null. Any exception, such as an unreadable file or markers in an order that gives a
            // negative length, is swallowed and leaves allPackages at its previous value.
            if (!Directory.Exists(packageFolder))
            {
                allPackages = null;
                return;
            }
            List<string> allPackagesList = new List<string>();
            try
            {
                string[] files = Directory.GetFiles(packageFolder + @"\", "*.sty");
                for (int i = 0; i < files.Length; i++)
                {
                    string data = File.ReadAllText(files[i]);
                    // The description runs from 11 characters past the first "provides " to the
                    // first "\par ". Files lacking either marker are skipped.
                    int start = data.IndexOf("provides ");
                    int end = data.IndexOf("\\par ");
                    if (start != -1 && end != -1)
                    {
                        start += 11;
                        string prov = data.Substring(start, end - start);
                        string date = "N/A";
                        // add check for package names with underscore
                        string filename = System.IO.Path.GetFileName(files[i]).Substring(0,System.IO.Path.GetFileName(files[i]).Length - 4);
                        if (filename.Length > 0)
                        {
                            if (filename[0] == '_')
                            {
                                continue;
                            }
                        }
                        // The date text runs from 17 characters past the license marker up to the
                        // Debian note. It defaults to "N/A" when either marker is missing or the
                        // text is empty.
                        int startdate = data.IndexOf("The LaTeX Project Public License ");
                        int enddate = data.IndexOf("Debian-specific note:");
                        if (startdate != -1 && enddate != -1)
                        {
                            startdate += 17;
                            date = data.Substring(startdate, enddate - startdate);
                        }
                        if (date == "") { date = "N/A"; }
                        if (prov == "")
                        {
                            prov = "Paket wurde vom Author ohne passende Beschreibung goutiert.";
                        }
                        allPackagesList.Add(filename + "¤¤" + prov + "¤¤" + date);
                    }
                }
                // Three fixed entries with empty names are added before the list is sorted with
                // the default string comparison.
                allPackagesList.Add("¤¤PrideLix ist ein System mit Ambition.¤¤1980");
                allPackagesList.Add("¤¤is the central perk of today¤¤2908");
                allPackagesList.Add("¤¤lost in landau¤¤666");
                allPackagesList.Sort();

                allPackages = allPackagesList.ToArray();

            }
            catch { }
        }


        /// <summary>
        /// Builds imgData from the tokens in syntax, which are separated by "§§"; everything from
        /// "¤¤" onward is cut off each token. A token's image is looked up under "tok" plus the
        /// token, and then under "ico" plus its hex form from TextUtil.stringToHex. Tokens with
        /// neither resource are left out. img and name grow together, so index i pairs each
        /// resource name with its token.
        /// </summary>
        public void generateWPFImages()
        {
            string[] tokens = syntax.Split(new string[] { "§§" }, StringSplitOptions.None);
            List<string> img = new List<string>();
            List<string> name = new List<string>();
            foreach(string st in tokens){
                string s = st;
                if (s.IndexOf("¤¤") != -1)
                {
                    s = s.Substring(0, s.IndexOf("¤¤"));
                }
                string tokenString = "tok" + s;
                if (ressourceImg(tokenString) == null)
                {
                    tokenString = "ico" + TextUtil.stringToHex(s);
                    if (ressourceImg(tokenString) == null)
                    {
                        continue;
                    }
                }

                img.Add(tokenString);
                name.Add(s);
            }


            // The array is sized to the number of resolved tokens. Each image is loaded from a
            // pack URI under Res/, formed from the resource name with .png added. A failure stops
            // the loop and is swallowed, leaving the later entries unset.
            imgData = new ImageData[img.Count];
            try
            {
                int i = 0;
                foreach (string s in img)
                {
                    imgData[i].image = new BitmapImage(new Uri(@"pack://application:,,,/Res/" + s + ".png", UriKind.RelativeOrAbsolute));
                    imgData[i].name = name[i];
                        i++;

                }
            }
            catch { }
        }

        /// <summary>
        /// GetObject returns null when no resource has that name, and generateWPFImages relies on
        /// this to test candidate names. When cultureInfo is null, the lookup uses the current UI
        /// culture.
        /// </summary>
        public static System.Drawing.Bitmap ressourceImg(string name)
        {
            return ((System.Drawing.Bitmap)(ResourceManager.GetObject(name, cultureInfo)));
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created lazily on first use over this assembly's Pridelix.Res.Icons resources
                // and kept in resourceManager for later calls.
                if ((resourceManager == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Pridelix.Res.Icons", typeof(MainWindow).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Sets the culture used by ressourceImg lookups; a change affects only lookups made
        /// afterwards.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return cultureInfo;
            }
            set
            {
                cultureInfo = value;
            }
        }

        /// <summary>
        /// Refreshes the paste button each time the window is activated, because the clipboard may
        /// have changed while another window had focus.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e) {
            refreshPasteButton();
            
        }
    }

    


}
