/*
 * Shows a splash window that fades in, then runs the application's startup on a separate STA
 * thread as seven numbered steps: a validation check against a disk serial number, settings
 * loading, building and preparing the main window, and finally showing that window modally. The
 * worker thread and the UI thread share the locked, exitProcess, Info and amountComplete fields.
 * Each step sets locked, the worker loop waits for it to clear, and all splash updates are queued
 * through the application dispatcher. Step 1 leaves its unlock to a separate waiting thread.
 * GetVersionString runs in the constructor and sets the Windows version flags that go to the main
 * window and gate taskbar progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WF = System.Windows.Forms;

using Windows7.DesktopIntegration.WindowsForms;

using System.Reflection;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.Drawing.Text;
using Microsoft.Win32;
using ICSharpCode.AvalonEdit.Highlighting;
using log4net;

using System.Management;

namespace Pridelix
{
    /// <summary>
    /// Interaction logic for SplashForm.xaml
    /// </summary>
    public sealed partial class SplashForm : System.Windows.Window
    {
        public static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.ToString());

        /// <summary>
        /// Read from the application property STARTUPMODE in the constructor and passed unchanged
        /// to the MainWindow constructor.
        /// </summary>
        string targetStartupMode;
        /// <summary>
        /// Read from the application property DELAYTIME and passed to MainWindow. A non-numeric
        /// value makes the constructor throw through Convert.ToInt32.
        /// </summary>
        int startupDelayTime;

        /// <summary>
        /// Created once the fade-in finishes. It is STA because the Activate dialogs and MainWindow
        /// are created and shown on it.
        /// </summary>
        public Thread masterThread;
        System.Windows.Forms.Timer fadeInTimer;

        /// <summary>
        /// Set by processFlow at the start of every step and waited on by doProcessing before the
        /// next one. For step 1 it is cleared on the UI thread by finishSplashStep1 instead.
        /// </summary>
        bool locked;

        PridelixSettings pridelixSettings;
        MainWindow mainWindow;

        int amountComplete;
        /// <summary>
        /// Set when validation fails, when a step throws, or when the updater is launched.
        /// doProcessing then stops before the next step and closes the splash.
        /// </summary>
        bool exitProcess;
        string MACaddressStr;

        /// <summary>
        /// Status text shown by updateSplashForm. Because that method is queued, it may show text
        /// written by a later step.
        /// </summary>
        string Info = "";
        /// <summary>
        /// These flags start true and are cleared by GetVersionString according to the detected
        /// platform.
        /// </summary>
        bool isWinHigherEq7 = true;
        bool isWinHigherEqVista = true;
        bool isWinHigherEq8 = true;

        public SplashForm()
        {

            FileVersionInfo FVI = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            WF.Application.EnableVisualStyles();

            log.Info("=============================================");
            log.Info(string.Format("Lunchtime: {0}", DateTime.Now.ToString()));
            log.Info(string.Format("Version: {0}", FVI.FileVersion.ToString()));
            log.Info("=============================================");
            log.Info("Parsing Startup. Hello Splash...");

            InitializeComponent();

            // Both properties must be set on the application before this window is created. A
            // missing key gives null, and the ToString call then throws.
            targetStartupMode = System.Windows.Application.Current.Properties["STARTUPMODE"].ToString();
            startupDelayTime = Convert.ToInt32(System.Windows.Application.Current.Properties["DELAYTIME"].ToString());

            versionLabel.Content = FVI.ProductVersion;

            // Called for its side effect of setting the isWinHigherEq7, isWinHigherEqVista and
            // isWinHigherEq8 flags from the detected platform.
            string fullOSVersionString = GetVersionString(false);

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This is a WinForms timer, so its ticks arrive on the thread that created it, which
            // is the UI thread. That lets the tick handler change Opacity directly.
            fadeInTimer = new System.Windows.Forms.Timer();
            fadeInTimer.Enabled = true;
            fadeInTimer.Interval = 10;
            fadeInTimer.Tick += new EventHandler(fadeInTimer_Tick);
        }

        void fadeInTimer_Tick(object sender, EventArgs e)
        {
            // Each tick adds 0.2 to the opacity until it reaches 1. The fade length therefore
            // depends on the starting Opacity set in the window markup.
            if (Opacity < 1)
                Opacity += 0.2;
            else
            {
                // The timer is disabled before the worker is started, so only one worker thread is
                // created.
                fadeInTimer.Enabled = false;
                masterThread = new Thread(this.doProcessing);
                masterThread.SetApartmentState(ApartmentState.STA);
                masterThread.Start();
            }
        }


        //Container for threads
        private void doProcessing()
        {
            // Runs steps 0 through 6 in order. i equal to 6 falls into processFlow's default
            // branch, which shows the main window.
            for (int i = 0; i <= 6; i++)
            {
                // This is checked before waiting because a step that threw leaves locked set.
                // Without this check the loop would wait forever.
                if (exitProcess)
                {
                    break;
                }

                while (locked)
                {
                    Thread.Sleep(10);
                }

                // This is checked again after the wait because finishSplashStep1 can set
                // exitProcess while step 1 still holds the lock.
                if (exitProcess)
                {
                    break;
                }

                processFlow(i);

            }

            // Close is queued to the UI dispatcher because the splash window belongs to the UI
            // thread and this code runs on the worker.
            App.Current.Dispatcher.BeginInvoke((System.Windows.Forms.MethodInvoker)this.Close, new object[] { });


        }

        /// <summary>
        /// Runs on the UI thread through updateUserFeedBack. It copies the shared Info and
        /// amountComplete values into the label and progress bar.
        /// </summary>
        private void updateSplashForm()
        {

            statusLabel.Content = Info;
            progressBar.Value = amountComplete;

            try
            {
                // Taskbar progress is attempted only where isWinHigherEq7 is still set; any failure is
                // logged rather than stopping the splash.
                if (isWinHigherEq7)
                    this.SetTaskbarProgress(amountComplete);
            }
            catch
            {
                log.Error("COULD NOT REACH TASKBAR");
            }
        }

        private void processFlow( int flow )
        {
            // Every step begins locked. A step that throws keeps the lock, and the loop then
            // relies on exitProcess to stop.
            locked = true;
            try
            {
                switch (flow)
                {
                    case 0:

                        Info = "Validation...";

                        // Despite its name, getMACaddress returns a disk drive serial number. That
                        // value keys the Activation check and the Activate dialogs.
                        MACaddressStr = getMACaddress();
                        log.Info("Reads MAminussc Address...");

                        Activation activation = new Activation(MACaddressStr);

                        // If the activation check fails, the test-period result picks the dialog
                        // mode. An expired period shows the dialog with false and rechecks with
                        // true. Otherwise the splash is hidden, the dialog is shown with true, and
                        // a passing recheck shows the splash again. A failing recheck in either
                        // branch ends startup.
                        if (!activation.CheckActivation(false))
                        {
                            if (activation.TestPeriodExpired())
                            {
                                Activate repairGUI = new Activate(MACaddressStr, false);
                                repairGUI.ShowDialog();
                                if (!activation.CheckActivation(true))
                                    exitProcess = true;
                            }
                            else
                            {
                                // Hide and Show are marshalled to the UI thread with a blocking
                                // Invoke. The splash stays hidden while the modal dialog runs on
                                // this worker.
                                App.Current.Dispatcher.Invoke((WF.MethodInvoker)this.Hide);
                                Activate repairGUI = new Activate(MACaddressStr, true);
                                repairGUI.ShowDialog();

                                if (!activation.CheckActivation(false))
                                {
                                    exitProcess = true;
                                }
                                else
                                {
                                    App.Current.Dispatcher.Invoke((WF.MethodInvoker)this.Show);
                                }

                            }



                        }
                        
                        updateUserFeedBack(0);

                        break;

                    case 1:
                        log.Info("Generating instant-on PridelixSettings object...");
                        pridelixSettings = new PridelixSettings();
                        // With flow equal to 1 this gives ((1 - 0.5) / 5) * 100, so the bar shows
                        // 10. Later steps use the same scale, so step 2 shows 30 then 40, step 3
                        // shows 60, and step 4 shows 70 then 80.
                        updateUserFeedBack(Convert.ToInt32(((Convert.ToDouble(flow) - 0.5) / 5.0) * 100.0));

                        log.Info("Pass on PridelixSetting object...");
                        // The settings object may finish on its own. This thread polls it and then
                        // clears locked through finishSplashStep1, which is why step 1 does not
                        // unlock itself at the end of the switch.
                        new Thread(new ThreadStart(waitForPridelixSettings)).Start();
                        break;

                    case 2:
                        log.Info("Create the main window instant-on without reloading all the settings...");
                        mainWindow = new MainWindow(
                            targetStartupMode,
                            startupDelayTime,
                            this,
                            isWinHigherEq8,
                            isWinHigherEq7,
                            isWinHigherEqVista,
                            pridelixSettings,
                            MACaddressStr
                            );
                        updateUserFeedBack(Convert.ToInt32(((Convert.ToDouble(flow) - 0.5) / 5.0) * 100.0));

                        log.Info("Loading window objects...");
                        mainWindow.createWindows();
                        Info = "Cookin'...";
                        updateUserFeedBack(Convert.ToInt32((Convert.ToDouble(flow) / 5.0) * 100.0));
                        break;

                    case 3:
                        log.Info("Loading image assets...");
                        mainWindow.generateWPFImages();
                        Info = "Gets ColouredCode...";
                        updateUserFeedBack(Convert.ToInt32((Convert.ToDouble(flow) / 5.0) * 100.0));
                        break;

                    case 4:

                        log.Info("Loading code highlighting file...");
                        mainWindow.makeSyntaxList();
                        updateUserFeedBack(Convert.ToInt32(((Convert.ToDouble(flow) - 0.5) / 5.0 * 100.0)));

                        log.Info("Flip settings...");
                        mainWindow.refreshSettings(true);

                        Info = "Loads Setting...";
                        updateUserFeedBack(Convert.ToInt32((Convert.ToDouble(flow) / 5.0) * 100.0));

                        break;

                    case 5:
                        log.Info("Register installed Packages...");
                        mainWindow.makePackages(mainWindow.miktexfolder);
                        // Step 5 shows three sub-steps as 4.34, 4.67 and 5 out of 5. That gives
                        // bar values of 87, 93 and 100 after rounding.
                        updateUserFeedBack(Convert.ToInt32(((Convert.ToDouble(flow) - 0.66) / 5.0) * 100.0));

                        log.Info("Register manual Package files...");
                        mainWindow.loadProfiles();
                        updateUserFeedBack(Convert.ToInt32(((Convert.ToDouble(flow) - 0.33) / 5.0) * 100.0));

                        log.Info("Register external scripts...");
                        mainWindow.scripts.loadScripts();
                        Info = "Loadun scripts...";
                        updateUserFeedBack(Convert.ToInt32((Convert.ToDouble(flow) / 5.0) * 100.0));

                        break;

                    default:
                        // Step 6 and any higher value land here. It finishes the main window and
                        // hides the splash, which is not closed yet.
                        Thread.Sleep(100);

                        log.Info("Parses WF tab items to ElementHost...");
                        mainWindow.loadWFControls();

                        log.Info("Restores window sizes...");
                        mainWindow.restoreMainSize();

                        locked = true;
                        // The splash is only hidden so that it can be shown again if the main
                        // window asks for a layout reset.
                        App.Current.Dispatcher.BeginInvoke((WF.MethodInvoker)this.splashClose);

                        log.Info("Open main window...");
                         
                        // ShowDialog blocks this worker until the main window closes. Everything
                        // after it in the method runs only after that.
                        mainWindow.ShowDialog();
                        break;
                }

                // Step 1 is excluded because its lock is released later by finishSplashStep1.
                if(flow != 1)
                    locked = false;

                if (flow == 6)
                {
                    // A non-null resetToLayout after the main window closes restarts the whole
                    // startup. The bar is reset, the splash is shown again, and doProcessing runs
                    // recursively from step 0 on the same worker thread.
                    if (mainWindow.resetToLayout != null)
                    {
                        updateUserFeedBack(0);
                        App.Current.Dispatcher.Invoke((WF.MethodInvoker)this.Show);
                        this.doProcessing();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in a step is logged with its step number. Setting exitProcess
                // makes doProcessing stop and close the splash.
                log.Error("Startup step " + flow + " failed", ex);
                exitProcess = true;
            }

        }

        /// <summary>
        /// Queries WMI Win32_DiskDrive instances and returns the first non-empty SerialNumber. It
        /// returns an empty string if no drive has one.
        /// </summary>
        private string getMACaddress()
        {
            ManagementClass nac = new ManagementClass("Win32_DiskDrive");
            using (ManagementObjectCollection.ManagementObjectEnumerator nacs = nac.GetInstances().GetEnumerator())
            {
                while (nacs.MoveNext())
                {
                    ManagementObject ni = (ManagementObject)nacs.Current;
                    if (ni != null)
                    {
                        if (ni["SerialNumber"] != null)
                        {
                            string test = ni["SerialNumber"].ToString();
                            if (test != string.Empty)
                                return test;
                        }
                    }
                }
            }
            return "";

           
        }

        /// <summary>
        /// The short sleep spaces out updates from the worker. The UI refresh is queued, not waited
        /// for, so updateSplashForm reads whatever amountComplete holds when it runs.
        /// </summary>
        private void updateUserFeedBack(int newAmount = -1)
        {
            System.Threading.Thread.Sleep(10);
            amountComplete = newAmount;
            App.Current.Dispatcher.BeginInvoke((WF.MethodInvoker)this.updateSplashForm);
        }


        private void splashClose()
        {
            this.Hide();
        }

        private void waitForPridelixSettings()
        {
            
            int waitTimer = 0;

            // The loop gives up after about 400 checks of 10 ms each, roughly four seconds.
            // finishSplashStep1 is then queued whether or not the settings object completed.
            while (!pridelixSettings.completed)
            {
                if (waitTimer++ >= 400)
                    break;
                Thread.Sleep(10);
            }

            App.Current.Dispatcher.BeginInvoke((WF.MethodInvoker)this.finishSplashStep1);
        }


        /// <summary>
        /// Runs on the UI thread. If the settings report a downloaded update, it starts the updater
        /// and sets exitProcess so startup stops after this step. It then sets the bar to 20 and
        /// releases the lock held since step 1.
        /// </summary>
        private void finishSplashStep1()
        {
            if (pridelixSettings.updateDownload)
            {
                try
                {
                    Process p1 = new Process();
                    p1.StartInfo = new ProcessStartInfo(pridelixSettings.updaterName);
                    bool _ret = p1.Start();
                    // exitProcess is set only when Start returns without throwing. A failed launch
                    // is logged and startup continues.
                    exitProcess = true;

                }
                catch (Exception ex)
                {
                    log.Error("Could not start the updater", ex);
                }
                
            }
            

            statusLabel.Content = Info = "Configuring TeX digest preinit...";
            progressBar.Value = Convert.ToInt32(20);

            locked = false;

        }


        /// <summary>
        /// Determines full os version with product name, major service pack and build version properties
        /// </summary>
        /// <param name="fullInfo">returns detailed info on os version</param>
        public String GetVersionString( bool fullInfo = false )
        {
            OperatingSystem os = Environment.OSVersion;

            String Platform="";

            // Only minor versions 10 and 90 are named on this platform. Other values leave
            // Platform empty, and it later becomes UNKNOWN unless fullInfo appends text.
            if( os.Platform == PlatformID.Win32Windows ) 
            { 
                //Platform is Windows 95, Windows 98, Windows 98 Second Edition, or Windows Me.

                if( os.Version.Minor == 10 )
                    Platform = "Microsoft Windows 98"; 
                if( os.Version.Minor == 90 )
                    Platform = "Microsoft Windows Me"; 
            } 
            if( os.Platform == PlatformID.Win32NT )
            { 
                //Platform is Windows NT 3.51, Windows NT 4.0, Windows 2000, or Windows XP. 
                if( os.Version.Major == 4 )
                    Platform = "Microsoft Windows NT 4.0"; 
                if( os.Version.Major == 5 )
                {
                    switch( os.Version.Minor )
                    {
                        case 0:
                            Platform = "Microsoft Windows 2000";
                            break;
                        case 1:
                            Platform = "Microsoft Windows XP";
                            break;
                        case 2:
                            Platform = "Microsoft Windows Server 2003";
                            break;
                    }
                }

                // For example, version 6.1 gives Windows 7, and 6.3 matches no branch, so it
                // reports UNKNOWN.
                if (os.Version.Major == 6)
                {
                    if (os.Version.Minor == 0)
                    {
                        Platform = "Microsoft Windows Vista";
                    }
                    else if (os.Version.Minor == 1)
                    {
                        Platform = "Microsoft Windows 7";
                    }
                    else if (os.Version.Minor == 2)
                    {
                        Platform = "Microsoft Windows 8";
                    }
                }
                else if (os.Version.Major == 7)
                {
                    Platform = "Microsoft Windows 7";
                }
                else if (os.Version.Major == 8)
                {
                    Platform = "Microsoft Windows 8";
                }
            }
            
            // Service pack, revision and version string are added before the flag checks below.
            // Those checks compare the whole string, so a call with fullInfo true leaves only
            // isWinHigherEqVista possibly unchanged and clears the other two flags.
            if (fullInfo)
                Platform = Platform + " " + os.ServicePack + "(" + os.Version.Revision.ToString() + ") - "+os.VersionString;

            if (Platform == "")
                Platform = "UNKNOWN";

            // Taskbar progress (isWinHigherEq7) stays on only for Windows 7 or 8, isWinHigherEqVista also
            // allows Vista, and isWinHigherEq8 is set only for Windows 8.
            if( Platform != "Microsoft Windows 7" )
            {
                // For example, Windows XP clears both isWinHigherEq7 and isWinHigherEqVista. Vista
                // clears only isWinHigherEq7.
                if (Platform != "Microsoft Windows 8")
                {
                    isWinHigherEq7 = false;
                    if (Platform != "Microsoft Windows Vista")
                        isWinHigherEqVista = false;
                }
            }

            // This flag is assigned on every call, unlike the two above, which are only ever
            // cleared.
            if (Platform == "Microsoft Windows 8")
                isWinHigherEq8 = true;
            else
                isWinHigherEq8 = false;

            return Platform;
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

    }
}
