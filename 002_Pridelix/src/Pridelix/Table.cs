/*
 * Lets the user lay out a LaTeX table in a grid, then passes the grid and the chosen options to
 * the main window's InsertTable. The constructor sizes the grid to the default counts, sets the
 * default choices, and then either parses existing table source or fills the grid from
 * tab-separated clipboard text. During parsing, Arg pulls out brace arguments, Rows splits the
 * tabular body into cells, and Fill sets the size boxes before it writes cell values. OK commits
 * any open cell edit before anything is read from the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
    public sealed class Table : Form
    {
        /// <summary>
        /// Supplies the addTypesToLabel setting and receives the finished table through
        /// InsertTable.
        /// </summary>
        MainWindow ma;
        /// <summary>
        /// Set when the dialog was opened with source text, and passed on to InsertTable.
        /// </summary>
        bool edit;

        private IContainer components;
        private DataGridView grid;
        private Label label1;
        private NumericUpDown numRows;
        private Label label2;
        private NumericUpDown numCols;
        private Label label3;
        private ComboBox cbBorder;
        private Label label4;
        private ComboBox cbAlign;
        private Label label5;
        private TextBox txtSpecial;
        private Label label6;
        private ComboBox cbSize;
        private Label label7;
        private ComboBox cbPosition;
        private CheckBox chkCenter;
        private Label label8;
        private TextBox txtCaption;
        private Label label9;
        private TextBox txtLabel;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// With fill the grid starts filled: from src, the table the navigator marked (OK then
        /// replaces it), or without src from the clipboard's text, one row per line and one cell
        /// per tab.
        /// </summary>
        public Table(MainWindow m, bool fill, string src)
        {
            InitializeComponent();
            ma = m;
            // ValueChanged fires only when a value actually changes, so the grid must already
            // match the default 3 by 3 in case Fill sets those same counts.
            NumChanged(null, null);
            // cbSize has no designer items, so index 0 selects this entry.
            cbSize.Items.Add(Language.ioManager.GetString("format"));
            cbSize.SelectedIndex = 0;
            // Index 3 is the fourth border entry, the one ReadTable yields when both \hline and a
            // bar are present.
            cbBorder.SelectedIndex = 3;
            cbAlign.SelectedIndex = 0;
            cbPosition.SelectedIndex = 0;
            edit = src != null;
            if (edit)
                ReadTable(src);
            else if (fill && Clipboard.ContainsText())
            {
                List<string[]> rows = new List<string[]>();
                // Removing CR and trailing newlines keeps an empty last row out; "a\tb\r\nc\r\n"
                // gives rows [a,b] and [c], so the grid becomes 2 by 2.
                foreach (string line in Clipboard.GetText().Replace("\r", "").TrimEnd('\n').Split('\n'))
                    rows.Add(line.Split('\t'));
                Fill(grid, numRows, numCols, rows);
            }
        }

        void ReadTable(string src)
        {
            Match p = Regex.Match(src, @"\\begin\{table\}\[([^\]]*)\]");
            if (p.Success)
                cbPosition.Text = p.Groups[1].Value;
            chkCenter.Checked = src.Contains("\\centering");
            string spec = Arg(src, "\\begin{tabular}");
            if (spec != null)
            {
                // The rows start after the brace that closes the column specification.
                int start = src.IndexOf('{', src.IndexOf("\\begin{tabular}") + 15) + spec.Length + 2;
                int end = src.IndexOf("\\end{tabular}", start);
                if (end != -1)
                    Fill(grid, numRows, numCols, Rows(src.Substring(start, end - start)));
                // InsertTable writes the size on the first line of the column specification.
                int nl = spec.IndexOf('\n');
                if (nl != -1)
                {
                    // A non-empty first line becomes the size, and the spec then continues from
                    // the next line.
                    if (spec.Substring(0, nl).Trim() != "")
                        cbSize.Text = spec.Substring(0, nl).Trim();
                    spec = spec.Substring(nl + 1).Trim();
                    // This resource string is removed only when it is non-empty and leads the
                    // spec, before the border and alignment checks.
                    string pre = StringResources.fc(13369).Trim();
                    if (pre != "" && spec.StartsWith(pre))
                        spec = spec.Substring(pre.Length).Trim();
                }
                // \hline adds 1 and a bar adds 2, so "|l|c|" with \hline gives 3.
                cbBorder.SelectedIndex = (src.Contains("\\hline") ? 1 : 0) + (spec.Contains("|") ? 2 : 0);
                Match a = Regex.Match(spec, "[lcr]");
                if (a.Success)
                    cbAlign.SelectedIndex = "lcr".IndexOf(a.Value);
                // Specs that are not plain l/c/r letters with optional bars go to the free-format
                // box; "p{3cm}l" goes there, while "|l|c|" does not.
                if (!Regex.IsMatch(spec, @"^\|?([lcr]\|?)+$"))
                    txtSpecial.Text = spec;
            }
            string cap = Arg(src, "\\caption");
            if (cap != null)
                txtCaption.Text = cap;
            Match l = Regex.Match(src, @"\\label\{([^}]*)\}");
            if (l.Success)
            {
                string label = l.Groups[1].Value;
                // The prefix is stripped only while the main window's addTypesToLabel is set.
                if (ma.addTypesToLabel && label.StartsWith(StringResources.fc(13511)))
                    label = label.Substring(StringResources.fc(13511).Length);
                txtLabel.Text = label;
            }
        }

        /// <summary>
        /// The text inside the first brace group after cmd, braces nested in it kept; null when cmd
        /// or the group is missing.
        /// </summary>
        internal static string Arg(string src, string cmd)
        {
            int i = src.IndexOf(cmd);
            if (i == -1)
                return null;
            i = src.IndexOf('{', i + cmd.Length);
            if (i == -1)
                return null;
            // Counting depth keeps inner groups: for "\caption{A {b} c}" the result is "A {b} c".
            // An unclosed group runs to the end and yields null.
            int depth = 0;
            for (int j = i; j < src.Length; j++)
            {
                if (src[j] == '{')
                    depth++;
                else if (src[j] == '}' && --depth == 0)
                    return src.Substring(i + 1, j - i - 1);
            }
            return null;
        }

        /// <summary>
        /// Splits a tabular or matrix body into rows at \\ and cells at &amp;; \hline and blank
        /// rows are dropped.
        /// </summary>
        internal static List<string[]> Rows(string body)
        {
            List<string[]> rows = new List<string[]>();
            // The separator is the two-character LaTeX row break. The empty piece after a final
            // one is then skipped as blank.
            foreach (string row in body.Replace("\\hline", "").Split(new string[] { "\\\\" }, StringSplitOptions.None))
            {
                if (row.Trim() == "")
                    continue;
                string[] cells = row.Split('&');
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = cells[i].Trim();
                rows.Add(cells);
            }
            return rows;
        }

        /// <summary>
        /// Sets the size boxes, whose change handler resizes the grid, then the cells.
        /// </summary>
        internal static void Fill(DataGridView grid, NumericUpDown numRows, NumericUpDown numCols, List<string[]> rows)
        {
            // Starting at 1 keeps at least one column for an empty list. Rows are clamped to 100
            // and columns to 50 by the box maxima.
            int cols = 1;
            foreach (string[] r in rows)
                cols = Math.Max(cols, r.Length);
            numCols.Value = Math.Min(cols, numCols.Maximum);
            numRows.Value = Math.Min(Math.Max(rows.Count, 1), numRows.Maximum);
            // Both bounds drop cells beyond the clamped grid, and short rows leave their remaining
            // cells untouched.
            for (int i = 0; i < rows.Count && i < grid.RowCount; i++)
                for (int j = 0; j < rows[i].Length && j < grid.ColumnCount; j++)
                    grid.Rows[i].Cells[j].Value = rows[i][j];
        }

        void NumChanged(object sender, EventArgs e)
        {
            grid.ColumnCount = (int)numCols.Value;
            grid.RowCount = (int)numRows.Value;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // Commits the cell being edited so its text is in the grid before InsertTable reads
            // it. A blank free-format box is passed as null.
            grid.EndEdit();
            ma.InsertTable(grid, cbBorder.SelectedIndex, cbAlign.SelectedIndex, txtCaption.Text, txtLabel.Text, cbPosition.Text, cbSize.Text, chkCenter.Checked, txtSpecial.Text.Trim() == "" ? null : txtSpecial.Text.Trim(), edit);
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

        /// <summary>
        /// AllowUserToAddRows is off, so the grid's row count always equals numRows.
        /// </summary>
        private void InitializeComponent()
        {
            grid = new DataGridView();
            label1 = new Label();
            numRows = new NumericUpDown();
            label2 = new Label();
            numCols = new NumericUpDown();
            label3 = new Label();
            cbBorder = new ComboBox();
            label4 = new Label();
            cbAlign = new ComboBox();
            label5 = new Label();
            txtSpecial = new TextBox();
            label6 = new Label();
            cbSize = new ComboBox();
            label7 = new Label();
            cbPosition = new ComboBox();
            chkCenter = new CheckBox();
            label8 = new Label();
            txtCaption = new TextBox();
            label9 = new Label();
            txtLabel = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            ((ISupportInitialize)grid).BeginInit();
            ((ISupportInitialize)numRows).BeginInit();
            ((ISupportInitialize)numCols).BeginInit();
            this.SuspendLayout();

            grid.AllowUserToAddRows = false;
            grid.Location = new System.Drawing.Point(12, 12);
            grid.Name = "grid";
            grid.RowHeadersVisible = false;
            grid.Size = new System.Drawing.Size(460, 180);
            grid.TabIndex = 0;

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 205);
            label1.Name = "label1";
            label1.Text = "Zeilen:";

            numRows.Location = new System.Drawing.Point(90, 202);
            numRows.Maximum = 100;
            numRows.Minimum = 1;
            numRows.Name = "numRows";
            numRows.Size = new System.Drawing.Size(50, 20);
            numRows.TabIndex = 1;
            numRows.Value = 3;
            numRows.ValueChanged += new EventHandler(NumChanged);

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(160, 205);
            label2.Name = "label2";
            label2.Text = "Spalten:";

            numCols.Location = new System.Drawing.Point(220, 202);
            numCols.Maximum = 50;
            numCols.Minimum = 1;
            numCols.Name = "numCols";
            numCols.Size = new System.Drawing.Size(50, 20);
            numCols.TabIndex = 2;
            numCols.Value = 3;
            numCols.ValueChanged += new EventHandler(NumChanged);

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 232);
            label3.Name = "label3";
            label3.Text = "Rahmen:";

            cbBorder.DropDownStyle = ComboBoxStyle.DropDownList;
            cbBorder.Items.AddRange(new object[] { "Keiner", "Waagrechte Linien", "Senkrechte Linien", "Alle Linien" });
            cbBorder.Location = new System.Drawing.Point(90, 229);
            cbBorder.Name = "cbBorder";
            cbBorder.Size = new System.Drawing.Size(140, 21);
            cbBorder.TabIndex = 3;

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(250, 232);
            label4.Name = "label4";
            label4.Text = "Ausrichtung:";

            cbAlign.DropDownStyle = ComboBoxStyle.DropDownList;
            cbAlign.Items.AddRange(new object[] { "Links", "Zentriert", "Rechts" });
            cbAlign.Location = new System.Drawing.Point(332, 229);
            cbAlign.Name = "cbAlign";
            cbAlign.Size = new System.Drawing.Size(140, 21);
            cbAlign.TabIndex = 4;

            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(12, 259);
            label5.Name = "label5";
            label5.Text = "Spaltenformat:";

            txtSpecial.Location = new System.Drawing.Point(90, 256);
            txtSpecial.Name = "txtSpecial";
            txtSpecial.Size = new System.Drawing.Size(140, 20);
            txtSpecial.TabIndex = 5;

            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(250, 259);
            label6.Name = "label6";
            label6.Text = "Größe:";

            cbSize.Location = new System.Drawing.Point(332, 256);
            cbSize.Name = "cbSize";
            cbSize.Size = new System.Drawing.Size(140, 21);
            cbSize.TabIndex = 6;

            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(12, 286);
            label7.Name = "label7";
            label7.Text = "Position:";

            cbPosition.Items.AddRange(new object[] { "h", "t", "b", "p", "H", "htbp" });
            cbPosition.Location = new System.Drawing.Point(90, 283);
            cbPosition.Name = "cbPosition";
            cbPosition.Size = new System.Drawing.Size(140, 21);
            cbPosition.TabIndex = 7;

            chkCenter.AutoSize = true;
            chkCenter.Checked = true;
            chkCenter.Location = new System.Drawing.Point(253, 285);
            chkCenter.Name = "chkCenter";
            chkCenter.TabIndex = 8;
            chkCenter.Text = "Zentrieren";
            chkCenter.UseVisualStyleBackColor = true;

            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(12, 313);
            label8.Name = "label8";
            label8.Text = "Beschriftung:";

            txtCaption.Location = new System.Drawing.Point(90, 310);
            txtCaption.Name = "txtCaption";
            txtCaption.Size = new System.Drawing.Size(382, 20);
            txtCaption.TabIndex = 9;

            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(12, 339);
            label9.Name = "label9";
            label9.Text = "Label:";

            txtLabel.Location = new System.Drawing.Point(90, 336);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new System.Drawing.Size(382, 20);
            txtLabel.TabIndex = 10;

            btnOk.Location = new System.Drawing.Point(397, 372);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 11;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 372);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 12;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(484, 407);
            this.Controls.Add(grid);
            this.Controls.Add(label1);
            this.Controls.Add(numRows);
            this.Controls.Add(label2);
            this.Controls.Add(numCols);
            this.Controls.Add(label3);
            this.Controls.Add(cbBorder);
            this.Controls.Add(label4);
            this.Controls.Add(cbAlign);
            this.Controls.Add(label5);
            this.Controls.Add(txtSpecial);
            this.Controls.Add(label6);
            this.Controls.Add(cbSize);
            this.Controls.Add(label7);
            this.Controls.Add(cbPosition);
            this.Controls.Add(chkCenter);
            this.Controls.Add(label8);
            this.Controls.Add(txtCaption);
            this.Controls.Add(label9);
            this.Controls.Add(txtLabel);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Table";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Tabelle";
            ((ISupportInitialize)grid).EndInit();
            ((ISupportInitialize)numRows).EndInit();
            ((ISupportInitialize)numCols).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
