/*
 * Builds the about dialog, which shows the running assembly's file version and, when Activation
 * reports an email for the main window's mac value, a licence line. getMd5Hash is a static helper
 * that renders an MD5 digest as hex.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class About : Form
    {
        private IContainer components;
        private Label lblProduct;
        private Label lblVersion;
        private Label lblLicense;
        private Button btnOk;

        public About(MainWindow m)
        {
            InitializeComponent();
            // The version is read from the executable file on disk at the assembly's location.
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            lblVersion.Text = "Version " + version.FileVersion;
            // A null email leaves the licence label without text.
            string email = new Activation(m.mac).GetEmail();
            if (email != null)
                lblLicense.Text = "Lizenziert für " + email;
        }

        /// <summary>
        /// Lower-case hex MD5 of the text's bytes in the system's ANSI code page, the encoding
        /// Activation uses for its hashes too.
        /// </summary>
        public static string getMd5Hash(string input)
        {
            byte[] data = MD5.Create().ComputeHash(Encoding.Default.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            // "x2" writes two lower-case digits per byte, so the 16-byte digest gives 32
            // characters.
            foreach (byte b in data)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        void BtnOkClick(object sender, EventArgs e)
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
        /// Enter and Esc both trigger btnOk, because it is both the accept and the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            lblProduct = new Label();
            lblVersion = new Label();
            lblLicense = new Label();
            btnOk = new Button();
            this.SuspendLayout();

            lblProduct.AutoSize = true;
            lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 14f, System.Drawing.FontStyle.Bold);
            lblProduct.Location = new System.Drawing.Point(18, 16);
            lblProduct.Name = "lblProduct";
            lblProduct.TabIndex = 0;
            lblProduct.Text = "Pridelix";

            lblVersion.AutoSize = true;
            lblVersion.Location = new System.Drawing.Point(20, 52);
            lblVersion.Name = "lblVersion";
            lblVersion.TabIndex = 1;

            lblLicense.AutoSize = true;
            lblLicense.Location = new System.Drawing.Point(20, 74);
            lblLicense.Name = "lblLicense";
            lblLicense.TabIndex = 2;

            btnOk.Location = new System.Drawing.Point(227, 108);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 3;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new System.Drawing.Size(314, 143);
            this.Controls.Add(lblProduct);
            this.Controls.Add(lblVersion);
            this.Controls.Add(lblLicense);
            this.Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "About";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Über Pridelix";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
