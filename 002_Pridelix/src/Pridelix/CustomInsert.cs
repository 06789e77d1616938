using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pridelix
{
    /// <summary>
    /// Asks for a text on behalf of a script. Cancelling ends the script with a CancelException.
    /// </summary>
    public sealed class CustomInsert : Form
    {
        /// <summary>
        /// The user cancelled the input; the script stops without an error.
        /// </summary>
        public sealed class CancelException : Exception
        {
        }

        readonly TextBox input = new TextBox();

        public CustomInsert(string title, string prompt)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 96);
            input.SetBounds(12, 32, 336, 20);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 62) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 62) };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(12, 9), Size = new Size(336, 20) }, input, ok, cancel });
        }

        /// <summary>
        /// Shows the dialog and gives the entered text
        /// </summary>
        public string Ask()
        {
            if (ShowDialog() != DialogResult.OK)
                throw new CancelException();
            return input.Text;
        }
    }
}
