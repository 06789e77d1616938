/*
 * Loads the editor, general and program settings into the dialog's controls and copies the
 * compiler profiles, lets the user edit both, and on OK writes them back and has the main window
 * reload. Most plain values travel through parallel arrays of controls or colours and their
 * setting keys, matched by index, so LoadSettings and SaveSettings are simple loops. The profile
 * tab edits the copies in place: selecting a profile or program fills the boxes under the loading
 * flag, and every program box reports to ProgramChanged, which writes straight into the selected
 * copy. Cancel drops all of it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Pridelix
{
    /// <summary>
    /// Editor, general and compiler settings, stored through PridelixSettings, and the compiler
    /// profiles, stored in prf.xml. OK writes both and has the main window read them again.
    /// </summary>
    public sealed class Settings : Form
    {
        MainWindow ma;
        /// <summary>
        /// The store that LoadSettings reads and SaveSettings writes. It is taken from the main
        /// window, so values land there only when OK calls SaveSettings.
        /// </summary>
        PridelixSettings settings;
        /// <summary>
        /// Working copies of the main window's profiles. The indices of lstProfiles match this
        /// list, and OK hands it to refreshProfiles.
        /// </summary>
        List<CompilerProfile> profiles = new List<CompilerProfile>();
        /// <summary>
        /// While true, ProgramChanged ignores the change events raised by filling the profile
        /// boxes. Otherwise the first box set would write the other boxes, still showing the
        /// previous program, into the new one.
        /// </summary>
        bool loading;

        /// <summary>
        /// checks[i] is stored under checkKeys[i]; both hold 23 entries, and a new box needs a key
        /// at the same position.
        /// </summary>
        private CheckBox[] checks;
        private static readonly string[] checkKeys = { "showLineNumbers", "showTabs", "showSpaces", "showEndOfLine", "highlightBrackets", "convertTabs", "wordWrap", "folding", "autocompletion", "commentbold",
            "autosave", "showToolbar", "useGlass", "syncprofile", "syncscript", "addtypestolabel", "spellcheck", "spellcheckcomments", "highcontrast", "focuspdf", "shortcut", "dontclean", "nonstopmode" };
        /// <summary>
        /// Paired with numKeys by index, 7 entries each.
        /// </summary>
        private NumericUpDown[] nums;
        private static readonly string[] numKeys = { "fontsize", "indentSize", "maxwidth", "cornerRadius", "autoSaveTimeout", "transparency", "previewnew" };
        /// <summary>
        /// Typed as Control so that combo boxes and text boxes are read and written alike through
        /// Text; paired with textKeys by index.
        /// </summary>
        private Control[] texts;
        private static readonly string[] textKeys = { "fontfamily", "encoding", "noproject", "languagetool", "miktex", "texlive", "sumatra", "customviewer", "defaultProfile" };
        private static readonly string[] colorKeys = { "foreground", "background", "selectionForeground", "selectionBackground", "ActiveLineColor", "BackslashForeground",
            "CommandForeground", "ParameterForeground", "optParameterForeground", "commentcolorfg", "commenttagcolorfg", "spellcheckcolor" };
        /// <summary>
        /// Current colours, starting with the defaults that are kept when a key is missing. Entry i
        /// is stored under colorKeys[i] and shown as entry i of lstColors.
        /// </summary>
        private Color[] colors = { Color.Black, Color.White, Color.White, Color.FromArgb(112, 183, 255), Color.FromArgb(232, 242, 254), Color.FromArgb(14, 109, 109),
            Color.FromArgb(0, 54, 135), Color.FromArgb(0, 156, 200), Color.FromArgb(78, 173, 231), Color.Green, Color.Green, Color.Red };

        private IContainer components;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private Label label1;
        private ComboBox cbFont;
        private Label label2;
        private NumericUpDown numFontSize;
        private Label label3;
        private NumericUpDown numIndent;
        private Label label4;
        private NumericUpDown numMaxWidth;
        private Label label5;
        private NumericUpDown numCorner;
        private CheckBox chkLineNumbers;
        private CheckBox chkShowTabs;
        private CheckBox chkShowSpaces;
        private CheckBox chkShowEol;
        private CheckBox chkHighlightBrackets;
        private CheckBox chkConvertTabs;
        private CheckBox chkWordWrap;
        private CheckBox chkFolding;
        private CheckBox chkAutocompletion;
        private CheckBox chkBracket0;
        private CheckBox chkBracket1;
        private CheckBox chkBracket2;
        private CheckBox chkCommentBold;
        private Label label6;
        private ListBox lstColors;
        private Panel pnColor;
        private Button btnColor;
        private Label label7;
        private ComboBox cbEncoding;
        private CheckBox chkAutosave;
        private NumericUpDown numAutosave;
        private CheckBox chkToolbar;
        private CheckBox chkGlass;
        private Label label8;
        private NumericUpDown numTransparency;
        private CheckBox chkSyncProfiles;
        private CheckBox chkSyncScripts;
        private CheckBox chkAddTypes;
        private CheckBox chkSpell;
        private CheckBox chkSpellComments;
        private CheckBox chkSpellInstant;
        private Label label9;
        private ComboBox cbNoProject;
        private Label label10;
        private ComboBox cbLanguage;
        private ListBox lstProfiles;
        private Button btnNewProfile;
        private Button btnRenameProfile;
        private Button btnDeleteProfile;
        private CheckBox chkLivePreview;
        private ListBox lstPrograms;
        private Button btnAddProgram;
        private Button btnRemoveProgram;
        private Label label11;
        private ComboBox cbImpl;
        private Label label12;
        private TextBox txtBinary;
        private Label label13;
        private TextBox txtParameter;
        private CheckBox chkSynctex;
        private CheckBox chkNonstop;
        private CheckBox chkAddExt;
        private Label label14;
        private TextBox txtFile;
        private Label label15;
        private ComboBox cbDefaultProfile;
        private Label label16;
        private NumericUpDown numPreview;
        private Label label17;
        private TextBox txtMiktex;
        private Button btnMiktex;
        private Label label18;
        private TextBox txtTexlive;
        private Button btnTexlive;
        private Label label19;
        private TextBox txtSumatra;
        private Button btnSumatra;
        private Label label20;
        private ComboBox cbViewer;
        private Label label21;
        private TextBox txtCustomViewer;
        private Button btnCustomViewer;
        private CheckBox chkHighContrast;
        private CheckBox chkFocusPdf;
        private CheckBox chkShortcut;
        private CheckBox chkDontClean;
        private CheckBox chkNonstopGlobal;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// page is the tab to open on: 0 editor, 1 general, 2 compiler profiles, 3 programs.
        /// </summary>
        public Settings(MainWindow m, int page)
        {
            InitializeComponent();
            ma = m;
            settings = m.settings;
            // The order must match checkKeys exactly; a shifted entry would load and save another
            // setting's value.
            checks = new CheckBox[] { chkLineNumbers, chkShowTabs, chkShowSpaces, chkShowEol, chkHighlightBrackets, chkConvertTabs, chkWordWrap, chkFolding, chkAutocompletion, chkCommentBold,
                chkAutosave, chkToolbar, chkGlass, chkSyncProfiles, chkSyncScripts, chkAddTypes, chkSpell, chkSpellComments, chkHighContrast, chkFocusPdf, chkShortcut, chkDontClean, chkNonstopGlobal };
            nums = new NumericUpDown[] { numFontSize, numIndent, numMaxWidth, numCorner, numAutosave, numTransparency, numPreview };
            texts = new Control[] { cbFont, cbEncoding, cbNoProject, cbLanguage, txtMiktex, txtTexlive, txtSumatra, txtCustomViewer, cbDefaultProfile };
            foreach (FontFamily f in FontFamily.Families)
                cbFont.Items.Add(f.Name);
            // cbFont is a drop-down list, so the text only selects an existing family. When
            // Consolas is not installed, SelectedIndex stays -1 and the generic monospace family
            // is taken.
            cbFont.Text = "Consolas";
            if (cbFont.SelectedIndex == -1)
                cbFont.Text = FontFamily.GenericMonospace.Name;
            // refreshSettings compares the stored text with this label to choose ANSI.
            cbEncoding.Items.AddRange(new object[] { Language.ioManager.GetString("encodingAnsi"), "UTF-8" });
            // Both combo boxes start on their first entry, which is kept when no value is stored.
            cbEncoding.SelectedIndex = 0;
            cbViewer.SelectedIndex = 0;
            // The folder for documents outside a project pairs .aff files with .dic partners; the
            // lang folder pairs them the other way round.
            AddLanguages(cbNoProject, ma.ApplicationPath + "addons\\dictionaries\\", "*.aff", ".dic");
            AddLanguages(cbLanguage, ma.ApplicationPath + "lang\\", "*.dic", ".aff");
            // The copy constructor shares the programs, so they are copied too: the dialog edits
            // only its own profiles until OK.
            foreach (CompilerProfile p in ma.compilerProfiles)
            {
                CompilerProfile copy = new CompilerProfile(p);
                for (int i = 0; i < copy.compiler.Count; i++)
                {
                    CompilerSettings cs = copy.compiler[i];
                    // Every field the dialog can change is copied into a new program, so edits
                    // leave the main window's programs untouched until OK.
                    copy.compiler[i] = new CompilerSettings(cs.implementation) { binary = cs.binary, parameter = cs.parameter, customFile = cs.customFile, synctex = cs.synctex, nonstopmode = cs.nonstopmode, addExtension = cs.addExtension, activeFile = cs.activeFile };
                }
                profiles.Add(copy);
            }
            // Fills cbDefaultProfile before LoadSettings sets its text, since a drop-down list can
            // only select a name it already holds.
            RefreshProfileList();
            LoadSettings();
            // Set after LoadSettings so the colour panel shows the loaded colour, not the default.
            lstColors.SelectedIndex = 0;
            tabControl.SelectedIndex = page;
        }

        /// <summary>
        /// Lists the dictionaries of a folder, as loadSpell and the project pane look for them:
        /// a file of the pattern with its partner beside it.
        /// </summary>
        void AddLanguages(ComboBox box, string dir, string pattern, string partner)
        {
            // A missing folder adds no entries to the box.
            if (!Directory.Exists(dir))
                return;
            foreach (string f in Directory.GetFiles(dir, pattern))
            {
                // Example: with the pattern *.aff, de.aff is listed as de only when de.dic lies
                // beside it in the same folder.
                if (File.Exists(Path.ChangeExtension(f, partner)))
                    box.Items.Add(Path.GetFileNameWithoutExtension(f));
            }
        }

        string Value(string key)
        {
            // The as cast gives null both for a missing key and for a value of another type, and
            // LoadSettings treats either as not stored.
            return settings.getValue(key) as string;
        }

        /// <summary>
        /// Missing values keep the dialog's defaults.
        /// </summary>
        void LoadSettings()
        {
            for (int i = 0; i < checks.Length; i++)
            {
                if (Value(checkKeys[i]) != null)
                    checks[i].Checked = Convert.ToBoolean(Value(checkKeys[i]));
            }
            for (int i = 0; i < nums.Length; i++)
            {
                if (Value(numKeys[i]) != null)
                    nums[i].Value = Math.Max(nums[i].Minimum, Math.Min(nums[i].Maximum, Convert.ToDecimal(Value(numKeys[i]))));
            }
            for (int i = 0; i < texts.Length; i++)
            {
                if (Value(textKeys[i]) != null)
                    texts[i].Text = Value(textKeys[i]);
            }
            for (int i = 0; i < colors.Length; i++)
            {
                if (Value(colorKeys[i]) != null)
                    colors[i] = settings.getColorWF(Value(colorKeys[i]));
            }
            // One digit per bracket kind the editor closes by itself.
            string brackets = Value("autocompletiontype");
            // Example: 101 checks the first and third boxes and clears the second; a value shorter
            // than three digits keeps the defaults.
            if (brackets != null && brackets.Length >= 3)
            {
                chkBracket0.Checked = brackets[0] == '1';
                chkBracket1.Checked = brackets[1] == '1';
                chkBracket2.Checked = brackets[2] == '1';
            }
            // 0 means checking while typing; any other number clears the box.
            if (Value("spellcheckmode") != null)
                chkSpellInstant.Checked = Convert.ToInt32(Value("spellcheckmode")) == 0;
            // Clamped to the three viewer entries: 5 becomes 2, and -1 becomes 0.
            if (Value("pdfviewer") != null)
                cbViewer.SelectedIndex = Math.Min(Math.Max(Convert.ToInt32(Value("pdfviewer")), 0), 2);
        }

        void SaveSettings()
        {
            for (int i = 0; i < checks.Length; i++)
                settings.setValue(checkKeys[i], checks[i].Checked);
            // Numbers are stored as text: the readers cast the value to string.
            for (int i = 0; i < nums.Length; i++)
                settings.setValue(numKeys[i], ((int)nums[i].Value).ToString());
            for (int i = 0; i < texts.Length; i++)
                settings.setValue(textKeys[i], texts[i].Text);
            for (int i = 0; i < colors.Length; i++)
                settings.setValue(colorKeys[i], colors[i]);
            // Writes the three-digit form LoadSettings reads; for example, braces on and the other
            // two off give 100.
            settings.setValue("autocompletiontype", (chkBracket0.Checked ? "1" : "0") + (chkBracket1.Checked ? "1" : "0") + (chkBracket2.Checked ? "1" : "0"));
            // The inverse of the reading: a checked box is stored as 0.
            settings.setValue("spellcheckmode", chkSpellInstant.Checked ? "0" : "1");
            // Stored as the index into the viewer list: 0 is the default program, 1 is SumatraPDF,
            // 2 is the own viewer.
            settings.setValue("pdfviewer", cbViewer.SelectedIndex.ToString());
        }

        /// <summary>
        /// Writes the profiles in the form loadProfiles reads.
        /// </summary>
        void SaveProfiles()
        {
            // Replaces prf.xml in the application data folder as a whole with the edited list. It
            // writes a profiles root, one prof element per profile with its name and livepreview
            // flag, and one prg element per program in running order.
            using (XmlWriter w = XmlWriter.Create(MainWindow.ApplicationData + "prf.xml", new XmlWriterSettings() { Indent = true }))
            {
                w.WriteStartElement("profiles");
                foreach (CompilerProfile p in profiles)
                {
                    w.WriteStartElement("prof");
                    w.WriteAttributeString("name", p.profileName);
                    w.WriteAttributeString("livepreview", p.livepreview ? "true" : "false");
                    foreach (CompilerSettings cs in p.compiler)
                    {
                        w.WriteStartElement("prg");
                        // The implementation is written as its enum name.
                        w.WriteAttributeString("implementation", cs.implementation.ToString());
                        w.WriteAttributeString("binary", cs.binary);
                        w.WriteAttributeString("parameter", cs.parameter);
                        w.WriteAttributeString("synctex", cs.synctex ? "true" : "false");
                        w.WriteAttributeString("nonstopmode", cs.nonstopmode ? "true" : "false");
                        w.WriteAttributeString("addextension", cs.addExtension ? "true" : "false");
                        // A program on the active file gets no file attribute; only fixed files
                        // are written.
                        if (!cs.activeFile)
                            w.WriteAttributeString("file", cs.customFile);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the working copies, so a name deleted in this
        /// dialog counts as free again.
        /// </summary>
        public bool existsProfile(string name)
        {
            return profiles.Exists(p => p.profileName == name);
        }

        /// <summary>
        /// Adds the profile without checking its name and selects the new last entry, which loads
        /// its programs into the boxes.
        /// </summary>
        public void createProfile(string name)
        {
            profiles.Add(new CompilerProfile(name));
            RefreshProfileList();
            lstProfiles.SelectedIndex = profiles.Count - 1;
        }

        CompilerProfile Profile
        {
            // The list is filled from profiles in order, so its index addresses the same profile;
            // no selection gives null.
            get { return lstProfiles.SelectedIndex == -1 ? null : profiles[lstProfiles.SelectedIndex]; }
        }

        CompilerSettings Program
        {
            // Null without a selected profile or program; otherwise the program at the selected
            // position in the profile's running order.
            get { return Profile == null || lstPrograms.SelectedIndex == -1 ? null : Profile.compiler[lstPrograms.SelectedIndex]; }
        }

        void RefreshProfileList()
        {
            // Clearing the items resets both the selection and the default profile's text, so both
            // are saved first.
            int selected = lstProfiles.SelectedIndex;
            string defaultProfile = cbDefaultProfile.Text;
            lstProfiles.Items.Clear();
            cbDefaultProfile.Items.Clear();
            foreach (CompilerProfile p in profiles)
            {
                lstProfiles.Items.Add(p.profileName);
                cbDefaultProfile.Items.Add(p.profileName);
            }
            cbDefaultProfile.Text = defaultProfile;
            // Keeps the position, pulled back to the new last entry. After deleting the third of
            // three profiles, index 2 becomes 1; an empty list or no selection gives -1.
            lstProfiles.SelectedIndex = Math.Min(selected, profiles.Count - 1);
            // Called directly so the program list follows the rebuilt profiles even when setting
            // the index raises no change event, as with an empty list.
            LstProfilesSelectedIndexChanged(null, null);
        }

        void LstProfilesSelectedIndexChanged(object sender, EventArgs e)
        {
            loading = true;
            chkLivePreview.Checked = Profile != null && Profile.livepreview;
            lstPrograms.Items.Clear();
            if (Profile != null)
            {
                // Prefixing an empty string turns a null binary into an empty entry, since a list
                // box does not take null items.
                foreach (CompilerSettings cs in Profile.compiler)
                    lstPrograms.Items.Add("" + cs.binary);
            }
            loading = false;
            // Selecting the first program fills the boxes through its change event. An empty list
            // raises no event, so the handler is called directly to clear the boxes.
            if (lstPrograms.Items.Count > 0)
                lstPrograms.SelectedIndex = 0;
            else
                LstProgramsSelectedIndexChanged(null, null);
        }

        void LstProgramsSelectedIndexChanged(object sender, EventArgs e)
        {
            CompilerSettings cs = Program;
            loading = true;
            // The combo box follows the order of Implemantation.
            cbImpl.SelectedIndex = cs == null ? -1 : (int)cs.implementation;
            txtBinary.Text = cs == null ? "" : cs.binary;
            txtParameter.Text = cs == null ? "" : cs.parameter;
            chkSynctex.Checked = cs != null && cs.synctex;
            chkNonstop.Checked = cs != null && cs.nonstopmode;
            chkAddExt.Checked = cs != null && cs.addExtension;
            // A fixed file is shown and the active file leaves the box empty; ProgramChanged
            // applies the same rule in the other direction.
            txtFile.Text = cs == null || cs.activeFile ? "" : cs.customFile;
            loading = false;
        }

        /// <summary>
        /// Writes the edit boxes back into the selected profile and program. An empty file box
        /// runs the program on the active file.
        /// </summary>
        void ProgramChanged(object sender, EventArgs e)
        {
            if (loading || Profile == null)
                return;
            // Written before the program check, so the live preview flag also changes on a profile
            // without programs.
            Profile.livepreview = chkLivePreview.Checked;
            CompilerSettings cs = Program;
            if (cs == null)
                return;
            // When no distribution is selected, the first one, index 0, is used.
            cs.implementation = (Implemantation)Math.Max(cbImpl.SelectedIndex, 0);
            cs.binary = txtBinary.Text;
            cs.parameter = txtParameter.Text;
            cs.synctex = chkSynctex.Checked;
            cs.nonstopmode = chkNonstop.Checked;
            cs.addExtension = chkAddExt.Checked;
            // An empty box switches to the active file; the empty text is still kept as
            // customFile.
            cs.activeFile = txtFile.Text == "";
            cs.customFile = txtFile.Text;
            // Keeps the program list in step with the binary while it is typed.
            lstPrograms.Items[lstPrograms.SelectedIndex] = cs.binary;
        }

        void BtnNewProfileClick(object sender, EventArgs e)
        {
            new NewProfile(this).ShowDialog();
        }

        /// <summary>
        /// Only a new, unused name confirmed with OK renames.
        /// </summary>
        void BtnRenameProfileClick(object sender, EventArgs e)
        {
            if (Profile == null)
                return;
            NewProfile np = new NewProfile(this, Profile.profileName);
            DialogResult dr = np.ShowDialog();
            // An empty name, or one already in use including the unchanged current name, leaves
            // the profile as it was.
            if (dr == DialogResult.OK && np.ProfileName != "" && !existsProfile(np.ProfileName))
            {
                Profile.profileName = np.ProfileName;
                RefreshProfileList();
            }
        }

        void BtnDeleteProfileClick(object sender, EventArgs e)
        {
            if (Profile == null)
                return;
            // RefreshProfileList then selects the neighbour at the same position, or the new last
            // profile.
            profiles.RemoveAt(lstProfiles.SelectedIndex);
            RefreshProfileList();
        }

        /// <summary>
        /// The new program runs after the selected one, or last when none is selected.
        /// </summary>
        void BtnAddProgramClick(object sender, EventArgs e)
        {
            if (Profile == null)
                return;
            // Example: with three programs and the second selected, the new one goes to index 2,
            // between the second and the third; with none selected it goes to index 3.
            int i = lstPrograms.SelectedIndex == -1 ? Profile.compiler.Count : lstPrograms.SelectedIndex + 1;
            // Starts as pdflatex from MiKTeX on the active file, with no parameters.
            Profile.addCompiler(i, new CompilerSettings(Implemantation.Miktex) { binary = "pdflatex", parameter = "", activeFile = true });
            LstProfilesSelectedIndexChanged(null, null);
            // Selecting the new program after the list is rebuilt loads it into the boxes for
            // editing.
            lstPrograms.SelectedIndex = i;
        }

        void BtnRemoveProgramClick(object sender, EventArgs e)
        {
            if (Program == null)
                return;
            // Rebuilding the list selects the first remaining program, or clears the boxes when
            // none is left.
            Profile.compiler.RemoveAt(lstPrograms.SelectedIndex);
            LstProfilesSelectedIndexChanged(null, null);
        }

        void LstColorsSelectedIndexChanged(object sender, EventArgs e)
        {
            // The panel only previews the colour; the value itself is held in colors.
            if (lstColors.SelectedIndex != -1)
                pnColor.BackColor = colors[lstColors.SelectedIndex];
        }

        void BtnColorClick(object sender, EventArgs e)
        {
            // This handler is also reached by double-clicking the list.
            if (lstColors.SelectedIndex == -1)
                return;
            ColorDialog dlg = new ColorDialog() { Color = colors[lstColors.SelectedIndex], FullOpen = true };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Kept in colors only; SaveSettings writes it on OK.
                colors[lstColors.SelectedIndex] = dlg.Color;
                pnColor.BackColor = dlg.Color;
            }
        }

        void Browse(TextBox box, bool folder)
        {
            if (folder)
            {
                // The folder dialog starts at the path already in the box.
                FolderBrowserDialog dlg = new FolderBrowserDialog() { SelectedPath = box.Text };
                if (dlg.ShowDialog() == DialogResult.OK)
                    box.Text = dlg.SelectedPath;
            }
            else
            {
                // The file dialog offers executables first, then all files.
                OpenFileDialog dlg = new OpenFileDialog() { Filter = "Programme (*.exe)|*.exe|Alle Dateien (*.*)|*.*" };
                if (dlg.ShowDialog() == DialogResult.OK)
                    box.Text = dlg.FileName;
            }
        }

        void BtnMiktexClick(object sender, EventArgs e)
        {
            Browse(txtMiktex, true);
        }

        void BtnTexliveClick(object sender, EventArgs e)
        {
            Browse(txtTexlive, true);
        }

        void BtnSumatraClick(object sender, EventArgs e)
        {
            Browse(txtSumatra, false);
        }

        void BtnCustomViewerClick(object sender, EventArgs e)
        {
            Browse(txtCustomViewer, false);
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // The settings store and prf.xml are written before the main window is told to reload,
            // so it reads the new values; refreshProfiles receives the edited list itself.
            SaveSettings();
            SaveProfiles();
            ma.refreshProfiles(profiles);
            ma.refreshSettings();
            DialogResult = DialogResult.OK;
            Close();
        }

        void BtnCancelClick(object sender, EventArgs e)
        {
            // Nothing is written: the working copies are dropped with the dialog, and the settings
            // store was never touched.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the four tabs. The NumericUpDown ranges set here are the limits LoadSettings
        /// clamps to, and every program box and the live preview box are wired to ProgramChanged.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl = new TabControl();
            tabPage1 = new TabPage();
            tabPage2 = new TabPage();
            tabPage3 = new TabPage();
            tabPage4 = new TabPage();
            label1 = new Label();
            cbFont = new ComboBox();
            label2 = new Label();
            numFontSize = new NumericUpDown();
            label3 = new Label();
            numIndent = new NumericUpDown();
            label4 = new Label();
            numMaxWidth = new NumericUpDown();
            label5 = new Label();
            numCorner = new NumericUpDown();
            chkLineNumbers = new CheckBox();
            chkShowTabs = new CheckBox();
            chkShowSpaces = new CheckBox();
            chkShowEol = new CheckBox();
            chkHighlightBrackets = new CheckBox();
            chkConvertTabs = new CheckBox();
            chkWordWrap = new CheckBox();
            chkFolding = new CheckBox();
            chkAutocompletion = new CheckBox();
            chkBracket0 = new CheckBox();
            chkBracket1 = new CheckBox();
            chkBracket2 = new CheckBox();
            chkCommentBold = new CheckBox();
            label6 = new Label();
            lstColors = new ListBox();
            pnColor = new Panel();
            btnColor = new Button();
            label7 = new Label();
            cbEncoding = new ComboBox();
            chkAutosave = new CheckBox();
            numAutosave = new NumericUpDown();
            chkToolbar = new CheckBox();
            chkGlass = new CheckBox();
            label8 = new Label();
            numTransparency = new NumericUpDown();
            chkSyncProfiles = new CheckBox();
            chkSyncScripts = new CheckBox();
            chkAddTypes = new CheckBox();
            chkSpell = new CheckBox();
            chkSpellComments = new CheckBox();
            chkSpellInstant = new CheckBox();
            label9 = new Label();
            cbNoProject = new ComboBox();
            label10 = new Label();
            cbLanguage = new ComboBox();
            lstProfiles = new ListBox();
            btnNewProfile = new Button();
            btnRenameProfile = new Button();
            btnDeleteProfile = new Button();
            chkLivePreview = new CheckBox();
            lstPrograms = new ListBox();
            btnAddProgram = new Button();
            btnRemoveProgram = new Button();
            label11 = new Label();
            cbImpl = new ComboBox();
            label12 = new Label();
            txtBinary = new TextBox();
            label13 = new Label();
            txtParameter = new TextBox();
            chkSynctex = new CheckBox();
            chkNonstop = new CheckBox();
            chkAddExt = new CheckBox();
            label14 = new Label();
            txtFile = new TextBox();
            label15 = new Label();
            cbDefaultProfile = new ComboBox();
            label16 = new Label();
            numPreview = new NumericUpDown();
            label17 = new Label();
            txtMiktex = new TextBox();
            btnMiktex = new Button();
            label18 = new Label();
            txtTexlive = new TextBox();
            btnTexlive = new Button();
            label19 = new Label();
            txtSumatra = new TextBox();
            btnSumatra = new Button();
            label20 = new Label();
            cbViewer = new ComboBox();
            label21 = new Label();
            txtCustomViewer = new TextBox();
            btnCustomViewer = new Button();
            chkHighContrast = new CheckBox();
            chkFocusPdf = new CheckBox();
            chkShortcut = new CheckBox();
            chkDontClean = new CheckBox();
            chkNonstopGlobal = new CheckBox();
            btnOk = new Button();
            btnCancel = new Button();
            ((ISupportInitialize)numFontSize).BeginInit();
            ((ISupportInitialize)numIndent).BeginInit();
            ((ISupportInitialize)numMaxWidth).BeginInit();
            ((ISupportInitialize)numCorner).BeginInit();
            ((ISupportInitialize)numAutosave).BeginInit();
            ((ISupportInitialize)numTransparency).BeginInit();
            ((ISupportInitialize)numPreview).BeginInit();
            tabControl.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            this.SuspendLayout();

            tabControl.Controls.Add(tabPage1);
            tabControl.Controls.Add(tabPage2);
            tabControl.Controls.Add(tabPage3);
            tabControl.Controls.Add(tabPage4);
            tabControl.Location = new System.Drawing.Point(12, 12);
            tabControl.Name = "tabControl";
            tabControl.Size = new System.Drawing.Size(536, 390);
            tabControl.TabIndex = 0;

            tabPage1.Controls.Add(label1);
            tabPage1.Controls.Add(cbFont);
            tabPage1.Controls.Add(label2);
            tabPage1.Controls.Add(numFontSize);
            tabPage1.Controls.Add(label3);
            tabPage1.Controls.Add(numIndent);
            tabPage1.Controls.Add(label4);
            tabPage1.Controls.Add(numMaxWidth);
            tabPage1.Controls.Add(label5);
            tabPage1.Controls.Add(numCorner);
            tabPage1.Controls.Add(chkLineNumbers);
            tabPage1.Controls.Add(chkShowTabs);
            tabPage1.Controls.Add(chkShowSpaces);
            tabPage1.Controls.Add(chkShowEol);
            tabPage1.Controls.Add(chkHighlightBrackets);
            tabPage1.Controls.Add(chkConvertTabs);
            tabPage1.Controls.Add(chkWordWrap);
            tabPage1.Controls.Add(chkFolding);
            tabPage1.Controls.Add(chkAutocompletion);
            tabPage1.Controls.Add(chkBracket0);
            tabPage1.Controls.Add(chkBracket1);
            tabPage1.Controls.Add(chkBracket2);
            tabPage1.Controls.Add(chkCommentBold);
            tabPage1.Controls.Add(label6);
            tabPage1.Controls.Add(lstColors);
            tabPage1.Controls.Add(pnColor);
            tabPage1.Controls.Add(btnColor);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Text = "Editor";
            tabPage1.UseVisualStyleBackColor = true;

            tabPage2.Controls.Add(label7);
            tabPage2.Controls.Add(cbEncoding);
            tabPage2.Controls.Add(chkAutosave);
            tabPage2.Controls.Add(numAutosave);
            tabPage2.Controls.Add(chkToolbar);
            tabPage2.Controls.Add(chkGlass);
            tabPage2.Controls.Add(label8);
            tabPage2.Controls.Add(numTransparency);
            tabPage2.Controls.Add(chkSyncProfiles);
            tabPage2.Controls.Add(chkSyncScripts);
            tabPage2.Controls.Add(chkAddTypes);
            tabPage2.Controls.Add(chkSpell);
            tabPage2.Controls.Add(chkSpellComments);
            tabPage2.Controls.Add(chkSpellInstant);
            tabPage2.Controls.Add(label9);
            tabPage2.Controls.Add(cbNoProject);
            tabPage2.Controls.Add(label10);
            tabPage2.Controls.Add(cbLanguage);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Text = "Allgemein";
            tabPage2.UseVisualStyleBackColor = true;

            tabPage3.Controls.Add(lstProfiles);
            tabPage3.Controls.Add(btnNewProfile);
            tabPage3.Controls.Add(btnRenameProfile);
            tabPage3.Controls.Add(btnDeleteProfile);
            tabPage3.Controls.Add(chkLivePreview);
            tabPage3.Controls.Add(lstPrograms);
            tabPage3.Controls.Add(btnAddProgram);
            tabPage3.Controls.Add(btnRemoveProgram);
            tabPage3.Controls.Add(label11);
            tabPage3.Controls.Add(cbImpl);
            tabPage3.Controls.Add(label12);
            tabPage3.Controls.Add(txtBinary);
            tabPage3.Controls.Add(label13);
            tabPage3.Controls.Add(txtParameter);
            tabPage3.Controls.Add(chkSynctex);
            tabPage3.Controls.Add(chkNonstop);
            tabPage3.Controls.Add(chkAddExt);
            tabPage3.Controls.Add(label14);
            tabPage3.Controls.Add(txtFile);
            tabPage3.Controls.Add(label15);
            tabPage3.Controls.Add(cbDefaultProfile);
            tabPage3.Controls.Add(label16);
            tabPage3.Controls.Add(numPreview);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new Padding(3);
            tabPage3.Text = "Compiler";
            tabPage3.UseVisualStyleBackColor = true;

            tabPage4.Controls.Add(label17);
            tabPage4.Controls.Add(txtMiktex);
            tabPage4.Controls.Add(btnMiktex);
            tabPage4.Controls.Add(label18);
            tabPage4.Controls.Add(txtTexlive);
            tabPage4.Controls.Add(btnTexlive);
            tabPage4.Controls.Add(label19);
            tabPage4.Controls.Add(txtSumatra);
            tabPage4.Controls.Add(btnSumatra);
            tabPage4.Controls.Add(label20);
            tabPage4.Controls.Add(cbViewer);
            tabPage4.Controls.Add(label21);
            tabPage4.Controls.Add(txtCustomViewer);
            tabPage4.Controls.Add(btnCustomViewer);
            tabPage4.Controls.Add(chkHighContrast);
            tabPage4.Controls.Add(chkFocusPdf);
            tabPage4.Controls.Add(chkShortcut);
            tabPage4.Controls.Add(chkDontClean);
            tabPage4.Controls.Add(chkNonstopGlobal);
            tabPage4.Name = "tabPage4";
            tabPage4.Padding = new Padding(3);
            tabPage4.Text = "Programme";
            tabPage4.UseVisualStyleBackColor = true;

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Schriftart:";

            cbFont.Location = new System.Drawing.Point(110, 12);
            cbFont.Name = "cbFont";
            cbFont.Size = new System.Drawing.Size(200, 21);
            cbFont.DropDownStyle = ComboBoxStyle.DropDownList;
            cbFont.TabIndex = 0;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(330, 15);
            label2.Name = "label2";
            label2.Text = "Größe:";

            numFontSize.Location = new System.Drawing.Point(380, 12);
            numFontSize.Name = "numFontSize";
            numFontSize.Size = new System.Drawing.Size(50, 20);
            numFontSize.Maximum = 72;
            numFontSize.Minimum = 6;
            numFontSize.Value = 10;
            numFontSize.TabIndex = 1;

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 42);
            label3.Name = "label3";
            label3.Text = "Einzug:";

            numIndent.Location = new System.Drawing.Point(110, 39);
            numIndent.Name = "numIndent";
            numIndent.Size = new System.Drawing.Size(50, 20);
            numIndent.Maximum = 16;
            numIndent.Minimum = 1;
            numIndent.Value = 4;
            numIndent.TabIndex = 2;

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(180, 42);
            label4.Name = "label4";
            label4.Text = "Max. Breite:";

            numMaxWidth.Location = new System.Drawing.Point(260, 39);
            numMaxWidth.Name = "numMaxWidth";
            numMaxWidth.Size = new System.Drawing.Size(60, 20);
            numMaxWidth.Maximum = 5000;
            numMaxWidth.TabIndex = 3;

            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(340, 42);
            label5.Name = "label5";
            label5.Text = "Eckenradius:";

            numCorner.Location = new System.Drawing.Point(420, 39);
            numCorner.Name = "numCorner";
            numCorner.Size = new System.Drawing.Size(50, 20);
            numCorner.Maximum = 20;
            numCorner.Value = 3;
            numCorner.TabIndex = 4;

            chkLineNumbers.AutoSize = true;
            chkLineNumbers.Location = new System.Drawing.Point(12, 70);
            chkLineNumbers.Name = "chkLineNumbers";
            chkLineNumbers.Checked = true;
            chkLineNumbers.Text = "Zeilennummern";
            chkLineNumbers.UseVisualStyleBackColor = true;
            chkLineNumbers.TabIndex = 5;

            chkShowTabs.AutoSize = true;
            chkShowTabs.Location = new System.Drawing.Point(182, 70);
            chkShowTabs.Name = "chkShowTabs";
            chkShowTabs.Text = "Tabulatoren zeigen";
            chkShowTabs.UseVisualStyleBackColor = true;
            chkShowTabs.TabIndex = 6;

            chkShowSpaces.AutoSize = true;
            chkShowSpaces.Location = new System.Drawing.Point(352, 70);
            chkShowSpaces.Name = "chkShowSpaces";
            chkShowSpaces.Text = "Leerzeichen zeigen";
            chkShowSpaces.UseVisualStyleBackColor = true;
            chkShowSpaces.TabIndex = 7;

            chkShowEol.AutoSize = true;
            chkShowEol.Location = new System.Drawing.Point(12, 92);
            chkShowEol.Name = "chkShowEol";
            chkShowEol.Text = "Zeilenenden zeigen";
            chkShowEol.UseVisualStyleBackColor = true;
            chkShowEol.TabIndex = 8;

            chkHighlightBrackets.AutoSize = true;
            chkHighlightBrackets.Location = new System.Drawing.Point(182, 92);
            chkHighlightBrackets.Name = "chkHighlightBrackets";
            chkHighlightBrackets.Checked = true;
            chkHighlightBrackets.Text = "Klammerpaare hervorheben";
            chkHighlightBrackets.UseVisualStyleBackColor = true;
            chkHighlightBrackets.TabIndex = 9;

            chkConvertTabs.AutoSize = true;
            chkConvertTabs.Location = new System.Drawing.Point(352, 92);
            chkConvertTabs.Name = "chkConvertTabs";
            chkConvertTabs.Checked = true;
            chkConvertTabs.Text = "Tabulatoren als Leerzeichen";
            chkConvertTabs.UseVisualStyleBackColor = true;
            chkConvertTabs.TabIndex = 10;

            chkWordWrap.AutoSize = true;
            chkWordWrap.Location = new System.Drawing.Point(12, 114);
            chkWordWrap.Name = "chkWordWrap";
            chkWordWrap.Text = "Zeilenumbruch";
            chkWordWrap.UseVisualStyleBackColor = true;
            chkWordWrap.TabIndex = 11;

            chkFolding.AutoSize = true;
            chkFolding.Location = new System.Drawing.Point(182, 114);
            chkFolding.Name = "chkFolding";
            chkFolding.Checked = true;
            chkFolding.Text = "Code-Faltung";
            chkFolding.UseVisualStyleBackColor = true;
            chkFolding.TabIndex = 12;

            chkAutocompletion.AutoSize = true;
            chkAutocompletion.Location = new System.Drawing.Point(352, 114);
            chkAutocompletion.Name = "chkAutocompletion";
            chkAutocompletion.Checked = true;
            chkAutocompletion.Text = "Autovervollständigung";
            chkAutocompletion.UseVisualStyleBackColor = true;
            chkAutocompletion.TabIndex = 13;

            chkBracket0.AutoSize = true;
            chkBracket0.Location = new System.Drawing.Point(12, 136);
            chkBracket0.Name = "chkBracket0";
            chkBracket0.Checked = true;
            chkBracket0.Text = "{ } automatisch schließen";
            chkBracket0.UseVisualStyleBackColor = true;
            chkBracket0.TabIndex = 14;

            chkBracket1.AutoSize = true;
            chkBracket1.Location = new System.Drawing.Point(182, 136);
            chkBracket1.Name = "chkBracket1";
            chkBracket1.Text = "Zweite Klammerart schließen";
            chkBracket1.UseVisualStyleBackColor = true;
            chkBracket1.TabIndex = 15;

            chkBracket2.AutoSize = true;
            chkBracket2.Location = new System.Drawing.Point(352, 136);
            chkBracket2.Name = "chkBracket2";
            chkBracket2.Text = "[ ] automatisch schließen";
            chkBracket2.UseVisualStyleBackColor = true;
            chkBracket2.TabIndex = 16;

            chkCommentBold.AutoSize = true;
            chkCommentBold.Location = new System.Drawing.Point(12, 158);
            chkCommentBold.Name = "chkCommentBold";
            chkCommentBold.Text = "Kommentare fett";
            chkCommentBold.UseVisualStyleBackColor = true;
            chkCommentBold.TabIndex = 17;

            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(12, 185);
            label6.Name = "label6";
            label6.Text = "Farben:";

            lstColors.Location = new System.Drawing.Point(12, 203);
            lstColors.Name = "lstColors";
            lstColors.Size = new System.Drawing.Size(250, 147);
            lstColors.Items.AddRange(new object[] { "Text", "Hintergrund", "Auswahl: Text", "Auswahl: Hintergrund", "Aktuelle Zeile", "Backslash", "Befehle", "Parameter", "Optionale Parameter", "Kommentare", "Kommentarzeichen", "Rechtschreibfehler" });
            lstColors.SelectedIndexChanged += new EventHandler(LstColorsSelectedIndexChanged);
            lstColors.DoubleClick += new EventHandler(BtnColorClick);
            lstColors.TabIndex = 18;

            pnColor.Location = new System.Drawing.Point(275, 203);
            pnColor.Name = "pnColor";
            pnColor.Size = new System.Drawing.Size(40, 40);
            pnColor.BorderStyle = BorderStyle.FixedSingle;

            btnColor.Location = new System.Drawing.Point(275, 250);
            btnColor.Name = "btnColor";
            btnColor.Size = new System.Drawing.Size(90, 23);
            btnColor.Click += new EventHandler(BtnColorClick);
            btnColor.Text = "Ändern...";
            btnColor.UseVisualStyleBackColor = true;
            btnColor.TabIndex = 19;

            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(12, 15);
            label7.Name = "label7";
            label7.Text = "Kodierung:";

            cbEncoding.Location = new System.Drawing.Point(200, 12);
            cbEncoding.Name = "cbEncoding";
            cbEncoding.Size = new System.Drawing.Size(150, 21);
            cbEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEncoding.TabIndex = 0;

            chkAutosave.AutoSize = true;
            chkAutosave.Location = new System.Drawing.Point(12, 41);
            chkAutosave.Name = "chkAutosave";
            chkAutosave.Text = "Automatisch speichern alle (0,1 s):";
            chkAutosave.UseVisualStyleBackColor = true;
            chkAutosave.TabIndex = 1;

            numAutosave.Location = new System.Drawing.Point(230, 40);
            numAutosave.Name = "numAutosave";
            numAutosave.Size = new System.Drawing.Size(70, 20);
            numAutosave.Maximum = 36000;
            numAutosave.Minimum = 1;
            numAutosave.Value = 600;
            numAutosave.TabIndex = 2;

            chkToolbar.AutoSize = true;
            chkToolbar.Location = new System.Drawing.Point(12, 68);
            chkToolbar.Name = "chkToolbar";
            chkToolbar.Checked = true;
            chkToolbar.Text = "Symbolleiste anzeigen";
            chkToolbar.UseVisualStyleBackColor = true;
            chkToolbar.TabIndex = 3;

            chkGlass.AutoSize = true;
            chkGlass.Location = new System.Drawing.Point(12, 90);
            chkGlass.Name = "chkGlass";
            chkGlass.Checked = true;
            chkGlass.Text = "Glaseffekt";
            chkGlass.UseVisualStyleBackColor = true;
            chkGlass.TabIndex = 4;

            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(12, 115);
            label8.Name = "label8";
            label8.Text = "Transparenz (%):";

            numTransparency.Location = new System.Drawing.Point(200, 113);
            numTransparency.Name = "numTransparency";
            numTransparency.Size = new System.Drawing.Size(50, 20);
            numTransparency.Maximum = 90;
            numTransparency.TabIndex = 5;

            chkSyncProfiles.AutoSize = true;
            chkSyncProfiles.Location = new System.Drawing.Point(12, 140);
            chkSyncProfiles.Name = "chkSyncProfiles";
            chkSyncProfiles.Text = "Profile synchronisieren";
            chkSyncProfiles.UseVisualStyleBackColor = true;
            chkSyncProfiles.TabIndex = 6;

            chkSyncScripts.AutoSize = true;
            chkSyncScripts.Location = new System.Drawing.Point(12, 162);
            chkSyncScripts.Name = "chkSyncScripts";
            chkSyncScripts.Text = "Skripte synchronisieren";
            chkSyncScripts.UseVisualStyleBackColor = true;
            chkSyncScripts.TabIndex = 7;

            chkAddTypes.AutoSize = true;
            chkAddTypes.Location = new System.Drawing.Point(12, 184);
            chkAddTypes.Name = "chkAddTypes";
            chkAddTypes.Text = "Art vor Labels setzen (sec:, fig:, ...)";
            chkAddTypes.UseVisualStyleBackColor = true;
            chkAddTypes.TabIndex = 8;

            chkSpell.AutoSize = true;
            chkSpell.Location = new System.Drawing.Point(12, 214);
            chkSpell.Name = "chkSpell";
            chkSpell.Checked = true;
            chkSpell.Text = "Rechtschreibprüfung";
            chkSpell.UseVisualStyleBackColor = true;
            chkSpell.TabIndex = 9;

            chkSpellComments.AutoSize = true;
            chkSpellComments.Location = new System.Drawing.Point(12, 236);
            chkSpellComments.Name = "chkSpellComments";
            chkSpellComments.Text = "Auch in Kommentaren";
            chkSpellComments.UseVisualStyleBackColor = true;
            chkSpellComments.TabIndex = 10;

            chkSpellInstant.AutoSize = true;
            chkSpellInstant.Location = new System.Drawing.Point(12, 258);
            chkSpellInstant.Name = "chkSpellInstant";
            chkSpellInstant.Checked = true;
            chkSpellInstant.Text = "Während der Eingabe prüfen";
            chkSpellInstant.UseVisualStyleBackColor = true;
            chkSpellInstant.TabIndex = 11;

            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(12, 287);
            label9.Name = "label9";
            label9.Text = "Wörterbuch ohne Projekt:";

            cbNoProject.Location = new System.Drawing.Point(200, 284);
            cbNoProject.Name = "cbNoProject";
            cbNoProject.Size = new System.Drawing.Size(150, 21);
            cbNoProject.TabIndex = 12;

            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(12, 314);
            label10.Name = "label10";
            label10.Text = "Sprache neuer Projekte:";

            cbLanguage.Location = new System.Drawing.Point(200, 311);
            cbLanguage.Name = "cbLanguage";
            cbLanguage.Size = new System.Drawing.Size(150, 21);
            cbLanguage.TabIndex = 13;

            lstProfiles.Location = new System.Drawing.Point(12, 12);
            lstProfiles.Name = "lstProfiles";
            lstProfiles.Size = new System.Drawing.Size(150, 238);
            lstProfiles.SelectedIndexChanged += new EventHandler(LstProfilesSelectedIndexChanged);
            lstProfiles.TabIndex = 0;

            btnNewProfile.Location = new System.Drawing.Point(12, 254);
            btnNewProfile.Name = "btnNewProfile";
            btnNewProfile.Size = new System.Drawing.Size(48, 23);
            btnNewProfile.Click += new EventHandler(BtnNewProfileClick);
            btnNewProfile.Text = "Neu";
            btnNewProfile.UseVisualStyleBackColor = true;
            btnNewProfile.TabIndex = 1;

            btnRenameProfile.Location = new System.Drawing.Point(63, 254);
            btnRenameProfile.Name = "btnRenameProfile";
            btnRenameProfile.Size = new System.Drawing.Size(48, 23);
            btnRenameProfile.Click += new EventHandler(BtnRenameProfileClick);
            btnRenameProfile.Text = "Name";
            btnRenameProfile.UseVisualStyleBackColor = true;
            btnRenameProfile.TabIndex = 2;

            btnDeleteProfile.Location = new System.Drawing.Point(114, 254);
            btnDeleteProfile.Name = "btnDeleteProfile";
            btnDeleteProfile.Size = new System.Drawing.Size(48, 23);
            btnDeleteProfile.Click += new EventHandler(BtnDeleteProfileClick);
            btnDeleteProfile.Text = "Löschen";
            btnDeleteProfile.UseVisualStyleBackColor = true;
            btnDeleteProfile.TabIndex = 3;

            chkLivePreview.AutoSize = true;
            chkLivePreview.Location = new System.Drawing.Point(180, 12);
            chkLivePreview.Name = "chkLivePreview";
            chkLivePreview.CheckedChanged += new EventHandler(ProgramChanged);
            chkLivePreview.Text = "Live-Vorschau";
            chkLivePreview.UseVisualStyleBackColor = true;
            chkLivePreview.TabIndex = 4;

            lstPrograms.Location = new System.Drawing.Point(180, 38);
            lstPrograms.Name = "lstPrograms";
            lstPrograms.Size = new System.Drawing.Size(130, 212);
            lstPrograms.SelectedIndexChanged += new EventHandler(LstProgramsSelectedIndexChanged);
            lstPrograms.TabIndex = 5;

            btnAddProgram.Location = new System.Drawing.Point(180, 254);
            btnAddProgram.Name = "btnAddProgram";
            btnAddProgram.Size = new System.Drawing.Size(63, 23);
            btnAddProgram.Click += new EventHandler(BtnAddProgramClick);
            btnAddProgram.Text = "+";
            btnAddProgram.UseVisualStyleBackColor = true;
            btnAddProgram.TabIndex = 6;

            btnRemoveProgram.Location = new System.Drawing.Point(247, 254);
            btnRemoveProgram.Name = "btnRemoveProgram";
            btnRemoveProgram.Size = new System.Drawing.Size(63, 23);
            btnRemoveProgram.Click += new EventHandler(BtnRemoveProgramClick);
            btnRemoveProgram.Text = "-";
            btnRemoveProgram.UseVisualStyleBackColor = true;
            btnRemoveProgram.TabIndex = 7;

            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(322, 41);
            label11.Name = "label11";
            label11.Text = "Distribution:";

            cbImpl.Location = new System.Drawing.Point(322, 57);
            cbImpl.Name = "cbImpl";
            cbImpl.Size = new System.Drawing.Size(190, 21);
            cbImpl.DropDownStyle = ComboBoxStyle.DropDownList;
            cbImpl.Items.AddRange(new object[] { "MiKTeX", "TeX Live", "Eigenes Programm" });
            cbImpl.SelectedIndexChanged += new EventHandler(ProgramChanged);
            cbImpl.TabIndex = 8;

            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(322, 85);
            label12.Name = "label12";
            label12.Text = "Programm:";

            txtBinary.Location = new System.Drawing.Point(322, 101);
            txtBinary.Name = "txtBinary";
            txtBinary.Size = new System.Drawing.Size(190, 20);
            txtBinary.TextChanged += new EventHandler(ProgramChanged);
            txtBinary.TabIndex = 9;

            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(322, 128);
            label13.Name = "label13";
            label13.Text = "Parameter:";

            txtParameter.Location = new System.Drawing.Point(322, 144);
            txtParameter.Name = "txtParameter";
            txtParameter.Size = new System.Drawing.Size(190, 20);
            txtParameter.TextChanged += new EventHandler(ProgramChanged);
            txtParameter.TabIndex = 10;

            chkSynctex.AutoSize = true;
            chkSynctex.Location = new System.Drawing.Point(322, 172);
            chkSynctex.Name = "chkSynctex";
            chkSynctex.CheckedChanged += new EventHandler(ProgramChanged);
            chkSynctex.Text = "SyncTeX";
            chkSynctex.UseVisualStyleBackColor = true;
            chkSynctex.TabIndex = 11;

            chkNonstop.AutoSize = true;
            chkNonstop.Location = new System.Drawing.Point(322, 194);
            chkNonstop.Name = "chkNonstop";
            chkNonstop.CheckedChanged += new EventHandler(ProgramChanged);
            chkNonstop.Text = "Nonstopmode";
            chkNonstop.UseVisualStyleBackColor = true;
            chkNonstop.TabIndex = 12;

            chkAddExt.AutoSize = true;
            chkAddExt.Location = new System.Drawing.Point(322, 216);
            chkAddExt.Name = "chkAddExt";
            chkAddExt.CheckedChanged += new EventHandler(ProgramChanged);
            chkAddExt.Text = "Mit Dateiendung aufrufen";
            chkAddExt.UseVisualStyleBackColor = true;
            chkAddExt.TabIndex = 13;

            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(322, 241);
            label14.Name = "label14";
            label14.Text = "Feste Datei (leer: aktive):";

            txtFile.Location = new System.Drawing.Point(322, 257);
            txtFile.Name = "txtFile";
            txtFile.Size = new System.Drawing.Size(190, 20);
            txtFile.TextChanged += new EventHandler(ProgramChanged);
            txtFile.TabIndex = 14;

            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(12, 295);
            label15.Name = "label15";
            label15.Text = "Standardprofil für Projekte:";

            cbDefaultProfile.Location = new System.Drawing.Point(180, 292);
            cbDefaultProfile.Name = "cbDefaultProfile";
            cbDefaultProfile.Size = new System.Drawing.Size(150, 21);
            cbDefaultProfile.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDefaultProfile.TabIndex = 15;

            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(12, 322);
            label16.Name = "label16";
            label16.Text = "Vorschau-Intervall (0,1 s):";

            numPreview.Location = new System.Drawing.Point(180, 320);
            numPreview.Name = "numPreview";
            numPreview.Size = new System.Drawing.Size(60, 20);
            numPreview.Maximum = 600;
            numPreview.Minimum = 1;
            numPreview.Value = 10;
            numPreview.TabIndex = 16;

            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(12, 15);
            label17.Name = "label17";
            label17.Text = "MiKTeX-Ordner:";

            txtMiktex.Location = new System.Drawing.Point(130, 12);
            txtMiktex.Name = "txtMiktex";
            txtMiktex.Size = new System.Drawing.Size(340, 20);
            txtMiktex.TabIndex = 0;

            btnMiktex.Location = new System.Drawing.Point(476, 11);
            btnMiktex.Name = "btnMiktex";
            btnMiktex.Size = new System.Drawing.Size(29, 23);
            btnMiktex.Click += new EventHandler(BtnMiktexClick);
            btnMiktex.Text = "...";
            btnMiktex.UseVisualStyleBackColor = true;
            btnMiktex.TabIndex = 1;

            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(12, 42);
            label18.Name = "label18";
            label18.Text = "TeX Live-Ordner:";

            txtTexlive.Location = new System.Drawing.Point(130, 39);
            txtTexlive.Name = "txtTexlive";
            txtTexlive.Size = new System.Drawing.Size(340, 20);
            txtTexlive.TabIndex = 2;

            btnTexlive.Location = new System.Drawing.Point(476, 38);
            btnTexlive.Name = "btnTexlive";
            btnTexlive.Size = new System.Drawing.Size(29, 23);
            btnTexlive.Click += new EventHandler(BtnTexliveClick);
            btnTexlive.Text = "...";
            btnTexlive.UseVisualStyleBackColor = true;
            btnTexlive.TabIndex = 3;

            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(12, 69);
            label19.Name = "label19";
            label19.Text = "SumatraPDF:";

            txtSumatra.Location = new System.Drawing.Point(130, 66);
            txtSumatra.Name = "txtSumatra";
            txtSumatra.Size = new System.Drawing.Size(340, 20);
            txtSumatra.TabIndex = 4;

            btnSumatra.Location = new System.Drawing.Point(476, 65);
            btnSumatra.Name = "btnSumatra";
            btnSumatra.Size = new System.Drawing.Size(29, 23);
            btnSumatra.Click += new EventHandler(BtnSumatraClick);
            btnSumatra.Text = "...";
            btnSumatra.UseVisualStyleBackColor = true;
            btnSumatra.TabIndex = 5;

            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(12, 96);
            label20.Name = "label20";
            label20.Text = "PDF-Betrachter:";

            cbViewer.Location = new System.Drawing.Point(130, 93);
            cbViewer.Name = "cbViewer";
            cbViewer.Size = new System.Drawing.Size(180, 21);
            cbViewer.DropDownStyle = ComboBoxStyle.DropDownList;
            cbViewer.Items.AddRange(new object[] { "Standardprogramm", "SumatraPDF", "Eigener Betrachter" });
            cbViewer.TabIndex = 6;

            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(12, 123);
            label21.Name = "label21";
            label21.Text = "Eigener Betrachter:";

            txtCustomViewer.Location = new System.Drawing.Point(130, 120);
            txtCustomViewer.Name = "txtCustomViewer";
            txtCustomViewer.Size = new System.Drawing.Size(340, 20);
            txtCustomViewer.TabIndex = 7;

            btnCustomViewer.Location = new System.Drawing.Point(476, 119);
            btnCustomViewer.Name = "btnCustomViewer";
            btnCustomViewer.Size = new System.Drawing.Size(29, 23);
            btnCustomViewer.Click += new EventHandler(BtnCustomViewerClick);
            btnCustomViewer.Text = "...";
            btnCustomViewer.UseVisualStyleBackColor = true;
            btnCustomViewer.TabIndex = 8;

            chkHighContrast.AutoSize = true;
            chkHighContrast.Location = new System.Drawing.Point(12, 155);
            chkHighContrast.Name = "chkHighContrast";
            chkHighContrast.Checked = true;
            chkHighContrast.Text = "PDF nach dem Übersetzen anzeigen";
            chkHighContrast.UseVisualStyleBackColor = true;
            chkHighContrast.TabIndex = 9;

            chkFocusPdf.AutoSize = true;
            chkFocusPdf.Location = new System.Drawing.Point(12, 177);
            chkFocusPdf.Name = "chkFocusPdf";
            chkFocusPdf.Text = "PDF-Betrachter in den Vordergrund holen";
            chkFocusPdf.UseVisualStyleBackColor = true;
            chkFocusPdf.TabIndex = 10;

            chkShortcut.AutoSize = true;
            chkShortcut.Location = new System.Drawing.Point(12, 199);
            chkShortcut.Name = "chkShortcut";
            chkShortcut.Text = "Suche im PDF-Betrachter (SumatraPDF)";
            chkShortcut.UseVisualStyleBackColor = true;
            chkShortcut.TabIndex = 11;

            chkDontClean.AutoSize = true;
            chkDontClean.Location = new System.Drawing.Point(12, 221);
            chkDontClean.Name = "chkDontClean";
            chkDontClean.Checked = true;
            chkDontClean.Text = "PDF beim Aufräumen behalten";
            chkDontClean.UseVisualStyleBackColor = true;
            chkDontClean.TabIndex = 12;

            chkNonstopGlobal.AutoSize = true;
            chkNonstopGlobal.Location = new System.Drawing.Point(12, 243);
            chkNonstopGlobal.Name = "chkNonstopGlobal";
            chkNonstopGlobal.Text = "Nonstopmode";
            chkNonstopGlobal.UseVisualStyleBackColor = true;
            chkNonstopGlobal.TabIndex = 13;

            btnOk.Location = new System.Drawing.Point(473, 410);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.Click += new EventHandler(BtnOkClick);
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.TabIndex = 1;

            btnCancel.Location = new System.Drawing.Point(12, 410);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.Click += new EventHandler(BtnCancelClick);
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.TabIndex = 2;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(560, 445);
            this.Controls.Add(tabControl);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Settings";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Einstellungen";
            ((ISupportInitialize)numFontSize).EndInit();
            ((ISupportInitialize)numIndent).EndInit();
            ((ISupportInitialize)numMaxWidth).EndInit();
            ((ISupportInitialize)numCorner).EndInit();
            ((ISupportInitialize)numAutosave).EndInit();
            ((ISupportInitialize)numTransparency).EndInit();
            ((ISupportInitialize)numPreview).EndInit();
            tabPage4.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabControl.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabPage2.PerformLayout();
            tabPage3.PerformLayout();
            tabPage4.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
