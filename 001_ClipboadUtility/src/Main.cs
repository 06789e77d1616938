/*
 * Watches the Windows clipboard and turns content stored under the "OLE" clipboard format into TeX
 * text. On load, the form checks activation using the first network adapter's MAC address. It then
 * registers itself as a clipboard-format listener and fills the list of target windows. Each
 * clipboard change runs CompProcess, which sends the OLE stream through an XSL transform and then
 * rewrites the result in TransResult. The raw text is kept in mmlText and the TeX in
 * DataStructTex, and the output selector chooses which is shown, copied back and, with auto-copy
 * on, pasted into the chosen window by SEND_PASET. A 1 ms timer closes the form after a failed
 * activation and enables the target list only while auto-copy is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Xsl;
using System.Runtime.InteropServices;		//clipboardイベント
using Microsoft.Win32;						//レジストリ編集
using Pridelix;								//アクティベート
using System.Management;                    //アクチベート


using Bootstrap;

namespace ClipboadUtility
{
	/// <summary>
	/// Description of Main.
	/// </summary>
	public sealed class Main : Form
	{
		/// <summary>
		/// Builds the controls and wires every event handler, so the handle-dependent work in
		/// Main_Load runs only after this constructor returns.
		/// </summary>
		public Main()
		{
			// Must run first; every control field below is null until it does.
			InitializeComponent();
		}

		/// <summary>
		/// Set by Main_Load when activation fails; FrmTimerTick reads it and closes the form on the
		/// next tick instead of closing from inside Load.
		/// </summary>
		private bool Exit;

		/// <summary>
		/// Message that AddClipboardFormatListener causes Windows to send to this window each time
		/// the clipboard contents change.
		/// </summary>
		private const int WM_CLIPBOARDUPDATE = 0x031D;         //イベント

		/// <summary>
		/// Passed to GetWindow to step to the next sibling window in z-order while enumerating.
		/// </summary>
		private const int GW_HWNDNEXT = 2;
		/// <summary>
		/// Passed to GetWindow with the desktop window to get its first child, the top of the
		/// top-level window list.
		/// </summary>
		private const int GW_CHILD = 5;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Ticks every 1 ms, so the Exit check and the enable state of the target list are applied
		/// almost at once.
		/// </summary>
		private System.Windows.Forms.Timer FrmTimer;
		private System.Windows.Forms.NotifyIcon tskIcon;
		private System.Windows.Forms.GroupBox GbOutput;
		private System.Windows.Forms.TextBox txtResult;
		private System.Windows.Forms.GroupBox GbConfigApp;
		private System.Windows.Forms.CheckBox cbTop;
		private System.Windows.Forms.Label lblTrans;
		private System.Windows.Forms.TrackBar tbTrans;
		private System.Windows.Forms.ComboBox cbOutputSelect;
		private System.Windows.Forms.Label lblOutputSelect;
		private System.Windows.Forms.CheckBox cbAutoCopy;
		private System.Windows.Forms.SaveFileDialog sfdOutFile;
		private System.Windows.Forms.GroupBox GbActiveApp;
		private System.Windows.Forms.Label lblActive;
		private System.Windows.Forms.ComboBox cbActiveProcess;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton tsbFolder;
		private System.Windows.Forms.ToolStripButton tsbHeart;
		private System.Windows.Forms.ToolStripButton tsbApply;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton tsbExit;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbHideApp;
		private System.Windows.Forms.ToolStripButton tsbHeart2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton tsbFolder2;
		private System.Windows.Forms.ToolStripButton tsbCapture;

		/// <summary>
		/// Registers a window handle so that it receives WM_CLIPBOARDUPDATE; it must be paired with
		/// RemoveClipboardFormatListener on the same handle.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool AddClipboardFormatListener(IntPtr hwnd);              //イベント生成

		[DllImport("user32.dll")]
		public static extern bool RemoveClipboardFormatListener(IntPtr hwnd);           //イベント削除

		/// <summary>
		/// Cleared by tsbHideAppClick when the form is hidden; nothing in this class sets it back
		/// to true.
		/// </summary>
		public bool isVisible = true;

		/// <summary>
		/// Text read straight from the OLE clipboard stream, with "&lt;ms&gt;" tags renamed; shown
		/// when the selector is at index 1 and written by the save button.
		/// </summary>
		private string mmlText = "";
		/// <summary>
		/// TeX produced by the last successful conversion; shown when the selector is at index 0.
		/// Both fields stay empty until a conversion succeeds.
		/// </summary>
		private string DataStructTex = "";


		/// <summary>
		/// MMLコードを変換するためのXSLソース
		/// </summary>
		public static string mml2latex
		{
			// Reloaded on each access; CompProcess passes it as the stylesheet to
			// XmlTransformUtil.Transform.
			get { return EmbeddedResourceLoader.GetString(2803); }
		}


		/// <summary>
		/// Returns true when the named subkey exists under HKEY_CURRENT_USER, judged only by
		/// whether OpenSubKey returns a key.
		/// </summary>
		private bool IsKeyOpenFolder(string strKeyName)
		{
			RegistryKey rKey;

			rKey = Registry.CurrentUser.OpenSubKey(strKeyName);

			if (rKey == null)
			{
				return false;
			}

			return true;
		}

		private void Main_Load(object sender, EventArgs e)
		{
			// The activation object is built from the MAC string, so the outcome depends on which
			// adapter GetMacAddressString reaches first.
			Pridelix.Activation act = new Activation(GetMacAddressString());
			if (!act.CheckActivation())
			{
				// On failure the form is not closed here; it only sets Exit, and the timer closes
				// it, so the remaining steps below still run once.
				DialogResult res = MessageBox.Show("This software need registrate.", "Failed", MessageBoxButtons.OK, MessageBoxIcon.Stop);	//アクティベート
				Exit = true;
			}

			// Reading this.Handle creates the window handle if it does not exist yet; the same
			// handle is unregistered in Main_FormClosed.
			if (!AddClipboardFormatListener(this.Handle))          //イベント生成
			{
				MessageBox.Show("WM_CLIPBOARDUPDATE registration error");
			}

			// Moving from -1 to 0 raises cbOutputSelectedIndexChanged while both result texts are
			// still empty.
			cbOutputSelect.SelectedIndex = 0;                     //リスト切り替えコンボボックスと列挙ボタンをリセット
			// Fills the target list so that SEND_PASET has "none" at index 0 before any clipboard
			// event arrives.
			ProcessListCbox();
		}



		/// <summary>
		/// MacAddressを取得する
		/// </summary>
		/// <returns>先頭のネットワークアダプタのMACアドレスを返す</returns>
		private string GetMacAddressString()
		{
			// WMI query over every adapter configuration; entries without a MAC (null or empty)
			// are skipped, and the first usable one wins, or "" if none has one.
			var mc = new ManagementClass("Win32_NetworkAdapterConfiguration");

			foreach (ManagementObject mo in mc.GetInstances())
			{
				if (mo != null)
				{
					if (mo["MacAddress"] != null)
					{
						String result = mo["MacAddress"].ToString();

						if (result != String.Empty)
							return result;                       //MACアドレスを返す
					}
				}
			}

			return "";
		}

		#region イベントを使用するため追記

		//イベント受信
		protected override void DefWndProc(ref Message m)
		{
			//イベント受信
			if (m.Msg == WM_CLIPBOARDUPDATE)
			{
				// The message is consumed here and base.DefWndProc is skipped for it; every other
				// message goes on to the default handling.
				CompProcess();
				return;
			}

			base.DefWndProc(ref m);
		}

		/// <summary>
		/// Streamを文字列にする。
		/// </summary>
		/// <returns></returns>
		private string StreamToString(MemoryStream stream)
		{
			// Returns null for a missing or empty stream so callers can chain fallbacks with ??.
			if (stream == null || stream.Length == 0)
				return null;


			stream.Flush();
			// The stream may already have been read, for example by the XSL transform, so
			// rewinding to 0 makes ReadToEnd return the whole content instead of nothing.
			stream.Position = 0;
			return new System.IO.StreamReader(stream).ReadToEnd();
		}


		/// <summary>
		/// Runs once per clipboard update. It needs OLE data on the clipboard, converts it, stores
		/// both forms in fields, and may write the clipboard again, which raises further updates.
		/// </summary>
		private void CompProcess()
		{
			// GetData returns null when the clipboard holds no "OLE" format; that ends the method,
			// including for the updates this method raises itself.
			MemoryStream ms = (MemoryStream)Clipboard.GetData("OLE");

			if( ms != null)
			{
				// The stream goes through the stylesheet from mml2latex; the result is plain text
				// that TransResult then rewrites.
				string result = XmlTransformUtil.Transform(ms, Main.mml2latex);

				// Output that still contains an XML declaration is treated as a failed conversion,
				// and both stored texts keep their previous values.
				if (result.IndexOf("xml version") != -1)
				{
					MessageBox.Show("Failed XML_to_TEX.", "Failed");
					return;
				}

				//再取得（XMLに変換途中で消えてしまうみたい）
				MemoryStream again = (MemoryStream)Clipboard.GetData("OLE");

				//OLE: if the second read gives no data or an empty stream, the first stream's text is used
				string txtMML = StreamToString(again) ?? StreamToString(ms) ?? "";
				// Renames bare <ms> tags to the mml: prefixed form; for example "<ms>a</ms>"
				// becomes "<mml:ms>a</ms>", because only the opening tag is matched.
				mmlText = txtMML.Replace("<ms>", "<mml:ms>");

				//TeX後のコード
				result = TransResult(result);
				// Stored so that switching the output selector later can show this TeX without
				// converting again.
				DataStructTex = result;

				string copyTxt;

				// Index 1 is the "OLE" entry of the selector, so the raw text is used; index 0
				// ("TeX") and any other index use the converted text.
				if (cbOutputSelect.SelectedIndex == 1)
					copyTxt = mmlText;
				else
					copyTxt = result;

				if (cbAutoCopy.Checked)
				{
					// The second argument asks Windows to keep the data after this program exits;
					// this write raises another WM_CLIPBOARDUPDATE.
					Clipboard.SetDataObject(copyTxt, true);
					// Runs after the clipboard write so that the Ctrl+V it sends pastes the new
					// text.
					SEND_PASET();
				}

				txtResult.Text = copyTxt;

				// With auto-copy the copied text stays on the clipboard for the paste that
				// SEND_PASET queued. Otherwise clearing leaves no "OLE" format on the clipboard.
				// Either way the update notifications caused by this method's own writes stop at
				// the null check above and do nothing.
				if (!cbAutoCopy.Checked)
				{
					Clipboard.SetDataObject("", true);
					Clipboard.Clear();
				}
			}
		}
		#endregion

		/// <summary>
		/// SendKeysを送信
		/// </summary>
		void SEND_PASET()
		{
			// Any failure while activating the window or sending keys is swallowed, so a closed or
			// renamed target only means no paste.
			try
			{
                //転写先が未選択の場合無処理
				if (cbActiveProcess.SelectedIndex <= 0) { return; }

                //転写先のウィンドウをアクティブ化
				WindowNative.SetForegroundWindow(WindowNative.FindWindow(null, cbActiveProcess.SelectedItem.ToString()));

				//ペーストを試行
				SendKeys.Send("^v");
			}
			catch{
			}
		}


		#region process

		//カレントディレクトリ
		public static string ApplicationDataPath
		{
			get { return System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
		}

		//アプリケーション実行ディレクトリ
		public static string ApplicationPath
		{
			// Folder of the running assembly with "/" appended, so a file name can be added
			// directly.
			get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/"; }
		}

		#endregion



		#region 後処理

		//後処理をする。
		private string TransResult(string src)
		{
			// Applies a fixed, ordered chain of replacements to the TeX text. Each pair comes from
			// EmbeddedResourceLoader, and String.Replace changes every occurrence. A later pair
			// sees the output of every earlier one, so moving a line can change the result. A pair
			// whose replacement is "" deletes its pattern.
			src = src.Replace(EmbeddedResourceLoader.GetString(17755), "");

			src = src.Replace(EmbeddedResourceLoader.GetString(17758), "");
			src = src.Replace(EmbeddedResourceLoader.GetString(17763), "");
			src = src.Replace(EmbeddedResourceLoader.GetString(17768), EmbeddedResourceLoader.GetString(17795));
			src = src.Replace(EmbeddedResourceLoader.GetString(17798), EmbeddedResourceLoader.GetString(17819));
			src = src.Replace(EmbeddedResourceLoader.GetString(17822), EmbeddedResourceLoader.GetString(17843));
			src = src.Replace(EmbeddedResourceLoader.GetString(17846), EmbeddedResourceLoader.GetString(17869));

			// As before, every step depends on the text left by the steps above it; an earlier
			// pair that produces a later pattern sets up that later replacement.
			src = src.Replace(EmbeddedResourceLoader.GetString(17872), EmbeddedResourceLoader.GetString(17895));
			src = src.Replace(EmbeddedResourceLoader.GetString(17898), "");
            src = src.Replace(EmbeddedResourceLoader.GetString(17919), EmbeddedResourceLoader.GetString(17942));



			src = src.Replace(EmbeddedResourceLoader.GetString(17945), EmbeddedResourceLoader.GetString(17964));
			src = src.Replace(EmbeddedResourceLoader.GetString(17967), EmbeddedResourceLoader.GetString(17994));
			src = src.Replace(EmbeddedResourceLoader.GetString(17997), EmbeddedResourceLoader.GetString(18010));
			src = src.Replace(EmbeddedResourceLoader.GetString(18013), EmbeddedResourceLoader.GetString(18026));
			src = src.Replace(EmbeddedResourceLoader.GetString(18029), EmbeddedResourceLoader.GetString(18048));
			src = src.Replace(EmbeddedResourceLoader.GetString(18051), EmbeddedResourceLoader.GetString(18072));

			// A long run of one-for-one substitutions. Each one rewrites all occurrences of its
			// pattern in the whole text, not only the first.
			src = src.Replace(EmbeddedResourceLoader.GetString(18075), EmbeddedResourceLoader.GetString(18098));
			src = src.Replace(EmbeddedResourceLoader.GetString(18101), EmbeddedResourceLoader.GetString(18104));
			src = src.Replace(EmbeddedResourceLoader.GetString(18119), EmbeddedResourceLoader.GetString(18122));
			src = src.Replace(EmbeddedResourceLoader.GetString(18137), EmbeddedResourceLoader.GetString(18140));
			src = src.Replace(EmbeddedResourceLoader.GetString(18151), EmbeddedResourceLoader.GetString(18154));
			src = src.Replace(EmbeddedResourceLoader.GetString(18169), EmbeddedResourceLoader.GetString(18172));
			src = src.Replace(EmbeddedResourceLoader.GetString(18187), EmbeddedResourceLoader.GetString(18190));
			src = src.Replace(EmbeddedResourceLoader.GetString(18207), EmbeddedResourceLoader.GetString(18210));
			src = src.Replace(EmbeddedResourceLoader.GetString(18219), EmbeddedResourceLoader.GetString(18222));
			src = src.Replace(EmbeddedResourceLoader.GetString(18231), EmbeddedResourceLoader.GetString(18234));
			src = src.Replace(EmbeddedResourceLoader.GetString(18245), EmbeddedResourceLoader.GetString(18248));
			src = src.Replace(EmbeddedResourceLoader.GetString(18261), EmbeddedResourceLoader.GetString(18264));
			src = src.Replace(EmbeddedResourceLoader.GetString(18279), EmbeddedResourceLoader.GetString(18282));
			src = src.Replace(EmbeddedResourceLoader.GetString(18291), EmbeddedResourceLoader.GetString(18294));
			src = src.Replace(EmbeddedResourceLoader.GetString(18309), EmbeddedResourceLoader.GetString(18312));
			src = src.Replace(EmbeddedResourceLoader.GetString(18327), EmbeddedResourceLoader.GetString(18330));
			src = src.Replace(EmbeddedResourceLoader.GetString(18349), EmbeddedResourceLoader.GetString(18352));
			src = src.Replace(EmbeddedResourceLoader.GetString(18367), EmbeddedResourceLoader.GetString(18370));
			src = src.Replace(EmbeddedResourceLoader.GetString(18387), EmbeddedResourceLoader.GetString(18390));
			src = src.Replace(EmbeddedResourceLoader.GetString(18399), EmbeddedResourceLoader.GetString(18402));
			src = src.Replace(EmbeddedResourceLoader.GetString(18411), EmbeddedResourceLoader.GetString(18414));
			src = src.Replace(EmbeddedResourceLoader.GetString(18425), EmbeddedResourceLoader.GetString(18428));
			src = src.Replace(EmbeddedResourceLoader.GetString(18443), EmbeddedResourceLoader.GetString(18446));
			src = src.Replace(EmbeddedResourceLoader.GetString(18457), EmbeddedResourceLoader.GetString(18460));
			src = src.Replace(EmbeddedResourceLoader.GetString(18471), EmbeddedResourceLoader.GetString(18474));
			src = src.Replace(EmbeddedResourceLoader.GetString(18487), EmbeddedResourceLoader.GetString(18490));
			src = src.Replace(EmbeddedResourceLoader.GetString(18499), EmbeddedResourceLoader.GetString(18502));
			src = src.Replace(EmbeddedResourceLoader.GetString(18513), EmbeddedResourceLoader.GetString(18516));
			src = src.Replace(EmbeddedResourceLoader.GetString(18531), EmbeddedResourceLoader.GetString(18534));

			//エディット図形処理後
			src = src.Replace(EmbeddedResourceLoader.GetString(18545), EmbeddedResourceLoader.GetString(18548));
			// Continues the ordered substitutions on the text after the previous group.
			src = src.Replace(EmbeddedResourceLoader.GetString(18563), EmbeddedResourceLoader.GetString(18566));
			src = src.Replace(EmbeddedResourceLoader.GetString(18577), EmbeddedResourceLoader.GetString(18580));
			src = src.Replace(EmbeddedResourceLoader.GetString(18601), EmbeddedResourceLoader.GetString(18604));
			src = src.Replace(EmbeddedResourceLoader.GetString(18621), EmbeddedResourceLoader.GetString(18624));
			src = src.Replace(EmbeddedResourceLoader.GetString(18645), EmbeddedResourceLoader.GetString(18648));
			src = src.Replace(EmbeddedResourceLoader.GetString(18667), EmbeddedResourceLoader.GetString(18670));
			src = src.Replace(EmbeddedResourceLoader.GetString(18683), EmbeddedResourceLoader.GetString(18686));
			src = src.Replace(EmbeddedResourceLoader.GetString(18701), EmbeddedResourceLoader.GetString(18704));
			src = src.Replace(EmbeddedResourceLoader.GetString(18717), EmbeddedResourceLoader.GetString(18720));
			src = src.Replace(EmbeddedResourceLoader.GetString(18741), EmbeddedResourceLoader.GetString(18744));
			src = src.Replace(EmbeddedResourceLoader.GetString(18753), EmbeddedResourceLoader.GetString(18756));
			src = src.Replace(EmbeddedResourceLoader.GetString(18771), EmbeddedResourceLoader.GetString(18774));
			src = src.Replace(EmbeddedResourceLoader.GetString(18783), EmbeddedResourceLoader.GetString(18786));
			src = src.Replace(EmbeddedResourceLoader.GetString(18795), EmbeddedResourceLoader.GetString(18798));
			src = src.Replace(EmbeddedResourceLoader.GetString(18831), EmbeddedResourceLoader.GetString(18834));
			src = src.Replace(EmbeddedResourceLoader.GetString(18859), EmbeddedResourceLoader.GetString(18862));
			src = src.Replace(EmbeddedResourceLoader.GetString(18879), EmbeddedResourceLoader.GetString(18882));
			src = src.Replace(EmbeddedResourceLoader.GetString(18899), EmbeddedResourceLoader.GetString(18902));
			src = src.Replace(EmbeddedResourceLoader.GetString(18923), EmbeddedResourceLoader.GetString(18926));
			src = src.Replace(EmbeddedResourceLoader.GetString(18943), EmbeddedResourceLoader.GetString(18946));
			src = src.Replace(EmbeddedResourceLoader.GetString(18963), EmbeddedResourceLoader.GetString(18966));
			src = src.Replace(EmbeddedResourceLoader.GetString(18987), EmbeddedResourceLoader.GetString(18990));
			src = src.Replace(EmbeddedResourceLoader.GetString(19007), EmbeddedResourceLoader.GetString(19010));
			src = src.Replace(EmbeddedResourceLoader.GetString(19021), EmbeddedResourceLoader.GetString(19024));
			src = src.Replace(EmbeddedResourceLoader.GetString(19035), EmbeddedResourceLoader.GetString(19038));
			src = src.Replace(EmbeddedResourceLoader.GetString(19055), EmbeddedResourceLoader.GetString(19058));
			src = src.Replace(EmbeddedResourceLoader.GetString(19079), EmbeddedResourceLoader.GetString(19082));
			src = src.Replace(EmbeddedResourceLoader.GetString(19103), EmbeddedResourceLoader.GetString(19106));
			src = src.Replace(EmbeddedResourceLoader.GetString(19123), EmbeddedResourceLoader.GetString(19126));
			src = src.Replace(EmbeddedResourceLoader.GetString(19141), EmbeddedResourceLoader.GetString(19144));
			src = src.Replace(EmbeddedResourceLoader.GetString(19155), EmbeddedResourceLoader.GetString(19158));
			src = src.Replace(EmbeddedResourceLoader.GetString(19181), EmbeddedResourceLoader.GetString(19184));
			src = src.Replace(EmbeddedResourceLoader.GetString(19215), EmbeddedResourceLoader.GetString(19218));
			src = src.Replace(EmbeddedResourceLoader.GetString(19233), EmbeddedResourceLoader.GetString(19236));
			src = src.Replace(EmbeddedResourceLoader.GetString(19253), EmbeddedResourceLoader.GetString(19256));
			src = src.Replace(EmbeddedResourceLoader.GetString(19279), EmbeddedResourceLoader.GetString(19282));
			src = src.Replace(EmbeddedResourceLoader.GetString(19305), EmbeddedResourceLoader.GetString(19308));
			src = src.Replace(EmbeddedResourceLoader.GetString(19331), EmbeddedResourceLoader.GetString(19334));
			src = src.Replace(EmbeddedResourceLoader.GetString(19357), EmbeddedResourceLoader.GetString(19360));
			src = src.Replace(EmbeddedResourceLoader.GetString(19383), EmbeddedResourceLoader.GetString(19386));
			src = src.Replace(EmbeddedResourceLoader.GetString(19389), EmbeddedResourceLoader.GetString(19392));
			src = src.Replace(EmbeddedResourceLoader.GetString(19397), EmbeddedResourceLoader.GetString(19400));
			src = src.Replace(EmbeddedResourceLoader.GetString(19405), EmbeddedResourceLoader.GetString(19408));
			src = src.Replace(EmbeddedResourceLoader.GetString(19423), EmbeddedResourceLoader.GetString(19426));
			src = src.Replace(EmbeddedResourceLoader.GetString(19439), EmbeddedResourceLoader.GetString(19442));
			src = src.Replace(EmbeddedResourceLoader.GetString(19459), EmbeddedResourceLoader.GetString(19462));
			src = src.Replace(EmbeddedResourceLoader.GetString(19475), EmbeddedResourceLoader.GetString(19478));
			src = src.Replace(EmbeddedResourceLoader.GetString(19489), EmbeddedResourceLoader.GetString(19492));
			src = src.Replace(EmbeddedResourceLoader.GetString(19503), EmbeddedResourceLoader.GetString(19506));

			// Deletes its pattern before the next group of replacements runs.
			src = src.Replace(EmbeddedResourceLoader.GetString(19521), "");
			src = src.Replace(EmbeddedResourceLoader.GetString(19524), EmbeddedResourceLoader.GetString(19531));
			src = src.Replace(EmbeddedResourceLoader.GetString(19540), EmbeddedResourceLoader.GetString(19547));
			src = src.Replace(EmbeddedResourceLoader.GetString(19556), EmbeddedResourceLoader.GetString(19563));
			src = src.Replace(EmbeddedResourceLoader.GetString(19572), EmbeddedResourceLoader.GetString(19581));
			src = src.Replace(EmbeddedResourceLoader.GetString(19592), EmbeddedResourceLoader.GetString(19601));
			src = src.Replace(EmbeddedResourceLoader.GetString(19612), EmbeddedResourceLoader.GetString(19621));
			src = src.Replace(EmbeddedResourceLoader.GetString(19632), EmbeddedResourceLoader.GetString(19645));
			src = src.Replace(EmbeddedResourceLoader.GetString(19660), EmbeddedResourceLoader.GetString(19673));
			src = src.Replace(EmbeddedResourceLoader.GetString(19688), EmbeddedResourceLoader.GetString(19701));
			src = src.Replace(EmbeddedResourceLoader.GetString(19716), EmbeddedResourceLoader.GetString(19723));
			src = src.Replace(EmbeddedResourceLoader.GetString(19732), EmbeddedResourceLoader.GetString(19739));

			//エディットリンク処理後
			src = src.Replace(EmbeddedResourceLoader.GetString(19748), EmbeddedResourceLoader.GetString(19751));
			// Continues the ordered substitutions on the text after the previous group.
			src = src.Replace(EmbeddedResourceLoader.GetString(19766), EmbeddedResourceLoader.GetString(19769));
			src = src.Replace(EmbeddedResourceLoader.GetString(19786), EmbeddedResourceLoader.GetString(19789));
			src = src.Replace(EmbeddedResourceLoader.GetString(19798), EmbeddedResourceLoader.GetString(19801));
			src = src.Replace(EmbeddedResourceLoader.GetString(19810), EmbeddedResourceLoader.GetString(19819));
			src = src.Replace(EmbeddedResourceLoader.GetString(19824), EmbeddedResourceLoader.GetString(19833));
			src = src.Replace(EmbeddedResourceLoader.GetString(19838), EmbeddedResourceLoader.GetString(19841));
			src = src.Replace(EmbeddedResourceLoader.GetString(19852), EmbeddedResourceLoader.GetString(19855));
			src = src.Replace(EmbeddedResourceLoader.GetString(19866), EmbeddedResourceLoader.GetString(19869));
			src = src.Replace(EmbeddedResourceLoader.GetString(19886), EmbeddedResourceLoader.GetString(19889));
			src = src.Replace(EmbeddedResourceLoader.GetString(19900), EmbeddedResourceLoader.GetString(19903));
			src = src.Replace(EmbeddedResourceLoader.GetString(19912), EmbeddedResourceLoader.GetString(19915));
			src = src.Replace(EmbeddedResourceLoader.GetString(19932), EmbeddedResourceLoader.GetString(19935));
			src = src.Replace(EmbeddedResourceLoader.GetString(19948), EmbeddedResourceLoader.GetString(19951));
			src = src.Replace(EmbeddedResourceLoader.GetString(19966), EmbeddedResourceLoader.GetString(19969));
			src = src.Replace(EmbeddedResourceLoader.GetString(19994), EmbeddedResourceLoader.GetString(19997));
			src = src.Replace(EmbeddedResourceLoader.GetString(20000), EmbeddedResourceLoader.GetString(20003));
			src = src.Replace(EmbeddedResourceLoader.GetString(20016), EmbeddedResourceLoader.GetString(20019));
			src = src.Replace(EmbeddedResourceLoader.GetString(20026), EmbeddedResourceLoader.GetString(20029));
			src = src.Replace(EmbeddedResourceLoader.GetString(20040), EmbeddedResourceLoader.GetString(20043));
			src = src.Replace(EmbeddedResourceLoader.GetString(20052), EmbeddedResourceLoader.GetString(20055));
			// Maps a second pattern to the same replacement text as the pair above it.
			src = src.Replace(EmbeddedResourceLoader.GetString(20064), EmbeddedResourceLoader.GetString(20055));
			src = src.Replace(EmbeddedResourceLoader.GetString(20067), EmbeddedResourceLoader.GetString(20070));
			src = src.Replace(EmbeddedResourceLoader.GetString(20081), EmbeddedResourceLoader.GetString(20084));
			src = src.Replace(EmbeddedResourceLoader.GetString(20101), EmbeddedResourceLoader.GetString(20104));
			src = src.Replace(EmbeddedResourceLoader.GetString(20129), EmbeddedResourceLoader.GetString(20132));
			src = src.Replace(EmbeddedResourceLoader.GetString(20147), EmbeddedResourceLoader.GetString(20150));
			src = src.Replace(EmbeddedResourceLoader.GetString(20165), EmbeddedResourceLoader.GetString(20176));
			src = src.Replace(EmbeddedResourceLoader.GetString(20189), EmbeddedResourceLoader.GetString(20202));
			src = src.Replace(EmbeddedResourceLoader.GetString(20215), EmbeddedResourceLoader.GetString(20226));
			// Again reuses the replacement of the pair above, so two patterns end up as the same
			// text.
			src = src.Replace(EmbeddedResourceLoader.GetString(20233), EmbeddedResourceLoader.GetString(20226));
			// These two pairs reuse replacement texts already used in the early part of the chain.
			src = src.Replace(EmbeddedResourceLoader.GetString(20246), EmbeddedResourceLoader.GetString(17819));
			src = src.Replace(EmbeddedResourceLoader.GetString(20257), EmbeddedResourceLoader.GetString(17843));
			//ねんため

			//コピペ仕様数式
			src = src.Replace(EmbeddedResourceLoader.GetString(20270), EmbeddedResourceLoader.GetString(20273));
						
			// Returns the fully rewritten text; when no pattern matches, the input comes back
			// unchanged.
			return src;
		}


		#endregion



		#region そのた


		//プロセス列挙
		void ProcessListCbox()
		{
			// Rebuilds the target list from scratch. "none" sits at index 0, which SEND_PASET
			// treats as no target.
			cbActiveProcess.Items.Clear();
			cbActiveProcess.Items.Add("none");

			// Walks top-level windows in z-order: the first child of the desktop, then each next
			// sibling, until GetWindow returns 0.
			int hWnd = WindowNative.GetWindow(WindowNative.GetDesktopWindow(), GW_CHILD);
			while (hWnd != 0)
			{
				// Skips this form's own window so that it never appears as a paste target.
				if (hWnd == this.Handle.ToInt32())
				{
					hWnd = WindowNative.GetWindow(hWnd, GW_HWNDNEXT);	//自身スキップ
				}

				// Only visible windows with a non-empty title are listed, because SEND_PASET finds
				// the target again by its title.
				if (WindowNative.IsWindowVisible(hWnd) != 0)
				{
					// Titles longer than the 1024-character buffer are cut off, and such a
					// shortened title may then not be found again by FindWindow.
					System.Text.StringBuilder sbWinText = new System.Text.StringBuilder(1024);
					WindowNative.GetWindowText(hWnd, sbWinText, sbWinText.Capacity);
					string windowName = sbWinText.ToString();
					if (windowName.Length > 0)
					{
						cbActiveProcess.Items.Add(windowName);
					}
				}
				hWnd = WindowNative.GetWindow(hWnd, GW_HWNDNEXT);
			}
			// Resets the selection to "none" after every rebuild, so an earlier choice is lost
			// when the list is refreshed.
			cbActiveProcess.SelectedIndex = 0;
		}

		#endregion



		#region ウィンドウ関連
		/// <summary>
		/// Unregisters the listener on the same handle that Main_Load registered.
		/// </summary>
		private void Main_FormClosed(object sender, FormClosedEventArgs e)
		{
			//イベント削除
			RemoveClipboardFormatListener(this.Handle);
		}

		//アプリケーション透明度調整
		private void tbTransValueChanged(object sender, EventArgs e)
		{
			// The trackbar runs from 20 to 100, so Opacity ranges from 0.2 to 1.0; for example,
			// Value 45 gives 45 / 100.0 = 0.45.
			Opacity = tbTrans.Value / 100.0;
		}

		//最前面時
		private void cbTopCheckChange(object sender, EventArgs e)
		{
			// Keeps TopMost in line with the checkbox; the designer starts both as true.
			if (cbTop.Checked)
			{
				TopMost = true;  //最前面固定
			}
			else
			{
				TopMost = false; //最前面解除
			}
		}

		//アプリケーション終了
		private void FrmTimerTick(object sender, EventArgs e)
		{
			// Exit is set only when activation fails in Main_Load.
			if (Exit)
			{
				Close();
			}

			//コンボボックスで選択したアクティブアプリをアクティブ化して転写
			if (cbAutoCopy.Checked)
			{
				cbActiveProcess.Enabled = true;
			}
			else
			{
				cbActiveProcess.Enabled = false;
			}
		}

		//出力結果切り替え
		private void cbOutputSelectedIndexChanged(object sender, EventArgs e)
		{

			// Same choice as in CompProcess, but it uses the stored TeX instead of converting
			// again, and it does not send a paste.
			string copyTxt;
			if(cbOutputSelect.SelectedIndex == 1)
				copyTxt = mmlText;
			else
				copyTxt = DataStructTex;
			
			//結果クリップボード転写
			if (cbAutoCopy.Checked)
			{
				// Writing the clipboard here also raises WM_CLIPBOARDUPDATE; with no OLE format on
				// the clipboard, CompProcess does nothing.
				Clipboard.SetDataObject(copyTxt, true);
			}

			txtResult.Text = copyTxt;
		}

		private void tsbExitClick(object sender, EventArgs e)
		{
			Close();
		}

		private void tsbHideAppClick(object sender, EventArgs e)
		{
			// Hide keeps the window handle, so clipboard updates are still received and converted
			// while the form is hidden.
			isVisible = false;
			this.Hide();
		}

		private void tsbFolderClick(object sender, EventArgs e)
		{
			// Writes mmlText, the OLE text, to the chosen file; StreamWriter uses UTF-8 by default
			// and overwrites an existing file.
			if (sfdOutFile.ShowDialog() == DialogResult.OK)
			{
				// OKボタンが押された場合
				if (sfdOutFile.FileName != "")
				{
					StreamWriter wFile;

					wFile = new StreamWriter(sfdOutFile.FileName);
					wFile.Write(mmlText);

					wFile.Close();
				}
			}

		}


		private void tsbHeartClick(object sender, EventArgs e)
		{
			try
			{
				// Starts whatever EmbeddedResourceLoader returns for this id as the file to open;
				// any failure to start it is ignored.
				Process process = new Process();

				process.StartInfo.FileName = EmbeddedResourceLoader.GetString(16472);
				process.Start();
			}
			catch
			{

			}
		}

		private void tsbCaptureClick(object sender, EventArgs e)
		{
			// Wired to tsbApply and tsbFolder2; it refreshes the list of open windows, for example
			// after a new target window has been opened.
			ProcessListCbox();
		}



		#endregion



		//色々
		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container, which owns the timer and the tray icon, only when
			// called from Dispose and not from the finalizer.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
			this.FrmTimer = new System.Windows.Forms.Timer(this.components);
			this.tskIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.GbOutput = new System.Windows.Forms.GroupBox();
			this.txtResult = new System.Windows.Forms.TextBox();
			this.cbOutputSelect = new System.Windows.Forms.ComboBox();
			this.lblOutputSelect = new System.Windows.Forms.Label();
			this.cbAutoCopy = new System.Windows.Forms.CheckBox();
			this.GbConfigApp = new System.Windows.Forms.GroupBox();
			this.tbTrans = new System.Windows.Forms.TrackBar();
			this.cbTop = new System.Windows.Forms.CheckBox();
			this.lblTrans = new System.Windows.Forms.Label();
			this.sfdOutFile = new System.Windows.Forms.SaveFileDialog();
			this.GbActiveApp = new System.Windows.Forms.GroupBox();
			this.cbActiveProcess = new System.Windows.Forms.ComboBox();
			this.lblActive = new System.Windows.Forms.Label();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbHeart = new System.Windows.Forms.ToolStripButton();
			this.tsbFolder = new System.Windows.Forms.ToolStripButton();
			this.tsbApply = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbHideApp = new System.Windows.Forms.ToolStripButton();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbHeart2 = new System.Windows.Forms.ToolStripButton();
			this.tsbFolder2 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbCapture = new System.Windows.Forms.ToolStripButton();
			this.tsbExit = new System.Windows.Forms.ToolStripButton();
			this.GbOutput.SuspendLayout();
			this.GbConfigApp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbTrans)).BeginInit();
			this.GbActiveApp.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// FrmTimer
			// 
			this.FrmTimer.Enabled = true;
			this.FrmTimer.Interval = 1;
			this.FrmTimer.Tick += new System.EventHandler(this.FrmTimerTick);
			// 
			// tskIcon
			// 
			this.tskIcon.Text = "Form2TeX";
			this.tskIcon.Visible = true;
			// 
			// GbOutput
			// 
			this.GbOutput.Controls.Add(this.txtResult);
			this.GbOutput.Location = new System.Drawing.Point(12, 33);
			this.GbOutput.Name = "GbOutput";
			this.GbOutput.Size = new System.Drawing.Size(375, 140);
			this.GbOutput.TabIndex = 9;
			this.GbOutput.TabStop = false;
			this.GbOutput.Text = "結果";
			// 
			// txtResult
			// 
			this.txtResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtResult.BackColor = System.Drawing.Color.White;
			this.txtResult.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtResult.Location = new System.Drawing.Point(16, 19);
			this.txtResult.Multiline = true;
			this.txtResult.Name = "txtResult";
			this.txtResult.ReadOnly = true;
			this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtResult.Size = new System.Drawing.Size(346, 107);
			this.txtResult.TabIndex = 1;
			// 
			// cbOutputSelect
			// 
			this.cbOutputSelect.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cbOutputSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOutputSelect.FormattingEnabled = true;
			this.cbOutputSelect.Items.AddRange(new object[] {
									"TeX",
									"OLE"});
			this.cbOutputSelect.Location = new System.Drawing.Point(102, 22);
			this.cbOutputSelect.Name = "cbOutputSelect";
			this.cbOutputSelect.Size = new System.Drawing.Size(111, 21);
			this.cbOutputSelect.TabIndex = 7;
			this.cbOutputSelect.SelectedIndexChanged += new System.EventHandler(this.cbOutputSelectedIndexChanged);
			// 
			// lblOutputSelect
			// 
			this.lblOutputSelect.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lblOutputSelect.AutoSize = true;
			this.lblOutputSelect.Location = new System.Drawing.Point(14, 26);
			this.lblOutputSelect.Name = "lblOutputSelect";
			this.lblOutputSelect.Size = new System.Drawing.Size(58, 13);
			this.lblOutputSelect.TabIndex = 8;
			this.lblOutputSelect.Text = "出力種別：";
			// 
			// cbAutoCopy
			// 
			this.cbAutoCopy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cbAutoCopy.AutoSize = true;
			this.cbAutoCopy.Checked = true;
			this.cbAutoCopy.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAutoCopy.Location = new System.Drawing.Point(228, 24);
			this.cbAutoCopy.Name = "cbAutoCopy";
			this.cbAutoCopy.Size = new System.Drawing.Size(134, 17);
			this.cbAutoCopy.TabIndex = 5;
			this.cbAutoCopy.Text = "クリップボードに転写する";
			this.cbAutoCopy.UseVisualStyleBackColor = true;
			// 
			// GbConfigApp
			// 
			this.GbConfigApp.Controls.Add(this.tbTrans);
			this.GbConfigApp.Controls.Add(this.cbTop);
			this.GbConfigApp.Controls.Add(this.lblTrans);
			this.GbConfigApp.Location = new System.Drawing.Point(12, 272);
			this.GbConfigApp.Name = "GbConfigApp";
			this.GbConfigApp.Size = new System.Drawing.Size(375, 49);
			this.GbConfigApp.TabIndex = 11;
			this.GbConfigApp.TabStop = false;
			this.GbConfigApp.Text = "アプリケーション制御";
			// 
			// tbTrans
			// 
			this.tbTrans.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.tbTrans.AutoSize = false;
			this.tbTrans.Location = new System.Drawing.Point(78, 22);
			this.tbTrans.Maximum = 100;
			this.tbTrans.Minimum = 20;
			this.tbTrans.Name = "tbTrans";
			this.tbTrans.Size = new System.Drawing.Size(177, 20);
			this.tbTrans.TabIndex = 2;
			this.tbTrans.TickStyle = System.Windows.Forms.TickStyle.None;
			this.tbTrans.Value = 100;
			this.tbTrans.Scroll += new System.EventHandler(this.tbTransValueChanged);
			// 
			// cbTop
			// 
			this.cbTop.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cbTop.AutoSize = true;
			this.cbTop.Checked = true;
			this.cbTop.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbTop.Location = new System.Drawing.Point(262, 22);
			this.cbTop.Name = "cbTop";
			this.cbTop.Size = new System.Drawing.Size(96, 17);
			this.cbTop.TabIndex = 1;
			this.cbTop.Text = "ウィンドウ固定";
			this.cbTop.UseVisualStyleBackColor = true;
			this.cbTop.CheckStateChanged += new System.EventHandler(this.cbTopCheckChange);
			// 
			// lblTrans
			// 
			this.lblTrans.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lblTrans.AutoSize = true;
			this.lblTrans.Location = new System.Drawing.Point(13, 23);
			this.lblTrans.Name = "lblTrans";
			this.lblTrans.Size = new System.Drawing.Size(46, 13);
			this.lblTrans.TabIndex = 4;
			this.lblTrans.Text = "透明度：";
			// 
			// sfdOutFile
			// 
			this.sfdOutFile.Filter = "LaTeXファイル|*.tex|すべてのファイル|*.*";
			// 
			// GbActiveApp
			// 
			this.GbActiveApp.Controls.Add(this.cbActiveProcess);
			this.GbActiveApp.Controls.Add(this.lblActive);
			this.GbActiveApp.Controls.Add(this.cbOutputSelect);
			this.GbActiveApp.Controls.Add(this.lblOutputSelect);
			this.GbActiveApp.Controls.Add(this.cbAutoCopy);
			this.GbActiveApp.Location = new System.Drawing.Point(12, 179);
			this.GbActiveApp.Name = "GbActiveApp";
			this.GbActiveApp.Size = new System.Drawing.Size(375, 87);
			this.GbActiveApp.TabIndex = 12;
			this.GbActiveApp.TabStop = false;
			this.GbActiveApp.Text = "アクティブアプリ";
			// 
			// cbActiveProcess
			// 
			this.cbActiveProcess.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbActiveProcess.Enabled = false;
			this.cbActiveProcess.FormattingEnabled = true;
			this.cbActiveProcess.Location = new System.Drawing.Point(102, 54);
			this.cbActiveProcess.Name = "cbActiveProcess";
			this.cbActiveProcess.Size = new System.Drawing.Size(254, 21);
			this.cbActiveProcess.TabIndex = 14;
			// 
			// lblActive
			// 
			this.lblActive.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lblActive.AutoSize = true;
			this.lblActive.Location = new System.Drawing.Point(14, 58);
			this.lblActive.Name = "lblActive";
			this.lblActive.Size = new System.Drawing.Size(84, 13);
			this.lblActive.TabIndex = 13;
			this.lblActive.Text = "転写先プロセス：";
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
			// 
			// tsbHeart
			// 
			this.tsbHeart.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbHeart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbHeart.Image = ((System.Drawing.Image)(resources.GetObject("tsbHeart.Image")));
			this.tsbHeart.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbHeart.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbHeart.Name = "tsbHeart";
			this.tsbHeart.Size = new System.Drawing.Size(23, 25);
			this.tsbHeart.Text = "Helpを見る";
			this.tsbHeart.Click += new System.EventHandler(this.tsbHeartClick);
			// 
			// tsbFolder
			// 
			this.tsbFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbFolder.Image = ((System.Drawing.Image)(resources.GetObject("tsbFolder.Image")));
			this.tsbFolder.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbFolder.Name = "tsbFolder";
			this.tsbFolder.Size = new System.Drawing.Size(25, 25);
			this.tsbFolder.Text = "Helpを見る";
			this.tsbFolder.Click += new System.EventHandler(this.tsbFolderClick);
			// 
			// tsbApply
			// 
			this.tsbApply.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbApply.Image = ((System.Drawing.Image)(resources.GetObject("tsbApply.Image")));
			this.tsbApply.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbApply.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbApply.Name = "tsbApply";
			this.tsbApply.Size = new System.Drawing.Size(25, 25);
			this.tsbApply.Text = "更新する";
			this.tsbApply.Click += new System.EventHandler(this.tsbCaptureClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
			// 
			// tsbHideApp
			// 
			this.tsbHideApp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbHideApp.Image = ((System.Drawing.Image)(resources.GetObject("tsbHideApp.Image")));
			this.tsbHideApp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbHideApp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbHideApp.Name = "tsbHideApp";
			this.tsbHideApp.Size = new System.Drawing.Size(23, 25);
			this.tsbHideApp.Text = "トレイアイコンに格納する";
			this.tsbHideApp.Click += new System.EventHandler(this.tsbHideAppClick);
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.tsbHideApp,
									this.tsbHeart,
									this.tsbFolder,
									this.tsbApply,
									this.tsbExit});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(395, 28);
			this.toolStrip1.TabIndex = 14;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
			// 
			// tsbHeart2
			// 
			this.tsbHeart2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbHeart2.Image = ((System.Drawing.Image)(resources.GetObject("tsbHeart2.Image")));
			this.tsbHeart2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbHeart2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbHeart2.Name = "tsbHeart2";
			this.tsbHeart2.Size = new System.Drawing.Size(25, 25);
			this.tsbHeart2.Text = "Helpを見る";
			this.tsbHeart2.Click += new System.EventHandler(this.tsbHeartClick);
			// 
			// tsbFolder2
			// 
			this.tsbFolder2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbFolder2.Image = ((System.Drawing.Image)(resources.GetObject("tsbFolder2.Image")));
			this.tsbFolder2.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbFolder2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbFolder2.Name = "tsbFolder2";
			this.tsbFolder2.Size = new System.Drawing.Size(25, 25);
			this.tsbFolder2.Text = "更新する";
			this.tsbFolder2.Click += new System.EventHandler(this.tsbCaptureClick);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
			// 
			// tsbCapture
			// 
			this.tsbCapture.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCapture.Image = ((System.Drawing.Image)(resources.GetObject("tsbCapture.Image")));
			this.tsbCapture.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.tsbCapture.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbCapture.Name = "tsbCapture";
			this.tsbCapture.Size = new System.Drawing.Size(23, 25);
			this.tsbCapture.Text = "トレイアイコンに格納する";
			this.tsbCapture.Click += new System.EventHandler(this.tsbFolderClick);
			// 
			// tsbExit
			// 
			this.tsbExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbExit.Image = ((System.Drawing.Image)(resources.GetObject("tsbExit.Image")));
			this.tsbExit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbExit.Name = "tsbExit";
			this.tsbExit.Size = new System.Drawing.Size(23, 22);
			this.tsbExit.Text = "tsbExit";
			this.tsbExit.Click += new System.EventHandler(this.tsbExitClick);
			// 
			// Main
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(395, 330);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.GbActiveApp);
			this.Controls.Add(this.GbConfigApp);
			this.Controls.Add(this.GbOutput);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Main";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Form2TeX";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Main_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Main_FormClosed);
			this.GbOutput.ResumeLayout(false);
			this.GbOutput.PerformLayout();
			this.GbConfigApp.ResumeLayout(false);
			this.GbConfigApp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tbTrans)).EndInit();
			this.GbActiveApp.ResumeLayout(false);
			this.GbActiveApp.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
