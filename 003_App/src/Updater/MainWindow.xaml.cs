/*
 * Downloads a list of files named by an update service, swaps each one into place beside the
 * target executable, then relaunches that executable. The constructor checks that the executable
 * exists and calls CheckForUpdates. CheckForUpdates asks the service for a semicolon-separated
 * file list, based on the executable's version, and starts the first download to a ".updated"
 * temporary file. Completed hands each finished download to UpdateFile on a worker thread.
 * UpdateFile copies the temporary file over the original, with retries, and then, through the
 * dispatcher, starts the next download or launches the executable. CancelClosing lets these
 * programmatic closes skip the quit prompt in Window_Closing.
 */
using System;
using System.Net;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Windows.Controls;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using Windows7.DesktopIntegration.WindowsForms;

namespace Updater {
    public sealed partial class MainWindow : Window {
        /// <summary>
        /// Shared by every download; its completion and progress events drive the rest of the
        /// update chain.
        /// </summary>
        private WebClient WebClient;
        /// <summary>
        /// Relative paths returned by the service, each used both as the download URL suffix and as
        /// the local destination; CurrentFilenameIndex is the position of the file now being
        /// downloaded or copied.
        /// </summary>
        private List<String> LocalFilenames;
        private int CurrentFilenameIndex;
        /// <summary>
        /// CancelClosing is set before every programmatic Close so that Window_Closing does not ask
        /// the user to confirm; the two Windows flags start true and are only cleared by
        /// GetWindowsVersion.
        /// </summary>
        private bool CopySucceeded, CancelClosing, IsWindows7OrNewer = true, TaskbarIsAvailable = true;
        /// <summary>
        /// Base address for both the file list request and each file download.
        /// </summary>
        private String UpdaterService = "https://updater.example/";



