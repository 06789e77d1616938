/*
 * Collects an environment's name, kind, begin code, end code and description. OK hands them to
 * MainWindow.InsertEnvironment, and an empty name keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class AddEnvironment : Form
    {
        MainWindow ma;

        private IContainer components;
        private Label label1;
        private TextBox txtName;
        private Label label2;
        private ComboBox cbType;
        private Label label3;
        private TextBox txtBefore;
        private Label label4;
        private TextBox txtAfter;
        private Label label5;
        private TextBox txtDescription;
        private Button btnOk;
        private Button btnCancel;

        public AddEnvironment(MainWindow m)
        {
            InitializeComponent();
            ma = m;
            // Index 0 is "\newenvironment", the first item.
            cbType.SelectedIndex = 0;
        }

        /// <summary>
        /// The combo box order is the type number InsertEnvironment takes: new, renew, provide.
        /// </summary>
        void BtnOkClick(object sender, EventArgs e)
        {
            // Only whitespace is trimmed, so a leading backslash stays part of the name.
            string name = txtName.Text.Trim();
            if (name == "")
            {
                txtName.Select();
                return;
            }
            // The begin, end and description texts are passed exactly as typed, without trimming.
            ma.InsertEnvironment(name, txtDescription.Text, txtBefore.Text, txtAfter.Text, cbType.SelectedIndex);
            // Cancel skips this, so a modal caller sees Cancel when nothing was inserted.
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
            txtName = new TextBox();
            label2 = new Label();
            cbType = new ComboBox();
            label3 = new Label();
            txtBefore = new TextBox();
            label4 = new Label();
            txtAfter = new TextBox();
            label5 = new Label();
            txtDescription = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 15);
            label1.Name = "label1";
            label1.Text = "Name:";

            txtName.Location = new System.Drawing.Point(110, 12);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(250, 20);
            txtName.TabIndex = 0;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 41);
            label2.Name = "label2";
            label2.Text = "Art:";

            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.Items.AddRange(new object[] { "\\newenvironment", "\\renewenvironment", "\\provideenvironment" });
            cbType.Location = new System.Drawing.Point(110, 38);
            cbType.Name = "cbType";
            cbType.Size = new System.Drawing.Size(150, 21);
            cbType.TabIndex = 1;

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 68);
            label3.Name = "label3";
            label3.Text = "Anfang:";

            txtBefore.Location = new System.Drawing.Point(110, 65);
            txtBefore.Multiline = true;
            txtBefore.Name = "txtBefore";
            txtBefore.ScrollBars = ScrollBars.Vertical;
            txtBefore.Size = new System.Drawing.Size(250, 50);
            txtBefore.TabIndex = 2;

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(12, 124);
            label4.Name = "label4";
            label4.Text = "Ende:";

            txtAfter.Location = new System.Drawing.Point(110, 121);
            txtAfter.Multiline = true;
            txtAfter.Name = "txtAfter";
            txtAfter.ScrollBars = ScrollBars.Vertical;
            txtAfter.Size = new System.Drawing.Size(250, 50);
            txtAfter.TabIndex = 3;

            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(12, 180);
            label5.Name = "label5";
            label5.Text = "Beschreibung:";

            txtDescription.Location = new System.Drawing.Point(110, 177);
            txtDescription.Name = "txtDescription";
            txtDescription.Size = new System.Drawing.Size(250, 20);
            txtDescription.TabIndex = 4;

            btnOk.Location = new System.Drawing.Point(285, 212);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 5;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 212);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 247);
            this.Controls.Add(label1);
            this.Controls.Add(txtName);
            this.Controls.Add(label2);
            this.Controls.Add(cbType);
            this.Controls.Add(label3);
            this.Controls.Add(txtBefore);
            this.Controls.Add(label4);
            this.Controls.Add(txtAfter);
            this.Controls.Add(label5);
            this.Controls.Add(txtDescription);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "AddEnvironment";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Neue Umgebung";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
