/*
 * Drives the external calculators and passes data between them through files. RunFCCS runs a Java
 * jar that writes fuelbed loadings. RunConsume writes per-treatment CSV inputs, runs the Python
 * consume_batch.py against those loadings, then post-processes the results into a FEPS input.
 * RunFeps weights that input by fuelbed percentages, adds scenario weather and runs feps.exe. Each
 * step judges success by whether its expected output file exists after the child process ends, and
 * shows the command line and captured output when it doesn't. RunFeps and RunFepsStandalone switch
 * the process's current directory because their FEPS file names are relative, and they restore it
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media.TextFormatting;

namespace FFT
{
    class RunCalculator
    {
        static Func<string, string> underscoreCheck;
        static Func<string, string> percentCheck;

        /// <summary>
        /// Writes a one-row CSV of the scenario's six fuel moisture values under a fixed header.
        /// RunFCCS passes this file's name to the jar as moisture_file, so it must be written
        /// first. Failures go to FFTHandleException rather than being thrown, so RunFCCS carries on
        /// even if the file wasn't written.
        /// </summary>
        private static void WriteMoistureFile(EnvironmentalVariablesScenario es)
        {
            Trace.WriteLine("In WriteMoistureFile ...");
            try
            {
                Stream outStream = File.Open(Constants.RESULTS_FILENAME_FCCS_MOISTURE, FileMode.Create);
                using (StreamWriter sw = new StreamWriter(outStream))
                {
                    sw.WriteLine("oneHourFM,tenHourFM,hundredHourFM,liveNonWoodyFM,liveShrubFM,crownFM");
                    sw.WriteLine(string.Format("{0},{1},{2},{3},{4},{5}",
                        es.fm_1hr, es.fm_10hr, es.fm_100hr, es.fm_herb, es.fm_shrub, es.fm_crown));
                }
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Write moisture file exception", ex, null);
            }
        }

        /// <summary>
        /// Shows the assembled FCCS arguments in a dialog only when showDebug is set to true; with
        /// it false, nothing happens. It is called before the fuelbed files are appended, so the
        /// dialog would omit the file list.
        /// </summary>
        private static void DebugFCCSCommandlineGeneration(StringBuilder args)
        {
            bool showDebug = false;
            if (showDebug)
            {
                MsgBox mb = new MsgBox("Debug", args.ToString());
                mb.ShowDialog();
            }
        }

        /// <summary>
        /// The java the calculators run: "java" from the PATH, or the one in App.JavaPath when
        /// MainWindow found it elsewhere.
        /// </summary>
        public static string JavaExe()
        {
            string javaExe = "java";
            App app = (App)Application.Current;
            if (app.JavaPath != null && app.JavaPath.Length > 0)
            {
                // JavaPath is joined to "java" with no separator, so it must end in one:
                // "C:\jdk\bin\" gives "C:\jdk\bin\java".
                javaExe = string.Format("{0}java", app.JavaPath);
            }
            return javaExe;
        }

        /// <summary>
        /// Returns true only when the FCCS output file exists after the run. A missing jar shows a
        /// message box and returns false; a failed RuntimeJavaCheck returns false with nothing more
        /// done here.
        /// </summary>
        public static bool RunFCCS(List<string> files, EnvironmentalVariablesScenario es)
        {
            if (File.Exists(Constants.CALCULATOR_FCCS_FULLPATH))
            {
                if (WindowUtils.RuntimeJavaCheck())
                {
                    List<string> quotedFiles = new List<string>();
                    foreach (string file in files)
                    {
                        // Quoting keeps each path containing spaces as a single argument.
                        quotedFiles.Add(string.Format("\"{0}\"", file));
                    }
                    WriteMoistureFile(es);

                    StringBuilder args = new StringBuilder(" -jar ");
                    args.Append(string.Format("{0} ", Constants.CALCULATOR_FCCS_FULLPATH));
                    args.Append(string.Format("-p slope={0} ", es.slope));
                    args.Append(string.Format("-p windspeed={0} ", es.windspeed));
                    // The moisture file is passed by the same relative name WriteMoistureFile
                    // wrote it under, so both depend on the same current directory.
                    args.Append(string.Format("-p moisture_file={0} ", Constants.RESULTS_FILENAME_FCCS_MOISTURE));
                    args.Append(" -g ");
                    args.Append(string.Format(" -l \"{0}\" ", Constants.RESULTS_FILENAME_FCCS_LOADINGS_FULLPATH));
                    args.Append(string.Format(" -o \"{0}\" ", Constants.RESULTS_FILENAME_FCCS_FULLPATH));
                    DebugFCCSCommandlineGeneration(args);
                    // The fuelbed file list goes last, after every option.
                    args.Append(string.Join(" ", quotedFiles));
                    Trace.WriteLine(args.ToString());

                    ProcessStartInfo psi = new ProcessStartInfo(JavaExe(), args.ToString());
                    RunProcess rp = new RunProcess();
                    rp.Run(psi, false, false);

                    // On failure the user sees the command line, standard output and standard
                    // error before false is returned below.
                    if (!File.Exists(Constants.RESULTS_FILENAME_FCCS_FULLPATH))
                    {
                        string errMessage = string.Format("Error running FCCS with command line \"{0}\".\n\nOutput is:\n {1}\n{2}",
                            rp.CommandLine, rp.StdOut, rp.StdError
                            );

                        MsgBox mb = new MsgBox("Error:", errMessage);
                        mb.ShowDialog();
                    }
                    return File.Exists(Constants.RESULTS_FILENAME_FCCS_FULLPATH);
                }
            }
            else
            {
                MessageBox.Show(string.Format("The {0} file doesn't exist", Constants.CALCULATOR_FCCS_FULLPATH), "Error");
            }
            return false;
        }

        /// <summary>
        /// Writes one CSV row per natural fuelbed. Each row carries that fuelbed's share of the
        /// area, plus scenario moisture and consumption values that are identical on every row, in
        /// the header's column order.
        /// </summary>
        private static void WriteConsumeInputNatural(string workingDir, string area, List<Tuple<string, FuelbedProperties>> fuelbeds, string filename, EnvironmentalVariablesScenario evData)
        {
            string outFilename = Path.Combine(workingDir, filename);
            Stream outStream = File.Open(outFilename, FileMode.Create);

            using (StreamWriter sw = new StreamWriter(outStream))
            {
                sw.WriteLine("area,fm_duff,fm_1000hr,can_con_pct,shrub_black_pct,pile_black_pct,fuelbeds,units,ecoregion,fm_litter,season,duff_pct_available,sound_cwd_pct_available,rotten_cwd_pct_available");
               
                foreach (Tuple<string, FuelbedProperties> tup in fuelbeds) {
                    // Requires a "(" and a later ")" in treatmentType; the text between them is
                    // lowercased into the ecoregion column. Without a "(", indexing [1] throws
                    // IndexOutOfRangeException.
                    string rawTreatment = tup.Item2.treatmentType.Split('(')[1];
                    string treatment = rawTreatment.Split(')')[0].ToLower();                    
                    string adjustedArea = GetPercentArea(area, tup.Item2.percentOfUnit);
                    
                    sw.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13}",
                                adjustedArea, evData.fm_duff, evData.fm_1000hr,
                                evData.con_canopy,
                                evData.con_shrub,
                                evData.con_piles,
                                tup.Item2.fuelbedNumber,
                                "tons", treatment,
                                evData.fm_litter,
                                evData.season.ToLower(),
                                evData.duff_pct_available, evData.sound_pct_available, evData.rotten_pct_available
                                )); 
                }
            }

        }

        /// <summary>
        /// Scales the total area by a percentage: "200" and "25" give 200 * 0.25 = "50". Any parse
        /// failure (null, empty or non-numeric text) returns "0.0", so a bad value writes zero area
        /// instead of stopping the file.
        /// </summary>
        private static string GetPercentArea(string totalArea, string percent)
        {
            string natural_per = "0.0";
            try
            {
                double area = Double.Parse(totalArea);
                double per = Double.Parse(percent);
                natural_per = ((area * (per * 0.01))).ToString();
            }
            catch (Exception) { }
            return natural_per;
        }

        /// <summary>
        /// Same layout idea as the natural writer, but with extra columns for 10-hour moisture,
        /// slope, wind speed, days since rain, ignition length and fm_type (taken from
        /// source_fm_1000hr). The ecoregion column is fixed at "western" instead of being parsed
        /// from the treatment type.
        /// </summary>
        private static void WriteConsumeInputActivity(string workingDir, string area, List<Tuple<string, FuelbedProperties>> fuelbeds, string filename, EnvironmentalVariablesScenario evData)
        {
            string outFilename = Path.Combine(workingDir, filename);
            Stream outStream = File.Open(outFilename, FileMode.Create);

                using (StreamWriter sw = new StreamWriter(outStream))
                {
                    sw.WriteLine("area,fm_duff,fm_10hr,fm_1000hr,can_con_pct,shrub_black_pct,pile_black_pct,fuelbeds,units,ecoregion,slope,windspeed,days_since_rain,length_of_ignition,fm_type,fm_litter,season,duff_pct_available,sound_cwd_pct_available,rotten_cwd_pct_available");

                    foreach (Tuple<string, FuelbedProperties> tup in fuelbeds)
                    {
                        string adjustedArea = GetPercentArea(area, tup.Item2.percentOfUnit);
                        sw.WriteLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},{18},{19}",
                            adjustedArea, evData.fm_duff, evData.fm_10hr, evData.fm_1000hr,
                            evData.con_canopy,
                            evData.con_shrub,
                            evData.con_piles,
                            tup.Item2.fuelbedNumber,
                            "tons", "western",
                            evData.slope, evData.windspeed, evData.dayssincerain,
                            evData.ignition_length, evData.source_fm_1000hr, evData.fm_litter,
                            evData.season.ToLower(),
                            evData.duff_pct_available, evData.sound_pct_available, evData.rotten_pct_available
                            ));
                    }
                }

        }

        /// <summary>
        /// Picks the writer by the prefix of which; a value starting with neither prefix writes
        /// nothing. Both writers use the same CONSUME_INPUT name, so each call replaces the
        /// previous input.
        /// </summary>
        private static string WriteConsumeInput(string workingDir, string area, List<Tuple<string, FuelbedProperties>> fuelbeds, 
                                                string which, EnvironmentalVariablesScenario evData)
        {
            string outputFile = "";

            if (which.StartsWith("Natural"))
            {
                WriteConsumeInputNatural(workingDir, area, fuelbeds, Constants.CONSUME_INPUT, evData);
            }
            else if (which.StartsWith("Activity"))
            {
                WriteConsumeInputActivity(workingDir, area, fuelbeds, Constants.CONSUME_INPUT, evData);
            }

            return outputFile;
        }

        /// <summary>
        /// Splits fuelbeds by treatmentType prefix into lists keyed "Natural" and "Activity",
        /// keeping each original key with its properties. Types with neither prefix are dropped,
        /// and an empty group gets no key, so RunConsume runs Consume only for groups that have
        /// fuelbeds. A null treatmentType throws.
        /// </summary>
        private static Dictionary<string,List<Tuple<string,FuelbedProperties>>> BuildNaturalActivityList(Dictionary<string, FuelbedProperties> files)
        {
            Dictionary<string, List<Tuple<string,FuelbedProperties>>> dict = new Dictionary<string,List<Tuple<string,FuelbedProperties>>>();
            List<Tuple<string,FuelbedProperties>> natural = new List<Tuple<string,FuelbedProperties>>();
            List<Tuple<string,FuelbedProperties>> activity = new List<Tuple<string,FuelbedProperties>>();

            foreach (string s in files.Keys)
            {
                if (files[s].treatmentType.StartsWith("Natural"))
                {
                    natural.Add( new Tuple<string,FuelbedProperties>(s, files[s]));
                }
                else if (files[s].treatmentType.StartsWith("Activity"))
                {
                    activity.Add(new Tuple<string,FuelbedProperties>(s,files[s]));
                }
            }
            
            if (natural.Count > 0)
            {
                dict.Add( "Natural", natural );
            }
            if (activity.Count > 0)
            {
                dict.Add( "Activity", activity );
            }
            return dict;
        }
        /// <summary>
        /// Runs consume_batch.py with no arguments from the Consume app directory and discards both
        /// output streams; no exit code or output file is checked.
        /// </summary>
        public static void RunConsumeEmpty()
        {
            WindowUtils.FTTrace("Entering RunConsumeEmpty...");

            WindowUtils.FFTThreadTrace("From RunConsumeEmpty...");

            string cwd = Path.Combine(Environment.CurrentDirectory, Constants.APP_DIR_CONSUME);

            string arguments = string.Format("consume_batch.py");

            string pythonPath = Path.Combine(cwd, "..\\bin\\python.exe");
            ProcessStartInfo psi = new ProcessStartInfo(pythonPath, arguments.ToString());

            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;

            psi.WorkingDirectory = cwd;
            Process proc = Process.Start(psi);
            // Standard error is drained in the background while standard output is read, so a
            // child that fills either pipe can't block both sides.
            Task<string> errorTask = proc.StandardError.ReadToEndAsync();
            proc.StandardOutput.ReadToEnd();
            errorTask.Wait();
            proc.WaitForExit();
            // Releases the process handle once the child has exited.
            proc.Dispose();

            WindowUtils.FTTrace("...exiting RunConsumeEmpty.");
        }

        /// <summary>
        /// Uses the same input selection as CreateConsumeOutput but passes no -o. Success means the
        /// FEPS input file exists in the Consume results directory afterward, and that file is
        /// deleted first so a stale copy can't count.
        /// </summary>
        public static bool CreateFepsInput(bool useMetric)
        {
            bool flag = false;

            string cwd = Path.Combine(Environment.CurrentDirectory, Constants.APP_DIR_CONSUME);
            string workingDir = Path.Combine(Environment.CurrentDirectory, Constants.RESULTS_DIR_CONSUME);

            string natural = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_NATURAL);
            string activity = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_ACTIVITY);

            bool both_exist = File.Exists(natural) && File.Exists(activity);

            string outFilename = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_FEPS_INPUT);
            WindowUtils.DeleteIfExists(outFilename);

            string arguments = string.Format("post_process.py -r \"{0} \" {1} ", File.Exists(natural) ? natural : activity, useMetric ? "--metric" : "");
            if (both_exist)
            {
                arguments = string.Format("post_process.py -r \"{0}\" \"{1}\" {2}", natural, activity, useMetric ? "--metric" : "");
            }
            string pythonPath = Path.Combine(cwd, "..\\bin\\python.exe");
            ProcessStartInfo psi = new ProcessStartInfo(pythonPath, arguments.ToString());

            psi.WorkingDirectory = cwd;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;

            RunProcess rp = new RunProcess();
            rp.Run(psi, false, false);

            flag = File.Exists(outFilename);

            return flag;
        }

        /// <summary>
        /// Clears old inputs and outputs, then for each treatment group writes a Consume input and
        /// runs consume_batch.py into that group's result file. A failed group shows its output and
        /// marks the run false but doesn't stop the other group. Only when every group succeeded is
        /// the FEPS input built. It reads the loadings file RunFCCS writes, so FCCS must run first.
        /// </summary>
        public static bool RunConsume(Dictionary<string, FuelbedProperties> files, string area, EnvironmentalVariablesScenario evData)
        {
            bool flag = true;
            string cwd = Path.Combine(Environment.CurrentDirectory, Constants.APP_DIR_CONSUME);
            string workingDir = Path.Combine(Environment.CurrentDirectory, Constants.RESULTS_DIR_CONSUME);


            string natural = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_NATURAL);
            string activity = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_ACTIVITY);

            // Removing these files first makes the File.Exists checks below reflect only this run.
            WindowUtils.DeleteIfExists(Path.Combine(cwd, Constants.CONSUME_INPUT));
            WindowUtils.DeleteIfExists(natural);      
            WindowUtils.DeleteIfExists(activity);      

            // Path.Combine keeps the ..\ prefix only when the loadings path is relative; a rooted
            // path is returned unchanged.
            string lf = Path.Combine("..\\", Constants.RESULTS_FILENAME_FCCS_LOADINGS_FULLPATH);

            Dictionary<string, List<Tuple<string, FuelbedProperties>>> nAndAList = BuildNaturalActivityList(files);


            foreach (string key in nAndAList.Keys)
            {


                string outName = key.StartsWith("Natural") ? natural : activity;
                // The input goes into cwd, the same directory the script runs in, which is why the
                // script receives CONSUME_INPUT by bare name.
                WriteConsumeInput(cwd, area, nAndAList[key], key,evData );


                // Example: key "Natural" gives consume_batch.py natural <input> -f "<loadings>" -o
                // "<natural results path>".
                string arguments = string.Format(@"consume_batch.py {0} {1} -f ""{2}"" -o ""{3}""", key.ToLower(), 
                    Constants.CONSUME_INPUT, lf, outName);

                string pythonPath = Path.Combine(cwd, "..\\bin\\python.exe");
                ProcessStartInfo psi = new ProcessStartInfo(pythonPath, arguments.ToString());

                psi.WorkingDirectory = cwd;
                RunProcess rp = new RunProcess();
                rp.Run(psi, false, false);


                if (!File.Exists(outName))
                {
                    string errMessage = string.Format("Error running Consume with command line \"{0}\".\n\nOutput is:\n {1}\n{2}",
                        rp.CommandLine, rp.StdOut, rp.StdError
                        );

                    MsgBox mb = new MsgBox("Error:", errMessage);
                    mb.ShowDialog();
                    flag = false;
                }
            }

            if (flag)
            {
                // The post-processing runs non-metric, and its result doesn't affect flag, so true
                // means only that the Consume outputs exist.
                CreateFepsInput(false);
            }


            return flag;
        }

        /// <summary>
        /// Runs the pile jar on infile and splits its standard output on commas. Empty output
        /// returns three null entries, so callers indexing 0 to 2 don't go out of range. Non-empty
        /// output returns however many fields it holds.
        /// </summary>
        public static string[] RunPileCalculator(string infile)
        {
            string arguments = string.Format(@" -jar {0} ""{1}"" FFT_INVOKED", Constants.CALCULATOR_PILES_FULLPATH, infile);
            ProcessStartInfo psi = new ProcessStartInfo(JavaExe(), arguments.ToString());

            RunProcess rp = new RunProcess();
            rp.Run(psi, false, false);

            string output = rp.StdOut;
            if (output.Length < 1)
            {
                return new string[3];
            }
            return output.Split(',');
        }

        
        /// <summary>
        /// Maps each fuelbed number to its whole-number percentage, truncated by Floor: three beds
        /// at "33.4" become 33 each, 99 in all. An unparsable percentage becomes 0, and a repeated
        /// fuelbed number makes Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string, int> BuildFBPercentageLookup(BurnUnit bu)
        {
            Dictionary<string, int> lookup = new Dictionary<string, int>();
            foreach(KeyValuePair<string, FuelbedProperties> kvp in bu.Fuelbeds)
            {
                FuelbedProperties fbp = kvp.Value;
                int percentage = 0;
                try
                {
                    // FLOOR to keep sum of all is <= 100
                    percentage = Convert.ToInt32(Math.Floor(Convert.ToDouble(fbp.percentOfUnit)));
                }
                catch (Exception)
                {
                }
                lookup.Add(fbp.fuelbedNumber, percentage);
            }
            return lookup;
        }

        /// <summary>
        /// Accepts the header only if it has exactly six trimmed names, each from the expected set.
        /// Columns may come in any order, and their positions are recorded in columnLocations. An
        /// unknown name breaks the loop, so the count falls short and false is returned; a repeated
        /// name makes Add throw. columnLocations must start empty for the count comparison to hold.
        /// </summary>
        private static bool ValidateHeaderNoteColumnPositions(string s, ref Dictionary<string, int> columnLocations )
        {
            string[] headers = s.Split(',');
            headers = headers.Select(x => x.Trim()).ToArray();
            string[] validColumns = new string[] {"fuelbeds", "cons_flm", "cons_sts", "cons_lts", 
                "cons_duff_upper", "cons_duff_lower"};
            if (6 == headers.Length) 
            {
                for (int i = 0; i < headers.Length; i++)
                {
                    if (!validColumns.Contains(headers[i]))
                    {
                        break;
                    }
                    columnLocations.Add(headers[i], i);
                }
            }
            return (columnLocations.Count == headers.Length);
        }

        /// <summary>
        /// Sums each consumption column over the rows, weighting every row by its fuelbed's
        /// percentage. Example: a 40% fuelbed with cons_flm 12.5 adds 5.0, and a 60% fuelbed with
        /// 10 adds 6.0, giving "11". Duff adds the upper and lower values. With an invalid header,
        /// no rows are read and all four results are "0".
        /// </summary>
        private static Dictionary<string, string> ReadConsumeGeneratedFepsFile(BurnUnit bu)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            Dictionary<string, int> fbLookup = BuildFBPercentageLookup(bu);
            double cons_flm = 0.0, cons_sts = 0, cons_lts = 0, cons_duff = 0;
            // The path is relative, so this must run before RunFeps switches the current
            // directory; WriteFepsInputFile is called before that switch.
            string pathToConsume = Path.Combine(Constants.RESULTS_DIR_CONSUME, Constants.RESULTS_FILENAME_CONSUME_FEPS_INPUT);

            Stream s = File.Open(pathToConsume, FileMode.Open);
            using (StreamReader sr = new StreamReader(s))
            {
                Dictionary<string, int> columnLocations = new Dictionary<string, int>();
                if (ValidateHeaderNoteColumnPositions( sr.ReadLine(), ref columnLocations ))
                {
                    string l;
                    while ((l = sr.ReadLine()) != null)
                    {
                        string[] parts = l.Split(',');
                        parts = parts.Select(x => x.Trim()).ToArray();

                        // Calculate
                        int percentagePerFuelbed = fbLookup[parts[columnLocations["fuelbeds"]]];
                        cons_flm += percentagePerFuelbed * float.Parse(parts[columnLocations["cons_flm"]]) * 0.01;
                        cons_sts += percentagePerFuelbed * float.Parse(parts[columnLocations["cons_sts"]]) * 0.01;
                        cons_lts += percentagePerFuelbed * float.Parse(parts[columnLocations["cons_lts"]]) * 0.01;
                        cons_duff += percentagePerFuelbed *float.Parse(parts[columnLocations["cons_duff_upper"]]) * 0.01 +
                            percentagePerFuelbed * float.Parse(parts[columnLocations["cons_duff_lower"]]) * 0.01;
                    }
                }
                dict.Add("cons_flm", MakeInt(cons_flm));
                dict.Add("cons_sts", MakeInt(cons_sts));
                dict.Add("cons_lts", MakeInt(cons_lts));
                dict.Add("cons_duff", MakeInt(cons_duff));
            }
            return dict;
        }

        /// <summary>
        /// Rounds halves away from zero, so 2.5 gives "3" and 3.49 gives "3".
        /// </summary>
        private static string MakeInt(double d)
        {
            return Math.Round(d, MidpointRounding.AwayFromZero).ToString();
        }

        /// <summary>
        /// Writes a header and one data row to the FEPS input and returns true once both are
        /// written. The 20 values must stay in the header's order; for example, sunrise fills the
        /// time_predawn column. The relative path is resolved against the original current
        /// directory.
        /// </summary>
        private static bool WriteFepsInputFile(EnvironmentalVariablesScenario evVariables, BurnUnit bu)
        {

            bool flag = false;

            Dictionary<string, string> dict = ReadConsumeGeneratedFepsFile(bu);

            if (4 == dict.Count)
            {
                string strHeader = "cons_flaming,cons_smoldering,cons_residual,cons_duff,cons_duff_moisture,time_sunset,time_midday,time_predawn,humidity_min,humidity_max,temp_min,temp_max,windspeed_at_flame_min,windspeed_at_flame_max,windspeed_aloft_min,windspeed_aloft_max,fire_start,fire_stop,fire_size_final,equation_type";

                string pathToOutputFile = Path.Combine(Constants.RESULTS_DIR_FEPS, Constants.FEPS_INPUT);
                Stream s = File.Open(pathToOutputFile, FileMode.Create);
                using (StreamWriter sw = new StreamWriter(s))
                {
                    List<string> l = new List<string>();
                    l.Add(dict["cons_flm"]);
                    l.Add(dict["cons_sts"]);
                    l.Add(dict["cons_lts"]);
                    l.Add(dict["cons_duff"]);
                    l.Add(evVariables.fm_duff);
                    l.Add(evVariables.sunset);
                    l.Add(evVariables.midday);
                    l.Add(evVariables.sunrise);
                    l.Add(evVariables.rh_min);
                    l.Add(evVariables.rh_max);
                    l.Add(evVariables.temp_min);
                    l.Add(evVariables.temp_max);
                    l.Add(evVariables.midflame_windspeed_min);
                    l.Add(evVariables.midflame_windspeed_max);
                    l.Add(evVariables.transport_windspeed_min);
                    l.Add(evVariables.transport_windspeed_max);
                    l.Add(evVariables.firestart );
                    l.Add(evVariables.firestop);
                    l.Add(bu.UnitSize);
                    // Only the exact, case-sensitive text "linear" gives "1"; anything else,
                    // including null, gives "4".
                    l.Add("linear" == evVariables.fireShape ? "1" : "4");
                    sw.WriteLine(strHeader);
                    sw.WriteLine(string.Join(",", l));
                    flag = true;
                }
            }


            return flag;
        }

        /// <summary>
        /// Both paths resolve against the current directory, so this finds the Consume emissions
        /// file only from the directory RunFeps switches into; an existing copy is overwritten.
        /// </summary>
        public static void CopyEmissionsInputFromConsume()
        {
            string sourcePath = string.Format(@"..\..\{0}\{1}", Constants.APP_DIR_CONSUME, Constants.FEPS_INPUT_EMISSIONS);
            File.Copy(sourcePath, Constants.FEPS_INPUT_EMISSIONS, true);
        }
        /// <summary>
        /// Deletes the previous concatenated file, then runs the concatenation script with the
        /// Python two levels up. The script's success isn't checked.
        /// </summary>
        private static void ConcatenateFEPSOutput(string workingDir)
        {

            WindowUtils.DeleteIfExists(Constants.RESULTS_FILENAME_FEPS_CONCATENATED);

            string arguments = string.Format(@"..\..\Tools\{0}", Constants.FEPS_CONCAT_SCRIPT);
            string pythonPath = string.Format("..\\..\\bin\\python.exe");
            ProcessStartInfo psi = new ProcessStartInfo(pythonPath, arguments.ToString());

            psi.WorkingDirectory = workingDir;

            RunProcess rp = new RunProcess();
            rp.Run(psi, false, false);
        }

        /// <summary>
        /// Writes the FEPS input, then switches into the FEPS results directory, copies the
        /// emissions input, runs feps.exe and concatenates its output. Returns false when the input
        /// wasn't written or feps.exe produced no emissions file. Exceptions still propagate after
        /// the finally block restores the directory.
        /// </summary>
        public static bool RunFeps(EnvironmentalVariablesScenario evVariables, BurnUnit bu)
        {
            bool flag = false;
            if (WriteFepsInputFile(evVariables, bu))
            {
                string sCurrDir = Directory.GetCurrentDirectory();
                try
                {
                    string workingDir = Path.Combine(Directory.GetCurrentDirectory(), Constants.RESULTS_DIR_FEPS);

                    Directory.SetCurrentDirectory(workingDir);

                    CopyEmissionsInputFromConsume();
                    // Deleting the old emissions file makes the existence check after the run mean
                    // that this run produced it.
                    WindowUtils.DeleteIfExists(Constants.RESULTS_FILENAME_FEPS_EMISSIONS);



                    string arguments = string.Format("-b {0} -e {1} -i ", Constants.FEPS_INPUT, Constants.FEPS_INPUT_EMISSIONS);
                    string pathToFeps = string.Format(@"..\..\{0}\feps.exe", Constants.APP_DIR_FEPS);
                    ProcessStartInfo psi = new ProcessStartInfo(pathToFeps, arguments.ToString());

                    psi.WorkingDirectory = workingDir;
                    RunProcess rp = new RunProcess();
                    rp.Run(psi, false, false);

                    if (!File.Exists(Constants.RESULTS_FILENAME_FEPS_EMISSIONS))
                    {
                        string errMessage = string.Format("Error running FEPS with command line \"{0}\".\n\nOutput is:\n {1}\n{2}",
                            rp.CommandLine, rp.StdOut, rp.StdError
                            );

                        MsgBox mb = new MsgBox("Error:", errMessage);
                        mb.ShowDialog();
                        flag = false;
                    }
                    else
                    {
                        // Concatenation runs only when feps.exe produced its emissions file.
                        ConcatenateFEPSOutput(workingDir);
                        flag = true;
                    }

                }
                catch (Exception) { throw; }
                finally
                {
                    Directory.SetCurrentDirectory(sCurrDir);
                }
            }
            return flag;
        }
        /// <summary>
        /// Runs feps.exe on caller-supplied main, diurnal and growth files, each quoted. Nothing is
        /// written or copied first, so it uses whatever emissions input file with that name is
        /// already in the FEPS results directory.
        /// </summary>
        public static bool RunFepsStandalone(string main, string diurnal, string growth)
        {
            bool flag = false;
            string sCurrDir = Directory.GetCurrentDirectory();
            try
            {
                string workingDir = Path.Combine(Directory.GetCurrentDirectory(), Constants.RESULTS_DIR_FEPS);

                Directory.SetCurrentDirectory(workingDir);


                WindowUtils.DeleteIfExists(Constants.RESULTS_FILENAME_FEPS_EMISSIONS);

                string arguments = string.Format("-b \"{0}\" -e {1} -d \"{2}\" -g \"{3}\"",main, Constants.FEPS_INPUT_EMISSIONS, diurnal,growth);
                string pathToFeps = string.Format(@"..\..\{0}\feps.exe", Constants.APP_DIR_FEPS);
                ProcessStartInfo psi = new ProcessStartInfo(pathToFeps, arguments.ToString());

                psi.WorkingDirectory = workingDir;
                RunProcess rp = new RunProcess();
                rp.Run(psi, false, false);
                if (!File.Exists(Constants.RESULTS_FILENAME_FEPS_EMISSIONS))
                {
                    string errMessage = string.Format("Error running FEPS with command line \"{0}\".\n\nOutput is:\n {1}\n{2}",
                        rp.CommandLine, rp.StdOut, rp.StdError
                        );

                    MsgBox mb = new MsgBox("Error:", errMessage);
                    mb.ShowDialog();
                    flag = false;
                }
                else
                {
                    ConcatenateFEPSOutput(workingDir);
                    flag = true;
                }

            }
            catch (Exception) { throw; }
            finally
            {
                Directory.SetCurrentDirectory(sCurrDir);
            }


            return flag;
        }


    }

}
