/*
 * Modal dialog for picking an opaque RGB colour, either from sixteen preset swatch buttons or by
 * typing red, green and blue values. A swatch click only copies its colour into the three number
 * boxes. Each box's change event then repaints the preview panel, so the boxes alone determine the
 * Color result. OK sets DialogResult.OK before closing, while Cancel just closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pridelix
{
    public sealed class ColorChooser : Form
    {
        private static readonly Color[] swatches = {
            Color.Black, Color.Gray, Color.Silver, Color.White, Color.Red, Color.Maroon, Color.Orange, Color.Yellow,
            Color.Olive, Color.Lime, Color.Green, Color.Teal, Color.Cyan, Color.Blue, Color.Navy, Color.Magenta };

        private IContainer components;
        private FlowLayoutPanel flpSwatches;
        private Panel pnPreview;
        private Label label1;
        private NumericUpDown numR;
        private Label label2;
        private NumericUpDown numG;
        private Label label3;
        private NumericUpDown numB;
        private Button btnOk;
        private Button btnCancel;

        public ColorChooser()
        {
            InitializeComponent();
            foreach (Color c in swatches)
            {
                // Each swatch is a flat 24x24 button, and SwatchClick reads its colour back from
                // BackColor.
                Button b = new Button() { BackColor = c, FlatStyle = FlatStyle.Flat, Size = new Size(24, 24), Margin = new Padding(2) };
                b.Click += new EventHandler(SwatchClick);
                flpSwatches.Controls.Add(b);
            }
            // Paints the preview once at start. The boxes begin at 0 and no change event has fired
            // yet, so the preview starts black.
            NumChanged(null, null);
        }

        /// <summary>
        /// The colour set by the three channel boxes; alpha is always opaque.
        /// </summary>
        public Color Color
        {
            get { return Color.FromArgb((int)numR.Value, (int)numG.Value, (int)numB.Value); }
        }

        void SwatchClick(object sender, EventArgs e)
        {
            Color c = ((Button)sender).BackColor;
            // Each assignment raises ValueChanged, so the preview repaints after every channel.
            // The byte values 0 to 255 always fit the boxes' range.
            numR.Value = c.R;
            numG.Value = c.G;
            numB.Value = c.B;
        }

        void NumChanged(object sender, EventArgs e)
        {
            pnPreview.BackColor = Color;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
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
            flpSwatches = new FlowLayoutPanel();
            pnPreview = new Panel();
            label1 = new Label();
            numR = new NumericUpDown();
            label2 = new Label();
            numG = new NumericUpDown();
            label3 = new Label();
            numB = new NumericUpDown();
            btnOk = new Button();
            btnCancel = new Button();
            ((ISupportInitialize)numR).BeginInit();
            ((ISupportInitialize)numG).BeginInit();
            ((ISupportInitialize)numB).BeginInit();
            this.SuspendLayout();

            flpSwatches.Location = new System.Drawing.Point(12, 12);
            flpSwatches.Name = "flpSwatches";
            flpSwatches.Size = new System.Drawing.Size(230, 60);
            flpSwatches.TabIndex = 0;

            pnPreview.BorderStyle = BorderStyle.FixedSingle;
            pnPreview.Location = new System.Drawing.Point(172, 82);
            pnPreview.Name = "pnPreview";
            pnPreview.Size = new System.Drawing.Size(70, 70);

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 86);
            label1.Name = "label1";
            label1.Text = "Rot:";

            numR.Location = new System.Drawing.Point(70, 82);
            numR.Maximum = 255;
            numR.Name = "numR";
            numR.Size = new System.Drawing.Size(60, 20);
            numR.TabIndex = 1;
            numR.ValueChanged += new EventHandler(NumChanged);

            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 112);
            label2.Name = "label2";
            label2.Text = "Grün:";

            numG.Location = new System.Drawing.Point(70, 108);
            numG.Maximum = 255;
            numG.Name = "numG";
            numG.Size = new System.Drawing.Size(60, 20);
            numG.TabIndex = 2;
            numG.ValueChanged += new EventHandler(NumChanged);

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(12, 138);
            label3.Name = "label3";
            label3.Text = "Blau:";

            numB.Location = new System.Drawing.Point(70, 134);
            numB.Maximum = 255;
            numB.Name = "numB";
            numB.Size = new System.Drawing.Size(60, 20);
            numB.TabIndex = 3;
            numB.ValueChanged += new EventHandler(NumChanged);

            btnOk.Location = new System.Drawing.Point(167, 168);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            btnCancel.Location = new System.Drawing.Point(12, 168);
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
            ClientSize = new System.Drawing.Size(254, 203);
            this.Controls.Add(flpSwatches);
            this.Controls.Add(pnPreview);
            this.Controls.Add(label1);
            this.Controls.Add(numR);
            this.Controls.Add(label2);
            this.Controls.Add(numG);
            this.Controls.Add(label3);
            this.Controls.Add(numB);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "ColorChooser";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Farbe wählen";
            ((ISupportInitialize)numR).EndInit();
            ((ISupportInitialize)numG).EndInit();
            ((ISupportInitialize)numB).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
