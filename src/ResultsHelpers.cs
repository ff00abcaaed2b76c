/*
 * Post-processes calculator results. CreateConsumeOutput runs the bundled Python post_process.py
 * over whichever Consume result files exist and reports whether the results file appeared. The
 * trimming helpers cut a DataTable at the first row, from index 23 on, whose CO2 falls below a
 * fraction of the column's peak. TrimAtThreshold binds the threshold into a trim function, which
 * yields the same one-argument DataTable-to-DataTable shape that IDTrim has as a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Data;

namespace FFT
{
    class ResultsHelpers
    {

        /// <summary>
        /// Returns false and shows an in-use message without running anything when the results file
        /// is locked. Otherwise it deletes the old output first, so that the existence check after
        /// the run counts only this run's file.
        /// </summary>
        public static bool CreateConsumeOutput(bool useMetric)
        {
            bool flag = false;

            FileInfo fi = new FileInfo(Constants.RESULTS_FILENAME_CONSUME_FULLPATH);
            if (!WindowUtils.IsFileLocked(fi))
            {

                string cwd = Path.Combine(Environment.CurrentDirectory, Constants.APP_DIR_CONSUME);
                string workingDir = Path.Combine(Environment.CurrentDirectory, Constants.RESULTS_DIR_CONSUME);

                string natural = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_NATURAL);
                string activity = Path.Combine(workingDir, Constants.RESULTS_FILENAME_CONSUME_ACTIVITY);

                bool both_exist = File.Exists(natural) && File.Exists(activity);

                string outFilename = Path.Combine(Environment.CurrentDirectory, Constants.RESULTS_FILENAME_CONSUME_FULLPATH);
                WindowUtils.DeleteIfExists( outFilename );

                // With one result file, the natural file is used if it exists and the activity
                // file otherwise; when both exist, the branch below passes the two files together.
                string arguments = string.Format("post_process.py -r \"{0} \" -o \"{1}\" {2}",
                    File.Exists(natural) ? natural : activity, outFilename, useMetric ? "--metric" : "");
                if (both_exist)
                {
                    arguments = string.Format("post_process.py -r \"{0}\" \"{1}\" -o \"{2}\" {3}",
                    natural, activity, outFilename, useMetric ? "--metric" : "");
                }
                string pythonPath = Path.Combine(cwd, "..\\bin\\python.exe");
                ProcessStartInfo psi = new ProcessStartInfo(pythonPath, arguments.ToString());
                psi.WorkingDirectory = cwd;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;

                RunProcess rp = new RunProcess();
                rp.Run(psi, false, false);

                flag = File.Exists(outFilename);

            }
            else
            {
                WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_CONSUME_FULLPATH);
            }
            return flag;
        }

        /// <summary>
        /// Returns the same table unchanged, with the same shape as the trimmed transforms.
        /// </summary>
        public static DataTable IDTrim(DataTable dt)
        {
            return dt;
        }
        public static Func<DataTable, DataTable> TrimAtThreshold(Func<DataTable, double, DataTable> trimFunction, double threshold)
        {
            Func<DataTable, DataTable> fx = (dtA) => { return trimFunction(dtA, threshold); };
            return fx;
        }

        /// <summary>
        /// Example: if the peak CO2 is 100 and the threshold is 0.1, the cut is 10, and the first
        /// row from index 23 on with CO2 below 10 becomes the cut row.
        /// </summary>
        public static DataTable TrimFEPSOutput(DataTable dt, double threshold)
        {

            List<double> lowPassFilter = new List<double>();
            double sum = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string strVal = dt.Rows[i]["CO2"].ToString();
                double val = 0;
                // A value that can't be parsed stays 0 in the list, so it falls below any positive
                // cut, but it never raises the peak.
                if (double.TryParse(strVal, out val))
                {
                    if (val > sum)
                    {
                        sum = val;
                    }
                }
                lowPassFilter.Add(val);
            }

            int index = dt.Rows.Count;
            double primaryThreshold = sum * threshold;

            // Rows before index 23 are never chosen as the cut, even if they are below it.
            for (int i = 23; i < lowPassFilter.Count; i++)
            {
                if (primaryThreshold > lowPassFilter[i])
                {
                    index = i;
                    break;
                }
            }

            // Keeps only the rows before the first one below the cut; that row and everything
            // after it are dropped. With no cut the table is returned whole, which also covers a
            // table with no rows (CopyToDataTable throws on an empty sequence).
            return index < dt.Rows.Count ? dt.AsEnumerable().Take(index).CopyToDataTable() : dt;
        }
    }
}