        public MainWindow() {
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
            // Called for its side effect of setting the Windows flags that ProgressChanged reads;
            // the returned name is discarded.
            GetWindowsVersion(false);
            WebClient = new WebClient();
            // Handlers are attached before CheckForUpdates because that call can start the first
            // download.
            WebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
            WebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
            if (File.Exists(AppToUpdate))
            {
                CheckForUpdates();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(AppToUpdate + " doesn't appear to exist at its default filepath.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CancelClosing = true;
                Close();
            }
        }







        private static readonly String AppToUpdate = "LansaLin.Launcher.exe";
        public void CheckForUpdates()
        {
            CurrentFilenameIndex = 0;
            // Throws if the file is not a .NET assembly; the constructor's existence check only
            // ensures that the file is present.
            Version ver = AssemblyName.GetAssemblyName(AppToUpdate).Version;

            // Only MinorRevision, the low 16 bits of the revision number, is sent; the request
            // uses a 10 second timeout and the default single attempt, and gives null on any
            // failure.
            String RemoteFilenames = FetchTextWithRetry(
                UpdaterService + "updated.aspx?versionnumber=" + ver.MinorRevision,
                10000);
            if (RemoteFilenames != null)
            {
                LocalFilenames = new List<string>();
                // A response such as "a.dll;sub\b.dll" yields two entries, downloaded in that
                // order; an "OutDated" entry or any path that escapes the working folder aborts
                // the whole update before anything is downloaded.
                foreach (String filename in RemoteFilenames.Split(';'))
                {
                    if (filename == "OutDated" || !IsInsideBaseFolder(filename))
                    {
                        System.Windows.Forms.MessageBox.Show("Website appears to be unavailable.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        CancelClosing = true;
                        Close();
                        return;
                    }
                    LocalFilenames.Add(filename);
                }
                if (LocalFilenames.Count > 0)
                {
                    // Only the first download starts here; the rest are chained from UpdateFile
                    // after each copy.
                    WebClient.DownloadFileAsync(new Uri(UpdaterService + LocalFilenames[CurrentFilenameIndex]), LocalFilenames[CurrentFilenameIndex] + ".updated");

                    return;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Website appears to be unavailable.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CancelClosing = true;
                    Close();
                    return;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Website appears to be unavailable.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CancelClosing = true;
                Close();
            }
        }

        /// <summary>
        /// Resolves both the file and its ".updated" twin against the working directory and accepts
        /// the name only if both stay under it. The trailing separator stops a sibling such as
        /// "C:\appX" from matching the base "C:\app\". A name like "..\x.dll" resolves outside and
        /// fails, and any path exception also counts as outside.
        /// </summary>
        private static Boolean IsInsideBaseFolder(String filename)
        {
            try
            {
                String baseFolder = Path.GetFullPath(Environment.CurrentDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                String target = Path.GetFullPath(Path.Combine(baseFolder, filename));
                String download = Path.GetFullPath(Path.Combine(baseFolder, filename + ".updated"));
                return target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase)
                    && download.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        public static String FetchTextWithRetry(String destination, Int32 timeout = 2000, Int32 attempts = 0)
        {
            // attempts counts retries: the default 0 gives one request, 2 gives three, and -1
            // repeats until a request succeeds; every exception is swallowed, so failure shows
            // only as the null return.
            for (Int32 attempt = attempts + 1; attempts == -1 || attempt > 0; attempt--)
            {
                try
                {
                    HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(destination);
                    webRequest.Timeout = timeout;
                    return new StreamReader(webRequest.GetResponse().GetResponseStream()).ReadToEnd();
                }
                catch { }
            }
            return null;
        }
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 for the current file only, so the bar restarts
            // for each download.
            this.DownloadProgressBar.Value = e.ProgressPercentage;
            if (this.TaskbarIsAvailable)
            {
                // Runs only while GetWindowsVersion has left TaskbarIsAvailable set, which happens
                // for the Vista, 7 and 8 edition names.
                WPFExtensions.SetTaskbarProgress(this, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Runs on a worker thread so that up to 20 one-second waits for a locked target do not
        /// freeze the window; UI work is passed to the dispatcher.
        /// </summary>
        private void UpdateFile()
        {
            this.CopySucceeded = false;
            for (int i = 0; i < 20; i++)
            {
                try
                {
                    // Overwrites the original with the download, then removes the temporary copy;
                    // an exception from either step, for example while the target is open, leads
                    // to another try after a one-second sleep.
                    System.IO.File.Copy(LocalFilenames[CurrentFilenameIndex] + ".updated", LocalFilenames[CurrentFilenameIndex], true);
                    System.IO.File.Delete(LocalFilenames[CurrentFilenameIndex] + ".updated");
                    this.CopySucceeded = true;
                    // Invoke waits for the UI thread to advance CurrentFilenameIndex and then
                    // either start the next download or launch the target and close.
                    this.Dispatcher.Invoke(new MethodInvoker(delegate
                    {
                        CurrentFilenameIndex++;
                        if (CurrentFilenameIndex < LocalFilenames.Count)
                        {
                            WebClient.DownloadFileAsync(new Uri(UpdaterService + LocalFilenames[CurrentFilenameIndex]), LocalFilenames[CurrentFilenameIndex] + ".updated");
                        }
                        else
                        {
                            Process p = new Process();
                            p.StartInfo.FileName = AppToUpdate;

                            if (System.IO.File.Exists(AppToUpdate))
                            {
                                p.Start();
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Program doesn't exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            CancelClosing = true;
                            Close();
                        }
                    }), new object[] { });
                    // Leaves the loop at once, skipping the sleep.
                    break;
                }
                catch
                {

                }
                Thread.Sleep(1000);
            }
            // About 20 seconds of failed attempts end the whole update; Close must run on the UI
            // thread, so it goes through the dispatcher.
            if (!this.CopySucceeded)
            {
                System.Windows.Forms.MessageBox.Show("Unable to copy files.\nCan't write to file " + LocalFilenames[CurrentFilenameIndex] + ".\nMake sure that it isn't open.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.Dispatcher.Invoke(new MethodInvoker(delegate
                {
                    CancelClosing = true;
                    Close();
                }), new object[] { });
            }
        }
        /// <summary>
        /// On any download error the update stops; otherwise the file is installed off the UI
        /// thread.
        /// </summary>
        private void Completed(object sender, AsyncCompletedEventArgs e) {
            if (e.Error != null)
            {
                System.Windows.Forms.MessageBox.Show("Website appears to be unavailable.", "Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CancelClosing = true;
                Close();
                return;
            }
            Thread t = new Thread(new ThreadStart(UpdateFile));
            t.Start();
        }
        private void Window_Closing(object sender, CancelEventArgs e) {
            // Programmatic closes set CancelClosing and pass straight through; a user close asks
            // for confirmation and is cancelled unless Yes is chosen.
            if (!CancelClosing)
            {
                DialogResult result = System.Windows.Forms.MessageBox.Show("Are you sure you want to quit?", "Are you sure?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (result != System.Windows.Forms.DialogResult.Yes)
                    e.Cancel = true;
            }
        }
        /// <summary>
        /// Maps Environment.OSVersion to a short edition name; for example, Win32NT version 6.1
        /// gives "7", and 5.1 or 5.2 gives "XP". Unmatched versions give an empty name, reported as
        /// "Unknown" unless detailed text was appended.
        /// </summary>
        public String GetWindowsVersion(Boolean detailed = false) {
            OperatingSystem os = Environment.OSVersion;
            String edition = String.Empty;
            if (os.Platform == PlatformID.Win32Windows) {
                switch (os.Version.Minor) {
                    case 10:
                        edition = "98";
                        break;
                    case 90:
                        edition = "ME";
                        break;
                    default:
                        break;
                }
            }
            if (os.Platform == PlatformID.Win32NT) {
                switch (os.Version.Major) {
                    case 4:
                        edition = "NT 4.0";
                        break;
                    case 5:
                        switch (os.Version.Minor) {
                            case 0:
                                edition = "2000";
                                break;
                            case 1:
                                edition = "XP";
                                break;
                            case 2:
                                edition = "XP";
                                break;
                            default:
                                break;
                        }
                        break;
                    case 6:
                        switch (os.Version.Minor) {
                            case 0:
                                edition = "Vista";
                                break;
                            case 1:
                                edition = "7";
                                break;
                            case 2:
                                edition = "8";
                                break;
                            default:
                                break;
                        }

                        break;
                    case 7:
                        edition = "7";
                        break;
                    case 8:
                        edition = "8";
                        break;
                    default:
                        break;
                }
            }
            // Detailed mode appends the service pack, the revision and the full version string to
            // the edition name.
            if (detailed)
                edition = String.Concat(edition, " Service Pack ", os.ServicePack, ", Revision ", os.Version.Revision.ToString(), ", build ", os.VersionString);
            if (edition == "")
            {
                edition = "Unknown";
            }
            // These checks use the final string, including any detailed suffix; "Vista" clears
            // IsWindows7OrNewer but keeps TaskbarIsAvailable, while "XP" or "Unknown" clears both.
            if (edition != "7" && edition != "8")
            {
                IsWindows7OrNewer = false;
                if (edition != "Vista")
                    TaskbarIsAvailable = false;
            }
            return edition;
        }
    }
}
