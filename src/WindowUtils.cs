using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using Com.StellmanGreene.CSVReader;

namespace FFT
{
    public class WindowUtils
    {
        #region Source for F1 HELP Dialog

        /// <summary>
        /// Raises PreviewKeyDown for F1 straight on the focused element, so help handlers run as if
        /// the key were pressed. Something must have keyboard focus, or target is null.
        /// </summary>
        public static void SendF1ForHelp(Window topLevelWindow)
        {
            // Simulate a F1 key press for the specified window
            Key key = Key.F1;
            IInputElement target = Keyboard.FocusedElement;
            RoutedEvent routedEvent = Keyboard.PreviewKeyDownEvent;
            target.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(topLevelWindow), 0, key)
            {
                RoutedEvent = routedEvent
            });
        }

        #endregion

#region REFACTOR 234
        /// <summary>
        /// check if java is present and on the PATH
        /// </summary>
        /// <returns>true if java is on the path or java path is set in FFT.xml, false otherwise.</returns>
        public static bool RuntimeJavaCheck()
        {
            // PATH is tried first; the configured JavaPath is tried only when that fails. On
            // failure a modal message is shown and false is returned.
            bool result = false;
            if (!WindowUtils.JavaOnPath("java"))
            {
                // is the user has specified it in FFT.xml-
                if (((App)(App.Current)).JavaPath != null && ((App)(App.Current)).JavaPath.Length > 0)
                {
                    // JavaPath is joined to "java.exe" with no separator, so it must end in a
                    // backslash: "c:\Program Files\Java\jre7\bin\" gives "c:\Program
                    // Files\Java\jre7\bin\java.exe".
                    string javaHome = string.Format("{0}java.exe", ((App)(App.Current)).JavaPath);
                    result = WindowUtils.JavaOnPath(javaHome);                    
                }
            }
            else
            {
                result = true;
            }

            if (!result)
            {
                string[] lines = {
                    "\nFFT can't find java.exe on your system. Java is required to run the calculators.",
                    "\nDownload and install java from here:\n   https://www.java.com/download", 
                    "\nIf java is installed, either:",
                    "A.) Add the location to your path (google \"set path in windows\")",
                    "or",
                    "B.) Edit the FFT.xml file in your FFT installation directory",
                    "      Add this line (with the *exact* path to java.exe substituted):",
                    "      <JavaHome>Path to Java here</JavaHome>",
                    "\nIt will look something like this:\n",                
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                    "<configuration>",
                    "  <ShowSplash>0</ShowSplash>",
                    "  <UseMetric>0</UseMetric>",
                    "  <JavaHome>c:\\Program Files\\Java\\jre7\\bin\\</JavaHome>",
                    "  <FBEditor />",
                    "</configuration>"
                                    };

                // Lines that begin with "\n" come out as blank lines in the message.
                string msg = string.Join("\n", lines);
                MsgBox m = new MsgBox("Error:", msg);
                m.ShowDialog();
            }
            return result;
        }

        /// <summary>
        /// Runs "&lt;java_exe&gt; -version" without the shell, so a bare name is found through
        /// PATH. A failure to start counts as false. Only exit code 0 counts as true. WaitForExit
        /// has no timeout, so this blocks the calling thread until java exits.
        /// </summary>
        public static bool JavaOnPath(string java_exe = "java")
        {
            bool result = false;


            ProcessStartInfo startInfo = new ProcessStartInfo(string.Format("{0}", java_exe));
            startInfo.Arguments = "-version";
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
                        
            try
            {
                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                    result = (p.ExitCode == 0) ? true : false;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        private static string ProgramFilesx86()
        {
            // Pointer size 8 means a 64-bit process. PROCESSOR_ARCHITEW6432 is set for a 32-bit
            // process on 64-bit Windows. Either way the x86 folder exists. Otherwise ProgramFiles
            // is the only program folder.
            if (8 == IntPtr.Size
                || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            return Environment.GetEnvironmentVariable("ProgramFiles");
        }
        // for windows 7 at least.
        private static string ProgramFiles()
        {
            // Fixed path; no environment variable is read.
            return "C:\\Program Files";            // ignore users directive.
        }
        /// <summary>
        /// Returns the folder of the first java.exe found under either Java folder, with its
        /// trailing backslash. "C:\Program Files\Java\jre7\bin\java.exe" gives "C:\Program
        /// Files\Java\jre7\bin\". Returns an empty string when none is found. Both entries can name
        /// the same folder; only the first match is used.
        /// </summary>
        public static string FindJavaExe()
        {
            string result = "";
            string javaExe = "java.exe";
            List<string> pathsToCheck = new List<string>();
            if (Directory.Exists(ProgramFilesx86()))
            {
                pathsToCheck.Add(string.Format("{0}\\Java", ProgramFilesx86()));
            }
            if (Directory.Exists(ProgramFiles()))
            {
                pathsToCheck.Add(string.Format("{0}\\Java", ProgramFiles()));
            }

            List<string> pathsWithJava = new List<string>();
            foreach (string s in pathsToCheck)
            {
                try
                {
                    // A folder that is missing or unreadable is skipped, and the other folder is
                    // still searched.
                    string[] arrCheck2 = Directory.GetFiles(s, javaExe, SearchOption.AllDirectories);
                    foreach (string s2 in arrCheck2)
                    {
                        pathsWithJava.Add(s2);
                    }
                }
                catch (Exception)
                { } // doesn't exist. Or other exception.
            }

            if (pathsWithJava.Count > 0)
            {
                result = pathsWithJava[0].Substring(0, (pathsWithJava[0].Length - javaExe.Length));
            }
            return result;
        }
#endregion

#region HANDLES_SAVING_AND_READING_USERSETTINGS_FROM/TO_APP_SETTINGS_UTIL
        /// <summary>
        /// checkForMe is an XPath relative to the root, such as "JavaHome". A missing file, bad XML
        /// or absent element all give "", as does an element that exists but is empty.
        /// </summary>
        public static string GetAppConfigElement(string checkForMe)
        {
            string result = "";
            if (File.Exists(Constants.CONFIG_FILE))
            {
                try
                {
                    XDocument doc = XDocument.Load(Constants.CONFIG_FILE);
                    XElement root = doc.Root;
                    XElement metric = root.XPathSelectElement(checkForMe);
                    if (metric != null)
                    {
                        result = metric.Value;
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Saves the element name as elementName if it already exists.
        /// Adds the elementName as an element with value elementValue otherwise.
        /// <para>Expected that the result will be placed under
        ///          a result <Configuration> element</para>
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        public static void SaveConfigElement(string elementName, string elementValue)
        {
            // passthrough to maintain current signature rather than passing tuple.
            SaveConfigElements(new List<Tuple<string,string>>{ new Tuple<string, string>(elementName, elementValue) });
        }

        /// <summary>
        /// updates the provided element name/value pairs.
        /// </summary>
        /// <param name="elementAndValue">Values to persist are key name and value supplied</param>
        public static void SaveConfigElements(List<Tuple<string, string>> elementAndValue)
        {
            // Load is outside the try, so a malformed existing file throws to the caller before
            // anything is written.
            XDocument doc = (File.Exists(Constants.CONFIG_FILE)) ? XDocument.Load(Constants.CONFIG_FILE) : new XDocument(new XElement(Constants.CONFIG_CONFIGURATION));

            try
            {
                XElement root = doc.Root;
                foreach(Tuple<string, string> t in elementAndValue)
                {
                    // Item1 is used both as an XPath and as a new element name, so it must be a
                    // plain element name. An exception stops the loop, but the pairs already
                    // applied are still saved.
                    XElement metric = root.XPathSelectElement(t.Item1);
                    if (metric != null)
                    {
                        // that element exists already-
                        metric.Value = t.Item2;
                    }
                    else
                    {
                        // it doesn't
                        root.Add(new XElement(t.Item1, t.Item2));
                    }
                }
            }
            catch (Exception)
            {
                
            }
            finally
            {
                // Always runs and rewrites the whole document, even after a failed update.
                doc.Save(Constants.CONFIG_FILE);
            }
        }
#endregion

#region file_in_use
        public static void ShowFileInUseMessageBox(string filename)
        {
            MessageBox.Show(
                    string.Format("Error: The results file:\n\n\t{0}\n\nis open in another application. Please close the file and rerun.", filename),
                    "!!! Error !!!");
        }
        /// <summary>
        /// Probes with an exclusive read/write open; an IOException means another process holds the
        /// file. A missing file reports false. Other exceptions, such as access denied, reach the
        /// caller.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            bool result = false;
            FileStream stream = null;

            if (File.Exists(file.FullName))
            {
                try
                {
                    stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    result = true;
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            return result;
        }
#endregion

#region handles_exceptions
        /// <summary>
        /// handle uncaughts/exceptions with Msg, close window, and exit thread.
        /// </summary>
        static bool _ExceptionHandlerCalled = false;
        /// <summary>
        /// Only the first call in the process does anything; later calls return silently, because
        /// the flag is never reset. That first call closes the window, shows the FFT stack lines
        /// and always throws.
        /// </summary>
        public static void FFTHandleException(string location, Exception currentException, Window win=null)
        {
            if (!WindowUtils._ExceptionHandlerCalled)
            {
                // this was getting called multiple times when FSearch was throwing exceptions everywhere.
                // ensure FFT only rethrows from the first exception;
                WindowUtils._ExceptionHandlerCalled = true;
                if (win != null)
                {
                    win.Close();
                }

                // See if sender/where exception sent from of was FFT code - show as much as we can of the path
                List<string> FFTStackRolled = new List<string>();
                string stack = currentException.StackTrace;
                foreach (string s in stack.Split('\n'))
                {
                    if (s.Contains("FFT"))
                    {
                        FFTStackRolled.Add(s);
                    }
                }

                // No FFT lines give "None", one gives that line, and several are joined with
                // newlines.
                string displayRolled = (FFTStackRolled.Count > 0) ? (FFTStackRolled.Count > 1) ? string.Join("\n", FFTStackRolled) : FFTStackRolled[0] : "None";
                {
                    string msg = string.Format("{0}:\n{1}", location, displayRolled);
                    MsgBox m = new MsgBox("Exception", msg);
                    m.ShowDialog();

                    string repack = string.Format("Rethrow to end application: {0}", currentException.Message);
                    throw new Exception(repack, currentException);
                }
            }
        }
#endregion
#region performance_timing
        /// <summary>
        /// times how long a given action takes, returns a Timespan with results. Eg
        /// TimeSpan t = WindowUtils.TimeAction(DoWhatITimed, "!!! Here is some timed exec!!!.");
        /// Console.WriteLine("DoWhatITimed took: "+ t);
        /// If you'd like the time in ms use:
        /// Console.WriteLine("DoWhatITimed took: " + t.TotalMilliseconds);
        /// </summary>
        /// <param name="blockingAction"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public static TimeSpan TimeAction(Action<string> blockingAction, string arg)
        {
            // Elapsed wall time includes anything the action waits on. If the action throws, no
            // time is returned.
            Stopwatch sw = Stopwatch.StartNew();
            blockingAction(arg);
            sw.Stop();
            return sw.Elapsed;
        }
        public static TimeSpan TimeAction(Action blockingAction)
        {
            Stopwatch sw = Stopwatch.StartNew();
            blockingAction();
            sw.Stop();
            return sw.Elapsed;
        }

#endregion
#region window_sizing

        /// <summary>
        /// sizes the window to the given percentage of the primary screen
        /// and centers it on the screen.
        /// </summary>
        /// <param name="w">the window to size</param>
        /// <param name="percent">percentage of the primary screen to use</param>
        public static void SetWindowStartupPosSize(Window w, int percent=90)
        {
            // work w/screen percentage figures, then work this into our method to
            // set the window dimensions
            double screenPercent = (double)percent * 0.01;
            // With percent 90 the window takes 0.9 of the screen and 0.05 is left on each side:
            // 1920x1080 gives 1728x972 at left 96, top 54. Over 100 the margins go negative.
            double remainingScreen = (1- screenPercent) / 2;
            double w_width_max = SystemParameters.PrimaryScreenWidth; // get the primary screen width
            double w_height_max = SystemParameters.PrimaryScreenHeight; // get the primary screen height
            double inLeft = w_width_max * remainingScreen;
            double inTop = w_height_max * remainingScreen;
            w.Height = w_height_max * screenPercent; // height
            w.Width = w_width_max * screenPercent; // width
            w.Left = inLeft;
            w.Top = inTop;
            // Left and Top already give the centered spot that CenterScreen gives, so both agree
            // whichever takes effect.
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        public static void SetWindowStartupPosSize(Window win, string inLeft, string inTop, string width, string height)
        {
            double w_width_max = SystemParameters.PrimaryScreenWidth; // get the primary screen width
            double w_height_max = SystemParameters.PrimaryScreenHeight; // get the primary screen height
            // Values are read in the invariant culture, as the callers write them (a comma
            // separates the values), and double.Parse throws on null or non-numeric text.
            double w_width_to_set = double.Parse(width, CultureInfo.InvariantCulture);
            double w_height_to_set = double.Parse(height, CultureInfo.InvariantCulture);
            double window_top = double.Parse(inLeft, CultureInfo.InvariantCulture);
            double window_left = double.Parse(inTop, CultureInfo.InvariantCulture);
            // window_top carries inLeft and is applied to Left; window_left carries inTop and is
            // applied to Top. Size is compared to the primary screen. Position must only be
            // non-negative.
            if ((w_width_max >= w_width_to_set) && (w_height_max >= w_height_to_set)
                && window_top >= 0 && window_left >= 0)
            {
                win.Left = window_top;
                win.Top = window_left;
                win.Height =w_height_to_set;
                win.Width = w_width_to_set;
            }
            else
            {
                // fall back to using 90% of the screen size; this
                // also sets the window location and size.
                SetWindowStartupPosSize(win);
            }
        }

#endregion

        /// <summary>
        /// Getting a type wasn't throwing anyone off so took the type out. Goal
        /// is to not have to pass one in.
        /// </summary>
        /// <typeparam name="T">The type of the object you are checking against</typeparam>
        /// <param name="thiss">this$instance</param>
        /// <param name="propName">The field name you are asking after, ie the XAML element names</param>
        /// <returns></returns>
        public static string GetPropValueFromString<T>(T thiss, string propName)
        {
            // propName must name a public instance property, or GetProperty returns null. A null
            // or non-string value gives "".
            string result = thiss.GetType().GetProperty(propName).GetValue(thiss, null) as string;
            if(result != null)
            {
                return result;
            }
            return "";
        }

        public static bool GetPropValueFromBool<T>(T thiss, string propName)
        {
            // Unboxing cast: the property must hold a bool, or this throws.
            bool result = (bool)thiss.GetType().GetProperty(propName).GetValue(thiss, null);
            return result;
        }

        /// <summary>
        /// tests the values tracked for change
        /// </summary>
        /// <typeparam name="T">Type of your instance</typeparam>
        /// <param name="thiss">this$instance</param>
        /// <param name="tracker">field names to test for value change</param>
        /// <returns></returns>
        public static bool Changed<T>(T thiss, Dictionary<string, PropertyProxy> tracker)
        {
            foreach (string k in tracker.Keys)
            {
                // "Present" is read as a bool, so its Original must be "True" or "False". Other
                // keys are compared as ordinal strings. The first difference is traced and ends
                // the loop.
                string rtn = ("Present".Equals(k)) ? GetPropValueFromBool<T>(thiss, k).ToString() : GetPropValueFromString<T>(thiss, k).ToString();
                if (tracker[k].Original != rtn)
                {
                    WindowUtils.FTTrace(string.Format("{0} {1} Orig: \"{2}\" Changed: \"{3}\"", thiss.ToString(), k, tracker[k].Original,
                        GetPropValueFromString<T>(thiss, k)));
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// Updates all items in provided tracker.
        /// </summary>
        /// <typeparam name="T">Type of your instance</typeparam>
        /// <param name="thiss">this$instance</param>
        /// <param name="tracker">field names to test for value change</param>
        public static void UpdateTrackedValues<T>(T thiss, Dictionary<string,PropertyProxy> tracker)
        {
            foreach (string k in tracker.Keys)
            {
                // "Present" is read as a bool, as Changed reads it.
                string rtn = ("Present".Equals(k)) ? GetPropValueFromBool<T>(thiss, k).ToString() : GetPropValueFromString<T>(thiss, k).ToString();
                tracker[k].Original = rtn;
            }
        }

        /// <summary>
        /// Sets the underlying bool for each item in tracker
        /// to 'true' or 'false'
        /// </summary>
        /// <param name="setTo">Value to set underlying value to</param>
        /// <param name="tracker">The dictionary of items you posses</param>
        public static void SetTrackerValidation(bool setTo, Dictionary<string, PropertyProxy> tracker)
        {
            foreach (string k in tracker.Keys)
            {
                // Only the DoValidation flag changes; valid and predicate are left as they were.
                tracker[k].DoValidation = setTo;
            }
        }

        /// <summary>
        /// Method to read an embedded CSV into a data table and return it.
        /// </summary>
        /// <param name="file">The file to read.</param>
        /// <returns>A filled data table.</returns>
        public static DataTable ReadEmbeddedCSV(string file)
        {
            DataTable result = null;
            // read in csv
            Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(file);
            using (StreamReader sr = new StreamReader(s))
            {
                string csvData = sr.ReadToEnd();
                CSVReader csv = new CSVReader(csvData);
                // true takes column names from the first line. Lookups such as "vegetation_formID"
                // and "Herb" depend on those names.
                result = csv.CreateDataTable(true);
            }
            return result;
        }
        /// <summary>
        /// Returns Tuple<string, string, string> of Major, Minor, and Date from embedded version file.
        /// </summary>
        /// <returns>The tupple of <major, minor, date>. Or 1, 1, ???.</returns>
        public static Tuple<string, string, string> ReadEmbeddedVersion()
        {
            try
            {
                // odd, have to do Standard embedded file read for it to work. Using method
                // above - even for txt file - didn't work.
                Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("FFT.files.version.txt");

                using (StreamReader sr = new StreamReader(s))
                {
                    string verDoc = sr.ReadLine();
                    // Only the first line is read, and it needs at least three dot-separated
                    // parts. "2.7.build" gives ("2","7","build"), and extra parts are ignored. Any
                    // failure, including an empty resource, falls to ("1","1","???").
                    string[] majMinDate = verDoc.Split('.');
                    return new Tuple<string, string, string>((majMinDate[0].Trim()),
                        (majMinDate[1].Trim()),
                        (majMinDate[2].Trim()));
                }
            }
            catch(Exception)
            {
                return new Tuple<string, string, string>("1", "1", "???");
            }
        }

        public static string[] FindFiles(string path, string ext, SearchOption opt)
        {
            // Stays null on any error, such as a missing folder or a bad pattern, so callers must
            // check for null rather than an empty array.
            string[] result = null;
            try
            {
                string[] arr = Directory.GetFiles(path, ext, opt);
                result = arr;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Exception in FindFiles: {0}\n\t{1} : {2} : {3}", e.Message, path, ext, opt));
            }

            return result;
        }

        /// <summary>
        /// grr. give FFT a tag to trace easily..
        /// </summary>
        /// <param name="msg"></param>
        public static void FTTrace(string msg)
        {
            Trace.WriteLine(string.Format("FT: {0}", msg));
        }
        public static void FFTThreadTrace(string optionalMsg="")
        {
            FTTrace(
                string.Format("\n{0}\nCurrent thread:\n\tName=\"{1}\"\n\tManagedID={2}\n\tIsThreadPool={3}\n\tIsBackground={4}",
                    optionalMsg,
                    Thread.CurrentThread.Name,
                    Thread.CurrentThread.ManagedThreadId,
                    (Thread.CurrentThread.IsThreadPoolThread) ? "Yes" : "No",
                    (Thread.CurrentThread.IsBackground) ? "Yes" : "No"
                    ));
        }

        /// <summary>
        /// Who hasn't wanted an array version to go along w/every two value function?
        /// </summary>
        /// <param name="strings"></param>
        public static void FTTrace(string[] strings)
        {
            FTTrace(string.Join(" : ", strings));

        }

        /// <summary>
        /// Only delete if exists
        /// </summary>
        /// <param name="filename"></param>
        public static void DeleteIfExists(string filename)
        {
            // Delete can still throw when the file is in use or read-only.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }        

        /// <summary>
        ///     Runs the provided Action and hides the existing window, showing it upon finish.
        /// </summary>
        /// <param name="thiss">this instance</param>
        /// <param name="runMe">the method you want performed</param>
        public static void RunProvidedHideExisting(Window thiss, Action runMe)
        {
            // Runs synchronously. The window is shown again only when runMe returns normally.
            thiss.Visibility = Visibility.Hidden;
            runMe();
            thiss.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// strip things we don't want in filenames from the supplied string.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetSafeFileName(string name)
        {
            const string SPACE = " ";
            const string BACK_SLASH = "\\";
            const string FORWARD_SLASH = "/";
            const string COLON = ":";
            const string STAR = "*";
            const string QUESTION = "?";
            const string QUOTE = "\"";
            const string LESS_THAN = "<";
            const string GREATER_THAN = ">";
            const string PIPE = "|";
            const string SINGLE_QUOTE = "'";
            // Characters are removed, not replaced: "My File: v2?" gives "MyFilev2". A name made
            // only of these characters gives an empty string.
            string[] replaceBadStuffs = { SPACE, BACK_SLASH, FORWARD_SLASH, COLON, STAR, QUESTION, QUOTE, LESS_THAN, GREATER_THAN, PIPE, SINGLE_QUOTE, QUOTE };
            string result = name;
            foreach (string s in replaceBadStuffs)
            {
                result = result.Replace(s, "");
            }
            return result;
        }

        /// <summary>
        /// Return a string with the first character uppercased.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string UppercaseFirst(string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }
}
