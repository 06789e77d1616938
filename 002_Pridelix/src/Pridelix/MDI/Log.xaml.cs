/*
 * Shows a log file in a read-only text view and keeps it current while the file grows.
 * StartLogging clears the view and starts a background thread that rereads the whole file every
 * 200 ms. Each read stores the text in updateText and passes it to the UI thread for display.
 * LogEnd stops the thread and does one last read. SetLog shows a given string instead of the file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using AvalonDock;
using System.Threading;
using System.Windows.Media.Animation;
using System.Windows.Forms;

namespace Pridelix.MDI
{
    /// <summary>
    /// Interaction logic for Log.xaml
    /// </summary>
    public sealed partial class Log : DockableContent
    {
        MainWindow mainWindow;
        Thread t;
        string logText="";
        /// <summary>
        /// Text waiting to be shown; it is written by the reader thread or by SetLog, and logUpdate
        /// reads it on the UI thread.
        /// </summary>
        string updateText = "";
        public Log(MainWindow m)
        {
            InitializeComponent();
            mainWindow = m;
            // A Windows Forms timer ticks on the thread that created it, so the handler can touch
            // the menu item directly, ten times a second.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100, Enabled = true };
            timer.Tick += new EventHandler(timer_Tick);
        }
        void timer_Tick(object sender, EventArgs e)
        {
            if (editor.SelectedText != "")
            {
                copyMenuItem.IsEnabled = true;
            }
            else
            {
                copyMenuItem.IsEnabled = false;
            }
        }
        void logWork()
        {

            while (true)
            {
                // Polling ends for good once the file is gone, and the thread exits; only a new
                // StartLogging restarts it.
                if (!File.Exists(logText)) 
                    return;
                logAction();
                Thread.Sleep(200);
            }
        }
        void logAction()
        {
            try
            {
                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                FileStream logFileStream = new FileStream(logText, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using (logFileStream)
                {

                    StreamReader logFileReader = new StreamReader(logFileStream);
                    updateText = logFileReader.ReadToEnd();
                    logFileReader.Close();
                    // The editor belongs to the UI thread, so the display update is sent there and
                    // this thread waits until it finishes.
                    this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(logUpdate), new object[] { });
                }
            }
            catch
            {
            }
        }
        public void StartLogging(string filename)
        {

            logText = filename;
            this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(logSetText), new object[] { });
            // As a background thread it does not keep the process alive on exit.
            t = new Thread(new ThreadStart(logWork)) { IsBackground = true };
            t.Start();
        }


        public void LogEnd()
        {
            // LogEnd expects StartLogging to have run first, because t is only assigned there.
            t.Abort();
            // A final read, run on the UI thread, picks up lines written since the last poll.
            this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(logAction), new object[] { });
        }
        public void SetLog(string s)
        {
            updateText = s;
            this.Dispatcher.Invoke(new MethodInvoker(logUpdate), new object[] { });
        }
        private void logUpdate()
        {

            editor.Text = updateText;
            editor.ScrollToEnd();

        }
        private void logSetText()
        {
            editor.Text = "";
        }

        public void MenuItemCopy_Click(object sender, RoutedEventArgs e)
        {
            if (editor.SelectedText != "")
            {
                System.Windows.Clipboard.SetText(editor.SelectedText, System.Windows.TextDataFormat.UnicodeText);
                mainWindow.refreshPasteButton();
            }
        }
    }
}
