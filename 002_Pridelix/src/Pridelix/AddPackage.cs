/*
 * Builds a name-to-description map from the main window's package list and shows the names whose
 * start matches the filter text. Picking a name fills the name box and shows its description. OK
 * adds the package to DocumentOptions, either bare or wrapped with the typed options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
    public sealed class AddPackage : Form
    {
        DocumentOptions options;
        Dictionary<string, string> descriptions = new Dictionary<string, string>();

        private IContainer components;
        private TextBox txtFilter;
        private ListBox lstPackages;
        private Label lblDescription;
        private Label label1;
        private TextBox txtName;
        private Label label2;
        private TextBox txtOptions;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Lists the packages the main window found in its search path (entries "name¤¤description¤¤date").
        /// </summary>
        public AddPackage(MainWindow m, DocumentOptions d)
        {
            InitializeComponent();
            options = d;
            if (m.allPackages != null)
            {
                foreach (string p in m.allPackages)
                {
                    // For example, "amsmath¤¤Math¤¤x" splits into "amsmath", "Math" and "x". An
                    // entry with no separator gives one part and an empty description.
                    string[] parts = p.Split(new string[] { "¤¤" }, StringSplitOptions.None);
                    // Empty names are skipped, and for a duplicated name the first entry's
                    // description wins.
                    if (parts[0] != "" && !descriptions.ContainsKey(parts[0]))
                        descriptions.Add(parts[0], parts.Length > 1 ? parts[1] : "");
                }
            }
            // An empty filter prefix matches every name, so the list starts out holding all
            // packages.
            TxtFilterTextChanged(null, null);
        }

        void TxtFilterTextChanged(object sender, EventArgs e)
        {
            lstPackages.BeginUpdate();
            lstPackages.Items.Clear();
            foreach (string name in descriptions.Keys)
            {
                // The StartsWith overload used here compares case-sensitively under the current
                // culture, so "Ams" does not match "amsmath".
                if (name.StartsWith(txtFilter.Text))
                    lstPackages.Items.Add(name);
            }
            lstPackages.EndUpdate();
        }

        void LstPackagesSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstPackages.SelectedItem == null)
                return;
            txtName.Text = lstPackages.SelectedItem.ToString();
            // Every list item came from the map's keys, so this lookup finds its entry.
            lblDescription.Text = descriptions[txtName.Text];
        }

        /// <summary>
        /// An entry with options takes the form DocumentOptions builds from its level and name
        /// boxes, so it is written back in the same way.
        /// </summary>
        void BtnOkClick(object sender, EventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name == "")
            {
                txtName.Select();
                return;
            }
            // Blank or whitespace-only options add the name alone. Otherwise the trimmed options
            // are wrapped between two resource strings, with the name after them.
            if (txtOptions.Text.Trim() == "")
                options.AddPack(name);
            else
                options.AddPack(StringResources.fc(1002) + txtOptions.Text.Trim() + StringResources.fc(131235) + name);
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
        /// The list is Sorted, so names appear alphabetically whatever order the map yields. A
        /// double click runs the same handler as OK.
        /// </summary>
        private void InitializeComponent()
        {
            txtFilter = new TextBox();
            lstPackages = new ListBox();
            lblDescription = new Label();
            label1 = new Label();
            txtName = new TextBox();
            label2 = new Label();
            txtOptions = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            txtFilter.Location = new System.Drawing.Point(12, 12);
            txtFilter.Name = "txtFilter";
            txtFilter.Size = new System.Drawing.Size(348, 20);
            txtFilter.TabIndex = 0;
            txtFilter.TextChanged += new EventHandler(TxtFilterTextChanged);

            lstPackages.Location = new System.Drawing.Point(12, 38);
            lstPackages.Name = "lstPackages";
            lstPackages.Size = new System.Drawing.Size(348, 160);
            lstPackages.Sorted = true;
            lstPackages.TabIndex = 1;
            lstPackages.SelectedIndexChanged += new EventHandler(LstPackagesSelectedIndexChanged);
            lstPackages.DoubleClick += new EventHandler(BtnOkClick);

            lblDescription.Location = new System.Drawing.Point(12, 203);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new System.Drawing.Size(348, 30);

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 242);
            label1.Name = "label1";
            label1.Text = "Paket:";

            txtName.Location = new System.Drawing.Point(80, 239);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(280, 20);
            txtName.TabIndex = 2;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 268);
            label2.Name = "label2";
            label2.Text = "Optionen:";

            txtOptions.Location = new System.Drawing.Point(80, 265);
            txtOptions.Name = "txtOptions";
            txtOptions.Size = new System.Drawing.Size(280, 20);
            txtOptions.TabIndex = 3;

            btnOk.Location = new System.Drawing.Point(285, 300);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 300);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 335);
            this.Controls.Add(txtFilter);
            this.Controls.Add(lstPackages);
            this.Controls.Add(lblDescription);
            this.Controls.Add(label1);
            this.Controls.Add(txtName);
            this.Controls.Add(label2);
            this.Controls.Add(txtOptions);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "AddPackage";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Paket hinzufügen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
