/*
 * Modal dialog that shows a fixed colour and asks for a name for it. On OK it hands the colour and
 * the trimmed name to the main window's InsertColor. The main window and the colour are set at
 * construction, and the panel previews the colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class ColorName : Form
    {
        MainWindow ma;
        Color color;

        private IContainer components;
        private Panel pnColor;
        private Label label1;
        private TextBox txtName;
        private Button btnOk;
        private Button btnCancel;

        public ColorName(MainWindow m, Color c)
        {
            InitializeComponent();
            ma = m;
            color = c;
            pnColor.BackColor = c;
        }

        /// <summary>
        /// InsertColor wraps the selection in \textcolor with this name and defines the colour.
        /// </summary>
        void BtnOkClick(object sender, EventArgs e)
        {
            // A name that is empty or only whitespace keeps the dialog open and puts the focus
            // back in the box.
            if (txtName.Text.Trim() == "")
            {
                txtName.Select();
                return;
            }
            ma.InsertColor(color, txtName.Text.Trim());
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
            pnColor = new Panel();
            label1 = new Label();
            txtName = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            pnColor.BorderStyle = BorderStyle.FixedSingle;
            pnColor.Location = new System.Drawing.Point(12, 12);
            pnColor.Name = "pnColor";
            pnColor.Size = new System.Drawing.Size(40, 40);

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(64, 12);
            label1.Name = "label1";
            label1.Text = "Name der Farbe:";

            txtName.Location = new System.Drawing.Point(67, 31);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(205, 20);
            txtName.TabIndex = 0;

            btnOk.Location = new System.Drawing.Point(197, 66);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 66);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(284, 101);
            this.Controls.Add(pnColor);
            this.Controls.Add(label1);
            this.Controls.Add(txtName);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "ColorName";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Farbe benennen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
