/*
 * Dialog that collects the settings of a LaTeX figure or table and passes them all to the main
 * window's InsertFig. In edit mode, ReadFigure first parses an existing environment's source into
 * the fields. The edit flag then tells InsertFig to replace that environment rather than insert a
 * new one. Paths from the constructor and the browse dialog pass through Relative.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class Figure : Form
    {
        MainWindow ma;
        bool edit;
        bool table;

        private IContainer components;
        private Label label1;
        private TextBox txtFile;
        private Button btnBrowse;
        private Label label2;
        private NumericUpDown numWidth;
        private Label label3;
        private ComboBox cbPosition;
        private CheckBox chkCenter;
        private Label label4;
        private TextBox txtCaption;
        private Label label5;
        private TextBox txtShort;
        private Label label6;
        private TextBox txtLabel;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// table selects InsertFig's table form (type 1) instead of a figure. With src the figure
        /// the navigator marked is read back and OK replaces it.
        /// </summary>
        public Figure(string file, string caption, MainWindow m, bool table, string src)
        {
            InitializeComponent();
            ma = m;
            this.table = table;
            txtFile.Text = Relative(file);
            txtCaption.Text = caption;
            // Index 0 is the empty entry, so a new figure gets no position letters unless the user
            // chooses one.
            cbPosition.SelectedIndex = 0;
            // ReadFigure runs after the defaults above, so the values it parses override them.
            edit = src != null;
            if (edit)
                ReadFigure(src);
        }

        void ReadFigure(string src)
        {
            // The source decides the kind, overriding the table argument given to the constructor.
            table = src.Contains("\\begin{table}");
            Match p = Regex.Match(src, @"\\begin\{figure\}\[([^\]]*)\]");
            if (p.Success)
            {
                // InsertFig appends "!h" to the chosen letters.
                string pos = p.Groups[1].Value;
                // For example "t!h" gives "t"; a value without the suffix is taken as it stands.
                cbPosition.Text = pos.EndsWith("!h") ? pos.Substring(0, pos.Length - 2) : pos;
            }
            chkCenter.Checked = src.Contains("\\centering");
            string file = Table.Arg(src, "\\includegraphics");
            if (file != null)
                txtFile.Text = file;
            Match w = Regex.Match(src, @"width=([0-9.]+)\\textwidth");
            if (w.Success)
                numWidth.Value = Math.Min(Math.Max(decimal.Parse(w.Groups[1].Value, CultureInfo.InvariantCulture), numWidth.Minimum), numWidth.Maximum);
            Match s = Regex.Match(src, @"\\caption\[([^\]]*)\]");
            if (s.Success)
                txtShort.Text = s.Groups[1].Value;
            // A non-null result replaces the caption passed to the constructor.
            string cap = Table.Arg(src, "\\caption");
            if (cap != null)
                txtCaption.Text = cap;
            // When addTypesToLabel is set, the "fig:" prefix is dropped for display, so "fig:map"
            // shows as "map".
            Match l = Regex.Match(src, @"\\label\{([^}]*)\}");
            if (l.Success)
                txtLabel.Text = ma.addTypesToLabel && l.Groups[1].Value.StartsWith("fig:") ? l.Groups[1].Value.Substring(4) : l.Groups[1].Value;
        }

        /// <summary>
        /// A full path becomes relative to the active document's folder, as LaTeX resolves it.
        /// </summary>
        string Relative(string file)
        {
            // The path stays as given when it is empty or already relative, or when there is no
            // active document with a file name to resolve against.
            if (file == "" || !Path.IsPathRooted(file) || ma.ActiveEditorForm == null || ma.ActiveEditorForm.fileName == null)
                return file;
            return MainWindow.EvaluateRelativePath(Path.GetDirectoryName(ma.ActiveEditorForm.fileName), file);
        }

        void BtnBrowseClick(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog() { Filter = "Bilder (*.png;*.jpg;*.pdf;*.eps)|*.png;*.jpg;*.jpeg;*.pdf;*.eps|Alle Dateien (*.*)|*.*" };
            if (dlg.ShowDialog() == DialogResult.OK)
                txtFile.Text = Relative(dlg.FileName);
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // The width is formatted with the invariant culture, so 0.8 is written "0.8" whatever
            // the system locale, matching the invariant parse in ReadFigure.
            ma.InsertFig(txtFile.Text, txtCaption.Text, txtShort.Text, numWidth.Value.ToString(CultureInfo.InvariantCulture), txtLabel.Text, cbPosition.Text, chkCenter.Checked, table ? 1 : 0, edit);
            DialogResult = DialogResult.OK;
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
            txtFile = new TextBox();
            btnBrowse = new Button();
            label2 = new Label();
            numWidth = new NumericUpDown();
            label3 = new Label();
            cbPosition = new ComboBox();
            chkCenter = new CheckBox();
            label4 = new Label();
            txtCaption = new TextBox();
            label5 = new Label();
            txtShort = new TextBox();
            label6 = new Label();
            txtLabel = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            ((ISupportInitialize)numWidth).BeginInit();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Datei:";

            txtFile.Location = new System.Drawing.Point(100, 12);
            txtFile.Name = "txtFile";
            txtFile.Size = new System.Drawing.Size(225, 20);
            txtFile.TabIndex = 0;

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
            label2.Text = "Breite (\\textwidth):";

            numWidth.DecimalPlaces = 2;
            numWidth.Increment = 0.05m;
            numWidth.Location = new System.Drawing.Point(120, 39);
            numWidth.Maximum = 2;
            numWidth.Minimum = 0.05m;
            numWidth.Name = "numWidth";
            numWidth.Size = new System.Drawing.Size(60, 20);
            numWidth.TabIndex = 2;
            numWidth.Value = 0.8m;

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 69);
            label3.Name = "label3";
            label3.Text = "Position:";

            cbPosition.Items.AddRange(new object[] { "", "t", "b", "p" });
            cbPosition.Location = new System.Drawing.Point(100, 66);
            cbPosition.Name = "cbPosition";
            cbPosition.Size = new System.Drawing.Size(80, 21);
            cbPosition.TabIndex = 3;

            chkCenter.AutoSize = true;
            chkCenter.Checked = true;
            chkCenter.Location = new System.Drawing.Point(200, 68);
            chkCenter.Name = "chkCenter";
            chkCenter.TabIndex = 4;
            chkCenter.Text = "Zentrieren";
            chkCenter.UseVisualStyleBackColor = true;

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(12, 96);
            label4.Name = "label4";
            label4.Text = "Beschriftung:";

            txtCaption.Location = new System.Drawing.Point(100, 93);
            txtCaption.Name = "txtCaption";
            txtCaption.Size = new System.Drawing.Size(260, 20);
            txtCaption.TabIndex = 5;

            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(12, 122);
            label5.Name = "label5";
            label5.Text = "Kurzform:";

            txtShort.Location = new System.Drawing.Point(100, 119);
            txtShort.Name = "txtShort";
            txtShort.Size = new System.Drawing.Size(260, 20);
            txtShort.TabIndex = 6;

            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(12, 148);
            label6.Name = "label6";
            label6.Text = "Label:";

            txtLabel.Location = new System.Drawing.Point(100, 145);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new System.Drawing.Size(260, 20);
            txtLabel.TabIndex = 7;

            btnOk.Location = new System.Drawing.Point(285, 180);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 8;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 180);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 9;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 215);
            this.Controls.Add(label1);
            this.Controls.Add(txtFile);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(label2);
            this.Controls.Add(numWidth);
            this.Controls.Add(label3);
            this.Controls.Add(cbPosition);
            this.Controls.Add(chkCenter);
            this.Controls.Add(label4);
            this.Controls.Add(txtCaption);
            this.Controls.Add(label5);
            this.Controls.Add(txtShort);
            this.Controls.Add(label6);
            this.Controls.Add(txtLabel);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Figure";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Abbildung";
            ((ISupportInitialize)numWidth).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
