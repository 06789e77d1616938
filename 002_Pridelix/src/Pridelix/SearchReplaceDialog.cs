/*
 * Provides a two-page find/replace dialog over the main window's editor and project. One page
 * hands a search to the results tool and closes. The other drives step-by-step and bulk
 * replacement through the main window. The constructor picks the page, removes scope entries that
 * don't apply (no project, no open file), and seeds both search fields from the editor selection,
 * the given string or the main window's search history, then loads the stored options.
 * DefaultFocus copies the search text between the two fields on every page switch, options go back
 * to main.settings when the form closes, and a timer keeps the single-step buttons in line with
 * the chosen replace scope.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
	/// <summary>
	/// Der SearchReplaceDialog vereint die gemeinsame Funktionalität des Suchens und Ersetzens.
	/// </summary>
	public sealed class SearchReplaceDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Aktuelle Hauptform des Programms
		/// </summary>
		MainWindow main;
        
        /// <summary>
        /// Values mirror the TabControl page indices: InitializeComponent adds tabPage2 first, so
        /// index 0 is the search page (tabPage2) and index 1 is the replace page (tabPage1).
        /// </summary>
        public enum ActiveTab
        {
            Search = 0,
            Replace = 1
        }

		/// <summary>
		/// Globaler Vergleichsalgorithmus für das Programm
		/// Compares two Strings using the invariant culture. This type of comparison
		/// is appropriate when the binary order of the strings is not important but
		/// the linguistic order must remain the same across different cultures.
		/// This type of comparison should not be used for security-related comparisons.
		/// </summary>
		CompareInfo comparer = CultureInfo.InvariantCulture.CompareInfo;

		/// <summary>
		/// Speichert die Groß-/Kleinschreibungsoption beim Ersetzen, solange RegEx aktiv ist.
		/// </summary>
		private bool matchCaseReplaceBeforeRegEx;

		/// <summary>
		/// Hintergrundfarbe eines Tabs, über dem die Maus steht
		/// </summary>
		private Color AlternateTabBackground = Color.FromArgb(215, 235, 250);
		
		/// <summary>
		/// Komponenten und Variablen die generiert wurden
		/// </summary>
		private System.ComponentModel.IContainer components;
		private TablessControl TabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.PictureBox pbSearchTab;
		private System.Windows.Forms.GroupBox gbSearchOptions;
		private System.Windows.Forms.ComboBox combobox1SearchString;
		private System.Windows.Forms.Label lbSearchTxt;
		private System.Windows.Forms.Label lbSearchIn;
		private System.Windows.Forms.ComboBox cobSearchPlace;
		private System.Windows.Forms.CheckBox cbMatchCaseSearch;
		private System.Windows.Forms.Label lbMethodOfSearch;
		private System.Windows.Forms.CheckBox cbSearchUp;
		private System.Windows.Forms.Button btSearchClose;
		private System.Windows.Forms.Button btSearchall;
		private System.Windows.Forms.Button btAllreplace;
		private System.Windows.Forms.Button btReplace;
		private System.Windows.Forms.Button btReplaceClose;
		private System.Windows.Forms.Button btNextSearch;
		private System.Windows.Forms.GroupBox gbReplaceOptions;
		private System.Windows.Forms.CheckBox cbReplaceRegEx;
		private System.Windows.Forms.Label lbReplaceWithText;
		private System.Windows.Forms.TextBox replaceTextBox;
		private System.Windows.Forms.CheckBox cbReplaceSearchUp;
		private System.Windows.Forms.Label lbReplaceMethodOfSearch;
		private System.Windows.Forms.CheckBox cbMatchCaseReplace;
		private System.Windows.Forms.CheckBox Deletedependingsearch;
		private System.Windows.Forms.CheckBox cbSearchTxtRegEx;
		private System.Windows.Forms.CheckBox insertautomatic;
		/// <summary>
		/// Enabled in InitializeComponent, so it ticks for the dialog's whole life and re-evaluates
		/// the replace buttons in timer1_Tick.
		/// </summary>
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label lbReplaceIn;
		private System.Windows.Forms.ComboBox cbReplaceForMaster;
		private System.Windows.Forms.ComboBox mbreplacesearchString;
		private System.Windows.Forms.Label lbReplaceSearchString;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pbReplaceTab;
		private System.Windows.Forms.Panel pnSearchTab;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Panel pnReplaceTab;
		private System.Windows.Forms.PictureBox pbReplaceActive;
		private System.Windows.Forms.PictureBox pbSearchActive;

		/// <summary>
		/// Initialize the objects and variables
		/// </summary>
		public SearchReplaceDialog(MainWindow m, ActiveTab mode, string search)
		{
			InitializeComponent();
			main = m;
			// The picture-tab click handlers are called instead of the activeTab setter because
			// they also toggle the pbSearchActive/pbReplaceActive markers, which the setter leaves
			// alone.
			if (mode == ActiveTab.Search)
			    pbSearchTab_Click(null,null);
			 else
			    pbReplaceTab_Click(null,null);
        
            activeTab = mode;
            // 
            // Auswahl des Suchbereichs je nach Projekt
            if (main.ActiveProject != null && main.ActiveProject.UseMasterFile
                && main.ActiveEditorForm != null && main.ActiveEditorForm.fileName != null
                && main.ActiveProject.HasFileInProject(main.ActiveEditorForm.fileName))
            {
                // Index 1 is the project entry among the four resource-supplied items; it is
                // preselected only when the project uses a master file and the active editor's
                // file belongs to it, otherwise the first entry is used.
                cobSearchPlace.SelectedIndex = 1;
            }
            else
            {
                cobSearchPlace.SelectedIndex = 0;
            }
            cbReplaceForMaster.SelectedIndex = 0;
            // Ohne Projekt entfällt der Projekteintrag.
            if (main.ActiveProject==null)
            {
                // Removing index 1 shifts later entries down by one, so in cbReplaceForMaster the
                // former third entry now sits at index 1, which replaceAll_Click handles by also
                // checking ActiveProject. Without a project the branch above chose index 0, so
                // that selection survives the removal.
                cobSearchPlace.Items.RemoveAt(1);
                cbReplaceForMaster.Items.RemoveAt(1);
            }

            if (main.ActiveEditorForm == null || main.ActiveEditorForm.fileName==null)
            {
                // Removal is by display text, so the resource string must equal this literal;
                // searchButton_Click matches the same literal.
                cobSearchPlace.Items.Remove("Alle geöffneten Dokumente");
                cbReplaceForMaster.Items.Remove("Alle geöffneten Dokumente");
            }

            // 
            // Fülle die SuchenString ComboBoxen mit den letzten Items
            // aus dem MainWindow
            foreach (string s in main.searchBox.Items)
            {
                // Both fields receive the same history in the same order, so Items[0] in the
                // branch below is the first history entry for either field.
                combobox1SearchString.Items.Add(s);
                mbreplacesearchString.Items.Add(s);
            }
 
            //////
            // Text der selektiert ist ins Textfeld übertragen
            if ((main.ActiveEditor != null) && (main.ActiveEditor.SelectionLength > 0))
            {
                // Suchen
                combobox1SearchString.Text = main.ActiveEditor.SelectedText;

                // Ersetzen
                mbreplacesearchString.Text = main.ActiveEditor.SelectedText;
            }
            else if (search == "" && combobox1SearchString.Items.Count > 0)
            {
                // Letzten Suchstring einfügen
                combobox1SearchString.Text = combobox1SearchString.Items[0].ToString();
                mbreplacesearchString.Text = combobox1SearchString.Items[0].ToString();
            }
            else
            {
                // Reached when nothing is selected and either a search string was passed or the
                // history is empty; with an empty search and an empty history both fields stay
                // empty.
                combobox1SearchString.Text = search;
                mbreplacesearchString.Text = search;
            }
            LoadSearchOptions();
            
            // 
            // Focus und select des entsprechenden Textfeldes je nach aktuellem Tab
            DefaultFocus();
        }
        
        /// <summary>
        /// Die gerade angezeigte Tabmethode
        /// </summary>
        public ActiveTab activeTab
        {
            // Derives the page from the selected TabPage object instead of a stored field, so it
            // stays correct after clicks on the picture tabs; with neither page selected it falls
            // back to Search.
            get
            {
                // Suche
                if (TabControl.SelectedTab == tabPage2)
                {
                    return ActiveTab.Search;
                }
                else 
                if (TabControl.SelectedTab == tabPage1)
                {
                    return ActiveTab.Replace;
                }
                return ActiveTab.Search;

            }
            set
            {
                // Values outside the two enum members fall through and leave the selection
                // unchanged; an actual page change raises SelectedIndexChanged, which runs
                // DefaultFocus.
                switch (value)
                {
                    // Suche
                    case ActiveTab.Search:
                        TabControl.SelectedTab = tabPage2;
                        break;
                    case ActiveTab.Replace:
                        TabControl.SelectedTab = tabPage1;
                        break;
                }
            }
        }

        #region Optionen
        /// <summary>
        /// Laden der Optionen (Einstellungen)
        /// </summary>
        private void LoadSearchOptions()
        {
            // Suchoptionen
            cbMatchCaseSearch.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.MatchCase", false));
            cbSearchUp.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.SearchUp", false));
            cbSearchTxtRegEx.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.SearchTxtRegEx", false));
            
            // Ersetzenoptionen
            cbMatchCaseReplace.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.ReplaceMatchCase", false));
            cbReplaceSearchUp.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.ReplaceSearchUp", false));
            // The RegEx box is set after the match-case box: if checking it fires
            // cbReplaceRegEx_CheckedChanged, the handler remembers the just-loaded match-case
            // value before forcing the box on. Its value is kept under the InsertAutomatic key,
            // which SaveSearchOptions writes from the same checkbox.
            cbReplaceRegEx.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.InsertAutomatic", false));
            // The only option that defaults to true when the key is absent.
            Deletedependingsearch.Checked = Convert.ToBoolean(main.settings.getValue("Suchoption.ReplaceFromCursor", true));
        }       
        /// <summary>
        /// Called from FormClosed. While RegEx is on, the match-case box is forced to true, so
        /// ReplaceMatchCase is saved from the value remembered before RegEx was switched on; e.g.
        /// unchecked, then RegEx on, then close stores false.
        /// </summary>
        private void SaveSearchOptions()
        {
            // Suche
            main.settings.setValue("Suchoption.MatchCase", cbMatchCaseSearch.Checked);
            main.settings.setValue("Suchoption.SearchUp", cbSearchUp.Checked);
            main.settings.setValue("Suchoption.SearchTxtRegEx", cbSearchTxtRegEx.Checked);
            
            // Ersetzen
            main.settings.setValue("Suchoption.ReplaceMatchCase", cbReplaceRegEx.Checked ? matchCaseReplaceBeforeRegEx : cbMatchCaseReplace.Checked);
            main.settings.setValue("Suchoption.ReplaceSearchUp", cbReplaceSearchUp.Checked);
            main.settings.setValue("Suchoption.InsertAutomatic", cbReplaceRegEx.Checked);
            main.settings.setValue("Suchoption.ReplaceFromCursor", Deletedependingsearch.Checked);
        }

        #endregion

        /// <summary>
        /// Runs on construction and on every page change. It copies the search text from the page
        /// being left into the one now shown, selects it for overtyping, points Enter and Escape at
        /// that page's buttons through AcceptButton and CancelButton, and sets the window title.
        /// </summary>
        void DefaultFocus()
        {
            switch (activeTab)
            {
                case ActiveTab.Search:
                    combobox1SearchString.Text = mbreplacesearchString.Text;
                    combobox1SearchString.SelectAll();
                    combobox1SearchString.Focus();
                    combobox1SearchString.Select();
                    AcceptButton = btSearchall;
                    CancelButton = btSearchClose;
                    Text = "Suchen";
                    break;
                case ActiveTab.Replace:
                    mbreplacesearchString.Text = combobox1SearchString.Text;
                    mbreplacesearchString.SelectAll();
                    mbreplacesearchString.Focus();
                    mbreplacesearchString.Select();
                    AcceptButton = btNextSearch;
                    CancelButton = btReplaceClose;
                    Text = "Ersetzen";
                    break;
                default:
                    throw new ApplicationException("Unbekannter Tab");
            }
        }

        #region ProcessCmdKey
        /// <summary>
        /// F5 is handled at form level on either tab, F6 only on the replace tab while its button
        /// is enabled. Returning true keeps the key from reaching the focused control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        { 
            // F5 soll "Next" entsprechen
            if (keyData == Keys.F5) 
            {
                // F5 is not gated by btNextSearch.Enabled or by the page, so it steps through
                // matches with the replace page's settings even on the search page or while the
                // timer has disabled the button.
                btNextSearch_Click(null, null);
                return true;
            }
            
            // F6 soll "Ersetzen" entsprechen
            if (keyData == Keys.F6 && btReplace.Enabled && activeTab == ActiveTab.Replace)
            {
                replaceButton_Click(null, null);
                return true;
            }
            
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion

        #region TabControl_SelectedIndexChanged
        void TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DefaultFocus();
        }
        #endregion

        #region searchButton_Click
        /// <summary>
        /// An empty string or an invalid pattern returns without any message, and the dialog stays
        /// open.
        /// </summary>
        void searchButton_Click(object sender, System.EventArgs e)
        {
                // Leeres Suchfeld wird ignoriert
                if (combobox1SearchString.Text == "")
                {
                    return;
                }

                // Wenn Regex nicht gültig abbrechen
                if (cbSearchTxtRegEx.Checked)
                    if (!TextUtil.IsValidRegex(combobox1SearchString.Text)) {
                        return;
                    }
        		// The scope code is chosen by comparing the selected entry's display text: 1, 2 or
        		// 3 for the three named entries, and 0 when the text matches none of them. The
        		// resource strings must therefore equal these literals.
        		int searchCase = 0;
        		if (cobSearchPlace.SelectedItem.ToString() == "Aktuelles Dokument")
                    {
                        searchCase = 1;
                    }
        		else if (cobSearchPlace.SelectedItem.ToString() == "Alle geöffneten Dokumente")
                    {
                        searchCase = 2;
                    }
        		else if (cobSearchPlace.SelectedItem.ToString() == "Projekt")
                    {
                        searchCase = 3;
                    }
        
        		// Datei und Projektsuche im Modul resultsTool machen
        		main.resultsTool.Find(
        				combobox1SearchString.Text,     // Text der gesucht werden soll
        				cbSearchUp.Checked,
        				cbMatchCaseSearch.Checked,
                        cbSearchTxtRegEx.Checked,       // ist RegEx aktiv
        				searchCase             // Zu durchsuchende Dateien
        		);

                // The dialog closes only after the search was handed to resultsTool; the early
                // returns above leave it open.
                Close();
        
        }
        #endregion

        #region close_Click
        void close_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        #endregion

        #region nextsearch
        /// <summary>
        /// Shared by the next button, F5, Enter handling and single replace. String, case,
        /// direction and regex flags all come from the replace page; the up argument is passed on
        /// alongside cbReplaceSearchUp.Checked, true from btNextSearch_Click and false after a
        /// replacement.
        /// </summary>
        void nextSearch(bool up)
        {
            // Wenn Regex nicht gültig abbrechen
            if (cbReplaceRegEx.Checked)
                if (!TextUtil.IsValidRegex(mbreplacesearchString.Text))
                {
                    return;
                }
            
            main.searchTextEnter(
                mbreplacesearchString.Text,
                cbMatchCaseReplace.Checked,
                cbReplaceSearchUp.Checked,
                cbReplaceRegEx.Checked,
                Deletedependingsearch.Checked,
                up);
        }
        #endregion

        #region next_Click
        void btNextSearch_Click(object sender, System.EventArgs e)
        {

            nextSearch(true);

        }
        #endregion

        #region replaceButton_Click
        void replaceButton_Click(object sender, System.EventArgs e)
        {
            // Replaces the editor's current selection first, then searches on with
            // nextSearch(false), so each click does one replacement followed by one search.
            main.replaceSelectedTextWith(replaceTextBox.Text);
            nextSearch(false);
        }
        #endregion

        #region replaceAll_Click
        /// <summary>
        /// Checks the pattern before touching any file and reports the summed count in a message
        /// box, also when it is zero.
        /// </summary>
        void replaceAll_Click(object sender, System.EventArgs e)
        {
            // Wenn Regex nicht gültig abbrechen
            if (cbReplaceRegEx.Checked)
                if (!TextUtil.IsValidRegex(mbreplacesearchString.Text))  {
                    return;
                }

            int n = 0;
            // Index 0 works on the active document only; any higher index walks a file list built
            // from a project.
            if (cbReplaceForMaster.SelectedIndex > 0)
            {
                PridelixProject project = null;
                
                // Index 1 means the project only while one exists; without one the constructor
                // removed that entry, so index 1 is the former third entry and takes the else
                // branch. Example: no project, third entry chosen gives SelectedIndex 1 and a null
                // ActiveProject, so a project is built from the active file.
                if (cbReplaceForMaster.SelectedIndex == 1 && main.ActiveProject != null)
                {
                    // Es sind alle Dateien im Projekt
                    project = main.ActiveProject;
                }
                else
                {
                    // Given the constructor's pruning, this branch is reached only while the
                    // active editor has a file name, as long as the removed entry's text matched
                    // the literal used there.
                    project = new PridelixProject(main.ActiveEditorForm.fileName, main.fileEncoding);
                }

                project.CreateFileTree();
                    
                //
                // Wenn das Masterfile ausgewählt wurde, den Files das Masterfile hinzufügen
                if (project.UseMasterFile && project.MasterFile != null)
                {
                    // The master file is appended after CreateFileTree so that it is replaced in
                    // together with the other files.
                    project.Files.Add(project.MasterFile.Filename);
                }

                // Suche + ersetze ALLE in allen Dateien in "Files"
                foreach (string s in project.Files)
                {
                    // Each file gets the same search, replacement and options, with its own name
                    // as the last argument; the per-file counts add up in n.
                    n += main.ReplaceAllMatchesWith(
                        mbreplacesearchString.Text,  replaceTextBox.Text,
                        cbMatchCaseReplace.Checked,  cbReplaceSearchUp.Checked,
                        cbReplaceRegEx.Checked,      Deletedependingsearch.Checked,
                        insertautomatic.Checked, s
                        );
                } // End of foreach(ProjektFiles)
            }
            else
            {
                // Index 0 passes null as the file instead of a name.
                n = main.ReplaceAllMatchesWith(
                    mbreplacesearchString.Text,  replaceTextBox.Text,
                    cbMatchCaseReplace.Checked,  cbReplaceSearchUp.Checked,
                    cbReplaceRegEx.Checked,      Deletedependingsearch.Checked,
                    insertautomatic.Checked, null);
            }

            MessageBox.Show(n.ToString() + " Treffer ersetzt.", "Ersetzen", MessageBoxButtons.OK ,MessageBoxIcon.Information);
        }
        #endregion

        #region combobox1Search_KeyDown
        void combobox1Search_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
            {
                // Enter in the search field starts the full search as if btSearchall were pressed;
                // searchButton_Click does not read its EventArgs.
                searchButton_Click(sender, null);
            }
        }
        #endregion

        #region SearchReplaceDialog_FormClosed
        /// <summary>
        /// The only place options are written back; every way of closing, including Close() after a
        /// search, passes through it.
        /// </summary>
        void SearchReplaceDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Optionen speichern
            SaveSearchOptions();
        }
        #endregion
        
        #region replaceTextBox_KeyDown
        void replaceTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Return))
            {
                nextSearch(true);
            }
        }
        #endregion

        #region RegExBoxen 
        /// <summary>
        /// Polled rather than event-driven: each tick recomputes both single-step buttons, enabling
        /// them only when insertautomatic is off and the first replace scope entry is selected.
        /// Replace All stays enabled in every case.
        /// </summary>
        void timer1_Tick(object sender, EventArgs e)
        {
            // Toggle im Ersetzen Tab
            if (insertautomatic.Checked || cbReplaceForMaster.SelectedIndex > 0)
            {
                btReplace.Enabled = false;
                btNextSearch.Enabled = false;
            }
            else
            {
                btReplace.Enabled = true;
                btNextSearch.Enabled = true;
            }
        }
        
        /// <summary>
        /// Switching RegEx on remembers the user's match-case choice, then forces the box on and
        /// locks it; switching off restores that choice. Example: match case unchecked, RegEx on
        /// gives checked and disabled with false remembered; RegEx off gives unchecked and enabled
        /// again.
        /// </summary>
        void cbReplaceRegEx_CheckedChanged(object sender, EventArgs e)
        {
            // Bei RegEx wird Groß-/Kleinschreibung erzwungen
            if (cbReplaceRegEx.Checked)
            {
                matchCaseReplaceBeforeRegEx = cbMatchCaseReplace.Checked;
                cbMatchCaseReplace.Checked = true;
                cbMatchCaseReplace.Enabled = false;
            }
            else
            {
                cbMatchCaseReplace.Checked = matchCaseReplaceBeforeRegEx;
                cbMatchCaseReplace.Enabled = true;
            }
        }
        #endregion

        #region tab2_Click-> "Ersetzen"
        /// <summary>
        /// Index 1 is tabPage1, the replace page; the markers are toggled only here and in
        /// pbSearchTab_Click, so page changes made through the activeTab setter leave them as they
        /// were.
        /// </summary>
        void pbReplaceTab_Click(object sender, System.EventArgs e)
        {
            TabControl.SelectedIndex = 1;
            pbReplaceActive.Visible = true; // markiert das Bild als aktive Tab
            pbSearchActive.Visible = false;
        }
        #endregion

        #region tab1_Click-> "Suchen"
        void pbSearchTab_Click(object sender, System.EventArgs e)
        {
            TabControl.SelectedIndex = 0;
            pbReplaceActive.Visible = false;
            pbSearchActive.Visible = true;
        }
       #endregion
        #region Hover Effect on Tabs
        /// <summary>
        /// The highlight only appears on the picture tab that is not currently selected; the
        /// MouseLeave handlers reset to white in every case.
        /// </summary>
        void pbReplaceTab_MouseEnter(object sender, EventArgs e)
        {
            if (this.TabControl.SelectedIndex != 1)
            {
                pbReplaceTab.BackColor = AlternateTabBackground;
            }
        }

        void pbReplaceTab_MouseLeave(object sender, EventArgs e)
        {
            pbReplaceTab.BackColor = Color.White;
        }
        
        void pbSearchTab_MouseEnter(object sender, EventArgs e)
        {
            if (TabControl.SelectedIndex != 0)
            {
                pbSearchTab.BackColor = AlternateTabBackground;
            }
        }

        void pbSearchTab_MouseLeave(object sender, EventArgs e)
        {
            pbSearchTab.BackColor = Color.White;
        }
        #endregion
        #region Resourcenmanager
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns timer1, which was created with this container, so disposing it
                // also stops the ticks.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchReplaceDialog));
            this.pbSearchTab = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.pbReplaceTab = new System.Windows.Forms.PictureBox();
            this.pnSearchTab = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pnReplaceTab = new System.Windows.Forms.Panel();
            this.pbReplaceActive = new System.Windows.Forms.PictureBox();
            this.pbSearchActive = new System.Windows.Forms.PictureBox();
            this.TabControl = new TablessControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.gbSearchOptions = new System.Windows.Forms.GroupBox();
            this.cbSearchTxtRegEx = new System.Windows.Forms.CheckBox();
            this.combobox1SearchString = new System.Windows.Forms.ComboBox();
            this.lbSearchTxt = new System.Windows.Forms.Label();
            this.lbSearchIn = new System.Windows.Forms.Label();
            this.cobSearchPlace = new System.Windows.Forms.ComboBox();
            this.cbMatchCaseSearch = new System.Windows.Forms.CheckBox();
            this.lbMethodOfSearch = new System.Windows.Forms.Label();
            this.cbSearchUp = new System.Windows.Forms.CheckBox();
            this.btSearchClose = new System.Windows.Forms.Button();
            this.btSearchall = new System.Windows.Forms.Button();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.btAllreplace = new System.Windows.Forms.Button();
            this.btReplace = new System.Windows.Forms.Button();
            this.btReplaceClose = new System.Windows.Forms.Button();
            this.btNextSearch = new System.Windows.Forms.Button();
            this.gbReplaceOptions = new System.Windows.Forms.GroupBox();
            this.lbReplaceSearchString = new System.Windows.Forms.Label();
            this.mbreplacesearchString = new System.Windows.Forms.ComboBox();
            this.lbReplaceIn = new System.Windows.Forms.Label();
            this.cbReplaceForMaster = new System.Windows.Forms.ComboBox();
            this.insertautomatic = new System.Windows.Forms.CheckBox();
            this.Deletedependingsearch = new System.Windows.Forms.CheckBox();
            this.cbReplaceRegEx = new System.Windows.Forms.CheckBox();
            this.lbReplaceWithText = new System.Windows.Forms.Label();
            this.replaceTextBox = new System.Windows.Forms.TextBox();
            this.cbReplaceSearchUp = new System.Windows.Forms.CheckBox();
            this.lbReplaceMethodOfSearch = new System.Windows.Forms.Label();
            this.cbMatchCaseReplace = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbReplaceTab)).BeginInit();
            this.pnSearchTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.pnReplaceTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbReplaceActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchActive)).BeginInit();
            this.TabControl.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.gbSearchOptions.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.gbReplaceOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbSearchTab
            // 
            resources.ApplyResources(this.pbSearchTab, "pbSearchTab");
            this.pbSearchTab.Name = "pbSearchTab";
            this.pbSearchTab.TabStop = false;
            this.pbSearchTab.Click += new System.EventHandler(this.pbSearchTab_Click);
            this.pbSearchTab.MouseEnter += new System.EventHandler(this.pbSearchTab_MouseEnter);
            this.pbSearchTab.MouseLeave += new System.EventHandler(this.pbSearchTab_MouseLeave);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox5
            // 
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // pbReplaceTab
            // 
            resources.ApplyResources(this.pbReplaceTab, "pbReplaceTab");
            this.pbReplaceTab.Name = "pbReplaceTab";
            this.pbReplaceTab.TabStop = false;
            this.pbReplaceTab.Click += new System.EventHandler(this.pbReplaceTab_Click);
            this.pbReplaceTab.MouseEnter += new System.EventHandler(this.pbReplaceTab_MouseEnter);
            this.pbReplaceTab.MouseLeave += new System.EventHandler(this.pbReplaceTab_MouseLeave);
            // 
            // pnSearchTab
            // 
            resources.ApplyResources(this.pnSearchTab, "pnSearchTab");
            this.pnSearchTab.BackColor = System.Drawing.Color.White;
            this.pnSearchTab.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnSearchTab.Controls.Add(this.pictureBox3);
            this.pnSearchTab.Name = "pnSearchTab";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // pnReplaceTab
            // 
            this.pnReplaceTab.BackColor = System.Drawing.Color.White;
            this.pnReplaceTab.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnReplaceTab.Controls.Add(this.pbReplaceActive);
            this.pnReplaceTab.Controls.Add(this.pbSearchActive);
            this.pnReplaceTab.Controls.Add(this.pbSearchTab);
            this.pnReplaceTab.Controls.Add(this.pbReplaceTab);
            resources.ApplyResources(this.pnReplaceTab, "pnReplaceTab");
            this.pnReplaceTab.Name = "pnReplaceTab";
            // 
            // pbReplaceActive
            // 
            resources.ApplyResources(this.pbReplaceActive, "pbReplaceActive");
            this.pbReplaceActive.Name = "pbReplaceActive";
            this.pbReplaceActive.TabStop = false;
            // 
            // pbSearchActive
            // 
            resources.ApplyResources(this.pbSearchActive, "pbSearchActive");
            this.pbSearchActive.Name = "pbSearchActive";
            this.pbSearchActive.TabStop = false;
            // 
            // TabControl
            // 
            resources.ApplyResources(this.TabControl, "TabControl");
            this.TabControl.Controls.Add(this.tabPage2);
            this.TabControl.Controls.Add(this.tabPage1);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.White;
            this.tabPage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage2.Controls.Add(this.gbSearchOptions);
            this.tabPage2.Controls.Add(this.btSearchClose);
            this.tabPage2.Controls.Add(this.btSearchall);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // gbSearchOptions
            // 
            resources.ApplyResources(this.gbSearchOptions, "gbSearchOptions");
            this.gbSearchOptions.Controls.Add(this.cbSearchTxtRegEx);
            this.gbSearchOptions.Controls.Add(this.combobox1SearchString);
            this.gbSearchOptions.Controls.Add(this.lbSearchTxt);
            this.gbSearchOptions.Controls.Add(this.lbSearchIn);
            this.gbSearchOptions.Controls.Add(this.cobSearchPlace);
            this.gbSearchOptions.Controls.Add(this.cbMatchCaseSearch);
            this.gbSearchOptions.Controls.Add(this.lbMethodOfSearch);
            this.gbSearchOptions.Controls.Add(this.cbSearchUp);
            this.gbSearchOptions.Name = "gbSearchOptions";
            this.gbSearchOptions.TabStop = false;
            // 
            // cbSearchTxtRegEx
            // 
            resources.ApplyResources(this.cbSearchTxtRegEx, "cbSearchTxtRegEx");
            this.cbSearchTxtRegEx.Name = "cbSearchTxtRegEx";
            this.cbSearchTxtRegEx.UseVisualStyleBackColor = true;
            // 
            // combobox1SearchString
            // 
            resources.ApplyResources(this.combobox1SearchString, "combobox1SearchString");
            this.combobox1SearchString.FormattingEnabled = true;
            this.combobox1SearchString.Name = "combobox1SearchString";
            this.combobox1SearchString.KeyDown += new System.Windows.Forms.KeyEventHandler(this.combobox1Search_KeyDown);
            // 
            // lbSearchTxt
            // 
            resources.ApplyResources(this.lbSearchTxt, "lbSearchTxt");
            this.lbSearchTxt.Name = "lbSearchTxt";
            // 
            // lbSearchIn
            // 
            resources.ApplyResources(this.lbSearchIn, "lbSearchIn");
            this.lbSearchIn.Name = "lbSearchIn";
            // 
            // cobSearchPlace
            // 
            resources.ApplyResources(this.cobSearchPlace, "cobSearchPlace");
            this.cobSearchPlace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cobSearchPlace.FormattingEnabled = true;
            this.cobSearchPlace.Items.AddRange(new object[] {
            resources.GetString("cobSearchPlace.Items"),
            resources.GetString("cobSearchPlace.Items1"),
            resources.GetString("cobSearchPlace.Items2"),
            resources.GetString("cobSearchPlace.Items3")});
            this.cobSearchPlace.Name = "cobSearchPlace";
            // 
            // cbMatchCaseSearch
            // 
            resources.ApplyResources(this.cbMatchCaseSearch, "cbMatchCaseSearch");
            this.cbMatchCaseSearch.Name = "cbMatchCaseSearch";
            this.cbMatchCaseSearch.UseVisualStyleBackColor = true;
            // 
            // lbMethodOfSearch
            // 
            resources.ApplyResources(this.lbMethodOfSearch, "lbMethodOfSearch");
            this.lbMethodOfSearch.Name = "lbMethodOfSearch";
            // 
            // cbSearchUp
            // 
            resources.ApplyResources(this.cbSearchUp, "cbSearchUp");
            this.cbSearchUp.Name = "cbSearchUp";
            this.cbSearchUp.UseVisualStyleBackColor = true;
            // 
            // btSearchClose
            // 
            this.btSearchClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btSearchClose, "btSearchClose");
            this.btSearchClose.Name = "btSearchClose";
            this.btSearchClose.UseVisualStyleBackColor = true;
            this.btSearchClose.Click += new System.EventHandler(this.close_Click);
            // 
            // btSearchall
            // 
            resources.ApplyResources(this.btSearchall, "btSearchall");
            this.btSearchall.Name = "btSearchall";
            this.btSearchall.UseVisualStyleBackColor = true;
            this.btSearchall.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.White;
            this.tabPage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage1.Controls.Add(this.btAllreplace);
            this.tabPage1.Controls.Add(this.btReplace);
            this.tabPage1.Controls.Add(this.btReplaceClose);
            this.tabPage1.Controls.Add(this.btNextSearch);
            this.tabPage1.Controls.Add(this.gbReplaceOptions);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // btAllreplace
            // 
            resources.ApplyResources(this.btAllreplace, "btAllreplace");
            this.btAllreplace.Name = "btAllreplace";
            this.btAllreplace.UseVisualStyleBackColor = true;
            this.btAllreplace.Click += new System.EventHandler(this.replaceAll_Click);
            // 
            // btReplace
            // 
            resources.ApplyResources(this.btReplace, "btReplace");
            this.btReplace.Name = "btReplace";
            this.btReplace.UseVisualStyleBackColor = true;
            this.btReplace.Click += new System.EventHandler(this.replaceButton_Click);
            // 
            // btReplaceClose
            // 
            this.btReplaceClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btReplaceClose, "btReplaceClose");
            this.btReplaceClose.Name = "btReplaceClose";
            this.btReplaceClose.UseVisualStyleBackColor = true;
            this.btReplaceClose.Click += new System.EventHandler(this.close_Click);
            // 
            // btNextSearch
            // 
            resources.ApplyResources(this.btNextSearch, "btNextSearch");
            this.btNextSearch.Name = "btNextSearch";
            this.btNextSearch.UseVisualStyleBackColor = true;
            this.btNextSearch.Click += new System.EventHandler(this.btNextSearch_Click);
            // 
            // gbReplaceOptions
            // 
            resources.ApplyResources(this.gbReplaceOptions, "gbReplaceOptions");
            this.gbReplaceOptions.Controls.Add(this.lbReplaceSearchString);
            this.gbReplaceOptions.Controls.Add(this.mbreplacesearchString);
            this.gbReplaceOptions.Controls.Add(this.lbReplaceIn);
            this.gbReplaceOptions.Controls.Add(this.cbReplaceForMaster);
            this.gbReplaceOptions.Controls.Add(this.insertautomatic);
            this.gbReplaceOptions.Controls.Add(this.Deletedependingsearch);
            this.gbReplaceOptions.Controls.Add(this.cbReplaceRegEx);
            this.gbReplaceOptions.Controls.Add(this.lbReplaceWithText);
            this.gbReplaceOptions.Controls.Add(this.replaceTextBox);
            this.gbReplaceOptions.Controls.Add(this.cbReplaceSearchUp);
            this.gbReplaceOptions.Controls.Add(this.lbReplaceMethodOfSearch);
            this.gbReplaceOptions.Controls.Add(this.cbMatchCaseReplace);
            this.gbReplaceOptions.Name = "gbReplaceOptions";
            this.gbReplaceOptions.TabStop = false;
            // 
            // lbReplaceSearchString
            // 
            resources.ApplyResources(this.lbReplaceSearchString, "lbReplaceSearchString");
            this.lbReplaceSearchString.Name = "lbReplaceSearchString";
            // 
            // mbreplacesearchString
            // 
            resources.ApplyResources(this.mbreplacesearchString, "mbreplacesearchString");
            this.mbreplacesearchString.FormattingEnabled = true;
            this.mbreplacesearchString.Name = "mbreplacesearchString";
            // 
            // lbReplaceIn
            // 
            resources.ApplyResources(this.lbReplaceIn, "lbReplaceIn");
            this.lbReplaceIn.Name = "lbReplaceIn";
            // 
            // cbReplaceForMaster
            // 
            resources.ApplyResources(this.cbReplaceForMaster, "cbReplaceForMaster");
            this.cbReplaceForMaster.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReplaceForMaster.FormattingEnabled = true;
            this.cbReplaceForMaster.Items.AddRange(new object[] {
            resources.GetString("cbReplaceForMaster.Items"),
            resources.GetString("cbReplaceForMaster.Items1"),
            resources.GetString("cbReplaceForMaster.Items2")});
            this.cbReplaceForMaster.Name = "cbReplaceForMaster";
            // 
            // insertautomatic
            // 
            resources.ApplyResources(this.insertautomatic, "insertautomatic");
            this.insertautomatic.Name = "insertautomatic";
            this.insertautomatic.UseVisualStyleBackColor = true;
            // 
            // Deletedependingsearch
            // 
            resources.ApplyResources(this.Deletedependingsearch, "Deletedependingsearch");
            this.Deletedependingsearch.Name = "Deletedependingsearch";
            this.Deletedependingsearch.UseVisualStyleBackColor = true;
            // 
            // cbReplaceRegEx
            // 
            resources.ApplyResources(this.cbReplaceRegEx, "cbReplaceRegEx");
            this.cbReplaceRegEx.Name = "cbReplaceRegEx";
            this.cbReplaceRegEx.UseVisualStyleBackColor = true;
            this.cbReplaceRegEx.CheckedChanged += new System.EventHandler(this.cbReplaceRegEx_CheckedChanged);
            // 
            // lbReplaceWithText
            // 
            resources.ApplyResources(this.lbReplaceWithText, "lbReplaceWithText");
            this.lbReplaceWithText.Name = "lbReplaceWithText";
            // 
            // replaceTextBox
            // 
            this.replaceTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.replaceTextBox, "replaceTextBox");
            this.replaceTextBox.Name = "replaceTextBox";
            // 
            // cbReplaceSearchUp
            // 
            resources.ApplyResources(this.cbReplaceSearchUp, "cbReplaceSearchUp");
            this.cbReplaceSearchUp.Name = "cbReplaceSearchUp";
            this.cbReplaceSearchUp.UseVisualStyleBackColor = true;
            // 
            // lbReplaceMethodOfSearch
            // 
            resources.ApplyResources(this.lbReplaceMethodOfSearch, "lbReplaceMethodOfSearch");
            this.lbReplaceMethodOfSearch.Name = "lbReplaceMethodOfSearch";
            // 
            // cbMatchCaseReplace
            // 
            resources.ApplyResources(this.cbMatchCaseReplace, "cbMatchCaseReplace");
            this.cbMatchCaseReplace.Name = "cbMatchCaseReplace";
            this.cbMatchCaseReplace.UseVisualStyleBackColor = true;
            // 
            // SearchReplaceDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.pnSearchTab);
            this.Controls.Add(this.pnReplaceTab);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchReplaceDialog";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SearchReplaceDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbReplaceTab)).EndInit();
            this.pnSearchTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.pnReplaceTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbReplaceActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchActive)).EndInit();
            this.TabControl.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.gbSearchOptions.ResumeLayout(false);
            this.gbSearchOptions.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.gbReplaceOptions.ResumeLayout(false);
            this.gbReplaceOptions.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
