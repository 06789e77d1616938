/*
 * Gathers a title, author and date in a small fixed dialog and, on OK or Enter, hands MainWindow
 * one block of \title, \author and \date lines closed by \maketitle; Cancel or Escape only closes
 * it. The date field starts as \today, so LaTeX prints the date the document is built unless the
 * user changes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class Title : Form
    {
        MainWindow ma;

        private IContainer components;
        private Label label1;
        private TextBox txtTitle;
        private Label label2;
        private TextBox txtAuthor;
        private Label label3;
        private TextBox txtDate;
        private Button btnOk;
        private Button btnCancel;

        public Title(MainWindow m)
        {
            InitializeComponent();
            ma = m;
        }

        /// <summary>
        /// Empty fields are left out; \maketitle is always written. InsertTitle puts the block
        /// right after \begin{document}.
        /// </summary>
        void BtnOkClick(object sender, EventArgs e)
        {
            string s = "";
            // Field text goes in as typed: for the title "Bericht", an empty author and the
            // default date, the block is \title{Bericht}, \date{\today} and \maketitle, each
            // followed by CRLF.
            if (txtTitle.Text != "")
                s += "\\title{" + txtTitle.Text + "}\r\n";
            if (txtAuthor.Text != "")
                s += "\\author{" + txtAuthor.Text + "}\r\n";
            if (txtDate.Text != "")
                s += "\\date{" + txtDate.Text + "}\r\n";
            ma.InsertTitle(s + "\\maketitle\r\n");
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
            txtTitle = new TextBox();
            label2 = new Label();
            txtAuthor = new TextBox();
            label3 = new Label();
            txtDate = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Titel:";

            txtTitle.Location = new System.Drawing.Point(80, 12);
            txtTitle.Name = "txtTitle";
            txtTitle.Size = new System.Drawing.Size(280, 20);
            txtTitle.TabIndex = 0;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 41);
            label2.Name = "label2";
            label2.Text = "Autor:";

            txtAuthor.Location = new System.Drawing.Point(80, 38);
            txtAuthor.Name = "txtAuthor";
            txtAuthor.Size = new System.Drawing.Size(280, 20);
            txtAuthor.TabIndex = 1;

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 67);
            label3.Name = "label3";
            label3.Text = "Datum:";

            txtDate.Location = new System.Drawing.Point(80, 64);
            txtDate.Name = "txtDate";
            txtDate.Size = new System.Drawing.Size(280, 20);
            txtDate.TabIndex = 2;
            txtDate.Text = "\\today";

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
            this.Controls.Add(txtTitle);
            this.Controls.Add(label2);
            this.Controls.Add(txtAuthor);
            this.Controls.Add(label3);
            this.Controls.Add(txtDate);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "Title";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Titel einfügen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
