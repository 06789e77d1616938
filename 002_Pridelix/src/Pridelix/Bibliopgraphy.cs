/*
 * Lets the user choose a BibTeX file and a style, then passes both to MainWindow.InsertBib. Files
 * beside the active document are preloaded, and a browsed file is made relative to that document's
 * folder. The file box is editable, so any typed path is accepted too.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class Bibliopgraphy : Form
    {
        MainWindow ma;
        string docDir;

        private IContainer components;
        private Label label1;
        private ComboBox cbFile;
        private Button btnBrowse;
        private Label label2;
        private ComboBox cbStyle;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Offers the .bib files beside the active document; a file chosen elsewhere is written
        /// relative to the document's folder.
        /// </summary>
        public Bibliopgraphy(MainWindow m)
        {
            InitializeComponent();
            ma = m;
            // With no active document or an unsaved one, docDir stays null, so no files are
            // listed. In that case the browse dialog opens at its default folder and keeps the
            // full path.
            if (ma.ActiveEditorForm != null && ma.ActiveEditorForm.fileName != null)
            {
                docDir = Path.GetDirectoryName(ma.ActiveEditorForm.fileName);
                // Only the document's own folder is searched, not its subfolders.
                foreach (string f in Directory.GetFiles(docDir, "*.bib"))
                    cbFile.Items.Add(Path.GetFileName(f));
                if (cbFile.Items.Count > 0)
                    cbFile.SelectedIndex = 0;
            }
            // Index 0 selects "plain". The style box is editable, so its Text can also hold a
            // typed style.
            cbStyle.SelectedIndex = 0;
        }

        void BtnBrowseClick(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog() { Filter = "BibTeX (*.bib)|*.bib", InitialDirectory = docDir };
            // Cancelling the file dialog leaves the file box unchanged.
            if (dlg.ShowDialog() == DialogResult.OK)
                cbFile.Text = docDir != null ? MainWindow.EvaluateRelativePath(docDir, dlg.FileName) : dlg.FileName;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // Backslashes become forward slashes, so "sub\refs" becomes "sub/refs" before the
            // extension check.
            string file = cbFile.Text.Trim().Replace("\\", "/");
            if (file == "")
            {
                cbFile.Select();
                return;
            }
            // InsertBib cuts the extension off and needs one to cut.
            if (Path.GetExtension(file) == "")
                file += ".bib";
            // The style goes in as the box's text, so it may be a style that is not in the list.
            ma.InsertBib(file, cbStyle.Text);
            Close();
        }

        void BtnCancelClick(object sender, EventArgs e)
        {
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

        private void InitializeComponent()
        {
            label1 = new Label();
            cbFile = new ComboBox();
            btnBrowse = new Button();
            label2 = new Label();
            cbStyle = new ComboBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Datei:";

            cbFile.Location = new System.Drawing.Point(80, 12);
            cbFile.Name = "cbFile";
            cbFile.Size = new System.Drawing.Size(245, 21);
            cbFile.TabIndex = 0;

            btnBrowse.Location = new System.Drawing.Point(331, 11);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(29, 23);
            btnBrowse.TabIndex = 1;
            btnBrowse.Text = "...";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += new EventHandler(BtnBrowseClick);

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 42);
            label2.Name = "label2";
            label2.Text = "Stil:";

            cbStyle.Items.AddRange(new object[] { "plain", "unsrt", "alpha", "abbrv", "ieeetr", "acm", "siam", "apalike" });
            cbStyle.Location = new System.Drawing.Point(80, 39);
            cbStyle.Name = "cbStyle";
            cbStyle.Size = new System.Drawing.Size(150, 21);
            cbStyle.TabIndex = 2;

            btnOk.Location = new System.Drawing.Point(285, 76);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 3;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 76);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 111);
            this.Controls.Add(label1);
            this.Controls.Add(cbFile);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(label2);
            this.Controls.Add(cbStyle);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Bibliopgraphy";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Literaturverzeichnis";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
