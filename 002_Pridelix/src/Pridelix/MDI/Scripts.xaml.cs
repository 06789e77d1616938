/*
 * Manages a dockable list of named Python scripts, runs them against the editor, and stores them
 * as XML locally and on a server. runPython executes a script's source in a fresh IronPython
 * engine, with a PyCommmands object exposed as "Vx", and reports errors to the log tool.
 * saveScripts serializes the list to an XML file under the application data folder and, when
 * online, also uploads a compressed copy. loadScripts fetches the server copy, asks the user
 * through Download when it differs from the local file, and otherwise falls back to the local
 * file. Every load clears and refills the same bound list, pys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Pridelix;
using AvalonDock;
using System.IO;
using System.Reflection;
using Pridelix.MDI;
using System.ComponentModel;
using ICSharpCode.AvalonEdit;
using System.Windows.Threading;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting;
using System.Xml;
using System.Media;
using System.Net;
using System.Threading;
using NHunspell;
using System.Net.Security;
using Core;





namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Scripts.xaml
    /// </summary>
	public sealed partial class Scripts : DockableContent
	{
		MainWindow mainWindow;
		/// <summary>
		/// The list bound to scriptTree; every load clears and refills this same instance.
		/// </summary>
		List<PyScript> pys;
        /// <summary>
        /// Re-entrancy guard: while refreshItems redraws the tree, selection changes must not
        /// reload a script into the editor.
        /// </summary>
        bool refreshingItems = false;
        public bool busy = false;
        /// <summary>
        /// Path that saveScripts writes to, under the roaming application data folder. loadScripts
        /// reads from mainWindow.ApplicationDataPath instead.
        /// </summary>
        private string pythonFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\scripts.vxs";
        /// <summary>
        /// The server's reply, kept by loadScripts so Download can parse or store it after asking
        /// the user.
        /// </summary>
        XmlTextReader serverContent = null;
        String content = null;
        String lastUploadedContent = "";
		
		public Scripts(MainWindow main)
		{
			mainWindow = main;
			this.InitializeComponent();
			pys = new List<PyScript>();
			loadScripts(pys);
            treeContextMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(mainWindow.contextMenu_IsVisibleChanged);
		}

        private void loadScripts(List<PyScript> p)
        {
            scriptTree.ItemsSource = p;
        }

        public List<PyScript> getScripts()
        {
            return pys;
        }
		
		/// <summary>
		/// Appends a blank script, refreshes the view so a container exists for it, selects it, and
		/// opens it for editing.
		/// </summary>
		private void addScriptButton_Click(object sender, RoutedEventArgs e)
		{
            pys.Add(new PyScript()
            {
                Name = "New Script",
                Shortcut = "",
                Source = ""
            });
			CollectionViewSource.GetDefaultView(scriptTree.ItemsSource).Refresh();
            setSelectedItem(ref scriptTree, pys[pys.Count-1]);

            mainWindow.pythonDocument.loadScript(pys[pys.Count-1]);
		}
		private void tree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Scripts act on the active editor, so a double-click with no editor open does
			// nothing.
			if (mainWindow.ActiveEditor == null || scriptTree.SelectedItem == null) return;
			
			PyScript pys = (PyScript)scriptTree.SelectedItem;
			runPython(pys);
		}

        public void runPython(PyScript p)
        {
            // A new engine and scope are created for every run, so variables from one run do not
            // carry over to the next.
            ScriptEngine engine = Python.CreateEngine();
            SourceCodeKind sctype = SourceCodeKind.Statements;
            ScriptSource source = engine.CreateScriptSourceFromString(p.Source, sctype);
            ScriptScope scope = engine.CreateScope();
            PyCommmands pc = new PyCommmands(mainWindow, p.Name);
            scope.SetVariable("Vx", pc);
            
            string error = "";
            try
            {
                dynamic result = source.Execute(scope);
            }
            catch (CustomInsert.CancelException ce)
            { // Command aborted
                error = "";
            }
            catch (SyntaxErrorException se)
            {
                error = "Syntax Error in line " + se.Message;
            }
            catch (System.Exception ex)
            {
                error = "Error occurred:\n" + ex.Message;
            }

            // An error recorded by the Vx command object takes precedence over any exception
            // message.
            if (pc.error != "") error = pc.error;

            if (error != "")
            {
                mainWindow.logTool.Activate();
                mainWindow.logTool.SetLog(error);
            }
            
            // The script may have changed the document, so the navigator is refreshed with its
            // state saved.
            mainWindow.navigator.refreshDoc(true);
            // activateEditor runs on a new thread instead of inside this handler.
            Thread t = new Thread(new ThreadStart(mainWindow.activateEditor));
            t.Start();
        }

        private void edit_Click(object sender, RoutedEventArgs e)
        {
            if (scriptTree.SelectedItem == null) return;
            mainWindow.pythonDocument.loadScript(scriptTree.SelectedItem as PyScript);
        }

        /// <summary>
        /// Redrawing the view can drop the selection, so the selected script is captured first and
        /// selected again afterwards.
        /// </summary>
        public void refreshItems()
        {
            if (refreshingItems == true) return;
            refreshingItems = true;
            PyScript selected = scriptTree.SelectedItem as PyScript;
            CollectionViewSource.GetDefaultView(scriptTree.ItemsSource).Refresh();
            setSelectedItem(ref scriptTree, selected);
            refreshingItems = false;
        }

        /// <summary>
        /// Selects an item by invoking TreeViewItem's non-public Select(bool) through reflection.
        /// It works only when a container has been generated for the item; otherwise the invoke
        /// fails, and that failure is swallowed.
        /// </summary>
        public static void setSelectedItem(ref TreeView control, object item)
        {
            try
            {
                DependencyObject container = control.ItemContainerGenerator.ContainerFromItem(item);
                object result = typeof(TreeViewItem).GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(container, new object[] { true });
            }
            catch
            {
            }
        }

        private void tree_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (refreshingItems == true ) return;
            if (mainWindow.pythonDocument.IsActiveDocument == true)
            {
                mainWindow.pythonDocument.loadScript((PyScript)scriptTree.SelectedItem);
            }
        }

        private void previewRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Context menu entries are enabled only while a script is selected; MenuItem and
            // Separator both derive from Control, which makes the cast valid.
            foreach (var i in treeContextMenu.Items)
            {
                if (!(i is MenuItem) && !(i is Separator)) continue;
                ((Control)i).IsEnabled = scriptTree.SelectedItem != null;
            }

            // While the script editor is active, the right click is left unhandled and the row is
            // not focused.
            if (mainWindow.pythonDocument.IsActiveDocument == true) return;
            
            var treeViewItem = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
		    if (treeViewItem != null)
		    {
		        treeViewItem.Focus();
		        e.Handled = true;
		    }
        }

		
		static DependencyObject FindVisualParent<T>(DependencyObject obj)
		{
			while (obj != null && obj.GetType() != typeof(T))
				obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);

			return obj;
		}
        private void removeScriptButton_Click(object sender, RoutedEventArgs e)
        {            
            if (scriptTree.SelectedItem == null) return;
            PyScript script = (PyScript)scriptTree.SelectedItem;
            if (System.Windows.Forms.MessageBox.Show("Sind Sie sicher, dass Sie den Scriptausschnitt \"" + script.Name + "\" löschen wollen?", "Datei löschen", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
            {
                pys.Remove(script);

                CollectionViewSource.GetDefaultView(scriptTree.ItemsSource).Refresh();

                // The script editor is hidden whenever it is active, whichever script it shows.
                if (mainWindow.pythonDocument.IsActiveDocument == true)
                {
                    mainWindow.pythonDocument.Hide();
                }
            }
        }

        public PyScript selectedScript()
        {
            return (PyScript)scriptTree.SelectedItem;
        }

        public void saveScripts()
        {
            // FileMode.Create opens and truncates the local file before the upload is attempted.
            FileStream fs = new FileStream(pythonFile, FileMode.Create);
            XmlWriterSettings settings = new XmlWriterSettings();

            try
            {
                // The whole upload block is best effort: a missing email throws into the empty
                // catch, and any network failure is ignored, so the local save below still
                // happens.
                if (mainWindow.isConnectedToInternet(1))
                {
                    Activation act = new Activation(mainWindow.mac);
                    string email = act.GetEmail();
                    if (email == null)
                        throw new Exception("No email entered!");
                    MemoryStream mem = new MemoryStream();
                    XmlWriter w0 = XmlWriter.Create(mem, settings);
                    saveScripts(w0);
                    lastUploadedContent = Encoding.UTF8.GetString(mem.ToArray());
                    // Sends the hash of the email as an identifier, the type "scripts", and the
                    // compressed XML as escaped form values.
                    string lastDownloadedContent = FirstMarker.GetDocument("https://notebook.galronia.com/app/synchivereader.php", "email=" + Uri.EscapeDataString(About.getMd5Hash(email)) + "&type=scripts&content=" + Uri.EscapeDataString(TextUtil.Compress(lastUploadedContent)));
                }
            }
            catch
            {
                
            }

            using (fs)
            using (XmlWriter writer = XmlWriter.Create(fs, settings))
                saveScripts(writer);
        }

        /// <summary>
        /// Writes one entry element per script, with name and shortcut attributes and the source as
        /// text content, inside a single vxs root. loadScripts(XmlReader) reads back this same
        /// shape.
        /// </summary>
        public void saveScripts(XmlWriter w)
        {
            w.WriteStartDocument();
            w.WriteComment("Python Scripts for VX Editor");
            w.WriteStartElement("vxs");
            foreach (PyScript p in pys)
            {
                w.WriteStartElement("entry");
                w.WriteAttributeString("name", p.Name);
                w.WriteAttributeString("shortcut", p.Shortcut);
                w.WriteString(p.Source);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
        }

        public void loadScripts()
        {
            string localFile = mainWindow.ApplicationDataPath + "\\scripts.vxs";            
            if (!File.Exists(localFile))
            {
                // An empty local file is created so the readers below have something to open.
                // Parsing it fails, which leaves the list empty.
                File.WriteAllText(localFile, "");
            }
            StreamReader sr = new StreamReader(localFile);
            string localContent = sr.ReadToEnd();
            sr.Close();

            if (mainWindow.isConnectedToInternet(1))
            {
                Activation act = new Activation(mainWindow.mac);
                string email = act.GetEmail();
                string uri = "https://notebook.galronia.com/app/scriptsreader.php?email=" + About.getMd5Hash(email);
                WebRequest wr = WebRequest.Create(uri);
                string result = FirstMarker.GetDocument(uri, 2000, 0);

                // When the server returns nothing, the local file is used.
                if (result == null)
                {
                    loadScripts(XmlReader.Create(localFile));
                    return;
                }

                XmlTextReader xtr = new XmlTextReader(new StringReader(result));
                try
                {
                    // Advances the server reader past its first node; a parse error here is
                    // ignored and resurfaces when the reader is used.
                    xtr.Read();
                }
                catch { }

                // Tabs are removed before comparing, so files that differ only in indentation
                // count as equal. For example, "<vxs>\t<entry/>" and "<vxs><entry/>" match, and no
                // prompt appears.
                if (localContent.Replace("\t", "") != result.Replace("\t", ""))
                {
                    if (result != "")
                    {
                        serverContent = xtr;
                        content = result;
                        // Invoke runs Download on the UI thread and waits for it, so the dialog
                        // appears even when this method runs on another thread.
                        Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(Download), null);
                        return;
                    }
                }

                // With equal content, or an empty server reply, the server copy is parsed; on
                // success it overwrites the local file. On failure, the code falls through to the
                // local file.
                if (loadScripts(xtr))
                {
                    StreamWriter sw = new StreamWriter(localFile);
                    sw.Write(result);
                    sw.Close();
                    return;
                }
            }

            loadScripts(XmlReader.Create(localFile));
        }

        /// <summary>
        /// Asks whether the server copy should replace the local scripts. Declining, or a server
        /// copy that fails to parse, reloads the local file. Otherwise the server text is saved
        /// locally.
        /// </summary>
        void Download()
        {
            string localFile = mainWindow.ApplicationDataPath + "\\scripts.vxs";
            if (System.Windows.Forms.MessageBox.Show("Content missmatch. Do you want to replace the lokal scripts with the ones with the server.", "Synchronisation", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.No)
            { loadScripts(XmlReader.Create(localFile)); return; }
            if (!loadScripts(serverContent))
            { loadScripts(XmlReader.Create(localFile)); return; }
            StreamWriter sw = new StreamWriter(localFile);
            sw.Write(content);
            sw.Close();
        }

        /// <summary>
        /// Clears the list, then adds every entry element found. It returns false on any exception,
        /// keeping the entries read before the error. The reader is always closed, and the tree is
        /// rebound and refreshed either way.
        /// </summary>
        private bool loadScripts(XmlReader r)
        {
            pys.Clear();

            bool result;
            try
            {
                while (r.Read())
                {
                    if (r.IsStartElement())
                    {
                        switch (r.Name)
                        {
                            case "entry":
                                // ReadString takes the element's text content, which is the script
                                // source written by saveScripts.
                                pys.Add(new PyScript() { Name = r.GetAttribute("name"), Shortcut = r.GetAttribute("shortcut"), Source = r.ReadString() });
                                break;
                        }
                    }
                }
                result = true;
            }
            catch
            { 
                result = false;
            }
            r.Close();

            loadScripts(pys);

            CollectionViewSource.GetDefaultView(scriptTree.ItemsSource).Refresh();
            return result;
        }

        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            if (scriptTree.SelectedItem == null) return;
            runPython((PyScript)scriptTree.SelectedItem);
        }
	}

	
	
	/// <summary>
	/// A named script: its Python source and the letter of its Ctrl shortcut.
	/// </summary>
	public sealed class PyScript
	{
        #region Member Variables
        private string _name;
        private string _source;
		private string _shortcut;
        #endregion

        public PyScript(){}

		#region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value;  }
        }
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }
		public string Shortcut
		{
			get {return _shortcut;}
			set {_shortcut = value;}
		}
		/// <summary>
		/// An empty shortcut shows "None"; "S" shows "Ctrl+S". A null shortcut is not equal to "",
		/// so it shows "Ctrl+".
		/// </summary>
		public string ShortcutText
		{
			get
			{
			return Shortcut == "" ? "None" : "Ctrl+" + Shortcut;
			}
		}	
		#endregion
	}
	
	
	
}
