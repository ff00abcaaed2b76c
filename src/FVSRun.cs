/*
 * Runs external programs for a WPF application and supplies fixed code-to-text tables for combo
 * boxes. RunProcess.Run starts a program without a console window, captures its standard output
 * and error, waits for it to exit and returns its exit code. RunProcess.Start opens a file through
 * the shell's associated program and returns at once. Both set a wait cursor, report failures
 * through MsgBox, and put back the cursor saved when the RunProcess was built; an optional Exited
 * handler brings the main window back to the front when the child ends. SelectorConstants turns
 * its int-to-string dictionaries into KV collections once, in its constructor, and also hands out
 * copies of the dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FFT
{
    #region RunProcess
    /// <summary>
    /// This is a generic wrapper used to call command line functions.
    /// Initially, this code was used to call the command line version of FVS.
    /// It can be used to run and entity or anything else via a command line call.
    /// </summary>
    class RunProcess
    {
        /// <summary>
        /// Standard error text of the latest Run; it stays empty until a Run reads a process's
        /// output, and Start never changes it.
        /// </summary>
        private string _error;
        /// <summary>
        /// Standard output text of the latest Run, under the same rules as _error.
        /// </summary>
        private string _out;
        /// <summary>
        /// Quoted program name plus arguments of the latest Run, cut down by
        /// GetSensibleCommandLine, so it may end in "..." rather than hold the full text.
        /// </summary>
        private string _commandLine;
        /// <summary>
        /// Cursor override in effect when this instance was built; Run and Start put this value
        /// back at the end of every call, even if the override has changed since construction.
        /// </summary>
        private Cursor _defaultCursor;

        /// <summary>
        /// Returns the text unchanged when its length is at most
        /// Constants.MAX_COMMANDLINE_ERROR_LENGTH, otherwise that many leading characters followed
        /// by "...". If the limit were 10, a 15-character command line would come back as its first
        /// 10 characters plus "...", 13 characters in all. Run always passes a formatted string, so
        /// the input is never null here.
        /// </summary>
        private string GetSensibleCommandLine(string cmdline)
        {
            string commandLine = cmdline;
            if (cmdline.Length > Constants.MAX_COMMANDLINE_ERROR_LENGTH)
            {
                commandLine = String.Format("{0}...", cmdline.Substring(0, Constants.MAX_COMMANDLINE_ERROR_LENGTH));
            }

            return commandLine;
        }

        /// <summary>
        /// A single static delegate shared by every instance; it only activates the main window and
        /// carries no per-run state.
        /// </summary>
        static Action hr = delegate()
        {
            Application.Current.MainWindow.Activate();
        };

        /// <summary>
        /// Process.Exited is raised on a thread-pool thread, not the UI thread, so the window
        /// activation is posted to the application's Dispatcher instead of being done here;
        /// BeginInvoke queues it and returns without waiting.
        /// </summary>
        private static void HandleAssociatedProcessExit(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(hr);
        }

        /// <summary>
        /// constructor
        /// </summary>
        public RunProcess()
        {
            // All three strings start empty, so StdError, StdOut and CommandLine return "" rather
            // than null before the first Run.
            _error = "";
            _out = "";
            _commandLine = "";
            // Captures the cursor override once, here; later calls restore to this captured value.
            _defaultCursor = Mouse.OverrideCursor;
        }

        /// <summary>
        /// Run the given process, set to ignoreReturn to true to not throw an error message whenever
        /// the application returns a non-zero error code.
        /// </summary>
        /// <param name="psi"></param>
        /// <returns></returns>
        public int Run(ProcessStartInfo psi, bool ignoreReturn = false, bool setProcessExitHandler = false)
        {
            // This starts at 1 so that a caught exception (e.g. a missing executable) returns a
            // non-zero result; a finished process replaces it with its own exit code.
            int exitCode = 1;
            // Kept null until Process.Start returns, so the finally block knows whether there is a
            // process object to dispose.
            Process p = null;

            // add the quotes since we're going to have more than one argument
            if (!psi.FileName.StartsWith("\""))
            {
                // Only a leading quote is checked. Because this changes the caller's
                // ProcessStartInfo in place, running the same object again will not add a second
                // pair of quotes.
                psi.FileName = String.Format("\"{0}\"", psi.FileName);
            }

            // Redirecting standard output and error requires UseShellExecute to be false; with it
            // true, Process.Start throws instead of launching.
            psi.UseShellExecute = false;
            // Keeps a console program from opening its own window while it runs in the background.
            psi.CreateNoWindow = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;

            // Built after FileName has been quoted, so the stored command line shows the quotes;
            // the failure dialog below still prints the untruncated FileName and Arguments.
            _commandLine = GetSensibleCommandLine(String.Format("{0} {1}", psi.FileName, psi.Arguments));

            try
            {
                // Set the cursor to waiting
                // We'll set it back to the normal cursor at the end of the run
                Mouse.SetCursor(Cursors.Wait);

                // Any exception from starting the program, such as an executable that can't be
                // found, lands in the catch block with exitCode still 1.
                p = Process.Start(psi);
                // The exit handler is attached only when a process object came back and the caller
                // asked for it.
                if (p != null)
                {
                    if (setProcessExitHandler)
                    {
                        // Subscribes before enabling events, so the handler is in place by the
                        // time Process begins raising Exited.
                        p.Exited += new EventHandler(HandleAssociatedProcessExit);
                        // Without EnableRaisingEvents set to true, Process never raises Exited and
                        // the main window would not be reactivated.
                        p.EnableRaisingEvents = true;
                    }
                }


                // Both redirected streams have to be read before WaitForExit, because a child that
                // writes more than its pipe can hold blocks until the pipe is read. Standard error
                // is read in the background while standard output is read here, so a child that
                // fills either pipe first can't block both sides.
                Task<string> errorTask = p.StandardError.ReadToEndAsync();
                // Read on the calling thread, so Run blocks until the child closes its standard
                // output, which usually means until it ends.
                _out = p.StandardOutput.ReadToEnd();
                // Result blocks until the background read of standard error has reached the end of
                // the stream.
                _error = errorTask.Result;
                // Both streams are already at their end, so this only waits for the process to
                // finish and its exit code to be set.
                p.WaitForExit();
                // Replaces the initial 1 with the child's real code; a successful run normally
                // gives 0.
                exitCode = p.ExitCode;

                // A non-zero code is reported only when ignoreReturn is false; either way, the
                // code itself is still returned to the caller.
                if (exitCode != 0 && !ignoreReturn)
                {
                    // The message joins both captured streams with " : ", so an empty standard
                    // output still shows whatever the child wrote to standard error.
                    String errMsg = String.Format("Failure returned from running {0}\n\tCommand Line \"{1} {2}\"\nMessage is {3}",
                        psi.FileName, psi.FileName, psi.Arguments, _out + " : " + _error);
                    // The failure report is shown before Run returns; the finally block that
                    // restores the cursor runs only after ShowDialog comes back.
                    MsgBox msgBox = new MsgBox("Failure:", errMsg);
                    msgBox.ShowDialog();
                }
            }
            catch (Exception e)
            {
                // Uses the shortened _commandLine for the message. _out and _error are assigned
                // only after a successful start, so if the exception happens before that, they
                // still hold the previous run's text.
                String errMsg = String.Format("Exception running {0}\n\tCommand Line \"{1}\"\nException is {2}",
                    psi.FileName, _commandLine,
                    e.Message);
                // The exception is reported here and not rethrown; the caller sees only the return
                // value of 1.
                MsgBox msgBox = new MsgBox("Exception:", errMsg);
                msgBox.ShowDialog();
            }
            finally
            {
                // This runs on every path, including after an exception or a failure dialog, so
                // the wait cursor never stays after the call and the process handles are freed.
                Mouse.SetCursor(_defaultCursor);
                // Nothing was started if Process.Start threw, so there is no process to dispose.
                if (p != null)
                {
                    // Releases the process handle; the exit code and captured text were already
                    // copied into locals and fields.
                    p.Dispose();
                }
            }

            // 1 after an exception, otherwise the child's own exit code, including when
            // ignoreReturn suppressed the dialog.
            return exitCode;
        }

        /// <summary>
        /// Run the application using ShellExecuteEx (or the ProcessStartInfo to run the application that is
        /// assigned to view/edit the file type).
        /// </summary>
        /// <param name="documentFile"></param>
        /// <returns>Zero if successful</returns>
        public int Start(String documentFile)
        {
            // Stays 1 unless the shell launch gets past p.Start without throwing.
            int exitCode = 1;

            try
            {
                // Set the cursor to waiting
                // We'll set it back to the normal cursor at the end of the run
                Mouse.SetCursor(Cursors.Wait);

                // This Process object is not disposed here, and no output is captured, so StdOut,
                // StdError and CommandLine keep the values from the last Run.
                Process p = new Process();
                // With shell execute, FileName can be a document; the program registered for its
                // file type is the one that gets started.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = documentFile;
                // Unlike Run, Start always hooks the exit handler, so the main window is activated
                // again when the opened program exits.
                p.Exited += new EventHandler(HandleAssociatedProcessExit);
                // Required so that Exited is raised for the launched process.
                p.EnableRaisingEvents = true;
                p.Start();
                // 0 means only that the launch did not throw; Start does not wait for the program,
                // and its exit code is never read.
                exitCode = 0;
            }
            catch (Exception e)
            {
                // The error message names the document, not a command line, since none is built
                // for a shell launch.
                String errMsg = String.Format("Exception running {0}\n\"\nException is {1}",
                    documentFile,
                    e.Message);
                MsgBox msgBox = new MsgBox("Exception:", errMsg);
                msgBox.ShowDialog();
            }
            finally
            {
                // Restores the cursor on both the success and the exception path.
                Mouse.SetCursor(_defaultCursor);
            }

            return exitCode;
        }

        /// <summary>
        /// read only - return the std error string
        /// </summary>
        public string StdError
        {
            // Text from the latest Run; empty before the first Run.
            get { return _error; }
        }

        /// <summary>
        /// read only - return the standard output string
        /// </summary>
        public string StdOut
        {
            // Text from the latest Run; empty before the first Run.
            get { return _out; }
        }

        /// <summary>
        /// read only - return the command line string
        /// </summary>
        public string CommandLine
        {
            // The shortened form from GetSensibleCommandLine, not necessarily the full command
            // line.
            get { return _commandLine; }
        }
    }
    #endregion // RunProcess

    #region FVSInfo
    /// <summary>
    /// simple class used for combo datagrid rows
    /// </summary>
    public class KV
    {
        /// <summary>
        /// Pairs the text shown in a drop-down with the numeric code it stands for;
        /// SelectorConstants builds one KV for each dictionary entry.
        /// </summary>
        public KV(String name, int value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Display text; for ecoregions it also includes the code as a prefix.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The dictionary key the text came from.
        /// </summary>
        public int Value { get; set; }
    }

    /// <summary>
    /// used for building combo box drop downs, for specifying FVS parameters :
    /// - Ecoregion
    /// - Structural Class
    /// - Cover Type
    /// - Change Agent
    /// </summary>
    class SelectorConstants
    {
        /// <summary>
        /// Each collection is filled once in the constructor and returned as the same instance by
        /// its property, so any edit a caller makes is seen by every binding to it.
        /// </summary>
        private ObservableCollection<KV> _ecoColl;
        private ObservableCollection<KV> _covTypeColl;
        private ObservableCollection<KV> _sClassColl;
        private ObservableCollection<KV> _cAgentColl;
        private ObservableCollection<KV> _vegFormColl;

        #region Dictionaries
        // Dictionary that contains values for the Ecoregion combo box - list taken from the NuMODS website on 11/02/2010
        Dictionary<int, string> _eco = new Dictionary<int, string>()
        {
            {120, "Tundra"},
            {130, "Subarctic"},
            {210, "Warm Continental"},
            {220, "Hot Continental"},
            {230, "Subtropical"},
            {240, "Marine"},
            {250, "Prairie"},
            {260, "Mediterranean"},
            {310, "Tropical/Subtropical Steppe"},
            {320, "Tropical/Subtropical Desert"},
            {330, "Temperate Steppe"},
            {340, "Temperate Desert"},
            {410, "Savanna"},
            {420, "Rainforest"}
        };

        // Dictionary that contains values for the Structural Class Values

        Dictionary<int, string> _sClass = new Dictionary<int, string>()
        {
            {1, "Old-Forest Multistory"},
            {2, "Old-Forest Single Story"},
            {3, "Stem Exclusion Closed Canopy"},
            {4, "Stem Exclusion Open Canopy"},
            {5, "Stand Initiation"},
            {6, "Understory Re-Initiation"},
            {7, "Young-Forest Multistory"}
        };

        // Dictionary that contains values for the Change_Agent_Type combo box ; taken from xml file CA_Code.xml
        Dictionary<int, string> _changeAgent = new Dictionary<int, string>()
        {
            {1, "Ditching/Draining"},
            {2, "Fire Suppression"},
            {3, "Grazing"},
            {4, "Ice Storm"},
            {5, "Insects and Disease"},
            {6, "Introduction of Exotic Species"},
            {7, "Logging Methods/Equipment Damage"},
            {8, "Prescribed Fire"},
            {9, "Residual Fertilizer"},
            {10, "Restoration Work (incl. ground cover, hydrology, overstory reduction)"},
            {11, "Salvage Logging"},
            {12, "Selection Cut (thin large diameter)"},
            {13, "Stumpwooding"},
            {14, "Thinning (thin from below)"},
            {15, "Turpentining"},
            {16, "Wildfire (ground)"},
            {17, "Windthrow"},
            {18, "None"},
            {20, "Piling"},
            {21, "Wildfire (crown)"},
            {22, "Pile burn"},
            {23, "Avalanche"},
            {24, "Flood"},
            {25, "Landslide"},
            {26, "Lop and Scatter"},
            {27, "Chipping"},
            {28, "Mastication"},
            {29, "Pruning"},
            {30, "Paving"},
            {31, "Clearcut"},
            {32, "Wildfire"},
            {33, "Agriculture"}
        };

        // Dictionary that contains values for the National Vegetation Classification combo box
        Dictionary<int, string> _vegForm = new Dictionary<int, string>()
        {
            {1, "Broadleaf Forest"},
            {2, "Conifer Forest"},
            {3, "Grassland"},
            {4, "Mixed Forest"},
            {5, "Savanna"},
            {6, "Shrubland"},
            {7, "Slash"}
        };

        /// <summary>
        /// The codes are not in the order of the SAF and SRM numbers in the text (14 is "SAF 1", 43
        /// is "SAF 14"). The drop-down follows the dictionary's key enumeration, not the label
        /// numbers. A repeated key here would make the initializer's Add throw when
        /// SelectorConstants is constructed, so each code must appear only once.
        /// </summary>
        Dictionary<int, string> _covertype = new Dictionary<int, string>()
        {
            {14, "SAF 1: Jack Pine"},
            {15, "SAF 5: Balsam Fir"},
            {16, "SAF 12: Black Spruce"},
            {17, "SAF 13: Black Spruce-Tamarack"},
            {43, "SAF 14: Northern Pin Oak"},
            {30, "SAF 15: Red Pine"},
            {20, "SAF 16: Aspen (Eastern)"},
            {21, "SAF 17: Pin Cherry"},
            {22, "SAF 18: Paper Birch"},
            {44, "SAF 19: Gray Birch-Red Maple"},
            {34, "SAF 20: White Pine-Northern Red Oak-Red Maple"},
            {31, "SAF 21: Eastern White Pine"},
            {32, "SAF 22: White Pine-Hemlock"},
            {33, "SAF 23: Eastern Hemlock"},
            {36, "SAF 24: Hemlock-Yellow Birch"},
            {38, "SAF 25: Sugar Maple-Beech-Yellow Birch"},
            {39, "SAF 26: Sugar Maple-Basswood"},
            {37, "SAF 27: Sugar Maple"},
            {40, "SAF 28: Black Cherry-Maple"},
            {26, "SAF 30: Red Spruce-Yellow Birch"},
            {27, "SAF 31: Red Spruce-Sugar Maple-Beech "},
            {23, "SAF 32: Red Spruce"},
            {24, "SAF 33: Red Spruce-Balsam Fir"},
            {25, "SAF 34: Red Spruce-Fraser Fir"},
            {28, "SAF 35 : Paper Birch-Red Spruce-Balsam Fir"},
            {29, "SAF 37: Northern White Cedar"},
            {19, "SAF 38: Tamarack"},
            {45, "SAF 39: Black Ash-American Elm-Red Maple"},
            {47, "SAF 40: Post Oak-Blackjack Oak"},
            {48, "SAF 42: Bur Oak (Eastern)"},
            {49, "SAF 43: Bear Oak"},
            {50, "SAF 44: Chestnut Oak"},
            {63, "SAF 45: Pitch Pine"},
            {64, "SAF 46: Eastern Redcedar"},
            {55, "SAF 50: Black Locust"},
            {35, "SAF 51: White Pine-Chestnut Oak"},
            {51, "SAF 52: White Oak-Black Oak-Northern Red Oak"},
            {52, "SAF 53: White Oak"},
            {54, "SAF 55: Northern Red Oak"},
            {56, "SAF 57: Yellow-Poplar"},
            {57, "SAF 58: Yellow-Poplar-Eastern Hemlock"},
            {58, "SAF 59: Yellow-Poplar-White Oak-Northern Red Oak"},
            {41, "SAF 60: Beech-Sugar Maple"},
            {59, "SAF 61: River Birch-Sycamore"},
            {60, "SAF 62: Silver Maple-American Elm"},
            {80, "SAF 63: Cottonwood"},
            {61, "SAF 64: Sassafras-Persimmon"},
            {62, "SAF 65: Pin Oak-Sweetgum"},
            {93, "SAF 66: Ashe Juniper-Redberry (Pinchot) Juniper"},
            {94, "SAF 67: Mohr's (Shin) Oak"},
            {95, "SAF 68: Mesquite"},
            {65, "SAF 69: Sand Pine"},
            {66, "SAF 70: Longleaf Pine"},
            {75, "SAF 71: Longleaf Pine-Scrub Oak"},
            {96, "SAF 72: Southern Scrub Oak"},
            {97, "SAF 73: Southern Redcedar"},
            {98, "SAF 74: Cabbage Palmetto"},
            {68, "SAF 75: Shortleaf Pine"},
            {76, "SAF 76: Shortleaf Pine-Oak"},
            {77, "SAF 78: Virginia Pine-Oak"},
            {69, "SAF 79: Virginia Pine"},
            {71, "SAF 80: Loblolly Pine-Shortleaf Pine"},
            {70, "SAF 81: Loblolly Pine"},
            {78, "SAF 82: Loblolly Pine-Hardwood"},
            {67, "SAF 83: Longleaf Pine-Slash Pine"},
            {72, "SAF 84: Slash Pine"},
            {79, "SAF 85: Slash Pine-Hardwood"},
            {99, "SAF 87: Sweetgum-Yellow-Poplar"},
            {81, "SAF 88: Willow Oak-Water Oak-Diamondleaf Oak"},
            {82, "SAF 89: Live Oak"},
            {83, "SAF 91: Swamp Chestnut Oak-Cherrybark oak"},
            {84, "SAF 92: Sweetgum-Willow Oak"},
            {85, "SAF 93: Sugarberry-American Elm-Green Ash"},
            {86, "SAF 94: Sycamore-Sweetgum-American Elm"},
            {87, "SAF 95: Black Willow"},
            {88, "SAF 96: Overcup Oak-Water Hickory"},
            {100, "SAF 97: Atlantic White-Cedar"},
            {74, "SAF 98: Pond Pine"},
            {101, "SAF 100: Pondcypress"},
            {89, "SAF 101: Baldcypress"},
            {1, "SRM 101: Bluebunch Wheatgrass"},
            {90, "SAF 102: Baldcypress-Tupelo"},
            {2, "SRM 102: Idaho Fescue"},
            {91, "SAF 103: Water Tupelo-Swamp Tupelo"},
            {3, "SRM 103: Green Fescue"},
            {92, "SAF 104: Sweetbay-Swamp Tupelo-Redbay"},
            {4, "SRM 104: Antelope Bitterbrush-Bluebunch Wheatgrass"},
            {102, "SAF 105: Tropical Hardwoods (Florida)"},
            {5, "SRM 105: Antelope Bitterbrush-Idaho Fescue"},
            {103, "SAF 106: Mangrove"},
            {6, "SRM 106: Bluegrass Scabland"},
            {18, "SAF 107: White Spruce"},
            {7, "SRM 107: Western Juniper-Big Sagebrush-Bluebunch Wheatgrass"},
            {42, "SAF 108: Red Maple"},
            {8, "SRM 108: Alpine Idaho Fescue"},
            {46, "SAF 109: Hawthorn"},
            {9, "SRM 109: Ponderosa Pine - Shrubland"},
            {53, "SAF 110: Black Oak"},
            {10, "SRM 110: Ponderosa Pine - Grassland"},
            {73, "SAF 111: South Florida Slash Pine"},
            {104, "SAF 201: White Spruce"},
            {11, "SRM 201: Blue Oak Woodland"},
            {106, "SAF 202: White Spruce-Paper Birch"},
            {12, "SRM 202: Coast Live Oak Woodland"},
            {108, "SAF 203: Balsam Poplar"},
            {13, "SRM 203: Riparian Woodland"},
            {109, "SAF 204: Black Spruce"},
            {159, "SRM 204: Northern Coastal Shrub"},
            {112, "SAF 205: Mountain Hemlock"},
            {160, "SRM 205: Coastal Sage Shrub"},
            {113, "SAF 206: Engelmann Spruce-Subalpine Fir"},
            {161, "SRM 206: Chamise Chaparral"},
            {114, "SAF 207: Red Fir"},
            {162, "SRM 207: Scrub Oak Mixed Chaparral"},
            {115, "SAF 208: Whitebark Pine"},
            {163, "SRM 208: Ceanothus Mixed Chaparral"},
            {116, "SAF 209: Bristlecone Pine"},
            {164, "SRM 209: Montane Shrubland"},
            {118, "SAF 210: Interior Douglas-Fir"},
            {165, "SRM 210: Bitterbrush"},
            {119, "SAF 211: White Fir"},
            {166, "SRM 211: Creosote Bush Shrub"},
            {120, "SAF 212: Western Larch"},
            {167, "SRM 212: Blackbush"},
            {121, "SAF 213: Grand Fir"},
            {168, "SRM 213: Alpine Grassland (Pacific Southwest)"},
            {169, "SRM 214: Coastal Prairie"},
            {122, "SAF 215: Western White Pine"},
            {170, "SRM 215: Valley Grassland (Pacific Southwest)"},
            {123, "SAF 216: Blue Spruce"},
            {171, "SRM 216: Montane Meadows"},
            {124, "SAF 217: Aspen (Western)"},
            {172, "SRM 217: Wetlands (Pacific Southwest)"},
            {125, "SAF 218: Lodgepole Pine"},
            {126, "SAF 219: Limber Pine"},
            {127, "SAF 220: Rocky Mountain Juniper"},
            {128, "SAF 221: Red Alder"},
            {129, "SAF 222: Black Cottonwood-Willow"},
            {130, "SAF 223: Sitka Spruce"},
            {131, "SAF 224: Western Hemlock"},
            {132, "SAF 225: Western Hemlock-Sitka Spruce"},
            {133, "SAF 226: Coastal True Fir-Hemlock"},
            {134, "SAF 227: Western Redcedar-Western Hemlock"},
            {135, "SAF 228: Western Redcedar"},
            {136, "SAF 229: Pacific Douglas-Fir"},
            {137, "SAF 230: Douglas-Fir-Western Hemlock"},
            {138, "SAF 231: Port Orford-Cedar"},
            {139, "SAF 232: Redwood"},
            {140, "SAF 233: Oregon White Oak"},
            {141, "SAF 234: Douglas-Fir-Tanoak-Pacific Madrone"},
            {142, "SAF 235: Cottonwood-Willow"},
            {143, "SAF 236: Bur Oak (Western)"},
            {144, "SAF 237: Interior Ponderosa Pine"},
            {145, "SAF 238: Western Juniper"},
            {146, "SAF 239: Pinyon-Juniper"},
            {147, "SAF 240: Arizona Cypress"},
            {148, "SAF 241: Western Live Oak"},
            {149, "SAF 242: Mesquite"},
            {150, "SAF 243: Sierra Nevada Mixed Conifer"},
            {151, "SAF 244: Pacific Ponderosa Pine-Douglas-Fir"},
            {152, "SAF 245: Pacific Ponderosa Pine"},
            {153, "SAF 246: California Black Oak"},
            {154, "SAF 247: Jeffrey Pine"},
            {155, "SAF 248: Knobcone Pine"},
            {156, "SAF 249: Canyon Live Oak"},
            {157, "SAF 250: Blue Oak-Digger Pine"},
            {105, "SAF 251: White Spruce-Aspen"},
            {107, "SAF 252: Paper Birch"},
            {110, "SAF 253: Black Spruce-White Spruce"},
            {111, "SAF 254: Black Spruce-Paper Birch"},
            {158, "SAF 255: California Coast Live Oak"},
            {117, "SAF 256: California Mixed Subalpine"},
            {173, "SRM 301: Bluebunch Wheatgrass-Blue Grama"},
            {174, "SRM 302: Bluebunch Wheatgrass-Sandberg Bluegrass"},
            {175, "SRM 303: Bluebunch Wheatgrass-Western Wheatgrass"},
            {176, "SRM 304: Idaho Fescue-Bluebunch Wheatgrass"},
            {177, "SRM 305: Idaho Fescue-Richardson Wheatgrass"},
            {178, "SRM 306: Idaho Fescue-Slender Wheatgrass"},
            {179, "SRM 307: Idaho Fescue-Threadleaf Sedge"},
            {180, "SRM 308: Idaho Fescue-Tufted Hairgrass"},
            {181, "SRM 309: Idaho Fescue-Western Wheatgrass"},
            {182, "SRM 310: Needle-and-Thread - Blue Grama"},
            {183, "SRM 311: Rough Fescue-Bluebunch Wheatgrass"},
            {184, "SRM 312: Rough Fescue-Idaho Fescue"},
            {185, "SRM 313: Tufted Hairgrass-Sedge"},
            {186, "SRM 314: Big Sagebrush-Bluebunch Wheatgrass"},
            {187, "SRM 315: Big Sagebrush-Idaho Fescue"},
            {188, "SRM 316: Big Sagebrush-Rough Fescue"},
            {189, "SRM 317: Bitterbrush-Bluebunch Wheatgrass"},
            {190, "SRM 318: Bitterbrush-Idaho Fescue"},
            {191, "SRM 319: Bitterbrush-Rough Fescue"},
            {192, "SRM 320: Black Sagebrush-Bluebunch Wheatgrass"},
            {193, "SRM 321: Black Sagebrush-Idaho Fescue"},
            {194, "SRM 322: Curlleaf Mountain-Mahogany-Bluebunch Wheatgrass"},
            {195, "SRM 323: Shrubby Cinquefoil-Rough Fescue"},
            {196, "SRM 324: Threetip Sagebrush-Idaho Fescue"},
            {197, "SRM 401: Basin Big Sagebrush"},
            {198, "SRM 402: Mountain Big Sagebrush"},
            {199, "SRM 403: Wyoming Big Sagebrush"},
            {200, "SRM 404: Treetip Sagebrush"},
            {201, "SRM 405: Black Sagebrush"},
            {202, "SRM 406: Low Sagebrush"},
            {203, "SRM 407: Stiff Sagebrush"},
            {204, "SRM 408: Other Sagebrush Types"},
            {205, "SRM 409: Tall Forb (Great Basin)"},
            {206, "SRM 410: Alpine Rangeland (Great Basin)"},
            {207, "SRM 411: Aspen Woodland"},
            {208, "SRM 412: Juniper-Pinyon Woodland"},
            {209, "SRM 413: Gambel Oak"},
            {210, "SRM 414: Salt Desert Shrub"},
            {211, "SRM 415: Curlleaf Mountain-Mahogany"},
            {212, "SRM 416: True Mountain-Mahogany"},
            {213, "SRM 417: Littleleaf Mountain-Mahogany"},
            {214, "SRM 418: Bigtooth Maple"},
            {215, "SRM 419: Bittercherry"},
            {216, "SRM 420: Snowbush"},
            {217, "SRM 421: Chokecherry-Serviceberry-Rose"},
            {218, "SRM 422: Riparian (Great Basin)"},
            {219, "SRM 501: Saltbush-Greasewood"},
            {220, "SRM 502: Grama-Galetta"},
            {221, "SRM 503: Arizona Chaparral"},
            {222, "SRM 504: Juniper-Pinyon Pine Woodland"},
            {223, "SRM 505: Grama-Tobosa Shrub"},
            {224, "SRM 506: Creosotebush-Bursage"},
            {225, "SRM 507: Palo Verde-Cactus"},
            {226, "SRM 508: Creosotebush-Tarbush"},
            {227, "SRM 509: Oak-Juniper Woodland and Mahogany-Oak"},
            {228, "SRM 601: Bluestem Prairie"},
            {229, "SRM 602: Bluestem-Prairie Sandreed"},
            {230, "SRM 603: Prairie Sandreed-Needlegrass"},
            {231, "SRM 604: Bluestem-Grama Prairie"},
            {232, "SRM 605: Sandsage Prairie"},
            {233, "SRM 606: Wheatgrass-Bluestem-Needlegrass"},
            {234, "SRM 607: Wheatgrass-Needlegrass"},
            {235, "SRM 608: Wheatgrass-Grama-Needlegrass"},
            {236, "SRM 609: Wheatgrass-Grama"},
            {237, "SRM 610: Wheatgrass"},
            {238, "SRM 611: Blue Grama-Buffalograss"},
            {239, "SRM 612: Sagebrush-Grass"},
            {240, "SRM 613: Fescue Grassland"},
            {241, "SRM 614: Crested Wheatgrass"},
            {242, "SRM 615: Wheatgrass-Saltgrass-Grama"},
            {243, "SRM 701: Alkali Sacaton-Tobosagrass"},
            {244, "SRM 702: Black Grama-Alkali Sacaton"},
            {245, "SRM 703: Black Grama-Sideoats Grama"},
            {246, "SRM 704: Blue Grama-Western Wheatgrass"},
            {247, "SRM 705: Blue Grama-Galetta"},
            {248, "SRM 706: Blue Grama-Sideoats Grama"},
            {249, "SRM 707: Blue Grama-Sideoats Grama-Black Grama"},
            {250, "SRM 708: Bluestem-Dropseed"},
            {251, "SRM 709: Bluestem-Grama"},
            {252, "SRM 710: Bluestem Prairie"},
            {253, "SRM 711: Bluestem-Sacahuista Prairie"},
            {254, "SRM 712: Galetta-Alkali Sacaton"},
            {255, "SRM 713: Grama-Muhly-Threeawn"},
            {256, "SRM 714: Grama-Bluestem"},
            {257, "SRM 715: Grama-Buffalograss"},
            {258, "SRM 716: Grama-Feathergrass"},
            {259, "SRM 717: Little Bluestem-Indiangrass-Texas Wintergrass"},
            {260, "SRM 718: Mesquite-Grama"},
            {261, "SRM 719: Mesquite-Liveoak-Seacoast Bluestem"},
            {262, "SRM 720: Sand Bluestem-Little Bluestem Dunes"},
            {263, "SRM 721: Sand Bluestem-Little Bluestem Prairie"},
            {264, "SRM 722: Sand Sagebrush-Mixed Prairie"},
            {265, "SRM 723: Sea Oats"},
            {266, "SRM 724: Sideoats Grama-New Mexico Feathergrass-Winterfat"},
            {267, "SRM 725: Vine Mesquite-Alkali Sacaton"},
            {268, "SRM 726: Cordgrass"},
            {269, "SRM 727: Mesquite-Buffalograss"},
            {270, "SRM 728: Mesquite-Granjeno-Acacia"},
            {271, "SRM 729: Mesquite"},
            {272, "SRM 730: Sand Shinnery Oak"},
            {273, "SRM 731: Cross Timbers-Oklahoma"},
            {274, "SRM 732: Cross Timbers-Texas (Little Bluestem Post Oak)"},
            {275, "SRM 733: Juniper-Oak"},
            {276, "SRM 734: Mesquite-Oak"},
            {277, "SRM 735: Sideoats Grama-Sumac-Juniper"},
            {278, "SRM 801: Savanna"},
            {279, "SRM 802: Missouri Prairie"},
            {280, "SRM 803: Missouri Glade"},
            {281, "SRM 804: Tall Fescue"},
            {282, "SRM 805: Riparian (Southeastern)"},
            {283, "SRM 806: Gulf Coast Salt Marsh"},
            {284, "SRM 807: Gulf Coast Fresh Marsh"},
            {285, "SRM 808: Sand Pine Scrub"},
            {286, "SRM 809: Mixed Hardwood and Pine"},
            {287, "SRM 810: Longleaf Pine-Turkey Oak Hills"},
            {288, "SRM 811: South Florida Flatwoods"},
            {289, "SRM 812: North Florida Flatwoods"},
            {290, "SRM 813: Cutthroat Seeps"},
            {291, "SRM 814: Cabbage Palms Flatwoods"},
            {292, "SRM 815: Unpland Hardwood Hammocks"},
            {293, "SRM 816: Cabbage Palm Hammocks"},
            {294, "SRM 817: Oak Hammocks"},
            {295, "SRM 818: Florida Salt Marsh"},
            {296, "SRM 819: Freshwater Marsh and Ponds"},
            {297, "SRM 820: Everglades Flatwoods"},
            {298, "SRM 821: Pitcher Plant Bogs"},
            {299, "SRM 822: Slough (Southeastern)"},
            {300, "SRM 901: Alder (Alaska)"},
            {301, "SRM 902: Alpine Herb (Alaska)"},
            {302, "SRM 903: Beach Wildrye-Mixed Forb"},
            {303, "SRM 904: Black Spruce-Lichen"},
            {304, "SRM 905: Bluejoint Reedgrass"},
            {305, "SRM 906: Broadleaf Forest"},
            {306, "SRM 907: Dryas"},
            {307, "SRM 908: Fescue"},
            {308, "SRM 909: Freshwater Marsh"},
            {309, "SRM 910: Hairgrass"},
            {310, "SRM 911: Lichen Tundra"},
            {311, "SRM 912: Low Scrub Shrub Birch-Ericaceous"},
            {312, "SRM 913: Low Scrub Swamp"},
            {313, "SRM 914: Mesic Sedge-Grass-Herb Meadow Tundra"},
            {314, "SRM 915: Mixed Herb-Herbaceous"},
            {315, "SRM 916: Sedge-Shrub Tundra"},
            {316, "SRM 917: Tall Shrub Swamp (Alaska)"},
            {317, "SRM 918: Tussock Tundra"},
            {318, "SRM 919: Wet Meadow Tundra (Alaska)"},
            {319, "SRM 920: White Spruce-Paper Birch"},
            {320, "SRM 921: Willow"},
            {400, "FERA 400: Southeast Forest"},
            {401, "FERA 401: Boreal Forest"},
            {402, "FERA 402: Western Forest"},
            {403, "FERA 403: Shrubland"},
            {404, "FERA 404: Grassland"}
        };

        #endregion


        /// <summary>
        /// accessable via properties.
        /// </summary>
        public SelectorConstants()
        {
            // The collections are built before any property can return them, so none of the five
            // properties ever returns null.
            _ecoColl = new ObservableCollection<KV>();
            _covTypeColl = new ObservableCollection<KV>();
            _sClassColl = new ObservableCollection<KV>();
            _cAgentColl = new ObservableCollection<KV>();
            _vegFormColl = new ObservableCollection<KV>();

            // Enumerates keys and looks each one up again; the order of the list comes from the
            // dictionary's enumeration.
            foreach (int key in _eco.Keys)
            {
                // Only ecoregions show their code in the text: key 120 becomes Name "120 - Tundra"
                // with Value 120.
                _ecoColl.Add(new KV(key + " - " + _eco[key], key));
            }

            foreach (int key in _covertype.Keys)
            {
                // Cover types show only the stored label, since each label already carries its own
                // SAF, SRM or FERA number.
                _covTypeColl.Add(new KV(_covertype[key], key));
            }

            foreach (int key in _sClass.Keys)
            {
                // Name is the label alone; Value keeps the structural class code.
                _sClassColl.Add(new KV(_sClass[key], key));
            }

            foreach (int key in _changeAgent.Keys)
            {
                // Name is the label alone; Value keeps the change agent code, which is not a
                // contiguous range.
                _cAgentColl.Add(new KV(_changeAgent[key], key));
            }

            foreach (int key in _vegForm.Keys)
            {
                // Name is the label alone; Value keeps the vegetation form code.
                _vegFormColl.Add(new KV(_vegForm[key], key));
            }
        }

 		/// <summary>
        /// Returns a list with the display text and the value [actually another list containing the valid values]
        /// </summary>
        public ObservableCollection<KV> Ecoregion
        {
            // Returns the same instance on every call rather than a copy.
            get
            {
                return _ecoColl;
            }

            // The private setter keeps no value, so the property always returns the collection
            // built in the constructor.
            private set 
            {
            }
        }

		/// <summary>
        /// Returns a list with the display text and the value [actually another list containing the valid values]
        /// </summary>
        public ObservableCollection<KV> CoverType
        {
            // Returns the same instance on every call.
            get
            {
                return _covTypeColl;
            }

            // An empty private setter, as with Ecoregion.
            private set
            {
            }
        }

		/// <summary>
        /// Returns a list with the display text and the value [actually another list containing the valid values]
        /// </summary>
        public ObservableCollection<KV> StructuralClass
        {
            // Returns the same instance on every call.
            get
            {
                return _sClassColl;
            }

            // An empty private setter, as with Ecoregion.
            private set
            {
            }
        }

		/// <summary>
        /// Returns a list with the display text and the value [actually another list containing the valid values]
        /// </summary>
        public ObservableCollection<KV> ChangeAgent
        {
            // Returns the same instance on every call.
            get
            {
                return _cAgentColl;
            }

            // An empty private setter, as with Ecoregion.
            private set
            {
            }
        }

		/// <summary>
        /// Returns a list with the display text and the value [actually another list containing the valid values]
        /// </summary>
        public ObservableCollection<KV> VegForm
        {
            // Returns the same instance on every call.
            get
            {
                return _vegFormColl;
            }

            // An empty private setter, as with Ecoregion.
            private set
            {
            }
        }


        /// <summary>
        /// Lets callers turn a stored code back into its text by key lookup.
        /// </summary>
        public Dictionary<int, String> EcoregionDict
        {
            get
            {
                // Each read allocates a new copy, so callers may add or remove entries without
                // changing the table or the KV collections built from it.
                Dictionary<int, string> dict = new Dictionary<int, string>(_eco);
                return dict;
            }

            private set { } // read-only
        }

        public Dictionary<int, String> CoverTypeDict
        {
            get
            {
                // A fresh copy on every read, as with EcoregionDict; code looping over it should
                // read the property once rather than on every pass.
                Dictionary<int, string> dict = new Dictionary<int, string>(_covertype);
                return dict;
            }

            private set { } // read-only
        }

        public Dictionary<int, String> StructuralClassDict
        {
            get
            {
                // A fresh copy on every read, as with EcoregionDict.
                Dictionary<int, string> dict = new Dictionary<int, string>(_sClass);
                return dict;
            }

            private set { } // read-only
        }

        public Dictionary<int, String> ChangeAgentDict
        {
            get
            {
                // A fresh copy on every read; its keys skip 19, just as the table does.
                Dictionary<int, string> dict = new Dictionary<int, string>(_changeAgent);
                return dict;
            }

            private set { } // read-only
        }

        public Dictionary<int, String> VegFormDict
        {
            get
            {
                // A fresh copy on every read, as with EcoregionDict.
                Dictionary<int, string> dict = new Dictionary<int, string>(_vegForm);
                return dict;
            }

            private set { } // read-only
        }

    }
    #endregion // FVSInfo

}
