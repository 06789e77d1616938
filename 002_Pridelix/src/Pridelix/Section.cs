/*
 * Dialog for inserting a heading or editing the one the navigator marked. The constructor strips
 * from the navigator's title and label what InsertSection and the list added, so the boxes show
 * only what the user typed. OK passes the level name, title, label and edit flag to InsertSection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class Section : Form
    {
        MainWindow ma;
        bool edit;

        private IContainer components;
        private Label label1;
        private ComboBox cbLevel;
        private Label label2;
        private TextBox txtTitle;
        private Label label3;
        private TextBox txtLabel;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// level is the index into the heading commands, from \part (0) to \subparagraph (6).
        /// With a title given the dialog edits the heading the navigator has marked.
        /// </summary>
        public Section(MainWindow m, int level, string label, string title)
        {
            InitializeComponent();
            ma = m;
            cbLevel.SelectedIndex = level;
            // A title is only passed for an existing heading, so it also decides whether OK
            // replaces a heading or inserts a new one.
            edit = title != null;
            if (label != null)
            {
                // The navigator's title still holds the \label that InsertSection put inside the
                // braces and the " (Label: ...)" that ListItem.Text adds, and the label the prefix it added.
                if (title != null)
                    title = title.Replace("\\label{" + label + "}", "").Replace(" (Label: " + label + ")", "");
                // With type prefixes on, sec: is cut off again, so sec:intro shows as intro; other
                // labels stay whole.
                if (ma.addTypesToLabel && label.StartsWith("sec:"))
                    label = label.Substring(4);
                txtLabel.Text = label;
            }
            if (title != null)
                txtTitle.Text = title;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // The item text is the command name without its backslash, from part to subparagraph.
            ma.InsertSection(cbLevel.SelectedItem.ToString(), txtTitle.Text, txtLabel.Text, edit);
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
            cbLevel = new ComboBox();
            label2 = new Label();
            txtTitle = new TextBox();
            label3 = new Label();
            txtLabel = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Ebene:";

            cbLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLevel.Items.AddRange(new object[] { "part", "chapter", "section", "subsection", "subsubsection", "paragraph", "subparagraph" });
            cbLevel.Location = new System.Drawing.Point(80, 12);
            cbLevel.Name = "cbLevel";
            cbLevel.Size = new System.Drawing.Size(150, 21);
            cbLevel.TabIndex = 0;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 42);
            label2.Name = "label2";
            label2.Text = "Titel:";

            txtTitle.Location = new System.Drawing.Point(80, 39);
            txtTitle.Name = "txtTitle";
            txtTitle.Size = new System.Drawing.Size(280, 20);
            txtTitle.TabIndex = 1;

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 68);
            label3.Name = "label3";
            label3.Text = "Label:";

            txtLabel.Location = new System.Drawing.Point(80, 65);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new System.Drawing.Size(280, 20);
            txtLabel.TabIndex = 2;

            btnOk.Location = new System.Drawing.Point(285, 100);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 3;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 100);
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
            ClientSize = new System.Drawing.Size(372, 135);
            this.Controls.Add(label1);
            this.Controls.Add(cbLevel);
            this.Controls.Add(label2);
            this.Controls.Add(txtTitle);
            this.Controls.Add(label3);
            this.Controls.Add(txtLabel);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Section";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Überschrift";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
