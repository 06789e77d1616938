/*
 * Dialog for typing a matrix cell by cell and passing it to the main window's InsertMatrix. The
 * number boxes resize the grid through NumChanged. For an existing matrix, the delimiter and the
 * cell text are first read back from its LaTeX.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class MatrixInsert : Form
    {
        MainWindow ma;
        bool edit;

        private IContainer components;
        private DataGridView grid;
        private Label label1;
        private NumericUpDown numRows;
        private Label label2;
        private NumericUpDown numCols;
        private Label label3;
        private ComboBox cbType;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// With src the matrix the navigator marked is read back and OK replaces it. The type
        /// index is the delimiter InsertMatrix writes: none, braces, brackets, parentheses.
        /// </summary>
        public MatrixInsert(MainWindow m, string src)
        {
            InitializeComponent();
            ma = m;
            NumChanged(null, null);
            cbType.SelectedIndex = 0;
            edit = src != null;
            if (edit)
            {
                // The first match in the order braces, brackets, parentheses wins; text with none
                // of them keeps index 0.
                if (src.Contains("\\left\\{"))
                    cbType.SelectedIndex = 1;
                else if (src.Contains("\\left["))
                    cbType.SelectedIndex = 2;
                else if (src.Contains("\\left("))
                    cbType.SelectedIndex = 3;
                // The cells start after the 14 characters of \begin{matrix}: in
                // \left(\begin{matrix}a&b\end{matrix}\right) start becomes 20 and a&b is passed
                // on. A missing marker widens the span to offset 0 or to the end of the text.
                int start = src.IndexOf("\\begin{matrix}");
                start = start == -1 ? 0 : start + 14;
                int end = src.IndexOf("\\end{matrix}", start);
                Table.Fill(grid, numRows, numCols, Table.Rows(end == -1 ? src.Substring(start) : src.Substring(start, end - start)));
            }
        }

        void NumChanged(object sender, EventArgs e)
        {
            // Shrinking drops rows or columns from the end together with their contents.
            grid.ColumnCount = (int)numCols.Value;
            grid.RowCount = (int)numRows.Value;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // Commits the cell still being edited, so its value is in the grid when InsertMatrix
            // reads it.
            grid.EndEdit();
            ma.InsertMatrix(grid, cbType.SelectedIndex, edit);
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
            grid = new DataGridView();
            label1 = new Label();
            numRows = new NumericUpDown();
            label2 = new Label();
            numCols = new NumericUpDown();
            label3 = new Label();
            cbType = new ComboBox();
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
            grid.Size = new System.Drawing.Size(348, 150);
            grid.TabIndex = 0;

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 175);
            label1.Name = "label1";
            label1.Text = "Zeilen:";

            numRows.Location = new System.Drawing.Point(70, 172);
            numRows.Maximum = 50;
            numRows.Minimum = 1;
            numRows.Name = "numRows";
            numRows.Size = new System.Drawing.Size(50, 20);
            numRows.TabIndex = 1;
            numRows.Value = 2;
            numRows.ValueChanged += new EventHandler(NumChanged);

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(140, 175);
            label2.Name = "label2";
            label2.Text = "Spalten:";

            numCols.Location = new System.Drawing.Point(200, 172);
            numCols.Maximum = 50;
            numCols.Minimum = 1;
            numCols.Name = "numCols";
            numCols.Size = new System.Drawing.Size(50, 20);
            numCols.TabIndex = 2;
            numCols.Value = 2;
            numCols.ValueChanged += new EventHandler(NumChanged);

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 202);
            label3.Name = "label3";
            label3.Text = "Klammern:";

            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.Items.AddRange(new object[] { "Keine", "{ }", "[ ]", "( )" });
            cbType.Location = new System.Drawing.Point(70, 199);
            cbType.Name = "cbType";
            cbType.Size = new System.Drawing.Size(100, 21);
            cbType.TabIndex = 3;

            btnOk.Location = new System.Drawing.Point(285, 236);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 236);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 271);
            this.Controls.Add(grid);
            this.Controls.Add(label1);
            this.Controls.Add(numRows);
            this.Controls.Add(label2);
            this.Controls.Add(numCols);
            this.Controls.Add(label3);
            this.Controls.Add(cbType);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "MatrixInsert";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Matrix";
            ((ISupportInitialize)grid).EndInit();
            ((ISupportInitialize)numRows).EndInit();
            ((ISupportInitialize)numCols).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
