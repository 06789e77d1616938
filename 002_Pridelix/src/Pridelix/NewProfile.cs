/*
 * A dialog that asks for a profile name. With no name given it creates a profile. With a name
 * given it only checks a new name, and the caller reads ProfileName. OK rejects an empty name and
 * a name that config.existsProfile already knows, then sets DialogResult to OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
    public sealed class NewProfile : Form
    {
        private Settings config;
        private string oldName;

        private IContainer components;
        private Button btnOk;
        private Label label1;
        private TextBox txtName;
        private Button btnCancel;
        private GroupBox groupBox1;
        private PictureBox pictureBox1;
        private Panel panel1;
        private PictureBox pictureBox2;
        private Panel panel2;
        private PictureBox pictureBox3;
        private Panel panel3;

        /// <summary>
        /// n selects the mode: null means create, and any other value is the current name, which is
        /// shown for editing.
        /// </summary>
        public NewProfile(Settings s,string n = null)
        {
            InitializeComponent();
            config = s;
            txtName.Text = oldName = n;
            txtName.Select();
        }
        void BtnCancelClick(object sender, EventArgs e)
        {
            Close();
        }
        void BtnOkClick(object sender, EventArgs e)
        {
            if (txtName.Text == "")
            {
            	MessageBox.Show(StringResources.fc(123897), StringResources.fc(3988), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Runs in both modes; in edit mode an unchanged name is kept, not rejected.
            if (txtName.Text != oldName && config.existsProfile(txtName.Text))
            {
            	MessageBox.Show(StringResources.fc(123952), StringResources.fc(3988), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            // In edit mode config is not changed, and the result is only DialogResult plus
            // ProfileName.
            if(oldName == null)
            	config.createProfile(txtName.Text);
            
            DialogResult = DialogResult.OK;
            Close();
        }
		/// <summary>
		/// Reads the text box directly, so the value has passed validation only after the dialog
		/// returns OK.
		/// </summary>
		public string ProfileName
		{
			get { 				
				return txtName.Text;
			}
		}
		
        /// <summary>
        /// Enter runs the same checks as OK, and the null EventArgs is never read. Escape closes
        /// without setting DialogResult to OK.
        /// </summary>
        void TxtNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                BtnOkClick(sender, null);
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Focus is set again once the form is shown, because the Select call in the constructor
        /// runs before the form is visible.
        /// </summary>
        void NewProfileLoad(object sender, EventArgs e)
        {
            txtName.Select();
        }

        void TxtNameTextChanged(object sender, EventArgs e)
        {
            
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewProfile));
            btnOk = new Button();
            label1 = new Label();
            txtName = new TextBox();
            btnCancel = new Button();
            groupBox1 = new GroupBox();
            pictureBox1 = new PictureBox();
            panel1 = new Panel();
            pictureBox2 = new PictureBox();
            panel2 = new Panel();
            pictureBox3 = new PictureBox();
            panel3 = new Panel();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel1.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            panel2.SuspendLayout();
            ((ISupportInitialize)pictureBox3).BeginInit();
            panel3.SuspendLayout();
            this.SuspendLayout();

            btnOk.Location = new System.Drawing.Point(291, 168);
            btnOk.Name = StringResources.fc(121579);
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 2;
            btnOk.Text = StringResources.fc(123509);
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(18, 29);
            label1.Name = StringResources.fc(121566);
            label1.Size = new System.Drawing.Size(38, 13);
            label1.TabIndex = 1;
            label1.Text = StringResources.fc(124007);

            txtName.AcceptsReturn = true;
            txtName.Location = new System.Drawing.Point(75, 26);
            txtName.Name = StringResources.fc(122182);
            txtName.Size = new System.Drawing.Size(259, 20);
            txtName.TabIndex = 0;
            txtName.TextChanged += new EventHandler(TxtNameTextChanged);
            txtName.KeyDown += new KeyEventHandler(TxtNameKeyDown);

            btnCancel.Location = new System.Drawing.Point(12, 168);
            btnCancel.Name = StringResources.fc(121594);
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = StringResources.fc(122800);
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            groupBox1.Controls.Add(txtName);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(13, 6);
            groupBox1.Name = StringResources.fc(121512);
            groupBox1.Size = new System.Drawing.Size(354, 61);
            groupBox1.TabIndex = 4;
            groupBox1.TabStop = false;
            groupBox1.Text = StringResources.fc(10126);

            pictureBox1.Image = (System.Drawing.Image)resources.GetObject(StringResources.fc(122869));
            pictureBox1.ImeMode = ImeMode.NoControl;
            pictureBox1.Location = new System.Drawing.Point(78, 0);
            pictureBox1.Name = StringResources.fc(121609);
            pictureBox1.Size = new System.Drawing.Size(29, 59);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 40;
            pictureBox1.TabStop = false;

            panel1.BackColor = System.Drawing.Color.White;
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(pictureBox2);
            panel1.Location = new System.Drawing.Point(-1, -2);
            panel1.Name = StringResources.fc(121632);
            panel1.Size = new System.Drawing.Size(80, 61);
            panel1.TabIndex = 39;

            pictureBox2.BackgroundImage = (System.Drawing.Image)resources.GetObject(StringResources.fc(122904));
            pictureBox2.BackgroundImageLayout = ImageLayout.Stretch;
            pictureBox2.ImeMode = ImeMode.NoControl;
            pictureBox2.Location = new System.Drawing.Point(12, 6);
            pictureBox2.Name = StringResources.fc(121645);
            pictureBox2.Size = new System.Drawing.Size(50, 50);
            pictureBox2.TabIndex = 5;
            pictureBox2.TabStop = false;

            panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel2.BackColor = System.Drawing.Color.White;
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(pictureBox3);
            panel2.Location = new System.Drawing.Point(106, -2);
            panel2.Name = StringResources.fc(121652);
            panel2.Size = new System.Drawing.Size(279, 34);
            panel2.TabIndex = 41;

            pictureBox3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pictureBox3.BackgroundImage = (System.Drawing.Image)resources.GetObject(StringResources.fc(122943));
            pictureBox3.BackgroundImageLayout = ImageLayout.Stretch;
            pictureBox3.ImeMode = ImeMode.NoControl;
            pictureBox3.Location = new System.Drawing.Point(125, 5);
            pictureBox3.Name = StringResources.fc(121665);
            pictureBox3.Size = new System.Drawing.Size(142, 24);
            pictureBox3.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox3.TabIndex = 17;
            pictureBox3.TabStop = false;

            panel3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel3.BackColor = System.Drawing.Color.White;
            panel3.BorderStyle = BorderStyle.FixedSingle;
            panel3.Controls.Add(groupBox1);
            panel3.Location = new System.Drawing.Point(-2, 75);
            panel3.Name = StringResources.fc(121688);
            panel3.Size = new System.Drawing.Size(387, 81);
            panel3.TabIndex = 42;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(378, 199);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(panel1);
            this.Controls.Add(panel2);
            this.Controls.Add(btnCancel);
            this.Controls.Add(btnOk);
            this.Controls.Add(panel3);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject(StringResources.fc(122998));
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = StringResources.fc(124018);
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = StringResources.fc(124039);
            Load += new EventHandler(NewProfileLoad);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            panel1.ResumeLayout(false);
            ((ISupportInitialize)pictureBox2).EndInit();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)pictureBox3).EndInit();
            panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
