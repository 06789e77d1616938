namespace Pridelix
{
    /// <summary>
    /// What a Python script reaches as Vx: the text of the active editor, an input dialog and
    /// messages
    /// </summary>
    public sealed class PyCommmands
    {
        readonly MainWindow mainWindow;
        readonly string scriptName;
        /// <summary>
        /// Set by the script to report an error; shown in the log after the run
        /// </summary>
        public string error = "";

        public PyCommmands(MainWindow mainWindow, string scriptName)
        {
            this.mainWindow = mainWindow;
            this.scriptName = scriptName;
        }

        PridelixTextEditor editor
        {
            get { return mainWindow.ActiveEditor; }
        }

        public string text
        {
            get { return editor.Text; }
            set { editor.Text = value; }
        }

        public string selection
        {
            get { return editor.SelectedText; }
            set { editor.SelectedText = value; }
        }

        public int caret
        {
            get { return editor.CaretOffset; }
            set { editor.CaretOffset = value; }
        }

        /// <summary>
        /// Inserts at the caret and puts the caret behind the inserted text
        /// </summary>
        public void insert(string s)
        {
            int offset = editor.CaretOffset;
            editor.Document.Insert(offset, s);
            editor.CaretOffset = offset + s.Length;
        }

        /// <summary>
        /// Asks the user for a text; cancelling ends the script
        /// </summary>
        public string input(string prompt)
        {
            using (CustomInsert dialog = new CustomInsert(scriptName, prompt))
            {
                return dialog.Ask();
            }
        }

        public void message(string s)
        {
            System.Windows.Forms.MessageBox.Show(s, scriptName);
        }
    }
}
