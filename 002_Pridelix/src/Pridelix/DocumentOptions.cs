/*
 * Lets the user edit a document's settings and hands the result to MainWindow.UpdateDoc. The
 * constructor stores a folder path, the document text in content and a flag, then selects a tab.
 * The Load handler fills the entry, add-in and package lists from files under that folder and from
 * content. Unless the form is in new-document mode, it also reads options, header fields and the
 * body back from content and from the active editor's text. InsertionClick joins the controls into
 * three strings for UpdateDoc: the body plus header lines, a block of entries, and an option line.
 * A 1 ms timer keeps control enablement in step, and the filter box rebuilds the add-in list on a
 * worker thread that marshals the work back with Invoke.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Core;
namespace Pridelix
{
    public sealed class DocumentOptions : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// Source of ActiveEditor, which Load and GetValue read, and target of UpdateDoc. GetValue
		/// dereferences ActiveEditor without a null check, so it must be set whenever GetValue
		/// runs.
		/// </summary>
		public MainWindow mainForm;
		/// <summary>
		/// The constructor overwrites this from its newDoc argument, which defaults to false. When
		/// true, Load takes no entries from content, skips reading options back, and relabels
		/// button1.
		/// </summary>
		private bool newDocMode = true;
		/// <summary>
		/// Resource strings are appended to this folder by plain concatenation, with no
		/// Path.Combine, so any separator has to come from fpath or from those strings.
		/// </summary>
		string fpath = "";
		/// <summary>
		/// Text that Load scans for entries and options, and that pkgChanged checks so it can hide
		/// add-ins already present.
		/// </summary>
		string content;
		/// <summary>
		/// When true, Load puts one fixed extra entry at the top of listBoxInsert, ahead of the
		/// parsed entries.
		/// </summary>
		bool chkRvk;
		private const int MaxOptionDistance = 200;
		/// <summary>
		/// Set by GetValue: true when the first key form matched, false when the second did. The
		/// last successful call wins, and InsertionClick uses it to choose between two sets of
		/// header prefixes.
		/// </summary>
		private bool boldface = true;
		/// <summary>
		/// Last index toggled by the click handler, so a repeated click on the same item does not
		/// flip it back. Starting at -1 also makes a click with nothing selected return early.
		/// </summary>
		private int selectedIndex = -1;
		/// <summary>
		/// Only the most recent filter thread is tracked; TextBoxPackFilterTextChanged aborts it
		/// before starting the next one.
		/// </summary>
		private Thread thread4ListBoxAddIns;
		/// <summary>
		/// Tab index 0 to 2 whose picture keeps its highlight; the hover handlers leave that one
		/// alone.
		/// </summary>
		private int selectedTab;
		private System.Drawing.Color hoverColor = System.Drawing.Color.FromArgb(215, 235, 250);
		/// <summary>
		/// Reaches the editor through the TextControl hosted in elementHost1. InitializeComponent
		/// sets Child to null, so this property works only after the constructor assigns a new
		/// TextControl.
		/// </summary>
		private PridelixTextEditor txtBody{get{return ((TextControl)elementHost1.Child).Editor;}}
		/// <summary>
		/// The order matters: InitializeComponent creates the controls, and Child must be assigned
		/// before txtBody is touched when the default body is set.
		/// </summary>
		public DocumentOptions(MainWindow m,string miktexFolder,string content,bool checkGraphicx,int si,bool newDoc = false)
		{
		Application.EnableVisualStyles();
		mainForm = m;
		InitializeComponent();
		fpath = miktexFolder;
		this.content = content;
		chkRvk = checkGraphicx;
		pridelixTabControl1.SelectedIndex = si;
		elementHost1.Child = new TextControl();
		selectedTab= si;
		SetTabForms(si);
		newDocMode = newDoc;
		if(newDocMode)
		txtBody.Text=StringResources.fc(132691);
		//setzt den Fokus auf den Button "OK"
		button1.Select();
		button1.Focus();
		}
		
		/// <summary>
		/// The combo boxes get their defaults first, so the option scan further down can override
		/// them with values found in content.
		/// </summary>
		void DocumentOptions_Load(object sender, System.EventArgs e)
		{
			comboBox8.SelectedIndex=2;
			comboBox9.SelectedIndex=0;
			comboBox11.SelectedIndex=3;
			comboBoxFontSize.SelectedIndex=4;
			pictureBoxRefresh.Enabled=true;
			// fpos is one past the key's index, so a missing key (IndexOf -1) gives 0, which is
			// what ends the loop below. A key at index 10 gives fpos 11.
			string keyIns = StringResources.fc(12546);
			int fpos = content.IndexOf(keyIns)+1;
			if(Directory.Exists(fpath)){
				// Directory.GetFiles throws if this subfolder is missing, even when fpath itself
				// exists.
				string[] fileArray= Directory.GetFiles(fpath+StringResources.fc(10564), StringResources.fc(10591));
				int pos=0;
				// The fixed entry takes position 0, and pos moves on so parsed entries follow it
				// in document order.
				if(chkRvk){
					listBoxInsert.Items.Insert(pos++, StringResources.fc(12991));
				}
				int numRevtex = 0;
				while(fpos != 0){
					int ePos = 0;
					// In new-document mode ePos is -1, so no entry is taken, but the loop still
					// steps through every occurrence of the key.
					if(newDocMode)
						ePos = -1;
					else
						ePos = content.IndexOf(StringResources.fc(977),fpos);
					if(ePos != -1){
						// fpos+keyIns.Length-1 is the first character after the key, and the
						// length runs up to ePos. Key length 5 at index 10: fpos 11, start 15;
						// with ePos 22 the length is 22-11-5+1 = 7, covering 15..21.
						string cf = content.Substring(fpos+keyIns.Length-1,ePos-fpos-keyIns.Length+1);
						// The fc(974) separator becomes fc(971), which InsertionClick splits on to
						// turn the entry back into its fc(974) form.
						cf = cf.Replace(StringResources.fc(974),StringResources.fc(971));
						if(cf.Length>0&&cf[0] == ' ')
							cf = cf.Substring(1);
						// Entries matching either pattern are counted instead of listed. Only a
						// count of exactly 2 checks checkBoxRvk; InsertionClick regenerates its
						// own two parts when that box is checked.
						if(cf.IndexOf(StringResources.fc(132591))!=-1)
						numRevtex++;
						else if(cf.IndexOf(StringResources.fc(132602))!=-1&&cf.IndexOf(StringResources.fc(132619))!=-1)
							numRevtex++;
						else{listBoxInsert.Items.Insert(pos,cf);pos++;}
					}
					// The search starts one past the previous occurrence, so that occurrence is
					// not found again. When none is left, IndexOf returns -1 and fpos becomes 0.
					fpos=content.IndexOf(keyIns,fpos)+1;
				}
				if(numRevtex==2)
					checkBoxRvk.Checked=true;
				
				pos=0;
				foreach(string fad in fileArray){
					FileInfo fi=new FileInfo(fad);
					// The name is the file name up to its first dot. A file name with no dot makes
					// Substring throw ArgumentOutOfRangeException.
					string pack=fi.Name.Substring(0,fi.Name.IndexOf('.'));
					// An add-in is left out if content already contains its name wrapped in
					// fc(974) and fc(977).
					if(content.IndexOf(StringResources.fc(974)+pack+StringResources.fc(977))==-1){
						listBoxAddIns.Items.Insert(pos,pack);
						pos++;
					}
				}
				string[] pkgContents=Directory.GetFiles(fpath+StringResources.fc(132628), StringResources.fc(132665));
				int index4shortTitlepage = 0;
				pos=0;
				foreach(string fad in pkgContents){
					FileInfo fi=new FileInfo(fad);
					string pack=fi.Name.Substring(0,fi.Name.IndexOf('.'));
					// If no file has that name, index4shortTitlepage stays 0 and the first package
					// becomes the default.
					if(pack==StringResources.fc(132676)){index4shortTitlepage=pos;}
					comboBoxPackage.Items.Insert(pos++,pack);
				}
				if(comboBoxPackage.SelectedIndex == -1)
					comboBoxPackage.SelectedIndex = index4shortTitlepage;
			}else pictureBoxRefresh.Enabled = false;
			if(!newDocMode){
				// An option counts as set only if its first occurrence lies within MaxOptionDistance
				// characters of the marker's first occurrence, so the same word elsewhere in the
				// document is ignored. With the marker at 15, a match at 40 is taken and one at
				// 900 is not. Without the marker, IndexOf gives -1 and the distance is measured
				// from the start.
				for(int d=0;d<checkedListBoxClassOption.Items.Count;d++){
					if(content.IndexOf(checkedListBoxClassOption.Items[d].ToString())!=-1){
						if(Math.Abs(content.IndexOf(StringResources.fc(13052))-content.IndexOf(checkedListBoxClassOption.Items[d].ToString()))<MaxOptionDistance){
							checkedListBoxClassOption.SetItemChecked(d,true);
						}
					}
				}
				// For the combo boxes, each later matching item overwrites the selection, so the
				// last match in item order wins. The checked list above can check several items.
				for(int d=0;d<comboBox11.Items.Count;d++){
					if(content.IndexOf(comboBox11.Items[d].ToString())!=-1){
						if(Math.Abs(content.IndexOf(StringResources.fc(13052))-content.IndexOf(comboBox11.Items[d].ToString()))<MaxOptionDistance){
							comboBox11.SelectedIndex=d;
						}
					}
				}
				for(int d=0;d<comboBox9.Items.Count;d++){
					if(content.IndexOf(comboBox9.Items[d].ToString())!=-1){
						if(Math.Abs(content.IndexOf(StringResources.fc(13052))-content.IndexOf(comboBox9.Items[d].ToString()))<MaxOptionDistance){
							comboBox9.SelectedIndex=d;
						}
					}
				}
				for(int d=0;d<comboBoxPackage.Items.Count;d++){
					if(content.IndexOf(comboBoxPackage.Items[d].ToString())!=-1){
						if(Math.Abs(content.IndexOf(StringResources.fc(13052))-content.IndexOf(comboBoxPackage.Items[d].ToString()))<MaxOptionDistance){
							comboBoxPackage.SelectedIndex=d;
						}
					}
				}
				for(int d=0;d<comboBox8.Items.Count;d++){
					if(content.IndexOf(comboBox8.Items[d].ToString())!=-1){
						if(Math.Abs(content.IndexOf(StringResources.fc(13052))-content.IndexOf(comboBox8.Items[d].ToString()))<MaxOptionDistance){
							comboBox8.SelectedIndex=d;
						}
					}
				}
				keyIns = StringResources.fc(12546);
				// The body is taken from the active editor: it starts 3 past the first fc(977)
				// that follows the last key and ends 2 before fc(12598). Last key at 100, fc(977)
				// at 130 and fc(12598) at 500 give Substring(133, 365).
				if(mainForm.ActiveEditor!=null){
					int pos=0;
					int i=0;
					//go to the last ocurrence
					do{
						try{
							// i starts at 0 and each search begins at i+1, so the first search
							// starts at index 1.
							i=mainForm.ActiveEditor.Text.IndexOf(keyIns,i+1);
						}catch{
							//read error, turn to default.
							i=-1;break;
						}
						if(i!=-1)
							pos=mainForm.ActiveEditor.Text.IndexOf(StringResources.fc(977),i)+3;
					}while(i!=-1);
					// pos stays 0 only when no key was found, because a found key sets pos to the
					// IndexOf result plus 3, which is at least 2.
					if(pos==0)
						pos=mainForm.ActiveEditor.Text.IndexOf(StringResources.fc(977))+3;
					fpos=mainForm.ActiveEditor.Text.IndexOf(StringResources.fc(12598));
					if(fpos!=-1)
						try{
							// A negative length or an out-of-range start makes Substring throw,
							// and the catch falls back to the default body.
							txtBody.Text=mainForm.ActiveEditor.Text.Substring(pos,fpos-pos-2);
						}catch{
							txtBody.Text=StringResources.fc(132691);
						}
						else
							txtBody.Text=StringResources.fc(132691);
				}
				// fontSizeItem ends up holding the matched font size item. It is stripped from every
				// field below because OK appends it after each field.
				string fontSizeItem=StringResources.fc(132732);
				// The five keys are tried in turn until one gives a non-empty value. That value
				// serves only to find which font size item is present.
				string font_size=GetValue(StringResources.fc(132755));
				if(font_size=="")
					font_size=GetValue(StringResources.fc(132782));
				if(font_size=="")
					font_size=GetValue(StringResources.fc(132811));
				if(font_size=="")
					font_size=GetValue(StringResources.fc(132830));
				if(font_size=="")
					font_size=GetValue(StringResources.fc(132849));
				// Matching is by substring. If several items occur, the last one in the combo
				// box's order is kept.
				foreach(string sy in comboBoxFontSize.Items){
					if(font_size.IndexOf(sy)!=-1){
						fontSizeItem=sy;
						comboBoxFontSize.SelectedItem=sy;
					}
				}
				// Each field is read through GetValue again. That also strips its line from
				// txtBody and updates boldface, so the last field found here decides boldface.
				textBoxTitle.Text=GetValue(StringResources.fc(132755)).Replace(fontSizeItem,"").Replace(StringResources.fc(971),"");
				textBoxSubtitle.Text=GetValue(StringResources.fc(132782)).Replace(fontSizeItem,"").Replace(StringResources.fc(971),"");
				textBoxAuthor.Text=GetValue(StringResources.fc(132811)).Replace(fontSizeItem,"").Replace(StringResources.fc(971),"");
				textBoxAddress.Text=GetValue(StringResources.fc(132830)).Replace(fontSizeItem,"").Replace(StringResources.fc(971),"");
				textBoxDate.Text=GetValue(StringResources.fc(132849)).Replace(fontSizeItem,"").Replace(StringResources.fc(971),"");
				// The header box reflects whether any header field came back non-empty.
				if(textBoxTitle.Text==""&&textBoxSubtitle.Text==""&&textBoxAuthor.Text==""&&
				   textBoxAddress.Text==""&&textBoxDate.Text==""){
					checkBoxShowHeader.Checked=false;
				}else{
					checkBoxShowHeader.Checked=true;
				}
			}else{
				button1.Text = StringResources.fc(10464);
			}
		}
		/*this func reads the parameters(string key) of the doc*/
		string GetValue(string key){
			string val=StringResources.fc(132870);
			string keyPre1=StringResources.fc(132877)+key+StringResources.fc(132902);
			int i=mainForm.ActiveEditor.Text.IndexOf(keyPre1);
			if(i!=-1){
				// If no fc(977) follows the first-form prefix, val keeps the sentinel and the
				// second form is tried.
				int j=mainForm.ActiveEditor.Text.IndexOf(StringResources.fc(977),i+keyPre1.Length);
				if(j!=-1){
					val=mainForm.ActiveEditor.Text.Substring(i+keyPre1.Length,j-i-keyPre1.Length);
					boldface=true;
				}
			}
			if(val==StringResources.fc(132870)){
				keyPre1=StringResources.fc(132907)+key+StringResources.fc(974);
				i=mainForm.ActiveEditor.Text.IndexOf(keyPre1);
				if(i!=-1){
					int j=mainForm.ActiveEditor.Text.IndexOf(StringResources.fc(977),i+keyPre1.Length);
					if(j!=-1){
						val=mainForm.ActiveEditor.Text.Substring(i+keyPre1.Length,j-i-keyPre1.Length);
						boldface=false;
					}
				}
			}
			if(val==StringResources.fc(132870))
				val="";
			// keyPre1 now holds whichever form was tried last. When neither matched, this removes
			// fc(1011) plus the second-form prefix plus fc(977), if that text exists.
			txtBody.Text=txtBody.Text.Replace(StringResources.fc(1011)+keyPre1+val+StringResources.fc(977),"");
			return val;
		}
		
		/// <summary>
		/// Closes without calling UpdateDoc, so nothing in the document changes.
		/// </summary>
		void Button2Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		void InsertionClick(object sender, System.EventArgs e)
		{
			string ins;
			// The package part is omitted when comboBoxPackage is empty, which happens when the
			// folder was missing at load. Each checked option is then appended after its own
			// fc(13103).
			if(comboBoxPackage.Items.Count>0){
				ins=StringResources.fc(132930)+comboBox11.SelectedItem+
					StringResources.fc(13103)+comboBox9.SelectedItem+StringResources.fc(13103)+comboBoxPackage.SelectedItem;
			}else{
				ins=StringResources.fc(132930)+comboBox11.SelectedItem+
					StringResources.fc(13103)+comboBox9.SelectedItem;
			}
			for(int i=0;i<checkedListBoxClassOption.Items.Count;i++){
				if(checkedListBoxClassOption.GetItemChecked(i)){
					ins+=StringResources.fc(13103)+checkedListBoxClassOption.Items[i];
				}
			}
			ins+=StringResources.fc(12877)+comboBox8.SelectedItem+StringResources.fc(12882);
			// The header starts with the two fixed parts when checkBoxRvk is checked, followed by
			// one line per listBoxInsert entry.
			string pre = StringResources.fc(12546);
			string header="";
			if(checkBoxRvk.Checked){
				header+=StringResources.fc(132961)+comboBoxPackage.SelectedItem+StringResources.fc(132986);
				header+=StringResources.fc(133007);
			}
			for(int i=0;i<listBoxInsert.Items.Count;i++){
				String sec="";
				int s=0;
				// An entry is split at its first fc(971). For "ab"+fc(971)+"cd", s is 2, sec is
				// "ab", then s becomes 3 and the rest is "cd". An entry without fc(971) gives an
				// empty sec and is used whole.
				if(listBoxInsert.Items[i].ToString().IndexOf(StringResources.fc(971))!=-1){
					s=listBoxInsert.Items[i].ToString().IndexOf(StringResources.fc(971));
					sec=listBoxInsert.Items[i].ToString().Substring(0,s);
					s++;
				}
				header+=pre+sec+StringResources.fc(974)+listBoxInsert.Items[i].ToString().Substring(s)+StringResources.fc(12882);
			}
			// document header information
			string additHeader="";
			// Only non-empty fields are written, each followed by the chosen font size item before
			// fc(977). Load strips that item again when reading the fields back.
			if(checkBoxShowHeader.Checked){
				if(boldface){
					if(textBoxTitle.Text!=""){
						additHeader+=StringResources.fc(133066)+textBoxTitle.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxSubtitle.Text!=""){
						additHeader+=StringResources.fc(133123)+textBoxSubtitle.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxAuthor.Text!=""){
						additHeader+=StringResources.fc(133182)+textBoxAuthor.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxAddress.Text!=""){
						additHeader+=StringResources.fc(133231)+textBoxAddress.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxDate.Text!=""){
						additHeader+=StringResources.fc(133280)+textBoxDate.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
				}else{
					if(textBoxTitle.Text!=""){
						additHeader+=StringResources.fc(133331)+textBoxTitle.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxSubtitle.Text!=""){
						additHeader+=StringResources.fc(133384)+textBoxSubtitle.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxAuthor.Text!=""){
						additHeader+=StringResources.fc(133439)+textBoxAuthor.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxAddress.Text!=""){
						additHeader+=StringResources.fc(133484)+textBoxAddress.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
					if(textBoxDate.Text!=""){
						additHeader+=StringResources.fc(133529)+textBoxDate.Text+comboBoxFontSize.SelectedItem+StringResources.fc(977);}
				}
			}
			// The body comes first with the header fields appended, and the form closes once
			// UpdateDoc returns.
			mainForm.UpdateDoc(txtBody.Text+additHeader,header,ins);
			Close();
		}
		void InsertionKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The two checks are independent: Escape closes the form, and Return runs the same
			// path as clicking OK.
			if(e.KeyData==Keys.Escape)
				Close();
			if(e.KeyData==Keys.Return)
				InsertionClick(sender, e);
		}
		
		void CheckedListBoxClassOptionClick(object sender, EventArgs e)
		{
			if(selectedIndex == checkedListBoxClassOption.SelectedIndex)return;
			// Toggles the clicked item by hand. The guard above skips a second click on the same
			// index until another item has been clicked.
			checkedListBoxClassOption.SetItemChecked(checkedListBoxClassOption.SelectedIndex,!checkedListBoxClassOption.GetItemChecked(checkedListBoxClassOption.SelectedIndex));
			selectedIndex = checkedListBoxClassOption.SelectedIndex;
		}
		
		void ListBoxInsertSelect(object sender, System.EventArgs e)
		{
			if(listBoxInsert.SelectedIndex >= 0 ){
				// The focus check limits parsing to selections the user makes; changes made from
				// code are skipped.
				if(listBoxInsert.Focused){
					try{
						int secPos = listBoxInsert.Items[listBoxInsert.SelectedIndex].ToString().IndexOf(StringResources.fc(1002));
						int nameStart = listBoxInsert.Items[listBoxInsert.SelectedIndex].ToString().IndexOf(StringResources.fc(1005));
						// The name starts 2 past fc(1005), and the level lies between fc(1002) and
						// fc(1005). When either marker is missing, Substring throws and the catch
						// shows the whole entry as the name with an empty level.
						textBoxName.Text = listBoxInsert.Items[listBoxInsert.SelectedIndex].ToString().Substring(nameStart+2);
						textBoxLevel.Text = listBoxInsert.Items[listBoxInsert.SelectedIndex].ToString().Substring(secPos+1,nameStart-secPos-1);
					}catch{
						textBoxName.Text = listBoxInsert.Items[listBoxInsert.SelectedIndex].ToString();
						textBoxLevel.Text = "";
					}
				}
			}
		}
		
		void Timer1Tick(object sender, System.EventArgs e)
		{
			// Runs every tick (1 ms) and polls selection and checkbox state instead of reacting to
			// events. With no entry selected, it clears and disables the name and level boxes.
			if(listBoxInsert.SelectedIndex == -1){
				buttonDelete.Enabled = false;
				textBoxName.Text=textBoxLevel.Text="";
				textBoxName.Enabled=textBoxLevel.Enabled=false;
			}else{
				buttonDelete.Enabled = true;
				textBoxName.Enabled=textBoxLevel.Enabled=true;
			}
			if(listBoxAddIns.SelectedIndex == -1) btnAdd.Enabled = false;
			else btnAdd.Enabled=true;
			if(checkBoxShowHeader.Checked){
				comboBoxFontSize.Enabled=textBoxSubtitle.Enabled=textBoxTitle.Enabled=textBoxDate.Enabled=textBoxAddress.Enabled=textBoxAuthor.Enabled=true;
			}else{
				textBoxDate.Enabled=textBoxAddress.Enabled=textBoxAuthor.Enabled=textBoxSubtitle.Enabled=textBoxTitle.Enabled=false;
				comboBoxFontSize.Enabled=false;
			}
		}
		
		void ButtonDeleteClick(object sender, System.EventArgs e)
		{
			if(listBoxInsert.SelectedIndex >=0){
				// Items.Remove takes the value, so when strings are duplicated the first equal
				// entry is the one removed.
				listBoxInsert.Items.Remove(listBoxInsert.Items[listBoxInsert.SelectedIndex]);
			}
		}
		
		void ButtonAddClick(object sender, System.EventArgs e)
		{
			if(listBoxAddIns.SelectedIndex >=0 ){
				// The item is added first and removed second, because removing it changes
				// SelectedIndex.
				listBoxInsert.Items.Add(listBoxAddIns.Items[listBoxAddIns.SelectedIndex]);
				listBoxAddIns.Items.Remove(listBoxAddIns.Items[listBoxAddIns.SelectedIndex]);
			}
		}
		
		void ListBoxAddInsDoubleClick(object sender, EventArgs e)
		{
			ButtonAddClick(sender,e);
		}
		void TextBoxPackFilterClick(object sender, System.EventArgs e)
		{
		}
		/// <summary>
		/// Rebuilds the add-in list from the folder's files. It keeps names that start with the
		/// filter text (exact, case-sensitive comparison), are not already in content as
		/// fc(133576)+name+fc(977), and do not start with '_', then sorts them. An empty filter
		/// keeps every name.
		/// </summary>
		void pkgChanged(){
			string filter = textBoxPackFilter.Text;
			string[] fileArray=Directory.GetFiles(fpath+StringResources.fc(10564), StringResources.fc(10591));
			listBoxAddIns.Items.Clear();
			List<string> shortList = new List<string>();
			foreach(string fad in fileArray){
				FileInfo fi=new FileInfo(fad);
				string pack=fi.Name.Substring(0,fi.Name.IndexOf('.'));
				// This length check keeps the Substring below from throwing on names shorter than
				// the filter.
				if(pack.Length>=filter.Length){
					if(content.IndexOf(StringResources.fc(133576)+pack+StringResources.fc(977)) == -1){
						if(pack.Substring(0,filter.Length) == filter){
							if(pack.Length > 0){
								if(pack[0]!='_')//packs beginning with _ are skipped
									shortList.Add(pack);
							}
						}
					}
				}
			}
			shortList.Sort();
			for(int i = 0;i<shortList.Count;i++){
				listBoxAddIns.Items.Insert(i,shortList[i]);
			}
		}
		void delegatePkgChanged(){
			// Runs on the worker thread, but Invoke executes pkgChanged on the UI thread and waits
			// for it to finish.
			this.Invoke(new MethodInvoker(pkgChanged));
		}
		void TextBoxPackFilterTextChanged(object sender, EventArgs e)
		{
			// Returns without doing anything when the folder is missing, matching the disabled
			// refresh button set by Load.
			if(!Directory.Exists(fpath)){
				return;
			}
			if(thread4ListBoxAddIns!=null)
				thread4ListBoxAddIns.Abort();
			thread4ListBoxAddIns = new Thread(delegatePkgChanged);
			thread4ListBoxAddIns.Start();
		}
		private void ReadPackage(object sender, EventArgs e)
		{
			// The dialog gets both the main window and this form and is disposed once it closes.
			AddPackage ap = new AddPackage(mainForm,this);
			ap.ShowDialog();
			ap.Dispose();
		}
		public void AddPack(string pa){
			// Appends the given text as a new entry at the end of listBoxInsert.
			listBoxInsert.Items.Add(pa);
		}
		private void EditBib_Click(object sender, EventArgs e)
		{
			// Shows an error box and returns if the file is missing. Otherwise it starts that file
			// with its working directory set to the directory part of fpath+fc(133717).
			if(!File.Exists(fpath+StringResources.fc(133599))){
				MessageBox.Show(StringResources.fc(3891)+fpath
				                                   +StringResources.fc(133646),StringResources.fc(3988),
				                                   MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			Process p = new Process();
			p.StartInfo.WorkingDirectory = Path.GetDirectoryName(fpath+StringResources.fc(133717));
			p.StartInfo.FileName = fpath+StringResources.fc(133599);
			p.Start();
		}
		
		//---------------Tabpages' control----------------------
		void PicDocuMouseEnter(object sender, EventArgs e)
		{
			
			// Hover highlights a tab picture only when it is not the current tab; leaving the
			// picture resets it to white.
			if(selectedTab!=0){
				pictureBoxWriteDoc.BackColor = hoverColor;
			}
		}
		
		void PicDocuMouseLeave(object sender, EventArgs e)
		{
			if(selectedTab != 0)
				pictureBoxWriteDoc.BackColor = System.Drawing.Color.White;
		}
		void PicMetaMouseEnter(object sender, EventArgs e)
		{
			if(selectedTab!=1){
				
				pictureBoxOptionEditor.BackColor = hoverColor;
			}
		}
		
		void PicMetaMouseLeave(object sender, EventArgs e)
		{
			if(selectedTab != 1)
				pictureBoxOptionEditor.BackColor = System.Drawing.Color.White;
		}
		
		void PicAdvMouseEnter(object sender, EventArgs e)
		{
			if(selectedTab!=2){
				pictureBoxLaTeXHelper.BackColor = hoverColor;
			}
		}
		
		void PicAdvMouseLeave(object sender, EventArgs e)
		{
			if(selectedTab != 2)
				pictureBoxLaTeXHelper.BackColor = System.Drawing.Color.White;
		}
		/// <summary>
		/// Shows the marker picture for tab a, then resets the backgrounds and hides the markers of
		/// the other tabs. For a=1, pictureBox4 appears while tabs 0 and 2 are cleared; a value
		/// outside 0 to 2 shows no marker.
		/// </summary>
		void SetTabForms(int a){
			selectedTab = a;
			pridelixTabControl1.SelectedIndex = a;
			//choose the selected one.
			switch(a){
				case 0:
					pictureBox5.Visible = true;
					break;
				case 1:
					pictureBox4.Visible = true;
					break;
				case 2:
					pictureBox7.Visible = true;
					break;
			}
			//clear the others.
			for(int i=0;i<6;i++){
				if(i!=a){
					switch(i){
						case 0:
							pictureBoxWriteDoc.BackColor = System.Drawing.Color.White;
							pictureBox5.Visible = false;
							break;
						case 1:
							pictureBoxOptionEditor.BackColor = System.Drawing.Color.White;
							pictureBox4.Visible = false;
							break;
						case 2:
							pictureBoxLaTeXHelper.BackColor = System.Drawing.Color.White;
							pictureBox7.Visible = false;
							break;
					}
				}
			}
		}
		/// <summary>
		/// The three pictures map to tabs 0, 1 and 2.
		/// </summary>
		void pictureBoxDocEvent(object sender, EventArgs e)
		{
			SetTabForms(0);
		}
		
		void pictureBoxOptEvent(object sender, EventArgs e)
		{
			SetTabForms(1);
		}
		
		void pictureBoxLaTeXEvent(object sender, EventArgs e)
		{
			SetTabForms(2);
		}
		
		void TextBoxLevelClick(object sender, EventArgs e)
		{
			
		}
		
		void TextBoxLevelTextChanged(object sender, EventArgs e)
		{
			// The focus guard stops the updates made from code in ListBoxInsertSelect and
			// Timer1Tick from writing back into the list. Both boxes depend on a selected entry,
			// and the timer disables them when there is none.
			if(!textBoxLevel.Focused)return;

			// An empty level stores the name alone; otherwise the entry becomes
			// fc(1002)+level+fc(131235)+name.
			if(textBoxLevel.Text == ""){
				listBoxInsert.Items[listBoxInsert.SelectedIndex] = textBoxName.Text;
			}else{
				listBoxInsert.Items[listBoxInsert.SelectedIndex] = StringResources.fc(1002)
					+textBoxLevel.Text+StringResources.fc(131235)
					+textBoxName.Text;
			}
		}
		
		void TextBoxNameTextChanged(object sender, EventArgs e)
		{
			// Rebuilds the entry the same way as the level handler, so the two boxes stay in step.
			if(!textBoxName.Focused)return;
			if(textBoxLevel.Text == ""){
				listBoxInsert.Items[listBoxInsert.SelectedIndex] = textBoxName.Text;
			}else{
				listBoxInsert.Items[listBoxInsert.SelectedIndex] = StringResources.fc(1002)
					+textBoxLevel.Text+StringResources.fc(131235)
					+textBoxName.Text;
			}
		}
		
		void CheckedListBoxClassOptionSelectedIndexChanged(object sender, EventArgs e)
		{
			
		}
		
		protected override void Dispose(bool disposing)
		{
			// components owns timer1, so disposing it also stops the polling timer.
			if(disposing){
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private TablessControl pridelixTabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.GroupBox groupBoxFormat;
		private System.Windows.Forms.ComboBox comboBox9;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox11;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxPackage;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBoxClass;
		private System.Windows.Forms.ComboBox comboBox8;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.GroupBox groupBoxOptions;
		private ColouredCheckedListBox checkedListBoxClassOption;
		private System.Windows.Forms.ListBox listBoxAddIns;
		private System.Windows.Forms.Panel panelAddIns;
		private System.Windows.Forms.ToolStrip toolStripAddIns;
		private System.Windows.Forms.ToolStripButton btnAdd;
		private System.Windows.Forms.Panel panelInsert;
		private System.Windows.Forms.ToolStrip toolStripInsert;
		private System.Windows.Forms.ToolStripButton buttonReadPackage;
		private System.Windows.Forms.ListBox listBoxInsert;
		private System.Windows.Forms.ToolStripTextBox textBoxName;
		private System.Windows.Forms.ToolStripTextBox textBoxPackFilter;
		private System.Windows.Forms.ToolStripButton buttonDelete;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ToolStripTextBox textBoxLevel;
		private System.Windows.Forms.ToolStripButton pictureBoxRefresh;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pictureBoxWriteDoc;
		private System.Windows.Forms.PictureBox pictureBoxOptionEditor;
		private System.Windows.Forms.PictureBox pictureBox7;
		private System.Windows.Forms.PictureBox pictureBoxLaTeXHelper;
		private System.Windows.Forms.CheckBox checkBoxRvk;
		private System.Windows.Forms.GroupBox groupBoxHeader;
		private System.Windows.Forms.TextBox textBoxDate;
		private System.Windows.Forms.TextBox textBoxAddress;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxAuthor;
		private System.Windows.Forms.TextBox textBoxSubtitle;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.CheckBox checkBoxShowHeader;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox comboBoxFontSize;
		
		/// <summary>
		/// Names, texts and list items all come from resources. The timer starts enabled at 1 ms,
		/// and Load and the click handlers are wired here. elementHost1.Child starts as null until
		/// the constructor replaces it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentOptions));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pictureBoxWriteDoc = new System.Windows.Forms.PictureBox();
			this.pictureBoxOptionEditor = new System.Windows.Forms.PictureBox();
			this.pictureBox7 = new System.Windows.Forms.PictureBox();
			this.pictureBoxLaTeXHelper = new System.Windows.Forms.PictureBox();
			this.pridelixTabControl1 = new TablessControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.groupBoxHeader = new System.Windows.Forms.GroupBox();
			this.comboBoxFontSize = new System.Windows.Forms.ComboBox();
			this.textBoxDate = new System.Windows.Forms.TextBox();
			this.textBoxAddress = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxAuthor = new System.Windows.Forms.TextBox();
			this.textBoxSubtitle = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxTitle = new System.Windows.Forms.TextBox();
			this.checkBoxShowHeader = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.checkedListBoxClassOption = new ColouredCheckedListBox();
			this.groupBoxFormat = new System.Windows.Forms.GroupBox();
			this.checkBoxRvk = new System.Windows.Forms.CheckBox();
			this.comboBox9 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox11 = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxPackage = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBoxClass = new System.Windows.Forms.GroupBox();
			this.comboBox8 = new System.Windows.Forms.ComboBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.panelInsert = new System.Windows.Forms.Panel();
			this.toolStripInsert = new System.Windows.Forms.ToolStrip();
			this.buttonReadPackage = new System.Windows.Forms.ToolStripButton();
			this.buttonDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.textBoxLevel = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.textBoxName = new System.Windows.Forms.ToolStripTextBox();
			this.listBoxInsert = new System.Windows.Forms.ListBox();
			this.panelAddIns = new System.Windows.Forms.Panel();
			this.toolStripAddIns = new System.Windows.Forms.ToolStrip();
			this.btnAdd = new System.Windows.Forms.ToolStripButton();
			this.pictureBoxRefresh = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.textBoxPackFilter = new System.Windows.Forms.ToolStripTextBox();
			this.listBoxAddIns = new System.Windows.Forms.ListBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWriteDoc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxOptionEditor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLaTeXHelper)).BeginInit();
			this.pridelixTabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.groupBoxHeader.SuspendLayout();
			this.groupBoxOptions.SuspendLayout();
			this.groupBoxFormat.SuspendLayout();
			this.groupBoxClass.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.panelInsert.SuspendLayout();
			this.toolStripInsert.SuspendLayout();
			this.panelAddIns.SuspendLayout();
			this.toolStripAddIns.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, StringResources.fc(121579));
			this.button1.Name = StringResources.fc(121579);
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.InsertionClick);
			this.button1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.InsertionKeyDown);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, StringResources.fc(121594));
			this.button2.Name = StringResources.fc(121594);
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.Button2Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1;
			this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, StringResources.fc(122534));
			this.pictureBox1.Name = StringResources.fc(122534);
			this.pictureBox1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.pictureBox2);
			resources.ApplyResources(this.panel1, StringResources.fc(121652));
			this.panel1.Name = StringResources.fc(121652);
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, StringResources.fc(121665));
			this.pictureBox2.Name = StringResources.fc(121665);
			this.pictureBox2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.White;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel2.Controls.Add(this.pictureBox4);
			this.panel2.Controls.Add(this.pictureBox5);
			this.panel2.Controls.Add(this.pictureBoxWriteDoc);
			this.panel2.Controls.Add(this.pictureBoxOptionEditor);
			this.panel2.Controls.Add(this.pictureBox7);
			this.panel2.Controls.Add(this.pictureBoxLaTeXHelper);
			resources.ApplyResources(this.panel2, StringResources.fc(129395));
			this.panel2.Name = StringResources.fc(129395);
			// 
			// pictureBox4
			// 
			resources.ApplyResources(this.pictureBox4, StringResources.fc(133740));
			this.pictureBox4.Name = StringResources.fc(133740);
			this.pictureBox4.TabStop = false;
			// 
			// pictureBox5
			// 
			resources.ApplyResources(this.pictureBox5, StringResources.fc(133777));
			this.pictureBox5.Name = StringResources.fc(133777);
			this.pictureBox5.TabStop = false;
			// 
			// pictureBoxWriteDoc
			// 
			resources.ApplyResources(this.pictureBoxWriteDoc, StringResources.fc(133810));
			this.pictureBoxWriteDoc.Name = StringResources.fc(133810);
			this.pictureBoxWriteDoc.TabStop = false;
			this.pictureBoxWriteDoc.Click += new System.EventHandler(this.pictureBoxDocEvent);
			this.pictureBoxWriteDoc.MouseEnter += new System.EventHandler(this.PicDocuMouseEnter);
			this.pictureBoxWriteDoc.MouseLeave += new System.EventHandler(this.PicDocuMouseLeave);
			// 
			// pictureBoxOptionEditor
			// 
			resources.ApplyResources(this.pictureBoxOptionEditor, StringResources.fc(133829));
			this.pictureBoxOptionEditor.Name = StringResources.fc(133829);
			this.pictureBoxOptionEditor.TabStop = false;
			this.pictureBoxOptionEditor.Click += new System.EventHandler(this.pictureBoxOptEvent);
			this.pictureBoxOptionEditor.MouseEnter += new System.EventHandler(this.PicMetaMouseEnter);
			this.pictureBoxOptionEditor.MouseLeave += new System.EventHandler(this.PicMetaMouseLeave);
			// 
			// pictureBox7
			// 
			resources.ApplyResources(this.pictureBox7, StringResources.fc(133852));
			this.pictureBox7.Name = StringResources.fc(133852);
			this.pictureBox7.TabStop = false;
			// 
			// pictureBoxLaTeXHelper
			// 
			resources.ApplyResources(this.pictureBoxLaTeXHelper, StringResources.fc(133887));
			this.pictureBoxLaTeXHelper.Name = StringResources.fc(133887);
			this.pictureBoxLaTeXHelper.TabStop = false;
			this.pictureBoxLaTeXHelper.Click += new System.EventHandler(this.pictureBoxLaTeXEvent);
			this.pictureBoxLaTeXHelper.MouseEnter += new System.EventHandler(this.PicAdvMouseEnter);
			this.pictureBoxLaTeXHelper.MouseLeave += new System.EventHandler(this.PicAdvMouseLeave);
			// 
			// pridelixTabControl1
			// 
			resources.ApplyResources(this.pridelixTabControl1, StringResources.fc(133908));
			this.pridelixTabControl1.Controls.Add(this.tabPage1);
			this.pridelixTabControl1.Controls.Add(this.tabPage2);
			this.pridelixTabControl1.Controls.Add(this.tabPage3);
			this.pridelixTabControl1.Name = StringResources.fc(133908);
			this.pridelixTabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.Color.White;
			this.tabPage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPage1.Controls.Add(this.groupBoxHeader);
			this.tabPage1.Controls.Add(this.groupBoxOptions);
			this.tabPage1.Controls.Add(this.groupBoxFormat);
			this.tabPage1.Controls.Add(this.groupBoxClass);
			resources.ApplyResources(this.tabPage1, StringResources.fc(133929));
			this.tabPage1.Name = StringResources.fc(133929);
			// 
			// groupBoxHeader
			// 
			this.groupBoxHeader.Controls.Add(this.comboBoxFontSize);
			this.groupBoxHeader.Controls.Add(this.textBoxDate);
			this.groupBoxHeader.Controls.Add(this.textBoxAddress);
			this.groupBoxHeader.Controls.Add(this.label4);
			this.groupBoxHeader.Controls.Add(this.label5);
			this.groupBoxHeader.Controls.Add(this.textBoxAuthor);
			this.groupBoxHeader.Controls.Add(this.textBoxSubtitle);
			this.groupBoxHeader.Controls.Add(this.label6);
			this.groupBoxHeader.Controls.Add(this.textBoxTitle);
			this.groupBoxHeader.Controls.Add(this.checkBoxShowHeader);
			this.groupBoxHeader.Controls.Add(this.label7);
			this.groupBoxHeader.Controls.Add(this.label8);
			resources.ApplyResources(this.groupBoxHeader, StringResources.fc(121512));
			this.groupBoxHeader.Name = StringResources.fc(121512);
			this.groupBoxHeader.TabStop = false;
			// 
			// comboBoxFontSize
			// 
			this.comboBoxFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFontSize.FormattingEnabled = true;
			this.comboBoxFontSize.Items.AddRange(new object[] {
			resources.GetString(StringResources.fc(133946)),
			resources.GetString(StringResources.fc(133975)),
			resources.GetString(StringResources.fc(134006)),
			resources.GetString(StringResources.fc(134037)),
			resources.GetString(StringResources.fc(134068)),
			resources.GetString(StringResources.fc(134099)),
			resources.GetString(StringResources.fc(134130))});
			resources.ApplyResources(this.comboBoxFontSize, StringResources.fc(134161));
			this.comboBoxFontSize.Name = StringResources.fc(134161);
			// 
			// textBoxDate
			// 
			resources.ApplyResources(this.textBoxDate, StringResources.fc(134178));
			this.textBoxDate.Name = StringResources.fc(134178);
			// 
			// textBoxAddress
			// 
			resources.ApplyResources(this.textBoxAddress, StringResources.fc(134193));
			this.textBoxAddress.Name = StringResources.fc(134193);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, StringResources.fc(121544));
			this.label4.Name = StringResources.fc(121544);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, StringResources.fc(122521));
			this.label5.Name = StringResources.fc(122521);
			// 
			// textBoxAuthor
			// 
			resources.ApplyResources(this.textBoxAuthor, StringResources.fc(134206));
			this.textBoxAuthor.Name = StringResources.fc(134206);
			// 
			// textBoxSubtitle
			// 
			resources.ApplyResources(this.textBoxSubtitle, StringResources.fc(134215));
			this.textBoxSubtitle.Name = StringResources.fc(134215);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, StringResources.fc(123729));
			this.label6.Name = StringResources.fc(123729);
			// 
			// textBoxTitle
			// 
			resources.ApplyResources(this.textBoxTitle, StringResources.fc(134226));
			this.textBoxTitle.Name = StringResources.fc(134226);
			// 
			// checkBoxShowHeader
			// 
			resources.ApplyResources(this.checkBoxShowHeader, StringResources.fc(134235));
			this.checkBoxShowHeader.Name = StringResources.fc(134235);
			this.checkBoxShowHeader.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, StringResources.fc(121566));
			this.label7.Name = StringResources.fc(121566);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, StringResources.fc(122099));
			this.label8.Name = StringResources.fc(122099);
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.Controls.Add(this.checkedListBoxClassOption);
			resources.ApplyResources(this.groupBoxOptions, StringResources.fc(134260));
			this.groupBoxOptions.Name = StringResources.fc(134260);
			this.groupBoxOptions.TabStop = false;
			// 
			// checkedListBoxClassOption
			// 
			resources.ApplyResources(this.checkedListBoxClassOption, StringResources.fc(134279));
			this.checkedListBoxClassOption.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.checkedListBoxClassOption.FormattingEnabled = true;
			this.checkedListBoxClassOption.Items.AddRange(new object[] {
			resources.GetString(StringResources.fc(134294)),
			resources.GetString(StringResources.fc(134321)),
			resources.GetString(StringResources.fc(134350)),
			resources.GetString(StringResources.fc(134379)),
			resources.GetString(StringResources.fc(134408)),
			resources.GetString(StringResources.fc(134437)),
			resources.GetString(StringResources.fc(134466)),
			resources.GetString(StringResources.fc(134495)),
			resources.GetString(StringResources.fc(134524)),
			resources.GetString(StringResources.fc(134553)),
			resources.GetString(StringResources.fc(134582)),
			resources.GetString(StringResources.fc(134613)),
			resources.GetString(StringResources.fc(134644)),
			resources.GetString(StringResources.fc(134675))});
			this.checkedListBoxClassOption.Name = StringResources.fc(134279);
			this.checkedListBoxClassOption.Sorted = true;
			this.checkedListBoxClassOption.Click += new System.EventHandler(this.CheckedListBoxClassOptionClick);
			this.checkedListBoxClassOption.SelectedIndexChanged += new System.EventHandler(this.CheckedListBoxClassOptionSelectedIndexChanged);
			// 
			// groupBoxFormat
			// 
			this.groupBoxFormat.Controls.Add(this.checkBoxRvk);
			this.groupBoxFormat.Controls.Add(this.comboBox9);
			this.groupBoxFormat.Controls.Add(this.label1);
			this.groupBoxFormat.Controls.Add(this.comboBox11);
			this.groupBoxFormat.Controls.Add(this.label2);
			this.groupBoxFormat.Controls.Add(this.comboBoxPackage);
			this.groupBoxFormat.Controls.Add(this.label3);
			resources.ApplyResources(this.groupBoxFormat, StringResources.fc(134706));
			this.groupBoxFormat.Name = StringResources.fc(134706);
			this.groupBoxFormat.TabStop = false;
			// 
			// checkBoxRvk
			// 
			resources.ApplyResources(this.checkBoxRvk, StringResources.fc(132619));
			this.checkBoxRvk.Name = StringResources.fc(132619);
			this.checkBoxRvk.UseVisualStyleBackColor = true;
			// 
			// comboBox9
			// 
			this.comboBox9.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox9.FormattingEnabled = true;
			this.comboBox9.Items.AddRange(new object[] {
			resources.GetString(StringResources.fc(134725)),
			resources.GetString(StringResources.fc(134754)),
			resources.GetString(StringResources.fc(134785))});
			resources.ApplyResources(this.comboBox9, StringResources.fc(134816));
			this.comboBox9.Name = StringResources.fc(134816);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, StringResources.fc(122146));
			this.label1.Name = StringResources.fc(122146);
			// 
			// comboBox11
			// 
			this.comboBox11.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox11.FormattingEnabled = true;
			this.comboBox11.Items.AddRange(new object[] {
			resources.GetString(StringResources.fc(134833)),
			resources.GetString(StringResources.fc(134864)),
			resources.GetString(StringResources.fc(134897)),
			resources.GetString(StringResources.fc(134930)),
			resources.GetString(StringResources.fc(134963)),
			resources.GetString(StringResources.fc(134996))});
			resources.ApplyResources(this.comboBox11, StringResources.fc(135029));
			this.comboBox11.Name = StringResources.fc(135029);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, StringResources.fc(123691));
			this.label2.Name = StringResources.fc(123691);
			// 
			// comboBoxPackage
			// 
			this.comboBoxPackage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPackage.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxPackage, StringResources.fc(129540));
			this.comboBoxPackage.Name = StringResources.fc(129540);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, StringResources.fc(122079));
			this.label3.Name = StringResources.fc(122079);
			// 
			// groupBoxClass
			// 
			this.groupBoxClass.Controls.Add(this.comboBox8);
			resources.ApplyResources(this.groupBoxClass, StringResources.fc(121801));
			this.groupBoxClass.Name = StringResources.fc(121801);
			this.groupBoxClass.TabStop = false;
			// 
			// comboBox8
			// 
			resources.ApplyResources(this.comboBox8, StringResources.fc(135048));
			this.comboBox8.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox8.FormattingEnabled = true;
			this.comboBox8.Items.AddRange(new object[] {
			resources.GetString(StringResources.fc(135065)),
			resources.GetString(StringResources.fc(135094)),
			resources.GetString(StringResources.fc(135125)),
			resources.GetString(StringResources.fc(135156)),
			resources.GetString(StringResources.fc(135187)),
			resources.GetString(StringResources.fc(135218)),
			resources.GetString(StringResources.fc(135249)),
			resources.GetString(StringResources.fc(135280)),
			resources.GetString(StringResources.fc(135311)),
			resources.GetString(StringResources.fc(135342)),
			resources.GetString(StringResources.fc(135373))});
			this.comboBox8.Name = StringResources.fc(135048);
			this.comboBox8.Sorted = true;
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.Color.White;
			this.tabPage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPage2.Controls.Add(this.panelInsert);
			this.tabPage2.Controls.Add(this.panelAddIns);
			resources.ApplyResources(this.tabPage2, StringResources.fc(135406));
			this.tabPage2.Name = StringResources.fc(135406);
			// 
			// panelInsert
			// 
			this.panelInsert.Controls.Add(this.toolStripInsert);
			this.panelInsert.Controls.Add(this.listBoxInsert);
			resources.ApplyResources(this.panelInsert, StringResources.fc(121688));
			this.panelInsert.Name = StringResources.fc(121688);
			// 
			// toolStripInsert
			// 
			this.toolStripInsert.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripInsert.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonReadPackage,
			this.buttonDelete,
			this.toolStripSeparator1,
			this.textBoxLevel,
			this.toolStripSeparator3,
			this.textBoxName});
			resources.ApplyResources(this.toolStripInsert, StringResources.fc(135423));
			this.toolStripInsert.Name = StringResources.fc(135423);
			// 
			// buttonReadPackage
			// 
			this.buttonReadPackage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonReadPackage, StringResources.fc(135444));
			this.buttonReadPackage.Name = StringResources.fc(135444);
			this.buttonReadPackage.Click += new System.EventHandler(this.ReadPackage);
			// 
			// buttonDelete
			// 
			this.buttonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.buttonDelete, StringResources.fc(135477));
			this.buttonDelete.Name = StringResources.fc(135477);
			this.buttonDelete.Click += new System.EventHandler(this.ButtonDeleteClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = StringResources.fc(135490);
			resources.ApplyResources(this.toolStripSeparator1, StringResources.fc(135490));
			// 
			// textBoxLevel
			// 
			this.textBoxLevel.Name = StringResources.fc(135529);
			resources.ApplyResources(this.textBoxLevel, StringResources.fc(135529));
			this.textBoxLevel.Click += new System.EventHandler(this.TextBoxLevelClick);
			this.textBoxLevel.TextChanged += new System.EventHandler(this.TextBoxLevelTextChanged);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = StringResources.fc(135556);
			resources.ApplyResources(this.toolStripSeparator3, StringResources.fc(135556));
			// 
			// textBoxName
			// 
			this.textBoxName.Name = StringResources.fc(135595);
			resources.ApplyResources(this.textBoxName, StringResources.fc(135595));
			this.textBoxName.TextChanged += new System.EventHandler(this.TextBoxNameTextChanged);
			// 
			// listBoxInsert
			// 
			resources.ApplyResources(this.listBoxInsert, StringResources.fc(135618));
			this.listBoxInsert.FormattingEnabled = true;
			this.listBoxInsert.Name = StringResources.fc(135618);
			this.listBoxInsert.SelectedIndexChanged += new System.EventHandler(this.ListBoxInsertSelect);
			// 
			// panelAddIns
			// 
			this.panelAddIns.Controls.Add(this.toolStripAddIns);
			this.panelAddIns.Controls.Add(this.listBoxAddIns);
			resources.ApplyResources(this.panelAddIns, StringResources.fc(121632));
			this.panelAddIns.Name = StringResources.fc(121632);
			// 
			// toolStripAddIns
			// 
			this.toolStripAddIns.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripAddIns.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.btnAdd,
			this.pictureBoxRefresh,
			this.toolStripSeparator2,
			this.textBoxPackFilter});
			resources.ApplyResources(this.toolStripAddIns, StringResources.fc(123232));
			this.toolStripAddIns.Name = StringResources.fc(123232);
			// 
			// btnAdd
			// 
			this.btnAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.btnAdd, StringResources.fc(135643));
			this.btnAdd.Name = StringResources.fc(135643);
			this.btnAdd.Click += new System.EventHandler(this.ButtonAddClick);
			// 
			// pictureBoxRefresh
			// 
			this.pictureBoxRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.pictureBoxRefresh, StringResources.fc(135664));
			this.pictureBoxRefresh.Name = StringResources.fc(135664);
			this.pictureBoxRefresh.Click += new System.EventHandler(this.EditBib_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = StringResources.fc(135697);
			resources.ApplyResources(this.toolStripSeparator2, StringResources.fc(135697));
			// 
			// textBoxPackFilter
			// 
			this.textBoxPackFilter.Name = StringResources.fc(135736);
			resources.ApplyResources(this.textBoxPackFilter, StringResources.fc(135736));
			this.textBoxPackFilter.Click += new System.EventHandler(this.TextBoxPackFilterClick);
			this.textBoxPackFilter.TextChanged += new System.EventHandler(this.TextBoxPackFilterTextChanged);
			// 
			// listBoxAddIns
			// 
			resources.ApplyResources(this.listBoxAddIns, StringResources.fc(135749));
			this.listBoxAddIns.FormattingEnabled = true;
			this.listBoxAddIns.Name = StringResources.fc(135749);
			this.listBoxAddIns.DoubleClick += new System.EventHandler(this.ListBoxAddInsDoubleClick);
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.Color.White;
			this.tabPage3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tabPage3.Controls.Add(this.elementHost1);
			resources.ApplyResources(this.tabPage3, StringResources.fc(135766));
			this.tabPage3.Name = StringResources.fc(135766);
			// 
			// elementHost1
			// 
			resources.ApplyResources(this.elementHost1, StringResources.fc(135783));
			this.elementHost1.Name = StringResources.fc(135783);
			this.elementHost1.Child = null;
			// 
			// DocumentOptions
			// 
			resources.ApplyResources(this, StringResources.fc(121701));
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pridelixTabControl1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = StringResources.fc(135808);
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.DocumentOptions_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxWriteDoc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxOptionEditor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxLaTeXHelper)).EndInit();
			this.pridelixTabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.groupBoxHeader.ResumeLayout(false);
			this.groupBoxHeader.PerformLayout();
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBoxFormat.ResumeLayout(false);
			this.groupBoxFormat.PerformLayout();
			this.groupBoxClass.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.panelInsert.ResumeLayout(false);
			this.panelInsert.PerformLayout();
			this.toolStripInsert.ResumeLayout(false);
			this.toolStripInsert.PerformLayout();
			this.panelAddIns.ResumeLayout(false);
			this.panelAddIns.PerformLayout();
			this.toolStripAddIns.ResumeLayout(false);
			this.toolStripAddIns.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
