/*
 * Sets up the application: only one instance may run, the app may not run from C:\Program Files,
 * F1 opens the help, and any exception the UI dispatcher does not handle becomes an optional
 * uploaded problem report followed by process exit. OnStartup works in this order: the mutex
 * check, the select-all handlers for TextBox, the install-folder check, the help probe, and last
 * the F1 handler for every Window. GetHelpPath sets _helpPath and _helpIsLocal together, and
 * GetMostSpecificHelpPath reads both on each key press. OnExit releases the mutex and Dispose
 * closes it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text;
using System.Reflection;
using System.Net;
using System.IO;
using System.Net.Mail;

namespace FFT
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed partial class App : Application, IDisposable
    {
        /// <summary>
        /// The first instance holds this from startup to exit; a second instance sets it to null so
        /// that OnExit does not release a mutex it never owned.
        /// </summary>
        private Mutex _instanceMutex;
        /// <summary>
        /// Either the online help URL or the local index.html path, chosen once at startup.
        /// </summary>
        private string _helpPath;
        /// <summary>
        /// Stored exactly as given; the JavaPath getter adds the trailing backslash.
        /// </summary>
        private string _javapath = "";
        /// <summary>
        /// Set during OnStartup and exposed read-only through FFTRootDirectory.
        /// </summary>
        private string _fftRoot = "";

        // True while the local copy of the help is used; fragment identifiers
        // are then not appended to the help path.
        private bool _helpIsLocal = true;

        public App()
        {
            // Subscribed in the constructor, before startup runs, so exceptions the UI dispatcher
            // does not handle reach the problem-report handler.
            DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(GlobalExceptionHandler);
        }

        /// <summary>
        /// Tests the online help by opening a stream to it. On success it sets _helpIsLocal to
        /// false and returns the URL. Any exception, such as no network or an HTTP error, is
        /// swallowed and the local fallback is returned. For example, with BaseDirectory D:\FFT\
        /// the fallback is D:\FFT\fft_help\index.html. Startup waits until the request completes or
        /// fails.
        /// </summary>
        private string GetHelpPath()
        {
            bool helpIsOnline = false;
            string helpOnline = Constants.APPLICATION_HELP_URL;
            string helpAltLocal = String.Format(@"{0}fft_help\index.html", AppDomain.CurrentDomain.BaseDirectory);

            try
            {
                using (var client = new System.Net.WebClient())
                    using (client.OpenRead(helpOnline))
                    {
                        helpIsOnline = true;
                        _helpIsLocal = false;
                    }
            }
            catch
            {
            }

            // If the online help is accessible, always use it. It will be kept
            // current and Windows file path handling should make it compatible
            // with most Windows file systems.
            return helpIsOnline ? helpOnline : helpAltLocal;
        }

        /// <summary>
        /// Finds the name by substring tests in order, so the first match wins. For example,
        /// "Microsoft Windows NT 6.1.7601 Service Pack 1" gives "Windows 7 - Microsoft Windows NT
        /// 6.1.7601 Service Pack 1". Any unlisted version gives "Windows ???", and the raw string
        /// is always appended.
        /// </summary>
        private String GetOSVersion()
        {
            var v = Environment.OSVersion.ToString();
            var os = String.Empty;
            if (v.Contains("5.1") || v.Contains("5.2"))
                os = "Windows XP";
            else if (v.Contains("6.0"))
                os = "Windows Vista";
            else if (v.Contains("6.1"))
                os = "Windows 7";
            else if (v.Contains("6.2"))
                os = "Windows 8";
            else if (v.Contains("6.3"))
                os = "Windows 8.1";
            else
                os = "Windows ???";

            return String.Format("{0} - {1}", os, v);
        }

        /// <summary>
        /// Builds the plain-text report: the build triple, local time, OS, install folder and
        /// email, then the exception message and stack trace. The inner-exception header is always
        /// written; only its message and trace depend on an inner exception being present, and
        /// deeper inner exceptions are not followed.
        /// </summary>
        private String BuildErrorReportContents(Exception e, String emailAddress)
        {
            var t = WindowUtils.ReadEmbeddedVersion();
            var sb = new StringBuilder();
            sb.Append(String.Format("FFT build = {0}:{1}:{2}\n", t.Item1, t.Item2, t.Item3));
            sb.Append(String.Format("Date = {0}\n", DateTime.Now.ToString()));
            sb.Append(String.Format("OS = {0}\n", GetOSVersion()));
            sb.Append(String.Format("Install directory = {0}\n", AppDomain.CurrentDomain.BaseDirectory));
            sb.Append(String.Format("Email = {0}\n", emailAddress));
            sb.Append(String.Format("\n{0}\n", e.Message));
            sb.Append(String.Format("\n{0}\n", e.StackTrace));
            sb.Append("\n --- Inner Exception --- \n");
            if (e.InnerException != null)
            {
                sb.Append(String.Format("\n{0}\n", e.InnerException.Message));
                sb.Append(String.Format("\n{0}\n", e.InnerException.StackTrace));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Copies the written report file to the remote reports folder over SCP. The host, user
        /// name and password are stored encrypted and are decrypted with SimplerAES only when the
        /// connection info is built. Connect or upload failures throw out of this method to the
        /// caller.
        /// </summary>
        private void CopyProblemReport(String filename)
        {
            // These are required for connecting to ssh server.
            String encryption_key = "<ENCRYPTED_HOST>";
            String username = "<ENCRYPTED_USERNAME>";
            String password = "<ENCRYPTED_PASSWORD>";

            SimplerAES enc = new SimplerAES();

            Renci.SshNet.ConnectionInfo connInfo = new Renci.SshNet.PasswordConnectionInfo(enc.Decrypt(encryption_key), enc.Decrypt(username), enc.Decrypt(password));

            using (var client = new Renci.SshNet.ScpClient(connInfo))
            {
                client.Connect();
                var sourceFile = new FileInfo(filename);
                client.Upload(sourceFile, "./reports");
                client.Disconnect();
            }
        }

        /// <summary>
        /// A crude global exception handler that puts up a problem report dialog, uploads the
        /// report if the user agrees and gives up after that.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GlobalExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The finally block ends the process in every case: when the user declines, when the
            // report is sent, or when writing or uploading throws. An exception from the try block
            // is therefore never shown, and e.Handled is never set.
            try
            {
                var errorReport = new ProblemReport(e.Exception.Message);
                // ShowDialog returns a nullable bool, and a dialog closed with no result counts as
                // declined.
                if (errorReport.ShowDialog() ?? false)
                {
                    // GetTempFileName creates an empty, uniquely named file in the temp folder,
                    // and the report then overwrites it.
                    String path = Path.GetTempFileName();
                    File.WriteAllText(path, BuildErrorReportContents(e.Exception, errorReport.Email));
                    if ( File.Exists(path)) {
                        CopyProblemReport(path);
                    }
                }
            }
            finally
            {
                Application.Current.Shutdown();
                // Exit(1) ends the process at once with code 1 rather than going back to the
                // dispatcher with the exception still unhandled.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// The class handler for both keyboard focus and mouse capture on TextBox, so tabbing or
        /// clicking into a box selects all of its text.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox source = sender as TextBox;

            source.SelectAll();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            bool onlyInstance;
            // With initiallyOwned true the first process owns the named mutex; onlyInstance is
            // false when another process already created it.
            _instanceMutex = new Mutex(true, Constants.APPLICATION_MUTEX, out onlyInstance);

            // A second launch shuts down before it registers any handler or tests the help
            // location.
            if (!onlyInstance)
            {
                _instanceMutex = null;
                Application.Current.Shutdown();
                return;
            }

            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotMouseCaptureEvent, new RoutedEventHandler(TextBox_GotFocus));

            // First, find out where the root of the application installation directory is.
            GetApplicationRootDirectory();

            _helpPath = GetHelpPath();

            // PreviewKeyDown tunnels, so each Window sees every key before its controls do;
            // ExecuteHelpForF1 filters for F1.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new RoutedEventHandler(ExecuteHelpForF1));

            base.OnStartup(e);
        }

        private void ExecuteHelpForF1(object sender, RoutedEventArgs e)
        {
            var pagePath = GetMostSpecificHelpPath(e);

            // The cast to KeyEventArgs depends on this handler being registered only for
            // PreviewKeyDownEvent.
            if (Key.F1 == (e as KeyEventArgs).Key)
            {
                try
                {
                    // The fixed fragment is passed as a process argument, separate from any
                    // fragment already in pagePath. Failures to launch are ignored.
                    Process.Start(pagePath, "#fuelbed-selector");
                }
                catch (Exception )
                {}
                // Marking the event handled stops F1 from reaching the focused control.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Records the base directory. When that path, lowercased, starts with c:\program files, it
        /// shows a modal error and requests shutdown; "C:\Program Files (x86)\..." also matches.
        /// OnStartup continues after this call returns.
        /// </summary>
        private void GetApplicationRootDirectory()
        {
            _fftRoot = AppDomain.CurrentDomain.BaseDirectory;

            if (_fftRoot.ToLower().StartsWith(@"c:\program files"))
            {
                MsgBox w = new MsgBox("Error:", "\n\n\n\n     The Fuel and Fire tools application cannot be run from the \"C:\\Program Files\" directory. Please choose another install location.     \n\n\n\n");
                w.ShowDialog();
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Used only for online help. It walks up from the event source through each element's
        /// Parent, read by reflection, and appends the first non-null Tag as a fragment. For
        /// example, an untagged TextBox inside a Grid tagged fuelbed-list gives the URL followed by
        /// #fuelbed-list. If no ancestor has a Tag, the bare URL is returned.
        /// </summary>
        private string GetMostSpecificHelpPath(RoutedEventArgs e)
        {
            // When the local help file is used, just return the basic file path
            // (home page) without a fragment identifier, which sends the user to
            // the top-level of the help file.
            if (_helpIsLocal)
                return _helpPath;

            var path = _helpPath;
            var control = e.Source;
            while (null != control)
            {
                PropertyInfo tag = control.GetType().GetProperty("Tag");
                string controlIdentifier = (string)tag.GetValue(control, null);
                if (null != controlIdentifier)
                {
                    path = String.Format("{0}#{1}", path, controlIdentifier);
                    break;
                }

                PropertyInfo parent = control.GetType().GetProperty("Parent");
                control = parent.GetValue(control, null);
            }
            return path;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // This is null for a second instance. ReleaseMutex must run on the thread that
            // acquired the mutex, which is the UI thread that ran OnStartup.
            if (_instanceMutex != null)
            {
                _instanceMutex.ReleaseMutex();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// The getter appends one trailing backslash to a non-empty path so that callers can
        /// concatenate file names; C:\Java\bin becomes C:\Java\bin\. An empty value, which
        /// CheckAndSetJava leaves when java is on the PATH, is returned as is.
        /// </summary>
        public string JavaPath
        {
            get
            {
                if (_javapath.Length > 0)
                {
                    if (!_javapath.EndsWith(@"\"))
                    {
                        return String.Format(@"{0}\", _javapath);
                    }
                    else
                    {
                        return _javapath;
                    }
                }
                else
                {
                    return this._javapath;
                }
            }
            set
            {
                _javapath = value;
            }
        }

        public string FFTRootDirectory
        {
            get
            {
                return _fftRoot;
            }
        }

        /// <summary>
        /// Only closes the handle; ownership is released in OnExit.
        /// </summary>
        public void Dispose()
        {
            _instanceMutex.Close();
        }
    }
}
