/*
 * A document tab for editing a project's settings: name, master file, spell checking in the master
 * file, language and compiler profile. The constructor copies the project's values into the
 * controls. It fills the language list from dictionary files and the compiler list from the main
 * window's profiles, and falls back to saved defaults when nothing matches. Control handlers write
 * changes back to the project and mark it unsaved. A timer keeps the tab title in step with the
 * name and the saved state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Project.xaml
    /// </summary>
    public sealed partial class Project : DocumentContent
    {
        MainWindow mainWindow;
        PridelixProject MyProject;
        System.Windows.Forms.Timer timer;
        
        public Project(MainWindow m, PridelixProject p)
        {
            InitializeComponent();
            mainWindow=m;
            MyProject = p;
            TabColor = MainWindow.projectTabColor;
            timer = new System.Windows.Forms.Timer() { Enabled = true, Interval = 100 };
            timer.Tick += new EventHandler(timer_Tick);
            projectNameBox.Text = MyProject.ProjectName;
            if (MyProject.MasterFile != null)
                masterFileBox.Text = MyProject.MasterFile.Filename;
            spellCheckMasterFileBox.IsChecked = MyProject.EnableSpellCheckerInMasterFile;
            int i = 0;



            // A language is listed only when both name.dic and name.aff exist in the lang folder;
            // for example, en_US.dic with en_US.aff adds "en_US".
            if (Directory.Exists(mainWindow.ApplicationPath + "lang\\"))
            {
                foreach (String fileName in Directory.GetFiles(mainWindow.ApplicationPath + "lang\\", "*.dic"))
                {

                    if (File.Exists(fileName.Substring(0, fileName.Length - 4) + ".aff"))
                    {

                        // Files whose name is shorter than four characters are skipped, so the
                        // length minus four is never negative.
                        if (Path.GetFileName(fileName).Length >= 4)
                        {
                            string lang = Path.GetFileName(fileName).Substring(0, Path.GetFileName(fileName).Length - 4);
                            int index = languageBox.Items.Add(lang);

                            if (lang == MyProject.Language)
                            {
                                languageBox.SelectedIndex = i;

                            }
                            // The counter rises only when an item is added, so it matches that
                            // item's index in the list.
                            i++;
                        }
                    }
                }

            }
            // No dictionary matched the project's language, so the stored "languagetool" setting
            // is tried next.
            if (languageBox.SelectedIndex == -1)
            {
                string s = mainWindow.settings.getValue("languagetool", null) as string;
                for (int a = 0; a < languageBox.Items.Count; a++)
                {
                    if (languageBox.Items[a].ToString() == s)
                    {
                        languageBox.SelectedIndex = a;
                        break;
                    }
                }
            }
            refreshProfileList();
            if (compilerBox.SelectedIndex == -1)
            {
                string s = mainWindow.settings.getValue("defaultProfile", null) as string;
                for (int a = 0; a < compilerBox.Items.Count; a++)
                {
                    if (compilerBox.Items[a].ToString() == s)
                    {
                        compilerBox.SelectedIndex = a;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the compiler list from the main window's profiles and selects the project's
        /// compiler when it is present.
        /// </summary>
        public void refreshProfileList()
        {
            compilerBox.Items.Clear();
            int a=0;
            foreach (CompilerProfile c in mainWindow.compilerProfiles)
            {
                int index =compilerBox.Items.Add(c.profileName);
                if (c.profileName == MyProject.Compiler)
                {
                    // The flag tells the coming SelectionChanged that this selection only loads
                    // the current value, so the project is not marked unsaved.
                    loaded = true;
                    compilerBox.SelectedIndex = a;
                }
                a++;
            }


        }
        /// <summary>
        /// For example, a project named "Thesis" with unsaved changes shows "Thesis*".
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {

            string pn = MyProject.ProjectName;
            if (!MyProject.Saved)
                pn += "*";
            Title = pn;
        }


        /// <summary>
        /// Picking a master file rebuilds the project's file tree and reloads the project in the
        /// main window before the navigator refreshes.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "LaTeX Files (*.tex;*.ltx;*.inw)|*.tex;*.ltx;*.inw";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                masterFileBox.Text = ofd.FileName;
                MyProject.MasterFile = new LatexFile(ofd.FileName);
                MyProject.UseMasterFile = true;
                MyProject.CreateFileTree();
                mainWindow.loadProject(MyProject);
                mainWindow.navigator.refreshAll();
                MyProject.Saved = false;
            }
        }



        private void projectName_TextChanged(object sender, TextChangedEventArgs e)
        {
            MyProject.ProjectName = projectNameBox.Text;
            mainWindow.explorer.refreshTitle();
            MyProject.Saved = false;

        }

        private void masterfile_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the master file box opens the file dialog at once.
            button1_Click(sender, e);
        }
        public void lang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MyProject.Language = languageBox.SelectedItem.ToString();
            MyProject.ChangeLanguage(mainWindow,false);

        }
        /// <summary>
        /// Set by refreshProfileList and cleared by the next compiler selection change.
        /// </summary>
        bool loaded=false;
        private void compiler_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the list raises a change with no selection, and that case is ignored.
            if (compilerBox.SelectedIndex == -1)
                return;
            MyProject.Compiler = compilerBox.SelectedItem.ToString();
            mainWindow.setCMode(compilerBox.SelectedIndex);
            // The first change after a load only consumes the flag; later changes mark the project
            // unsaved.
            if (loaded)
                loaded = false;
            else
                MyProject.Saved = false;
        }

        private void DocumentContent_IsActiveDocumentChanged(object sender, EventArgs e)
        {
            mainWindow.navigator.refreshAll();
        }



        private void Project_Closed_1(object sender, EventArgs e)
        {
            mainWindow.ActiveProjectTab = null;
            // Disposing the timer stops the title updates after the tab closes.
            timer.Dispose();
        }

        private void DocumentContent_Closing(object sender, CancelEventArgs e)
        {

        }

        private void spellInMaster_Checked(object sender, RoutedEventArgs e)
        {
            MyProject.EnableSpellCheckerInMasterFile = true;
            MyProject.Saved = false;

            foreach (Document d in mainWindow.MyDocuments)
            {

                if (d.fileName != null)
                {
                    // This applies only to the open document that is the master file, and only
                    // when a master file is set and in use.
                    if (MyProject.MasterFile != null && MyProject.UseMasterFile && d.fileName == MyProject.MasterFile.Filename)
                    {
                        d.Editor.SpellChecking = true;
                        d.Editor.SetRefresh();
                    }
                }
            }
        }



        /// <summary>
        /// Undoes spellInMaster_Checked: it turns spell checking off in the open master file's
        /// editor.
        /// </summary>
        private void spellInMaster_Unchecked(object sender, RoutedEventArgs e)
        {
            MyProject.EnableSpellCheckerInMasterFile = false;
            MyProject.Saved = false;
            foreach (Document d in mainWindow.MyDocuments)
            {

                if (d.fileName != null)
                {
                    if (MyProject.MasterFile != null && MyProject.UseMasterFile &&  d.fileName == MyProject.MasterFile.Filename)
                    {
                        d.Editor.SpellChecking = false;
                        d.Editor.SetRefresh();
                    }
                }
            }
        }




    }
}
