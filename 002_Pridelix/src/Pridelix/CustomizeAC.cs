/*
 * A dialog for editing auto-completion entries that are stored in a text file under
 * ma.ApplicationDataPath. The constructor builds the controls, then Load_Commands fills lstCmds
 * with AutoCompletionCmd objects. Selecting an entry copies its fields into the editor controls,
 * and each edit handler writes its control's value straight back into the selected object. A timer
 * polls the selection to enable or clear the editors. OK rewrites the whole file from the list.
 * Cancel closes without writing, so in-memory edits never reach the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Core;



namespace Pridelix
{
    public sealed class CustomizeAC : Form
    {
        MainWindow ma;


        /// <summary>
        /// Index of the entry last loaded into the editors. A value of -1 means none.
        /// </summary>
        private int prevSelectedIndex = -1;

        private IContainer components;
        private GroupBox groupBox1;
        private Button btnOk;
        private Button btnCancel;
        private Panel panel1;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbAdd;
        private ToolStripButton tsbDel;
        private ListBox lstCmds;
        private PictureBox pictureBox1;
        private Panel panel2;
        private PictureBox pictureBox2;
        private Panel panel3;
        private PictureBox pictureBox3;
        private Panel panel4;
        private System.Windows.Forms.Timer timer1;
        private GroupBox groupBox2;
        private ComboBox cbType;
        private Label label1;
        private TextBox tbDescr;
        private Label label2;
        private Label label3;
        private TextBox tbParam;
        private Label label4;
        private TextBox tbCmd;

        public CustomizeAC(MainWindow m)
        {
            InitializeComponent();
            ma = m;
            Load_Commands();
        }

        /// <summary>
        /// Each line must contain the separator at least three times. The positions of the first
        /// three matches, i, j and k, split the line into Command, CommandParam, Description and a
        /// type tail. Each search starts two characters past the previous match, and each field
        /// skips two characters, so the separator is treated as two characters wide. For example,
        /// with i=3, j=8 and k=12, Command is s[0..3), CommandParam is s[5..8), Description is
        /// s[10..12) and the tail starts at 14. Lines with fewer matches are skipped.
        /// </summary>
        private void Load_Commands()
        {
            if (File.Exists(ma.ApplicationDataPath + StringResources.fc(123121)))
            {
                try
                {
                    StreamReader r = new StreamReader(ma.ApplicationDataPath + StringResources.fc(123121));
                    string s;
                    while ((s = r.ReadLine()) != null)
                    {
                        
                        int i = s.IndexOf(StringResources.fc(123160));
                        if (i != -1)
                        {
                            int j = s.IndexOf(StringResources.fc(123160), i + 2);
                            if (j != -1)
                            {
                                int k = s.IndexOf(StringResources.fc(123160), j + 2);
                                if (k != -1)
                                {
                                    AutoCompletionCmd c = new AutoCompletionCmd() { Command = s.Substring(0, i), CommandParam = s.Substring(i + 2, j - i - 2), Description = s.Substring(j + 2, k - j - 2) };
                                    // Any tail that matches none of the three strings becomes
                                    // Text.
                                    if (s.Substring(k + 2) == StringResources.fc(10173))
                                    {
                                        c.Type = ACType.Citation;
                                    }
                                    else if (s.Substring(k + 2) == StringResources.fc(123165))
                                    {
                                        c.Type = ACType.Reference;
                                    }
                                    else if (s.Substring(k + 2) == StringResources.fc(123168))
                                    {
                                        c.Type = ACType.File;
                                    }
                                    else 
                                    {
                                        c.Type = ACType.Text;
                                    }

                                    lstCmds.Items.Add(c);
                                }
                            }
                        }
                        
                    }
                    // If anything throws while reading, the exception is swallowed and reading
                    // stops, but the entries already added stay in the list.
                    r.Close();
                }
                catch (Exception) { }
            }

        }

        /// <summary>
        /// Overwrites the file with one line per list entry, in list order. The separator is
        /// removed from each text field, so every saved line splits back into exactly four fields
        /// in Load_Commands. The type is written as its integer value.
        /// </summary>
        private void Save_Commands()
        {
            StreamWriter w = new StreamWriter(ma.ApplicationDataPath + StringResources.fc(123121));
            foreach (AutoCompletionCmd c in lstCmds.Items)
            {
                w.WriteLine(c.Command.Replace(StringResources.fc(123160), "") + StringResources.fc(123160) + c.CommandParam.Replace(StringResources.fc(123160), "") + StringResources.fc(123160) + c.Description.Replace(StringResources.fc(123160), "") + StringResources.fc(123160) + ((int)c.Type).ToString());
            }
            w.Flush();
            w.Close();
        }



        void BtnOkClick(object sender, EventArgs e)
        {
            Save_Commands();
            this.Close();
        }

        void BtnCancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// When nothing is selected, the editors are cleared and the type is reset to index 0. The
        /// TextChanged handlers that this fires see no selected item, so they change no entry.
        /// </summary>
        void Timer1Tick(object sender, EventArgs e)
        {
            if (lstCmds.SelectedItem != null)
            {
                groupBox2.Enabled = true;
            }
            else
            {
                groupBox2.Enabled = false;
                tbCmd.Text = "";
                tbParam.Text = "";
                tbDescr.Text = "";
                cbType.SelectedIndex = 0;
            }
        }

        void TsbAddClick(object sender, EventArgs e)
        {
            lstCmds.Items.Add(new AutoCompletionCmd());
            // Selecting the new empty entry loads it into the editors through
            // LstCmdsSelectedIndexChanged.
            lstCmds.SelectedIndex = lstCmds.Items.Count - 1;
        }

        void TbCmdTextChanged(object sender, EventArgs e)
        {
            if (lstCmds.SelectedItem != null)
            {
                (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Command = tbCmd.Text;
                // Assigning the item to itself makes the ListBox redraw the entry with the new
                // Command. Only Command needs this, because ToString shows nothing else.
                lstCmds.Items[lstCmds.SelectedIndex] = lstCmds.Items[lstCmds.SelectedIndex];
            }
        }

        void TbParamTextChanged(object sender, EventArgs e)
        {
            if (lstCmds.SelectedItem != null)
            {
                (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).CommandParam = tbParam.Text;
            }
        }

        void CbTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstCmds.SelectedItem != null)
            {
                // Maps index 1 to Citation, 2 to Reference and 3 to File. Any other index,
                // including 0 and -1, maps to Text. LstCmdsSelectedIndexChanged uses (int)c.Type
                // as the combo index, so the two match only while the combo order lines up with
                // the enum's numeric values.
                if (cbType.SelectedIndex == 1)
                {
                    (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Type = ACType.Citation;
                }
                else if (cbType.SelectedIndex == 2)
                {
                    (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Type = ACType.Reference;
                }
                else if (cbType.SelectedIndex == 3)
                {
                    (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Type = ACType.File;
                }
                else
                {
                    (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Type = ACType.Text;
                }
            }
        }

        void TbDescrTextChanged(object sender, EventArgs e)
        {
            if (lstCmds.SelectedItem != null)
            {
                (lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd).Description = tbDescr.Text;
            }
        }

        void LstCmdsSelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstCmds.SelectedIndex == -1) return;
            // Skips repeated events for the same index, so the editors are not rewritten while the
            // user is typing into them.
            if (prevSelectedIndex == lstCmds.SelectedIndex) return;
            prevSelectedIndex = lstCmds.SelectedIndex;
            AutoCompletionCmd c = lstCmds.Items[lstCmds.SelectedIndex] as AutoCompletionCmd;
            // Setting each editor fires its TextChanged handler, which writes the same value back
            // into this entry. Each handler touches only its own field.
            tbCmd.Text = c.Command;
            tbParam.Text = c.CommandParam;
            tbDescr.Text = c.Description;
            cbType.SelectedIndex = (int)c.Type;
        }

        void TsbDelClick(object sender, EventArgs e)
        {
            if (lstCmds.SelectedIndex != -1)
            {
                lstCmds.Items.RemoveAt(lstCmds.SelectedIndex);
                // Reset so that the entry which moves into the removed index reloads the editors
                // when it is selected.
                prevSelectedIndex = -1;
            }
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
        /// Lays out the controls and wires each event handler. timer1 is enabled here, so
        /// Timer1Tick starts polling at the default interval once the form runs.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomizeAC));
            groupBox1 = new GroupBox();
            panel1 = new Panel();
            toolStrip1 = new ToolStrip();
            tsbAdd = new ToolStripButton();
            tsbDel = new ToolStripButton();
            lstCmds = new ListBox();
            btnOk = new Button();
            btnCancel = new Button();
            pictureBox1 = new PictureBox();
            panel2 = new Panel();
            pictureBox2 = new PictureBox();
            panel3 = new Panel();
            pictureBox3 = new PictureBox();
            panel4 = new Panel();
            groupBox2 = new GroupBox();
            cbType = new ComboBox();
            label1 = new Label();
            tbDescr = new TextBox();
            label2 = new Label();
            label3 = new Label();
            tbParam = new TextBox();
            label4 = new Label();
            tbCmd = new TextBox();
            timer1 = new System.Windows.Forms.Timer(components);
            groupBox1.SuspendLayout();
            panel1.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((ISupportInitialize)pictureBox1).BeginInit();
            panel2.SuspendLayout();
            ((ISupportInitialize)pictureBox2).BeginInit();
            panel3.SuspendLayout();
            ((ISupportInitialize)pictureBox3).BeginInit();
            panel4.SuspendLayout();
            groupBox2.SuspendLayout();
            this.SuspendLayout();

            groupBox1.Controls.Add(panel1);
            groupBox1.Location = new System.Drawing.Point(14, 8);
            groupBox1.Name = StringResources.fc(121512);
            groupBox1.Size = new System.Drawing.Size(212, 245);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = StringResources.fc(123171);

            panel1.Controls.Add(toolStrip1);
            panel1.Controls.Add(lstCmds);
            panel1.Location = new System.Drawing.Point(14, 28);
            panel1.Name = StringResources.fc(121688);
            panel1.Size = new System.Drawing.Size(181, 200);
            panel1.TabIndex = 58;

            toolStrip1.Dock = DockStyle.Bottom;
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[] { tsbAdd, tsbDel });
            toolStrip1.Location = new System.Drawing.Point(0, 175);
            toolStrip1.Name = StringResources.fc(123232);
            toolStrip1.Size = new System.Drawing.Size(181, 25);
            toolStrip1.TabIndex = 9;
            toolStrip1.Text = StringResources.fc(123232);

            tsbAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbAdd.Image = (System.Drawing.Image)resources.GetObject(StringResources.fc(123253));
            tsbAdd.ImageScaling = ToolStripItemImageScaling.None;
            tsbAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsbAdd.Name = StringResources.fc(123302);
            tsbAdd.Size = new System.Drawing.Size(23, 22);
            tsbAdd.Text = StringResources.fc(123339);
            tsbAdd.Click += new EventHandler(TsbAddClick);

            tsbDel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            tsbDel.Image = (System.Drawing.Image)resources.GetObject(StringResources.fc(123362));
            tsbDel.ImageScaling = ToolStripItemImageScaling.None;
            tsbDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsbDel.Name = StringResources.fc(123417);
            tsbDel.Size = new System.Drawing.Size(23, 22);
            tsbDel.Text = StringResources.fc(123460);
            tsbDel.Click += new EventHandler(TsbDelClick);

            lstCmds.Font = new System.Drawing.Font(StringResources.fc(123475), 9f);
            lstCmds.FormattingEnabled = true;
            lstCmds.ItemHeight = 15;
            lstCmds.Location = new System.Drawing.Point(0, 3);
            lstCmds.Name = StringResources.fc(123492);
            lstCmds.Size = new System.Drawing.Size(181, 169);
            lstCmds.TabIndex = 1;
            lstCmds.SelectedIndexChanged += new EventHandler(LstCmdsSelectedIndexChanged);

            btnOk.Location = new System.Drawing.Point(437, 357);
            btnOk.Name = StringResources.fc(121579);
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 5;
            btnOk.Text = StringResources.fc(123509);
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 357);
            btnCancel.Name = StringResources.fc(121594);
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 6;
            btnCancel.Text = StringResources.fc(122800);
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(BtnCancelClick);

            pictureBox1.Image = (System.Drawing.Image)resources.GetObject(StringResources.fc(122869));
            pictureBox1.ImeMode = ImeMode.NoControl;
            pictureBox1.Location = new System.Drawing.Point(76, 0);
            pictureBox1.Name = StringResources.fc(121609);
            pictureBox1.Size = new System.Drawing.Size(29, 59);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 40;
            pictureBox1.TabStop = false;

            panel2.BackColor = System.Drawing.Color.White;
            panel2.BorderStyle = BorderStyle.FixedSingle;
            panel2.Controls.Add(pictureBox2);
            panel2.Location = new System.Drawing.Point(-3, -2);
            panel2.Name = StringResources.fc(121632);
            panel2.Size = new System.Drawing.Size(80, 61);
            panel2.TabIndex = 39;

            pictureBox2.BackgroundImage = (System.Drawing.Image)resources.GetObject(StringResources.fc(122904));
            pictureBox2.BackgroundImageLayout = ImageLayout.Stretch;
            pictureBox2.ImeMode = ImeMode.NoControl;
            pictureBox2.Location = new System.Drawing.Point(14, 5);
            pictureBox2.Name = StringResources.fc(121645);
            pictureBox2.Size = new System.Drawing.Size(50, 50);
            pictureBox2.TabIndex = 5;
            pictureBox2.TabStop = false;

            panel3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel3.BackColor = System.Drawing.Color.White;
            panel3.BorderStyle = BorderStyle.FixedSingle;
            panel3.Controls.Add(pictureBox3);
            panel3.Location = new System.Drawing.Point(104, -2);
            panel3.Name = StringResources.fc(121652);
            panel3.Size = new System.Drawing.Size(428, 34);
            panel3.TabIndex = 41;

            pictureBox3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pictureBox3.BackgroundImage = (System.Drawing.Image)resources.GetObject(StringResources.fc(122943));
            pictureBox3.BackgroundImageLayout = ImageLayout.Stretch;
            pictureBox3.ImeMode = ImeMode.NoControl;
            pictureBox3.Location = new System.Drawing.Point(273, 5);
            pictureBox3.Name = StringResources.fc(121665);
            pictureBox3.Size = new System.Drawing.Size(142, 24);
            pictureBox3.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox3.TabIndex = 17;
            pictureBox3.TabStop = false;

            panel4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel4.BackColor = System.Drawing.Color.White;
            panel4.BorderStyle = BorderStyle.FixedSingle;
            panel4.Controls.Add(groupBox2);
            panel4.Controls.Add(groupBox1);
            panel4.Location = new System.Drawing.Point(-3, 75);
            panel4.Name = StringResources.fc(123518);
            panel4.Size = new System.Drawing.Size(535, 269);
            panel4.TabIndex = 42;

            groupBox2.Controls.Add(cbType);
            groupBox2.Controls.Add(label1);
            groupBox2.Controls.Add(tbDescr);
            groupBox2.Controls.Add(label2);
            groupBox2.Controls.Add(label3);
            groupBox2.Controls.Add(tbParam);
            groupBox2.Controls.Add(label4);
            groupBox2.Controls.Add(tbCmd);
            groupBox2.Location = new System.Drawing.Point(232, 8);
            groupBox2.Name = StringResources.fc(123531);
            groupBox2.Size = new System.Drawing.Size(282, 245);
            groupBox2.TabIndex = 102;
            groupBox2.TabStop = false;
            groupBox2.Text = StringResources.fc(123562);

            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.FormattingEnabled = true;
            cbType.Items.AddRange(new object[] { StringResources.fc(123595), StringResources.fc(123604), StringResources.fc(123621), StringResources.fc(123640) });
            cbType.Location = new System.Drawing.Point(20, 142);
            cbType.Name = StringResources.fc(123649);
            cbType.Size = new System.Drawing.Size(110, 21);
            cbType.TabIndex = 101;
            cbType.SelectedIndexChanged += new EventHandler(CbTypeSelectedIndexChanged);

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(18, 124);
            label1.Name = StringResources.fc(122099);
            label1.Size = new System.Drawing.Size(87, 13);
            label1.TabIndex = 100;
            label1.Text = StringResources.fc(123658);

            tbDescr.Location = new System.Drawing.Point(20, 197);
            tbDescr.Name = StringResources.fc(122159);
            tbDescr.Size = new System.Drawing.Size(248, 20);
            tbDescr.TabIndex = 4;
            tbDescr.TextChanged += new EventHandler(TbDescrTextChanged);

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(17, 176);
            label2.Name = StringResources.fc(123691);
            label2.Size = new System.Drawing.Size(63, 13);
            label2.TabIndex = 99;
            label2.Text = StringResources.fc(123704);

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(17, 77);
            label3.Name = StringResources.fc(123729);
            label3.Size = new System.Drawing.Size(134, 13);
            label3.TabIndex = 99;
            label3.Text = StringResources.fc(123742);

            tbParam.Location = new System.Drawing.Point(20, 95);
            tbParam.Name = StringResources.fc(123791);
            tbParam.Size = new System.Drawing.Size(248, 20);
            tbParam.TabIndex = 3;
            tbParam.TextChanged += new EventHandler(TbParamTextChanged);

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(17, 30);
            label4.Name = StringResources.fc(122521);
            label4.Size = new System.Drawing.Size(57, 13);
            label4.TabIndex = 99;
            label4.Text = StringResources.fc(123808);

            tbCmd.Location = new System.Drawing.Point(20, 48);
            tbCmd.Name = StringResources.fc(122092);
            tbCmd.Size = new System.Drawing.Size(248, 20);
            tbCmd.TabIndex = 2;
            tbCmd.TextChanged += new EventHandler(TbCmdTextChanged);

            timer1.Enabled = true;
            timer1.Tick += new EventHandler(Timer1Tick);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(524, 388);
            this.Controls.Add(pictureBox1);
            this.Controls.Add(panel2);
            this.Controls.Add(panel3);
            this.Controls.Add(btnCancel);
            this.Controls.Add(btnOk);
            this.Controls.Add(panel4);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject(StringResources.fc(122998));
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = StringResources.fc(123825);
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = StringResources.fc(123848);
            groupBox1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((ISupportInitialize)pictureBox1).EndInit();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)pictureBox2).EndInit();
            panel3.ResumeLayout(false);
            ((ISupportInitialize)pictureBox3).EndInit();
            panel4.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
