/*
 * A Windows Forms dialog for writing or editing a list: entries go one per line into a text box, a
 * check box picks numbered or not, and an optional label is typed below. With source text, the
 * constructor first calls ReadList to fill the boxes from that list. OK passes the text box, the
 * numbered flag, the label and the edit flag to MainWindow.InsertList and closes; Cancel only
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Core;

namespace Pridelix
{
    public sealed class ListInsert : Form
    {
        MainWindow ma;
        bool edit;

        private IContainer components;
        private Label label1;
        private TextBox txtItems;
        private CheckBox chkNumbered;
        private Label label2;
        private TextBox txtLabel;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// numbered presets the kind of a new list. With src, the list the navigator marked is read
        /// back into the boxes and OK replaces it.
        /// </summary>
        public ListInsert(bool numbered, MainWindow m, string src)
        {
            InitializeComponent();
            ma = m;
            chkNumbered.Checked = numbered;
            edit = src != null;
            if (edit)
                ReadList(src);
        }

        /// <summary>
        /// Takes the text between \begin{…} and the last \end{…}; every \item starts an entry.
        /// </summary>
        void ReadList(string src)
        {
            // The numbered box follows whether an enumerate environment appears anywhere in the
            // source.
            chkNumbered.Checked = src.Contains("\\begin{enumerate}");
            Match b = Regex.Match(src, @"\\begin\{[^}]*\}");
            // Without any \begin{…}, the body starts at offset 0.
            int start = b.Success ? b.Index + b.Length : 0;
            int end = src.LastIndexOf("\\end{");
            // When no \end{ is found (-1) or it lies before the body start, the body runs to the
            // end of the source.
            string body = end >= start ? src.Substring(start, end - start) : src.Substring(start);
            Match l = Regex.Match(body, @"\\label\{([^}]*)\}");
            if (l.Success)
            {
                string label = l.Groups[1].Value;
                // While the main window's addTypesToLabel is set, the prefix returned by
                // StringResources.fc(13255) is cut off, so the box shows the label without it.
                if (ma.addTypesToLabel && label.StartsWith(StringResources.fc(13255)))
                    label = label.Substring(StringResources.fc(13255).Length);
                txtLabel.Text = label;
                // The label is removed before splitting, so it does not end up inside an item.
                body = body.Remove(l.Index, l.Length);
            }
            string[] parts = body.Split(new string[] { "\\item" }, StringSplitOptions.None);
            List<string> items = new List<string>();
            // Starts at 1 because parts[0] is the text before the first \item. For "\item a \item
            // b", the parts are "", " a " and " b", giving the entries "a" and "b".
            for (int i = 1; i < parts.Length; i++)
                items.Add(parts[i].Trim());
            txtItems.Lines = items.ToArray();
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // edit tells InsertList to replace the marked list rather than insert a new one.
            ma.InsertList(txtItems, chkNumbered.Checked, txtLabel.Text, edit);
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
            txtItems = new TextBox();
            chkNumbered = new CheckBox();
            label2 = new Label();
            txtLabel = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 12);
            label1.Name = "label1";
            label1.Text = "Einträge (einer pro Zeile):";

            txtItems.AcceptsReturn = true;
            txtItems.Location = new System.Drawing.Point(12, 30);
            txtItems.Multiline = true;
            txtItems.Name = "txtItems";
            txtItems.ScrollBars = ScrollBars.Both;
            txtItems.Size = new System.Drawing.Size(348, 150);
            txtItems.TabIndex = 0;
            txtItems.WordWrap = false;

            chkNumbered.AutoSize = true;
            chkNumbered.Location = new System.Drawing.Point(12, 190);
            chkNumbered.Name = "chkNumbered";
            chkNumbered.TabIndex = 1;
            chkNumbered.Text = "Nummeriert";
            chkNumbered.UseVisualStyleBackColor = true;

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 219);
            label2.Name = "label2";
            label2.Text = "Label:";

            txtLabel.Location = new System.Drawing.Point(80, 216);
            txtLabel.Name = "txtLabel";
            txtLabel.Size = new System.Drawing.Size(280, 20);
            txtLabel.TabIndex = 2;

            btnOk.Location = new System.Drawing.Point(285, 252);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 3;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 252);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Abbrechen";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(372, 287);
            this.Controls.Add(label1);
            this.Controls.Add(txtItems);
            this.Controls.Add(chkNumbered);
            this.Controls.Add(label2);
            this.Controls.Add(txtLabel);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "ListInsert";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Liste";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
