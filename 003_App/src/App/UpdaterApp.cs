/*
 * Starts the WPF application: Main creates the UpdaterApp, points its startup URI at
 * MainWindow.xaml and runs the message loop.
 */
namespace App {
    
    
    /// <summary>
    /// App
    /// </summary>
    public sealed class UpdaterApp : global::System.Windows.Application {
        /// <summary>
        /// Sets the startup window.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeStartupUri() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            global::App.UpdaterApp app = new global::App.UpdaterApp();
            // The startup URI must be set before Run so the application knows which window to open
            // first; Main is marked STAThread because WPF needs a single-threaded apartment.
            app.InitializeStartupUri();
            app.Run();
        }
    }
}
